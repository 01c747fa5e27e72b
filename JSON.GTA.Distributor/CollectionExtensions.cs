using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Business
{
    /// <summary>
    /// 035 FindProductBLL asks a dictionary's keys whether they hold a shop (`drpIds.Keys.Contains(identity)`) with
    /// System.Linq not imported: the value form of Contains it names, handed on to Enumerable.Contains.
    /// </summary>
    public static class CollectionExtensions
    {
        public static bool Contains<T>(this IEnumerable<T> items, T value)
        {
            return Enumerable.Contains(items, value);
        }
    }
}
