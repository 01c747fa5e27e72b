/*
 * Passes a collection through to the view unchanged, and turns a selected-items object array back
 * into an array of listing enhancement codes; each element must be an EbayListingEnhancementsCode,
 * or Cast throws.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ebay.Converter
{
    /// <summary>
    /// 可用服务转枚举
    /// </summary>
    public class IEnumerableToListingEnhancements : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (IEnumerable)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((object[])value).ToList().Cast<EbayListingEnhancementsCode>().ToArray();
        }
    }
}
