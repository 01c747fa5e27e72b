/*
 * Extension helpers for mapping Wish V3 model values into local types: CurrencyPriceConvert turns
 * a CurrencyPrice into a nullable double, and ToNull collapses blank or whitespace-only strings to
 * null.
 */
using MS.Wish.V3.API;
using MS.Wish.V3.Model.Enum;
using MS.Wish.V3.Model.Request.Product;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Product;

namespace JSON.GTA.Wish.API
{
    public static class ProductApiV3Convert
    {
        /// <summary>
        /// 价格转换，为空时返回 null
        /// </summary>
        /// <param name="currencyPrice"></param>
        /// <returns></returns>
        public static double? CurrencyPriceConvert(this CurrencyPrice currencyPrice)
        {
            if (currencyPrice == null) return null;
            // The amount is converted by formatting it as a string and parsing that text with
            // double.Parse, not by a direct cast.
            return double.Parse(currencyPrice.Amount.ToString());
        }

        /// <summary>
        /// 字符串处理
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToNull(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            return value;
        }
    }
}
