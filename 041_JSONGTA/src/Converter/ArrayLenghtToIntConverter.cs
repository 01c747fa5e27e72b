/*
 * A WPF binding converter that turns a string array into its element count, giving 0 for a null
 * value; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class ArrayLenghtToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? 0 : (value as string[]).Length;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
