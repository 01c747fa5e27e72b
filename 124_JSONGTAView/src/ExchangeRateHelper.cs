/*
 * Converts the locally saved exchange rates into API contract objects, copying only the two names
 * and the rate. A null rate list yields an empty result, and every read of the property builds a
 * new list.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.View
{
    /// <summary>
    /// 汇率窗口（ExchangeRate）列出的汇率：本机保存的各币种汇率（RateHelper.AllRates，041 的汇率窗口读的同一份）
    /// </summary>
    public static class ExchangeRateHelper
    {
        public static IEnumerable<API.Contract.ExchangeRate> ExchangeRate
        {
            get
            {
                return (RateHelper.Current.AllRates ?? new List<Entity.ExchangeRate>())
                    .Select(r => new API.Contract.ExchangeRate { CnName = r.CnName, EnName = r.EnName, Rate = r.Rate }).ToList();
            }
        }
    }
}
