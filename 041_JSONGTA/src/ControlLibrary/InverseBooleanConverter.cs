/*
 * Binding converter that negates a boolean in both directions; any value that is not a bool, null
 * included, counts as false and so yields true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 布尔取反
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
