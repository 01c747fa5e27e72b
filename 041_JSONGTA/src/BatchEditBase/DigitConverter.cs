/*
 * Maps Digit values to localized display strings and back, both through static helpers and as a
 * WPF IValueConverter. Both directions read the strings from the lang resources for the current
 * resource culture. A round trip therefore only works while that culture stays the same.
 */
using System;
using System.Text;
using System.Windows.Data;

namespace JSON.GTA.BatchEditBase
{
    public class DigitConverter : IValueConverter
    {
        public static string Convert(Digit? digit)
        {
            // A null argument throws on .Value. The instance Convert only calls this after
            // checking that the value is a Digit.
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
            }
            // Any Digit value not listed above maps to an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Checks each localized name in turn. Null or unknown text gives null rather than
        /// throwing.
        /// </summary>
        public static Digit? ConvertBack(string val)
        {
            if (val == lang.Digit_DecimalTwo) return Digit.DecimalTwo;
            if (val == lang.Digit_DecimalFour) return Digit.DecimalFour;
            if (val == lang.Digit_DecimalOne) return Digit.DecimalOne;
            if (val == lang.Digit_DecimalThree) return Digit.DecimalThree;
            if (val == lang.Digit_Hundred) return Digit.Hundred;
            if (val == lang.Digit_One) return Digit.One;
            if (val == lang.Digit_Ten) return Digit.Ten;
            if (val == lang.Digit_TenThousand) return Digit.TenThousand;
            if (val == lang.Digit_Thousand) return Digit.Thousand;
            return null;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is not a Digit yields null instead of an exception.
            if (value is Digit) return DigitConverter.Convert(((Digit)value));
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as cast turns non-string input into null, which the static ConvertBack then maps
            // to null.
            return DigitConverter.ConvertBack(value as string);
        }

        #endregion
    }
}
