using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 商品是否带电池
    /// </summary>
    public enum BatteryIncludeType
    {
        /// <summary>
        /// 不带电池
        /// </summary>
        [Display(Name = "不带电池")]
        NoBattery,

        /// <summary>
        /// 带电池
        /// </summary>
        [Display(Name = "带电池")]
        Exclusive,
    }
}
