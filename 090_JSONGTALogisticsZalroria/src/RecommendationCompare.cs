/*
 * Adapts an equality delegate to IEqualityComparer so that LINQ Distinct can use it.
 */
using System.Collections.Generic;

namespace JSON.GTA.Logistics.Zalroria
{
    public  class RecommendationCompare<T> : IEqualityComparer<T>
    {
        EqualsComparer<T> _equalsComparer;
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
            // Distinct only calls Equals on items whose ToString text hashes the same.
            return obj.ToString().GetHashCode();
        }
    }
}
