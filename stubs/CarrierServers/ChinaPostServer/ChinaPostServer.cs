using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for China Post's shipping server (069/070): forms of logistics_interface (XML),
    /// data_digest (Base64 MD5 of the XML and the customer's key), msg_type and ecCompanyId, posted to
    /// produceWeb/barCodesAssgineServlet (BAR_CODES: mail numbers), mqrysrv/OrderImportMultiServlet
    /// (B2C_TRADE: orders) and mqrysrv/LabelPdfDownloadServlet (LABEL_PDF: PDF labels); answers with
    /// the reason codes of ChinaPostInformation/ErrorSource.xml.
    /// </summary>
    public class ChinaPostServer : StandInServer
    {
        private readonly string _ecCompanyId;
        private readonly string _key;

        /// <summary>
        /// Mail numbers handed out and not yet used.
        /// </summary>
        public readonly List<string> FreeMailNos = new List<string>();

        /// <summary>
        /// Orders by mail number: their fields (logisticsOrderId, rname, rcountry, logisticsBiz ...).
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, string>> Orders = new Dictionary<string, Dictionary<string, string>>();

        private int _next = 1;

        public ChinaPostServer(string ecCompanyId, string key)
        {
            _ecCompanyId = ecCompanyId;
            _key = key;
        }

        public static void Main(string[] args)
        {
            Run(new ChinaPostServer(args.Length > 2 ? args[1] : "90000001", args.Length > 2 ? args[2] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(ReadBody(context), Encoding.UTF8);
            var xml = form["logistics_interface"] ?? string.Empty;
            XmlDocument doc;
            string reason = Check(form, xml, out doc);
            if (reason == null)
            {
                switch (context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1))
                {
                    case "barCodesAssgineServlet":
                        var mailNo = "LK" + (_next++).ToString("D9") + "CN";
                        FreeMailNos.Add(mailNo);
                        Reply(context, "<response><success>true</success><barCode>" + mailNo + "</barCode></response>", "text/xml");
                        return;
                    case "OrderImportMultiServlet":
                        reason = Import(doc, out mailNo);
                        if (reason == null)
                        {
                            Reply(context, "<responses><responseItems><response><success>true</success><mailnum>" + mailNo + "</mailnum></response></responseItems></responses>", "text/xml");
                            return;
                        }
                        break;
                    case "LabelPdfDownloadServlet":
                        var mailNos = (Text(doc.DocumentElement, "mailNos") ?? string.Empty).Split(',');
                        if (mailNos.All(Orders.ContainsKey))
                        {
                            Reply(context, Pdf.Create(mailNos.SelectMany(m => new[] { m + " " + Orders[m]["logisticsBiz"], Orders[m]["rname"], Orders[m]["raddress"] + ", " + Orders[m]["rcity"] + " " + Orders[m]["rcountry"], string.Empty }).ToArray()), "application/pdf");
                            return;
                        }
                        reason = "B05";
                        break;
                    default:
                        reason = "S04";
                        break;
                }
            }
            Reply(context, "<response><success>false</success><reason>" + reason + "</reason></response>", "text/xml");
        }

        /// <summary>
        /// The reason code of a request that is refused as a whole, else null.
        /// </summary>
        private string Check(NameValueCollection form, string xml, out XmlDocument doc)
        {
            doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return "S01";
            }
            if (form["ecCompanyId"] != _ecCompanyId)
            {
                return "S03";
            }
            using (var md5 = MD5.Create())
            {
                return form["data_digest"] == Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(xml + _key))) ? null : "S02";
            }
        }

        /// <summary>
        /// Keeps an order under a mail number handed out before; the reason code when refused.
        /// </summary>
        private string Import(XmlDocument doc, out string mailNo)
        {
            var order = (XmlElement)doc.GetElementsByTagName("order")[0];
            mailNo = order == null ? null : Text(order, "mailNo");
            if (order == null)
            {
                return "S05";
            }
            var fields = order.ChildNodes.OfType<XmlElement>().Where(e => e.Name != "orderInfos").ToDictionary(e => e.Name, e => e.InnerText);
            if (new[] { "logisticsOrderId", "logisticsBiz", "rname", "raddress", "rcity", "rcountry" }.Any(n => !fields.ContainsKey(n))
                || order.GetElementsByTagName("product").Count == 0)
            {
                return "B01";
            }
            if (Orders.Values.Any(o => o["logisticsOrderId"] == fields["logisticsOrderId"]))
            {
                return "B02";
            }
            if (mailNo == null || !FreeMailNos.Remove(mailNo))
            {
                return Orders.ContainsKey(mailNo ?? string.Empty) ? "B03" : "B05";
            }
            Orders.Add(mailNo, fields);
            return null;
        }

        private static string Text(XmlElement element, string name)
        {
            var nodes = element.GetElementsByTagName(name);
            return nodes.Count == 0 ? null : nodes[0].InnerText;
        }
    }
}
