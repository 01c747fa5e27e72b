/*
 * A one-way WPF value converter that turns a country code string into its Chinese country name. It
 * looks the code up in CountryCodeBll first. If that finds nothing, it falls back to fixed names
 * for GB, RS and CN, and it returns any other value unchanged.
 */
using JSON.GTA.BLL;
using System;
using System.Windows.Data;

namespace JSON.GTA.Wish.Converter
{
    class CountryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String str = value as string;
            CountryCodeBll countryCbll = CountryCodeBll.EnsureInstance();
            // The lookup goes through CountryCodeBll's indexer on a shared instance, and a null
            // result moves on to the fallback below.
            var countryCode = countryCbll[str];
            if (countryCode != null)
            {
                return countryCode.CnName;
            }
            else
            {
                // The fallback compares in upper case, so "gb" and "Gb" both match GB.
                if (value.ToString().ToUpper() == "GB")
                {
                    return "英国";
                }
                else if (value.ToString().ToUpper() == "RS")
                {
                    return "塞尔维亚";
                }
                else if (value.ToString().ToUpper() == "CN")
                {
                    return "中国";
                }
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack throws, so bindings that use this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
