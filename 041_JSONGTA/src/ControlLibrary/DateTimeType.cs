using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 定时发布所用的时区：选美国时间时发布时间按美国时间换算为北京时间
    /// </summary>
    public enum DateTimeType
    {
        [Display(Name = "美国时间")]
        AmericanTime = 0,
        [Display(Name = "北京时间")]
        BeijingTime = 1,
    }
}
