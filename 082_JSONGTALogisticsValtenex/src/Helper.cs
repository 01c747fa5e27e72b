/*
 * Builds the service endpoint URLs from a base address read from the appSettings key
 * ValtenexServiceUri, which has a built-in fallback, and offers credential and label helpers to
 * the rest of the module. Credentials come from LogisticsClientHelper as a two-element array, with
 * the client id at index 0 and the auth token at index 1. ValidationLogin makes sure both values
 * exist and opens LoginWindow when they do not. The XML builders and GetLabelUri rely on that same
 * array layout.
 */
using JSON.GTA.Logistics.Valtenex.Properties;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics.Valtenex
{
    public static class Helper
    {
        // 服务地址：appSettings ValtenexServiceUri，未设置时为物流商的地址
        public static readonly string ServiceUri = System.Configuration.ConfigurationManager.AppSettings["ValtenexServiceUri"] ?? "http://system.6ls.cc/";
        /// <summary>
        /// These URLs are computed once when the type is initialized, so a later change to the
        /// configured base address is not seen until the application restarts.
        /// </summary>
        public static readonly string addDJCCorder = ServiceUri + "WebCOrder?action=addYBCorder";
        public static readonly string getChannelUrl = ServiceUri + "WebCOrder?action=getChannel";
        public static readonly string getReOrderBillid = ServiceUri + "WebCOrder?action=getReOrderBillid";
        public static readonly string getOrderPrintLabel = ServiceUri + "WebCOrder?action=getOrderPrintLabel";

        /// <summary>
        /// 检查当前的登录信息是否有效
        /// </summary>
        public static bool ValidationLogin()
        {
            string[] datas = LogisticsClientHelper.Read(LogisticsCompany.Valtenex);
            // Both stored values must be present and non-blank. Anything else, including a null
            // result, falls through to the login dialog, whose result is returned; that result is
            // true only after the user saves new values.
            if (datas != null && datas.Length == 2 && !string.IsNullOrWhiteSpace(datas[0]) && !string.IsNullOrWhiteSpace(datas[1]))
            {
                return true;
            }
            else
            {
                return LoginWindow.ShowWindow();
            }
        }

        /// <summary>
        /// 组装登录xml字符串方法
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string GetLoginXml(string[] datas)
        {
            MemoryStream stream = new MemoryStream();

            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            // The true argument makes the writer emit a byte order mark, which the Substring at
            // the end removes again.
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("CreateAndPreAlertOrderService");
                writer.WriteElementString("authtoken", datas[1]);
                writer.WriteElementString("clientid", datas[0]);
                writer.WriteFullEndElement();
            }


            string str = Encoding.UTF8.GetString(stream.ToArray());
            // Cutting at the first '<' drops the decoded byte order mark character, so the string
            // starts at the XML declaration.
            return str.Substring(str.IndexOf('<'));
        }

        public static string[] GetCusPas()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.Valtenex);
        }

        /// <summary>
        /// 取得公司单号的标签地址(getOrderPrintLabel)：paper 为纸张规格，content 为打印内容(1 地址,2 报关,3 配货，逗号分隔)
        /// </summary>
        public static string GetLabelUri(string[] corpbillids, string paper, string content, bool isPrintTime)
        {
            // Credentials are read here without any check, so callers are expected to have passed
            // ValidationLogin first; a null or short array fails on the indexing below.
            string[] datas = GetCusPas();
            MemoryStream stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("GeOrdertPrintServiceRequest");
                writer.WriteElementString("authtoken", datas[1]);
                writer.WriteElementString("clientid", datas[0]);
                // Several ids travel in one element, e.g. {"A1","B2"} becomes "A1,B2".
                writer.WriteElementString("corpbillid", string.Join(",", corpbillids));
                writer.WriteElementString("url", ServiceUri);
                writer.WriteElementString("paper", paper);
                writer.WriteElementString("content", content);
                writer.WriteElementString("ifprinttime", isPrintTime ? "1" : "0");
                writer.WriteEndElement();
            }
            string xml = Encoding.UTF8.GetString(stream.ToArray());
            // The XML, cut at its first '<', is URL-encoded and sent as the single form field xml.
            // The result is converted to UTF-8 bytes so that ContentLength matches the body
            // exactly.
            byte[] body = Encoding.UTF8.GetBytes("xml=" + System.Web.HttpUtility.UrlEncode(xml.Substring(xml.IndexOf('<'))));
            string result;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(getOrderPrintLabel);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch
            {
                // Every failure while sending or reading is replaced by NotFoundServiceException
                // without the original detail. This includes HTTP error statuses, which
                // GetResponse raises as WebException.
                throw new NotFoundServiceException();
            }
            // A null XmlResolver keeps LoadXml from fetching external DTDs or entities named in
            // the reply.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(result);
            // Only an Ack text of exactly true, with matching case, counts as success; otherwise
            // the text of the Errror element becomes the exception message.
            if (string.Compare(doc.GetElementInnerText("Ack"), "true") == 0)
            {
                return doc.GetElementInnerText("printurl");
            }
            throw new Exception(doc.GetElementInnerText("Errror"));
        }
    }
}
