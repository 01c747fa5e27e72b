/*
 * Maps each KeepDigitMode to its localized display name and back. It does this both as static
 * helpers and as a WPF IValueConverter for bindings.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 保留位数 转换器
    /// </summary>
    public class KeepDigitModeConverter : IValueConverter
    {
        public static string Convert(KeepDigitMode? mode)
        {
            // Reads mode.Value, so callers pass a mode that has a value. An enum value not listed
            // here gives an empty string.
            switch (mode.Value)
            {
                case KeepDigitMode.RoundingOffMethod: return lang.CalcPlaceMode_RoundingOffMethod;
                case KeepDigitMode.Ceil: return lang.CalcPlaceMode_Ceil;
                case KeepDigitMode.RoundingDown: return lang.CalcPlaceMode_RoundingDown;
                default: return string.Empty;
            }
        }
        public static KeepDigitMode? ConvertBack(string value)
        {
            // Names are matched by exact equality with the localized texts. Any other text,
            // including null, yields null.
            if (value == lang.CalcPlaceMode_RoundingOffMethod)
            {
                return KeepDigitMode.RoundingOffMethod;
            }
            else if (value == lang.CalcPlaceMode_RoundingDown)
            {
                return KeepDigitMode.RoundingDown;
            }
            if (value == lang.CalcPlaceMode_Ceil)
            {
                return KeepDigitMode.Ceil;
            }
            return null;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that isn't a KeepDigitMode converts to null.
            if (value is KeepDigitMode)
            {
                return Convert((KeepDigitMode)value);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertBack(value as string);
        }
    }
}
