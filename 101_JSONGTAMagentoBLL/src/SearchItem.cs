/*
 * Defines the keys for order-status search items and for nodes of the product search tree.
 */
using JSON;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.BLL
{
    public enum MgtOrderSearchItemKey
    {
        All,
        WaitingPayment,
        AwaitingShipping,
        Complete,
        Holded,
        Closed,
        Canceled,
    }

    /// <summary>
    /// The product search items use Root, Online and ToBeAnnounced as node keys.
    /// </summary>
    public enum MgtProductTreeKey
    {
        Root,
        Online,
        ToBeAnnounced,
        Delete,
        /// <summary>
        /// 上传（发布）失败的商品
        /// </summary>
        UploadFail,
    }


}
