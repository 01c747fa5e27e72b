/*
 * Declares credit memo operations on the MagentoService sales types: listing, creating one for an
 * order, cancelling, and adding comments. Create takes the order increment id and returns a
 * string, while Cancel and AddComment take the credit memo's own increment id.
 */
using JSON.GTA.Magento.IAPI.MagentoService;


namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtOrderCreditmemoApi:IMgtBaseAPI
    {
        /// <summary>
        /// 退货单列表
        /// </summary>
        salesOrderCreditmemoEntity[] GetList();
        /// <summary>
        /// 创建退货单
        /// </summary>
        string Create(string orderIncrementId, salesOrderCreditmemoData creditmemoData, string comment, bool notifyCustomer, bool includeComment, string refundToStoreCreditAmount);
        /// <summary>
        /// 取消退货单
        /// </summary>
        bool Cancel(string creditmemoIncrementId);
        /// <summary>
        /// 退货单添加评论
        /// </summary>
        bool AddComment(string creditmemoIncrementId, string comment, bool notifyCustomer, bool includeComment);
    }
}
