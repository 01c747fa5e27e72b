/*
 * Narrows attribute name recommendations to those usable for variation pictures: entries with a
 * name whose validation rules are absent or do not mark VariationPicture as Disabled. A null or
 * non-array input yields null; converting back throws.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.Windows.Data;
using System.Linq;

namespace JSON.GTA.Ebay.Converter
{
    /// <summary>
    /// 取得已选择图片属性的集合
    /// </summary>
    internal class SelectPictureAttr : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EbayNameRecommendationType[] list = value as EbayNameRecommendationType[];
            if (list != null)
            {
                // The result is a lazily evaluated sequence, so the filter runs again each time
                // the binding target enumerates it.
                return list.Where(v => v.Name != null && (v.ValidationRules == null || v.ValidationRules.VariationPicture != CustomCode_Disabled_Enabled_Required.Disabled));
            }
            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
