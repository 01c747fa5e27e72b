/*
 * A read-only snapshot of a list sorted ascending at construction. It compares against another
 * snapshot by length first, then by the first differing element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
namespace JSON.GTA.ComponentModel
{
    public class SortReadOnlyCollection<T> : ReadOnlyCollection<T>, IComparable<SortReadOnlyCollection<T>>, IComparable where T : IComparable
    {
        /// <summary>
        /// The sorted copy is taken once, so later changes to the source are not seen; a null list
        /// throws from OrderBy.
        /// </summary>
        public SortReadOnlyCollection(IList<T> list)
            : base(list.OrderBy(i => i).ToArray<T>())
        {

        }

        public int CompareTo(SortReadOnlyCollection<T> other)
        {
            if (other == null)
            {
                // Any instance sorts after null.
                return 1;
            }

            // For example, {3,1} against {2,2} sorts to {1,3} and {2,2}; the lengths are equal,
            // and 1 against 2 gives a negative result.
            var result = Count.CompareTo(other.Count);
            if (result == 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    result = this[i].CompareTo(other[i]);
                    if (result != 0)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        public int CompareTo(Object obj)
        {
            return CompareTo(obj as SortReadOnlyCollection<T>);
        }
    }
}
