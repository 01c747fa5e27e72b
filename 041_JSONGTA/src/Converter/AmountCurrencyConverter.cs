/*
 * Formats a price for a two-value binding made of an amount and a Chinese currency label. Convert
 * maps the label to a currency code, and GetRate scales the amount by the ratio of the USD rate to
 * that currency's rate, both looked up in RateHelper.Current.AllRates. The result is a two-decimal
 * string, and amounts labelled as US dollars are only formatted.
 */
using System;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using System.Linq;

namespace JSON.GTA.Converter
{
    // 金额按币种转换
    public class AmountCurrencyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var envState = 0;

            if (parameter != null)
                envState = parameter.ToInt32(0);

            // A binding that does not supply exactly two values gets null instead of a string.
            if (values.Length != 2)
                return null;

            var price = values[0] as double?;
            var currencyCode = values[1] as string;

            // The amount must be a boxed double; any other type, or a label that is not a string,
            // falls back to "0.00".
            if (price == null || currencyCode == null)
                return "0.00";

            if (price > 0 && currencyCode.IsEmptyAndGreaterThanZero())
            {
                var value = (double)price;
                // A label matching none of the four cases falls through to "0.00".
                switch (currencyCode)
                {
                    case "人民币":
                        return GetRate(value,"CNY");
                    case "欧元":
                        return GetRate(value, "EUR");
                    case "俄罗斯卢布":
                        return GetRate(value, "RUB");
                    case "美元":
                        return value.ToString("0.00") ?? "";
                }
            }
            return "0.00";

        }

        public string GetRate(double price,string currencyCode)
        {
            
            var rateUSD = Utilities.RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == "USD")?.Rate;
            var rateNow = Utilities.RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == currencyCode)?.Rate;

            // If either rate is missing, the price is formatted unscaled. Example: a USD rate of
            // 7.0, an EUR rate of 7.7 and a price of 100 give 100 × 7.0 / 7.7 = "90.91".
            if (rateUSD != null && rateNow!=null)
            {
                var rate = (double)rateUSD / (double)rateNow;
                price = price * rate;
            }
            return price.ToString("0.00") ?? "";
        }


        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
