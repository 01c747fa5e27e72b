/*
 * Decides whether a grouping menu item is enabled from a ProductSearchItem's local and online
 * status lists and a ConverterParameter string.
 */
using JSON.GTA.Ebay.ViewModel;
using System;
using System.Windows.Data;

namespace JSON.GTA.Ebay.Converter
{
    /// <summary>
    /// (本地状态 与 eBay状态) 转换成分类里的菜单是否可用.
    /// </summary>
    internal class GroupingToEnabled : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var source = value as ProductSearchItem;
            // The parameter is either one option list or "local|online". With one list, a single
            // online status is checked first, else a single local status; with two, the first
            // local status must appear in the first list and the first online status in the
            // second. Matching is by substring, so "Draft,Active" accepts the status "Active".
            var options = ((string)parameter).Split('|');
            if (options.Length == 1)
            {
                if (source.OnlineStatusList.Length == 1)
                {
                    if (options[0].IndexOf(source.OnlineStatusList[0].ToString()) != -1)
                    {
                        return true;
                    }
                }
                else if (source.LocalStatusList.Length == 1)
                {
                    if (options[0].IndexOf(source.LocalStatusList[0].ToString()) != -1)
                    {
                        return true;
                    }
                }
                return false;
            }
            return options[0].IndexOf(source.LocalStatusList[0].ToString()) != -1 && options[1].IndexOf(source.OnlineStatusList[0].ToString()) != -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
