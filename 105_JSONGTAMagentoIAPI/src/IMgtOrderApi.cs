/*
 * Declares the order operations: listing orders, reading one order or its details, holding,
 * unholding, cancelling and adding history comments, plus creating invoices, shipments and refunds
 * for selected items. Every call except GetList takes the order increment id string, and the
 * invoice, ship and refund calls choose items through MgtOrderItemModify arrays.
 */
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtOrderApi : IMgtBaseAPI
    {
        /// <summary>
        /// 获取订单列表
        /// </summary>
        MgtOrder[] GetList();

        /// <summary>
        /// Returns one order as the same MgtOrder type that GetList yields, while GetInfo returns
        /// the separate MgtOrderInfo type.
        /// </summary>
        MgtOrder GetSingle(string orderIncrementId);

        /// <summary>
        /// 获取订单详细信息
        /// </summary>
        MgtOrderInfo GetInfo(string orderIncrementId);

        /// <summary>
        /// 挂起订单
        /// </summary>
        bool Hold(string orderIncrementId);
        /// <summary>
        /// 解除订单挂起状态
        /// </summary>
        bool Unhold(string orderIncrementId);

        /// <summary>
        /// 取消订单
        /// </summary>
        bool Cancel(string orderIncrementId);

        /// <summary>
        /// 添加订单历史
        /// </summary>
        bool AddComment(string orderIncrementId, MgtOrderStatus orderStatus, string comment, bool notify);

        /// <summary>
        /// 创建发票
        /// </summary>
        string Invoice(string orderIncrementId, MgtOrderItemModify[] datas, string content, bool email, bool includeComment);

        /// <summary>
        /// 创建发货单
        /// </summary>
        bool Ship(string orderIncrementId, MgtOrderItemModify[] datas, MgtOrderTrackInfo[] tracks, string comment, bool email, bool includeComment);

        /// <summary>
        /// 推进退货单
        /// </summary>
        string Refunded(string orderIncrementId, MgtOrderItemModify[] datas, string comment, double shippingRefunded, double adjustmentRefund, bool email, bool includeComment);
    }
}
