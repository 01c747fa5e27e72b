using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for a Hualei-system carrier's server: selectAuth.htm (username, password →
    /// customer_id, customer_userid), getProductList.htm, createOrderApi.htm (form param=order JSON),
    /// getOrderTrackingNumber.htm (documentCode), postOrderApi.htm (forecast) and
    /// order/FastRpt/PDF_NEW.aspx (order_id list → PDF); replies carry "ack", refusals a "message".
    /// </summary>
    public class HualeiServer : StandInServer
    {
        private readonly string _userName;
        private readonly string _password;
        public const string CustomerId = "21";
        public const string CustomerUserId = "99";

        public readonly Dictionary<string, string> Products = new Dictionary<string, string> { { "101", "E邮宝" }, { "102", "DHL小包" } };

        /// <summary>
        /// Orders by their order_id, as they were sent, with the tracking number given (tracking_number).
        /// </summary>
        public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();

        /// <summary>
        /// The customer invoice codes forecast through postOrderApi.htm.
        /// </summary>
        public readonly List<string> Forecasts = new List<string>();

        public HualeiServer(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        public static void Main(string[] args)
        {
            Run(new HualeiServer(args.Length > 2 ? args[1] : "demo", args.Length > 2 ? args[2] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string path = context.Request.Url.AbsolutePath;
            JToken reply;
            if (path.EndsWith("/PDF_NEW.aspx"))
            {
                var ids = (query["order_id"] ?? string.Empty).Split(',');
                if (ids.All(Orders.ContainsKey))
                {
                    Reply(context, Pdf.Create(new[] { "Label " + query["Format"] }.Concat(ids.Select(id => id + " " + (string)Orders[id]["tracking_number"])).ToArray()), "application/pdf");
                    return;
                }
                reply = Refused("订单不存在");
            }
            else if (path.EndsWith("/selectAuth.htm"))
            {
                reply = query["username"] == _userName && query["password"] == _password
                    ? new JObject { { "ack", "true" }, { "customer_id", CustomerId }, { "customer_userid", CustomerUserId } }
                    : Refused("用户名或密码错误");
            }
            else if (path.EndsWith("/getProductList.htm"))
            {
                reply = new JArray(Products.Select(p => new JObject { { "product_id", p.Key }, { "product_shortname", p.Value } }));
            }
            else if (path.EndsWith("/createOrderApi.htm"))
            {
                string body = ReadBody(context);
                string param = body.StartsWith("param=") ? body.Substring(6) : body;
                reply = AddOrder(JObject.Parse(param.StartsWith("{") ? param : HttpUtility.UrlDecode(param, Encoding.UTF8)));
            }
            else if (path.EndsWith("/getOrderTrackingNumber.htm"))
            {
                JObject order;
                reply = Orders.TryGetValue(query["documentCode"] ?? string.Empty, out order)
                    ? new JObject { { "ack", "true" }, { "tracking_number", order["tracking_number"] } }
                    : Refused("订单不存在");
            }
            else if (path.EndsWith("/postOrderApi.htm"))
            {
                bool known = query["customer_id"] == CustomerId && Orders.Values.Any(o => (string)o["order_customerinvoicecode"] == query["order_customerinvoicecode"]);
                if (known)
                {
                    Forecasts.Add(query["order_customerinvoicecode"]);
                }
                Reply(context, known ? "true" : "false", "text/plain");
                return;
            }
            else
            {
                reply = Refused("接口不存在");
            }
            Reply(context, reply.ToString(Formatting.None), "application/json");
        }

        /// <summary>
        /// Checks the order as the carrier does, keeps it under the next order_id and gives it a
        /// tracking number.
        /// </summary>
        private JObject AddOrder(JObject order)
        {
            var invoices = order["orderInvoiceParam"] as JArray ?? new JArray();
            if ((string)order["customer_id"] != CustomerId || (string)order["customer_userid"] != CustomerUserId)
            {
                return Refused("客户不存在");
            }
            if (!Products.ContainsKey((string)order["product_id"] ?? string.Empty))
            {
                return Refused("渠道不存在");
            }
            if (string.IsNullOrWhiteSpace((string)order["consignee_name"]) || string.IsNullOrWhiteSpace((string)order["country"]))
            {
                return Refused("收件人和国家不能为空");
            }
            if (invoices.Count == 0 || invoices.Any(i => string.IsNullOrWhiteSpace((string)i["invoice_title"]) || !((double?)i["invoice_amount"] > 0)))
            {
                return Refused("申报信息不完整");
            }
            string orderId = (Orders.Count + 9001).ToString();
            order["tracking_number"] = "HL" + orderId + "CN";
            Orders[orderId] = order;
            return new JObject { { "ack", "true" }, { "tracking_number", order["tracking_number"] }, { "order_id", orderId }, { "post_customername", "" }, { "return_address", "" } };
        }

        private static JObject Refused(string message)
        {
            return new JObject { { "ack", "false" }, { "message", HttpUtility.UrlEncode(message) } };
        }
    }
}
