/*
 * Joins several bound values into one string, skipping nulls and values whose text is blank. The
 * converter parameter, when given, is the separator; otherwise a comma is used. Example: "A",
 * null, " " and 3 with parameter " / " give "A / 3".
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class StringJoinMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                return string.Join(parameter.ToString(), values.Where(item => item != null && !string.IsNullOrWhiteSpace(item.ToString())));
            }
            return string.Join(",", values.Where(item => item != null && !string.IsNullOrWhiteSpace(item.ToString())));

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
