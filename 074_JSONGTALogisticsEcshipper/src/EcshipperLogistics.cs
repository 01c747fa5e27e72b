/*
 * Ecshipper implementation of ILogistics2. Creating orders opens the CreateOrder dialog, and
 * printing labels opens PrintLabels. Tracking lookup asks the service for a tracking number by
 * order ID. In both tracking and printing, the order ID is the package's PostAccountId, or its
 * PackageCode when PostAccountId is blank.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    using JSON.GTA.API.Contract;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// 东莞邮局(Ecshipper)的物流接口：创建订单与打印标签打开各自的窗口，跟踪号按订单号向物流公司查询
    /// </summary>
    public class EcshipperLogistics : ILogistics2
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.EcShipper; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Returns false without showing the dialog when no order has a receiver country,
            // because CreateOrder would list no rows.
            if (!datas.Any(d => d.Receiver != null && d.Receiver.Country != null))
            {
                return false;
            }
            return CreateOrder.ShowDialog(datas, type);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            if (!Helper.ValidationLogin())
            {
                return null;
            }
            var orderId = string.IsNullOrWhiteSpace(package.PostAccountId) ? package.PackageCode : package.PostAccountId;
            var trackingNo = Helper.GetTrackingNo(Helper.GetToken(), orderId);
            // A blank tracking number is thrown as an exception carrying the TrackingNoNotYet
            // text. Null is returned only when the login check fails.
            if (string.IsNullOrWhiteSpace(trackingNo))
            {
                throw new Exception(Properties.Resources.TrackingNoNotYet);
            }
            return new LogisticsResult2(trackingNo, null, null, null, orderId);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            var orderIds = packageList.Select(p => string.IsNullOrWhiteSpace(p.PostAccountId) ? p.PackageCode : p.PostAccountId).ToArray();
            return new PrintLabels(orderIds, this).ShowDialog() == true;
        }

        public void Dispose()
        {
        }
    }
}
