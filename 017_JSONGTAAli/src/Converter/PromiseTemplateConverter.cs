/*
 * Maps an online promise template ID to the template name from the current shop's promise template
 * list. It works only for Ali shops.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using System;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 承诺模板转换器
    /// </summary>
    public class PromiseTemplateConverter : IValueConverter
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed long counts, and only for Ali shops. Every other case returns an empty
            // string.
            if (value is long && AppContext.CurrentShop.ShopType == ShopType.Ali)
            {
                var source = PromiseTemplateBLL.EnsureInstance(AppContext.CurrentShop);
                if (source.Datas != null)
                {
                    // Matches on OnineID, not a local ID, and takes the first match.
                    var model = source.Datas.FirstOrDefault(m => m.OnineID == (long)value);
                    // An ID with no matching template gives null rather than an empty string.
                    return model?.Name;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
