/*
 * Connects this carrier to the host's logistics interfaces. Orders are created through the
 * CreateOrder dialog. Labels come either from the PrintLabels window or from a direct POST that
 * returns PDF bytes. Tracking is looked up with a hand-built JSON request posted to Helper.doApp.
 * Every request takes the account from Helper.GetClientAccount and a timestamp from
 * Helper.ToTimestamp.
 */
namespace JSON.GTA.Logistics.ylexp
{
    using JSON.GTA;
    using JSON.GTA.API.Contract;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Text;

    public class ylexpLogistics : ILogistics2, IDisposable, ILogistics5
    {
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.YLKD;
            }
        }

        /// <summary>
        /// Returns false without opening the dialog when no order has both a receiver and a
        /// receiver country. Otherwise the whole collection goes to CreateOrder.ShowDialog,
        /// including any orders that lack them.
        /// </summary>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return ((datas.Where(d => (d.Receiver != null) && (d.Receiver.Country != null)).ToArray<LogisticsOrder2>().Length != 0) && CreateOrder.ShowDialog(datas, type));
        }

        /// <summary>
        /// The MD5 field is the Helper.GenMD5 digest of datas[0], the timestamp and datas[1],
        /// joined in that order. The query asks for page 1 with up to 100 records matching orderId.
        /// datas[0] is written without quotes, so it must be numeric text for the body to parse as
        /// JSON.
        /// </summary>
        private string GetJosnStr(long timestamp, string[] datas, string orderId)
        {
            string str = Helper.GenMD5((datas[0] + timestamp.ToString()) + datas[1], Encoding.UTF8);
            StringBuilder builder = new StringBuilder();
            builder.Append("{\"RequestName\":\"RecList\",");
            builder.Append(("\"icID\":" + datas[0]) + ",");
            builder.Append(("\"TimeStamp\":" + timestamp.ToString()) + ",");
            builder.Append(("\"MD5\":\"" + str) + "\",");
            builder.Append("\"iPage\":1,");
            builder.Append("\"iPagePer\":100,");
            builder.Append(("\"cqNum\":\"" + orderId) + "\"}");
            return builder.ToString();
        }

        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            string[] clientAccount = Helper.GetClientAccount();
            long timestamp = Helper.ToTimestamp();
            // Always requests the FILE_STORE_PDF type for a single tracking number, whereas
            // PrintLabels lets the user choose.
            string josnStr = Helper.GetJosnStr(timestamp, clientAccount, new string[] { package.TrackNumber }, new KeyValuePair<string, string>("FILE_STORE_PDF", "面单池标签"));
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
                    byte[] buffer = client.UploadData(Helper.printTypeUri2, "POST", Encoding.UTF8.GetBytes(josnStr));
                    WebHeaderCollection responseHeaders = client.ResponseHeaders;
                    // A JSON content type is returned as raw bytes as well. Other types are thrown
                    // as ReturnValue:cMess, shown by the catch, and end in a null result.
                    if ((responseHeaders.GetValues("Content-Type")[0] == "application/pdf") || (responseHeaders.GetValues("Content-Type")[0] == "application/json"))
                    {
                        return buffer;
                    }
                    JObject obj2 = JObject.Parse(Encoding.UTF8.GetString(buffer));
                    throw new Exception(obj2["ReturnValue"].Value<string>() + ":" + obj2["cMess"].Value<string>());
                }
            }
            catch (Exception exception)
            {
                MessageBoxHelper.ShowMessage(exception.Message);
            }
            return null;
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            string[] strArray = Enumerable.ToArray<string>(Enumerable.Select<LogisticsPackage, string>(packageList, pacakge => pacakge.TrackingNumber));
            PrintLabels labels = new PrintLabels(strArray);
            bool? nullable = labels.ShowDialog();
            // True only when the window set DialogResult to true; any other way of closing it
            // gives false.
            return ((nullable.GetValueOrDefault() == true) && nullable.HasValue);
        }

        /// <summary>
        /// Returns the cNo of the first record when ReturnValue is positive. A failed login check
        /// throws before any request is sent. Any failure of the upload itself becomes
        /// NotFoundServiceException, and a zero or negative code throws with the text from
        /// Helper.GetErrorMessage.
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            if (!Helper.ValidationLogin())
            {
                throw new Exception("单号不存在");
            }
            using (WebClient client = new WebClient())
            {
                long timestamp = Helper.ToTimestamp();
                string[] clientAccount = Helper.GetClientAccount();
                string josnStr = this.GetJosnStr(timestamp, clientAccount, package.TrackingNumber);
                string s = null;
                try
                {
                    s = Encoding.UTF8.GetString(client.UploadData(Helper.doApp, Encoding.UTF8.GetBytes(josnStr)));
                }
                catch
                {
                    throw new NotFoundServiceException();
                }
                JObject obj3 = JObject.Parse(s);
                int num = obj3["ReturnValue"].Value<int>();
                if (num > 0)
                {
                    return new LogisticsResult2(obj3["RecList"][0]["cNo"].Value<string>(), null);
                }
                throw new Exception(Helper.GetErrorMessage(num.ToString()));
            }
        }

        public void Dispose()
        {
        }
    }
}
