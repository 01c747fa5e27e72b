/*
 * Shows a nullable number in a grid as text, with null as an empty string, and parses edited text
 * back to a double, turning empty or unparsable text into null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Logistics.Fenlanor
{
    /// <summary>
    /// 可空数值在表格中显示为文本(空值显示为空)，编辑后的文本再转回数值(空文本为null)
    /// </summary>
    public class ToStringForShowConverter : IValueConverter
    {
        public static readonly ToStringForShowConverter Instance = new ToStringForShowConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // NumberStyles.Float allows no group separators, so "1,000" under en-US gives null.
            return double.TryParse(value as string, NumberStyles.Float, culture, out result) ? (object)result : null;
        }
    }
}
