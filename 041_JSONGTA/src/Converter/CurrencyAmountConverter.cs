/*
 * Formats a money amount for display next to its USD or CNY equivalent, using rates from
 * RateHelper.Current. The bound values choose the path: with two values the currency comes from
 * the binding, and with one value it comes from the current shop. The parameter picks the layout:
 * two lines when it is 0 or missing, a single line with the second amount in parentheses
 * otherwise.
 */
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class CurrencyAmountConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Zero means the two-line layout; any other integer means the inline layout.
            int convertType = 0;
            if (parameter != null)
            {
                convertType = parameter.ToInt32(0);
            }

            // Two values are expected: a double amount and a currency code.
            if (values.Length == 2)
            {
                double? amount = values[0] as double?;
                string prefix = values[1] as string;

                // The amount must be boxed as a double, so an int or a string here returns null.
                if (amount == null || prefix == null) return null;

                // USD is compared without regard to case and shown as it is, with no conversion.
                if (prefix.ToUpper() == "USD")
                {
                    return $"{prefix} ${amount} ";
                }
                else
                {
                    // Any other currency is converted to USD, yet the label is always ￥. "0.##"
                    // keeps up to two decimals, so 6.456 prints as "6.46" and 6.5 as "6.5".
                    var usd = RateHelper.Current.GetRateConverPrice(amount.Value, prefix, "USD", true);
                    if (convertType == 0)
                    {
                        return $" ￥ {amount}\r\n $  {usd.ToString("0.##")}";
                    }
                    else
                    {
                        return $"￥ {amount} ($ {usd.ToString("0.##")})";
                    }
                }
            }

            if (values.Length == 1)
            {
                double? amount = values[0] as double?;

                // One value means the currency comes from the current shop's setting.
                string prefix = AppContext.CurrentShop.Currency;
                if (amount == null) return null;
                if (prefix?.ToUpper() == "USD")
                {
                    return $"$ {amount} ";
                }
                else
                {
                    // On this path the amount is taken as USD and converted to CNY, and the CNY
                    // figure is shown first.
                    var usd = RateHelper.Current.GetRateConverPrice(amount.Value, "USD", "CNY", true);
                    if (convertType == 0)
                    {
                        return $" ￥ {usd.ToString("0.##")}\r\n $  {amount}";
                    }
                    else
                    {
                        return $"￥ {usd.ToString("0.##")} ($ {amount})";
                    }

                }
            }

            // Any other number of values gives null.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
