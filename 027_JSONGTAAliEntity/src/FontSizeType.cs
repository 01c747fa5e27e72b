/*
 * Lists the selectable font sizes, each value equal to its pixel size, so a size converts to and
 * from an int directly.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum FontSizeType
    {
        /// <summary>
        /// None is the "请选择" placeholder at 11, just below the smallest real size.
        /// </summary>
        [Display(Name = "请选择")]
        None = 11,
        [Display(Name = "12px")]
        px12 = 12,
        [Display(Name = "13px")]
        px13 = 13,
        [Display(Name = "16px")]
        px16 = 16,
        [Display(Name = "20px")]
        px20 = 20,
        [Display(Name = "24px")]
        px24 = 24,
        [Display(Name = "28px")]
        px28 = 28,
        [Display(Name = "32px")]
        px32 = 32
    }
}
