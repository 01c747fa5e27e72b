// Part of the stand-in for the AliExpress open API gateway, which can't be had (see AliServer.cs).
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Online logistics (the platform's warehouse orders): one logistics order looked up by its id
    /// (onlineLogisticsId) or an order's logistics orders (orderId), from the orders'
    /// "logisticsOrders" ({logistics_order_id, logistics_status, international_logistics_type,
    /// international_logistics_num, lp_number, channel_code ...}); a package's logistics order created
    /// (api.createWarehouseOrder) for one of the seller's online services ("logisticsServices"), waiting
    /// for the warehouse, without a tracking number until one is given to it.
    /// </summary>
    public sealed partial class AliServer
    {
        private void AddLogisticsRoutes()
        {
            _routes["api.getOnlineLogisticsInfo"] = GetOnlineLogisticsInfo;
            _routes["api.getOnlineLogisticsInfoList"] = GetOnlineLogisticsInfoList;
            _routes["api.createWarehouseOrder"] = CreateWarehouseOrder;
            _routes["api.getPrintInfos"] = GetPrintInfos;
            _routes["api.getPdfsByCloudPrint"] = GetPdfsByCloudPrint;
            _routes["api.getPrintInfosOss"] = GetPrintInfosOss;
            _routes["aliexpress.logistics.redefining.querytrackingresult"] = QueryTrackingResult;
            _routes["api.queryLogisticsInfo"] = QueryLogisticsInfo;
        }

        private IEnumerable<JObject> LogisticsOrders(Shop shop)
        {
            return shop.Orders.SelectMany(o => (o["logisticsOrders"] as JArray ?? new JArray()).OfType<JObject>().Select(l =>
            {
                var item = (JObject)l.DeepClone();
                item["trade_order_id"] = o["id"];
                return item;
            }));
        }

        private JObject GetOnlineLogisticsInfo(Shop shop, Dictionary<string, string> parameters)
        {
            long id = Long(parameters, "onlineLogisticsId");
            long orderId = Long(parameters, "orderId");
            var list = LogisticsOrders(shop).Where(l => id > 0 ? (long?)l["logistics_order_id"] == id : (long?)l["trade_order_id"] == orderId);
            return new JObject { { "result_list", new JArray(list) } };
        }

        /// <summary>
        /// The shop's logistics orders whose logistics_status is one of logisticsStatus (comma
        /// separated, any case), a page of pageSize (50 at most) at currentPage, with total_page.
        /// </summary>
        private JObject GetOnlineLogisticsInfoList(Shop shop, Dictionary<string, string> parameters)
        {
            var statuses = (Get(parameters, "logisticsStatus") ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            int page = System.Math.Max(1, (int)Long(parameters, "currentPage"));
            int pageSize = System.Math.Max(1, System.Math.Min(50, (int)(Long(parameters, "pageSize") == 0 ? 50 : Long(parameters, "pageSize"))));
            var matched = LogisticsOrders(shop).Where(l => statuses.Any(s => string.Equals(s, (string)l["logistics_status"], System.StringComparison.OrdinalIgnoreCase))).ToList();
            return new JObject
            {
                { "total_page", (matched.Count + pageSize - 1) / pageSize },
                { "result_list", new JArray(matched.Skip((page - 1) * pageSize).Take(pageSize)) },
            };
        }

        private JObject CreateWarehouseOrder(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "tradeOrderId");
            JObject order = Find(shop.Orders, "id", orderId);
            if (order == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            string serviceId = Get(parameters, "warehouseCarrierService");
            JObject service = shop.LogisticsServices.FirstOrDefault(s => (string)s["logistics_service_id"] == serviceId);
            if (service == null)
                throw new ApiError("isv.invalid-logistics-service", "logistics service " + serviceId + " is not available");
            JArray products = ParseJson(Get(parameters, "declareProductDTOs")) as JArray;
            if (products == null || products.Count == 0)
                throw new ApiError("isv.declare-product-required", "declareProductDTOs is required");
            JObject addresses = ParseJson(Get(parameters, "addressDTOs")) as JObject;
            if (addresses == null || !(addresses["receiver"] is JObject) || !(addresses["sender"] is JObject))
                throw new ApiError("isv.address-required", "receiver and sender addresses are required");

            long id = Interlocked.Increment(ref _nextId);
            var logisticsOrder = new JObject
            {
                { "logistics_order_id", id },
                { "logistics_status", "wait_warehouse_receive_goods" },
                { "international_logistics_type", service["logistics_service_name"] },
                { "international_logistics_num", string.Empty },
                { "lp_number", "LP" + id },
                { "channel_code", serviceId },
                { "declareProducts", products },
                { "addresses", addresses },
            };
            lock (_sync)
            {
                if (!(order["logisticsOrders"] is JArray))
                    order["logisticsOrders"] = new JArray();
                ((JArray)order["logisticsOrders"]).Add(logisticsOrder);
            }
            return new JObject { { "success", true }, { "warehouse_order_id", id }, { "out_order_id", "LP" + id } };
        }

        /// <summary>
        /// The labels of the logistics orders whose tracking numbers are named
        /// (warehouseOrderQueryDTOs: [{"internationalLogisticsId"}]): one PDF, a page each, as base64
        /// "body"; a number that is no logistics order's is refused.
        /// </summary>
        private JObject GetPrintInfos(Shop shop, Dictionary<string, string> parameters)
        {
            var numbers = (ParseJson(Get(parameters, "warehouseOrderQueryDTOs")) as JArray ?? new JArray())
                .Select(q => (string)q["internationalLogisticsId"]).Where(n => !string.IsNullOrEmpty(n)).ToList();
            if (numbers.Count == 0)
                throw new ApiError("isv.tracking-number-required", "internationalLogisticsId is required");
            var orders = LogisticsOrders(shop).ToList();
            using (var stream = new System.IO.MemoryStream())
            {
                var document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A6);
                iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                document.Open();
                foreach (string number in numbers)
                {
                    JObject logisticsOrder = orders.FirstOrDefault(l => (string)l["international_logistics_num"] == number);
                    if (logisticsOrder == null)
                        throw new ApiError("isv.tracking-number-not-found", "tracking number " + number + " not found");
                    document.NewPage();
                    document.Add(new iTextSharp.text.Paragraph((string)logisticsOrder["international_logistics_type"] ?? string.Empty));
                    document.Add(new iTextSharp.text.Paragraph(number));
                    document.Add(new iTextSharp.text.Paragraph("Order " + (string)logisticsOrder["trade_order_id"]));
                }
                document.Close();
                return new JObject { { "body", System.Convert.ToBase64String(stream.ToArray()) } };
            }
        }

        /// <summary>
        /// Cainiao cloud print: one print document per logistics order (found by its LP number or
        /// tracking number): the document id, the receiver's order, the tracking number and channel, the
        /// template's extend data, and with print_detail the order's products.
        /// </summary>
        private JObject GetPdfsByCloudPrint(Shop shop, Dictionary<string, string> parameters)
        {
            var queries = (ParseJson(Get(parameters, "warehouse_order_query_d_t_os")) as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (queries.Count == 0)
                throw new ApiError("isv.logistics-id-required", "international_logistics_id is required");
            bool detail = Get(parameters, "print_detail") == "true";
            var results = new JArray();
            foreach (JObject query in queries)
            {
                string id = (string)query["international_logistics_id"];
                JObject logisticsOrder = LogisticsOrders(shop).FirstOrDefault(l => !string.IsNullOrEmpty(id) && ((string)l["lp_number"] == id || (string)l["international_logistics_num"] == id));
                if (logisticsOrder == null)
                    throw new ApiError("isv.logistics-order-not-found", "logistics order " + id + " not found");
                var document = new JObject
                {
                    { "documentID", id },
                    { "trade_order_id", logisticsOrder["trade_order_id"] },
                    { "tracking_number", logisticsOrder["international_logistics_num"] },
                    { "channel", logisticsOrder["international_logistics_type"] },
                    { "extend_data", query["extend_data"] },
                };
                if (detail)
                {
                    JObject order = Find(shop.Orders, "id", (long)logisticsOrder["trade_order_id"]);
                    document["products"] = order == null ? new JArray() : (order["childOrderList"] ?? new JArray()).DeepClone();
                }
                results.Add(new JObject { { "print_data", document.ToString(Newtonsoft.Json.Formatting.None) } });
            }
            return new JObject { { "result_list", results } };
        }

        /// <summary>
        /// The labels' download addresses: the stand-in keeps no file store, so a known number gets an entry without
        /// an address (the program then asks api.getPrintInfos for the PDF itself) and an unknown one an error.
        /// </summary>
        private JObject GetPrintInfosOss(Shop shop, Dictionary<string, string> parameters)
        {
            var orders = LogisticsOrders(shop).ToList();
            var list = (ParseJson(Get(parameters, "warehouseOrderQueryDTOs")) as JArray ?? new JArray())
                .Select(q => (string)q["internationalLogisticsId"]).Where(n => !string.IsNullOrEmpty(n))
                .Select(n => orders.Any(l => (string)l["international_logistics_num"] == n)
                    ? new JObject { { "international_logistics_id", n } }
                    : new JObject { { "international_logistics_id", n }, { "error_msg", "tracking number " + n + " not found" } });
            return new JObject { { "result_list", new JArray(list) } };
        }

        /// <summary>
        /// A shipment's tracking events: the logistics order with this tracking number (logistics_no) of the order
        /// (out_ref) and its "tracking_events" ({event_date, event_desc, signed}); none for a number it does not know.
        /// </summary>
        private JObject QueryTrackingResult(Shop shop, Dictionary<string, string> parameters)
        {
            string number = Get(parameters, "logistics_no");
            long orderId = Long(parameters, "out_ref");
            JObject logisticsOrder = LogisticsOrders(shop).FirstOrDefault(l => (string)l["international_logistics_num"] == number
                && (orderId == 0 || (long?)l["trade_order_id"] == orderId));
            var events = logisticsOrder == null ? new JArray() : (JArray)(logisticsOrder["tracking_events"] ?? new JArray()).DeepClone();
            return new JObject { { "details", events }, { "result_success", logisticsOrder != null } };
        }

        /// <summary>
        /// The shop's logistics orders counted by logistics service, with their fees added up.
        /// </summary>
        private JObject QueryLogisticsInfo(Shop shop, Dictionary<string, string> parameters)
        {
            var list = LogisticsOrders(shop).GroupBy(l => (string)l["international_logistics_type"] ?? string.Empty)
                .Select(g => new JObject
                {
                    { "international_logistics_type", g.Key },
                    { "total_qty", g.Count() },
                    { "total_freight", g.Sum(l => l["logistics_fee"] is JObject fee ? (double?)fee["amount"] ?? 0 : (double?)l["logistics_fee"] ?? 0) },
                });
            return new JObject { { "result_list", new JArray(list) } };
        }

        private static JToken ParseJson(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try { return JToken.Parse(text); } catch (Newtonsoft.Json.JsonException) { return null; }
        }
    }
}
