using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DHGateServer
{
    /// <summary>
    /// The stand-in DHGate open platform (see Program.cs). Router replies carry the call's fields and
    /// "status":{"code":"00000000","message":"OK"}; a refused call carries the code and message only.
    /// </summary>
    public sealed class DHGateServer : CarrierServers.StandInServer
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// What the server holds for one seller (one DHGate shop). An order is held in the shape
        /// dh.order.get answers, with orderNo, orderId, buyerId, orderTotalPrice and its products
        /// ("products", in dh.order.product.get's shape) beside.
        /// </summary>
        public sealed class Seller
        {
            public string SupplierId;
            public string AuthorizationCode;
            public readonly List<JObject> Orders = new List<JObject>();
            public readonly List<JObject> Deliveries = new List<JObject>();
            public readonly List<JObject> OnlineOrders = new List<JObject>();
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Seller> _sellers = new Dictionary<string, Seller>();
        private readonly Dictionary<string, Seller> _accessTokens = new Dictionary<string, Seller>();
        private readonly Dictionary<string, Seller> _refreshTokens = new Dictionary<string, Seller>();

        /// <summary>
        /// The base data lists (countries, measures, shipping types) every seller sees
        /// </summary>
        public readonly JArray Countries = new JArray
        {
            new JObject { ["countryid"] = "US", ["countrycode"] = "US", ["name"] = "United States", ["description"] = "美国", ["callingcode"] = "1", ["currency"] = "USD", ["vaild"] = "1" },
            new JObject { ["countryid"] = "GB", ["countrycode"] = "GB", ["name"] = "United Kingdom", ["description"] = "英国", ["callingcode"] = "44", ["currency"] = "GBP", ["vaild"] = "1" },
            new JObject { ["countryid"] = "DE", ["countrycode"] = "DE", ["name"] = "Germany", ["description"] = "德国", ["callingcode"] = "49", ["currency"] = "EUR", ["vaild"] = "1" },
        };

        public readonly JArray Measures = new JArray
        {
            new JObject { ["measureid"] = "00000000000000000000000000003349", ["name"] = "Piece", ["plural"] = "Pieces", ["cname"] = "件", ["shortname"] = "pc", ["valid"] = "1" },
        };

        public readonly JArray ShippingTypes = new JArray
        {
            new JObject { ["shippingTypeId"] = "1", ["name"] = "EMS", ["description"] = "EMS" },
            new JObject { ["shippingTypeId"] = "2", ["name"] = "CHINAPOST", ["description"] = "China Post Air Mail" },
        };

        public readonly JArray Channels = new JArray
        {
            new JObject { ["channelId"] = "1001", ["gateCode"] = "SZ", ["collectType"] = "1", ["name"] = "DHLink-Standard", ["description"] = "敦煌线上发货标准物流" },
            new JObject { ["channelId"] = "1002", ["gateCode"] = "SZ", ["collectType"] = "2", ["name"] = "DHLink-Express", ["description"] = "敦煌线上发货快速物流" },
        };

        public DHGateServer(int port)
            : base(port)
        {
        }

        public string RouterUri { get { return string.Format("http://127.0.0.1:{0}/dop/router", Port); } }

        public string AuthorizationUri { get { return string.Format("http://127.0.0.1:{0}/dop/oauth2/access_token", Port); } }

        #region held data (command line, tests)

        public Seller AddSeller(string supplierId, string authorizationCode = null)
        {
            lock (_lock)
            {
                var seller = new Seller { SupplierId = supplierId, AuthorizationCode = authorizationCode };
                _sellers[supplierId] = seller;
                return seller;
            }
        }

        /// <summary>
        /// Issues an access token for the seller, as the code exchange does
        /// </summary>
        public string IssueToken(string supplierId)
        {
            lock (_lock)
            {
                return (string)Issue(_sellers[supplierId])["access_token"];
            }
        }

        /// <summary>
        /// Takes accessToken as a token the seller holds (a shop signed in before)
        /// </summary>
        public void AddAccessToken(string supplierId, string accessToken)
        {
            lock (_lock)
            {
                _accessTokens[accessToken] = _sellers[supplierId];
            }
        }

        public void AddOrder(string supplierId, JObject order)
        {
            lock (_lock)
            {
                _sellers[supplierId].Orders.Add(order);
            }
        }

        public JObject GetOrder(string supplierId, long orderNo)
        {
            lock (_lock)
            {
                var order = Find(_sellers[supplierId], orderNo.ToString());
                return order == null ? null : (JObject)order.DeepClone();
            }
        }

        #endregion

        protected override void Handle(HttpListenerContext context)
        {
            int status = 200;
            JObject reply;
            try
            {
                string body = ReadBody(context);
                NameValueCollection form = HttpUtility.ParseQueryString(context.Request.Url.Query);
                // order placement posts "data=" and the JSON as it is; the other calls post a form
                if (context.Request.HttpMethod == "POST" && form["method"] != null && body.StartsWith("data="))
                    form["data"] = body.Substring(5);
                else if (context.Request.HttpMethod == "POST")
                    form.Add(HttpUtility.ParseQueryString(body));
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (path.StartsWith("/dop/label/"))
                {
                    Label(context, path.Substring(11));
                    return;
                }
                lock (_lock)
                {
                    if (path == "/dop/oauth2/access_token")
                    {
                        reply = OAuth(form);
                    }
                    else if (path == "/dop/router")
                    {
                        reply = Router(form);
                        reply["status"] = new JObject { ["code"] = "00000000", ["message"] = "OK" };
                    }
                    else
                    {
                        status = 404;
                        reply = Refused("1", "unknown address " + path);
                    }
                }
            }
            catch (RefusedException ex)
            {
                reply = Refused(ex.Code, ex.Message);
            }
            catch (Exception ex)
            {
                reply = Refused("22", ex.Message);
            }
            Reply(context, reply.ToString(Formatting.None), "application/json", status);
        }

        private static JObject Refused(string code, string message)
        {
            return new JObject { ["status"] = new JObject { ["code"] = code, ["message"] = message, ["subErrors"] = new JArray() } };
        }

        private sealed class RefusedException : Exception
        {
            public RefusedException(string code, string message)
                : base(message)
            {
                Code = code;
            }

            public string Code { get; private set; }
        }

        #region OAuth

        private JObject OAuth(NameValueCollection form)
        {
            Seller seller;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    seller = _sellers.Values.FirstOrDefault(s => s.AuthorizationCode != null && s.AuthorizationCode == form["code"]);
                    if (seller == null)
                        return new JObject { ["error"] = "invalid_grant", ["error_description"] = "invalid authorization code" };
                    seller.AuthorizationCode = null;
                    return Issue(seller);
                case "refresh_token":
                    string refresh = form["refresh_token"] ?? string.Empty;
                    if (!_refreshTokens.TryGetValue(refresh, out seller))
                        return new JObject { ["error"] = "invalid_grant", ["error_description"] = "invalid refresh token" };
                    _refreshTokens.Remove(refresh);
                    foreach (var old in _accessTokens.Where(t => t.Value == seller).Select(t => t.Key).ToList())
                        _accessTokens.Remove(old);
                    return Issue(seller);
                default:
                    return new JObject { ["error"] = "unsupported_grant_type", ["error_description"] = "unsupported grant type" };
            }
        }

        private JObject Issue(Seller seller)
        {
            string access = Guid.NewGuid().ToString("N");
            string refresh = Guid.NewGuid().ToString("N");
            _accessTokens[access] = seller;
            _refreshTokens[refresh] = seller;
            // expires_in: the expiry as the platform's millisecond timestamp (30 days on)
            long expires = (long)(DateTime.Now.AddDays(30) - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds;
            return new JObject { ["access_token"] = access, ["refresh_token"] = refresh, ["expires_in"] = expires, ["scope"] = "basic" };
        }

        #endregion

        #region router

        private JObject Router(NameValueCollection form)
        {
            Seller seller;
            if (!_accessTokens.TryGetValue(form["access_token"] ?? string.Empty, out seller))
                throw new RefusedException("40", "令牌Access Token过期或不存在");
            switch (form["method"])
            {
                case "dh.user.seller.get":
                    return new JObject { ["supplierId"] = seller.SupplierId };
                case "dh.order.list.get":
                    return OrderList(seller, form);
                case "dh.order.get":
                    return OrderDetail(Required(seller, form["orderNo"]));
                case "dh.order.product.get":
                    var order = seller.Orders.FirstOrDefault(o => (string)o["orderId"] == form["rfxid"]);
                    if (order == null)
                        throw new RefusedException("21", "订单不存在");
                    return new JObject { ["lstProductDTO"] = order["products"] ?? new JArray() };
                case "dh.order.delivery.save":
                    return Delivery(seller, form);
                case "dh.base.countrys.get":
                    return new JObject { ["countryList"] = Countries.DeepClone() };
                case "dh.base.measures.get":
                    return new JObject { ["meauserList"] = Measures.DeepClone() };
                case "dh.shipping.typelist":
                    return new JObject { ["shippingTypeList"] = ShippingTypes.DeepClone() };
                case "dh.online.channel.list":
                    return new JObject { ["data"] = Channels.DeepClone() };
                case "dh.online.order.place":
                    return PlaceOnlineOrder(seller, JObject.Parse(form["data"] ?? "{}"));
                case "dh.online.order.get":
                    var wanted = JObject.Parse(form["data"] ?? "{}");
                    var placed = seller.OnlineOrders.FirstOrDefault(o => (string)o["trackno"] == (string)wanted["trackingNumber"] || (string)o["refnumb"] == (string)wanted["order_no"]);
                    if (placed == null)
                        throw new RefusedException("21", "物流订单不存在");
                    return new JObject { ["data"] = placed.DeepClone() };
                case "dh.online.label.get":
                    var numbers = (JArray)JObject.Parse(form["data"] ?? "{}")["trackingNumbers"] ?? new JArray();
                    return new JObject { ["data"] = new JObject { ["urls"] = new JArray(numbers.Select(n => (string)n)
                        .Where(n => seller.OnlineOrders.Any(o => (string)o["trackno"] == n))
                        .Select(n => string.Format("http://127.0.0.1:{0}/dop/label/{1}.pdf", Port, n))) } };
                default:
                    throw new RefusedException("3", "不支持的方法 " + form["method"]);
            }
        }

        /// <summary>
        /// A DHGate online-logistics order for one package: a tracking number is issued on the
        /// channel given (channelId), refnumb is the seller's order number (order_no).
        /// </summary>
        private JObject PlaceOnlineOrder(Seller seller, JObject data)
        {
            string orderNo = (string)data["order_no"];
            if (string.IsNullOrWhiteSpace(orderNo) || !(data["product"] is JArray) || !((JArray)data["product"]).Any())
                throw new RefusedException("25", "订单号和商品不能为空");
            if (seller.OnlineOrders.Any(o => (string)o["refnumb"] == orderNo))
                throw new RefusedException("26", "订单号已存在");
            var placed = new JObject
            {
                ["trackno"] = "DH" + (100000000 + seller.OnlineOrders.Count + 1) + "CN",
                ["refnumb"] = orderNo,
                ["channelId"] = data["channelId"] ?? data["channel_id"],
                ["order"] = data.DeepClone(),
            };
            seller.OnlineOrders.Add(placed);
            return new JObject { ["data"] = new JObject { ["trackno"] = placed["trackno"], ["refnumb"] = orderNo } };
        }

        /// <summary>
        /// A placed order's label: a one-page PDF naming the tracking number
        /// </summary>
        private void Label(HttpListenerContext context, string file)
        {
            string number = Path.GetFileNameWithoutExtension(file);
            bool known;
            lock (_lock)
                known = _sellers.Values.Any(s => s.OnlineOrders.Any(o => (string)o["trackno"] == number));
            Reply(context, known ? CarrierServers.Pdf.Create(number) : new byte[0], "application/pdf", known ? 200 : 404);
        }

        private static JObject Find(Seller seller, string orderNo)
        {
            return seller.Orders.FirstOrDefault(o => (string)o["orderNo"] == orderNo);
        }

        private static JObject Required(Seller seller, string orderNo)
        {
            var order = Find(seller, orderNo);
            if (order == null)
                throw new RefusedException("21", "订单不存在");
            return order;
        }

        private static DateTime? Time(string value)
        {
            DateTime time;
            return DateTime.TryParseExact(value, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? time : (DateTime?)null;
        }

        /// <summary>
        /// Orders whose start (payment) time lies between startDate and endDate and whose state is in
        /// orderStatus (comma-separated codes; all when absent), pageSize to a page, pageNo from 1
        /// </summary>
        private static JObject OrderList(Seller seller, NameValueCollection form)
        {
            DateTime? start = Time(form["startDate"]), end = Time(form["endDate"]);
            var states = string.IsNullOrEmpty(form["orderStatus"]) ? null : form["orderStatus"].Split(',');
            var found = seller.Orders.Where(o =>
            {
                DateTime? started = Time((string)o["startedDate"]);
                return (start == null || started >= start) && (end == null || started <= end)
                    && (states == null || states.Contains((string)o["orderStatus"]));
            }).ToList();
            int pageSize = Math.Max(1, int.Parse(form["pageSize"] ?? "20"));
            int pageNo = Math.Max(1, int.Parse(form["pageNo"] ?? "1"));
            var list = new JArray(found.Skip((pageNo - 1) * pageSize).Take(pageSize).Select(o => new JObject
            {
                ["orderNo"] = o["orderNo"],
                ["orderId"] = o["orderId"],
                ["buyerId"] = o["buyerId"],
                ["orderTotalPrice"] = o["orderTotalPrice"],
                ["inAccountDate"] = o["payDate"],
                ["buyerConfirmDate"] = o["buyerConfirmDate"],
            }));
            return new JObject { ["orderBaseInfoList"] = list, ["pages"] = Math.Max(1, (found.Count + pageSize - 1) / pageSize), ["count"] = found.Count };
        }

        private static JObject OrderDetail(JObject order)
        {
            var detail = (JObject)order.DeepClone();
            detail.Remove("products");
            return detail;
        }

        /// <summary>
        /// Saves a delivery: the tracking number goes into the order's orderDeliveryList; a whole
        /// delivery (deliveryState 1) moves the order to 101009 (shipped, awaiting the buyer), a part
        /// delivery (2) to 103002 (shipped in part). Only orders awaiting shipment take deliveries.
        /// </summary>
        private JObject Delivery(Seller seller, NameValueCollection form)
        {
            var order = Required(seller, form["orderNo"]);
            string state = (string)order["orderStatus"];
            if (state != "103001" && state != "103002" && state != "105003")
                throw new RefusedException("24", "订单当前状态不能发货");
            if (string.IsNullOrWhiteSpace(form["deliveryNo"]) || string.IsNullOrWhiteSpace(form["shippingType"]))
                throw new RefusedException("25", "运单号和运输方式不能为空");
            var delivery = new JObject
            {
                ["deliveryNo"] = form["deliveryNo"],
                ["newDeliveryNo"] = null,
                ["shippingType"] = form["shippingType"],
                ["remark"] = form["deliveryRemark"],
                ["deliveryDate"] = DateTime.Now.ToString(TimeFormat),
            };
            var list = order["orderDeliveryList"] as JArray;
            if (list == null)
                order["orderDeliveryList"] = list = new JArray();
            list.Add(delivery);
            order["orderStatus"] = form["deliveryState"] == "2" ? "103002" : "101009";
            order["deliveryDate"] = delivery["deliveryDate"];
            seller.Deliveries.Add(new JObject { ["orderNo"] = form["orderNo"], ["deliveryNo"] = form["deliveryNo"], ["shippingType"] = form["shippingType"], ["deliveryState"] = form["deliveryState"] });
            return new JObject { ["isSuccess"] = true };
        }

        #endregion
    }
}
