/*
 * Spans that set how far back orders are loaded. Each span holds a count, a unit and a title,
 * turns into a start time counted back from now, and compares with others by that start. A fixed
 * list, ordered shortest first, supplies the choices.
 */
using System;
using System.Collections.ObjectModel;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 订单的载入范围：最近 Value 个 Unit（All 为全部）；OrderItems 为可选的各项，由短到长
    /// </summary>
    public class DateTimeSpan : IComparable<DateTimeSpan>
    {
        /// <summary>
        /// A single collection shared by every caller, so adding or removing an item changes the
        /// list everyone sees.
        /// </summary>
        private static readonly ObservableCollection<DateTimeSpan> orderItems = new ObservableCollection<DateTimeSpan>
        {
            new DateTimeSpan(3, DateTimeUnit.Day, "近3天"),
            new DateTimeSpan(1, DateTimeUnit.Week, "近1周"),
            new DateTimeSpan(2, DateTimeUnit.Week, "近2周"),
            new DateTimeSpan(1, DateTimeUnit.Month, "近1个月"),
            new DateTimeSpan(2, DateTimeUnit.Month, "近2个月"),
            new DateTimeSpan(3, DateTimeUnit.Month, "近3个月"),
            new DateTimeSpan(6, DateTimeUnit.Month, "近6个月"),
            new DateTimeSpan(1, DateTimeUnit.Year, "近1年"),
            new DateTimeSpan(1, DateTimeUnit.All, "全部"),
        };

        public DateTimeSpan(int value, DateTimeUnit unit, string title)
        {
            Value = value;
            Unit = unit;
            Title = title;
        }

        /// <summary>
        /// 订单载入范围的各项，由短到长
        /// </summary>
        public static ObservableCollection<DateTimeSpan> OrderItems
        {
            get { return orderItems; }
        }

        public int Value { get; private set; }

        public DateTimeUnit Unit { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// 范围的起点：现在减去 Value 个 Unit；All 为 DateTime.MinValue
        /// </summary>
        public DateTime GetDatetime
        {
            get { return StartFrom(DateTime.Now); }
        }

        /// <summary>
        /// Month and Year use calendar arithmetic, so their lengths vary near month ends. For
        /// example, one month back from 31 March is the last day of February.
        /// </summary>
        private DateTime StartFrom(DateTime now)
        {
            switch (Unit)
            {
                case DateTimeUnit.Day:
                    return now.AddDays(-Value);
                case DateTimeUnit.Week:
                    return now.AddDays(-7 * Value);
                case DateTimeUnit.Month:
                    return now.AddMonths(-Value);
                case DateTimeUnit.Year:
                    return now.AddYears(-Value);
                default:
                    // All and any other unit land here, so such a span starts at the earliest
                    // DateTime and is never shorter than another span.
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 比 other 长（起点更早）为 1，一样长为 0，更短为 -1；任何一项都比 null 长
        /// </summary>
        public int CompareTo(DateTimeSpan other)
        {
            if (other == null)
                return 1;
            // Now is read once so both starts use the same instant. Example: 1 Week against 3 Day
            // gives now minus 7 days, which is earlier than now minus 3 days, so the result is 1.
            var now = DateTime.Now;
            return other.StartFrom(now).CompareTo(StartFrom(now));
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
