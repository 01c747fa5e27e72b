// Part of the stand-in for the AliExpress open API gateway, which can't be had (see AliServer.cs).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// The order side's further answers: the domestic carriers a seller may name and the online
    /// logistics services an order may ship with (shops.json: "carriers" as
    /// {company_code, company_name}, "logisticsServices" as the services' fields), and the seller's
    /// remark on an order (the order's "sellerRemark").
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            public readonly List<JObject> Carriers = new List<JObject>();
            public readonly List<JObject> LogisticsServices = new List<JObject>();
            public readonly Dictionary<string, string> BuyerLevels = new Dictionary<string, string>();
        }

        /// <summary>
        /// A buyer's account level at the platform (shops.json: "buyerLevels" as {loginId: level}).
        /// </summary>
        public void SetBuyerLevel(string session, string loginId, string level)
        {
            lock (_sync)
                GetShop(session).BuyerLevels[loginId] = level;
        }

        private void AddOrderRoutes()
        {
            _routes["api.qureyWlbDomesticLogisticsCompany"] = ListCarriers;
            _routes["api.getOnlineLogisticsServiceListByOrderId"] = ListOrderLogisticsServices;
            _routes["api.queryOrderRemark"] = QueryOrderRemarks;
            _routes["api.saveOrderRemark"] = SaveOrderRemark;
            _routes["api.batchQueryLogisticsOrderDetail"] = QueryLogisticsOrders;
            _routes["api.queryOaidReceiveInfo"] = QueryOaidReceiveInfo;
            _routes["api.queryAccountLevel"] = QueryAccountLevel;
            _routes["api.sellerModifiedShipment"] = SellerModifiedShipment;
            AddMessageRoutes();
            AddEvaluationRoutes();
        }

        private static void LoadOrderData(Shop shop, JToken data)
        {
            shop.Carriers.AddRange((data["carriers"] as JArray ?? new JArray()).OfType<JObject>());
            shop.LogisticsServices.AddRange((data["logisticsServices"] as JArray ?? new JArray()).OfType<JObject>());
            foreach (var level in (data["buyerLevels"] as JObject ?? new JObject()).Properties())
                shop.BuyerLevels[level.Name] = (string)level.Value;
            LoadMessageData(shop, data);
        }

        /// <summary>
        /// The carriers whose name holds "name" (all when it is not given).
        /// </summary>
        private JObject ListCarriers(Shop shop, Dictionary<string, string> parameters)
        {
            string name = Get(parameters, "name");
            var carriers = shop.Carriers.Where(c => string.IsNullOrEmpty(name) || ((string)c["company_name"] ?? string.Empty).Contains(name));
            return new JObject { { "result_list", new JArray(carriers.Select(c => c.DeepClone())) } };
        }

        /// <summary>
        /// The services an order of this seller may ship with; an unknown order is refused.
        /// </summary>
        private JObject ListOrderLogisticsServices(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "orderId");
            if (Find(shop.Orders, "id", orderId) == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            return new JObject { { "result_list", new JArray(shop.LogisticsServices.Select(s => s.DeepClone())) } };
        }
    
        /// <summary>
        /// The remarks of the orders named (orderIds, comma separated) that have one; an unknown
        /// order is left out.
        /// </summary>
        private JObject QueryOrderRemarks(Shop shop, Dictionary<string, string> parameters)
        {
            var ids = (Get(parameters, "orderIds") ?? string.Empty).Split(',').Where(t => t.Length > 0).Select(long.Parse);
            var list = ids.Select(id => Find(shop.Orders, "id", id))
                .Where(o => o != null && !string.IsNullOrEmpty((string)o["sellerRemark"]))
                .Select(o => new JObject { { "order_id", o["id"] }, { "remark", o["sellerRemark"] } });
            return new JObject { { "result_list", new JArray(list) } };
        }

        /// <summary>
        /// Saves the seller's remark on an order; an unknown order is refused.
        /// </summary>
        private JObject SaveOrderRemark(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "orderId");
            JObject order = Find(shop.Orders, "id", orderId);
            if (order == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            order["sellerRemark"] = Get(parameters, "remark") ?? string.Empty;
            return new JObject { { "success", true } };
        }
    
        /// <summary>
        /// The online logistics orders (an order's "logisticsOrders" in shops.json) of the trade
        /// orders named (tradeOrderIds, comma separated); unknown orders are left out.
        /// </summary>
        private JObject QueryLogisticsOrders(Shop shop, Dictionary<string, string> parameters)
        {
            var ids = (Get(parameters, "tradeOrderIds") ?? string.Empty).Split(',').Where(t => t.Length > 0).Select(long.Parse);
            var list = ids.Select(id => Find(shop.Orders, "id", id)).Where(o => o != null)
                .SelectMany(o => (o["logisticsOrders"] as JArray ?? new JArray()).OfType<JObject>().Select(l =>
                {
                    var item = (JObject)l.DeepClone();
                    item["trade_order_id"] = o["id"];
                    return item;
                }));
            return new JObject { { "result_list", new JArray(list) } };
        }

        /// <summary>
        /// The plain receiver of an order with an OAID (its "receiptAddress"); an unknown order
        /// or an OAID that is not the order's is refused.
        /// </summary>
        private JObject QueryOaidReceiveInfo(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "orderId");
            JObject order = Find(shop.Orders, "id", orderId);
            if (order == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            string oaid = (string)order["oaid"];
            if (string.IsNullOrEmpty(oaid) || oaid != Get(parameters, "oaid"))
                throw new ApiError("isv.invalid-oaid", "oaid does not belong to order " + orderId);
            return new JObject { { "receiptAddress", (order["receiptAddress"] ?? new JObject()).DeepClone() } };
        }

        /// <summary>
        /// Changes a declared shipment: the order's delivery with the old service and number gets
        /// the new ones; an unknown order, or an old shipment the order doesn't have, is refused.
        /// </summary>
        private JObject SellerModifiedShipment(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "outRef");
            if (Find(shop.Orders, "id", orderId) == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            string newServiceName = Get(parameters, "newServiceName");
            string newLogisticsNo = Get(parameters, "newLogisticsNo");
            if (string.IsNullOrWhiteSpace(newServiceName) || string.IsNullOrWhiteSpace(newLogisticsNo))
                throw new ApiError("isv.missing-parameter:newLogisticsNo", "新的物流服务与运单号不能为空");
            JObject delivery = shop.Deliveries.FirstOrDefault(d => (long)d["orderId"] == orderId
                && (string)d["serviceName"] == Get(parameters, "oldServiceName") && (string)d["logisticsNo"] == Get(parameters, "oldLogisticsNo"));
            if (delivery == null)
                throw new ApiError("isv.shipment-not-found", "原发货信息不存在");
            delivery["serviceName"] = newServiceName;
            delivery["logisticsNo"] = newLogisticsNo;
            delivery["description"] = Get(parameters, "description");
            return new JObject { { "success", true } };
        }

        /// <summary>
        /// The account level of each buyer named (loginIds, comma separated), in their order; a
        /// buyer without one gets none.
        /// </summary>
        private JObject QueryAccountLevel(Shop shop, Dictionary<string, string> parameters)
        {
            var ids = (Get(parameters, "loginIds") ?? string.Empty).Split(',').Where(t => t.Length > 0);
            var list = ids.Select(id =>
            {
                string level;
                return new JObject { { "loginId", id }, { "accountLevel", shop.BuyerLevels.TryGetValue(id, out level) ? level : null } };
            });
            return new JObject { { "result", new JArray(list) } };
        }
}
}
