/*
 * Summarises the selected shops in a ShopItem list. Up to five are listed by their Titles joined
 * with commas, more than five collapse into a count message, and input that is not an
 * IList<ShopItem> gives an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Converter
{
    class ShopItemsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var orgin = value as IList<ShopItem>;

            if (orgin != null)
            {
                var chekedArr = orgin.Where(i => i.IsSelected).ToArray();
                // Example: six selected items produce the count text with 6 instead of six names,
                // while exactly five are still listed.
                if (chekedArr.Length > 5)
                {
                    return string.Format("包含 {0} 个店铺", chekedArr.Length);
                }
                return String.Join(",", chekedArr.Select(i => i.Titles));
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
