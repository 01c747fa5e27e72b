/*
 * Lists font weights with display names; None is the unselected placeholder at value 0.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum FontWeightType
    {
        [Display(Name = "请选择")]
        None,
        [Display(Name = "加粗")]
        bold,
        [Display(Name = "常规")]
        normal
    }
}
