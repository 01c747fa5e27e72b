/*
 * Lists the waybills already declared for an order by reading logisticInfoList straight from the
 * order detail answer, without the full order parse.
 */
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface IOrderApi
    {
        /// <summary>
        /// 订单在平台上已声明的运单（物流服务与运单号），修改发货用。
        /// </summary>
        TrackingInfo[] GetOrderTackingInfoByOrderId(OnlineShop shop, long orderId);
    }

    public partial class OrderQmApi
    {
        public TrackingInfo[] GetOrderTackingInfoByOrderId(OnlineShop shop, long orderId)
        {
            JObject json = Call(shop, "api.findOrderById", Params("orderId", orderId));
            return Items(json, "logisticInfoList").Select(item => new TrackingInfo
            {
                TrackingNumber = Str(item, "logisticsNo"),
                LogisticsService = new MemberAliLogisticsWay { ServiceName = Str(item, "logisticsTypeCode"), DisplayName = Str(item, "logisticsServiceName") ?? Str(item, "logisticsTypeCode") },
            }).ToArray();
        }
    }
}
