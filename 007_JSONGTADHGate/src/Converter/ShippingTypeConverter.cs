/*
 * Shows shipping type ids as their descriptions from ShippingTypeBLL.Instance.Datas, matching ids
 * without regard to case. A comma-separated list is handled one id at a time, while a single id
 * has a fallback to the raw value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.DHGate.BLL;

namespace JSON.GTA.DHGate.Converter
{
    internal class ShippingTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value as string;
            // The as-cast turns non-string values into null, and null skips the split and goes to
            // the single-id branch.
            var shippingTypes = val?.Split(',');
            // Only text that splits into two or more parts takes the list path; a plain id without
            // commas goes to the else branch.
            if (shippingTypes != null && shippingTypes.Length > 1)
            {
                var message = new List<string>();
                foreach (var item in shippingTypes)
                {
                    var shippingType =
                        ShippingTypeBLL.Instance.Datas.FirstOrDefault(d =>
                                                                      string.Compare(d.ShippingTypeId,
                                                                          item,
                                                                          true) == 0);
                    // Ids that are not found are silently dropped: for "A,X" where only A is
                    // known, the result is A's text alone.
                    if (shippingType != null)
                    {
                        message.Add(shippingType.ToString());
                    }
                }
                // In this branch the method returns even when nothing matched, which gives an
                // empty string rather than the original text.
                return string.Join(",", message);
            }
            else
            {
                var shippingType =
                    ShippingTypeBLL.Instance.Datas.FirstOrDefault(d =>
                                                                  string.Compare(d.ShippingTypeId,
                                                                      val,
                                                                      true) == 0);
                if (shippingType != null)
                {
                    return shippingType.ToString();
                }
            }

            // Reached only from the single-id branch when the lookup fails, so the bound value is
            // shown as it came in.
            return value;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
