/*
 * Two-member enum whose Display attribute names carry the text "true" or "false".
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.ChinaPost
{
    public enum BatteryEnum
    {
        [Display(Name = "true")]
        有电池,
        [Display(Name = "false")]
        无电池,
    }
}
