/*
 * The units a DateTimeSpan counts back in; All counts nothing.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 时间跨度的单位（订单默认载入范围等）；All 表示不限时间
    /// </summary>
    public enum DateTimeUnit
    {
        All = 0,
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,
    }
}
