using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// 订单搜索返回状态值
    /// </summary>
    public enum DHOrderSearchStatus : byte
    {
        /// <summary>
        /// 全部
        /// </summary>
        [EnumMember(Value = "100")]
        [Display(Name = "全部")]
        All = 100,
        /// <summary>
        /// 未付款
        /// </summary>
        [EnumMember(Value = "101")]
        [Display(Name = "未付款 ")]
        Unpaid = 101,
        /// <summary>
        /// 待发货
        /// </summary>
        [EnumMember(Value = "103")]
        [Display(Name = "待发货 ")]
        ToBeShipped = 103,
        /// <summary>
        /// 已发货
        /// </summary>
        [EnumMember(Value = "104")]
        [Display(Name = "已发货 ")]
        Shipped = 104,
        /// <summary>
        /// 已入账
        /// </summary>
        [EnumMember(Value = "105")]
        [Display(Name = "已入账 ")]
        HasBeenAccountedFor = 105,
        /// <summary>
        /// 退款&纠纷
        /// </summary>
        [EnumMember(Value = "106")]
        [Display(Name = "退款&纠纷")]
        RefundOrDispute = 106

    }
}
