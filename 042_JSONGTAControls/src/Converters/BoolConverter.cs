using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Controls.Converters
{
    /// <summary>
    /// true shows the element, anything else collapses it; back again, Visible is true.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
