/*
 * Shows a boxed int and shows nothing for any other value. On the way back, text becomes null
 * unless it parses as a nonzero int.
 */
using System;
using System.Windows.Data;
namespace JSON.GTA.Converter
{
    /// <summary>
    /// 将文本无法转换为int时置空
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class NullintConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Other numeric types such as long or double are not int and become null.
            var result = value as int?;
            if (result.HasValue)
            {
                return result;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int result;
            // Decimal text such as "1.5" fails int parsing and becomes null, and zero does too;
            // other text is returned as typed.
            if(int.TryParse(value.ToString(), out result))
            {
                if (result == 0) return null;
                return value;
            }
            return null;
        }
    }
}
