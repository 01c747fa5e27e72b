/*
 * Mxe56 logistics provider that hands order creation to a dialog, fetches a tracking number per
 * package and opens label PDFs. The provider's order number is kept in PostAccountId with a
 * two-character send-place suffix. GetServiceUri strips that suffix and picks the Shenzhen server
 * for "SZ" and the Shanghai server for any other ending, and the tracking and label paths both go
 * through it to reach the right server. The class keeps no state, so Dispose has nothing to
 * release.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Mxe56
{
    /// <summary>
    /// Mxe56(华磊系统)：提交订单、取跟踪号、打印标签。物流商单号以发货地后缀(SH/SZ)区分服务器
    /// </summary>
    public class Mxe56Logistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Mxe56; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The dialog opens only if at least one order has a receiver with a country. Otherwise
            // nothing is submitted and false is returned.
            if (datas.Any(d => d.Receiver != null && d.Receiver.Country != null))
            {
                return CreateOrder.ShowDialog(datas, type);
            }
            return false;
        }

        /// <summary>
        /// 以提交时得到的物流商单号(getOrderTrackingNumber.htm)取跟踪号
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            string orderId;
            // Splits the stored number into the server and the bare order id. For example,
            // "12345SH" gives order id "12345" and the Shanghai server.
            string serviceUri = GetServiceUri(package.PostAccountId, out orderId);
            JObject result;
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    result = Helper.GetResult(client.DownloadString(serviceUri + "getOrderTrackingNumber.htm?documentCode=" + HttpUtility.UrlEncode(orderId)));
                }
                catch (WebException)
                {
                    // Network failures come out as NotFoundServiceException instead of the raw
                    // WebException. Other exceptions pass through unchanged.
                    throw new NotFoundServiceException();
                }
            }
            string trackingNumber = (string)result["tracking_number"];
            // A non-true ack and a blank tracking number both count as failure. The server's
            // message is URL-decoded before it is thrown.
            if (string.Compare((string)result["ack"], "true", true) != 0 || string.IsNullOrWhiteSpace(trackingNumber))
            {
                throw new Exception(HttpUtility.UrlDecode((string)result["message"]));
            }
            return new LogisticsResult2(trackingNumber, null, null, null, package.PostAccountId);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Packages without a number are skipped. The rest are grouped by server, because one
            // label link covers orders of one send place only, and one link is opened per group.
            foreach (var uri in packageList.Where(p => !string.IsNullOrWhiteSpace(p.PostAccountId)).GroupBy(p =>
            {
                string orderId;
                return GetServiceUri(p.PostAccountId, out orderId);
            }).Select(g => GetLabelUri(g.Select(p => p.PostAccountId).ToArray())))
            {
                LogisticsClientHelper.OpenUri(uri);
            }
            return true;
        }

        /// <summary>
        /// 标签PDF地址(PDF_NEW.aspx，10*10标签)，单号须同属一个发货地
        /// </summary>
        public static string GetLabelUri(string[] postAccountIds)
        {
            string orderId;
            // Scheme and host come from the first id's server. Only the authority is kept, so the
            // service path is replaced by the label path.
            var service = new Uri(GetServiceUri(postAccountIds[0], out orderId));
            // Each id loses its suffix. The ids are then joined with commas and URL-encoded as one
            // order_id value, so "11SH" and "12SH" become 11,12 before encoding.
            var ids = postAccountIds.Select(id => { string o; GetServiceUri(id, out o); return o; });
            return service.Scheme + "://" + service.Authority + "/order/FastRpt/PDF_NEW.aspx?Format=lab10_10&PrintType=1&order_id=" + HttpUtility.UrlEncode(string.Join(",", ids));
        }

        private static string GetServiceUri(string postAccountId, out string orderId)
        {
            // At least three characters are required, so at least one character of order id
            // remains after the two-character suffix is removed.
            if (string.IsNullOrWhiteSpace(postAccountId) || postAccountId.Length < 3)
            {
                throw new Exception("单号不存在");
            }
            orderId = postAccountId.Substring(0, postAccountId.Length - 2);
            // Only an exact, case-sensitive "SZ" ending selects Shenzhen. "SH", "sz" or any other
            // ending goes to Shanghai.
            return Helper.GetServiceUri(postAccountId.EndsWith("SZ") ? SendPlaceKinds.Shenzhen : SendPlaceKinds.ShangHai);
        }

        public void Dispose()
        {
        }
    }
}
