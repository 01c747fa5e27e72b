/*
 * Converts products between the product library's PMSProduct and platform products. ToPMS accepts
 * any IPlatformProduct but maps only AliProduct (through its own ConvertToPMS) and WishProduct
 * (field by field). For anything else it returns null, so callers can filter. Convert dispatches
 * on the target ShopType; only Wish is handled, and any other type throws NotSupportedException.
 * In the Wish mappings, null collections are treated as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using AliProduct = JSON.GTA.Ali.Entity.AliProduct;

namespace JSON.GTA.PMS.ProductConvert
{
    /// <summary>
    /// 产品库（PMS）的产品与平台产品之间的转换
    /// </summary>
    public static class ProductConvert
    {
        /// <summary>
        /// 平台产品转为产品库的产品（速卖通产品自带 ConvertToPMS；Wish 产品按字段）；其它平台为 null
        /// </summary>
        public static PMSProduct ToPMS(IPlatformProduct product)
        {
            var ali = product as AliProduct;
            if (ali != null)
                return ali.ConvertToPMS();
            var wish = product as WishProduct;
            if (wish != null)
            {
                // A null Variants is treated as empty, which makes Price null and PriceSkuList
                // empty below.
                var variants = wish.Variants ?? new WishProductVariants[0];
                // Images lists the main image first, then the extra images, dropping null entries
                // and empty URIs. Price is the lowest price among variants that have one; for
                // example, variants at 5.0, null and 3.5 give 3.5, and it is null when none has a
                // price. Each SKU keeps only the non-empty values of Color and Size, in that
                // order, as its properties. A variant without a price gets 0.
                return new PMSProduct
                {
                    ProductIdentity = wish.ProductIdentity,
                    OnlineProductId = wish.ProductID,
                    ImportSoure = ShopType.Wish,
                    Subject = wish.Name,
                    Detail = wish.Description,
                    Images = new[] { wish.MainImage }.Concat(wish.ExtraImage ?? new WishProductImage[0]).Where(i => i != null && !string.IsNullOrEmpty(i.ImageUri)).Select(i => i.ImageUri).ToArray(),
                    CategoryId = wish.CategoryId.ToString(),
                    CategoryNameEn = wish.CategoryName,
                    Price = variants.Where(v => v.Price.HasValue).Select(v => (decimal?)v.Price.Value).Min(),
                    Currency = wish.Currency,
                    CagegoryProperty = (wish.Attributes ?? new WishAttribute[0]).Select(a => new PMSProductProperty { PropertyName = a.AttributeName, PropertyValueName = string.Join(",", a.AttributeValues ?? new string[0]) }).ToList(),
                    PriceSkuList = variants.Select(v => new PMSSkuPriceProperty
                    {
                        Price = (decimal)v.Price.GetValueOrDefault(),
                        Stock = v.Inventory,
                        StoreCode = v.SKU,
                        SkuPropertyList = new[] { new { Name = "Color", Value = v.Color }, new { Name = "Size", Value = v.Size } }
                            .Where(p => !string.IsNullOrEmpty(p.Value))
                            .Select(p => new PMSProductProperty { PropertyName = p.Name, PropertyValueName = p.Value }).ToList()
                    }).ToList()
                };
            }
            return null;
        }

        /// <summary>
        /// 产品库的产品转为目标平台的产品（Wish：WishProduct，每个 SKU 一个变体，第一个 SKU 属性为颜色，其余合为尺寸）
        /// </summary>
        public static object Convert(PMSProduct product, ShopType toShopType)
        {
            switch (toShopType)
            {
                case ShopType.Wish:
                    return ToWish(product);
            }
            // Reached for every ShopType other than Wish; the message is the enum name.
            throw new NotSupportedException(toShopType.ToString());
        }

        private static WishProduct ToWish(PMSProduct source)
        {
            // Blank image strings are dropped first, so the first non-blank one becomes the main
            // image and the rest become extra images. With none left, MainImage is null.
            string[] images = (source.Images ?? new string[0]).Where(i => !string.IsNullOrWhiteSpace(i)).ToArray();
            var product = new WishProduct
            {
                ProductIdentity = source.ProductIdentity,
                ImportSoure = source.ImportSoure,
                IsImport = true,
                Name = source.Subject,
                Description = source.Detail,
                MainImage = images.Length > 0 ? WishProductImage.Create(images[0]) : null,
                ExtraImage = WishProductImage.Create(images.Skip(1)),
                Currency = source.Currency,
            };
            var variants = new List<WishProductVariants>();
            // Each PMS SKU becomes one variant. The first property value becomes Color, and the
            // remaining values are joined with commas into Size. For example, Red, XL, Cotton give
            // Color "Red" and Size "XL,Cotton". With one property, Size is an empty string; with
            // none, Color is null.
            foreach (PMSSkuPriceProperty sku in source.PriceSkuList ?? new List<PMSSkuPriceProperty>())
            {
                var properties = sku.SkuPropertyList ?? new List<PMSProductProperty>();
                variants.Add(new WishProductVariants(product)
                {
                    SKU = sku.StoreCode,
                    Price = (double)sku.Price,
                    Inventory = sku.Stock,
                    Color = properties.Select(p => p.PropertyValueName).FirstOrDefault(),
                    Size = string.Join(",", properties.Skip(1).Select(p => p.PropertyValueName)),
                });
            }
            // Without SKUs, a single variant carrying only the product-level price is added, so
            // the Wish product always has at least one variant.
            if (variants.Count == 0)
            {
                variants.Add(new WishProductVariants(product) { Price = source.Price.HasValue ? (double?)(double)source.Price.Value : null });
            }
            product.Variants = variants.ToArray();
            return product;
        }
    }
}
