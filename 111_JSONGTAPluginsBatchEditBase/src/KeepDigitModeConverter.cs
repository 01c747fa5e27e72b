/*
 * Maps KeepDigitMode values to localized lang strings for display and maps those strings back. It
 * works both through static helpers and as a WPF IValueConverter.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Plugins.BatchEditBase
{
    public class KeepDigitModeConverter : IValueConverter
    {
        public static string Convert(KeepDigitMode? mode)
        {
            // The mode must be non-null, because mode.Value throws on null. Unknown enum values
            // give an empty string.
            switch (mode.Value)
            {
                case KeepDigitMode.RoundingOffMethod:
                    return lang.CalcPlaceMode_RoundingOffMethod;
                case KeepDigitMode.Ceil:
                    return lang.CalcPlaceMode_Ceil;
                case KeepDigitMode.RoundingDown:
                    return lang.CalcPlaceMode_RoundingDown;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Matches only the three lang strings that Convert produces. Any other input, including
        /// null, gives null.
        /// </summary>
        public static KeepDigitMode? ConvertBack(string value)
        {
            if (value == lang.CalcPlaceMode_RoundingOffMethod)
                return KeepDigitMode.RoundingOffMethod;
            else if (value == lang.CalcPlaceMode_RoundingDown)
                return KeepDigitMode.RoundingDown;
            else if (value == lang.CalcPlaceMode_Ceil)
                return KeepDigitMode.Ceil;
            else
                return null;

        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is not a KeepDigitMode, including null, converts to null.
            if (value is KeepDigitMode)
            {
                return Convert((KeepDigitMode?)value);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string input becomes null through the as cast and so converts back to null.
            return ConvertBack(value as string);
        }
    }
}
