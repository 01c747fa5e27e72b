/*
 * Formats a bound DateTime as "yyyy-MM-dd HH:mm:ss" and shows the default DateTime as blank text.
 * Any other value, including null, passes through unchanged, and ConvertBack is not supported.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class DateTimeToStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is DateTime)
            {
                // default(DateTime), midnight of 0001-01-01, stands for an unset time here, so it
                // displays as an empty string rather than as that date.
                if (value.ToDateTime()== default(DateTime))
                {
                    return "";
                }
                return value.ToDateTime().Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
