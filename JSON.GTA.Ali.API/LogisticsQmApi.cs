/*
 * Declares the logistics interface, provides the shared LogisticsQmApi instance and implements
 * shipment declaration. AliexpressLogisticsOrderShipment takes the service and tracking number
 * from the packet or else from its first shipment, chooses part or full sending, and reports
 * gateway errors in the response instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通物流接口
    /// </summary>
    public partial interface ILogisticsApi
    {
        /// <summary>
        /// 声明发货：包裹的订单（或其部分子订单）以物流服务与运单号发货。
        /// 网关回答的错误放在 ErrorMessage（Success 为 false），不抛出。
        /// </summary>
        SellershipmentResponse AliexpressLogisticsOrderShipment(OnlineShop shop, OrderPacketSendInfo item);

        /// <summary>
        /// 菜鸟物流公告
        /// </summary>
        JSON.GTA.API.Contract.Entity.GtaNotice[] GetLogisticsGetannouncement(OnlineShop shop);

        /// <summary>
        /// 国内物流商（快递公司）列表。
        /// </summary>
        List<JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel> GetLogisticsCarriers(OnlineShop shop, string name);

        /// <summary>
        /// 订单（或其部分子订单）可选的线上物流服务及试算结果；重量、长宽高可空。
        /// </summary>
        List<JSON.GTA.Entity.Warehouse.OnlineLogisticsService> GetOnlineLogisticsServiceListByOrderId(OnlineShop shop, long orderId, double? weight, int? length, int? width, int? height, params long?[] childIds);
    }

    public partial class LogisticsQmApi : QmApiBase, ILogisticsApi
    {
        /// <summary>
        /// A single instance, created by the static initializer, is handed out by Current as
        /// ILogisticsApi.
        /// </summary>
        private static readonly LogisticsQmApi _current = new LogisticsQmApi();

        public static ILogisticsApi Current
        {
            get { return _current; }
        }

        public SellershipmentResponse AliexpressLogisticsOrderShipment(OnlineShop shop, OrderPacketSendInfo item)
        {
            List<OrderSubList> subs = item.OrderSubs ?? new List<OrderSubList>();
            // The first shipment found across the sub-orders, skipping those with null Shipments,
            // supplies the fallback service, tracking number and tracking website.
            ShipmentResultList shipment = subs.Where(s => s.Shipments != null).SelectMany(s => s.Shipments).FirstOrDefault();
            // Packet-level values win unless blank; for example, a LogisticsServiceName of spaces
            // falls back to shipment.ServiceName, and with no shipment the value is null.
            string serviceName = !string.IsNullOrWhiteSpace(item.LogisticsServiceName) ? item.LogisticsServiceName : shipment == null ? null : shipment.ServiceName;
            string logisticsNo = !string.IsNullOrWhiteSpace(item.LogisticsTracking) ? item.LogisticsTracking : shipment == null ? null : shipment.LogisticsNo;
            // 有子订单只发部分时为部分发货
            bool part = subs.Any(s => s.SendType == SendType.Part);
            // LogisticsNo holds the resolved number even if the call fails.
            var response = new SellershipmentResponse { OrderId = item.OrderId, LogisticsNo = logisticsNo };
            try
            {
                // subTradeOrderIndex joins every sub's OrderSubIndex with commas, so indexes 1 and
                // 2 give "1,2"; with no subs it is null.
                JObject json = Call(shop, "api.sellerShipment", Params(
                    "outRef", item.OrderId,
                    "serviceName", serviceName,
                    "logisticsNo", logisticsNo,
                    "sendType", part ? "part" : "all",
                    "trackingWebsite", shipment == null ? null : shipment.TrackingWebSite,
                    "subTradeOrderIndex", subs.Count == 0 ? null : string.Join(",", subs.Select(s => s.OrderSubIndex))));
                response.Success = Bool(json, "success");
                // The message is read from error_message here, not from error_desc as in
                // CreateWarehouseOrder.
                response.ErrorMessage = response.Success ? null : Str(json, "error_message");
            }
            catch (ApiException ex)
            {
                // An ApiException becomes a failed response; other exception types propagate.
                response.Success = false;
                response.ErrorMessage = ex.Message;
            }
            return response;
        }
    }
}
