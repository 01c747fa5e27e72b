/*
 * Maps WPF VerticalAlignment values to fixed labels for display, and maps those labels back. Both
 * switches use the same four strings, so a label produced by Convert round-trips to its original
 * value. Stretch is the fallback in both directions.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace JSON.GTA.Converter
{

    [ValueConversion(typeof(VerticalAlignment), typeof(string))]
    public class VerticalAlignmentConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a direct unbox, so null or a value of another type throws here instead of
            // returning a label.
            VerticalAlignment type = (VerticalAlignment)value;
            switch (type)
            {
                case VerticalAlignment.Center:
                    return "居中";
                case VerticalAlignment.Top:
                    return "项端对齐";
                case VerticalAlignment.Bottom:
                    return "底端对齐";
                case VerticalAlignment.Stretch:
                default:
                    return "拉伸";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text is matched exactly. Any other string, such as a label with extra spaces,
            // becomes Stretch, and a null value throws on ToString.
            switch (value.ToString())
            {
                case "居中":
                    return VerticalAlignment.Center;
                case "项端对齐":
                    return VerticalAlignment.Top;
                case "底端对齐":
                    return VerticalAlignment.Bottom;
                case "拉伸":
                default:
                    return VerticalAlignment.Stretch;
            }
        }

        #endregion
    }
}
