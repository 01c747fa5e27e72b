/*
 * Lists the distinct colour or size values a product's variants already use, skipping blank ones,
 * for the product editor.
 */
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 产品编辑的公用方法
    /// </summary>
    public static class CommonMethods
    {
        /// <summary>
        /// 产品的变体已用的属性值：attrName 为 颜色 时取 Color，否则（尺码）取 Size；不重复（不分大小写），按出现的先后
        /// </summary>
        public static string[] GetSelectedAttrValue(WishProduct product, string attrName)
        {
            if (product == null || product.Variants == null)
                return new string[0];
            // Any attrName other than exactly 颜色 reads Size; Distinct keeps the first spelling, so
            // Red, red, Blue gives Red, Blue.
            return product.Variants
                .Select(v => attrName == "颜色" ? v.Color : v.Size)
                .Where(v => !string.IsNullOrWhiteSpace(v))
                .Distinct(System.StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }
    }
}
