/*
 * Whether a payment setting applies to all countries or only to specified ones.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum PayAmountSubmit:int
    {
        [Display(Name="全部国家")]
        All=0,

        [Display(Name="指定国家")]
        Assign=1
    }
}
