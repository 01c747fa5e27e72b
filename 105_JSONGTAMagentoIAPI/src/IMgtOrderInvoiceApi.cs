using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.IAPI
{
    /// <summary>
    /// Create takes the order increment id and returns a string; the other calls use the invoice's
    /// own increment id.
    /// </summary>
    public interface IMgtOrderInvoiceApi:IMgtBaseAPI
    {
        /// <summary>
        /// 发票列表
        /// </summary>
        salesOrderInvoiceEntity[] GetList();
        /// <summary>
        /// 发票添加评论
        /// </summary>
        bool AddComment(string invoiceIncrementId, string comment, bool email, bool includeComment);
        /// <summary>
        /// 取消发票
        /// </summary>
        bool Cancel(string invoiceIncrementId);
        /// <summary>
        /// 标记已付款
        /// </summary>
        bool Capture(string invoiceIncrementId);
        /// <summary>
        /// 创建发票
        /// </summary>
        string Create(string orderIncrementId, orderItemIdQty[] itemsQty, string comment, bool email, bool includeComment);
    }
}
