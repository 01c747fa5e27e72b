/*
 * Builds the shipping country list from the ShippingCountryCode enum, with one enabled entry per
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 平台支持运送的国家列表（每次返回新的列表，默认全部运送）
    /// </summary>
    public static class WishConvertCountry
    {
        /// <summary>
        /// ApiCode is the enum member's name. Each call returns new objects that callers may change
        /// freely.
        /// </summary>
        public static List<CountryShipping> Load()
        {
            return Enum.GetValues(typeof(ShippingCountryCode)).Cast<ShippingCountryCode>()
                .Select(code => new CountryShipping { CountryCode = code, ApiCode = code.ToString(), IsEnabled = true })
                .ToList();
        }
    }
}
