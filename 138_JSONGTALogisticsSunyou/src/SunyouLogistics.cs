/*
 * Connects the Sunyou carrier to the ILogistics2 contract. Orders are submitted through the
 * CreateOrder dialog, which yields tracking numbers at submission, so tracking queries are not
 * supported. Labels for a batch of packages are fetched as one Base64 PDF, written to a temp file
 * and opened.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Sunyou
{
    /// <summary>
    /// 顺友(HYEXP)：提交订单(CreateOrder窗口，提交时即得到跟踪号)、下载标签(download_label.htm，Base64的PDF)
    /// </summary>
    public class SunyouLogistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Sunyou; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Unless at least one order has a receiver country, the dialog is not shown and the
            // result is false.
            return datas.Any(d => d.Receiver != null && d.Receiver.Country != null) && CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 跟踪号在提交时已经返回，没有单独的查询
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            if (!Helper.ValidationLogin())
            {
                return false;
            }
            var file = Path.Combine(Path.GetTempPath(), "Sunyou" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf");
            File.WriteAllBytes(file, GetLabel(Helper.GetAccount()[0], packageList.Select(p => p.TrackingNumber).ToArray()));
            LogisticsClientHelper.OpenFile(file);
            return true;
        }

        /// <summary>
        /// 跟踪号的标签PDF(一次最多50个)
        /// </summary>
        public static byte[] GetLabel(string key, string[] trackingNumbers)
        {
            var result = Submitter.Post(Helper.GetPrintUrl, new JObject { ["apiKey"] = key, ["trackingNos"] = new JArray(trackingNumbers) });
            string status = (string)result["status"];
            // Only status "100" counts as success; any other status becomes an exception whose
            // text comes from Helper.GetErrorStr, and GetPrintLabels does not catch it.
            if (status != "100")
            {
                throw new Exception(Helper.GetErrorStr(status));
            }
            return Helper.DecodeBase64((string)result["data"]);
        }

        public void Dispose()
        {
        }
    }
}
