/*
 * Shows a boxed double and shows nothing for any other value. On the way back, text becomes null
 * unless it parses as a nonzero double.
 */
using System;
using System.Windows.Data;
namespace JSON.GTA.Converter
{
    /// <summary>
    /// 将文本无法转换为double时置空
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class NullDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed int or a numeric string is not a double here, so it also becomes null.
            var result = value as double?;
            if (result.HasValue)
            {
                return result;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result;
            // The original text, not the parsed number, goes back to the source; zero and
            // unparsable text both become null.
            if(double.TryParse(value.ToString(), out result))
            {
                if (result == 0) return null;
                return value;
            }
            return null;
        }
    }
}
