using System.Collections.Generic;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// 对象去重
    /// </summary>
    /// <typeparam name="T">对象</typeparam>
    public class RecommendationCompare<T> : IEqualityComparer<T>
    {
        private EqualsComparer<T> _equalsComparer;

        public RecommendationCompare(EqualsComparer<T> equalsComparer)
        {
            _equalsComparer = equalsComparer;
        }

        /// <summary>
        /// 去重
        /// </summary>
        /// <param name="x">对象x</param>
        /// <param name="y">对象y</param>
        /// <returns>判断结果</returns>
        public bool Equals(T x, T y)
        {
            // A null delegate makes no two items equal, so nothing is removed.
            return _equalsComparer != null && _equalsComparer(x, y);
        }

        /// <summary>
        /// 得到编码
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>编码</returns>
        public int GetHashCode(T obj)
        {
            // Distinct calls Equals only for items with matching hash codes, so items the delegate
            // treats as equal must produce the same ToString().
            return obj.ToString().GetHashCode();
        }
    }
}
