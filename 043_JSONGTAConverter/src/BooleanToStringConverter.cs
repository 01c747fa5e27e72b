using System;
using System.Windows.Markup;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 布尔类型和字符串的双向转换类
    /// </summary>
    public class BooleanToStringConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// 布尔转换为字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null, a non-boolean value or false all yield FalseValue, so a null binding source
            // shows the false text.
            bool? b = value as bool?;
            if (b != null && b.Value)
            {
                return TrueValue;
            }

            return FalseValue;
        }

        /// <summary>
        /// 字符串转换为布尔
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string s = value as string;
            // The match is exact and case-sensitive; any other text, including null, converts back
            // to false rather than failing.
            if (s == TrueValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 真值
        /// </summary>
        public string TrueValue { get; set; }

        /// <summary>
        /// 假值
        /// </summary>
        public string FalseValue { get; set; }
    }
}
