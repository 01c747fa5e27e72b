/*
 * Wraps the v3 order endpoints. Each method builds a path and passes it, with any request object,
 * to the Get, Post or Put of WishApiBase, which return a BaseResponse instead of throwing on HTTP
 * errors. BulkGet starts a job, and the Id it returns is then passed to BulkGetStatus.
 */
using System.Collections.Generic;
using MS.Wish.V3.Model.Request.Orders;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Orders;
using MS.Wish.V3.Model.Response.Orders.Infos;

namespace MS.Wish.V3.API
{
    /// <summary>
    /// 订单接口
    /// </summary>
    public class OrdersAPI : WishApiBase
    {
        public OrdersAPI(string accessToken)
            : base(accessToken)
        {
        }

        public BaseResponse<OrderInfo> GetOrder(string orderId)
        {
            return Get<OrderInfo>("orders/" + orderId);
        }

        public BaseResponse<BulkGetResponse> BulkGet(BulkGetRequest request)
        {
            return Post<BulkGetResponse>("orders/bulk_get", request);
        }

        public BaseResponse<BulkGetResponse> BulkGetStatus(string jobId)
        {
            return Get<BulkGetResponse>("orders/bulk_get/" + jobId);
        }

        public BaseResponse<List<ShippingCarriersRes>> ShippingCarriers(ShippingCarriersReq request)
        {
            // The request becomes a query string, e.g. orders/shipping_carriers?OrderType=FBW.
            return Get<List<ShippingCarriersRes>>("orders/shipping_carriers", request);
        }

        public BaseResponse<OrderInfo> ShipOrUpdateTracking(string orderId, ShipOrUpdateTrackingReq request)
        {
            return Put<OrderInfo>("orders/" + orderId + "/tracking", request);
        }
    }
}
