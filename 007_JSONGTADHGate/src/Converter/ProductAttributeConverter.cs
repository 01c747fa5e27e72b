/*
 * Turns a product's attribute array into one multi-line string holding each attribute's Value, for
 * display.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.Converter
{
    internal class ProductAttributeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a DHOrderProductAttr array becomes null here, and so yields an
            // empty string.
            return ConvertTo(value as DHOrderProductAttr[]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ConvertTo(DHOrderProductAttr[] attrs)
        {
            if (attrs != null && attrs.Length > 0)
            {
                // Each attribute Value goes on its own line, kept in array order.
                return string.Join(Environment.NewLine, attrs.Select(a => a.Value));
            }
            return string.Empty;
        }
    }
}
