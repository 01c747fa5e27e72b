using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 仅退款或者退货退款
    /// </summary>
    public enum IssueReturnEnum : byte
    {
        /// <summary>
        /// 退款
        /// </summary>
        [Display(Name = "退款")]
        refund = 0,
        /// <summary>
        /// 退货退款
        /// </summary>
        [Display(Name = "退货退款")]
        refund_return_goods = 1
    }
}
