/*
 * Negates a bool for bindings and does the same in both directions, so two-way bindings
 * round-trip.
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
    public class DeBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and non-bool inputs stay false, so they convert to true.
            bool returnValue = false;
            if (value is bool)
            {
                returnValue = (bool)value;
            }
            else if (value is bool?)
            {
                var nullable = (bool?)value;
                returnValue = nullable.HasValue ? nullable.Value : false;
            }
            return !returnValue;
        }

        /// <summary>
        /// Applies the same negation as Convert, which makes it its own inverse.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            bool returnValue = false;
            if (value is bool)
            {
                returnValue = (bool)value;
            }
            else if (value is bool?)
            {
                var nullable = (bool?)value;
                returnValue = nullable.HasValue ? nullable.Value : false;
            }
            return !returnValue;
        }
    }
}
