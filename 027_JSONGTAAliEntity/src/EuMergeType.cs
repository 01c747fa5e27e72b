/*
 * Chooses whether EU orders are merged; Merge is zero, so it is the default.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum EuMergeType
    {
        [Display(Name = "欧盟订单合并（可能导致申明发货失败，并有被海关扣留风险）")]
        Merge = 0,
        [Display(Name = "欧盟订单不合并")]
        NotMerge = 1
    }
}
