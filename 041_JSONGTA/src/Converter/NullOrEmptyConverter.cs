/*
 * Swaps a null or empty string for a placeholder given as the converter parameter. When text goes
 * back to the source, the placeholder is swapped back to null.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class NullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string becomes null here, so it also shows the placeholder.
            var val = value as string;
            var param = parameter as string;
            if (string.IsNullOrEmpty(val))
            {
                if (!string.IsNullOrEmpty(param))
                    return param;
            }
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = value as string;
            var param = parameter as string;
            // The placeholder match ignores case: with the parameter "N/A", typed "n/a" also
            // becomes null.
            if (string.IsNullOrEmpty(val) || (!string.IsNullOrEmpty(param) && string.Compare(val, param, true) == 0))
                return null;
            return val;
        }
    }
}
