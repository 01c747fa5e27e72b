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
            _routes["api.createWarehouseOrder"] = CreateWarehouseOrder;
            _routes["api.getPrintInfos"] = GetPrintInfos;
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

        private static JToken ParseJson(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try { return JToken.Parse(text); } catch (Newtonsoft.Json.JsonException) { return null; }
        }
    }
}
