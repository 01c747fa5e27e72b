/*
 * Adapts an equality delegate to IEqualityComparer for use by LINQ methods such as Distinct.
 */
using System.Collections.Generic;

namespace JSON.GTA.Logistics.CalraNo
{
    public class RecommendationCompare<T> : IEqualityComparer<T>
    {
        private EqualsComparer<T> _equalsComparer;

        public RecommendationCompare(EqualsComparer<T> equalsComparer)
        {
            _equalsComparer = equalsComparer;
        }

        public bool Equals(T x, T y)
        {
            // With no delegate, no two items are equal.
            return _equalsComparer != null && _equalsComparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            // Hashing uses the ToString text, so obj must not be null.
            return obj.ToString().GetHashCode();
        }
    }
}
