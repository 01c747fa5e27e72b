/*
 * Reads and writes the seller's order remarks on the platform through one shared instance.
 * QueryOrderRemarks makes a single batch call and builds an order-id map, which QueryOrderRemark
 * uses for a single order. SaveOrderRemark writes a remark and reports the answer's success flag.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 订单的卖家备注（平台上保存的备注）
    /// </summary>
    public class OrderRemarkApi : QmApiBase
    {
        private static readonly OrderRemarkApi _current = new OrderRemarkApi();

        public static OrderRemarkApi Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 一批订单的备注：订单号 → 备注（没有备注的订单不在其中）。
        /// </summary>
        public Dictionary<long, string> QueryOrderRemarks(OnlineShop shop, long[] orderIds)
        {
            var result = new Dictionary<long, string>();
            // A null or empty list returns an empty map without calling the gateway.
            if (orderIds == null || orderIds.Length == 0)
                return result;
            JObject json = Call(shop, "api.queryOrderRemark", Params("orderIds", orderIds));
            foreach (JToken item in Items(json, "result_list"))
            {
                long orderId = Long(item, "order_id");
                // If the answer lists an order twice, the first remark is kept.
                if (!result.ContainsKey(orderId))
                    result.Add(orderId, Str(item, "remark"));
            }
            return result;
        }

        public string QueryOrderRemark(OnlineShop shop, long orderId)
        {
            string remark;
            // Gives null when the answer has no entry for the order.
            return QueryOrderRemarks(shop, new[] { orderId }).TryGetValue(orderId, out remark) ? remark : null;
        }

        public bool SaveOrderRemark(OnlineShop shop, long orderId, string remark)
        {
            // A null remark is sent as an empty string.
            JObject json = Call(shop, "api.saveOrderRemark", Params("orderId", orderId, "remark", remark ?? string.Empty));
            return Bool(json, "success");
        }
    }
}
