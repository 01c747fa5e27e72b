/*
 * Answers the Wish calls from in-memory state, and each call's routing and work run under one
 * lock. Handle sends the request by path to the files download, to OAuth and v2 (parameters from
 * the query string plus, for POST, the form body), or to v3 (a JSON body and a Bearer token). Each
 * result, HttpError or other exception is wrapped in a code/message/data JSON reply. Issue maps
 * each new access and refresh token to its Merchant, and Token and Authorize look them up on later
 * calls. Bulk-get calls copy the selected items into _files under a new id, which JobStatus
 * reports and the files/ path serves one JSON object a line.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WishServer
{
    /// <summary>
    /// The stand-in Wish server (see Program.cs). v3 replies are {"code":0,"message":"","data":...}
    /// with the fields named as the program's MS.Wish.V3 models; v2 replies {"code":0,"data":...}.
    /// </summary>
    public sealed class WishServer : CarrierServers.StandInServer
    {
        /// <summary>
        /// What the server holds for one merchant (one Wish shop)
        /// </summary>
        public sealed class Merchant
        {
            public string Id;
            public string AuthorizationCode;
            public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();
            public readonly Dictionary<string, JObject> Products = new Dictionary<string, JObject>();
            public readonly List<JObject> Tickets = new List<JObject>();
            public readonly List<string> ShippingCountries = new List<string> { "US", "GB", "FR", "DE", "CA" };
            public readonly List<string> Carriers = new List<string> { "WishPost", "ChinaAirPost", "EMS" };
            public string Currency = "USD";
            public string WarehouseId;
            public JObject Categories = new JObject { ["Id"] = 1, ["Name"] = "root", ["IsLeaf"] = false, ["Subcategories"] = new JArray() };
            public JArray Attributes = new JArray();
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Merchant> _merchants = new Dictionary<string, Merchant>();
        private readonly Dictionary<string, Merchant> _accessTokens = new Dictionary<string, Merchant>();
        private readonly Dictionary<string, Merchant> _refreshTokens = new Dictionary<string, Merchant>();
        private readonly Dictionary<string, List<JObject>> _files = new Dictionary<string, List<JObject>>();

        public WishServer(int port)
            : base(port)
        {
        }

        public string BaseUri { get { return string.Format("http://127.0.0.1:{0}", Port); } }

        #region held data (command line, tests)

        public Merchant AddMerchant(string merchantId, string authorizationCode = null)
        {
            lock (_lock)
            {
                var merchant = new Merchant { Id = merchantId, AuthorizationCode = authorizationCode, WarehouseId = NewId() };
                _merchants[merchantId] = merchant;
                return merchant;
            }
        }

        /// <summary>
        /// Issues an access token for the merchant, as the code exchange does
        /// </summary>
        public string IssueToken(string merchantId)
        {
            lock (_lock)
            {
                return Issue(_merchants[merchantId])["access_token"].ToString();
            }
        }

        public void AddOrder(string merchantId, JObject order)
        {
            lock (_lock)
            {
                // a released order's history starts with its release (RecordsType.ORDER_RELEASED)
                if (!(order["FulfillmentRecords"] is JArray))
                    order["FulfillmentRecords"] = new JArray(new JObject { ["EventType"] = "ORDER_RELEASED", ["EventTime"] = order["Releasedat"] });
                _merchants[merchantId].Orders[(string)order["Id"]] = order;
            }
        }

        public JObject GetOrder(string merchantId, string orderId)
        {
            lock (_lock)
            {
                JObject order;
                return _merchants[merchantId].Orders.TryGetValue(orderId, out order) ? (JObject)order.DeepClone() : null;
            }
        }

        public JObject GetProduct(string merchantId, string productId)
        {
            lock (_lock)
            {
                JObject product;
                return _merchants[merchantId].Products.TryGetValue(productId, out product) ? (JObject)product.DeepClone() : null;
            }
        }

        public void AddTicket(string merchantId, JObject ticket)
        {
            lock (_lock)
            {
                _merchants[merchantId].Tickets.Add(ticket);
            }
        }

        #endregion

        protected override void Handle(HttpListenerContext context)
        {
            int status = 200;
            string text;
            string contentType = "application/json";
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                string body = ReadBody(context);
                lock (_lock)
                {
                    if (path.StartsWith("files/"))
                    {
                        List<JObject> lines;
                        if (!_files.TryGetValue(path.Substring(6), out lines))
                            throw new HttpError(404, 1004, "file not found");
                        contentType = "text/plain";
                        text = string.Join("\n", lines.Select(l => l.ToString(Formatting.None))) + "\n";
                    }
                    else if (path.StartsWith("api/v3/oauth/") || path.StartsWith("api/v2/"))
                    {
                        NameValueCollection form = HttpUtility.ParseQueryString(context.Request.Url.Query);
                        if (context.Request.HttpMethod == "POST")
                            form.Add(HttpUtility.ParseQueryString(body));
                        text = new JObject { ["code"] = 0, ["message"] = "", ["data"] = path.StartsWith("api/v2/") ? V2(path.Substring(7), form) : OAuth(path.Substring(13), form) }.ToString(Formatting.None);
                    }
                    else if (path.StartsWith("api/v3/"))
                    {
                        Merchant merchant = Authorize(context.Request.Headers["Authorization"]);
                        JToken request = string.IsNullOrWhiteSpace(body) ? null : JToken.Parse(body);
                        NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                        text = new JObject { ["code"] = 0, ["message"] = "", ["data"] = V3(merchant, context.Request.HttpMethod, path.Substring(7).Split('/'), request, query) }.ToString(Formatting.None);
                    }
                    else
                    {
                        throw new HttpError(404, 1004, "unknown call " + path);
                    }
                }
            }
            catch (HttpError ex)
            {
                status = ex.Status;
                text = new JObject { ["code"] = ex.Code, ["message"] = ex.Message, ["data"] = null }.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                status = 400;
                text = new JObject { ["code"] = 1000, ["message"] = ex.Message, ["data"] = null }.ToString(Formatting.None);
            }
            Reply(context, text, contentType, status);
        }

        #region OAuth

        private JToken OAuth(string call, NameValueCollection form)
        {
            switch (call)
            {
                case "access_token":
                    {
                        Merchant merchant = _merchants.Values.FirstOrDefault(m => m.AuthorizationCode != null && m.AuthorizationCode == form["code"]);
                        if (merchant == null)
                            throw new HttpError(400, 1016, "invalid authorization code");
                        merchant.AuthorizationCode = null;
                        return Issue(merchant);
                    }
                case "refresh_token":
                    {
                        Merchant merchant;
                        if (form["refresh_token"] == null || !_refreshTokens.TryGetValue(form["refresh_token"], out merchant))
                            throw new HttpError(400, 1016, "invalid refresh token");
                        _refreshTokens.Remove(form["refresh_token"]);
                        foreach (var old in _accessTokens.Where(t => t.Value == merchant).Select(t => t.Key).ToList())
                            _accessTokens.Remove(old);
                        return Issue(merchant);
                    }
                case "test":
                    return new JObject { ["merchant_id"] = Token(form["access_token"]).Id };
                default:
                    throw new HttpError(404, 1004, "unknown call oauth/" + call);
            }
        }

        private JObject Issue(Merchant merchant)
        {
            string access = NewId();
            string refresh = NewId();
            _accessTokens[access] = merchant;
            _refreshTokens[refresh] = merchant;
            return new JObject { ["access_token"] = access, ["refresh_token"] = refresh, ["merchant_id"] = merchant.Id, ["expiry_time"] = DateTime.UtcNow.AddDays(30) };
        }

        private Merchant Authorize(string header)
        {
            const string bearer = "Bearer ";
            return Token(header != null && header.StartsWith(bearer) ? header.Substring(bearer.Length) : null);
        }

        private Merchant Token(string token)
        {
            Merchant merchant;
            if (string.IsNullOrEmpty(token) || !_accessTokens.TryGetValue(token, out merchant))
                throw new HttpError(401, 1015, "invalid access token");
            return merchant;
        }

        #endregion

        #region v3

        private JToken V3(Merchant merchant, string method, string[] path, JToken request, NameValueCollection query)
        {
            string call = method + " " + path[0] + (path.Length > 1 ? "/" + (path.Length > 2 ? "{id}/" + path[2] : IsName(path[1]) ? path[1] : "{id}") : "");
            if (path.Length > 2 && path[1] == "bulk_get")
                call = method + " " + path[0] + "/bulk_get/{id}";
            string id = path.Length > 1 ? path[path.Length > 2 && path[1] == "bulk_get" ? 2 : 1] : null;
            switch (call)
            {
                case "GET orders/{id}":
                    return Find(merchant.Orders, id, "order");
                case "POST orders/bulk_get":
                    return Job(merchant.Orders.Values.Where(o => OrderMatches(o, (JObject)request)).Take(Limit(request)));
                case "GET orders/bulk_get/{id}":
                    return JobStatus(id, "SUCCESS");
                case "GET orders/shipping_carriers":
                    return new JArray(merchant.Carriers.Select(c => new JObject { ["Name"] = c }));
                case "PUT orders/{id}/tracking":
                    return Ship(Find(merchant.Orders, path[1], "order"), (JObject)request);
                case "GET products/{id}":
                    return Find(merchant.Products, id, "product");
                case "POST products":
                    return CreateProduct(merchant, (JObject)request);
                case "PUT products/{id}":
                    return UpdateProduct(Find(merchant.Products, id, "product"), (JObject)request);
                case "POST products/{id}/variations":
                    return AddVariation(Find(merchant.Products, path[1], "product"), (JObject)request);
                case "POST products/bulk_get":
                    {
                        JObject job = Job(merchant.Products.Values);
                        job["Status"] = "Completed";
                        job["TotalCount"] = job["ProcessedCount"] = merchant.Products.Count;
                        return job;
                    }
                case "GET products/bulk_get/{id}":
                    return JobStatus(id, "Processed");
                case "GET categories":
                    return merchant.Categories;
                case "GET attributes":
                    return new JObject { ["Attributes"] = merchant.Attributes };
                case "GET merchant/warehouses":
                    return new JArray(new JObject { ["Id"] = merchant.WarehouseId, ["Name"] = "default", ["ShippingType"] = "SelfDelivery" });
                case "GET merchant/shipping_settings":
                    return new JArray(merchant.ShippingCountries.Select(c => new JObject { ["CountryCode"] = c, ["Enabled"] = true }));
                case "GET merchant/currency_settings":
                    return new JObject { ["LocalizedCurrency"] = merchant.Currency };
                default:
                    throw new HttpError(404, 1004, "unknown call " + method + " " + string.Join("/", path));
            }
        }

        private static bool IsName(string segment)
        {
            return segment == "bulk_get" || segment == "shipping_carriers" || segment == "warehouses" || segment == "shipping_settings" || segment == "currency_settings";
        }

        private static JObject Find(Dictionary<string, JObject> items, string id, string what)
        {
            JObject item;
            if (id == null || !items.TryGetValue(id, out item))
                throw new HttpError(404, 1004, what + " not found: " + id);
            return item;
        }

        private static int Limit(JToken request)
        {
            int? limit = request == null ? null : (int?)request["Limit"];
            return limit > 0 ? limit.Value : int.MaxValue;
        }

        private static bool OrderMatches(JObject order, JObject request)
        {
            if (request == null)
                return true;
            JArray states = request["States"] as JArray;
            if (states != null && states.Count > 0 && !states.Any(s => (string)s == (string)order["State"]))
                return false;
            return Within(order["Releasedat"], request["ReleasedatMin"], request["ReleasedatMax"]) && Within(order["Updatedat"], request["UpdatedatMin"], request["UpdatedatMax"]);
        }

        private static bool Within(JToken value, JToken min, JToken max)
        {
            if (value == null || value.Type == JTokenType.Null)
                return min == null && max == null;
            DateTime time = value.Value<DateTime>().ToUniversalTime();
            return (min == null || min.Type == JTokenType.Null || time >= min.Value<DateTime>().ToUniversalTime())
                && (max == null || max.Type == JTokenType.Null || time <= max.Value<DateTime>().ToUniversalTime());
        }

        /// <summary>
        /// A download job: its file holds the selected items, one JSON object a line
        /// </summary>
        private JObject Job(IEnumerable<JObject> items)
        {
            string id = NewId();
            _files[id] = items.Select(i => (JObject)i.DeepClone()).ToList();
            return new JObject { ["Id"] = id, ["Status"] = "SUCCESS" };
        }

        private JObject JobStatus(string id, string done)
        {
            if (id == null || !_files.ContainsKey(id))
                throw new HttpError(404, 1004, "job not found: " + id);
            return new JObject { ["Id"] = id, ["Status"] = done, ["FileUrls"] = new JArray(BaseUri + "/files/" + id), ["TotalCount"] = _files[id].Count, ["ProcessedCount"] = _files[id].Count };
        }

        private static JObject Ship(JObject order, JObject request)
        {
            if (string.IsNullOrWhiteSpace((string)request?["TrackingNumber"]) || string.IsNullOrWhiteSpace((string)request["ShippingProvider"]))
                throw new HttpError(400, 1000, "tracking number and shipping provider are required");
            string state = (string)order["State"];
            if (state == "REFUNDED" || state == "AWAITING_RESTOCK")
                throw new HttpError(400, 1000, "order " + order["Id"] + " can't be shipped in state " + state);
            DateTime now = DateTime.UtcNow;
            order["TrackingInformation"] = new JArray(new JObject
            {
                ["ShippingProvider"] = new JObject { ["Name"] = request["ShippingProvider"] },
                ["TrackingNumber"] = request["TrackingNumber"],
                ["ShipNote"] = request["ShipNote"],
                ["OriginCountry"] = request["OriginCountry"]
            });
            order["State"] = "SHIPPED";
            order["Updatedat"] = now;
            JArray records = order["FulfillmentRecords"] as JArray ?? new JArray();
            records.Add(new JObject { ["EventType"] = "MARK_SHIPPED", ["EventTime"] = now });
            order["FulfillmentRecords"] = records;
            return order;
        }

        private static JObject CreateProduct(Merchant merchant, JObject request)
        {
            Require(request, "Name", "Description");
            if (string.IsNullOrWhiteSpace((string)request["MainImage"]?["Url"]))
                throw new HttpError(400, 1000, "MainImage is required");
            JArray variations = request["Variations"] as JArray;
            if (variations == null || variations.Count == 0)
                throw new HttpError(400, 1000, "Variations is required");
            JObject product = (JObject)request.DeepClone();
            product["Id"] = NewId();
            product["Status"] = "Pending";
            product["NumSold"] = 0;
            product["NumSaves"] = 0;
            if (product["Tags"] == null || product["Tags"].Type == JTokenType.Null)
                product["Tags"] = new JArray();
            foreach (JObject variation in ((JArray)product["Variations"]).Cast<JObject>())
                AddVariation(product, variation, false);
            merchant.Products[(string)product["Id"]] = product;
            return product;
        }

        private static JObject UpdateProduct(JObject product, JObject request)
        {
            foreach (JProperty property in request.Properties().Where(p => p.Value.Type != JTokenType.Null && p.Name != "Variations"))
                product[property.Name] = property.Value.DeepClone();
            Require(product, "Name", "Description");
            JArray variations = request["Variations"] as JArray;
            if (variations != null)
            {
                JArray held = (JArray)product["Variations"];
                foreach (JObject variation in variations.Cast<JObject>())
                {
                    JObject old = held.Cast<JObject>().FirstOrDefault(v => (string)v["Id"] == (string)variation["Id"]);
                    if (old == null)
                        throw new HttpError(400, 1000, "variation not found: " + variation["Id"]);
                    RequireVariation(variation);
                    old.Replace(variation.DeepClone());
                }
            }
            return product;
        }

        private static JObject AddVariation(JObject product, JObject variation, bool add = true)
        {
            RequireVariation(variation);
            JArray held = (JArray)product["Variations"] ?? new JArray();
            if (add && held.Any(v => (string)v["Sku"] == (string)variation["Sku"]))
                throw new HttpError(400, 1000, "sku already exists: " + variation["Sku"]);
            if (string.IsNullOrEmpty((string)variation["Id"]))
                variation["Id"] = NewId();
            if (add)
            {
                JObject copy = (JObject)variation.DeepClone();
                held.Add(copy);
                product["Variations"] = held;
            }
            return new JObject { ["Id"] = variation["Id"] };
        }

        private static void RequireVariation(JObject variation)
        {
            Require(variation, "Sku");
            if (variation["Price"] == null || variation["Price"].Type == JTokenType.Null)
                throw new HttpError(400, 1000, "Price is required");
        }

        private static void Require(JObject item, params string[] names)
        {
            foreach (string name in names)
                if (string.IsNullOrWhiteSpace((string)item[name]))
                    throw new HttpError(400, 1000, name + " is required");
        }

        #endregion

        #region v2 (tickets)

        private JToken V2(string call, NameValueCollection form)
        {
            Merchant merchant = Token(form["access_token"]);
            switch (call)
            {
                case "ticket/get-action-required":
                    {
                        int start = int.Parse(form["start"] ?? "0"), limit = int.Parse(form["limit"] ?? "50");
                        return new JArray(merchant.Tickets.Where(t => (string)t["state"] != "Closed").Skip(start).Take(limit).Select(t => new JObject { ["Ticket"] = t }));
                    }
                case "ticket":
                    return new JObject { ["Ticket"] = Ticket(merchant, form["id"]) };
                case "ticket/reply":
                    {
                        JObject ticket = Ticket(merchant, form["id"]);
                        JArray replies = ticket["replies"] as JArray ?? new JArray();
                        replies.Add(new JObject { ["Reply"] = new JObject { ["sender"] = "merchant", ["message"] = form["reply"], ["date"] = DateTime.UtcNow } });
                        ticket["replies"] = replies;
                        ticket["state"] = "Awaiting buyer response";
                        ticket["last_update_date"] = DateTime.UtcNow;
                        return new JObject { ["success"] = true };
                    }
                case "ticket/close":
                    Ticket(merchant, form["id"])["state"] = "Closed";
                    return new JObject { ["success"] = true };
                case "ticket/appeal-to-wish-support":
                    Ticket(merchant, form["id"])["state"] = "Awaiting Wish support";
                    return new JObject { ["success"] = true };
                default:
                    throw new HttpError(404, 1004, "unknown call v2/" + call);
            }
        }

        private static JObject Ticket(Merchant merchant, string id)
        {
            JObject ticket = merchant.Tickets.FirstOrDefault(t => (string)t["id"] == id);
            if (ticket == null)
                throw new HttpError(404, 1004, "ticket not found: " + id);
            return ticket;
        }

        #endregion

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 24);
        }

        private sealed class HttpError : Exception
        {
            public HttpError(int status, int code, string message)
                : base(message)
            {
                Status = status;
                Code = code;
            }

            public int Status { get; private set; }

            public int Code { get; private set; }
        }
    }
}
