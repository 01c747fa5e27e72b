/*
 * Helpers for attribute values and SKU prices. They build attribute paths, rebind old SKU prices
 * to a new property list, and turn SKU codes into templates and back. GetSkuCodeRegular turns a
 * code into a template by putting "[DisplayName]" where a value name appears. GetSkuCode fills
 * each placeholder with that value's name, spaces removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.Controls
{
    public static class ProductAttributeHelper
    {
        /// <summary>
        /// Walks up from the value to the root, inserting each (attribute Id, value Id) pair at the
        /// front, so the root comes first. Every value on the way must have a ParentAttribute.
        /// </summary>
        public static List<KeyValuePair<long, long>> GetPathList(this AliProductAttributeValue2 value)
        {
            var list = new List<KeyValuePair<long, long>>();
            var temp = value;
            while (temp != null)
            {
                var attribute = temp.ParentAttribute;
                list.Insert(0, new KeyValuePair<long, long>(attribute.Id, temp.Id));
                temp = attribute.ParentAttributeValue;
            }
            return list;
        }

        /// <summary>
        /// Matches each old property by AttrId and AttrValueId against the new list. Unmatched ones
        /// are dropped, so a price can end up with fewer properties. Stock, price and code are
        /// copied as they are.
        /// </summary>
        public static ReadOnlyCollection<AliProductSkuPrice> GetOldSkuPriceList(ReadOnlyCollection<AliProductSkuPrice> oldSkuPriceList, List<AliProductSkuProperty> skuPropertyList)
        {
            var skuPriceList = new List<AliProductSkuPrice>();
            foreach (var skuPrice in oldSkuPriceList)
            {
                var skuPriceSkuPropertyList = new List<AliProductSkuProperty>();
                foreach (var skuProperty in skuPrice.SkuPropertyList)
                {
                    var item = skuPropertyList.FirstOrDefault(m => m.AttrId == skuProperty.AttrId && m.AttrValueId == skuProperty.AttrValueId);
                    if (item != null)
                        skuPriceSkuPropertyList.Add(item);
                }
                skuPriceList.Add(new AliProductSkuPrice(skuPriceSkuPropertyList)
                {
                    IpmSkuStock = skuPrice.IpmSkuStock,
                    SkuPrice = skuPrice.SkuPrice,
                    SkuCode = skuPrice.SkuCode
                });
            }
            return skuPriceList.AsReadOnly();
        }

        /// <summary>
        /// Example: "[Color]-[Size]" with Red and XL gives "Red-XL". A custom value is used before
        /// NameEn. Placeholders with no property are left as they are.
        /// </summary>
        public static string GetSkuCode(AliProductSkuPrice skuPrice, string Regular)
        {
            if (!string.IsNullOrWhiteSpace(Regular))
                return skuPrice.SkuPropertyList.Aggregate(Regular, (current, item) => current.Replace("[" + ((AliProductAttribute2)item.Attr).DisplayName + "]", !string.IsNullOrWhiteSpace(item.CustomAttrValue) ? item.CustomAttrValue.Replace(" ", "") : item.AttrValue.Names.NameEn.Replace(" ", "")));
            return "";
        }

        /// <summary>
        /// Matches the name at the start, the end or the middle of the code, but only next to a
        /// character that is not an uppercase letter. So "Red-XL" matches "Red", while a code that
        /// is exactly the name matches nothing. The pattern is set only when it matches.
        /// </summary>
        private static bool ChekcAttrName(string skuCode, string nameEn, ref string regex)
        {
            nameEn = nameEn.Replace(" ", "");
            if (!string.IsNullOrWhiteSpace(nameEn))
            {
                var tempRegex = string.Concat("^", nameEn, @"(?=[^A-Z])|(?<=[^A-Z])", nameEn, @"$|(?<=[^A-Z])", nameEn, "(?=[^A-Z])");
                if (Regex.Matches(skuCode, tempRegex).Count > 0)
                {
                    regex = tempRegex;
                    return true;
                }
            }
            return false;
        }
        public static string GetSkuCodeRegular(AliProductSkuPrice skuPrice)
        {
            var result = skuPrice.SkuCode;
            if (!string.IsNullOrWhiteSpace(result))
            {
                foreach (var skuProperty in skuPrice.SkuPropertyList)
                {
                    var regex = "";
                    // The custom value is tried first, and NameEn only when it is blank or not
                    // found. For "Red-XL" with Color=Red and Size=XL, this gives "[Color]-XL" and
                    // then "[Color]-[Size]".
                    if (string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue) || !ChekcAttrName(result, skuProperty.CustomAttrValue, ref regex))
                    {
                        ChekcAttrName(result, skuProperty.AttrValue.Names.NameEn, ref regex);
                    }
                    if (regex != "" && Regex.Matches(result, regex).Count > 0)
                    {
                        result = Regex.Replace(result, regex, "[" + ((AliProductAttribute2)skuProperty.Attr).DisplayName + "]");
                    }
                }
            }
            return result;
        }
    }
}
