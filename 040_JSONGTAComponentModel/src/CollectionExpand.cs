/*
 * Adds an extension that finds the zero-based position of the first element of any sequence that
 * matches a predicate.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.ComponentModel
{
    public static class CollectionExpand
    {
        public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }
            // Returns -1 when nothing matches or the sequence is empty. For example, {5,7,9} with
            // x > 6 gives 1.
            int counter = 0;
            foreach (T item in collection)
            {
                if (predicate(item))
                {
                    return counter;
                }
                counter++;
            }
            return -1;
        }
    }
}
