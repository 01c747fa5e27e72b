/*
 * Returns true when the bound value's text parses as a number of at least 45. Anything else
 * returns false, including null.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class AliInsureAmountToBooleanConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                double number = 0;
                // The parse uses the current culture. "45" gives true, "44.99" gives false, and
                // text that does not parse, such as "n/a", falls through to false.
                if (double.TryParse(value.ToString(), out number) && number>=45)
                {
                    return true;
                }
            }
             return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
