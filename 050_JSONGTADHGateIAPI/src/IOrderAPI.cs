/*
 * Contract for order operations: paged listing by optional dates and statuses, getting an order's
 * products, recording a delivery, and a second set of queries keyed by order number.
 */
using System;
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IAPI
{
    public interface IOrderAPI
    {
        /// <summary>
        /// The caller chooses a page with pageIndex, and totalPage returns how many pages there
        /// are.
        /// </summary>
        DHOrder[] GetOrderList(DateTime? startDate,DateTime? endDate,DHOrderStatus[] statusList,int pageIndex,out int totalPage);

        DHOrderProduct[] GetOrderProduct(DHOrder ownerOrder);

        void GetFullOrder(DHOrder order);


        void Delivery(long orderId, string trackingNumber, string shippingType, string shippingRemark, DelvieryMode delvieryState);


        /// <summary>
        /// Here the dates are required, and the other filters default to null.
        /// </summary>
        DHOrder2[] GetOrderList2(DateTime startDate, DateTime endDate, long? orderNo = null, long? itemCode = null, string orderStatus = null, string trackNo = null);


        DHOrderDetail2 GetOrderDetail2(Int64 orderNo);


        DHOrderProduct2[] GetOrderProduct2(Int64 orderNo);

    }
}
