using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 双精度数字和字符串的双向转换类
    /// </summary>
    public class DoubleToStringConverter : IValueConverter
    {
        /// <summary>
        /// 数字转换为字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or any type other than a boxed double, including
            // an int.
            double d = (double)value;
            if (double.IsNaN(d))
            {
                // NaN stands for "no value"; the parameter, when given, is the text shown in its
                // place, otherwise the field is blank.
                if (parameter != null)
                {
                    return parameter.ToString();
                }

                return string.Empty;
            }

            // The double is returned unformatted and the binding target turns it into text.
            return d;
        }

        /// <summary>
        /// 字符串转换为数字
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d;
            // Text that fails to parse, including empty or null, becomes NaN, which Convert then
            // shows as blank or as the parameter.
            if (double.TryParse(value as string, out d))
            {
                return d;
            }

            return double.NaN;
        }
    }
}
