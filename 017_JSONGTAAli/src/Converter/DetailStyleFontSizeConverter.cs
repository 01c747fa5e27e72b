/*
 * Turns a FontSizeType into its underlying integer for use as a font size. It returns 11 when the
 * bound value is null, and ConvertBack is not supported.
 */
namespace JSON.GTA.Ali.Converter
{
    using JSON.GTA.DetailsTemplate;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// 详情样式字体大小转换器。
    /// </summary>
    public class DetailStyleFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null) {
                // The enum's numeric value is used as the size itself, so a member whose value is
                // 14 becomes 14.
                return (int)(value as FontSizeType?).Value;
            }
            return 11;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
