using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA
{
    public static class CollectionExt
    {
        /// <summary>
        /// The items as a read-only collection (a copy; null gives null).
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> items)
        {
            return items == null ? null : new System.Collections.ObjectModel.ReadOnlyCollection<T>(items.ToList());
        }

        /// <summary>
        /// Runs the action on each item in order (arrays and other sequences; List&lt;T&gt; keeps its own ForEach).
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Whether the collection holds the value (an empty value is in no collection).
        /// </summary>
        public static Boolean Contains<T>(this IEnumerable<T> items, T? value) where T : struct
        {
            return value.HasValue && Enumerable.Contains(items, value.Value);
        }

        /// <summary>
        /// Determines whether a collection contains any items satisfied by the given predicate.
        /// </summary>
        /// <typeparam name="T">Specifies the type of items in the collection.</typeparam>
        /// <param name="items">Specifies the instance hosting the extension method.</param>
        /// <param name="predicate">Specifies the predicate to be applied to the collection items to check.</param>
        /// <returns></returns>
        public static Boolean Contains<T>(this IEnumerable<T> items, Predicate<T> predicate)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            // Stops at the first match, so a predicate with side effects runs only on items up to
            // and including that match.
            foreach (T item in items)
            {
                if (predicate(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines the index of the collection item satisfied by the given predicate in the given collection.
        /// </summary>
        /// <param name="items">Specifies the instance hosting the extension method.</param>
        /// <param name="predicate">Specifies the predicate to be applied to the collection items to check.</param>
        /// <returns></returns>
        public static Int32 IndexOf<T>(this IEnumerable<T> items, Predicate<T> predicate)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            // The index counts enumeration order, so on a set or dictionary it depends on that
            // type's ordering.
            var index = 0;
            foreach (var item in items)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }

            // Returns -1 when nothing matches, including for an empty collection.
            return -1;
        }

        /// <summary>
        /// Gets the index of the given instance in the given collection.
        /// </summary>
        /// <typeparam name="T">Specifies the type of items contained in the collection.</typeparam>
        /// <param name="items">Specifies the instance hosting the extension method.</param>
        /// <param name="value">Specifies the item to be found in the given collection.</param>
        /// <returns></returns>
        public static Int32 IndexOf<T>(this IEnumerable<T> items, T value)
        {
            // A null collection gives -1 here instead of throwing, unlike the predicate overload.
            if (items != null)
            {
                var index = 0;
                foreach (var item in items)
                {
                    // Calls Equals on each item, so a null item in the collection throws
                    // NullReferenceException even when value is null.
                    if (item.Equals(value))
                    {
                        return index;
                    }
                    index++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Converts collection items to string seperated by the given seperator.
        /// </summary>
        /// <param name="items">Specifies the instance hosting the extension method.</param>
        /// <param name="separator">Specifies the seperator character.</param>
        /// <returns></returns>
        public static String ToString<T>(this IEnumerable<T> items, char separator)
        {
            // Count() may enumerate the whole sequence before Join enumerates it again; an empty
            // or null collection gives null rather than an empty string.
            if (items != null && items.Count() > 0)
            {
                return String.Join(separator.ToString(), items);
            }

            return null;
        }

        /// <summary>
        /// A new ObservableCollection holding the items (017 MSOrderManage hands the carriers to a dialog this way).
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            return new System.Collections.ObjectModel.ObservableCollection<T>(items);
        }
    }
}
