/*
 * Answers Magento SOAP v2 calls from in-memory users, sessions, products, orders and order
 * documents, all read and changed under one lock, and gives fixed store, category, attribute-set
 * and customer-group data where Magento reads the shop's own database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MagentoServer
{
    /// <summary>
    /// The stand-in Magento shop (see Program.cs). A call is the SOAP body's first element, named
    /// after the operation, with one child per argument; the reply is {operation}Response holding
    /// {operation}Result, every element in urn:Magento; a refused call is a SOAP fault whose
    /// faultstring says why (a stale session: "Session expired. Try to relogin.").
    /// Products and orders are held as the elements catalogProductInfo and salesOrderInfo answer.
    /// </summary>
    public sealed class MagentoServer : CarrierServers.StandInServer
    {
        public static readonly XNamespace M = "urn:Magento";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// One line of an order a test or the command line gives the shop
        /// </summary>
        public sealed class OrderLine
        {
            public string Sku;
            public string Name;
            public int Qty;
            public double Price;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _users = new Dictionary<string, string>();
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private readonly List<XElement> _products = new List<XElement>();
        private readonly Dictionary<string, XElement> _orders = new Dictionary<string, XElement>();
        private readonly Dictionary<string, string> _heldFrom = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _invoices = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _shipments = new Dictionary<string, string>();
        private readonly List<XElement> _tracks = new List<XElement>();
        private int _nextId = 100;
        private int _nextIncrement = 100000001;

        public MagentoServer(int port)
            : base(port)
        {
        }

        /// <summary>
        /// The shop's address, as a seller types it when adding the shop
        /// </summary>
        public string ShopUri { get { return string.Format("http://127.0.0.1:{0}", Port); } }

        #region held data (command line, tests)

        public void AddUser(string userName, string apiKey)
        {
            lock (_lock)
                _users[userName] = apiKey;
        }

        public int AddProduct(string sku, string name, double price, int qty)
        {
            lock (_lock)
            {
                var product = NewProduct("simple", "4", sku);
                Merge(product, new XElement(M + "productData", new XElement(M + "name", name), new XElement(M + "price", Number(price)), new XElement(M + "status", "1"),
                    new XElement(M + "visibility", "4"), new XElement(M + "stock_data", new XElement(M + "qty", qty), new XElement(M + "is_in_stock", qty > 0 ? 1 : 0))));
                return (int)product.Element(M + "product_id");
            }
        }

        public XElement GetProduct(string sku)
        {
            lock (_lock)
            {
                var product = _products.FirstOrDefault(p => (string)p.Element(M + "sku") == sku);
                return product == null ? null : new XElement(product);
            }
        }

        public void AddOrder(string incrementId, string firstName, string lastName, params OrderLine[] lines)
        {
            lock (_lock)
            {
                double subtotal = lines.Sum(l => l.Qty * l.Price), shipping = 5;
                string now = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);
                Func<string, XElement> address = name => new XElement(M + name, new XElement(M + "firstname", firstName), new XElement(M + "lastname", lastName),
                    new XElement(M + "street", "1 Main St"), new XElement(M + "city", "Austin"), new XElement(M + "region", "Texas"), new XElement(M + "postcode", "73301"),
                    new XElement(M + "country_id", "US"), new XElement(M + "telephone", "555-0100"));
                _orders[incrementId] = new XElement(M + "salesOrderEntity",
                    new XElement(M + "order_id", _nextId++), new XElement(M + "increment_id", incrementId),
                    new XElement(M + "created_at", now), new XElement(M + "updated_at", now), new XElement(M + "status", "pending"),
                    new XElement(M + "store_name", "Default Store View"), new XElement(M + "order_currency_code", "USD"),
                    new XElement(M + "subtotal", Number(subtotal)), new XElement(M + "shipping_amount", Number(shipping)), new XElement(M + "grand_total", Number(subtotal + shipping)),
                    new XElement(M + "total_paid", "0"), new XElement(M + "total_refunded", "0"),
                    new XElement(M + "customer_firstname", firstName), new XElement(M + "customer_lastname", lastName), new XElement(M + "customer_group_id", "1"),
                    new XElement(M + "customer_email", "buyer@example.com"),
                    address("billing_address"), address("shipping_address"),
                    new XElement(M + "items", lines.Select(l => new XElement(M + "salesOrderItemEntity",
                        new XElement(M + "item_id", _nextId++), new XElement(M + "product_id", "0"), new XElement(M + "name", l.Name), new XElement(M + "sku", l.Sku),
                        new XElement(M + "base_original_price", Number(l.Price)), new XElement(M + "base_price", Number(l.Price)), new XElement(M + "row_total", Number(l.Qty * l.Price)),
                        new XElement(M + "tax_amount", "0"), new XElement(M + "discount_amount", "0"), new XElement(M + "product_options", "a:0:{}"),
                        new XElement(M + "qty_ordered", l.Qty), new XElement(M + "qty_invoiced", 0), new XElement(M + "qty_shipped", 0), new XElement(M + "qty_refunded", 0)))),
                    new XElement(M + "status_history"),
                    new XElement(M + "payment", new XElement(M + "method", "checkmo")));
            }
        }

        public XElement GetOrder(string incrementId)
        {
            lock (_lock)
                return new XElement(_orders[incrementId]);
        }

        /// <summary>
        /// The tracks added to the order's shipments (carrier, title, number)
        /// </summary>
        public XElement[] GetTracks(string incrementId)
        {
            lock (_lock)
                return _tracks.Where(t => (string)t.Element(M + "order_increment_id") == incrementId).Select(t => new XElement(t)).ToArray();
        }

        #endregion

        private sealed class FaultException : Exception
        {
            public FaultException(string message) : base(message) { }
        }

        protected override void Handle(HttpListenerContext context)
        {
            int status = 200;
            XElement body;
            try
            {
                if (context.Request.Url.AbsolutePath.TrimEnd('/') != "/index.php/api/v2_soap/index")
                    throw new FaultException("unknown address " + context.Request.Url.AbsolutePath);
                XElement call;
                call = XDocument.Parse(ReadBody(context)).Root.Element(Soap + "Body").Elements().First();
                string operation = call.Name.LocalName;
                object result;
                lock (_lock)
                    result = Call(operation, call);
                var content = new XElement(M + (operation + "Result"), result);
                if (content.HasElements)
                    content.ReplaceNodes(Members(content, operation == "catalogProductInfo"));
                body = new XElement(M + (operation + "Response"), content);
            }
            catch (Exception ex)
            {
                status = 500;
                body = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message));
            }
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", body));
            Reply(context, envelope.ToString(SaveOptions.DisableFormatting), "text/xml", status);
        }

        /// <summary>
        /// A reply's members as the program's SOAP client reads them here: Mono's WCF reads the
        /// proxy's [XmlSerializerFormat] contract with the data-contract serializer, so a type's
        /// members are in the proxy's CLR namespace, in member (ordinal) order, a derived type's after
        /// its base's (catalogProductInfo), and string arrays hold "string" items.
        /// </summary>
        private static IEnumerable<XElement> Members(XElement parent, bool derivedLast)
        {
            var children = parent.Elements().ToList();
            bool isArray = children.Count > 1 && children.All(c => c.Name.LocalName == children[0].Name.LocalName);
            if (!isArray)
                children = children.OrderBy(c => derivedLast && DerivedMembers.Contains(c.Name.LocalName) ? 1 : 0)
                    .ThenBy(c => c.Name.LocalName, StringComparer.Ordinal).ToList();
            return children.Select(c => c.Name.LocalName == "string"
                ? new XElement(Arrays + "string", c.Value)
                : new XElement(Types + c.Name.LocalName, c.HasElements ? (object)Members(c, false) : c.Value));
        }

        static readonly XNamespace Types = "http://schemas.datacontract.org/2004/07/JSON.GTA.Magento.IAPI.MagentoService";
        static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        static readonly string[] DerivedMembers = { "product_id", "set", "sku", "type" };

        private static string Arg(XElement call, string name)
        {
            var element = call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null ? null : element.Value;
        }

        private static XElement ArgElement(XElement call, string name)
        {
            return call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static string Number(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private object Call(string operation, XElement call)
        {
            if (operation == "login")
            {
                string key;
                if (!_users.TryGetValue(Arg(call, "username") ?? string.Empty, out key) || key != Arg(call, "apiKey"))
                    throw new FaultException("Access denied.");
                // A session, once given, stays valid for as long as the server runs, whereas
                // Magento drops API sessions after their configured timeout; that expiry is what
                // its "Session expired" fault reports.
                string session = Guid.NewGuid().ToString("N");
                _sessions.Add(session);
                return session;
            }
            // Any live session may call every operation here, whereas Magento also checks the API
            // user's role against the resource's ACL and refuses calls the role does not allow.
            if (!_sessions.Contains(Arg(call, "sessionId") ?? string.Empty))
                throw new FaultException("Session expired. Try to relogin.");
            switch (operation)
            {
                // A fixed root and default category, whatever the call's arguments, whereas
                // Magento returns the shop's own category tree.
                case "catalogCategoryTree":
                    return new XElement[] { new XElement(M + "category_id", 1), new XElement(M + "name", "Root Catalog"), new XElement(M + "is_active", 1), new XElement(M + "level", 0),
                        new XElement(M + "children", new XElement(M + "catalogCategoryEntity", new XElement(M + "category_id", 2), new XElement(M + "name", "Default Category"),
                            new XElement(M + "is_active", 1), new XElement(M + "position", 1), new XElement(M + "level", 1), new XElement(M + "children"))) };
                // The filters and store arguments are ignored and every held product is listed,
                // whereas Magento lists only the products the filters match.
                case "catalogProductList":
                    return _products.Select(p => new XElement(M + "catalogProductEntity", p.Element(M + "product_id"), p.Element(M + "sku"), p.Element(M + "name"), p.Element(M + "set"), p.Element(M + "type")));
                case "catalogProductInfo":
                    return FindProduct(call).Elements().Select(e => new XElement(e));
                case "catalogProductCreate":
                    if (_products.Any(p => (string)p.Element(M + "sku") == Arg(call, "sku")))
                        throw new FaultException("The value of attribute \"SKU\" must be unique");
                    var created = NewProduct(Arg(call, "type"), Arg(call, "set"), Arg(call, "sku"));
                    Merge(created, ArgElement(call, "productData"));
                    return (int)created.Element(M + "product_id");
                case "catalogProductUpdate":
                    Merge(FindProduct(call), ArgElement(call, "productData"));
                    return true;
                case "catalogProductDelete":
                    _products.Remove(FindProduct(call));
                    return true;
                // These are fixed single entries, or three groups here, unlike Magento, which
                // lists the shop's own attribute sets, store views and customer groups.
                case "catalogProductAttributeSetList":
                    return new XElement(M + "catalogProductAttributeSetEntity", new XElement(M + "set_id", 4), new XElement(M + "name", "Default"));
                case "storeList":
                    return new XElement(M + "storeEntity", new XElement(M + "store_id", 1), new XElement(M + "code", "default"), new XElement(M + "website_id", 1),
                        new XElement(M + "group_id", 1), new XElement(M + "name", "Default Store View"), new XElement(M + "sort_order", 0), new XElement(M + "is_active", 1));
                case "customerGroupList":
                    return new[] { Group(0, "NOT LOGGED IN"), Group(1, "General"), Group(2, "Wholesale") };
                // These answer with an empty result, whereas Magento lists countries, a country's
                // regions and the order documents matching the filters, so the invoices, shipments
                // and credit memos made here are never listed back.
                case "directoryCountryList":
                case "directoryRegionList":
                case "salesOrderInvoiceList":
                case "salesOrderShipmentList":
                case "salesOrderCreditmemoList":
                    return null;
                // Filters are ignored and every held order is listed.
                case "salesOrderList":
                    return _orders.Values.Select(o => new XElement(M + "salesOrderListEntity",
                        o.Elements().Where(e => new[] { "order_id", "increment_id", "created_at", "updated_at", "status", "store_name", "order_currency_code", "subtotal", "shipping_amount", "grand_total", "total_paid", "total_refunded" }.Contains(e.Name.LocalName)),
                        new XElement(M + "billing_name", Name(o, "billing_address")), new XElement(M + "shipping_name", Name(o, "shipping_address"))));
                case "salesOrderInfo":
                    return FindOrder(call).Elements().Select(e => new XElement(e));
                case "salesOrderHold":
                    return Hold(FindOrder(call));
                case "salesOrderUnhold":
                    return Unhold(FindOrder(call));
                case "salesOrderCancel":
                    return Cancel(FindOrder(call));
                case "salesOrderAddComment":
                    var commented = FindOrder(call);
                    if (!string.IsNullOrEmpty(Arg(call, "status")))
                        SetStatus(commented, Arg(call, "status"));
                    AddHistory(commented, Arg(call, "comment"), Arg(call, "notify") == "1");
                    return true;
                case "salesOrderInvoiceCreate":
                    return Invoice(FindOrder(call), ArgElement(call, "itemsQty"), Arg(call, "comment"));
                case "salesOrderShipmentCreate":
                    return Ship(FindOrder(call), ArgElement(call, "itemsQty"), Arg(call, "comment"));
                case "salesOrderShipmentAddTrack":
                    string orderId;
                    if (!_shipments.TryGetValue(Arg(call, "shipmentIncrementId") ?? string.Empty, out orderId))
                        throw new FaultException("Requested shipment not exists.");
                    int trackId = _nextId++;
                    _tracks.Add(new XElement(M + "track", new XElement(M + "track_id", trackId), new XElement(M + "order_increment_id", orderId),
                        new XElement(M + "carrier_code", Arg(call, "carrier")), new XElement(M + "title", Arg(call, "title")), new XElement(M + "number", Arg(call, "trackNumber"))));
                    return trackId;
                case "salesOrderCreditmemoCreate":
                    return Refund(FindOrder(call), ArgElement(call, "creditmemoData"));
                // These are accepted and ignored: no comment is stored and no payment is captured,
                // whereas Magento adds the comment to the invoice, shipment or credit memo and
                // captures the invoice's payment.
                case "salesOrderInvoiceAddComment":
                case "salesOrderInvoiceCapture":
                case "salesOrderShipmentAddComment":
                case "salesOrderCreditmemoAddComment":
                    return true;
                default:
                    throw new FaultException("Resource path is not callable: " + operation);
            }
        }

        private static XElement Group(int id, string code)
        {
            return new XElement(M + "customerGroupEntity", new XElement(M + "customer_group_id", id), new XElement(M + "customer_group_code", code));
        }

        private static string Name(XElement order, string address)
        {
            var a = order.Element(M + address);
            return a == null ? null : (string)a.Element(M + "firstname") + " " + (string)a.Element(M + "lastname");
        }

        #region products

        private XElement NewProduct(string type, string set, string sku)
        {
            var product = new XElement(M + "catalogProductReturnEntity", new XElement(M + "product_id", _nextId++), new XElement(M + "sku", sku),
                new XElement(M + "set", set), new XElement(M + "type", type), new XElement(M + "website_ids", new XElement(M + "string", "1")));
            _products.Add(product);
            return product;
        }

        /// <summary>
        /// The given fields replace the product's (stock_data's are kept apart, as Magento keeps stock)
        /// </summary>
        private static void Merge(XElement product, XElement data)
        {
            if (data == null)
                return;
            foreach (var field in data.Elements())
            {
                var name = M + field.Name.LocalName;
                product.Elements(name).Remove();
                product.Add(new XElement(name, field.Elements().Any() ? field.Elements().Select(e => new XElement(M + e.Name.LocalName, e.Value)) : (object)field.Value));
            }
        }

        private XElement FindProduct(XElement call)
        {
            string id = Arg(call, "productId");
            string field = Arg(call, "identifierType") == "sku" ? "sku" : "product_id";
            var product = _products.FirstOrDefault(p => (string)p.Element(M + field) == id)
                ?? (field == "product_id" ? _products.FirstOrDefault(p => (string)p.Element(M + "sku") == id) : null);
            if (product == null)
                throw new FaultException("Product not exists.");
            return product;
        }

        #endregion

        #region orders

        private XElement FindOrder(XElement call)
        {
            XElement order;
            if (!_orders.TryGetValue(Arg(call, "orderIncrementId") ?? string.Empty, out order))
                throw new FaultException("Requested order not exists.");
            return order;
        }

        private static string Status(XElement order)
        {
            return (string)order.Element(M + "status");
        }

        private static void SetStatus(XElement order, string status)
        {
            order.SetElementValue(M + "status", status);
            order.SetElementValue(M + "updated_at", DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture));
        }

        private static void AddHistory(XElement order, string comment, bool notified)
        {
            order.Element(M + "status_history").AddFirst(new XElement(M + "salesOrderStatusHistoryEntity", new XElement(M + "comment", comment),
                new XElement(M + "created_at", DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture)), new XElement(M + "status", Status(order)),
                new XElement(M + "is_customer_notified", notified ? "1" : "0")));
        }

        private bool Hold(XElement order)
        {
            if (Status(order) != "pending" && Status(order) != "processing")
                throw new FaultException("Order status not changed.");
            _heldFrom[(string)order.Element(M + "increment_id")] = Status(order);
            SetStatus(order, "holded");
            return true;
        }

        private bool Unhold(XElement order)
        {
            string before;
            if (Status(order) != "holded" || !_heldFrom.TryGetValue((string)order.Element(M + "increment_id"), out before))
                throw new FaultException("Order status not changed.");
            SetStatus(order, before);
            return true;
        }

        private static IEnumerable<XElement> Items(XElement order)
        {
            return order.Element(M + "items").Elements();
        }

        private static double Qty(XElement item, string field)
        {
            return double.Parse((string)item.Element(M + field), CultureInfo.InvariantCulture);
        }

        private bool Cancel(XElement order)
        {
            if ((Status(order) != "pending" && Status(order) != "processing") || Items(order).Any(i => Qty(i, "qty_shipped") > 0 || Qty(i, "qty_invoiced") > 0))
                throw new FaultException("Order status not changed.");
            SetStatus(order, "canceled");
            return true;
        }

        /// <summary>
        /// Adds the asked quantities (every open quantity when none is asked) to field, none past
        /// limitField's; refuses, changing nothing, when one is or when nothing is left to add
        /// </summary>
        private static double Apply(XElement order, XElement itemsQty, string field, string limitField, string refusal)
        {
            var asked = itemsQty == null ? new Dictionary<string, double>() : itemsQty.Elements().ToDictionary(
                e => e.Elements().First(c => c.Name.LocalName == "order_item_id").Value,
                e => double.Parse(e.Elements().First(c => c.Name.LocalName == "qty").Value, CultureInfo.InvariantCulture));
            var quantities = Items(order).ToDictionary(item => item, item =>
            {
                double qty;
                if (!asked.TryGetValue((string)item.Element(M + "item_id"), out qty))
                    qty = asked.Count == 0 ? Qty(item, limitField) - Qty(item, field) : 0;
                return qty;
            });
            if (quantities.Values.Sum() <= 0 || quantities.Any(q => q.Value < 0 || q.Value > Qty(q.Key, limitField) - Qty(q.Key, field)))
                throw new FaultException(refusal);
            double amount = 0;
            foreach (var q in quantities)
            {
                q.Key.SetElementValue(M + field, Number(Qty(q.Key, field) + q.Value));
                amount += q.Value * double.Parse((string)q.Key.Element(M + "base_price"), CultureInfo.InvariantCulture);
            }
            return amount;
        }

        private string Invoice(XElement order, XElement itemsQty, string comment)
        {
            if (Status(order) == "holded" || Status(order) == "canceled")
                throw new FaultException("Cannot do invoice for order.");
            double amount = Apply(order, itemsQty, "qty_invoiced", "qty_ordered", "Cannot do invoice for order.");
            double paid = double.Parse((string)order.Element(M + "total_paid"), CultureInfo.InvariantCulture) + amount;
            if (Items(order).All(i => Qty(i, "qty_invoiced") >= Qty(i, "qty_ordered")))
                paid = double.Parse((string)order.Element(M + "grand_total"), CultureInfo.InvariantCulture);
            order.SetElementValue(M + "total_paid", Number(paid));
            SetStatus(order, "processing");
            if (!string.IsNullOrEmpty(comment))
                AddHistory(order, comment, false);
            string id = (_nextIncrement++).ToString();
            _invoices[id] = (string)order.Element(M + "increment_id");
            return id;
        }

        private string Ship(XElement order, XElement itemsQty, string comment)
        {
            if (Status(order) == "holded" || Status(order) == "canceled")
                throw new FaultException("Cannot do shipment for order.");
            Apply(order, itemsQty, "qty_shipped", "qty_ordered", "Cannot do shipment for order.");
            bool done = Items(order).All(i => Qty(i, "qty_shipped") >= Qty(i, "qty_ordered") && Qty(i, "qty_invoiced") >= Qty(i, "qty_ordered"));
            SetStatus(order, done ? "complete" : "processing");
            if (!string.IsNullOrEmpty(comment))
                AddHistory(order, comment, false);
            string id = (_nextIncrement++).ToString();
            _shipments[id] = (string)order.Element(M + "increment_id");
            return id;
        }

        private string Refund(XElement order, XElement data)
        {
            var qtys = data == null ? null : data.Elements().FirstOrDefault(e => e.Name.LocalName == "qtys");
            double amount = Apply(order, qtys, "qty_refunded", "qty_invoiced", "Cannot do credit memo for order.");
            Func<string, double> value = name =>
            {
                var e = data == null ? null : data.Elements().FirstOrDefault(c => c.Name.LocalName == name);
                return e == null ? 0 : double.Parse(e.Value, CultureInfo.InvariantCulture);
            };
            amount += value("shipping_amount") + value("adjustment_positive") - value("adjustment_negative");
            order.SetElementValue(M + "total_refunded", Number(double.Parse((string)order.Element(M + "total_refunded"), CultureInfo.InvariantCulture) + amount));
            if (Items(order).All(i => Qty(i, "qty_refunded") >= Qty(i, "qty_ordered")))
                SetStatus(order, "closed");
            return (_nextIncrement++).ToString();
        }

        #endregion
    }
}
