/*
 * Replaces a null or empty string with a placeholder passed as parameter for display, and turns
 * the placeholder or empty input back into null when the binding writes to the source.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 字符串为Null或Empty的转换
    /// </summary>
    public class NullOrEmptyConverter : IValueConverter
    {
        /// <summary>
        /// 字符串转换为字符串, 当转换的字符串为Null或Empty时，转换为传人的参数字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valString = value as string;
            // A parameter that is not a string counts as null, so no substitution happens.
            string parString = parameter as string;

            // Non-string values also count as null here, so with a placeholder they display it,
            // e.g. value null with parameter "None" shows "None"; without one, null is returned.
            if (string.IsNullOrEmpty(valString) && !string.IsNullOrEmpty(parString))
            {
                return parString;
            }

            return valString;
        }

        /// <summary>
        /// 返回传人的字符串或此字符串为Null或Empty, 转换为指进去的参数指定的字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valString = value as string;
            string parString = parameter as string;

            // Text equal to the placeholder ignoring case, e.g. "none" against "None", is treated
            // as no value, so the placeholder is never stored in the source.
            if (string.IsNullOrEmpty(valString) || (!string.IsNullOrEmpty(parString) && string.Compare(valString, parString, true) == 0))
            {
                return null;
            }

            return valString;
        }
    }
}
