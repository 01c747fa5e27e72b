/*
 * Who a message or action comes from: buyer, seller, or the system as platform.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum MenberType:int
    {
        [Display(Name="买家")]
        buyer=0,

        [Display(Name="卖家")]
        seller=1,

        [Display(Name="系统")]
        platform=2
    }
}
