/*
 * Scales the bound value by the numeric parameter and divides by it on the way back, so a round
 * trip returns the original number.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 双精度数字相乘
    /// </summary>
    public class DoubleMultiplyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double da, db;
            // Both operands are parsed from their text, e.g. value 4 with parameter "0.5" gives
            // 2.0; null or unparseable input returns the value unchanged.
            if (value != null && parameter != null && double.TryParse(value.ToString(), out da)
                && double.TryParse(parameter.ToString(), out db))
            {
                return da * db;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double da, db;
            // The zero check avoids dividing by zero; in that case the value comes back as
            // received.
            if (value != null && parameter != null && double.TryParse(value.ToString(), out da)
                && double.TryParse(parameter.ToString(), out db) && db != 0)
            {
                return da / db;
            }

            return value;
        }
    }
}
