/*
 * A WPF binding converter between a bool and 1 or 0. Converting back parses the bound value's text
 * as an integer and treats any positive number as true.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class BooleamToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a boxed true, including null, maps to 0.
            return value is bool && (bool)value ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int number;
            // Example: "3" gives true; "0", "-1", null or non-numeric text such as "abc" gives
            // false.
            if (value != null && int.TryParse(value.ToString(), out number))
            {
                return number > 0;
            }

            return false;
        }
    }
}
