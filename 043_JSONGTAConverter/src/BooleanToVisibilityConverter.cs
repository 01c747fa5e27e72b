/*
 * Maps a boolean-like binding value to Visibility and back, with the converter parameter choosing
 * the polarity. Both directions read value and parameter through TryParseValue, which treats null
 * and unparseable input as true. With no parameter, true shows and false collapses; a parameter
 * that parses as "False" swaps the two.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Despite its name, falseValue is true when the parameter is absent or unparseable,
            // which gives the direct mapping; only a parameter reading "False" inverts both
            // branches.
            bool falseValue = TryParseValue(parameter);
            if (TryParseValue(value))
            {
                if (falseValue)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            else
            {
                if (!falseValue)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns the parsed boolean when the text is "True" or "False" (bool.TryParse ignores
        /// case); null and any other text, e.g. "abc", yield true.
        /// </summary>
        static bool TryParseValue(object value)
        {
            if (value != null)
            {
                bool result = true;
                if (bool.TryParse(value.ToString(), out result))
                {
                    return result;
                }

                return true;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool falseValue = TryParseValue(parameter);
            // Only Visibility.Visible counts as shown; Hidden, Collapsed or a non-Visibility value
            // all fall through to the second branch.
            if (value is Visibility && (Visibility)value == Visibility.Visible)
            {
                if (falseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (!falseValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
