/*
 * Joins the bound values into one string for a WPF multi-binding, skipping nulls and blank
 * entries. The converter parameter is the separator, and a comma is used when no parameter is
 * given.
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
            // For example, the values "A", null, " " and "B" with parameter " / " give "A / B".
            if (parameter != null)
                return string.Join(parameter.ToString(), values.Where(item => item != null && !string.IsNullOrWhiteSpace(item.ToString())));
            else
                return string.Join(",", values.Where(item => item != null && !string.IsNullOrWhiteSpace(item.ToString())));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way use is supported; a two-way binding throws here.
            throw new NotImplementedException();
        }
    }
}
