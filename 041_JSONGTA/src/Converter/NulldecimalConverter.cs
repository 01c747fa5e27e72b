/*
 * Shows a boxed decimal and shows nothing for any other value. On the way back, text becomes null
 * unless it parses as a nonzero decimal.
 */
using System;
using System.Windows.Data;
namespace JSON.GTA.Converter
{
    /// <summary>
    /// 将文本无法转换为decimal时置空
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class NulldecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed double or int is not a decimal, so it becomes null just like text does.
            var result = value as decimal?;
            if (result.HasValue)
            {
                return result;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal result;
            // The unparsed text is what gets returned, and zero and unparsable input both become
            // null.
            if(decimal.TryParse(value.ToString(), out result))
            {
                if (result == 0) return null;
                return value;
            }
            return null;
        }
    }
}
