/*
 * Negates a boolean in both directions; Convert and ConvertBack share the same logic because
 * negation is its own inverse.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 得到一个Boolean值的反，例如：值为true，则返回false
    /// </summary>
    public class DeBooleanConverter : IValueConverter
    {
        #region IValueConverter 成员
        /// <summary>
        /// 布尔类型
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting at false means null or any non-bool input ends as false, so the converter
            // returns true for it.
            bool val = false;
            if (value is bool)
            {
                val = (bool)value;
            }
            else if (value is bool?)
            {
                bool? v = (bool?)value;
                val = v.HasValue ? v.Value : false;
            }

            return !val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The same rule holds when writing back: null or non-bool input writes true to the
            // source.
            bool val = false;
            if (value is bool)
            {
                val = (bool)value;
            }
            else if (value is bool?)
            {
                bool? v = (bool?)value;
                val = v.HasValue ? v.Value : false;
            }

            return !val;
        }

        #endregion
    }
}
