/*
 * Reason given when requesting a refund: item not as described (zero) or not received.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 申请退款理由
    /// </summary>
    public enum IssueReasonEnum : byte
    {
        [Display(Name = "货不对版")]
        noMatchDesc = 0,
        [Display(Name = "未收到货")]
        notReceived = 1,
    }
}
