/*
 * Implements the shipping-carrier contracts for one carrier. Creating orders opens a dialog only
 * if at least one incoming order has a receiver with a country. Printing hands the packages to a
 * print dialog. A PDF label is fetched in two HTTP steps: GetUrls picks the tracking number,
 * GetUrl signs the stored account credentials into a query string, and GetPdfLabel reads a JSON
 * reply whose url field locates the PDF. The stored account array from LogisticsClientHelper
 * supplies the user name and key for the signed URL and for the XML order-search request built by
 * CreateXmlData. Tracking queries are not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;
using System.Xml;


using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Web;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.SFExpress.Properties;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;


namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// Holds no resources, so Dispose does nothing. Each method that needs the account settings
    /// reads them again instead of caching them.
    /// </summary>
    public class SFLogistics : ILogistics2, IDisposable, ILogistics5
    {
        IEnumerable<LogisticsPacket> Corpbillids;
        #region ILogistics2 成员

        public LogisticsCompany Company
        {
            get { return LogisticsCompany.SFExpress; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            var a = Enum.GetNames(typeof(CountryOptions));
            var curOrders = from d in datas
                            where d.Receiver != null && d.Receiver.Country != null
                            select d;
            // ToArray runs the filter over the whole collection. If no order has both a receiver
            // and a receiver country, a message is shown, no dialog opens, and false is returned.
            if (curOrders.ToArray().Length == 0)
            {
                MessageBoxHelper.ShowMessage(Resources.OnlyRussianOrdersSupport);
                return false;
            }
            else
            {
                // The filter only decides whether the dialog opens. The dialog receives the
                // complete datas collection, and its return value becomes the result.
                return CreateOrder.ShowDialog(datas, type);
            }
        }

        #endregion

        #region ILogistics5 成员

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Always throws NotSupportedException. Callers cannot get tracking results through
            // this carrier.
            throw new NotSupportedException();
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 订单数据转换为xml
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        private string CreateXmlData(string orderID)
        {
            // The writer emits UTF-8 without a byte-order mark, so the decoded string does not
            // begin with a BOM character. The using block must close before ToArray so that all
            // buffered output reaches the stream.
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Encoding = new UTF8Encoding(false);
            setting.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, setting))
            {
                writer.WriteStartElement("Request");
                // CreateArrtibuteString must run straight after WriteStartElement, because
                // XmlWriter accepts attributes only before an element's content.
                CreateArrtibuteString(writer, "service", "OrderSearchService");
                CreateArrtibuteString(writer, "lang", "zh-CN");
                var accountInfo = LogisticsClientHelper.Read(LogisticsCompany.SFExpress);
                // Head becomes "user,key" only when the stored array has two or three entries. A
                // null or one-entry array writes a bare "," instead.
                if (accountInfo != null && accountInfo.Length >= 2 && accountInfo.Length <= 3)
                {
                    writer.WriteElementString("Head", string.Format("{0},{1}", accountInfo[0], accountInfo[1]));
                }
                else
                {
                    writer.WriteElementString("Head", ",");
                }
                #region 查询路由参数
                //<Body>
                writer.WriteStartElement("Body");
                writer.WriteStartElement("OrderSearch");
                // A blank orderID writes no attribute, so the request then holds an empty
                // OrderSearch element.
                CreateArrtibuteString(writer, "orderid", orderID);
                writer.WriteEndElement();
                writer.WriteEndElement();
                #endregion
                writer.WriteEndElement();
            }
            // The bytes are decoded with the same UTF-8 encoding the writer used, so non-ASCII
            // values survive the round trip.
            byte[] data = stream.ToArray();
            return Encoding.UTF8.GetString(data);
        }
        private void CreateArrtibuteString(XmlWriter writer, string name, string value)
        {
            // Null, empty or whitespace values produce no attribute at all, rather than an empty
            // one.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteAttributeString(name, value);
            }

        }
        #endregion

        #region ILogistics 成员
        /// <summary>
        /// 获取打印标签
        /// </summary>
        /// <param name="packageList">包含的包裹</param>
        /// <param name="type">店铺类型</param>
        /// <returns>是否成功打印标签</returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // ShowDialog returns a nullable bool. Only an explicit true counts as success; a null
            // or false result returns false.
            bool? dialogResult = new PrintLabels(packageList).ShowDialog();
            return dialogResult.HasValue && dialogResult.Value == true;
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {

        }

        #endregion


        #region ILogistics3 成员
        /// <summary>
        /// 获取包裹PdfLabel
        /// </summary>
        /// <param name="package">包裹</param>
        /// <param name="type">店铺类型</param>
        /// <returns>Pdf数据</returns>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            // One WebClient serves two requests. The first returns a JSON description of the
            // label, and the second downloads the PDF bytes from the address that JSON names.
            using (WebClient client = new WebClient())
            {
                string result = string.Empty;
                try
                {
                     result = Encoding.UTF8.GetString(client.DownloadData(GetUrls(package)));
                }
                catch (Exception ex)
                {
                    // A download failure reaches the caller as a plain Exception that carries the
                    // original message text.
                    throw new Exception(ex.Message);
                }
                // The reply must be a JSON object with a boolean "success". When it is true, "url"
                // holds the PDF address; otherwise the text in "exception" is thrown.
                var jobjs = JObject.Parse(result);
                var issuccess = jobjs["success"].Value<bool>();
                if (issuccess == true)
                {
                    return client.DownloadData(jobjs["url"].Value<string>());
                }
                else
                {
                    throw new Exception(jobjs["exception"].Value<string>());
                            
                }
            }
        }
        /// <summary>
        /// 根据账号查询信息和顺丰逻辑获取pdfUrl
        /// </summary>
        /// <param name="Lists"></param>
        /// <returns></returns>
        private string GetUrls(LogisticsPacket Lists)
        {
            // Sent as the jianhuodan query value. It is fixed to "false" here.
            string agresst = "false";//是否是代理

            string[] strs = LogisticsClientHelper.Read(LogisticsCompany.SFExpress);
            List<string> mailnolist = new List<string>();
            List<string> orderidlist = new List<string>();
            // PostAccountId is used as the mail number only when it matches "SF" followed by one
            // or more digits, e.g. "SF12345". Values such as "ABC1", or a blank PostAccountId,
            // fall back to TrackNumber.
            Regex reg = new Regex(@"^SF[\d]+$");
            if (!string.IsNullOrWhiteSpace(Lists.PostAccountId))
            {

                if (reg.IsMatch(Lists.PostAccountId))
                {
                    mailnolist.Add(Lists.PostAccountId);

                }
                else
                {
                    mailnolist.Add(Lists.TrackNumber);
                }
            }
            else
            {
                mailnolist.Add(Lists.TrackNumber);
            }
            // When PackageId is blank the list stays empty, and Join then sends an empty orderid.
            if (!string.IsNullOrWhiteSpace(Lists.PackageId))
            {
                orderidlist.Add(Lists.PackageId);
            }
            // Each list holds at most one entry, so each join yields a single value or an empty
            // string.
            return GetUrl(string.Join(",", mailnolist.ToArray()), string.Join(",", orderidlist.ToArray()), strs, agresst);
        }
        /// <summary>
        /// 获取url
        /// </summary>
        /// <param name="mailno"></param>
        /// <param name="orderid"></param>
        /// <param name="strs"></param>
        /// <param name="agresst"></param>
        /// <returns></returns>
        private string GetUrl(string mailno, string orderid, string[] strs, string agresst)
        {
            // strs must hold at least two entries, a user name and a key. Fewer entries throw
            // IndexOutOfRangeException, and a null array throws NullReferenceException.
            string username = strs[0].Trim();
            string Signature = username + strs[1].Trim();
            string nopdf = "true";//一张合并ＰＤＦ
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            // The signature is the Base64 form of an MD5 hash over the UTF-8 bytes of the trimmed
            // user name followed by the trimmed key.
            string sign = Convert.ToBase64String(md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(Signature)));
            // Only the signature is URL-encoded, since Base64 can contain '+', '/' and '='.
            // mailno, orderid and the untrimmed strs[0] are inserted as given, and onepdf is
            // always "true".
            string url = "http://sfapi.trackmeeasy.com/ruserver/api/getLabelUrl.action?mailno=" + mailno + "&orderid=" + orderid + "&onepdf=" + nopdf + "&jianhuodan=" + agresst + "&username=" + strs[0] + "&signature=" + HttpUtility.UrlEncode(sign);
            return url;
        }

        #endregion
    }


}
