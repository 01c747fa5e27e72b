/*
 * Multiplies together every bound value that parses as a number and returns the product as a
 * double; converting back is not provided.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace JSON.GTA.Converter
{
    public class DoubleMultiplyMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? result = null;
            // Null or unparseable entries are skipped rather than zeroing the product, e.g. {2,
            // null, "3"} gives 6.
            foreach (var v in values)
            {
                double d;
                if (v != null && double.TryParse(v.ToString(), out d))
                {
                    if (result != null)
                    {
                        result *= d;
                    }
                    else
                    {
                        result = d;
                    }
                }
            }

            // When no entry parses, including an empty array, the result is 0 rather than 1.
            if (result == null)
            {
                result = 0;
            }

            return result.Value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
