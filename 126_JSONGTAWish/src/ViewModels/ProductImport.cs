/*
 * Imports products into a Wish shop's local store, from PMS products or from captured products.
 * ImportProduct either converts and saves each product directly, or opens a single or batch import
 * dialog on the UI thread and then pairs the newest local records with the inputs. Both paths
 * return a map from each input's product key to its saved local identity. Products from another
 * platform go through MappingManager, which calls GetProperty for a category's target attributes,
 * and SetProductAttr then rebuilds variants, variant images and category attributes from that
 * mapping. All saving, category lookups and currency settings go through the one ProductBLL bound
 * to the shop given to the constructor.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.CaptureData;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.CaptureData.AIMapping;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.PMS.IConvert;
using JSON.GTA.PMS.ProductConvert;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// Implements IProductManagerPMS for Wish. Each instance works only against the shop passed to
    /// its constructor.
    /// </summary>
    public class ProductImport : IProductManagerPMS
    {
        /// <summary>
        /// Created from the constructor's shop. Its CurrentShop supplies the target currency, its
        /// Datas list is read after dialog imports, and its ProductCategoryBLL supplies category
        /// attributes.
        /// </summary>
        private ProductBLL _productBLL;

        public ProductImport(OnlineShop currentShop)
        {
            _productBLL = ProductBLL.CreateInstances(currentShop);
        }

        /// <summary>
        /// Returns a dictionary keyed by OnlineProductId, or by ProductIdentity when that is blank,
        /// whose value is the local ProductIdentity. Any exception is caught and shown, and the
        /// entries gathered so far are returned, so a cancelled or failed import yields a partial
        /// or empty map instead of throwing.
        /// </summary>
        public Dictionary<string, string> ImportProduct(PMSProduct[] products, OnlineShop sourceShop, bool isDirectImport = false, params OnlineShop[] toShops)
        {
            // Holds the converted products to save in the direct path. GetOrAdd keeps the first
            // product for a duplicate key and drops the later ones.
            var productIds = new ConcurrentDictionary<string, WishProduct>();
            var result = new ConcurrentDictionary<string, string>();
            // The capture products are converted up front for both paths. The direct path indexes
            // them by the same position as products.
            var captureProducts = _productBLL.ProductConvers(products, sourceShop);
            try
            {
                if (isDirectImport)
                {
                    for (int i = 0; i < products.Length; i++)
                    {
                        // Key choice: OnlineProductId when present, otherwise ProductIdentity,
                        // otherwise a 32-character dashless GUID. Products with no id therefore
                        // never collide with each other.
                        var key = string.IsNullOrWhiteSpace(products[i].OnlineProductId) ? products[i].ProductIdentity : products[i].OnlineProductId;
                        if (string.IsNullOrWhiteSpace(key))
                            key = Guid.NewGuid().ToString().Replace("-", "").Trim();
                        WishProduct product = ProductConvert.Convert(products[i], ShopType.Wish) as WishProduct;

                        // Mapping runs only when the source shop's type differs from the first
                        // target shop's type. A product from a shop of the same type keeps its
                        // converted variants and attributes unchanged.
                        if (sourceShop.ShopType != toShops.FirstOrDefault().ShopType)
                        {
                            var captureProduct = captureProducts[i];
                            // MappingManager calls GetProperty back with a category id to get that
                            // category's target attributes. The mapping it returns drives
                            // SetProductAttr.
                            var mapping = MappingManager.GetMapping(new MappingModel()
                            {
                                SourceProductInfo = captureProduct,
                                TargetSite = ShopSite.Wish,
                                TargePlatFormType = PlatFormType.Wish,
                                GetTargetProperties = GetProperty,
                            });
                            product.CaptureMappingInfo = mapping;
                            SetProductAttr(product, mapping, _productBLL);
                        }

                        // Source prices are treated as USD and converted to the current shop's
                        // currency, rounded to two decimals. For example, 10 USD at a rate of 7.1
                        // becomes 71.00.
                        if (product.Variants.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var sku in product.Variants)
                            {
                                if (sku.Price.HasValue)
                                {
                                    sku.Price = Math.Round(RateHelper.Current.GetRateConverPrice(sku.Price.Value, "USD", _productBLL.CurrentShop.Currency), 2);
                                }
                            }
                        }

                        if (product != null)
                        {
                            productIds.GetOrAdd(key, product);
                        }
                    }
                }
                else
                {
                    // Dialog path: the dialogs themselves create the local records. This method
                    // only reports which local identities they produced.
                    bool IsShowDialog = false;
                    if (captureProducts != null && captureProducts.Any() && captureProducts.Length == 1)
                    {
                        // The dialog is built and shown through the application dispatcher, so
                        // ImportProduct can be called from a worker thread. Invoke blocks until
                        // the dialog closes.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            CollectASingle single = new CollectASingle(captureProducts[0], toShops[0]);
                            IsShowDialog = single.ShowDialog() == true;
                        }));
                        if (!IsShowDialog)
                        {
                            // A cancelled single-product dialog throws here. The catch below shows
                            // the message and returns an empty map.
                            throw new Exception("导入失败");
                        }
                    }
                    else
                    {
                        // With several capture products the batch template dialog is used. Its
                        // result is not checked, so the mapping loop below runs even if it was
                        // cancelled.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            BatchImportSelectTemplate emplate = new BatchImportSelectTemplate(captureProducts, toShops[0]);
                            IsShowDialog = emplate.ShowDialog() == true;
                        }));
                    }
                    // Assumes the dialog appended one record per input to Datas, in input order,
                    // so the last `length` records line up with products. For example, with Count
                    // 10 and 3 products, inputs 0, 1 and 2 map to Datas[7], Datas[8] and Datas[9].
                    var idx = _productBLL.Datas.Count;
                    var length = products.Length;
                    for (int i = 0; i < length; i++)
                    {
                        string identity = string.Empty;
                        // A negative index means Datas holds fewer records than inputs. That input
                        // gets no identity and is left out of the result.
                        if (idx - length + i >= 0)
                        {
                            identity = idx == 0 ? null : _productBLL.Datas[idx - length + i].ProductIdentity;
                        }
                        var productIDKey = string.IsNullOrWhiteSpace(products[i].OnlineProductId) ? products[i].ProductIdentity : products[i].OnlineProductId;
                        if (!string.IsNullOrWhiteSpace(productIDKey) && !string.IsNullOrWhiteSpace(identity))
                        {
                            result.GetOrAdd(productIDKey, identity);
                        }
                    }
                    return result.ToDictionary(k => k.Key, k => k.Value);
                }
                // Only the direct path reaches this point, because the dialog path has already
                // returned.
                int successfully = 0, error = 0;
                int count = productIds.Count;
                if (productIds.IsEmptyAndGreaterThanZero())
                {
                    foreach (var p in productIds)
                    {
                        // Each product is marked Native before saving. Only a successful save adds
                        // its key and local ProductIdentity to the result.
                        p.Value.ProductLocaStatus = WSProductLocalStatus.Native;
                        if (_productBLL.SaveProduct(p.Value))
                        {
                            successfully++;
                            result.GetOrAdd(p.Key, p.Value.ProductIdentity);
                        }
                        else
                            error++;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowMessage();
            }
            return result.ToDictionary(k => k.Key, k => k.Value);
        }

        /// <summary>
        /// 根据分类ID获取目标属性的方法
        /// </summary>
        /// <param name="categoryId">目标分类的ID</param>
        /// <returns></returns>
        private TargetPropertyInfo GetProperty(string categoryId)
        {
            // long.Parse throws on a non-numeric or empty category id. Whatever catch surrounds
            // the calling mapping code is the one that handles it.
            return GetPropertyConvert(_productBLL.ProductCategoryBLL.GetCategoryAttrs(long.Parse(categoryId)));
        }

        /// <summary>
        /// Turns category attributes into the shape MappingManager expects. Each attribute becomes
        /// a named target whose allowed values are its Children. An attribute without children gets
        /// an empty value list, not null. SkuProperty is always an empty list.
        /// </summary>
        public static TargetPropertyInfo GetPropertyConvert(ProductAttr[] targetProperties)
        {
            var properInfo = new List<CaptureAttrMapping>();
            foreach (var p in targetProperties)
            {
                CaptureAttrMapping model = new CaptureAttrMapping { TargeAttrName = p.Name };
                var childe = new List<CaptureAttrValueMapping>();
                if (p.Children.IsEmptyAndGreaterThanZero())
                {
                    foreach (var c in p.Children)
                    {
                        childe.Add(new CaptureAttrValueMapping()
                        {
                            TargeAttrValueName = c,
                        });
                    }
                }
                model.CaptureAttrValueMappings = childe;
                properInfo.Add(model);
            }
            return new TargetPropertyInfo()
            {
                AttrProperty = properInfo,
                SkuProperty = new List<CaptureAttrMapping>(),
            };
        }

        /// <summary>
        /// Rebuilds product.Variants from the mapped source product's SKU properties and price
        /// list, links variant images into ExtraImage, and fills category attributes when the
        /// mapping chose a category. Any earlier Variants are replaced whenever the source has SKU
        /// properties.
        /// </summary>
        public static void SetProductAttr(WishProduct product, MappingModel mapping, ProductBLL productBLL)
        {
            // Each entry is one variant dimension: index 0 holds colours and index 1 holds
            // combined size strings.
            List<string[]> skuArray = new List<string[]>();
            if (mapping.SourceProductInfo.FilterSkuPropertys.IsEmptyAndGreaterThanZero())
            {
                // Takes the first SKU entry's first property that has an image. Its property name
                // picks the colour dimension, because image-bearing values identify variants
                // visually.
                var first = mapping.SourceProductInfo?.PriceSkuList?.Select(s => s.SkuPropertyList?.FirstOrDefault(p => !p.AttrValueImage.IsEmpty())).FirstOrDefault();
                ProductProperty colorProperty = null;
                if (first != null)
                {
                    colorProperty = mapping.SourceProductInfo.FilterSkuPropertys.FirstOrDefault(o => o.PropertyName == first.PropertyName);
                }
                else
                {
                    // With no imaged property, the fallback is the first property whose name
                    // contains 颜色, and after that simply the first filtered property.
                    colorProperty = mapping.SourceProductInfo.FilterSkuPropertys.FirstOrDefault(o => o.PropertyName.Contains("颜色"));
                }
                if (colorProperty == null)
                {
                    colorProperty = mapping.SourceProductInfo.FilterSkuPropertys.FirstOrDefault();
                }
                // Property values are stored comma-separated. For example, "Red,Blue" gives two
                // colour values.
                var colors = colorProperty.PropertyValueName.Split(',');
                skuArray.Add(colors);
                List<ProductProperty> SizeProperty = new List<ProductProperty>();
                foreach (var property in mapping.SourceProductInfo.FilterSkuPropertys)
                {
                    if (property != colorProperty)
                    {
                        SizeProperty.Add(property);
                    }
                }
                // All remaining properties are merged into one size dimension. For each
                // combination, one value per property is joined with commas. For example, Size
                // "S,M" and Fit "Slim" give "S,Slim" and "M,Slim".
                if (SizeProperty.IsEmptyAndGreaterThanZero())
                {
                    List<string> sizes = new List<string>();
                    List<List<int>> ls = new List<List<int>>();
                    foreach (var ppt in SizeProperty)
                    {
                        // Each property contributes the index list that CaptureBLL.Conversion
                        // builds from its value count. AllCombinationsOf then yields items holding
                        // one index per property, in the order of SizeProperty.
                        ls.Add(CaptureBLL.Conversion(ppt.PropertyValueName.Split(',').Count()));
                    }
                    foreach (var item in CaptureBLL.AllCombinationsOf(ls))
                    {
                        List<string> vs = new List<string>();
                        for (int d = 0; d < ls.Count; d++)
                        {
                            var value = item[d];
                            vs.Add(SizeProperty[d].PropertyValueName.Split(',')[value]);
                        }
                        sizes.Add(string.Join(",", vs));
                    }
                    skuArray.Add(sizes.ToArray());
                }
            }

            // Builds one variant per combination across the colour and size dimensions. For
            // example, 2 colours and 2 size strings give 4 variants.
            if (skuArray.IsEmptyAndGreaterThanZero())
            {
                List<List<int>> ls = new List<List<int>>();
                foreach (var item in skuArray)
                {
                    ls.Add(CaptureBLL.Conversion(item.Count()));
                }
                var skus = new List<WishProductVariants>();
                foreach (var item in CaptureBLL.AllCombinationsOf(ls))
                {
                    List<string> asd = new List<string>();
                    WishProductVariants skuprice = new WishProductVariants(product);
                    for (int d = 0; d < ls.Count; d++)
                    {
                        var value = item[d];
                        var skuname = skuArray[d][value];
                        // Only the first two dimensions are assigned, to Color and Size.
                        // SetProductAttr never builds more than two.
                        switch (d)
                        {
                            case 0:
                                skuprice.Color = skuname;
                                break;
                            case 1:
                                skuprice.Size = skuname;
                                break;
                        }
                        // Size strings hold several values, so they are split back into single
                        // values. asd then collects every value this variant is made of, for
                        // matching against price entries.
                        if (!string.IsNullOrWhiteSpace(skuname))
                            foreach (var k in skuname.Split(','))
                            {
                                asd.Add(k);
                                // Takes the image of the price entry that first contains this
                                // value. A later value with an image overwrites an earlier one.
                                var image = mapping.SourceProductInfo.PriceSkuList.FirstOrDefault(p => p.SkuPropertyList.Contains(i => i.PropertyValueName == k)).SkuPropertyList.FirstOrDefault(i => i.PropertyValueName == k).AttrValueImage;
                                if (!string.IsNullOrWhiteSpace(image))
                                {
                                    skuprice.MainImage = new ProductImageModel
                                    {
                                        ImageUri = image
                                    };
                                }
                            }
                    }
                    if (mapping.SourceProductInfo.PriceSkuList != null)
                        foreach (var mile in mapping.SourceProductInfo.PriceSkuList)
                        {
                            // A price entry matches only when it has the same number of properties
                            // as collected values and each of its values is among them. For
                            // example, {Red, S, Slim} matches an entry Red/S/Slim but not one for
                            // Red/S alone.
                            if (asd.Count() == mile.SkuPropertyList.Length)
                            {
                                bool isEnsure = true;
                                foreach (var sku in mile.SkuPropertyList)
                                {
                                    if (!asd.Contains(sku.PropertyValueName))
                                    {
                                        isEnsure = false;
                                        break;
                                    }
                                }
                                if (isEnsure)
                                {
                                    // A zero Price falls back to ActivityPrice. Stock goes into
                                    // the first inventory slot, and StoreCode becomes the variant
                                    // SKU.
                                    skuprice.Price = mile.Price == 0 ? mile.ActivityPrice : mile.Price;
                                    skuprice.Inventories[0].Inventory = mile.Stock;
                                    skuprice.SKU = mile.StoreCode;
                                    // A matched entry always replaces MainImage, even when none of
                                    // its properties has an image, which leaves ImageUri null.
                                    skuprice.MainImage = new ProductImageModel
                                    {
                                        ImageUri = mile.SkuPropertyList.FirstOrDefault(o => !string.IsNullOrWhiteSpace(o?.AttrValueImage))?.AttrValueImage
                                    };
                                }
                            }
                        }
                    // Each variant image is kept in ExtraImage. The variant's SKU is added to that
                    // image's VariationSkus once, and a new image entry is created when none has
                    // that URI.
                    if (!string.IsNullOrWhiteSpace(skuprice.MainImage?.ImageUri))
                    {
                        var ImageUris = new List<WishProductImage>();
                        if (product.ExtraImage.IsEmptyAndGreaterThanZero())
                        {
                            ImageUris.AddRange(product.ExtraImage);
                        }
                        var p = ImageUris.FirstOrDefault(o => o.ImageUri == skuprice.MainImage?.ImageUri);
                        if (p == null)
                        {
                            p = WishProductImage.Create(skuprice.MainImage?.ImageUri);
                            ImageUris.Add(p);
                        }
                        var imgs = new List<string>();
                        if (p.VariationSkus.IsEmptyAndGreaterThanZero())
                        {
                            imgs.AddRange(p.VariationSkus);
                        }
                        if (!imgs.Contains(o => o == skuprice.SKU))
                        {
                            imgs.Add(skuprice.SKU);
                        }
                        p.VariationSkus = imgs;
                        // ExtraImage is reassigned on every pass, so images and SKU links from
                        // earlier variants carry over to later ones.
                        product.ExtraImage = ImageUris.ToArray();
                    }

                    skus.Add(skuprice);
                }
                product.Variants = skus.ToArray();
            }
            // A null category id fails this comparison, so .Value below is only read when a
            // category was mapped.
            if (mapping.TargeCategoryId > 0)
            {
                var targetAttrs = productBLL.ProductCategoryBLL.GetCategoryAttrs(mapping.TargeCategoryId.Value);
                var productAttrs = new List<WishAttribute>();
                // Attributes are replaced only when the category has attributes and mappings
                // exist. Otherwise the product's existing Attributes stay as they are.
                if (targetAttrs != null && targetAttrs.Any() && mapping.CaptureAttrMappings.IsEmptyAndGreaterThanZero())
                {
                    foreach (var a in targetAttrs)
                    {
                        var attrMapping = mapping.CaptureAttrMappings.FirstOrDefault(t => t.TargeAttrName == a.Name);
                        if (attrMapping != null)
                        {
                            switch (a.InputType)
                            {
                                case AttributeInputType.None:
                                    continue;
                                // Free-text attributes take the source attribute's raw values
                                // joined with commas into one value, because no target value list
                                // applies.
                                case AttributeInputType.Input:
                                    var sourceAttr = mapping.CaptureSourceAttr.FirstOrDefault(s => s.SourceAttrName == attrMapping.SourceAttrName);
                                    if (sourceAttr?.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero() != true)
                                        continue;
                                    productAttrs.Add(new WishAttribute()
                                    {
                                        AttributeName = a.Name,
                                        AttributeValues = new[] { string.Join(",", sourceAttr.CaptureAttrValueMappings?.Select(s => s.SourceAttrValueName)) }
                                    });
                                    continue;
                                // Single-select mappings add one attribute entry per non-empty
                                // target value. Several mapped values therefore produce repeated
                                // entries with the same name.
                                case AttributeInputType.Select:
                                    if (attrMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero() != true)
                                        continue;
                                    foreach (var attrValue in attrMapping.CaptureAttrValueMappings)
                                    {
                                        if (!attrValue.TargeAttrValueName.IsEmpty())
                                        {
                                            productAttrs.Add(new WishAttribute()
                                            {
                                                AttributeName = a.Name,
                                                AttributeValues = new[] { attrValue.TargeAttrValueName }
                                            });
                                        }
                                    }
                                    continue;
                                // Multi-select mappings put all non-empty target values into one
                                // attribute entry.
                                case AttributeInputType.MultipleSelect:
                                    if (attrMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                                    {
                                        productAttrs.Add(new WishAttribute()
                                        {
                                            AttributeName = a.Name,
                                            AttributeValues = attrMapping.CaptureAttrValueMappings.Where(s => !s.TargeAttrValueName.IsEmpty())?.Select(s => s.TargeAttrValueName).ToArray()
                                        });
                                    }
                                    continue;
                            }
                        }

                    }
                    product.Attributes = productAttrs.ToArray();
                }
                product.CategoryId = mapping.TargeCategoryId.Value;
                product.CategoryName = mapping.TargeCategoryName;
            }
        }

        /// <summary>
        /// Creates and saves one Wish product per captured product, with mapping always applied.
        /// After each successful save, the capture record is reported through UploadImportRecord.
        /// Failed saves are skipped without notice, and the method returns true once the loop
        /// completes. Exceptions are not caught here.
        /// </summary>
        public bool CaptureImport(CaptureProduct[] products)
        {
            foreach (var p in products)
            {
                WishProduct product = new WishProduct
                {
                    Name = p.Subject,
                    ExtraImage = WishProductImage.Create(p.ProductImg),
                    MainImage = new WishProductImage()
                    {
                        ImageUri = p.ProductImg?.FirstOrDefault()
                    },
                    ParentSku = p.ParentSku,
                };
                // Category properties become description lines in "Name:Value" form, separated by
                // newlines.
                if (p.CagegoryProperty.IsEmptyAndGreaterThanZero())
                {
                    product.Description = string.Join(Environment.NewLine, p.CagegoryProperty.Select(s => s.PropertyName + ":" + s.PropertyValueName));
                }

                var mapping = MappingManager.GetMapping(new MappingModel()
                {
                    SourceProductInfo = p,
                    TargePlatFormType = PlatFormType.Wish,
                    TargetSite = ShopSite.Wish,
                    GetTargetProperties = GetProperty,
                });
                product.CaptureMappingInfo = mapping;
                SetProductAttr(product, mapping, _productBLL);
                if (product.Variants.IsEmptyAndGreaterThanZero())
                {
                    foreach (var sku in product.Variants)
                    {
                        if (sku.Price.HasValue)
                        {
                            // The same USD-to-shop-currency conversion as the direct import,
                            // rounded to two decimals.
                            sku.Price = Math.Round(RateHelper.Current.GetRateConverPrice(sku.Price.Value, "USD", _productBLL.CurrentShop.Currency), 2);
                        }
                    }
                }
                product.ProductLocaStatus = WSProductLocalStatus.Native;
                if (_productBLL.SaveProduct(product))
                {
                    CaptureBLL.CreateInstance(_productBLL.CurrentShop).UploadImportRecord(new[] { p.ProductLocalId });
                }
            }
            return true;
        }
    }
}
