/*
 * Implements ILogistics2 for the Fenlanor service. Order creation is handed to the CreateOrders
 * dialog. The tracking number is fetched from getOrderTrackingNumber using the package's
 * PostAccountId. Label printing builds a PDF report address and passes it to
 * LogisticsClientHelper.OpenUri. Dispose holds no resources.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Fenlanor
{
    /// <summary>
    /// Fenlanor(华磊系统)：提交订单(CreateOrders窗口)、以物流商单号取跟踪号、打印标签
    /// </summary>
    public class FenlanorLogistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.HualeiFenlanor; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The dialog is shown only when at least one order has a receiver with a country.
            // Otherwise false is returned and no dialog appears.
            return datas.Any(d => d.Receiver != null && d.Receiver.Country != null) && Fenlanor.CreateOrders.ShowDialog(datas, type);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            JObject result;
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    result = Helper.GetResult(client.DownloadString(Helper.ServiceUri + "getOrderTrackingNumber.htm?documentCode=" + HttpUtility.UrlEncode(package.PostAccountId)));
                }
                catch (WebException)
                {
                    // Network failures are reported as NotFoundServiceException. A reply without
                    // ack raises UnknownException from GetResult.
                    throw new NotFoundServiceException();
                }
            }
            string trackingNumber = (string)result["tracking_number"];
            // ack is compared case-insensitively. A non-true ack, or a missing or blank tracking
            // number, throws with the URL-decoded message.
            if (string.Compare((string)result["ack"], "true", true) != 0 || string.IsNullOrWhiteSpace(trackingNumber))
            {
                throw new Exception(HttpUtility.UrlDecode((string)result["message"]));
            }
            return new LogisticsResult2(trackingNumber, null, null, null, package.PostAccountId);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            var service = new Uri(Helper.ServiceUri);
            // The report is fetched from the service host on the default port, not the port in
            // ServiceUri. All package ids are joined with commas and encoded as a single order_id
            // value.
            LogisticsClientHelper.OpenUri(service.Scheme + "://" + service.Host + "/order/FastRpt/PDF_NEW.aspx?Format=lab10_10&PrintType=1&order_id=" +
                HttpUtility.UrlEncode(string.Join(",", packageList.Select(p => p.PostAccountId))));
            return true;
        }

        public void Dispose()
        {
        }
    }
}
