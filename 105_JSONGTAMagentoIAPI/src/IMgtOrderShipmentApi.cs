/*
 * Declares shipment operations on the MagentoService types: listing, creating one from an order
 * with per-item quantities, adding comments, and adding or removing tracking entries. Create takes
 * the order increment id, and every other call except GetList takes the shipment increment id.
 */
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtOrderShipmentApi:IMgtBaseAPI
    {
        /// <summary>
        /// 发货单列表
        /// </summary>
        salesOrderShipmentEntity[] GetList();
        /// <summary>
        /// 发货单添加评论
        /// </summary>
        bool AddComment(string shipmentIncrementId, string comment, bool email, bool includeInEmail);
        /// <summary>
        /// 发货单添加物流
        /// </summary>
        int AddTrack(string shipmentIncrementId, string carrier, string title, string trackNumber);
        /// <summary>
        /// 创建发货单
        /// </summary>
        string Create(string orderIncrementId, orderItemIdQty[] itemsQty, string comment, bool email, bool includeComment);
        /// <summary>
        /// 取消发货单物流
        /// </summary>
        bool RemoveTrack(string shipmentIncrementId, string trackId);
    }
}
