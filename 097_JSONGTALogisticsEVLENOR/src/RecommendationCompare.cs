/*
 * Equality comparer whose Equals runs the supplied delegate, treating every pair as unequal when
 * none was given; GetHashCode hashes the object's ToString text.
 */
using System.Collections.Generic;


namespace JSON.GTA.Logistics.EVLENOR
{
    public class RecommendationCompare<T> : IEqualityComparer<T>
    {
        private EqualsComparer<T> _equalsComparer;
        public RecommendationCompare(EqualsComparer<T> equalsComparer)
        {
            this._equalsComparer = equalsComparer;
        }
        public bool Equals(T x, T y)
        {
            return _equalsComparer != null && _equalsComparer(x, y);
        }
        public int GetHashCode(T obj)
        {
            return obj.ToString().GetHashCode();
        }
    }
}
