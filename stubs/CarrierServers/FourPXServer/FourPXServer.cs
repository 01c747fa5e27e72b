using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Web;
using System.Xml;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for the 4PX OrderOnline servers (080 FourPX, 077 EtsExpress): the order service's
    /// createAndPreAlertOrderService(New) and the tool service's findTrackingNumberService (SOAP,
    /// arg0 = the customer's token, arg1 = the requests), and label/printOrder, which answers the
    /// address of the PDF label it keeps.
    /// </summary>
    public class FourPXServer : StandInServer
    {
        private readonly string _token;

        /// <summary>
        /// The product (channel) codes the customer may ship with.
        /// </summary>
        public readonly HashSet<string> Products;

        /// <summary>
        /// Orders by orderNo: their fields (productCode, consigneeName ...) and the tracking number given.
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, string>> Orders = new Dictionary<string, Dictionary<string, string>>();

        private readonly List<byte[]> _labels = new List<byte[]>();

        public FourPXServer(string token, params string[] products)
        {
            _token = token;
            Products = new HashSet<string>(products);
        }

        public static void Main(string[] args)
        {
            Run(new FourPXServer(args.Length > 1 ? args[1] : "demo", args.Length > 2 ? args.Skip(2).ToArray() : new[] { "A1", "B1" }), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/label/files/"))
            {
                int index;
                if (int.TryParse(path.Substring(13).Replace(".pdf", string.Empty), out index) && index < _labels.Count)
                    Reply(context, _labels[index], "application/pdf");
                else
                    Reply(context, "not found", "text/plain", 404);
                return;
            }
            var body = ReadBody(context);
            if (path == "/label/printOrder")
            {
                Reply(context, PrintOrder(body), "text/xml");
                return;
            }
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(body);
            var operation = (XmlElement)doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
            var token = Child(operation, "arg0");
            var requests = operation.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "arg1").ToArray();
            IEnumerable<string> results;
            switch (operation.LocalName)
            {
                case "createAndPreAlertOrderService":
                case "createAndPreAlertOrderServiceNew":
                    results = requests.Select(r => token != _token ? Failure(Child(r, "orderNo"), "0001", "客户令牌无效", "Invalid token") : Create(r, operation.LocalName.EndsWith("New")));
                    break;
                case "findTrackingNumberService":
                    results = requests.Select(r => r.InnerText).Select(number => token != _token ? Failure(number, "0001", "客户令牌无效", "Invalid token")
                        : Orders.ContainsKey(number) ? "<ack>Success</ack><referenceNumber>" + Escape(number) + "</referenceNumber><trackingNumber>" + Orders[number]["trackingNumber"] + "</trackingNumber>"
                        : Failure(number, "0404", "订单不存在", "Order not found"));
                    break;
                default:
                    Reply(context, Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>unknown operation " + operation.LocalName + "</faultstring></soap:Fault>"), "text/xml", 500);
                    return;
            }
            Reply(context, Envelope("<ns2:" + operation.LocalName + "Response xmlns:ns2=\"" + operation.NamespaceURI + "\">" +
                string.Concat(results.Select(r => "<return>" + r + "<timestamp>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</timestamp></return>")) +
                "</ns2:" + operation.LocalName + "Response>"), "text/xml");
        }

        /// <summary>
        /// Checks one order as 4PX does and keeps it under the next tracking number.
        /// </summary>
        private string Create(XmlElement request, bool withFpxOrderNo)
        {
            var fields = request.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName != "declareInvoice").GroupBy(e => e.LocalName).ToDictionary(g => g.Key, g => g.First().InnerText);
            string value;
            var orderNo = fields.TryGetValue("orderNo", out value) ? value : null;
            if (string.IsNullOrWhiteSpace(orderNo))
                return Failure(orderNo, "1001", "客户单号不能为空", "orderNo is required");
            if (Orders.ContainsKey(orderNo))
                return Failure(orderNo, "1002", "客户单号已存在", "orderNo already exists");
            if (!fields.TryGetValue("productCode", out value) || !Products.Contains(value))
                return Failure(orderNo, "1003", "产品代码不存在", "productCode not found");
            if (new[] { "destinationCountryCode", "consigneeName", "street" }.Any(n => !fields.ContainsKey(n) || string.IsNullOrWhiteSpace(fields[n])))
                return Failure(orderNo, "1004", "收件人、地址和目的国家不能为空", "consignee, street and destination are required");
            var invoices = request.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "declareInvoice").ToArray();
            double price;
            int pieces;
            if (invoices.Length == 0 || invoices.Any(i => !double.TryParse(Child(i, "unitPrice"), out price) || price <= 0 || !int.TryParse(Child(i, "declarePieces"), out pieces) || pieces <= 0))
                return Failure(orderNo, "1005", "申报信息的件数和单价必须大于0", "declare pieces and unit price must be greater than 0");
            if (!fields.TryGetValue("trackingNumber", out value) || string.IsNullOrWhiteSpace(value))
                fields["trackingNumber"] = "RF" + (100000001 + Orders.Count) + "CN";
            Orders.Add(orderNo, fields);
            return "<ack>Success</ack><referenceNumber>" + Escape(orderNo) + "</referenceNumber><trackingNumber>" + fields["trackingNumber"] + "</trackingNumber>" +
                (withFpxOrderNo ? "<fpxOrderNo>4PX" + Orders.Count.ToString("D8") + "</fpxOrderNo>" : string.Empty);
        }

        /// <summary>
        /// token=...&amp;request=&lt;labelRequest&gt; (the XML as written, not encoded): the address of a
        /// PDF holding the labels of the tracking numbers asked for.
        /// </summary>
        private string PrintOrder(string body)
        {
            var index = body.IndexOf("&request=", StringComparison.Ordinal);
            var token = index < 0 ? null : HttpUtility.UrlDecode(body.Substring(0, index)).Replace("token=", string.Empty);
            if (token != _token)
                return "<response><success>false</success><errorMsg>客户令牌无效</errorMsg></response>";
            var request = new XmlDocument { XmlResolver = null };
            request.LoadXml(body.Substring(index + 9));
            var orders = request.GetElementsByTagName("trackingNumber").Cast<XmlNode>()
                .Select(n => Orders.Values.FirstOrDefault(o => o["trackingNumber"] == n.InnerText || o["orderNo"] == n.InnerText)).ToArray();
            if (orders.Length == 0 || orders.Contains(null))
                return "<response><success>false</success><errorMsg>跟踪号不存在</errorMsg></response>";
            _labels.Add(Pdf.Create(orders.SelectMany(o => new[] { o["trackingNumber"] + " " + o["productCode"], o["consigneeName"], o["street"] + ", " + (o.ContainsKey("city") ? o["city"] : string.Empty) + " " + o["destinationCountryCode"], string.Empty }).ToArray()));
            return "<response><success>true</success><data>" + Address + "label/files/" + (_labels.Count - 1) + ".pdf</data></response>";
        }

        private static string Failure(string number, string code, string cnMessage, string enMessage)
        {
            return "<ack>Failure</ack><referenceNumber>" + Escape(number) + "</referenceNumber><errors><code>" + code + "</code><cnMessage>" + cnMessage + "</cnMessage><cnAction>请修改后重新提交</cnAction><enMessage>" +
                enMessage + "</enMessage><enAction>Correct it and submit again</enAction><defineMessage>" + Escape(number) + "</defineMessage></errors>";
        }

        private static string Child(XmlElement element, string name)
        {
            var child = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
            return child == null ? null : child.InnerText;
        }

        private static string Escape(string value)
        {
            return SecurityElement.Escape(value ?? string.Empty);
        }

        private static string Envelope(string body)
        {
            return "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }
    }
}
