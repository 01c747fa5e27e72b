/*
 * Batch-reads the online logistics orders behind a set of trade order ids and maps each
 * result_list entry to a LogisticsInfo. QueryLogisticsOrderDetail in the tracking file reuses it
 * for a single order.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface ILogisticsApi
    {
        /// <summary>
        /// 订单（交易订单号）的线上物流订单：运单号、物流服务、状态、费用等；无线上物流订单的订单不在结果中。
        /// </summary>
        List<LogisticsInfo> BatchQuerylogisticsorderdetail(OnlineShop shop, List<long> orderIds);
    }

    public partial class LogisticsQmApi
    {
        public List<LogisticsInfo> BatchQuerylogisticsorderdetail(OnlineShop shop, List<long> orderIds)
        {
            // Null or empty input returns an empty list without calling the platform.
            if (orderIds == null || orderIds.Count == 0)
                return new List<LogisticsInfo>();
            // Duplicate ids are removed before sending; for example, [5, 5, 7] goes out as [5, 7].
            JObject json = Call(shop, "api.batchQueryLogisticsOrderDetail", Params("tradeOrderIds", orderIds.Distinct().ToArray()));
            // trade_order_id fills two constructor positions, and LogisticsInfoStatus.unknown is
            // the default given to Enum for logistics_status. The fee is null when logistics_fee
            // is absent or JSON null and Money's value otherwise; MoneyCurrency reads the currency
            // from the same field.
            return Items(json, "result_list").Select(l => new LogisticsInfo(
                Long(l, "logistics_order_id"),
                Long(l, "trade_order_id"),
                Enum(l, "logistics_status", LogisticsInfoStatus.unknown),
                Str(l, "international_logistics_type"),
                Str(l, "international_logistics_num"),
                Str(l, "lp_number"),
                Str(l, "channel_code"),
                l["logistics_fee"] == null || l["logistics_fee"].Type == JTokenType.Null ? (double?)null : Money(l, "logistics_fee"),
                Long(l, "trade_order_id"),
                Bool(l, "print_presorting"),
                Str(l, "presorting_code"),
                Str(l, "zoning_code"),
                MoneyCurrency(l, "logistics_fee"))).ToList();
        }
    }
}
