/*
 * Turns a shop currency into its symbol for display. It accepts either the currency enumeration or
 * its code as a string, maps CNY to "￥" and USD to "$", and returns null for any other value or
 * type.
 */
using JSON.GTA.Wish.Entity;
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Wish.Converter
{
    /// <summary>
    /// 国家货币，符号转换器
    /// </summary>
    public class WishShopCurrencyConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is WishCurrencyCodeEnumeration)
            {
                // The enum value is passed through its name to ConvertExt.ToEmun, with USD as the
                // fallback argument. Enum members other than CNY and USD fall through to null.
                switch (ConvertExt.ToEmun<WishCurrencyCodeEnumeration>(value.ToString(), WishCurrencyCodeEnumeration.USD))
                {
                    case WishCurrencyCodeEnumeration.CNY:
                        return "￥";
                    case WishCurrencyCodeEnumeration.USD:
                        return "$";
                }
            }
            else if(value is string)
            {
                // Code strings must match exactly, so "usd" or " USD" yields null.
                switch (value.ToString())
                {
                    case "CNY":
                        return "￥";
                    case "USD":
                        return "$";
                }
            }
          
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
             throw new NotImplementedException();
        }
    }
}
