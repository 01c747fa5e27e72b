/*
 * Covers tracking events, seller addresses, single-order logistics details and per-method freight
 * statistics. Tracking goes through CallAli with an aliexpress method name, while the statistics
 * use Call. Seller addresses are delegated to SmtOnlineDeliveryApi, and single-order details reuse
 * the batch query from the details file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface ILogisticsApi
    {
        /// <summary>
        /// 运单的物流追踪事件（按时间先后）；平台查不到时为空数组
        /// </summary>
        LogisticsTrackingResult[] QueryTrackingResult(OnlineShop shop, string serviceName, string logisticsNo, string countryCode, long orderId);

        /// <summary>
        /// 卖家在平台登记的发货、揽收、退货地址
        /// </summary>
        WarehouseAddressInfo GetLogisticsSellerAddresses(OnlineShop shop);

        /// <summary>
        /// 一个订单的线上物流订单
        /// </summary>
        LogisticsInfo[] QueryLogisticsOrderDetail(OnlineShop shop, long orderId, bool isSync);

        /// <summary>
        /// 店铺线上物流的统计：每种物流方式的物流订单数与运费合计
        /// </summary>
        List<AliAutoLogisticsInfo> QueryLogisticsInfo(OnlineShop shop);
    }

    public partial class LogisticsQmApi
    {
        public LogisticsTrackingResult[] QueryTrackingResult(OnlineShop shop, string serviceName, string logisticsNo, string countryCode, long orderId)
        {
            // origin is fixed to ESCROW, the order id is sent as out_ref and the country code as
            // to_area.
            JObject json = CallAli(shop, "aliexpress.logistics.redefining.querytrackingresult",
                Params("service_name", serviceName, "logistics_no", logisticsNo, "to_area", countryCode, "out_ref", orderId, "origin", "ESCROW"));
            // A missing event_date becomes DateTime.MinValue, so such events sort first. Signed
            // events map to Delivery and all others to Transport, and the result is ordered by
            // ascending date.
            return Items(json, "details").Select(d => new LogisticsTrackingResult(Time(d, "event_date") ?? DateTime.MinValue, Str(d, "event_desc"),
                Bool(d, "signed") ? LogisticsTrackingStatus.Delivery : LogisticsTrackingStatus.Transport))
                .OrderBy(r => r.EventDate).ToArray();
        }

        public WarehouseAddressInfo GetLogisticsSellerAddresses(OnlineShop shop)
        {
            // A new SmtOnlineDeliveryApi is created on each call and is passed true as its second
            // argument.
            return new JSON.GTA.Logistics.SmtOnlineDeliveryApi().GetLogisticsSellerAddresses(shop, true);
        }

        public LogisticsInfo[] QueryLogisticsOrderDetail(OnlineShop shop, long orderId, bool isSync)
        {
            // Wraps the single id in a list and reuses the batch query, which gives an empty array
            // when the order has no online logistics order.
            return BatchQuerylogisticsorderdetail(shop, new List<long> { orderId }).ToArray();
        }

        public List<AliAutoLogisticsInfo> QueryLogisticsInfo(OnlineShop shop)
        {
            JObject json = Call(shop, "api.queryLogisticsInfo", Params());
            // Each row is stamped with the shop identity and the local time of this call. Money's
            // value for total_freight is cast to decimal, so 12.5 becomes 12.5m.
            return Items(json, "result_list").Select(l => new AliAutoLogisticsInfo
            {
                ShopIdentity = shop.ShopIdentity,
                LogisticsType = Str(l, "international_logistics_type"),
                TotalQty = Long(l, "total_qty"),
                TotalFreight = (decimal)Money(l, "total_freight"),
                CreateTime = DateTime.Now,
            }).ToList();
        }
    }
}
