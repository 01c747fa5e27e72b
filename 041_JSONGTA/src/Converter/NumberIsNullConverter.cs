/*
 * Shows zero numbers as empty and turns empty input back into 0 for the source. Zero int, long and
 * double values become null. Nonzero values and other types such as decimal pass through
 * unchanged.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class NumberIsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                int v = (int)value;
                // The nonzero value is returned reboxed with its original type.
                if (v == 0)
                    return null;
                return v;
            }
            else if (value is long)
            {
                long v = (long)value;
                if (v == 0)
                    return null;
                return v;
            }
            else if (value is double)
            {
                double v = (double)value;
                if (v == 0)
                    return null;
                return v;
            }
            else if (value is double?)
            {
                double? v = (double?)value;
                if (v == 0)
                    return null;
                return v;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or whitespace text becomes a boxed int 0, whatever the target type is. Any
            // other text is returned unparsed, and the binding converts it.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                return 0;
            return value;
        }
    }
}
