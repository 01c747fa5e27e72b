/*
 * Turns a wholesale discount rate and an optional reference price into display text for a WPF
 * multi-binding. With two values it gives the discounted price, and with one value it gives the
 * rate as a tenths figure.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Ali.Controls
{
    public class BlukConverter:IMultiValueConverter
    { 

	

      #region IMultiValueConverter 成员
	
        /// <summary>
        /// The rate comes from values[0] and the price from values[1]. Null or unparsable entries
        /// count as 0, and an empty array gives an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length > 0)
            {
                int bulkRate;
                if (values[0] == null || !int.TryParse(values[0].ToString(), out bulkRate))
                {
                    bulkRate = 0;
                }
                if (values.Length > 1)
                {
                    //获取当前批发参考价格
                    double bulkPrice;
                    if (values[1] == null || !double.TryParse(values[1].ToString(), out bulkPrice))
                    {
                        bulkPrice = 0;
                    }
                    if (parameter != null)
                    {
                        // Example: rate 20 and price 50 give 50 * 80 / 100 = 40. The parameter,
                        // when given, is the number format; otherwise "0.##" drops zero decimals.
                        return (bulkPrice * (100 - bulkRate) / 100).ToString(parameter.ToString());
                    }
                    else
                    {
                        return (bulkPrice * (100 - bulkRate) / 100).ToString("0.##");
                    }
                }
                else
                {
                    if (bulkRate > 0)
                    {
                        // Rate 25 gives (100 - 25) / 10.0 = 7.5. A rate of 0 or below falls
                        // through to the empty string.
                        return ((100 - bulkRate) / 10.0).ToString("0.#");
                    }
                }

            }
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
           return null;
        }

        #endregion
    }
}
