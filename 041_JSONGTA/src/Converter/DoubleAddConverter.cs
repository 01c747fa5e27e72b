/*
 * Adds the numeric parameter to a bound number and subtracts it again when converting back; input
 * that does not parse passes through unchanged.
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
    /// <summary>
    /// 转换器
    /// </summary>
    public class DoubleAddConverter : IValueConverter
    {
        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="value">当前值</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">增加值</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double v1;
            double v2;
            // Both parts must parse as doubles. double.TryParse uses the current thread culture,
            // not the culture argument. With value 10 and parameter "5" the result is 15.
            if (value != null && parameter != null && double.TryParse(value.ToString(), out v1) && double.TryParse(parameter.ToString(), out v2))
            {
                return v1 + v2;
            }
            // If either part is null or does not parse, the original object comes back, not a
            // double.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double v1;
            double v2;
            // A zero offset returns the original object, which has the same numeric meaning as
            // subtracting 0.
            if (value != null && parameter != null && double.TryParse(value.ToString(), out v1) && double.TryParse(parameter.ToString(), out v2)&&v2!=0)
            {
                // Undoes Convert: 15 with parameter "5" gives 10.
                return v1 - v2;
            }
            return value;
        }
    }
}
