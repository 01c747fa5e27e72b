/*
 * Changes an already declared shipment of an order. A single call to api.sellerModifiedShipment
 * carries the old and new service and waybill, and the platform's success flag is returned.
 */
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface ILogisticsApi
    {
        /// <summary>
        /// 修改声明发货：订单（或其部分子订单）的旧运单换成新的物流服务与运单号。
        /// </summary>
        bool NewUpdateShipment(OnlineShop shop, long orderId, string oldServiceName, string oldLogisticsNo, string newServiceName, string newLogisticsNo, SendType sendType, string description, bool isHbaUpExpress, string actualCarrierCode, AliOrderProduct[] childOrders, string trackingWebsite);
    }

    public partial class LogisticsQmApi
    {
        public bool NewUpdateShipment(OnlineShop shop, long orderId, string oldServiceName, string oldLogisticsNo, string newServiceName, string newLogisticsNo, SendType sendType, string description, bool isHbaUpExpress, string actualCarrierCode, AliOrderProduct[] childOrders, string trackingWebsite)
        {
            // Part maps to "part" and every other SendType to "all". A blank carrier code becomes
            // null, and hbaUpExpress is either "true" or null, never "false". Child orders are
            // sent as their non-null OrderSortId values joined by commas, so sort ids 1 and 3 give
            // "1,3"; a null or empty array sends null.
            JObject json = Call(shop, "api.sellerModifiedShipment", Params(
                "outRef", orderId,
                "oldServiceName", oldServiceName,
                "oldLogisticsNo", oldLogisticsNo,
                "newServiceName", newServiceName,
                "newLogisticsNo", newLogisticsNo,
                "sendType", sendType == SendType.Part ? "part" : "all",
                "description", description,
                "trackingWebsite", trackingWebsite,
                "carrierCode", string.IsNullOrWhiteSpace(actualCarrierCode) ? null : actualCarrierCode,
                "hbaUpExpress", isHbaUpExpress ? "true" : null,
                "subTradeOrderIndex", childOrders == null || childOrders.Length == 0 ? null : string.Join(",", childOrders.Where(c => c != null).Select(c => c.OrderSortId))));
            // No exception is caught here, so whatever Call throws reaches the caller, unlike
            // AliexpressLogisticsOrderShipment.
            return Bool(json, "success");
        }
    }
}
