/*
 * Turns an array of value recommendations into the value a binding shows: the Value of the first
 * entry flagged IsSelect, or null when the input is null, empty, not such an array, or has no
 * selected entry. Converting back is not supported.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ebay.Converter
{
    /// <summary>
    /// 美国eBay上架 属性值转换器
    /// </summary>
    public class AttributeValueConverter : IValueConverter
    {
        /// <summary>
        /// 转换成属性值
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EbayValueRecommendationType[] recommendations = value as EbayValueRecommendationType[];
            if (recommendations != null && recommendations.Length > 0)
            {
                EbayValueRecommendationType selectValue = recommendations.FirstOrDefault(val =>
                {
                    return val.IsSelect;
                });
                if (selectValue != null)
                {
                    return selectValue.Value;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
