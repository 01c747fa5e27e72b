/*
 * Builds a new AliProduct from a TaoBaoProduct in one pass. Text fields are copied over, and the
 * subject also becomes a cleaned, length-capped keyword. The description is filtered, and images
 * and properties are copied only when present. Packaging, delivery and unit values are set to
 * fixed numbers, the Taobao link is recorded as the source, and the result is tagged with
 * FromShopType.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.TaoBao.Entity;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;


namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 淘宝产品到阿里巴巴产品的转换器
    /// </summary>
    public class TaobaoToAliConverter : BaseConverter
    {
        public override ICrossPlatform ConvertFrom(ICrossPlatform sourceProduct)
        {
            var aliProduct = new AliProduct();
            var taoBaoProduct = (sourceProduct as TaoBaoProduct);
            aliProduct.Subject = taoBaoProduct.Subject;
            aliProduct.SkuCode = taoBaoProduct.Tsc;
            aliProduct.Keyword = taoBaoProduct.Subject;
            // Removes every character that is not a word character or a space, so "Shoes, size
            // 40!" becomes "Shoes size 40".
            aliProduct.Keyword = new System.Text.RegularExpressions.Regex(@"[^\w ]").Replace(aliProduct.Keyword, "");
            // A keyword of 128 or more characters is cut to its first 128; a shorter one passes
            // unchanged.
            if (aliProduct.Keyword.Length >= 128)
            {
                aliProduct.Keyword = aliProduct.Keyword.Substring(0, 128);
            }
            aliProduct.CategoryName = taoBaoProduct.CategoryName;
            aliProduct.ProductPrice = Convert.ToDouble(taoBaoProduct.Price);
            aliProduct.Detail = taoBaoProduct.Descrption;
            aliProduct.Detail = FilterLinkOtherProduct(taoBaoProduct.Descrption);
            // The description is filtered in order: FilterLinkOtherProduct runs on the raw text,
            // then FilterContent runs on its result.
            aliProduct.Detail = FilterContent(aliProduct.Detail);
            if (taoBaoProduct.Images != null && taoBaoProduct.Images.Count > 0)
            {
                aliProduct.Images = AliProductImage.Create(taoBaoProduct.Images);
            }
            if (taoBaoProduct.Propertys != null && taoBaoProduct.Propertys.Count > 0)
            {
                int index = 0;
                List<AliProductCustomProperty> lst = new List<AliProductCustomProperty>();
                // Custom properties already on the product come first, each Taobao key-value pair
                // is appended as one entry, and the combined list is stored read-only.
                if (aliProduct.CustomPropertyList != null)
                {
                    lst.AddRange(aliProduct.CustomPropertyList);
                }
                foreach (var kv in taoBaoProduct.Propertys)
                {
                    var aliKV = new AliProductCustomProperty();
                    aliKV.Name = kv.Key;
                    aliKV.Value = kv.Value;
                    lst.Add(aliKV);
                    index++;
                }
                aliProduct.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(lst);
            }
            // Package size, gross weight, delivery time and unit are fixed values, not read from
            // the Taobao product.
            aliProduct.PackageHeight = 1;
            aliProduct.PackageLength = 1;
            aliProduct.PackageWidth = 1;
            aliProduct.GrossWeight = 1;
            aliProduct.DeliveryTime = 7;
            aliProduct.UnitID = 100000015;

            if (taoBaoProduct.Source != null)
            {
                // The single source entry gets a new Guid on each conversion, so converting the
                // same product twice gives different ids.
                aliProduct.SourceList = new AliProductSource[]{ 
                    new AliProductSource()
                    { 
                        Title = "淘宝", 
                        Uri = taoBaoProduct.Source.ToString(),
                        Id = Guid.NewGuid()
                    }
                };
            }

            // The integer from FromShopType is cast to the ShopType enum.
            aliProduct.FromShopType = (JSON.GTA.API.Contract.ShopType)FromShopType;
            return aliProduct;
        }

        /// <summary>
        /// The source shop type is 3 and the target is 1, as returned by these two properties.
        /// </summary>
        public override int FromShopType
        {
            get { return 3; }
        }

        public override int ToShopType
        {
            get { return 1; }
        }

    }
}
