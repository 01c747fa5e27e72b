/*
 * Computes profit for a product row from five bound values: sale amount, SKU price, exchange fee,
 * admin ratio and currency code. It converts the price difference with the rate for that currency,
 * then subtracts both fees.
 */
using JSON.GTA.Utilities;
using System;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 产品利润计算
    /// </summary>
    public class ProductProfit : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                double saleAmount = values[0].ToDouble(0);
                double skuPrice = values[1].ToDouble(0);
                double exchangeFee = values[2].ToDouble(0);
                double adminRatio = values[3].ToDouble(0);
                var currencyCode = values[4].ToString();

                // A blank currency code is treated as USD.
                currencyCode = string.IsNullOrWhiteSpace(currencyCode) ? "USD" : currencyCode;

                // 获取汇率
                var rate = RateHelper.Current.GetRate(currencyCode);
                if (rate != null)
                {
                    // For example, sale 10, SKU 4, rate 7, fees 1 and 0.5 give (10 - 4) * 7 - 1 -
                    // 0.5 = 40.5. The result is rounded to two places, away from zero.
                    return Math.Round((saleAmount - skuPrice) * (double)rate.Value - exchangeFee - adminRatio, 2, MidpointRounding.AwayFromZero);
                }

            }
            catch { }
            // Returns null when no rate is found and when any step throws, such as fewer than five
            // values or a null currency value.
            return null;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
