/*
 * Lists domestic carriers, optionally filtered by name, and the online logistics services an order
 * can use, along with their trial results. Both methods make one call and map result_list entries
 * straight into model objects.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Entity.AliWarehouse;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial class LogisticsQmApi
    {
        public List<LogisticsCarrierModel> GetLogisticsCarriers(OnlineShop shop, string name)
        {
            // An empty name is sent as null, so "" and null give the same request.
            JObject json = Call(shop, "api.qureyWlbDomesticLogisticsCompany", Params("name", string.IsNullOrEmpty(name) ? null : name));
            return Items(json, "result_list").Select(c => new LogisticsCarrierModel
            {
                CourierCode = Str(c, "company_code"),
                CourierName = Str(c, "company_name"),
            }).ToList();
        }

        public List<OnlineLogisticsService> GetOnlineLogisticsServiceListByOrderId(OnlineShop shop, long orderId, double? weight, int? length, int? width, int? height, params long?[] childIds)
        {
            // Null child ids are dropped; for example, [3, null, 8] becomes [3, 8].
            var children = (childIds ?? new long?[0]).Where(c => c.HasValue).Select(c => c.Value).ToArray();
            // Weight and dimensions are passed through as given, null included. An empty child
            // list is sent as null rather than as an empty array.
            JObject json = Call(shop, "api.getOnlineLogisticsServiceListByOrderId", Params(
                "orderId", orderId,
                "goodsWeight", weight,
                "goodsLength", length,
                "goodsWidth", width,
                "goodsHeight", height,
                "childOrderIds", children.Length == 0 ? null : children));
            // The constructor takes the service id, name, trial result, timeliness, delivery
            // address, warehouse name and express flag, in that order.
            return Items(json, "result_list").Select(s => new OnlineLogisticsService(
                Str(s, "logistics_service_id"),
                Str(s, "logistics_service_name"),
                Str(s, "trial_result"),
                Str(s, "logistics_timeliness"),
                Str(s, "delivery_address"),
                Str(s, "warehouse_name"),
                Bool(s, "express_logistics_service"))).ToList();
        }
    }
}
