/*
 * Converts a bool to 1 when it is true, and to 0 for false, null or any non-bool input.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace JSON.GTA.Ali.Controls
{
    [ValueConversion(typeof(bool), typeof(int))]
    public class PackageTypeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int equal to 1 maps back to true; any other value, including null,
            // gives false.
            if (value is int)
            {
                return (int)value == 1;
            }
            else
            {
                return false;
            }
        }
    }
}
