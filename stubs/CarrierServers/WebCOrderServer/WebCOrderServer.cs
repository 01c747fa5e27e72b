using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for the WebCOrder carriers' server: forms of xml=&lt;request&gt; posted to
    /// WebCOrder?action=getChannel | addYBCorder | getReOrderBillid | getOrderPrintLabel, answered in
    /// XML (a refused account answers a CreateOrderService document); the label address it gives
    /// (WebCOrder?action=label) serves the orders' labels as a PDF.
    /// </summary>
    public class WebCOrderServer : StandInServer
    {
        private readonly string _clientId;
        private readonly string _authToken;

        public readonly Dictionary<string, string> Channels = new Dictionary<string, string> { { "3301", "E邮宝" }, { "3302", "挂号小包" } };

        /// <summary>
        /// Orders by their company bill id (corpbillid), as they were sent, with the tracking number given (billid).
        /// </summary>
        public readonly Dictionary<string, XElement> Orders = new Dictionary<string, XElement>();

        public WebCOrderServer(string clientId, string authToken)
        {
            _clientId = clientId;
            _authToken = authToken;
        }

        public static void Main(string[] args)
        {
            Run(new WebCOrderServer(args.Length > 2 ? args[1] : "demo", args.Length > 2 ? args[2] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            string action = context.Request.QueryString["action"];
            if (action == "label")
            {
                var ids = (context.Request.QueryString["corpbillid"] ?? string.Empty).Split(',');
                Reply(context, Pdf.Create(new[] { "Label " + context.Request.QueryString["paper"] }.Concat(ids.Select(id => id + " " + (string)Orders[id].Element("billid"))).ToArray()), "application/pdf");
                return;
            }
            string body = ReadBody(context);
            int start = body.IndexOf("xml=");
            var request = XElement.Parse(HttpUtility.UrlDecode(start < 0 ? body : body.Substring(start + 4), Encoding.UTF8));
            XElement reply;
            if ((string)request.Element("clientid") != _clientId || (string)request.Element("authtoken") != _authToken)
            {
                reply = new XElement("CreateOrderService", new XElement("Ack", "客户编号或授权码错误"));
            }
            else
            {
                switch (action)
                {
                    case "getChannel":
                        reply = new XElement("Channel", Channels.SelectMany(c => new[] { new XElement("channelid", c.Key), new XElement("channelname", c.Value) }));
                        break;
                    case "addYBCorder":
                        reply = AddOrder(request.Descendants("CreateAndPreAlertOrderRequest").Single());
                        break;
                    case "getReOrderBillid":
                        var query = request.Element("ChannelAndCorpBillidArray");
                        XElement order;
                        reply = Orders.TryGetValue((string)query.Element("corpbillid"), out order) && (string)order.Element("channelid") == (string)query.Element("channelid")
                            ? new XElement("ChannelAndCorpBillidServiceResponse", new XElement("Ack", "true"), new XElement("rebillid", (string)order.Element("billid")))
                            : new XElement("ChannelAndCorpBillidServiceResponse", new XElement("Ack", "false"), new XElement("Errror", "单号不存在"));
                        break;
                    case "getOrderPrintLabel":
                        var ids = ((string)request.Element("corpbillid") ?? string.Empty).Split(',');
                        reply = ids.All(Orders.ContainsKey)
                            ? new XElement("GeOrdertPrintServiceResponse", new XElement("Ack", "true"), new XElement("printurl", Address + "WebCOrder?action=label&corpbillid=" +
                                HttpUtility.UrlEncode(string.Join(",", ids)) + "&paper=" + HttpUtility.UrlEncode((string)request.Element("paper"))))
                            : new XElement("GeOrdertPrintServiceResponse", new XElement("Ack", "false"), new XElement("Errror", "单号不存在"));
                        break;
                    default:
                        reply = new XElement("CreateOrderService", new XElement("Ack", "未知的操作"));
                        break;
                }
            }
            Reply(context, new XDeclaration("1.0", "utf-8", null) + reply.ToString(), "text/xml");
        }

        /// <summary>
        /// Checks the order as the carrier does, keeps it under the next company bill id and gives it
        /// a tracking number when it brought none.
        /// </summary>
        private XElement AddOrder(XElement order)
        {
            string error = null;
            var invoices = order.Descendants("DeclareInvoice").ToArray();
            if (!Channels.ContainsKey((string)order.Element("channelid") ?? string.Empty))
            {
                error = "渠道不存在";
            }
            else if (string.IsNullOrWhiteSpace((string)order.Element("recname")) || string.IsNullOrWhiteSpace((string)order.Element("recaddr")) || string.IsNullOrWhiteSpace((string)order.Element("country")))
            {
                error = "收件人姓名、地址和国家不能为空";
            }
            else if (invoices.Length == 0 || invoices.Any(i => string.IsNullOrWhiteSpace((string)i.Element("itemcustoms")) || (decimal?)i.Element("itemsbprice") <= 0))
            {
                error = "申报信息不完整";
            }
            if (error != null)
            {
                return new XElement("CreateAndPreAlertOrderResponse", new XElement("Ack", "数据校验失败"), new XElement("Error", error));
            }
            string corpBillId = (Orders.Count + 90001).ToString();
            if (string.IsNullOrWhiteSpace((string)order.Element("billid")))
            {
                order.SetElementValue("billid", "WC" + corpBillId + "CN");
            }
            Orders[corpBillId] = order;
            return new XElement("CreateAndPreAlertOrderResponse", new XElement("Ack", "执行成功！"), order.Element("billid"),
                new XElement("corpbillid", corpBillId), order.Element("channelid"));
        }
    }
}
