/*
 * Shows a stored value divided by 100 and multiplies an edited value back by 100.
 */
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class Divide100Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            // A value that converts to zero shows as null, so the field appears empty.
            if (value.ToDouble() == 0)
                return null;
            // 2500 displays as 25.
            return value.ToDouble() / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Blank input is stored as 0.
            if (value == null || string.IsNullOrWhiteSpace(value .ToString()))
                return 0;
            // An edited 25 becomes 2500, which undoes Convert.
            return value .ToDouble()*100;
        }
    }
}
