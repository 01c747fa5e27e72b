/*
 * Maps a details-template AlignType to a WPF TextAlignment for one-way bindings. Auto and Left
 * both give Left, while Center and Right map directly. Null, a value of another type, or an
 * unlisted member falls back to Left.
 */
namespace JSON.GTA.Ali.Converter
{
    using JSON.GTA.DetailsTemplate;
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// 详情样式对齐转换器。
    /// </summary>
    public class DetailStyleAlignConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null) {
                // The as-cast yields null for a boxed value of any other type, so such input also
                // reaches the Left default.
                AlignType? align = value as AlignType?;
                if (align.HasValue) {
                    switch (align.Value) {
                    case AlignType.Auto:
                        return TextAlignment.Left;
                    case AlignType.Left:
                        return TextAlignment.Left;
                    case AlignType.Center:
                        return TextAlignment.Center;
                    case AlignType.Right:
                        return TextAlignment.Right;
                    }
                }
            }
            return TextAlignment.Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
