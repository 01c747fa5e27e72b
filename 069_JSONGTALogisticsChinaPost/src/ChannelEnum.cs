/*
 * Enum whose Display names carry "HK", "SAL", or an empty string for the first member.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.ChinaPost
{
    public enum ChannelEnum
    {
        [Display(Name = "")]
        不选择,
        [Display(Name = "HK")]
        航空,
        [Display(Name = "SAL")]
        航空水陆路, 
    }
}
