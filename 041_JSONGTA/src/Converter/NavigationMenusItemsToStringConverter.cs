/*
 * Turns a bound list of navigation menu items into one comma-separated string of the titles of the
 * selected items, in list order. When nothing is selected, the result is an empty string.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 导航菜单栏列表结果转换
    /// </summary>
    public class NavigationMenusItemsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is expected to be an IList of NavigationMenusItem, because the as-cast
            // gives null for any other type.
            var t = (value as System.Collections.Generic.IList<NavigationMenusItem>).Where(p => p.IsSelected).Select(p => p.Title);
            return String.Join(",", t);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
