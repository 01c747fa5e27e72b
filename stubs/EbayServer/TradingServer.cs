// EbayServer: the stand-in's listener and the calls it answers (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace EbayServer
{
    /// <summary>
    /// The eBay trading API and PayPal NVP stand-in, holding the seller's orders and listings in memory.
    /// </summary>
    public class TradingServer : CarrierServers.StandInServer
    {
        public static readonly XNamespace Ns = "urn:ebay:apis:eBLBaseComponents";

        readonly string _token;
        readonly List<XElement> _orders = new List<XElement>();
        readonly Dictionary<string, XElement> _items = new Dictionary<string, XElement>();
        readonly List<XElement> _shippingServices = new List<XElement>();
        readonly object _sync = new object();
        long _nextItemId = 110000000001;
        int _nextPicture = 1;

        public TradingServer(int port, string token)
            : base(port)
        {
            _token = token;
        }

        /// <summary>
        /// The seller token the server accepts.
        /// </summary>
        public string Token { get { return _token; } }

        /// <summary>
        /// Holds an order (a GetOrders &lt;Order&gt; element, with or without the eBay namespace).
        /// </summary>
        public void AddOrder(XElement order)
        {
            lock (_sync)
                _orders.Add(Strip(order));
        }

        /// <summary>
        /// Holds an active listing (an &lt;Item&gt; element with its ItemID).
        /// </summary>
        public void AddListing(XElement item)
        {
            item = Strip(item);
            if (item.Element("SellingStatus") == null)
                item.Add(new XElement("SellingStatus", new XElement("ListingStatus", "Active")));
            lock (_sync)
                _items[(string)item.Element("ItemID")] = item;
        }

        /// <summary>
        /// Holds a shipping service of the site (GeteBayDetails' ShippingServiceDetails).
        /// </summary>
        public void AddShippingService(int id, string name, string description)
        {
            lock (_sync)
                _shippingServices.Add(new XElement("ShippingServiceDetails", new XElement("Description", description), new XElement("ShippingService", name),
                    new XElement("ShippingServiceID", id), new XElement("ShippingTimeMax", 20), new XElement("ShippingTimeMin", 7), new XElement("ValidForSellingFlow", "true")));
        }

        /// <summary>
        /// The order as the server now holds it (null when unknown).
        /// </summary>
        public XElement GetOrder(string orderId)
        {
            lock (_sync)
                return _orders.FirstOrDefault(o => (string)o.Element("OrderID") == orderId);
        }

        /// <summary>
        /// The listing as the server now holds it (null when unknown).
        /// </summary>
        public XElement GetListing(string itemId)
        {
            lock (_sync)
            {
                XElement item;
                return _items.TryGetValue(itemId ?? string.Empty, out item) ? item : null;
            }
        }

        protected override void Handle(HttpListenerContext context)
        {
            string body = ReadBody(context);
            string reply, type = "text/xml";
            try
            {
                if (body.TrimStart().StartsWith("<"))
                {
                    string call = context.Request.Headers["X-EBAY-API-CALL-NAME"] ?? context.Request.QueryString["callname"];
                    XElement request = Strip(XElement.Parse(body.Trim('\uFEFF', ' ', '\r', '\n')));
                    if (string.IsNullOrEmpty(call))
                        call = request.Name.LocalName.Replace("Request", string.Empty);
                    lock (_sync)
                        reply = Trading(call, request).ToString(SaveOptions.DisableFormatting);
                }
                else
                {
                    type = "text/plain";
                    lock (_sync)
                        reply = PayPal(HttpUtility.ParseQueryString(body));
                }
            }
            catch (Exception ex)
            {
                reply = Failure("Request", "10007", ex.Message).ToString();
            }
            Reply(context, reply, type);
        }

        XElement Trading(string call, XElement request)
        {
            // FetchToken hands back the one configured token without checking any SessionID or
            // application credentials, unlike eBay, where FetchToken needs a session that the user
            // has signed in to.
            if (call == "FetchToken")
                return Success(call, new XElement("eBayAuthToken", _token), new XElement("HardExpirationTime", Time(DateTime.UtcNow.AddMonths(18))));
            if ((string)request.Element("RequesterCredentials")?.Element("eBayAuthToken") != _token)
                return Failure(call, "931", "Validation of the authentication token in API request failed.");
            switch (call)
            {
                case "GetUser":
                    // GetUser returns only an EIASToken made from the configured token, whatever
                    // user is asked for. eBay returns the full user record.
                    return Success(call, new XElement("User", new XElement("EIASToken", "eias-" + _token)));
                case "GetOrders":
                    return GetOrders(request);
                case "CompleteSale":
                    return CompleteSale(request);
                case "AddItem":
                case "AddFixedPriceItem":
                    return AddItem(call, request);
                case "ReviseItem":
                case "ReviseFixedPriceItem":
                    return ReviseItem(call, request);
                case "EndItem":
                case "EndFixedPriceItem":
                    return EndItem(call, request);
                case "GetItem":
                    {
                        XElement item = GetListing((string)request.Element("ItemID"));
                        return item == null ? Failure(call, "17", "This item cannot be accessed because the listing has been deleted or you are not the seller.") : Success(call, new XElement(item));
                    }
                case "GeteBayDetails":
                    // DetailName is ignored and only the registered shipping services come back.
                    // eBay's GeteBayDetails returns every kind of site detail, or just the kinds
                    // that are named.
                    return Success(call, _shippingServices.Select(s => new XElement(s)));
                case "GetSellerList":
                    return GetSellerList(request);
                case "GetMyeBaySelling":
                    return GetMyeBaySelling(request);
                case "UploadSiteHostedPictures":
                    // The picture data is not kept. The returned URL points at this server, which
                    // serves no image there, unlike eBay, which hosts the uploaded picture.
                    return Success(call, new XElement("SiteHostedPictureDetails",
                        new XElement("PictureName", (string)request.Element("PictureName")),
                        new XElement("FullURL", string.Format("http://127.0.0.1:{0}/pictures/{1}.jpg", Port, _nextPicture++))));
                default:
                    return Failure(call, "2", "Unsupported API call.");
            }
        }

        XElement GetOrders(XElement request)
        {
            IEnumerable<XElement> orders = _orders;
            var ids = request.Element("OrderIDArray")?.Elements("OrderID").Select(e => e.Value).ToList();
            if (ids != null)
                orders = orders.Where(o => ids.Contains((string)o.Element("OrderID")));
            string status = (string)request.Element("OrderStatus");
            if (!string.IsNullOrEmpty(status))
                orders = orders.Where(o => (string)o.Element("OrderStatus") == status);
            orders = Between(orders, o => (string)o.Element("CreatedTime"), (string)request.Element("CreateTimeFrom"), (string)request.Element("CreateTimeTo"));
            orders = Between(orders, o => (string)o.Element("CheckoutStatus")?.Element("LastModifiedTime") ?? (string)o.Element("CreatedTime"), (string)request.Element("ModTimeFrom"), (string)request.Element("ModTimeTo"));
            var list = orders.ToList();
            var page = request.Element("Pagination");
            int perPage = Math.Max(1, (int?)page?.Element("EntriesPerPage") ?? 100);
            int pageNumber = Math.Max(1, (int?)page?.Element("PageNumber") ?? 1);
            int pages = (list.Count + perPage - 1) / perPage;
            return Success("GetOrders",
                new XElement("PaginationResult", new XElement("TotalNumberOfPages", pages), new XElement("TotalNumberOfEntries", list.Count)),
                new XElement("HasMoreOrders", pageNumber < pages ? "true" : "false"),
                new XElement("OrderArray", list.Skip((pageNumber - 1) * perPage).Take(perPage).Select(o => new XElement(o))));
        }

        static IEnumerable<XElement> Between(IEnumerable<XElement> orders, Func<XElement, string> time, string from, string to)
        {
            if (!string.IsNullOrEmpty(from))
                orders = orders.Where(o => DateTime.Parse(time(o)).ToUniversalTime() >= DateTime.Parse(from));
            if (!string.IsNullOrEmpty(to))
                orders = orders.Where(o => DateTime.Parse(time(o)).ToUniversalTime() <= DateTime.Parse(to));
            return orders;
        }

        XElement CompleteSale(XElement request)
        {
            string orderId = (string)request.Element("OrderID"), lineId = (string)request.Element("OrderLineItemID");
            XElement order = _orders.FirstOrDefault(o => (!string.IsNullOrEmpty(orderId) && (string)o.Element("OrderID") == orderId)
                || (!string.IsNullOrEmpty(lineId) && o.Descendants("OrderLineItemID").Any(e => e.Value == lineId)));
            if (order == null)
                return Failure("CompleteSale", "1505", "Invalid order or transaction.");
            var tracking = request.Element("Shipment")?.Elements("ShipmentTrackingDetails").ToList() ?? new List<XElement>();
            if (tracking.Any(t => string.IsNullOrWhiteSpace((string)t.Element("ShipmentTrackingNumber")) || string.IsNullOrWhiteSpace((string)t.Element("ShippingCarrierUsed"))))
                return Failure("CompleteSale", "21916301", "Both the tracking number and the shipping carrier are required.");
            // Tracking is recorded only when Shipped is "true". Paid, FeedbackInfo and the other
            // CompleteSale fields that eBay acts on are ignored here.
            if ((string)request.Element("Shipped") == "true")
            {
                order.SetElementValue("ShippedTime", Time(DateTime.UtcNow));
                order.SetElementValue("OrderStatus", "Completed");
                var details = order.Element("ShippingDetails");
                if (details == null)
                    order.Add(details = new XElement("ShippingDetails"));
                foreach (var t in tracking)
                    details.Add(new XElement(t));
            }
            return Success("CompleteSale");
        }

        XElement AddItem(string call, XElement request)
        {
            XElement item = request.Element("Item");
            if (item == null || string.IsNullOrWhiteSpace((string)item.Element("Title")))
                return Failure(call, "37", "A title is required.");
            item = new XElement(item);
            string id = (_nextItemId++).ToString();
            DateTime start = DateTime.UtcNow;
            item.SetElementValue("ItemID", id);
            // ListingDuration is ignored: every new listing ends 30 days after it starts, whereas
            // eBay sets the end time from the requested duration.
            item.SetElementValue("ListingDetails", null);
            item.Add(new XElement("ListingDetails", new XElement("StartTime", Time(start)), new XElement("EndTime", Time(start.AddDays(30)))));
            item.SetElementValue("SellingStatus", null);
            item.Add(new XElement("SellingStatus", new XElement("ListingStatus", "Active"), new XElement("QuantitySold", 0)));
            _items[id] = item;
            return Success(call, new XElement("ItemID", id), new XElement("StartTime", Time(start)), new XElement("EndTime", Time(start.AddDays(30))));
        }

        XElement ReviseItem(string call, XElement request)
        {
            XElement changes = request.Element("Item");
            XElement item = GetListing((string)changes?.Element("ItemID"));
            if (item == null || (string)item.Element("SellingStatus").Element("ListingStatus") != "Active")
                return Failure(call, "291", "You are not allowed to revise ended listings.");
            foreach (var change in changes.Elements().Where(e => e.Name.LocalName != "ItemID").ToList())
            {
                item.Elements(change.Name).Remove();
                item.Add(new XElement(change));
            }
            return Success(call, new XElement("ItemID", (string)item.Element("ItemID")));
        }

        XElement EndItem(string call, XElement request)
        {
            XElement item = GetListing((string)request.Element("ItemID"));
            // EndingReason is neither required nor kept, unlike eBay's EndItem, which needs it.
            if (item == null || (string)item.Element("SellingStatus").Element("ListingStatus") != "Active")
                return Failure(call, "1047", "The auction has already been closed.");
            string end = Time(DateTime.UtcNow);
            item.Element("SellingStatus").SetElementValue("ListingStatus", "Completed");
            item.Element("ListingDetails").SetElementValue("EndTime", end);
            return Success(call, new XElement("EndTime", end));
        }

        XElement GetSellerList(XElement request)
        {
            var page = request.Element("Pagination");
            int perPage = Math.Max(1, (int?)page?.Element("EntriesPerPage") ?? 100);
            int pageNumber = Math.Max(1, (int?)page?.Element("PageNumber") ?? 1);
            // The StartTime and EndTime ranges that eBay's GetSellerList requires are ignored.
            // Every held listing is returned, ended ones included.
            var list = _items.Values.ToList();
            return Success("GetSellerList",
                new XElement("PaginationResult", new XElement("TotalNumberOfPages", (list.Count + perPage - 1) / perPage), new XElement("TotalNumberOfEntries", list.Count)),
                new XElement("ItemArray", list.Skip((pageNumber - 1) * perPage).Take(perPage).Select(i => new XElement(i))));
        }

        /// <summary>
        /// My eBay selling: the active listings, a page at a time, with what is left of each.
        /// </summary>
        XElement GetMyeBaySelling(XElement request)
        {
            var page = request.Element("ActiveList")?.Element("Pagination");
            int perPage = Math.Max(1, (int?)page?.Element("EntriesPerPage") ?? 100);
            int pageNumber = Math.Max(1, (int?)page?.Element("PageNumber") ?? 1);
            var list = _items.Values.Where(i => (string)i.Element("SellingStatus")?.Element("ListingStatus") == "Active").ToList();
            return Success("GetMyeBaySelling", new XElement("ActiveList",
                new XElement("ItemArray", list.Skip((pageNumber - 1) * perPage).Take(perPage).Select(i => new XElement("Item",
                    i.Element("ItemID"), i.Element("Title"), i.Element("SKU"),
                    new XElement("QuantityAvailable", ((int?)i.Element("Quantity") ?? 0) - ((int?)i.Element("SellingStatus")?.Element("QuantitySold") ?? 0))))),
                new XElement("PaginationResult", new XElement("TotalNumberOfPages", (list.Count + perPage - 1) / perPage), new XElement("TotalNumberOfEntries", list.Count))));
        }

        /// <summary>
        /// PayPal NVP: GetTransactionDetails answers from the payments of the orders held.
        /// </summary>
        string PayPal(System.Collections.Specialized.NameValueCollection form)
        {
            // No USER, PWD or SIGNATURE credentials are checked, unlike PayPal's NVP API.
            // PAYMENTSTATUS is always Completed for any order whose ReferenceID matches.
            if (form["METHOD"] != "GetTransactionDetails")
                return "ACK=Failure&L_ERRORCODE0=81002&L_LONGMESSAGE0=" + HttpUtility.UrlEncode("Method specified is not supported");
            string id = form["TRANSACTIONID"];
            XElement order = _orders.FirstOrDefault(o => o.Descendants("ReferenceID").Any(r => r.Value == id));
            if (string.IsNullOrEmpty(id) || order == null)
                return "ACK=Failure&L_ERRORCODE0=10004&L_LONGMESSAGE0=" + HttpUtility.UrlEncode("The transaction id is not valid");
            XElement address = order.Element("ShippingAddress") ?? new XElement("ShippingAddress");
            var pairs = new List<string> { "ACK=Success", "TRANSACTIONID=" + id, "AMT=" + (string)order.Element("Total"),
                "EMAIL=" + (string)order.Descendants("Email").FirstOrDefault(), "PAYMENTSTATUS=Completed" };
            foreach (var map in new[] { "SHIPTONAME:Name", "SHIPTOSTREET:Street1", "SHIPTOSTREET2:Street2", "SHIPTOCITY:CityName", "SHIPTOSTATE:StateOrProvince", "SHIPTOZIP:PostalCode", "SHIPTOCOUNTRYCODE:Country", "SHIPTOCOUNTRYNAME:CountryName", "SHIPTOPHONENUM:Phone" })
            {
                var parts = map.Split(':');
                pairs.Add(parts[0] + "=" + HttpUtility.UrlEncode((string)address.Element(parts[1]) ?? string.Empty));
            }
            return string.Join("&", pairs);
        }

        static XElement Success(string call, params object[] content)
        {
            var response = new XElement(call + "Response", new XElement("Timestamp", Time(DateTime.UtcNow)), new XElement("Ack", "Success"), new XElement("Version", "889"), content);
            return Namespaced(response);
        }

        static XElement Failure(string call, string code, string message)
        {
            var response = new XElement(call + "Response", new XElement("Timestamp", Time(DateTime.UtcNow)), new XElement("Ack", "Failure"),
                new XElement("Errors", new XElement("ShortMessage", message), new XElement("LongMessage", message), new XElement("ErrorCode", code), new XElement("SeverityCode", "Error")));
            return Namespaced(response);
        }

        static string Time(DateTime utc)
        {
            return XmlConvert.ToString(utc, XmlDateTimeSerializationMode.Utc);
        }

        /// <summary>
        /// Elements without a namespace, as the server keeps them.
        /// </summary>
        static XElement Strip(XElement element)
        {
            return new XElement(element.Name.LocalName, element.Attributes().Where(a => !a.IsNamespaceDeclaration),
                element.Nodes().Select(n => n is XElement ? Strip((XElement)n) : n));
        }

        static XElement Namespaced(XElement element)
        {
            return new XElement(Ns + element.Name.LocalName, element.Attributes(),
                element.Nodes().Select(n => n is XElement ? Namespaced((XElement)n) : n));
        }
    }
}
