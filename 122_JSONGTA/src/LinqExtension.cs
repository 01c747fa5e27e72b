/*
 * Extension helpers for sequences and strings: a null-safe non-empty test, key-based
 * de-duplication, an order-insensitive equality test, and an MD5 shortcut that delegates to
 * StringUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA
{
    public static class LinqExtension
    {
        /// <summary>
        /// 集合不为空且至少有一项
        /// </summary>
        public static Boolean IsEmptyAndGreaterThanZero<T>(this IEnumerable<T> items)
        {
            // A null sequence gives false instead of throwing; otherwise true only if at least one
            // element exists.
            return items != null && items.Any();
        }

        /// <summary>
        /// 按键去重，保留每个键的第一项（次序不变）
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            // HashSet.Add returns false for a key already seen, so later items with that key are
            // dropped; keys 1, 2, 1 keep the first two items.
            return items.Where(item => keys.Add(keySelector(item)));
        }

        /// <summary>
        /// 两个集合的值相同（不论次序）
        /// </summary>
        public static Boolean IsAssignment<T>(this IEnumerable<T> items, IEnumerable<T> others)
        {
            if (items == null || others == null)
            {
                // Two nulls count as equal; one null against a non-null sequence does not.
                return items == null && others == null;
            }
            // Sorting both sides with the default comparer ignores order but keeps duplicate
            // counts, so {1,1,2} and {1,2,2} differ.
            return items.OrderBy(x => x).SequenceEqual(others.OrderBy(x => x));
        }

        /// <summary>
        /// 文本（UTF-8）的 MD5
        /// </summary>
        public static String GetMD5Hash(this String value)
        {
            return StringUtility.StringToMD5Hash(value);
        }
    }
}
