/*
 * Implements the Selberia Express logistics provider: order creation is handed to a dialog, and
 * labels are requested from the single endpoint Helper.doApp. Each label request first posts a
 * TimeStamp request, then sends EPostPdf signed with an MD5 of the first account value, that
 * timestamp and the second account value. Tracking queries are not supported.
 */
namespace JSON.GTA.Logistics.Selberia
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.Entity;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Text;

    public class SelberiaLogistics : ILogistics2, IDisposable, ILogistics5
    {
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.SelberiaExpress;
            }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The dialog opens only if at least one order has both a receiver and a receiver
            // country; otherwise the && short-circuits and false is returned without any UI.
            return (((from d in datas
                where !ReferenceEquals(d.Receiver, null) && !ReferenceEquals(d.Receiver.Country, null)
                select d).ToArray<LogisticsOrder2>().Length > 0) && CreateOrder.ShowDialog(datas, type));
        }

        public void Dispose()
        {
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Account lookup and both requests happen only after a successful login check.
            if (Helper.ValidationLogin())
            {
                string[] strArray = Helper.GetClientAccount();
                try
                {
                    long num;
                    using (WebClient client = new WebClient())
                    {
                        string s = Encoding.UTF8.GetString(client.UploadData(Helper.doApp, Encoding.UTF8.GetBytes("{\"RequestName\":\"TimeStamp\"}")));
                        JObject obj2 = JObject.Parse(s);
                        num = obj2["ReturnValue"].Value<long>();
                    }
                    // The signature is tied to the server timestamp, so it must be computed after
                    // the first request and sent with that same timestamp.
                    string str2 = Helper.GenMD5(strArray[0] + num + strArray[1], Encoding.UTF8);
                    StringBuilder builder = new StringBuilder();
                    foreach (LogisticsPackage package in packageList)
                    {
                        builder.Append(package.TrackingNumber);
                        builder.Append(",");
                    }
                    // Drops the trailing comma, so "A,B," becomes "A,B". An empty packageList
                    // leaves length 0, and Remove(-1, 1) throws, which the catch below turns into
                    // the error message.
                    builder.Remove(builder.Length - 1, 1);
                    string str3 = "{\"RequestName\":\"EPostPdf\",\"icID\":" + strArray[0] + ",\"TimeStamp\":" + num + ",\"MD5\":\"" + str2 + "\",\"cqNo\":\"" + builder.ToString() + "\"}";
                    using (WebClient client2 = new WebClient())
                    {
                        Encoding encoding = Encoding.UTF8;
                        byte[] bytes = Encoding.UTF8.GetBytes(str3);
                        string str = encoding.GetString(client2.UploadData(Helper.doApp, bytes));
                    }
                }
                catch (Exception)
                {
                    ControlLibrary.MessageBoxHelper.ShowDialogMessage("服务器链接异常，请稍后再试或者联系示例快运客户！", null);
                }
            }
            // Whatever the server returns, this method reports false.
            return false;
        }

        /// <summary>
        /// 一个跟踪号的PDF标签(EPostPdf，签名同打印标签)，工厂的ILogistics5
        /// </summary>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            string[] account = Helper.GetClientAccount();
            using (WebClient client = new WebClient())
            {
                // Unlike GetPrintLabels, this has no login check and no catch, so network or parse
                // failures reach the caller. One client serves both the timestamp and PDF
                // requests.
                long num = JObject.Parse(Encoding.UTF8.GetString(client.UploadData(Helper.doApp, Encoding.UTF8.GetBytes("{\"RequestName\":\"TimeStamp\"}"))))["ReturnValue"].Value<long>();
                string md5 = Helper.GenMD5(account[0] + num + account[1], Encoding.UTF8);
                // The raw response bytes are returned as the PDF.
                return client.UploadData(Helper.doApp, Encoding.UTF8.GetBytes("{\"RequestName\":\"EPostPdf\",\"icID\":" + account[0] + ",\"TimeStamp\":" + num + ",\"MD5\":\"" + md5 + "\",\"cqNo\":\"" + package.TrackNumber + "\"}"));
            }
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }
    }
}
