/*
 * Acts as a WPF value converter: from a bound collection of product attributes it returns the
 * value of the first attribute named "Color", or null when the input is not that collection type
 * or holds no such attribute.
 */
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Wish.Converter
{
    /// <summary>
    /// 产品属性值转换器
    /// </summary>
    public class ProductAttrToConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var attrs = value as ObservableCollection<JSON.GTA.Wish.Entity.ProductAttribute>;
            if (null == attrs)
            {
                return null;
            }
            // The name match is exact and case-sensitive, so an attribute named "color" is not
            // found, and only the first match counts.
            var colorAttr = attrs.ToArray().FirstOrDefault(a => a.AttrName == "Color");
            if (null != colorAttr)
            {
                  return colorAttr.AttrValue;
            }
            return null;
        }

        /// <summary>
        /// Only one-way bindings work, because converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
