/*
 * Outbound stock state: not needed, pending, failed, succeeded, or revoked.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum OutInventoryStatus : int
    {
        [Display(Name = "无需出库")]
        NotInventoty=0,

        [Display(Name = "未出库")]
        WaitInventoty = 1,

        [Display(Name = "出库失败")]
        InventotyFail = 2,

        [Display(Name = "出库成功")]
        InventotySuccess = 3,
        
        /// <summary>
        /// Revocation (4) marks an outbound that was undone, kept apart from failure at 2.
        /// </summary>
        [Display(Name = "撤消出库")]
        Revocation =4
        
    }
}
