/*
 * Defines the choices shown in a list column's filter and how they are rebuilt from the current
 * rows. ReBuildFilterItems picks a builder by the column's FilterType; each builder reads the
 * column's value from every row, groups the values into choices and marks again the ones matching
 * earlier selections. A row passes a choice when Filter returns true for its value, and selecting
 * a choice normally refreshes the owning list. First-letter ranges, number ranges, user-set ranges
 * and list elements each have a subclass here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// How a column groups its values into filter choices.
    /// </summary>
    public enum FilterType
    {
        String = 0,
        Char = 1,
        Number = 2,
        /// <summary>
        /// These ranges come from CustomFilterItem entries the user edits, not from the data.
        /// </summary>
        NumberCustom = 3,
        Array = 4,
        Custom = 5,
        /// <summary>
        /// 其他：按值本身筛选（ObjectFilterItem；017 BatchSKUSub 的规格属性列）
        /// </summary>
        其他 = 6,
    }

    /// <summary>
    /// One range of a NumberCustom column as saved under CustomColumnSetting: "0" as Min means no
    /// lower bound and "最大值" as Max no upper bound.
    /// </summary>
    public class CustomFilterModel
    {
        /// <summary>
        /// Kept as text so the marker values survive the JSON round trip; they become doubles only
        /// when the edited ranges are confirmed.
        /// </summary>
        public string Min { get; set; }
        public string Max { get; set; }
    }

    /// <summary>
    /// One choice in a column's filter list. Selecting or clearing it refreshes the owning list,
    /// unless IsRefresh is off while several choices change at once.
    /// </summary>
    public abstract class FilterItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        protected FilterItem(MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
        {
            OwnerListView = ownerListView;
            OwnerColumn = ownerColumn;
            IsRefresh = true;
        }

        public MultiFonctionListView OwnerListView { get; private set; }

        public MultiFonctionGridViewColumn OwnerColumn { get; private set; }

        public bool IsRefresh { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    // The refresh needs both an owning list and IsRefresh on.
                    if (IsRefresh && OwnerListView != null)
                    {
                        OwnerListView.Refresh();
                    }
                }
            }
        }

        public abstract object Title { get; }

        public abstract bool Filter(object val);

        /// <summary>
        /// The subclasses below return -1 for a choice of another type and otherwise order by their
        /// lower bound or value.
        /// </summary>
        public abstract int CompareTo(FilterItem other);

        /// <summary>
        /// Builds the column's choices from the rows, after its FilterType. Choices already
        /// selected are kept.
        /// </summary>
        public static FilterItem[] ReBuildFilterItems(MultiFonctionListView view, MultiFonctionGridViewColumn column, object[] datas, FilterItem[] selectedFilterItems)
        {
            // NumberCustom and Custom return the column's stored items unchanged, so user-set
            // ranges survive a rebuild; any other value, 其他 included, falls to ObjectFilterItem.
            switch (column.FilterType)
            {
                case FilterType.String:
                    return StringFilterItem.reBuildFilterItems(view, column, datas, selectedFilterItems);
                case FilterType.Char:
                    return CharFilterItem.reBuildFilterItems(view, column, datas, selectedFilterItems);
                case FilterType.Number:
                    return NumberFilterItem.reBuildFilterItems(view, column, datas, selectedFilterItems);
                case FilterType.NumberCustom:
                    return column.FilterItems;
                case FilterType.Array:
                    return ArrayFilterItem.reBuildFilterItems(view, column, datas, selectedFilterItems);
                case FilterType.Custom:
                    return column.CustomFilterItems;
                default:
                    return ObjectFilterItem.reBuildFilterItems(view, column, datas, selectedFilterItems);
            }
        }

        /// <summary>
        /// Splits the sorted values into at most count groups of nearly equal size.
        /// </summary>
        internal static List<T[]> Split<T>(IList<T> sorted, int count)
        {
            var groups = new List<T[]>();
            if (sorted.Count == 0)
            {
                return groups;
            }
            // Clamps count between 1 and the number of values, so a count of 0 or less still gives
            // one group and no group is empty.
            count = Math.Max(1, Math.Min(count, sorted.Count));
            // Example: 7 values and count 3 give size ceil(7/3) = 3 and groups of 3, 3 and 1; 5
            // values and count 4 give size 2 and only three groups, of 2, 2 and 1.
            var size = (int)Math.Ceiling(sorted.Count / (double)count);
            for (int i = 0; i < sorted.Count; i += size)
            {
                groups.Add(sorted.Skip(i).Take(size).ToArray());
            }
            return groups;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so a handler removed between the check and the call cannot cause a
            // null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A range of first letters, such as A-E; empty values have a choice of their own.
    /// </summary>
    internal class CharFilterItem : FilterItem
    {
        public CharFilterItem(char? from, char? to, MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
            : base(ownerListView, ownerColumn)
        {
            From = from;
            To = to;
        }

        public char? From { get; private set; }

        public char? To { get; private set; }

        public override object Title
        {
            get
            {
                if (From == null)
                {
                    return lang.NullValue;
                }
                return From == To ? From.ToString() : From + "-" + To;
            }
        }

        public static char? Parse(object obj)
        {
            var s = obj == null ? null : obj.ToString();
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            // Only the first character counts, upper-cased by invariant rules, so "apple" and
            // "Apple" both give 'A'.
            return char.ToUpperInvariant(s[0]);
        }

        public override bool Filter(object val)
        {
            return Filter(Parse(val));
        }

        public bool Filter(char? value)
        {
            // The empty choice matches only empty values, and no letter range matches an empty
            // value.
            if (From == null || value == null)
            {
                return From == null && value == null;
            }
            return value >= From && value <= To;
        }

        public override int CompareTo(FilterItem other)
        {
            var o = other as CharFilterItem;
            // Nullable.Compare puts a null From before any letter, so the empty choice sorts
            // first.
            return o == null ? -1 : Nullable.Compare(From, o.From);
        }

        /// <summary>
        /// The distinct first letters are split into FilterRange groups.
        /// </summary>
        public static CharFilterItem[] reBuildFilterItems(MultiFonctionListView view, MultiFonctionGridViewColumn column, object[] datas, FilterItem[] selectedFilterItems)
        {
            var selected = selectedFilterItems == null ? new CharFilterItem[0] : selectedFilterItems.OfType<CharFilterItem>().ToArray();
            // Values are reduced to distinct first letters before grouping, so groups split
            // letters, not rows.
            var values = datas.Select(d => Parse(column.GetFilterValue(d))).Distinct().ToList();
            var result = new List<CharFilterItem>();
            if (values.Contains(null))
            {
                result.Add(new CharFilterItem(null, null, view, column));
            }
            var letters = values.Where(v => v != null).OrderBy(v => v).ToList();
            // Example: letters A to E with FilterRange 2 give size 3 and the choices A-C and D-E.
            foreach (var g in Split(letters, column.FilterRange))
            {
                result.Add(new CharFilterItem(g.First(), g.Last(), view, column));
            }
            foreach (var item in result)
            {
                // A selection is restored only when a new choice has the same bounds, so an
                // earlier A-C stays unselected if the new grouping gives A-B.
                if (selected.Any(s => s.From == item.From && s.To == item.To))
                {
                    // IsRefresh is off only around this setter so that marking restored choices
                    // does not refresh the list once per choice; it is switched back on for the
                    // user's clicks.
                    item.IsRefresh = false;
                    item.IsSelected = true;
                    item.IsRefresh = true;
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>
    /// A range of numbers from Min up to Max; the last range of a column includes its Max.
    /// </summary>
    internal class NumberFilterItem : FilterItem
    {
        public NumberFilterItem(double? min, double? max, bool includeMax, MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
            : base(ownerListView, ownerColumn)
        {
            Min = min;
            Max = max;
            IncludeMax = includeMax;
        }

        public double? Min { get; private set; }

        public double? Max { get; private set; }

        public bool IncludeMax { get; private set; }

        public override object Title
        {
            get
            {
                if (Min == null)
                {
                    return lang.NullValue;
                }
                return Min == Max ? Min.ToString() : Min + " - " + Max;
            }
        }

        /// <summary>
        /// Numbers and numeric texts give their value; anything else, null included, gives null.
        /// </summary>
        public static double? Parse(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            double d;
            if (obj is IConvertible && !(obj is string))
            {
                try
                {
                    return Convert.ToDouble(obj, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }
            // Everything else, strings included, is parsed from its text with NumberStyles.Any and
            // invariant rules, so "1,234.5" gives 1234.5 and "abc" gives null.
            if (double.TryParse(obj.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return null;
        }

        public override bool Filter(object val)
        {
            return Filter(Parse(val));
        }

        public bool Filter(double? value)
        {
            if (Min == null || value == null)
            {
                // The empty choice takes only null or unparsable values, and a range never takes
                // them.
                return Min == null && value == null;
            }
            // Ranges run from Min up to but not including Max, so a value on a shared boundary
            // belongs to the next range; only an IncludeMax range also takes Max itself.
            return value >= Min && (value < Max || (IncludeMax && value == Max));
        }

        public override int CompareTo(FilterItem other)
        {
            var o = other as NumberFilterItem;
            return o == null ? -1 : Nullable.Compare(Min, o.Min);
        }

        /// <summary>
        /// The span from the smallest to the largest value is cut into FilterRange equal ranges;
        /// ranges no value falls in are left out.
        /// </summary>
        public static NumberFilterItem[] reBuildFilterItems(MultiFonctionListView view, MultiFonctionGridViewColumn column, object[] datas, FilterItem[] selectedFilterItems)
        {
            var selected = selectedFilterItems == null ? new NumberFilterItem[0] : selectedFilterItems.OfType<NumberFilterItem>().ToArray();
            var values = datas.Select(d => Parse(column.GetFilterValue(d))).ToList();
            var result = new List<NumberFilterItem>();
            if (values.Contains(null))
            {
                result.Add(new NumberFilterItem(null, null, false, view, column));
            }
            var numbers = values.Where(v => v != null).Select(v => v.Value).ToList();
            if (numbers.Count > 0)
            {
                var min = numbers.Min();
                var max = numbers.Max();
                // A FilterRange of 0 or less is treated as 1, which also keeps the division below
                // from dividing by zero.
                var count = Math.Max(1, column.FilterRange);
                var step = (max - min) / count;
                // A zero step means every number is the same, so one closed range from that value
                // to itself covers them all.
                if (step == 0)
                {
                    result.Add(new NumberFilterItem(min, max, true, view, column));
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        var from = min + step * i;
                        // The last range ends at max itself rather than at min + step * count, so
                        // rounding in the sum cannot leave the largest value outside.
                        var to = i == count - 1 ? max : min + step * (i + 1);
                        // Example: values 0 to 10 with FilterRange 4 give step 2.5 and the ranges
                        // [0, 2.5), [2.5, 5), [5, 7.5) and [7.5, 10], the last one including 10.
                        var item = new NumberFilterItem(from, to, i == count - 1, view, column);
                        // Ranges that hold no number are dropped, so gaps in the data leave fewer
                        // choices than FilterRange.
                        if (numbers.Any(n => item.Filter(n)))
                        {
                            result.Add(item);
                        }
                    }
                }
            }
            foreach (var item in result)
            {
                // Old bounds reappear only when the column's minimum, maximum and FilterRange are
                // unchanged, so only then are number selections restored.
                if (selected.Any(s => s.Min == item.Min && s.Max == item.Max))
                {
                    item.IsRefresh = false;
                    item.IsSelected = true;
                    item.IsRefresh = true;
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>
    /// A range the user sets, from MinValue to MaxValue, both included.
    /// </summary>
    public class CustomFilterItem : FilterItem
    {
        /// <summary>
        /// These defaults leave the range open at both ends until MinValue and MaxValue are set.
        /// </summary>
        private double _minValue = double.MinValue;
        private double _maxValue = double.MaxValue;

        public CustomFilterItem(MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
            : base(ownerListView, ownerColumn)
        {
        }

        public double MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    OnPropertyChanged("MinValue");
                    // Title depends on both bounds, so its change is announced too and controls
                    // showing it update.
                    OnPropertyChanged("Title");
                }
            }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    OnPropertyChanged("MaxValue");
                    OnPropertyChanged("Title");
                }
            }
        }

        public override object Title
        {
            get
            {
                // The open bounds are shown with the same marker texts CustomFilterModel uses, so
                // the title reads like the edited row.
                var min = MinValue == double.MinValue ? "0" : MinValue.ToString(CultureInfo.InvariantCulture);
                var max = MaxValue == double.MaxValue ? lang.MaxValue : MaxValue.ToString(CultureInfo.InvariantCulture);
                return min + " - " + max;
            }
        }

        public static double? Parse(object obj)
        {
            return NumberFilterItem.Parse(obj);
        }

        public override bool Filter(object val)
        {
            return Filter(Parse(val));
        }

        public bool Filter(double? value)
        {
            // Both ends are included, and a value that does not parse matches no range, not even
            // the fully open one.
            return value != null && value >= MinValue && value <= MaxValue;
        }

        public override int CompareTo(FilterItem other)
        {
            var o = other as CustomFilterItem;
            return o == null ? -1 : MinValue.CompareTo(o.MinValue);
        }

        /// <summary>
        /// The form the range is saved in, the counterpart of the list's CustomFilterConvert.
        /// </summary>
        public CustomFilterModel ToModel()
        {
            // Open bounds become the marker texts and other bounds invariant-culture text, so 12.5
            // is stored as "12.5".
            return new CustomFilterModel
            {
                Min = MinValue == double.MinValue ? "0" : MinValue.ToString(CultureInfo.InvariantCulture),
                Max = MaxValue == double.MaxValue ? lang.MaxValue : MaxValue.ToString(CultureInfo.InvariantCulture),
            };
        }
    }

    /// <summary>
    /// One element of a column whose value is a list; a row matches when its list holds it.
    /// </summary>
    internal class ArrayFilterItem : FilterItem
    {
        public ArrayFilterItem(string value, MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
            : base(ownerListView, ownerColumn)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public override object Title
        {
            get { return string.IsNullOrEmpty(Value) ? lang.NullValue : Value; }
        }

        public override bool Filter(object val)
        {
            return Filter(val as IEnumerable);
        }

        public bool Filter(IEnumerable values)
        {
            // A string is an IEnumerable of its characters, so it is rejected rather than matched
            // letter by letter; null and non-list values never match.
            if (values == null || values is string)
            {
                return false;
            }
            // Each element goes through StringFilterItem.Parse, the same conversion that produced
            // Value, so a row matches when any of its elements converts to this choice.
            return values.Cast<object>().Any(v => StringFilterItem.Parse(v) == Value);
        }

        public override int CompareTo(FilterItem other)
        {
            var o = other as ArrayFilterItem;
            return o == null ? -1 : string.Compare(Value, o.Value, StringComparison.Ordinal);
        }

        public static ArrayFilterItem[] reBuildFilterItems(MultiFonctionListView view, MultiFonctionGridViewColumn column, object[] datas, FilterItem[] selectedFilterItems)
        {
            // Unlike the other builders, this one keeps the passed-in items themselves, placed
            // first, even when no row holds their value any more.
            var result = selectedFilterItems == null ? new List<ArrayFilterItem>() : selectedFilterItems.OfType<ArrayFilterItem>().ToList();
            // Elements from every row's non-string list are collected, converted and made
            // distinct, so each element value yields at most one choice.
            var values = datas.Select(d => d.GetValue(column.FilterField) as IEnumerable)
                .Where(v => v != null && !(v is string))
                .SelectMany(v => v.Cast<object>().Select(StringFilterItem.Parse))
                .Distinct().OrderBy(v => v);
            foreach (var val in values)
            {
                // Values already covered by a kept choice are skipped, so no value appears twice.
                if (!result.Any(i => i.Value == val))
                {
                    result.Add(new ArrayFilterItem(val, view, column));
                }
            }
            return result.ToArray();
        }
    }
}
