/*
 * Implements ILogistics2 for LogisticsCompany.Fooing. Order creation opens the CreateOrder dialog,
 * and tracking lookup posts the stored credentials and a package code to the GetTrackNum endpoint.
 * Label printing is unsupported. Credentials come from Helper and are checked with
 * Helper.ValidationLogin before a lookup request is sent.
 */
namespace JSON.GTA.Logistics.Fooing {
    using JSON.GTA.API.Contract;
    using JSON.GTA.Entity;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Text;

    public class FooingLogistics : ILogistics2 {

        public LogisticsCompany Company {
            get { return LogisticsCompany.Fooing; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type) {
            // The dialog opens only if at least one order has a receiver with a country; otherwise
            // false is returned without showing any UI.
            var arr = datas.Where((d) => d.Receiver != null && d.Receiver.Country != null).ToArray();
            if(arr.Length > 0)
                return CreateOrder.ShowDialog(datas, type);

            return false;
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type) {
            // Returns null when no credentials are stored and the login window is not completed.
            if(!Helper.ValidationLogin()) return null;
            var cusAndpas = Helper.GetCusPas();
            using(var client = new WebClient()) {
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                string data = GetTrackNumPostData(cusAndpas, package.PackageCode);

                try {
                    string result = Encoding.UTF8.GetString(client.UploadData(Helper.GetTrackNum, "POST", Encoding.UTF8.GetBytes(data)));
                    JObject jObject = JObject.Parse(result);
                    // A response text that contains "info" anywhere counts as an error reply; it
                    // skips the lookup and falls through to the exception below.
                    if(!result.Contains("info")) {
                        // The tracking number is the value stored under the package code as its
                        // key.
                        string trackNum = jObject[package.PackageCode].Value<string>();
                        if(trackNum != null) {
                            return new LogisticsResult2(trackNum, null);
                        }
                    }
                } catch {
                    // Any failure inside the try, whether network, parsing or a missing key,
                    // surfaces as NotFoundServiceException.
                    throw new NotFoundServiceException();
                }
                throw new Exception("单号不存在");
            }
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type) {
            throw new NotSupportedException();
        }

        public void Dispose() { }

        /// <summary>
        /// datas[1] is the appKey and datas[0] the userId, the same order Helper.Post uses.
        /// </summary>
        string GetTrackNumPostData(string[] datas, string orderId) {
            StringBuilder stb = new StringBuilder();
            stb.Append("parameter=");
            stb.Append("{\"HeaderRequest\":{\"appKey\":\"" + datas[1] + "\",");
            stb.Append("\"userId\":\"" + datas[0] + "\"},");
            stb.Append("\"Data\":[\"" + orderId + "\"]}");
            return stb.ToString();
        }
    }
}
