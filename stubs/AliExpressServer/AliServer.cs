using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Stand-in for the AliExpress open API gateway (the real one can't be had). Served through StandInServer on
    /// 127.0.0.1 answers POST/GET {prefix}param2/1/aliexpress.open/{api}/{appKey}: it checks the
    /// _aop_signature (HMAC-SHA1 of "param2/1/aliexpress.open/{api}/{appKey}" plus the sorted
    /// name+value pairs, keyed with the app secret) and answers from the orders, products and
    /// deliveries it holds for each shop (the "session" parameter). Errors come back as
    /// {"error_code":..,"error_message":..}.
    /// </summary>
    public sealed partial class AliServer : CarrierServers.StandInServer
    {
        public const string DefaultAppSecret = "YOUR_APP_SECRET";
        private const string UriPart = "param2/1/aliexpress.open/";

        private readonly Dictionary<string, Func<Shop, Dictionary<string, string>, JObject>> _routes;
        private readonly Dictionary<string, Shop> _shops = new Dictionary<string, Shop>(StringComparer.OrdinalIgnoreCase);
        private readonly object _sync = new object();
        private readonly string _appSecret;
        private long _nextId = 1000000001L;

        /// <summary>
        /// One seller's data on the server.
        /// </summary>
        public partial class Shop
        {
            public readonly List<JObject> Orders = new List<JObject>();
            public readonly List<JObject> Products = new List<JObject>();
            public readonly List<JObject> Deliveries = new List<JObject>();
            public readonly List<JObject> Groups = new List<JObject>();
            public readonly List<JObject> PromiseTemplates = new List<JObject>();
            /// <summary>
            /// Photo bank groups ({group_id, group_name, parent_id}) and pictures ({iid, display_name, url, group_id, width, height, reference_count, file_size}).
            /// </summary>
            public readonly List<JObject> PhotoGroups = new List<JObject>();
            public readonly List<JObject> Photos = new List<JObject>();
        }

        public AliServer(int port, string appSecret = DefaultAppSecret)
            : base(port)
        {
            _appSecret = appSecret ?? DefaultAppSecret;
            _routes = new Dictionary<string, Func<Shop, Dictionary<string, string>, JObject>>(StringComparer.OrdinalIgnoreCase)
            {
                { "api.findOrderListQuery", FindOrderList },
                { "api.findOrderById", FindOrderById },
                { "api.sellerShipment", SellerShipment },
                { "api.findProductInfoListQuery", FindProductList },
                { "api.findAeProductById", FindProductById },
                { "api.postAeProduct", PostProduct },
                { "api.editAeProduct", EditProduct },
                { "api.onlineAeProduct", OnlineProducts },
                { "api.offlineAeProduct", (shop, parameters) => SetProductsStatus(shop, parameters, "offline") },
                { "api.getProductGroupList", GetProductGroupList },
                { "api.createProductGroup", CreateProductGroup },
                { "api.queryPromiseTemplateById", QueryPromiseTemplates },
                { "aliexpress.photobank.listgroup", ListPhotoGroups },
                { "aliexpress.photobank.listimagepaginatio", ListPhotos },
            };
            AddProductRoutes();
            AddOrderRoutes();
            AddMarketingRoutes();
            AddIssueRoutes();
            AddQimenProductRoutes();
            AddLogisticsRoutes();
        }

        /// <summary>
        /// Requests the server has answered, newest last (api name and parameters), for inspection.
        /// </summary>
        public readonly List<KeyValuePair<string, Dictionary<string, string>>> Calls = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public Shop GetShop(string session)
        {
            lock (_sync)
            {
                Shop shop;
                if (!_shops.TryGetValue(session ?? string.Empty, out shop))
                    _shops[session ?? string.Empty] = shop = new Shop();
                return shop;
            }
        }

        /// <summary>
        /// Adds an order (in the api.findOrderById shape) to a shop.
        /// </summary>
        public void AddOrder(string session, JObject order)
        {
            lock (_sync)
                GetShop(session).Orders.Add(order);
        }

        public void AddProduct(string session, JObject product)
        {
            lock (_sync)
            {
                if (product["productId"] == null)
                    product["productId"] = Interlocked.Increment(ref _nextId);
                GetShop(session).Products.Add(product);
            }
        }

        /// <summary>
        /// Loads shops from a JSON file: {"session":{"orders":[...],"products":[...],"groups":[...],"promiseTemplates":[...],"photoGroups":[...],"photos":[...]},...}
        /// (groups as api.getProductGroupList answers them, templates as {"id":..,"name":..}; photo bank groups and pictures as the Shop fields say).
        /// </summary>
        public void Load(string file)
        {
            var root = JObject.Parse(File.ReadAllText(file));
            foreach (var item in root.Properties())
            {
                foreach (JObject order in (item.Value["orders"] as JArray ?? new JArray()).OfType<JObject>())
                    AddOrder(item.Name, order);
                lock (_sync)
                {
                    GetShop(item.Name).PhotoGroups.AddRange((item.Value["photoGroups"] as JArray ?? new JArray()).OfType<JObject>());
                    GetShop(item.Name).Photos.AddRange((item.Value["photos"] as JArray ?? new JArray()).OfType<JObject>());
                }
                foreach (JObject product in (item.Value["products"] as JArray ?? new JArray()).OfType<JObject>())
                    AddProduct(item.Name, product);
                lock (_sync)
                {
                    GetShop(item.Name).Groups.AddRange((item.Value["groups"] as JArray ?? new JArray()).OfType<JObject>());
                    GetShop(item.Name).PromiseTemplates.AddRange((item.Value["promiseTemplates"] as JArray ?? new JArray()).OfType<JObject>());
                    LoadProductData(GetShop(item.Name), item.Value);
                    LoadOrderData(GetShop(item.Name), item.Value);
                    LoadMarketingData(GetShop(item.Name), item.Value);
                    LoadIssueData(GetShop(item.Name), item.Value);
                }
            }
        }

        protected override void Handle(HttpListenerContext context)
        {
            JObject reply;
            int status = 200;
            try
            {
                reply = Dispatch(context.Request);
            }
            catch (ApiError ex)
            {
                status = 400;
                reply = new JObject { { "error_code", ex.Code }, { "error_message", ex.Message } };
            }
            catch (Exception ex)
            {
                status = 500;
                reply = new JObject { { "error_code", "isp.unknown-error" }, { "error_message", ex.Message } };
            }
            Reply(context, reply.ToString(Formatting.None), "application/json", status);
        }

        private class ApiError : Exception
        {
            public ApiError(string code, string message) : base(message) { Code = code; }
            public string Code { get; private set; }
        }

        private JObject Dispatch(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            int index = path.IndexOf(UriPart, StringComparison.Ordinal);
            if (index < 0)
                throw new ApiError("gw.NotFound", "unknown path " + path);
            string[] parts = path.Substring(index + UriPart.Length).Split('/');
            if (parts.Length < 2)
                throw new ApiError("gw.NotFound", "unknown path " + path);
            string api = parts[0], appKey = parts[1];

            var parameters = new Dictionary<string, string>();
            foreach (string key in request.QueryString.AllKeys.Where(k => k != null))
                parameters[key] = request.QueryString[key];
            if (request.HasEntityBody)
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
                foreach (string key in form.AllKeys.Where(k => k != null))
                    parameters[key] = form[key];
            }

            string signature;
            if (!parameters.TryGetValue("_aop_signature", out signature))
                throw new ApiError("gw.SignatureInvalid", "missing _aop_signature");
            parameters.Remove("_aop_signature");
            if (!string.Equals(signature, Sign(api, appKey, parameters), StringComparison.OrdinalIgnoreCase))
                throw new ApiError("gw.SignatureInvalid", "signature does not match");

            Func<Shop, Dictionary<string, string>, JObject> route;
            if (!_routes.TryGetValue(api, out route))
                throw new ApiError("gw.ApiNotExists", "api not supported: " + api);
            string session;
            if (!parameters.TryGetValue("session", out session) || string.IsNullOrEmpty(session))
                throw new ApiError("gw.InvalidSession", "missing session");
            lock (_sync)
            {
                Calls.Add(new KeyValuePair<string, Dictionary<string, string>>(api, parameters));
                return route(GetShop(session), parameters);
            }
        }

        private string Sign(string api, string appKey, Dictionary<string, string> parameters)
        {
            var builder = new StringBuilder(UriPart + api + "/" + appKey);
            var list = parameters.Select(p => p.Key + p.Value).ToList();
            list.Sort(StringComparer.Ordinal);
            foreach (string item in list)
                builder.Append(item);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(_appSecret)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString()))).Replace("-", string.Empty);
        }

        #region helpers
        private static string Get(Dictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : null;
        }

        private static long Long(Dictionary<string, string> parameters, string name)
        {
            long value;
            return long.TryParse(Get(parameters, name), out value) ? value : 0;
        }

        private static DateTime? Date(Dictionary<string, string> parameters, string name)
        {
            string text = Get(parameters, name);
            DateTime value;
            if (string.IsNullOrEmpty(text) || !DateTime.TryParseExact(text, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return null;
            return value;
        }

        private static DateTime ApiTime(JToken token)
        {
            string text = token == null ? null : token.ToString();
            DateTime value;
            if (text != null && text.Length >= 14 && DateTime.TryParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return value;
            return DateTime.MinValue;
        }

        private static string ApiTime(DateTime time)
        {
            return time.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "-0800";
        }

        private static JObject Find(List<JObject> items, string key, long id)
        {
            return items.FirstOrDefault(o => (long?)o[key] == id);
        }
        #endregion

        #region photo bank
        /// <summary>
        /// The groups under group_id (the top level when it is not given).
        /// </summary>
        private JObject ListPhotoGroups(Shop shop, Dictionary<string, string> parameters)
        {
            string parent = Get(parameters, "group_id");
            var groups = shop.PhotoGroups.Where(g => string.IsNullOrEmpty(parent) ? string.IsNullOrEmpty((string)g["parent_id"]) : (string)g["parent_id"] == parent);
            return new JObject { { "result", new JObject { { "photo_bank_image_group_list", new JArray(groups.Select(g => new JObject { { "group_id", g["group_id"] }, { "group_name", g["group_name"] } })) } } } };
        }

        /// <summary>
        /// One page of the pictures of a group (all of them without group_id).
        /// </summary>
        private JObject ListPhotos(Shop shop, Dictionary<string, string> parameters)
        {
            JObject request = JObject.Parse(Get(parameters, "aeop_image_pagination_request") ?? "{}");
            string group = (string)request["group_id"];
            int page = Math.Max(1, (int?)request["current_page"] ?? 1);
            int pageSize = Math.Max(1, (int?)request["page_size"] ?? 20);
            var matched = shop.Photos.Where(p => string.IsNullOrEmpty(group) || (string)p["group_id"] == group).ToList();
            return new JObject { { "result", new JObject { { "total", matched.Count }, { "images", new JArray(matched.Skip((page - 1) * pageSize).Take(pageSize)) } } } };
        }
        #endregion

        #region orders
        /// <summary>
        /// One page of a shop's orders: created (or modified) within the dates, in the status asked.
        /// </summary>
        private JObject FindOrderList(Shop shop, Dictionary<string, string> parameters)
        {
            DateTime? from = Date(parameters, "createDateStart") ?? Date(parameters, "modifiedDateStart");
            DateTime? to = Date(parameters, "createDateEnd") ?? Date(parameters, "modifiedDateEnd");
            bool byModified = parameters.ContainsKey("modifiedDateStart");
            string status = Get(parameters, "orderStatus");
            int page = Math.Max(1, (int)Long(parameters, "page"));
            int pageSize = Math.Max(1, Math.Min(50, (int)(Long(parameters, "pageSize") == 0 ? 50 : Long(parameters, "pageSize"))));
            var matched = shop.Orders.Where(o =>
            {
                DateTime time = ApiTime(byModified ? (o["gmtModified"] ?? o["gmtCreate"]) : o["gmtCreate"]);
                return (!from.HasValue || time >= from.Value) && (!to.HasValue || time <= to.Value)
                    && (string.IsNullOrEmpty(status) || string.Equals((string)o["orderStatus"], status, StringComparison.OrdinalIgnoreCase));
            }).OrderByDescending(o => ApiTime(o["gmtCreate"])).ToList();
            var list = new JArray(matched.Skip((page - 1) * pageSize).Take(pageSize).Select(ListItem));
            return new JObject { { "totalItem", matched.Count }, { "orderList", list } };
        }

        private static JObject ListItem(JObject order)
        {
            var buyer = order["buyerInfo"] as JObject ?? new JObject();
            var products = new JArray((order["childOrderList"] as JArray ?? new JArray()).Select(c => new JObject
            {
                { "childId", c["id"] },
                { "productId", c["productId"] },
                { "productName", c["productName"] },
                { "productCount", c["productCount"] ?? c["lotNum"] },
                { "productUnitPrice", c["productPrice"] },
                { "totalProductAmount", new JObject { { "amount", (double?)c["productPrice"]?["amount"] * (double?)(c["productCount"] ?? c["lotNum"]) ?? 0 }, { "currencyCode", c["productPrice"]?["currencyCode"] } } },
                { "productImgUrl", c["productImgUrl"] },
                { "productSnapUrl", c["productSnapUrl"] },
                { "productUnit", c["productUnit"] },
                { "skuCode", c["skuCode"] },
                { "logisticsType", c["logisticsType"] },
                { "logisticsServiceName", c["logisticsServiceName"] },
                { "freightCommitDay", c["freightCommitDay"] },
            }));
            return new JObject
            {
                { "orderId", order["id"] },
                { "gmtCreate", order["gmtCreate"] },
                { "gmtModified", order["gmtModified"] },
                { "gmtPayTime", order["gmtPaySuccess"] },
                { "orderStatus", order["orderStatus"] },
                { "frozenStatus", order["frozenStatus"] },
                { "issueStatus", order["issueStatus"] },
                { "payAmount", order["payAmount"] ?? order["orderAmount"] },
                { "paymentType", order["paymentType"] },
                { "buyerLoginId", buyer["loginId"] },
                { "buyerSignerFullname", ((string)buyer["firstName"] + " " + (string)buyer["lastName"]).Trim() },
                { "productList", products },
            };
        }

        private JObject FindOrderById(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "orderId");
            JObject order = Find(shop.Orders, "id", orderId);
            if (order == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            var copy = (JObject)order.DeepClone();
            copy["logisticInfoList"] = new JArray(shop.Deliveries.Where(d => (long)d["orderId"] == orderId).Select(d => new JObject
            {
                { "logisticsTypeCode", d["serviceName"] },
                { "logisticsServiceName", d["serviceName"] },
                { "logisticsNo", d["logisticsNo"] },
                { "gmtSend", d["gmtSend"] },
            }));
            return copy;
        }

        /// <summary>
        /// Declares shipment of an order (or part of it) with a tracking number: the delivery is
        /// recorded and the order moves to WAIT_BUYER_ACCEPT_GOODS (SELLER_PART_SEND_GOODS for a part).
        /// </summary>
        private JObject SellerShipment(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "outRef");
            string serviceName = Get(parameters, "serviceName");
            string logisticsNo = Get(parameters, "logisticsNo");
            string sendType = Get(parameters, "sendType") ?? "all";
            JObject order = Find(shop.Orders, "id", orderId);
            if (order == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            if (string.IsNullOrWhiteSpace(serviceName))
                throw new ApiError("isv.missing-parameter:serviceName", "物流服务不能为空");
            if (string.IsNullOrWhiteSpace(logisticsNo))
                throw new ApiError("isv.missing-parameter:logisticsNo", "物流运单号不存在");
            string state = (string)order["orderStatus"];
            if (state != "WAIT_SELLER_SEND_GOODS" && state != "SELLER_PART_SEND_GOODS")
                throw new ApiError("isv.order-status-error", "订单状态不是等待发货");
            string now = ApiTime(DateTime.Now);
            shop.Deliveries.Add(new JObject
            {
                { "orderId", orderId },
                { "serviceName", serviceName },
                { "logisticsNo", logisticsNo },
                { "sendType", sendType },
                { "description", Get(parameters, "description") },
                { "gmtSend", now },
            });
            order["orderStatus"] = string.Equals(sendType, "part", StringComparison.OrdinalIgnoreCase) ? "SELLER_PART_SEND_GOODS" : "WAIT_BUYER_ACCEPT_GOODS";
            order["gmtModified"] = now;
            return new JObject { { "success", true }, { "orderId", orderId } };
        }
        #endregion

        #region products
        private JObject FindProductList(Shop shop, Dictionary<string, string> parameters)
        {
            string status = Get(parameters, "productStatusType");
            int page = Math.Max(1, (int)Long(parameters, "currentPage"));
            int pageSize = Math.Max(1, (int)(Long(parameters, "pageSize") == 0 ? 20 : Long(parameters, "pageSize")));
            long groupId = Long(parameters, "groupId");
            var matched = shop.Products.Where(p => string.IsNullOrEmpty(status) || string.Equals((string)p["productStatusType"] ?? "onSelling", status, StringComparison.OrdinalIgnoreCase))
                .Where(p => groupId == 0 || (long?)p["groupId"] == groupId).ToList();
            return new JObject
            {
                { "productCount", matched.Count },
                { "totalPage", (matched.Count + pageSize - 1) / pageSize },
                { "currentPage", page },
                { "aeopAEProductDisplayDTOList", new JArray(matched.Skip((page - 1) * pageSize).Take(pageSize).Select(p => new JObject
                    {
                        { "productId", p["productId"] },
                        { "subject", p["subject"] },
                        { "imageURLs", p["imageURLs"] },
                        { "groupId", p["groupId"] },
                        { "productMinPrice", p["productPrice"] },
                        { "productMaxPrice", p["productPrice"] },
                        { "gmtCreate", p["gmtCreate"] },
                        { "gmtModified", p["gmtModified"] },
                    })) },
            };
        }

        private JObject FindProductById(Shop shop, Dictionary<string, string> parameters)
        {
            long productId = Long(parameters, "productId");
            JObject product = Find(shop.Products, "productId", productId);
            if (product == null)
                throw new ApiError("isv.product-not-found", "product " + productId + " not found");
            return (JObject)product.DeepClone();
        }

        private static readonly string[] RequiredProductFields = { "subject", "categoryId", "detail", "imageURLs", "productUnit", "deliveryTime", "promiseTemplateId", "freightTemplateId", "grossWeight", "packageLength", "packageWidth", "packageHeight" };

        private static JObject ProductFromParameters(Dictionary<string, string> parameters)
        {
            var product = new JObject();
            foreach (var item in parameters)
            {
                if (item.Key == "session" || item.Key == "account" || item.Key.StartsWith("_aop_"))
                    continue;
                string value = item.Value ?? string.Empty;
                JToken token = value;
                if (value.StartsWith("[") || value.StartsWith("{"))
                {
                    try { token = JToken.Parse(value); } catch (JsonException) { }
                }
                product[item.Key] = token;
            }
            return product;
        }

        private static void Validate(JObject product)
        {
            foreach (string field in RequiredProductFields)
            {
                JToken value = product[field];
                if (value == null || value.Type == JTokenType.Null || string.IsNullOrWhiteSpace(value.ToString()))
                    throw new ApiError("isv.missing-parameter:" + field, field + " is required");
            }
            if (!(product["aeopAeProductSKUs"] is JArray) || !((JArray)product["aeopAeProductSKUs"]).Any())
                throw new ApiError("isv.missing-parameter:aeopAeProductSKUs", "aeopAeProductSKUs is required");
        }

        /// <summary>
        /// Publishes a new product: every required field must be given; the product gets an id.
        /// </summary>
        private JObject PostProduct(Shop shop, Dictionary<string, string> parameters)
        {
            JObject product = ProductFromParameters(parameters);
            Validate(product);
            product["productId"] = Interlocked.Increment(ref _nextId);
            product["productStatusType"] = "onSelling";
            product["gmtCreate"] = product["gmtModified"] = ApiTime(DateTime.Now);
            shop.Products.Add(product);
            return new JObject { { "success", true }, { "productId", product["productId"] } };
        }

        private JObject EditProduct(Shop shop, Dictionary<string, string> parameters)
        {
            long productId = Long(parameters, "productId");
            JObject product = Find(shop.Products, "productId", productId);
            if (product == null)
                throw new ApiError("isv.product-not-found", "product " + productId + " not found");
            JObject edited = ProductFromParameters(parameters);
            Validate(edited);
            edited["productStatusType"] = product["productStatusType"];
            edited["gmtCreate"] = product["gmtCreate"];
            edited["gmtModified"] = ApiTime(DateTime.Now);
            shop.Products[shop.Products.IndexOf(product)] = edited;
            return new JObject { { "success", true }, { "productId", productId } };
        }

        /// <summary>
        /// Puts products back on sale (productIds separated by ';'); an unknown product is refused and none changes.
        /// </summary>
        private JObject OnlineProducts(Shop shop, Dictionary<string, string> parameters)
        {
            return SetProductsStatus(shop, parameters, "onSelling");
        }

        /// <summary>
        /// Puts the listed products (productIds, ';'-separated) on sale or takes them offline; an unknown id fails the whole call.
        /// </summary>
        private JObject SetProductsStatus(Shop shop, Dictionary<string, string> parameters, string status)
        {
            string ids = Get(parameters, "productIds");
            if (string.IsNullOrWhiteSpace(ids))
                throw new ApiError("isv.missing-parameter:productIds", "productIds is required");
            var products = new List<JObject>();
            foreach (string id in ids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long productId;
                JObject product = long.TryParse(id, out productId) ? Find(shop.Products, "productId", productId) : null;
                if (product == null)
                    throw new ApiError("isv.product-not-found", "product " + id + " not found");
                products.Add(product);
            }
            foreach (JObject product in products)
            {
                product["productStatusType"] = status;
                product["gmtModified"] = ApiTime(DateTime.Now);
            }
            return new JObject { { "success", true }, { "modifyCount", products.Count } };
        }

        private JObject GetProductGroupList(Shop shop, Dictionary<string, string> parameters)
        {
            return new JObject { { "success", true }, { "target", new JArray(shop.Groups.Select(g => g.DeepClone())) } };
        }

        /// <summary>
        /// A group under parentId (0: a first-level group); the parent must be a first-level group.
        /// </summary>
        private JObject CreateProductGroup(Shop shop, Dictionary<string, string> parameters)
        {
            string name = Get(parameters, "name");
            if (string.IsNullOrWhiteSpace(name))
                throw new ApiError("isv.missing-parameter:name", "name is required");
            long parentId = Long(parameters, "parentId");
            var group = new JObject { { "groupId", Interlocked.Increment(ref _nextId) }, { "groupName", name } };
            if (parentId == 0)
            {
                group["childGroup"] = new JArray();
                shop.Groups.Add(group);
            }
            else
            {
                JObject parent = Find(shop.Groups, "groupId", parentId);
                if (parent == null)
                    throw new ApiError("isv.group-not-found", "group " + parentId + " not found");
                if (!(parent["childGroup"] is JArray))
                    parent["childGroup"] = new JArray();
                ((JArray)parent["childGroup"]).Add(group);
            }
            return new JObject { { "success", true }, { "target", group["groupId"] } };
        }

        /// <summary>
        /// templateId -1: every template of the shop; otherwise the one.
        /// </summary>
        private JObject QueryPromiseTemplates(Shop shop, Dictionary<string, string> parameters)
        {
            long templateId = Long(parameters, "templateId");
            var templates = shop.PromiseTemplates.Where(p => templateId == -1 || (long)p["id"] == templateId).ToList();
            if (templateId != -1 && templates.Count == 0)
                throw new ApiError("isv.template-not-found", "template " + templateId + " not found");
            return new JObject { { "templateList", new JArray(templates.Select(p => p.DeepClone())) } };
        }
        #endregion
    }
}
