/*
 * Shows a number followed by the 万 suffix, optionally formatted by the parameter, and 0 for
 * non-positive values; converting back passes the value through.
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
    public class DoubleConvertByNull : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? vv = value.ToDouble();
            if (vv != null)
            {
                var v = parameter as string;
                if (string.IsNullOrWhiteSpace(v))
                {
                    // Positive values return a string such as "3.5万"; zero and negatives return
                    // the int 0, so the result type varies.
                    return vv > 0 ? (object)(vv.ToString() + "万") : 0;
                }
                else
                {
                    // The parameter is a numeric format string: 3.456 with "0.0" gives "3.5万".
                    return vv > 0 ? (object)(vv.Value.ToString(v) + "万") : 0;
                }
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The displayed text, including any suffix, is returned unchanged.
            return value;
        }
    }
}
