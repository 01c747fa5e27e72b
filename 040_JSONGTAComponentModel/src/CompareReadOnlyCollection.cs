/*
 * Wraps a list as a read-only collection that can be ordered against another of its type: element
 * by element, then by length. Unless the caller says the list is already sorted, the constructor
 * also keeps a sorted copy, which subclasses read through SortItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;

namespace JSON.GTA.ComponentModel
{
    public class CompareReadOnlyCollection<T> : ReadOnlyCollection<T>, IComparable<CompareReadOnlyCollection<T>>, IComparable where T : IComparable<T>
    {
        private readonly IList<T> _sortItems;

        public CompareReadOnlyCollection(IList<T> list)
            : this(list, false)
        {
        }

        public CompareReadOnlyCollection(IList<T> list, bool isSorted)
            : base(list)
        {
            if (!isSorted)
            {
                // ToArray takes a snapshot, so later changes to the source list show through the
                // wrapper but not in this copy.
                _sortItems = list.OrderBy(o => o).ToArray();
            }
        }

        protected IList<T> SortItems
        {
            get
            {
                // Null only when isSorted was true; the wrapped list then stands in as the sorted
                // order.
                if (_sortItems == null)
                {
                    return Items;
                }
                return _sortItems;
            }
        }

        public int CompareTo(CompareReadOnlyCollection<T> other)
        {
            if (other == null)
            {
                return -1;
            }

            // Compares up to the shorter length; if all of those elements match, the shorter
            // collection comes first. For example, {1,2} against {1,2,3} gives -1.
            var min = Math.Min(other.Count, Count);
            for (int i = 0; i < min; i++)
            {
                var res = this[i].CompareTo(other[i]);
                if (res != 0)
                {
                    return res;
                }
            }
            return Count.CompareTo(other.Count);
        }

        public int CompareTo(Object obj)
        {
            return CompareTo(obj as CompareReadOnlyCollection<T>);
        }
    }
}
