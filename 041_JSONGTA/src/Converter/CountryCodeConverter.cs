/*
 * Turns a country identifier into its Chinese name, looked up in the list of country codes held by
 * CountryCodeBll. The identifier can be an English name or a code, and an optional format
 * parameter wraps the result.
 */
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class CountryCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                var code = (string)value;
                // Matching ignores case and accepts either the English name or the code. For
                // example "cn" and "CN" find the same entry, and the first entry in list order
                // wins.
                var countryCode = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(i => string.Compare(code, i.EnName, true) == 0 || string.Compare(code, i.Code, true) == 0);
                if (countryCode == null)
                {
                    // Unknown identifiers come back unchanged, so the UI still shows the raw text.
                    return code;
                }
                var format = parameter as string;
                if (string.IsNullOrEmpty(format))
                {
                    return countryCode.CnName;
                }
                else
                {
                    // The parameter is a composite format string; with "Ship to {0}" the output is
                    // "Ship to " followed by CnName.
                    return string.Format(format, countryCode.CnName);
                }
            }
            // Non-string values, including null, give null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
