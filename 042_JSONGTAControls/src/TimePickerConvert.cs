/*
 * A multi-binding converter that reports whether the first two bound values are the same integer,
 * giving false when the first value is null or blank.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace JSON.GTA.Controls
{
    internal class TimePickerConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == null || string.IsNullOrWhiteSpace(values[0].ToString()))
            {
                return false;
            }
            // Both values are parsed from their text, so 5 and "05" match; text that is not an
            // integer makes int.Parse throw.
            int left = int.Parse(values[0].ToString());
            int right = int.Parse(values[1].ToString());

            return left == right;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only.
            throw new NotSupportedException();
        }
    }
}
