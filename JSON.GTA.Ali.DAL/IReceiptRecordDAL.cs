using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.SubmitRecord;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 菜鸟揽收交接单（及其包裹）的本地记录，存在 ReceiptRecord.db（表 ReceiptRecord、PackageRecord）
    /// </summary>
    public interface IReceiptRecordDAL
    {
        /// <summary>
        /// 新增交接单及其包裹；成功后 Id、各包裹的 PackageRecordId 为本地自增号
        /// </summary>
        bool SaveReceiptRecord(AliReceiptRecord aliReceiptRecord);

        /// <summary>
        /// 当前会员的交接单（新的在前，一页），按店铺、揽收方式、转运仓与搜索内容（物流单号、交接单号、运单号、包裹号、订单号）过滤
        /// </summary>
        ListResult<AliReceiptRecord> GetAliReceiptRecords(int pageIndex, int pageSize, ReceiptFilter receiptFilter);

        /// <summary>
        /// 按 Id 更新交接单，其包裹整体替换
        /// </summary>
        bool UpdateReceiptRecord(AliReceiptRecord aliReceiptRecord);

        /// <summary>
        /// 该物流单号是否已在某个交接单中
        /// </summary>
        bool GetPackageRecord(string LPLNumber);

        /// <summary>
        /// 该物流单号的包裹是否已提交（交接成功）
        /// </summary>
        bool CheckIsSubmitted(string lplNumber);
    }
}
