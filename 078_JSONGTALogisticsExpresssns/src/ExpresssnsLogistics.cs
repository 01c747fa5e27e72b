/*
 * Implements the ILogistics2 entry point for the Expresssns carrier. CreateOrders opens the order
 * dialog and returns its result. QueryLogisticsInfo and GetPrintLabels always throw
 * NotSupportedException, and Dispose has nothing to release.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Expresssns
{
    /// <summary>
    /// 快递速递(Expresssns)的物流接口：创建订单打开窗口，跟踪号由提交时取得；查询与打印标签物流公司不提供
    /// </summary>
    public class ExpresssnsLogistics : ILogistics2
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.ExpresssnsCn; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // An empty list, or one where no order has a receiver with a country, returns false
            // without opening a window.
            if (!datas.Any(d => d.Receiver != null && d.Receiver.Country != null))
                return false;
            return CreateOrder.ShowDialog(datas, type);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException(Properties.Resources.NotSupport);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            throw new NotSupportedException(Properties.Resources.NotSupport);
        }

        public void Dispose()
        {
        }
    }
}
