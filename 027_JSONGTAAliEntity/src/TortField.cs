/*
 * Flags for which product fields an infringement check covers; Subject | Description gives 9, and
 * All is its own bit 0x10, not the union of the others.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{
    [Flags]
    public enum TortField
    {
        [Display(Name = "空")]
        None = 0,
        [Display(Name = "标题")]
        Subject = 0x0001,
        [Display(Name = "自定义属性")]
        Property = 0x0002,
        [Display(Name = "规格属性名称")]
        SkuProperty = 0x0004,
        [Display(Name = "描述")]
        Description = 0x0008,
        [Display(Name = "全部")]
        All = 0x0010
    }
}
