/*
 * Turns a freight template ID into its display name by searching the current shop's freight
 * template list, obtained from FreightTemplateBLL.EnsureInstance. An ID with no match gets the
 * localized unknown-template label with the ID in parentheses, and a null value gives an empty
 * string.
 */
using JSON.GTA.Ali.BLL;
using System;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 运费模板转换器
    /// </summary>
    public class FreightTemplateConverter2 : IValueConverter
    {
        /// <summary>
        /// 转换器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var source = FreightTemplateBLL.EnsureInstance(AppContext.CurrentShop);
            if (value != null)
            {
                if (source.Datas != null)
                {
                    foreach (var item in source.Datas)
                    {
                        // The cast unboxes, so the bound value must be a boxed long; a boxed int
                        // or another numeric type throws InvalidCastException instead of matching.
                        if (item.ID == (long)value)
                        {
                            return item.Name;
                        }
                    }
                }

                // For example, ID 123 with no matching template, or with a null list, shows the
                // unknown label followed by "(123)".
                return $"{lang.UnknownFreightTemplate}({(long)value })";
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
