/*
 * Holds a single shared converter instance for XAML to reference statically.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converters
{
    /// <summary>
    /// 订单界面共用的转换器（SelectViewOrder 的下单时间）
    /// </summary>
    public static class OrderConverter
    {
        /// <summary>
        /// 时间显示为 yyyy-MM-dd HH:mm:ss，空值为空文本
        /// </summary>
        public static readonly IValueConverter DATE_TO_STRING_CONVERTER = new DateToStringConverter();

        private class DateToStringConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A string ConverterParameter replaces the default format; other non-null values
                // show their ToString, and null shows empty text.
                if (value is DateTime)
                    return ((DateTime)value).ToString(parameter as string ?? "yyyy-MM-dd HH:mm:ss");
                return value == null ? string.Empty : value.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Parses with the current thread culture rather than the culture argument; text
                // that doesn't parse gives null.
                DateTime time;
                return DateTime.TryParse(value as string, out time) ? (object)time : null;
            }
        }
    }
}
