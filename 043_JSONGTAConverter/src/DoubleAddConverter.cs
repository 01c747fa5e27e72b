/*
 * Adds the numeric parameter to the bound value when converting and subtracts it when converting
 * back, so a round trip returns the original number.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 双精度数字相加
    /// </summary>
    public class DoubleAddConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double da, db;
            // Both value and parameter are parsed from their ToString text, e.g. value 10 with
            // parameter "5" gives 15.0; if either is null or unparseable the value passes through
            // unchanged.
            if (value != null && parameter != null && double.TryParse(value.ToString(), out da)
                && double.TryParse(parameter.ToString(), out db))
            {
                return da + db;   
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double da, db;
            // A parameter of 0 returns the value as received rather than as a parsed double.
            if (value != null && parameter != null && double.TryParse(value.ToString(), out da)
                && double.TryParse(parameter.ToString(), out db) && db != 0)
            {
                return da - db;
            }

            return value;
        }

        #endregion
    }
}
