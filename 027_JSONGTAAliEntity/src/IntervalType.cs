/*
 * Unit for an interval value, hour or day; Hour is zero and so it is the default.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum IntervalType : int
    {
        /// <summary>
        /// 小时
        /// </summary>
        [Display(Name = "小时")]
        Hour = 0,

        /// <summary>
        /// 天
        /// </summary>
        [Display(Name = "天")]
        Day = 1,
    }
}
