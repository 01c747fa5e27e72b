/*
 * Picks between two regional pricing schemes; Old is zero, so values default to country-region
 * pricing.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum NationalQuoteType:int
    {
        /// <summary>
        /// 按国家区域定价
        /// </summary>
        [Display(Name="按国家区域定价")]
        Old=0,

        /// <summary>
        /// 按规格属性区域定价
        /// </summary>
        [Display(Name="按规格属性区域定价")]
        New=1
    }
}
