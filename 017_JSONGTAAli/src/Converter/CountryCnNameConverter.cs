/*
 * One-way converter from a country code or English name to its Chinese name, using the shared
 * country list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 国家代码（或英文名，不分大小写）显示为中文名；不认识的原样显示
    /// </summary>
    public class CountryCnNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var code = value as string;
            if (code == null)
                return value;
            // Matches either Code or EnName ignoring case and takes the first hit, so "us" matches
            // an entry whose Code is "US"; non-string input passes through untouched.
            var country = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(i => string.Compare(code, i.Code, true) == 0 || string.Compare(code, i.EnName, true) == 0);
            return country == null ? code : country.CnName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
