using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Online logistics (the platform's warehouse orders): one logistics order looked up by its id
    /// (onlineLogisticsId) or an order's logistics orders (orderId), from the orders'
    /// "logisticsOrders" ({logistics_order_id, logistics_status, international_logistics_type,
    /// international_logistics_num, lp_number, channel_code ...}).
    /// </summary>
    public sealed partial class AliServer
    {
        private void AddLogisticsRoutes()
        {
            _routes["api.getOnlineLogisticsInfo"] = GetOnlineLogisticsInfo;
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
    }
}
