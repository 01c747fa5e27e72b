/*
 * A filter entry for a column of a multi-function list view that matches cell values equal to one
 * comparable value, with null treated as a value of its own. reBuildFilterItems builds the entries
 * for a column from its data, merging in previously selected entries, and each entry's Filter then
 * decides which rows it keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Controls
{
    class ObjectFilterItem : FilterItem
    {
        public ObjectFilterItem(System.IComparable value,MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
            : base(ownerListView, ownerColumn)
        {
            this.Value = value;
        }

        public override object Title
        {
            get
            {
                // A null value shows the localized null text instead of an empty title.
                if (Value == null)
                {
                    return lang.NullValue;
                }
                return Value;
            }
        }
        public System.IComparable Value { get; private set; }

        public override bool Filter(object val)
        {
            // A null entry matches only null values; otherwise a value matches when CompareTo
            // returns zero.
            if (Value == null)
            {
                return val == null;
            }
            return Value.CompareTo(val) == 0;
        }

        public override int CompareTo(FilterItem other)
        {
            var o = other as StringFilterItem;
            if (o != null)
            {
                if (Value == null)
                {
                    if (o.Value == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return Value.CompareTo(o.Value);
                }
            }
            else
            {
                return -1;
            }
        }

        public static ObjectFilterItem[] reBuildFilterItems(MultiFonctionListView view, MultiFonctionGridViewColumn column, object[] datas, FilterItem[] selectedFilterItems)
        {
            List<FilterItem> ret;
            if (selectedFilterItems != null)
            {
                // Previously selected entries are kept first, so a value they already cover is not
                // added again.
                ret = new List<FilterItem>(selectedFilterItems.OfType<ObjectFilterItem>());
            }
            else
            {
                ret = new List<FilterItem>();
            }
            foreach (var item in datas.Distinct())
            {
                var val = column.GetFilterValue(item) as IComparable;
                // An entry is added only when no existing entry's Filter accepts the value; for
                // example, two rows whose column value is 3 give a single entry.
                if (ret.FirstOrDefault(fi => fi.Filter(val)) == null)
                {
                    ret.Add(new ObjectFilterItem(val, view, column));
                }
            }
            // The entries are returned sorted by their value.
            return ret.OrderBy(item => ((ObjectFilterItem)item).Value).OfType<ObjectFilterItem>().ToArray();
        }
    }
} 
