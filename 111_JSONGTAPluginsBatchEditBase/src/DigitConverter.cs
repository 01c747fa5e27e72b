/*
 * Maps Digit values to localized display strings from lang and maps those strings back to Digit.
 * It offers this both as static helpers and as a WPF IValueConverter for bindings.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Plugins.BatchEditBase
{
    public class DigitConverter : IValueConverter
    {
        /// <summary>
        /// The caller must pass a non-null digit, because digit.Value throws
        /// InvalidOperationException on null. A Digit with no matching case returns an empty
        /// string.
        /// </summary>
        public static string Convert(Digit? digit)
        {
            switch (digit.Value)
            {
                case Digit.DecimalTwo:
                    return lang.Digit_DecimalTwo;
                case Digit.DecimalFour:
                    return lang.Digit_DecimalFour;
                case Digit.DecimalThree:
                    return lang.Digit_DecimalThree;
                case Digit.DecimalOne:
                    return lang.Digit_DecimalOne;
                case Digit.One:
                    return lang.Digit_One;
                case Digit.Ten:
                    return lang.Digit_Ten;
                case Digit.Hundred:
                    return lang.Digit_Hundred;
                case Digit.Thousand:
                    return lang.Digit_Thousand;
                case Digit.TenThousand:
                    return lang.Digit_TenThousand;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Compares against the same lang strings that Convert returns, so a round trip gives back
        /// the original Digit. Any other string, including null, gives null.
        /// </summary>
        public static Digit? ConvertBack(string val)
        {
            if (val == lang.Digit_DecimalTwo)
                return Digit.DecimalTwo;
            else if (val == lang.Digit_DecimalFour)
                return Digit.DecimalFour;
            else if (val == lang.Digit_DecimalOne)
                return Digit.DecimalOne;
            else if (val == lang.Digit_DecimalThree)
                return Digit.DecimalThree;
            else if (val == lang.Digit_Hundred)
                return Digit.Hundred;
            else if (val == lang.Digit_One)
                return Digit.One;
            else if (val == lang.Digit_Ten)
                return Digit.Ten;
            else if (val == lang.Digit_TenThousand)
                return Digit.TenThousand;
            else if (val == lang.Digit_Thousand)
                return Digit.Thousand;
            else
                return null;

        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not a Digit, including null, convert to null instead of a string.
            if (value is Digit)
            {
                return Convert((Digit?)value);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as cast turns input that is not a string into null, which the static ConvertBack
            // maps to null.
            return ConvertBack(value as string);
        }
    }
}
