/*
 * Shows a country's display name in place of its short code by looking the code up in
 * CountryBLL.Instance; when no country is found, the code itself is shown unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JSON.GTA.DHGate.BLL;

namespace JSON.GTA.DHGate.Converter
{
    internal class CountryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var shortCode = value as string;
            var country = CountryBLL.Instance[shortCode];
            if (country != null) return country.Name;
            return shortCode;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding is one-way only, so any attempt to write back throws.
            throw new NotSupportedException();
        }
    }
}
