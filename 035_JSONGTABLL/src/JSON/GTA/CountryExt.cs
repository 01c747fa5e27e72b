/*
 * Extension methods look up a country code string in the CountryCodeBll instance and return its
 * English or Chinese name, or null when the lookup yields null.
 */
using JSON.GTA.BLL;

namespace JSON.GTA
{
    /// <summary>
    /// 国家代码
    /// </summary>
    public static class CountryExt
    {
        public static string ToCountryEn(this string code)
        {
            return CountryCodeBll.EnsureInstance()[code]?.EnName;
        }

        public static string ToCountryCn(this string code)
        {
            return CountryCodeBll.EnsureInstance()[code]?.CnName;
        }
    }
}
