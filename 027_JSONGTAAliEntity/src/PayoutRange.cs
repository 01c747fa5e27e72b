/*
 * Loss compensation scope, numbered from 1: the whole route, or the domestic leg only.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum PayoutRange:int
    {
        [Display(Name="全程丢失赔付")]
        Whole = 1,
         [Display(Name="国内丢失赔付")]
        Internal = 2
    }
}
