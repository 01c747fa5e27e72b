/*
 * Shows a HorizontalAlignment as a Chinese label and parses the label back, with Stretch as the
 * fallback in both directions, so any unmatched input ends up as Stretch.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// HorizontalAlignment类型转中文
    /// </summary>
    [ValueConversion(typeof(HorizontalAlignment), typeof(string))]
    public class HorizontalAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// 由HorizontalAlignment类型转为string类型
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast requires value to be a HorizontalAlignment; null or another type
            // throws.
            var alignment = (HorizontalAlignment)value;
            switch (alignment)
            {
                case HorizontalAlignment.Center:
                    return "居中";
                case HorizontalAlignment.Left:
                    return "居左";
                case HorizontalAlignment.Right:
                    return "居右";
                // Of the enum's four members, only Stretch reaches here, and its label "拉伸" is
                // mapped back to Stretch by ConvertBack.
                default:
                    return "拉伸";
            }
        }

        /// <summary>
        /// 由string类型转为HorizontalAlignment类型
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Labels must match exactly, case included; any other text, such as "拉伸", falls to
            // Stretch, and value must not be null since ToString is called on it.
            switch (value.ToString())
            {
                case "居中":
                    return HorizontalAlignment.Center;
                case "居左":
                    return HorizontalAlignment.Left;
                case "居右":
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Stretch;
            }
        }
    }
}
