/*
 * Arithmetic modes for batch numeric edits, with display names for the UI. Numbering starts at 1,
 * so default(NumberEditType) is 0 and matches no member.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.BatchEdit
{
    internal enum NumberEditType
    {
        [Display(Name = "替换")]
        Replace = 1,
        [Display(Name = "加")]
        Plus,
        [Display(Name = "减")]
        Minus,
        [Display(Name = "乘")]
        Multiply,
        [Display(Name = "除")]
        Division,
        [Display(Name = "按百分比加")]
        PercentPlus,
        [Display(Name = "按百分比减")]
        PercentMinus
    }
}
