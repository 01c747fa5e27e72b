// Stand-in for the distributor (DRP) system's server, which can't be had: a StandInServer on 127.0.0.1 answering
// the JSON calls of JSON.GTA.Distributor.FindProducts (POST api/{method}, reply {Success, Code, Message, Data}).
// It keeps the catalogue a test gives it (categories with hierarchical codes, products in the shape of
// DRPProductModel), the listings and orders the program sends, and each order's logistics. Authorization is a
// sign-in, which it never completes (api/Token and api/RefreshToken refuse); a test registers the access
// tokens it accepts (AddToken). Calls that need a token answer HTTP 401 without a known one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DistributorServer
{
    public sealed class DistributorServer : CarrierServers.StandInServer
    {
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly List<JObject> _categories = new List<JObject>();
        private readonly List<JObject> _products = new List<JObject>();

        public DistributorServer()
        {
            Start(FreePort());
        }

        /// <summary>
        /// The base address to give the program (setting DistributorUri).
        /// </summary>
        public string Uri
        {
            get { return Address; }
        }

        /// <summary>
        /// The listings the program synchronised (api/AddDistributorProduct), in order.
        /// </summary>
        public readonly List<JObject> Listings = new List<JObject>();

        /// <summary>
        /// The orders the program submitted (api/AddOrder), each with its DRP id (DrpOrderId) and logistics fields.
        /// </summary>
        public readonly List<JObject> Orders = new List<JObject>();

        public void AddToken(string accessToken)
        {
            lock (this) _tokens.Add(accessToken);
        }

        /// <summary>
        /// A category: id, code (a child's code starts with its parent's), name, parentId ("" at the top).
        /// </summary>
        public void AddCategory(string id, string code, string name, string parentId = "")
        {
            lock (this) _categories.Add(new JObject { { "id", id }, { "code", code }, { "name", name }, { "parentId", parentId } });
        }

        /// <summary>
        /// A product (DRPProductModel's fields) under the category code CategoryCode.
        /// </summary>
        public void AddProduct(JObject product)
        {
            lock (this) _products.Add(product);
        }

        /// <summary>
        /// The supplier paid for (status Paid) or shipped (Shipped, with tracking number and channel) an order.
        /// </summary>
        public void SetDelivery(string orderNumber, string status, string trackingNumber = null, string channelCode = null)
        {
            lock (this)
            {
                var order = Orders.Single(o => (string)o["OrderNumber"] == orderNumber);
                order["DeliveryStatus"] = status;
                order["TrackingNumber"] = trackingNumber;
                order["ChannelCode"] = channelCode;
            }
        }

        protected override void Handle(HttpListenerContext context)
        {
            string method = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
            string body = ReadBody(context);
            JObject args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            string authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            bool authorized = authorization.StartsWith("Bearer ") && _tokens.Contains(authorization.Substring(7));
            switch (method)
            {
                case "Token":
                    Fail(context, "401", "授权码无效");
                    return;
                case "RefreshToken":
                    Fail(context, "N401", "令牌无法刷新，请重新授权");
                    return;
                case "CategoryList":
                    string parent = (string)args["categoryId"] ?? string.Empty;
                    Ok(context, new JArray(_categories.Where(c => (string)c["parentId"] == parent).Select(c => new JObject
                    {
                        { "id", c["id"] }, { "code", c["code"] }, { "name", c["name"] },
                        { "hasChildren", _categories.Any(o => (string)o["parentId"] == (string)c["id"]) },
                    })));
                    return;
                case "ProductList":
                    ProductList(context, args);
                    return;
            }
            if (!authorized)
            {
                Reply(context, "{\"Success\":false,\"Code\":\"401\",\"Message\":\"unauthorized\"}", "application/json", 401);
                return;
            }
            switch (method)
            {
                case "ProductDetails":
                    Ok(context, new JArray(args["ids"].Select(id => (JToken)Product((string)id) ?? new JObject
                    {
                        { "ProductId", id }, { "ErrorCode", "N002" }, { "ErrorMessage", "产品不存在或已下架" },
                    })));
                    return;
                case "ValidateProduct":
                    Ok(context, Product((string)args["productId"]) != null);
                    return;
                case "AddDistributorProduct":
                    if (Product((string)args["ProductId"]) == null)
                    {
                        Fail(context, "N002", "产品不存在或已下架");
                        return;
                    }
                    Listings.Add(args);
                    Ok(context, true);
                    return;
                case "AddOrder":
                    if (Orders.Any(o => (string)o["OrderNumber"] == (string)args["OrderNumber"]))
                    {
                        Fail(context, "N001", "订单已经存在");
                        return;
                    }
                    args["DrpOrderId"] = (Orders.Count + 1001).ToString();
                    args["DeliveryStatus"] = "NotPayment";
                    Orders.Add(args);
                    Ok(context, true);
                    return;
                case "FindLogistics":
                    Ok(context, new JArray(Orders.Where(o => (string)o["OrderNumber"] == (string)args["orderNumber"]).Select(Logistics)));
                    return;
                case "FindLogisticsByDRP":
                    var order = Orders.FirstOrDefault(o => (string)o["DrpOrderId"] == (string)args["drpOrderId"]);
                    Ok(context, order == null ? (JToken)JValue.CreateNull() : Logistics(order));
                    return;
                default:
                    Reply(context, "", "text/plain", 404);
                    return;
            }
        }

        private JObject Product(string id)
        {
            return _products.FirstOrDefault(p => (string)p["ProductId"] == id);
        }

        /// <summary>
        /// One page of the products whose subject holds the search text and whose category code starts with the
        /// chosen one; count is the number of all that match.
        /// </summary>
        private void ProductList(HttpListenerContext context, JObject args)
        {
            string text = (string)args["searchText"];
            string code = (string)args["categoryCode"];
            int pageIndex = Math.Max(1, (int?)args["pageIndex"] ?? 1), pageSize = Math.Max(1, (int?)args["pageSize"] ?? 10);
            var matching = _products.Where(p =>
                (string.IsNullOrWhiteSpace(text) || ((string)p["Subject"] ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                && (string.IsNullOrWhiteSpace(code) || ((string)p["CategoryCode"] ?? string.Empty).StartsWith(code))).ToList();
            Ok(context, new JObject
            {
                { "count", matching.Count },
                { "items", new JArray(matching.Skip((pageIndex - 1) * pageSize).Take(pageSize)) },
            });
        }

        private static JObject Logistics(JObject order)
        {
            return new JObject
            {
                { "OrderNumber", order["OrderNumber"] }, { "DeliveryStatus", order["DeliveryStatus"] },
                { "TrackingNumber", order["TrackingNumber"] }, { "ChannelCode", order["ChannelCode"] },
            };
        }

        private static void Ok(HttpListenerContext context, JToken data)
        {
            Reply(context, new JObject { { "Success", true }, { "Code", "" }, { "Message", "" }, { "Data", data } }.ToString(Formatting.None), "application/json");
        }

        private static void Fail(HttpListenerContext context, string code, string message)
        {
            Reply(context, new JObject { { "Success", false }, { "Code", code }, { "Message", message }, { "Data", null } }.ToString(Formatting.None), "application/json");
        }
    }
}
