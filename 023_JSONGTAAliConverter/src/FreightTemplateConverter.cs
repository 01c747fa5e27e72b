/*
 * Turns a freight template id into its display name for WPF bindings, with two entry points: a
 * multi-binding converter that receives the id and the template list together, and a single-value
 * converter that reads the list from the business-layer instance for the current shop. Both fall
 * back to a localized unknown label that carries the id, and neither converts back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Converter
{
    public class FreightTemplateConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than exactly two bound values with a boxed long first yields an empty
            // string, not the unknown label.
            if (values.Length == 2 && values[0] is long)
            {
                return Convert((long)values[0], values[1] as IEnumerable<AliFreightTemplate>);
            }
            return string.Empty;
        }

        /// <summary>
        /// A linear search that returns the Name of the first template with a matching ID. A null
        /// list or no match gives the unknown label; for example, an unfound id 42 formats as the
        /// label followed by (42).
        /// </summary>
        public static string Convert(long templateId, IEnumerable<AliFreightTemplate> datas)
        {
            if (datas != null)
            {
                foreach (var template in datas)
                {
                    if (template.ID == templateId)
                    {
                        return template.Name;
                    }
                }
            }
            return string.Format("{0}({1})", Lang.UnknownFreightTemplate, templateId);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class FreightTemplateConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The template list comes from the instance tied to AppContext.CurrentShop, so results
            // follow whichever shop is current when the conversion runs.
            var instance = FreightTemplateBLL.EnsureInstance(AppContext.CurrentShop);
            if (value != null)
            {
                if (instance.Datas != null)
                {
                    foreach (var template in instance.Datas)
                    {
                        // The unboxing cast requires value to be a boxed long; a boxed int or any
                        // other type throws here.
                        if (template.ID == (long)value)
                        {
                            return template.Name;
                        }
                    }
                }
                return string.Format("{0}({1})", Lang.UnknownFreightTemplate, (long)value);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
