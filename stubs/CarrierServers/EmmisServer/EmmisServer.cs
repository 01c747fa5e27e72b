using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for an EMMIS carrier server (075 EmmisLogistics): the SOAP operations of
    /// LogisticsService.svc (Verify, GetLogisticsWay, GetLabelType, CreateOrder, GetLogisticsInfo)
    /// and GenerateLabels.ashx (PDF labels), answered from the account, channels and orders it holds.
    /// </summary>
    public class EmmisServer : StandInServer
    {
        private const string ServiceNamespace = "http://tempuri.org/";
        private const string EntityNamespace = "http://schemas.datacontract.org/2004/07/JSON.Logistics.Emmis.Entity";

        private readonly int _clientId;
        private readonly string _clientAccount;

        /// <summary>
        /// Orders by their number (Id), each with the tracking number given to it.
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, string>> Orders = new Dictionary<string, Dictionary<string, string>>();

        public readonly string[] ShippingWays = { "EMS", "ePacket", "Registered Air Mail" };

        public readonly string[] LabelTypes = { "10x10", "A4" };

        public EmmisServer(int clientId, string clientAccount)
        {
            _clientId = clientId;
            _clientAccount = clientAccount;
        }

        public static void Main(string[] args)
        {
            Run(new EmmisServer(args.Length > 2 ? int.Parse(args[1]) : 1, args.Length > 2 ? args[2] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path.EndsWith("/GenerateLabels.ashx", StringComparison.OrdinalIgnoreCase))
            {
                GenerateLabels(context);
                return;
            }
            if (!path.EndsWith("/LogisticsService.svc", StringComparison.OrdinalIgnoreCase))
            {
                Reply(context, "not found", "text/plain", 404);
                return;
            }
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(ReadBody(context));
            var operation = doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild as XmlElement;
            try
            {
                Reply(context, Envelope("<" + operation.LocalName + "Response xmlns=\"" + ServiceNamespace + "\">" + Answer(operation) + "</" + operation.LocalName + "Response>"), "text/xml");
            }
            catch (ArgumentException ex)
            {
                Reply(context, Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></s:Fault>"), "text/xml", 500);
            }
        }

        private string Answer(XmlElement operation)
        {
            switch (operation.LocalName)
            {
                case "Verify":
                    return "<VerifyResult>" + (IsAccount(operation) ? "true" : "false") + "</VerifyResult>";
                case "GetLogisticsWay":
                    return List("GetLogisticsWayResult", ShippingWays);
                case "GetLabelType":
                    return List("GetLabelTypeResult", LabelTypes);
                case "CreateOrder":
                    return "<CreateOrderResult xmlns:a=\"" + EntityNamespace + "\"><a:TrackingNumber>" + CreateOrder(operation) + "</a:TrackingNumber></CreateOrderResult>";
                case "GetLogisticsInfo":
                    CheckAccount(operation);
                    Dictionary<string, string> order;
                    if (!Orders.TryGetValue(Value(operation, "number") ?? string.Empty, out order))
                    {
                        throw new ArgumentException("订单不存在");
                    }
                    return "<GetLogisticsInfoResult xmlns:a=\"" + EntityNamespace + "\"><a:ShippingWay>" + SecurityElement.Escape(order["ShippingWay"]) +
                        "</a:ShippingWay><a:TrackingNumber>" + order["TrackingNumber"] + "</a:TrackingNumber></GetLogisticsInfoResult>";
                default:
                    throw new ArgumentException("未知的操作 " + operation.LocalName);
            }
        }

        /// <summary>
        /// Checks the order as the carrier does, keeps it and gives it the next tracking number.
        /// </summary>
        private string CreateOrder(XmlElement operation)
        {
            CheckAccount(operation);
            var fields = operation.GetElementsByTagName("order", ServiceNamespace)[0].ChildNodes.Cast<XmlNode>().ToDictionary(n => n.LocalName, n => n.InnerText);
            foreach (var name in new[] { "Id", "Name", "Street", "Country" })
            {
                if (string.IsNullOrWhiteSpace(fields[name]))
                {
                    throw new ArgumentException(name + " 不能为空");
                }
            }
            if (!ShippingWays.Contains(fields["ShippingWay"]))
            {
                throw new ArgumentException("物流渠道不存在：" + fields["ShippingWay"]);
            }
            double amount;
            if (!double.TryParse(fields["DeclareAmount"], out amount) || amount <= 0)
            {
                throw new ArgumentException("申报价值必须大于0");
            }
            if (Orders.ContainsKey(fields["Id"]))
            {
                throw new ArgumentException("订单已存在：" + fields["Id"]);
            }
            fields["TrackingNumber"] = string.IsNullOrWhiteSpace(fields["TrackingNumber"]) ? "EM" + (100000001 + Orders.Count) + "CN" : fields["TrackingNumber"];
            Orders.Add(fields["Id"], fields);
            return fields["TrackingNumber"];
        }

        private void GenerateLabels(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var numbers = (query["Number"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var orders = numbers.Select(n => Orders.Values.FirstOrDefault(o => o["TrackingNumber"] == n)).ToArray();
            if (query["clientId"] != _clientId.ToString() || !LabelTypes.Contains(query["type"]) || orders.Length == 0 || orders.Contains(null))
            {
                Reply(context, "标签参数错误或运单号不存在", "text/plain");
                return;
            }
            Reply(context, Pdf.Create(orders.SelectMany(o => new[] { o["TrackingNumber"] + " " + o["ShippingWay"], o["Name"], o["Street"] + ", " + o["City"] + " " + o["Country"], string.Empty }).ToArray()), "application/pdf");
        }

        private bool IsAccount(XmlElement operation)
        {
            return Value(operation, "clientId") == _clientId.ToString() && Value(operation, "clientAccount") == _clientAccount;
        }

        private void CheckAccount(XmlElement operation)
        {
            if (!IsAccount(operation))
            {
                throw new ArgumentException("授权账号无效");
            }
        }

        private static string Value(XmlElement operation, string name)
        {
            var nodes = operation.GetElementsByTagName(name, ServiceNamespace);
            return nodes.Count == 0 ? null : nodes[0].InnerText;
        }

        private static string List(string name, IEnumerable<string> values)
        {
            return "<" + name + " xmlns:a=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">" + string.Concat(values.Select(v => "<a:string>" + SecurityElement.Escape(v) + "</a:string>")) + "</" + name + ">";
        }

        private static string Envelope(string body)
        {
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>";
        }
    }
}
