/*
 * Chains filters in ascending Sort order, passing each one the list returned by the previous
 * filter, and returns the last result.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL.Filters
{
    /// <summary>
    /// 按 Sort 的顺序依次执行过滤器：每个过滤器拿到上一个返回的列表
    /// </summary>
    internal static class ExcuteFilterHelper
    {
        public static List<T> Filter<T>(IEnumerable<IExcuteFilter<T>> filters, List<T> data, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            // OrderBy is stable, so filters with equal Sort keep their input order.
            foreach (var filter in filters.OrderBy(f => f.Sort))
            {
                data = filter.FilterData(data, config, orderBLL);
            }
            return data;
        }
    }
}
