/*
 * Shows the SKUs of an item's variations as one semicolon-separated string; converting back
 * throws.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Linq;

namespace JSON.GTA.Ebay.Converter
{
    /// <summary>
    /// 变参Sku转换器.
    /// </summary>
    internal class VariationSkuConverter : IValueConverter
    {
        /// <summary>
        /// Blank SKUs are skipped, and an empty string is returned both for no variations and for
        /// variations with no SKU. Example: SKUs "A1", " " and "B2" give "A1;B2".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var variations = value as EbayItemVariation[];
            if (variations == null || variations.Length < 1)
            {
                return "";
            }
            List<string> roleList = new List<string>();

            for (int i = 0; i < variations.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(variations[i].SKU))
                {
                    roleList.Add(variations[i].SKU);
                }
            }
            if (roleList.Count < 1)
            {
                return "";
            }
            return string.Join(";",roleList.ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
