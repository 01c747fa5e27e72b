using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for the Fooing carrier's REST/JSON server (001): forms of parameter={"HeaderRequest":
    /// {"appKey","userId"},"Data":...} posted to post/server/?action=getProducts | addOrder |
    /// getTrackNum; a refused call answers {"info": reason}.
    /// </summary>
    public class FooingServer : StandInServer
    {
        private readonly string _userId;
        private readonly string _appKey;

        public readonly Dictionary<string, string> Products = new Dictionary<string, string> { { "FYXB", "福英小包" }, { "FYZX", "福英专线" } };

        /// <summary>
        /// Orders by their orderId, each with the tracking number given to it (trackNum).
        /// </summary>
        public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();

        public FooingServer(string userId, string appKey)
        {
            _userId = userId;
            _appKey = appKey;
        }

        public static void Main(string[] args)
        {
            Run(new FooingServer(args.Length > 2 ? args[1] : "demo", args.Length > 2 ? args[2] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var parameter = JObject.Parse(HttpUtility.ParseQueryString(ReadBody(context), Encoding.UTF8)["parameter"] ?? "{}");
            var header = parameter["HeaderRequest"] as JObject;
            JObject reply;
            if (header == null || (string)header["userId"] != _userId || (string)header["appKey"] != _appKey)
            {
                reply = Info("用户验证失败");
            }
            else
            {
                switch (context.Request.QueryString["action"])
                {
                    case "getProducts":
                        reply = new JObject { { "data", new JArray(Products.Select(p => new JObject { { "productCode", p.Key }, { "productName", p.Value } })) } };
                        break;
                    case "addOrder":
                        reply = AddOrder(parameter["Data"] as JObject);
                        break;
                    case "getTrackNum":
                        reply = new JObject();
                        foreach (var id in parameter["Data"] ?? new JArray())
                        {
                            JObject order;
                            if (!Orders.TryGetValue((string)id, out order))
                            {
                                reply = Info("单号不存在：" + id);
                                break;
                            }
                            reply[(string)id] = order["trackNum"];
                        }
                        break;
                    default:
                        reply = Info("未知的操作");
                        break;
                }
            }
            Reply(context, reply.ToString(), "application/json");
        }

        /// <summary>
        /// Checks the order as the carrier does, keeps it and gives it the next tracking number.
        /// </summary>
        private JObject AddOrder(JObject order)
        {
            if (order == null || string.IsNullOrWhiteSpace((string)order["orderId"]))
                return Info("订单号不能为空");
            if (!Products.ContainsKey((string)order["productCode"] ?? string.Empty))
                return Info("物流产品不存在");
            if (new[] { "name", "address", "country" }.Any(n => string.IsNullOrWhiteSpace((string)order[n])))
                return Info("收件人、地址和国家不能为空");
            var goods = order["goods"] as JArray;
            if (goods == null || goods.Count == 0 || goods.Any(g => (double)g["amount"] <= 0 || (int)g["count"] <= 0))
                return Info("申报物品的数量和价值必须大于0");
            if (Orders.ContainsKey((string)order["orderId"]))
                return Info("订单已存在");
            order["trackNum"] = "FY" + (100000001 + Orders.Count) + "CN";
            Orders.Add((string)order["orderId"], order);
            return new JObject { { (string)order["orderId"], order["trackNum"] } };
        }

        private static JObject Info(string message)
        {
            return new JObject { { "info", message } };
        }
    }
}
