/*
 * Tells whether a Template can move within its ObservableCollection. Parameter "0" disables the
 * first item and "1" disables the last; any other parameter leaves the item enabled. The binding
 * must supply the item first and the collection second.
 */
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.GTA.DetailsTemplate;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 互转
    /// </summary>
    public class DetailTemplateIsEnabledConvert : IMultiValueConverter
    {
        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The "as" casts give null for wrong types, and a null collection would make IndexOf
            // throw.
            Template values0 = values[0] as Template;
            var values1 = values[1] as ObservableCollection<Template>;
            if (parameter.ToString() == "0")
            {
                // False only when the item is at index 0. An item missing from the collection has
                // index -1 and stays enabled.
                return values1.IndexOf(values0) != 0;
            }
            if (parameter.ToString() == "1")
            {
                // In a collection of 3 the last index is 2, so an item at index 2 gives false.
                return values1.IndexOf(values0) != values1.Count() - 1;
            }
            // Any parameter other than "0" or "1" always enables the item.
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
