/*
 * Kinds of operation written to an order's operation record, numbered 1 to 19 with a Chinese label
 * each; no member is zero, so a default value matches none.
 */
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单操作记录
    /// </summary>
    public enum OperatingRecordEnum: int
    {
        [Display(Name = "改变订单状态")]
        ChangeOrderStatus = 1,
        [Display(Name = "重建包裹号 ")]
        CreateNewPackageCode = 2,
        [Display(Name = "延长订单时间")]
        ExtensionOrderTime = 3,
        [Display(Name = "线上发货")]
        CreateOnlineShipping = 4,
        [Display(Name = "提交第三方物流")]
        SubmitThirdParty = 5,
        /// <summary>
        /// SubmitSmt is 6 here but 1 in MutilFunctionFieldType; the two are separate types, so
        /// their numbers must not be cast across.
        /// </summary>
        [Display(Name = "提交速卖通")]
        SubmitSmt = 6,
        [Display(Name = "库存操作")]
        Inventory = 7,
        [Display(Name = "标记操作")]
        MarkOrder = 8,
        [Display(Name = "声明发货")]
        StatementDelivery = 9,
        /// <summary>
        /// Merge and split come in pairs: parcels are 10 and 11, and orders are 12 and 13.
        /// </summary>
        [Display(Name = "合并包裹")]
        MergeTheParcel = 10,
        [Display(Name = "拆分包裹")]
        SplitTheParcel = 11,
        [Display(Name = "合并订单")]
        MergeTheOrdert = 12,
        [Display(Name = "拆分订单")]
        SplitTheOrdert = 13,
        [Display(Name = "添加产品")]
        InsertProduct = 14,
        [Display(Name = "同步订单")]
        SynchronizationOrder = 15,
        [Display(Name = "修改产品信息")]
        UpdateOrderProduct = 16,
        [Display(Name = "新物流提交")]
        NewLogisticsSubmit=17,
        [Display(Name = "新物流查询")]
        NewLogisticsQurey = 18,
        [Display(Name = "修改订单运单号")]
        UpdateTrackingNumber = 19
    }
}
