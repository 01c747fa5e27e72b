/*
 * Turns a CNAlibabaProduct into a new AliProduct: it copies the subject into a cleaned,
 * length-capped keyword and scales the unit price. The detail HTML goes through the base-class
 * filters, and images and feature key/value pairs become Ali images and custom properties. Fixed
 * package, delivery and unit values are set, and the source URI is recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Plugins.CrossPlatform;
using JSON.GTA.Entity;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using JSON.GTA.Plugins;

namespace JSON.GTA.Ali.DataConverters
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.DHGate.Entity;

    using System.Collections.ObjectModel;

    public class CNAlibabaToAliConverter : BaseConverter,IProductConverter
    {
        public override ICrossPlatform ConvertFrom(ICrossPlatform sourceProduct)
        {
            AliProduct Product = new AliProduct();

            // The rest of the method reads from this cast, so the source must be a
            // CNAlibabaProduct.
            var Cn1688 = sourceProduct as JSON.GTA.CNAlibaba.Entity.CNAlibabaProduct;

            Product.Subject = Cn1688.Subject;
            Product.Keyword = Cn1688.Subject;
            // Removes every character that is neither a word character nor a space, so "Bag,
            // 2pcs!" becomes "Bag 2pcs".
            Product.Keyword = new Regex("[^\\w ]").Replace(Product.Keyword, "");
            // Caps the keyword at 128 characters; at exactly 128 the Substring call returns the
            // same text.
            if (Product.Keyword.Length >= 128)
            {
                Product.Keyword = Product.Keyword.Substring(0,128);
            }
            Product.CategoryName = Cn1688.postCategryName;
            // Scales the unit price by 0.16, so a unit price of 100 gives 16.
            Product.ProductPrice = Convert.ToDouble(Cn1688.UnitPrice)*0.16;
            Product.Detail = Cn1688.Details;
            // Link filtering runs on the raw details, and FilterContent then works on its output.
            Product.Detail = FilterLinkOtherProduct(Cn1688.Details);
            Product.Detail = FilterContent(Product.Detail);

            if (Cn1688.ProductImgages != null && Cn1688.ProductImgages.Length > 0)
            {
                Product.Images = AliProductImage.Create(Cn1688.ProductImgages);
            }

            if (Cn1688.ProductFeatureList != null && Cn1688.ProductFeatureList.Length > 0)
            {
   
                List<AliProductCustomProperty> list = new List<AliProductCustomProperty>();
                // Any properties already on the product stay ahead of the feature entries.
                if (Product.CustomPropertyList != null)
                {
                    list.AddRange(Product.CustomPropertyList);
                }

                int index = 0;
                AliProductCustomProperty ali_Prop;
                // Each feature pair becomes one custom property, keeping the source order.
                foreach (var item in Cn1688.ProductFeatureList)
                {

                    ali_Prop = new AliProductCustomProperty();
                    ali_Prop.Name = item.Key;
                    ali_Prop.Value=item.Value;

                    list.Add(ali_Prop);
                    index += 1;
                }
                Product.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(list);
            }

            // Package size, weight, delivery time and unit are fixed values, whatever the source
            // holds.
            Product.PackageHeight = 1;
            Product.PackageLength = 1;
            Product.PackageWidth = 1;
            Product.GrossWeight = 1;
            Product.DeliveryTime = 7;
            Product.UnitID = 100000015;

            List<AliProductSource> ListSource = new List<AliProductSource>();
            ListSource.Add(new AliProductSource()
            {
                Title = "阿里国际",
                Uri = Cn1688.Source.ToString(),
                Id = Guid.NewGuid(),

            });

            Product.SourceList = ListSource.ToArray();
            // Casts the FromShopType value 5 to ShopType.
            Product.FromShopType = (JSON.GTA.API.Contract.ShopType)FromShopType;
            return Product;
        }

        public override int FromShopType
        {
            get { return 5; }
        }

        public override int ToShopType
        {
            // ToShopType is 1.
            get { return 1; }
        }
    }
}
