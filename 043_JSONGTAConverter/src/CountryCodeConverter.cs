/*
 * Turns an English country name into its Chinese name using the list held by
 * CountryCodeBll.EnsureInstance(), and can wrap the result in a format string passed as parameter;
 * converting back is not provided.
 */
using System;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.BLL;

namespace JSON.GTA.Converter
{
    public class CountryCodeConverter : IValueConverter
    {
        #region IValueConverter 成员
        /// <summary>
        /// 英文是转中文
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                var val = (string)value;
                // The match ignores case on EnName and takes the first entry found; an unknown
                // name returns null, as does any non-string value.
                var country = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(i => string.Compare(val, i.EnName, true) == 0);
                if (country == null)
                {
                    return null;
                }
                string p = parameter as string;

                if (string.IsNullOrEmpty(p))
                {
                    return country.CnName;
                }

                // The parameter is a composite format with {0} for the Chinese name, e.g.
                // "Country: {0}".
                return string.Format(p, country.CnName);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
