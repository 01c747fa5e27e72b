/*
 * Dispute state of an order, stored in a byte: none, in progress, or ended.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 纠纷状态
    /// </summary>
    public enum IssueStatus:byte
    {
        [Display(Name = "无纠纷")]
        NO_ISSUE = 0,
       [Display(Name = "纠纷中")]
        IN_ISSUE = 1,
      [Display(Name = "纠纷结束")]
        END_ISSUE = 2
    }
}
