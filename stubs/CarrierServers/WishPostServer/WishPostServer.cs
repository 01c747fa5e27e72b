using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for the WishPost server (094 WishMail): XML posted to api/v2/create_order (an order
    /// kept under the tracking number it is given) and api/v2/generate_label (the address of the
    /// barcodes' PDF label, served at label?barcodes=...), answered as &lt;root&gt;&lt;status&gt;...;
    /// an unknown access_token is refused.
    /// </summary>
    public class WishPostServer : StandInServer
    {
        private readonly string _accessToken;

        /// <summary>
        /// Orders by their tracking number (barcode), as they were sent.
        /// </summary>
        public readonly Dictionary<string, XElement> Orders = new Dictionary<string, XElement>();

        public WishPostServer(string accessToken)
        {
            _accessToken = accessToken;
        }

        public static void Main(string[] args)
        {
            Run(new WishPostServer(args.Length > 1 ? args[1] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (path.EndsWith("/label"))
            {
                var barcodes = (context.Request.QueryString["barcodes"] ?? string.Empty).Split(',');
                Reply(context, Pdf.Create(barcodes.Select(b => b + " " + (string)Orders[b].Element("to")).ToArray()), "application/pdf");
                return;
            }
            var request = XElement.Parse(ReadBody(context));
            XElement reply;
            if ((string)request.Element("access_token") != _accessToken)
            {
                reply = Status("4000", "越权存取");
            }
            else if (path.EndsWith("/api/v2/create_order"))
            {
                var order = request.Element("order");
                if (order == null || new[] { "otype", "to", "recipient_country", "recipient_addres", "content" }.Any(n => string.IsNullOrWhiteSpace((string)order.Element(n))))
                {
                    reply = Status("1001", "缺少参数");
                }
                else
                {
                    string barcode = "WP" + (Orders.Count + 70001) + "CN";
                    Orders[barcode] = order;
                    reply = Status("0", null);
                    reply.Add(new XElement("barcode", barcode));
                }
            }
            else if (path.EndsWith("/api/v2/generate_label"))
            {
                var barcodes = request.Descendants("barcode").Select(b => b.Value).ToArray();
                reply = barcodes.Length > 0 && barcodes.All(Orders.ContainsKey) ? Status("0", null) : Status("1001", "缺少参数");
                if (reply.Element("status").Value == "0")
                {
                    reply.Add(new XElement("PDF_URL", Address + "label?barcodes=" + string.Join(",", barcodes)));
                }
            }
            else
            {
                reply = Status("9000", "未知错误");
            }
            Reply(context, new XDeclaration("1.0", "utf-8", null) + reply.ToString(), "text/xml");
        }

        private static XElement Status(string status, string message)
        {
            var root = new XElement("root", new XElement("status", status));
            if (message != null)
            {
                root.Add(new XElement("error_message", message));
            }
            return root;
        }
    }
}
