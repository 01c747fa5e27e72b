/*
 * Two-way bridge for a multi-select list. Values pass to the view unchanged. On the way back, any
 * enumerable is filtered to its AliProductAttributeValue2 items as an array, and anything else
 * becomes null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 多选列表的选中项（object[]）写回属性的 SelectedItems（AliProductAttributeValue2[]）
    /// </summary>
    public class AttributeValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = value as IEnumerable;
            return items == null ? null : items.OfType<AliProductAttributeValue2>().ToArray();
        }
    }
}
