/*
 * Converts incoming products into the local product model and saves them for one or more target
 * shops, or hands them to template-matching dialogs. ImportProduct converts each product, runs
 * category and attribute mapping through MappingManager (GetProperty supplies the target
 * attributes), rewrites HTML details with the first target shop's marketing module, then saves
 * each result per target shop. SetProductAttr turns a mapping into property and SKU lists, calling
 * GetDefaultProperty, setDefaultSku and SetSkuPriceInfo to build SKU mappings and price rows from
 * captured SKU data. CaptureImport runs the same mapping path for captured products. The
 * ProductBLL field, resolved from the constructor's shop, is shared by every instance method.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.CaptureData;
using JSON.GTA.CaptureData.AIMapping;
using JSON.GTA.CaptureData.CaptureDelegate;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using GTA.Collect.Model;
using JSON.GTA.Ali.CaptureData;
using JSON.GTA.Ali.BLL;
using JSON.GTA.PMS.IConvert;
using JSON.GTA.PMS.ProductConvert;
using JSON.GTA.CaptureData.Bll;
using Product = JSON.GTA.Ali.BLL.Product;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// The instance methods share ProductBLL; the static mapping helpers take the business object
    /// or mapping as parameters, so other code can call them without an instance.
    /// </summary>
    public class ProductImport : IProductManagerPMS
    {
        /// <summary>
        /// Business object for the constructor's shop. It supplies attribute lookups, conversion
        /// and currency updates, and it is where CaptureImport saves.
        /// </summary>
        Product ProductBLL;
        public ProductImport(OnlineShop currentShop)
        {
            ProductBLL = Product.EnsureInstance(currentShop);
        }
        /// <summary>
        ///  产品批量未上架 导入到商品管理界面
        /// </summary>
        /// <param name="products"></param>
        /// <param name="sourceShop"></param>
        /// <param name="isDirectImport">是否直接导入（true 无需匹配模板 直接转换 ， false 需要匹配模板  再处理） </param>
        /// <param name="toShops"></param>
        /// <returns></returns>
        public Dictionary<string, string> ImportProduct(JSON.GTA.API.Contract.PMSProduct[] products, OnlineShop sourceShop, bool isDirectImport, params JSON.GTA.Entity.OnlineShop[] toShops)
        {

            #region 新增
            // Keyed by the resolved product identity. Dictionary.Add throws ArgumentException if
            // two input products resolve to the same identity.
            var dicProducts = new Dictionary<string, JSON.GTA.Ali.Entity.AliProduct>();
            // Maps each source identity to a resulting identity. Both the template branch and the
            // direct-save loop return it.
            var result2 = new Dictionary<string, string>();

            // Capture-model copies of the inputs. The direct branch reads them by the same index
            // as products, so the two sequences are treated as parallel.
            var captureProducts = ProductBLL.ProductConvers(products, sourceShop);

            #region 直接导入
            if (isDirectImport)
            {
                for (int productIndex = 0; productIndex < products.Length; productIndex++)
                {
                    // OnlineProductId is used when not blank, otherwise ProductIdentity. For
                    // example, OnlineProductId "" with ProductIdentity "P1" gives "P1". If both
                    // are blank, a 32-character hyphen-free GUID string is used instead.
                    var productIdentity = string.IsNullOrWhiteSpace(products[productIndex].OnlineProductId) ? products[productIndex].ProductIdentity : products[productIndex].OnlineProductId;
                    if (string.IsNullOrWhiteSpace(productIdentity))
                    {
                        productIdentity = System.Guid.NewGuid().ToString().Replace("-", "").Trim();
                    }
                    // The cast uses "as", so a converter result of any other type yields null
                    // here.
                    var result = ProductConvert.Convert(products[productIndex], ShopType.Ali) as Entity.AliProduct;

                    //如果是速卖通转速卖通  就不用应用属性映射了 
                    if (sourceShop.ShopType != toShops.FirstOrDefault().ShopType)
                    {
                        // Reached only when the source shop type differs from the first target
                        // shop's type. The captured product at the same index is mapped, and the
                        // GetProperty callback loads target attributes for whatever category id
                        // the mapper picks.
                        var captureProduct = captureProducts[productIndex];
                        var mapping = MappingManager.GetMapping(new MappingModel()
                        {
                            SourceProductInfo = captureProduct,
                            TargePlatFormType = global::GTA.Collect.Model.PlatFormType.AliExpress,
                            TargetSite = JSON.GTA.API.Contract.ShopSite.Vidaxl,
                            GetTargetProperties = (categoryId) => GetProperty(categoryId)
                        });

                        // SetProductAttr reads the captured source back through CaptureMappingInfo
                        // when it resolves custom SKU images, so this must be set before the call.
                        result.CaptureMappingInfo = mapping;
                        //映射
                        SetProductAttr(result, mapping, ProductBLL);
                    }

                    //修改描述
                    if (toShops.Length > 0 && result.DetailSourceList.IsEmptyAndGreaterThanZero())
                    {
                        // Only the first target shop's marketing module is used, and the rewritten
                        // contents are then saved for every target shop.
                        var marketingModuleBLL = MarketingModuleBLL.CreateInstances(toShops[0]);
                        foreach (var itemDetailSource in result.DetailSourceList)
                        {
                            if (itemDetailSource.WebDetail.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var detailInfo in itemDetailSource.WebDetail)
                                {

                                    // Only HTML blocks are rewritten. The cast below relies on the
                                    // Html type always being a ProductDetailNewForHtml.
                                    if (detailInfo.Type == NewMobileDetailType.Html)
                                    {
                                        var detailInfo2 = (detailInfo as ProductDetailNewForHtml);
                                        // The two passes run in order; the output of
                                        // ReaderAllConten is the input of ReaderAllContenNew.
                                        detailInfo2.Contents = marketingModuleBLL.ReaderAllConten(detailInfo2.Contents);
                                        detailInfo2.Contents = marketingModuleBLL.ReaderAllContenNew(detailInfo2.Contents);
                                    }
                                }
                            }
                        }
                    }

                    // A zero unit id is replaced by a fixed default unit id.
                    if (result.UnitID == 0)
                    {
                        result.UnitID = 100000015;
                    }

                    // Duplicate identities throw here, stopping the whole import before anything
                    // is saved.
                    dicProducts.Add(productIdentity, result);
                }
            }
            #endregion
            else
            {
                #region 匹配模板  

                // Exactly one captured product opens the single-product matching dialog. A null,
                // empty or multi-product list opens the batch dialog. Dispatcher.Invoke runs
                // synchronously on the UI thread and ShowDialog blocks, so the code below runs
                // only after the user closes the dialog.
                if (captureProducts != null && captureProducts.Any() && captureProducts.Count == 1)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        var match = new MatchingProduct(captureProducts[0], toShops, DetailTemplatesCallBack);
                        match.ShowDialog();
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // If captureProducts is null, the null-conditional passes a null array to
                        // the batch dialog.
                        var match = new BatchImportSelectTemplate(captureProducts?.ToArray(), toShops, DetailTemplatesCallBack);
                        match.ShowDialog();
                    }));
                }

                #region 映射成速卖通商品

                // Each input is paired with the tail of SummaryProducts: input i takes entry
                // summaryCount - inputCount + i. For example, 10 summary entries and 3 inputs pair
                // inputs 0, 1 and 2 with entries 7, 8 and 9. If there are fewer summary entries
                // than inputs, the earliest inputs get no id.
                var summaryProductsCount = ProductBLL.SummaryProducts.Count;
                var captureProductsCount = products.Length;
                for (int i = 0; i < captureProductsCount; i++)
                {
                    string id = string.Empty;
                    if (summaryProductsCount - captureProductsCount + i >= 0)
                    {
                        id = summaryProductsCount == 0 ? null : ProductBLL.SummaryProducts[summaryProductsCount - captureProductsCount + i].ProductIdentity;
                    }
                    var productIdentity = string.IsNullOrWhiteSpace(products[i].OnlineProductId) ? products[i].ProductIdentity : products[i].OnlineProductId;
                    // A pair is recorded only when both identities are non-blank. A repeated
                    // source identity throws in Add.
                    if (!string.IsNullOrWhiteSpace(productIdentity) && !string.IsNullOrWhiteSpace(id))
                    {
                        result2.Add(productIdentity, id);
                    }
                }
                // The template branch returns here and never reaches the per-shop save loop below.
                return result2;

                #endregion

                #endregion
            }
            int SuccessCount = 0, ErrorCount = 0;
            int count = dicProducts.Count;
            // The same AliProduct objects are saved once per target shop. The resets below clear
            // the id and state fields before each save, so every shop receives the product as new.
            foreach (var store in toShops)
            {
                foreach (var item in dicProducts)
                {
                    item.Value.ProductId = null;
                    item.Value.ID = 0;
                    item.Value.OnlineState = null;
                    item.Value.ProductIdentity = string.Empty;
                    if (item.Value.SourceList.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var aaa in item.Value.SourceList)
                        {
                            // Each source entry gets a fresh Guid per shop, so copies saved to
                            // different shops do not share entry ids.
                            aaa.Id = System.Guid.NewGuid();
                        }
                    }
                    // Converts the product's prices from its own currency to the store's currency
                    // before saving.
                    ProductBLL.UpdateCurrency(item.Value, item.Value.Currency, store.Currency, 0);

                    bool success = false;
                    // If the store already has a loaded business object with a summary list, the
                    // product goes through EnsureLocalLatest. Otherwise it is written straight
                    // through the DAL with the next local id.
                    if (Product.Exetit(store) && Product.EnsureInstance(store).SummaryProducts != null)
                    {
                        success = Product.EnsureInstance(store).EnsureLocalLatest(item.Value, false, false);
                    }
                    else
                    {
                        //获取本地最大编号
                        var currentProductDAL = DAL.DALFactory.EnsureInstance.CreateProductDAL(store);
                        int maxProductLocalId = currentProductDAL.GetMaxProductLocalId();
                        // For example, a largest local id of 41 gives this product id 42.
                        item.Value.ID = maxProductLocalId + 1;
                        currentProductDAL.Save(item.Value);
                    }

                    // success is set only on the EnsureLocalLatest path. A product saved through
                    // the DAL branch counts toward ErrorCount and adds no result entry.
                    if (success)
                    {
                        ++SuccessCount;
                        // With several target shops, only the identity from the first successful
                        // shop is kept for each source key.
                        if (!result2.ContainsKey(item.Key))
                        {
                            result2.Add(item.Key, item.Value.ProductIdentity);
                        }
                    }
                    else
                    {
                        ++ErrorCount;
                    }
                }
                CaptureBLL.CreateInstance(store);
            }
            return result2;
            #endregion
        }
        /// <summary>
        /// 获取类目属性的方法
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        private TargetPropertyInfo GetProperty(string categoryId)
        {
            // long.Parse throws FormatException if the category id is not numeric.
            return GetPropertyConvert(ProductBLL.GetAttrs(long.Parse(categoryId)));
        }

        /// <summary>
        /// Splits target attributes into two lists. An item goes to SkuProperty only if it is both
        /// a WithChildren and a ForSku attribute. Every other item, including one without value
        /// children, goes to AttrProperty. Only WithChildren items get value mappings.
        /// </summary>
        public static TargetPropertyInfo GetPropertyConvert(Entity.AliProductAttribute2[] targetProperties)
        {
            var attrProperty = new List<JSON.GTA.Entity.CaptureAttrMapping>();
            var skuProperty = new List<JSON.GTA.Entity.CaptureAttrMapping>();

            foreach (var item in targetProperties)
            {
                var model = new JSON.GTA.Entity.CaptureAttrMapping
                {
                    TargeAttrId = item.Id,
                    TargeAttrName = item.DisplayName
                };
                if (item is Entity.AliProductAttribute2WithChildren)
                {
                    var values = new List<JSON.GTA.Entity.CaptureAttrValueMapping>();
                    foreach (var value in (item as Entity.AliProductAttribute2WithChildren).Values)
                    {
                        values.Add(new JSON.GTA.Entity.CaptureAttrValueMapping
                        {
                            TargeAttrValueId = value.Id,
                            TargeAttrValueName = value.Names?.ToString()
                        });
                    }
                    model.CaptureAttrValueMappings = values;

                    if (item is Entity.AliProductAttribute2ForSku)
                    {
                        skuProperty.Add(model);
                    }
                    else
                    {
                        attrProperty.Add(model);
                    }

                }
                else
                {
                    attrProperty.Add(model);
                }
            }

            return new TargetPropertyInfo
            {
                AttrProperty = attrProperty,
                SkuProperty = skuProperty
            };
        }

        /// <summary>
        /// 映射处理
        /// </summary>
        public static void SetProductAttr(Entity.AliProduct product, MappingModel mapping, Product productBLL)
        {

            //对类目特征进行映射
            if (mapping.TargeCategoryId > 0)
            {
                // The enclosing check is false when TargeCategoryId is null, so reading .Value
                // here cannot throw for a missing value.
                var productAttributes = productBLL.GetAttrs(mapping.TargeCategoryId.Value);
                var aliProductProperties = new List<Entity.AliProductProperty>();
                var skus = new List<Entity.AliProductSkuProperty>();
                if (productAttributes != null && productAttributes.Any())
                {
                    //图片属性
                    var first = mapping.SourceProductInfo?.PriceSkuList?.Select(s =>
                    {
                        // Select followed by FirstOrDefault keeps only the first price SKU's
                        // result: its first property with an image, or null if that SKU has none.
                        return s.SkuPropertyList?.FirstOrDefault(p => !p.AttrValueImage.IsEmpty());
                    }).FirstOrDefault();
                    // Attributes are built only when some attribute or SKU mapping exists.
                    // Otherwise PropertyList and the SKU lists are left unchanged, but the
                    // category is still set below.
                    if (mapping.CaptureAttrMappings.IsEmptyAndGreaterThanZero() || mapping.CaptureSkuMappings.IsEmptyAndGreaterThanZero())
                    {
                        // True when a SKU mapping with a target name has a source name that
                        // equals, or as a comma list contains, the imaged property's name. For
                        // example, source name "Color,Colour" with property "Colour" gives true.
                        var isImageUrl = mapping.CaptureSkuMappings?.Contains(s => (s.SourceAttrName == first?.PropertyName || s.SourceAttrName.Split(',').Contains(first?.PropertyName)) && !s.TargeAttrName.IsEmpty()) ?? false;

                        foreach (var skuAttr in productAttributes)
                        {
                            // SKU attributes go through the SKU mapping path. Other attributes are
                            // mapped only when attribute mappings exist.
                            if (skuAttr is Entity.AliProductAttribute2ForSku)
                            {
                                // When SKU mappings exist, their mapped values are used. When none
                                // exist, GetDefaultProperty derives a mapping from the captured
                                // SKUs.
                                if (mapping.CaptureSkuMappings.IsEmptyAndGreaterThanZero())
                                {
                                    //取得相对应的属性
                                    var attrMapping = mapping.CaptureSkuMappings?.FirstOrDefault(t => t.TargeAttrName == skuAttr.DisplayName || t.TargeAttrId == skuAttr.Id);
                                    // The mapping is matched by target display name or by target
                                    // id, so either field is enough to link it.
                                    if (attrMapping != null && attrMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var v in attrMapping.CaptureAttrValueMappings)
                                        {
                                            if ((skuAttr is Entity.AliProductAttribute2WithChildren))
                                            {
                                                // Entries that have neither a target value name nor
                                                // a positive target value id are ignored.
                                                if (string.IsNullOrWhiteSpace(v.TargeAttrValueName) && (v.TargeAttrValueId == null || v.TargeAttrValueId <= 0)) continue;
                                                //跳过被人为删掉的属性匹配
                                                if ((skuAttr is JSON.GTA.Ali.Entity.AliProductAttribute2WithChildren))
                                                {
                                                    var newValues = (skuAttr as JSON.GTA.Ali.Entity.AliProductAttribute2WithChildren).Values.FirstOrDefault(s => s.Names?.ToString() == v.TargeAttrValueName || s.Names.NameEn == v.TargeAttrValueName || (s.Id == v.TargeAttrValueId));
                                                    if (newValues == null) continue;
                                                }
                                                // The value id comes from the same predicate that
                                                // just found newValues, so it refers to a value in
                                                // this attribute's list.
                                                var skuProperty = new Entity.AliProductSkuProperty(
                                                        skuAttr.Id,
                                                        (skuAttr as Entity.AliProductAttribute2WithChildren).Values.FirstOrDefault(m => m.Names?.ToString() == v.TargeAttrValueName || m.Names.NameEn == v.TargeAttrValueName || (m.Id == v.TargeAttrValueId))?.Id ?? 0);
                                                // For picture-customizable attributes, an explicit
                                                // CustomImage on the value mapping takes priority.
                                                // Otherwise the image comes from the first captured
                                                // SKU whose property value names match this
                                                // mapping's comma-separated source values.
                                                if ((skuAttr as JSON.GTA.Ali.Entity.AliProductAttribute2ForSku).CustomizedPic && !v.CustomImage.IsEmpty())
                                                {
                                                    skuProperty.CustomImage = AliProductImage.Create(v.CustomImage);
                                                }
                                                else if ((skuAttr as JSON.GTA.Ali.Entity.AliProductAttribute2ForSku).CustomizedPic && product.CaptureMappingInfo.SourceProductInfo != null && product.CaptureMappingInfo.SourceProductInfo.PriceSkuList.IsEmptyAndGreaterThanZero())
                                                {
                                                    //如果指定了 客户指定尺寸 则获取抓取平台对应的图片的编号 进行匹配
                                                    skuProperty.CustomImage = AliProductImage.Create(product.CaptureMappingInfo.SourceProductInfo.PriceSkuList.FirstOrDefault(o => o.SkuPropertyList.Select(i => i.PropertyValueName).ToArray().IsAssignment(v.SourceAttrValueName.Split(',')))?.SkuPropertyList?.FirstOrDefault(o => !string.IsNullOrWhiteSpace(o.AttrValueImage))?.AttrValueImage);
                                                }
                                                skus.Add(skuProperty);
                                            }
                                        }
                                    }
                                    else if ((skuAttr as Entity.AliProductAttribute2ForSku).CustomizedPic && !isImageUrl)
                                    {
                                        // A picture-customizable attribute with no usable value
                                        // mappings, whose images are not mapped elsewhere, has its
                                        // mapping replaced by a default built from the first
                                        // imaged property. setDefaultSku appends the new mapping.
                                        if (attrMapping != null)
                                        {
                                            mapping.CaptureSkuMappings.Remove(attrMapping);
                                        }
                                        setDefaultSku(mapping, skus, first, skuAttr as Entity.AliProductAttribute2ForSku);
                                    }

                                }
                                else
                                {
                                    GetDefaultProperty(mapping, skus, skuAttr as Entity.AliProductAttribute2ForSku, isImageUrl, first);
                                }
                            }
                            else if (mapping.CaptureAttrMappings.IsEmptyAndGreaterThanZero())
                            {
                                // Non-SKU attributes are matched by display name or by id, the
                                // same as SKU attributes.
                                var attrMapping = mapping.CaptureAttrMappings.FirstOrDefault(m => m.TargeAttrName == skuAttr.DisplayName || m.TargeAttrId == skuAttr.Id);

                                if (attrMapping != null)
                                {
                                    switch (skuAttr.AttributeShowTypeValue)
                                    {
                                        //单选 多选
                                        case AliProductAttributeShowTypes.list_box:
                                        case AliProductAttributeShowTypes.check_box:
                                            // Each mapped value with a positive target id becomes
                                            // its own property. A check box can therefore produce
                                            // several properties with the same attribute id.
                                            if (attrMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                                            {
                                                foreach (var item in attrMapping.CaptureAttrValueMappings)
                                                {
                                                    if (item.TargeAttrValueId > 0)
                                                        aliProductProperties.Add(new Entity.AliProductProperty(skuAttr.Id, item.TargeAttrValueId));
                                                }
                                            }
                                            break;
                                        //文本 多行文本 日期
                                        case AliProductAttributeShowTypes.input:
                                        case AliProductAttributeShowTypes.input_string:
                                        case AliProductAttributeShowTypes.input_int:
                                        case AliProductAttributeShowTypes.other:

                                            // Text-type attributes take the captured source values
                                            // for the mapped source name and join them with
                                            // commas. For example, "Cotton" and "Linen" become
                                            // "Cotton,Linen".
                                            var target = mapping.CaptureSourceAttr.FirstOrDefault(s => s.SourceAttrName == attrMapping.SourceAttrName);
                                            if (target.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                                            {
                                                aliProductProperties.Add(new Entity.AliProductProperty(skuAttr.Id, string.Join(",", target.CaptureAttrValueMappings?.Select(s => s.SourceAttrValueName))));

                                            }

                                            break;
                                        default:
                                            break;
                                    }

                                }

                            }
                        }
                        // PropertyList is replaced on every run of this block, even when no
                        // properties were built.
                        product.PropertyList = new ReadOnlyCollection<Entity.AliProductProperty>(aliProductProperties);
                        if (skus != null && skus.Any())
                        {
                            // Currency is set to USD whenever SKU prices are built. ImportProduct
                            // and CaptureImport then convert from product.Currency to the target
                            // shop's currency.
                            var skuPrices = SetSkuPriceInfo(mapping, skus);
                            product.Currency = "USD";
                            product.SkuPriceList = new ReadOnlyCollection<Entity.AliProductSkuPrice>(skuPrices);
                            //如果SKU 属性值 包含前台定义属性 则使用前台定义属性下的SKU属性值  如果抓取中有 就先匹配抓取中的属性值
                            var manyToOne = skus.Where(m => m.CustomAttrValue.IsEmptyAndGreaterThanZero());
                            product.SkuPropertyList = new ReadOnlyCollection<Entity.AliProductSkuProperty>(skus.Where(m => !manyToOne.Contains(o => o.Id == m.Id && !o.CustomAttrValue.IsEmptyAndGreaterThanZero())).ToList());
                        }
                    }
                }
                // The category is applied whenever a positive target category exists, even if it
                // has no attributes.
                product.CategoryId = mapping.TargeCategoryId.Value;
                product.CategoryName = mapping.TargeCategoryName;
            }
        }

        /// <summary>
        /// 属性不存在的时候匹配
        /// </summary>
        /// <param name="mapping"></param>
        /// <param name="skus"></param>
        /// <param name="skuAttr"></param>
        /// <param name="isImageUrl"></param>
        /// <param name="imageProperty"></param>
        public static void GetDefaultProperty(MappingModel mapping, List<Entity.AliProductSkuProperty> skus, Entity.AliProductAttribute2ForSku skuAttr, bool isImageUrl, ProductProperty imageProperty)
        {
            // Chooses the captured property that a default SKU mapping is built from.
            ProductProperty firstValue = null;

            // For a picture-customizable attribute whose images are not mapped elsewhere, the
            // imaged property found by the caller is used.
            if (skuAttr.CustomizedPic && !isImageUrl && imageProperty != null)
            {
                firstValue = imageProperty;
            }
            else
            {
                var first = mapping.SourceProductInfo?.PriceSkuList?.Select(s =>
                {
                    // Otherwise the first price SKU's property is used whose name equals or
                    // contains the attribute's display name (for example "Color" matches "Main
                    // Color"), skipping names already used as a SKU mapping source.
                    return s.SkuPropertyList?.FirstOrDefault(p => (p.PropertyName == skuAttr.DisplayName || p.PropertyName.Contains(skuAttr.DisplayName)) && !mapping.CaptureSkuMappings.Contains(f => f?.SourceAttrName == p.PropertyName));
                }).FirstOrDefault();
                firstValue = first;
            }
            if (firstValue != null)
            {
                if (mapping.CaptureSkuMappings == null)
                {
                    // setDefaultSku appends to this list, so it must exist first.
                    mapping.CaptureSkuMappings = new List<JSON.GTA.Entity.CaptureAttrMapping>();
                }
                setDefaultSku(mapping, skus, firstValue, skuAttr);
            }
        }
        /// <summary>
        /// 给sku赋值
        /// </summary>
        /// <param name="mapping"></param>
        /// <param name="skus"></param>
        public static List<AliProductSkuPrice> SetSkuPriceInfo(MappingModel mapping, List<Entity.AliProductSkuProperty> skus)
        {
            //笛卡尔积
            var forLenghts = new List<List<int>>();
            var lstAttrs = new List<List<AliProductSkuProperty>>();
            // Each target attribute id becomes one dimension. CaptureBLL.Conversion builds that
            // dimension's entry from its value count, and lstAttrs keeps the values in the same
            // group order, so indexArray[inx] indexes group inx.
            foreach (var lstAttr in skus.GroupBy(t => t.AttrId))
            {
                forLenghts.Add(CaptureBLL.Conversion(lstAttr.Count()));
                var newLstAttrs = new List<AliProductSkuProperty>();
                foreach (var item in lstAttr)
                {
                    newLstAttrs.Add(item);
                }
                lstAttrs.Add(newLstAttrs);
            }
            var skuDescriptionDetails = new List<Entity.AliProductSkuPrice>();
            foreach (var indexArray in CaptureBLL.AllCombinationsOf(forLenghts))
            {
                var outProperty = new List<Entity.AliProductSkuProperty>();
                var listValue = new List<string>();
                for (int inx = 0; inx < forLenghts.Count(); inx++)
                {
                    int index = indexArray[inx];
                    // Collects the captured source value names mapped to each chosen value. For
                    // example, a mapping whose source value is "Red,Crimson" adds both names,
                    // which are then used to find the matching captured SKU.
                    listValue.AddRange(mapping.CaptureSkuMappings?.FirstOrDefault(i => i.TargeAttrId == lstAttrs[inx][index].AttrId)?.CaptureAttrValueMappings?.FirstOrDefault(i => i?.TargeAttrValueId == lstAttrs[inx][index].AttrValueId)?.SourceAttrValueName.Split(','));
                    // The chosen value is copied into a new property for this combination only, so
                    // the SKU properties in skus are not shared with price rows.
                    outProperty.Add(new Entity.AliProductSkuProperty(lstAttrs[inx][index].Id, lstAttrs[inx][index].AttrId, lstAttrs[inx][index].AttrValueId));
                }
                Entity.AliProductSkuPrice skuPrice = new Entity.AliProductSkuPrice(outProperty);
                if (mapping.SourceProductInfo.PriceSkuList != null)
                {
                    foreach (var item in mapping.SourceProductInfo.PriceSkuList)
                    {
                        //如果匹配成功就对应上数值
                        if (listValue.Count() == item.SkuPropertyList.Length)
                        {
                            var iscontain = true;
                            foreach (var skuPropertyList in item.SkuPropertyList)
                            {
                                if (!listValue.Contains(skuPropertyList.PropertyValueName))
                                {
                                    iscontain = false;
                                    break;
                                }
                            }
                            if (iscontain)
                            {
                                // A zero regular price falls back to the activity price.
                                skuPrice.SkuPrice = item.Price == 0 ? item.ActivityPrice : item.Price;
                                skuPrice.IpmSkuStock = item.Stock;
                                skuPrice.SkuCode = item.StoreCode;
                                skuPrice.ProductImage = item.StoreCode;
                            }
                        }
                    }
                }
                // Combinations that match no captured SKU are still added, with their price fields
                // left at defaults.
                skuDescriptionDetails.Add(skuPrice);
            }
            return skuDescriptionDetails;
        }
        /// <summary>
        /// 设置默认sku
        /// </summary>
        /// <param name="mapping"></param>
        /// <param name="skus"></param>
        /// <param name="first"></param>
        /// <param name="skuAttr"></param>
        private static void setDefaultSku(MappingModel mapping, List<Entity.AliProductSkuProperty> skus, ProductProperty first, Entity.AliProductAttribute2ForSku skuAttr)
        {
            // A null property means there is nothing to derive, and no mapping is appended.
            if (first == null) return;
            // Collects each distinct captured value of this property name across all price SKUs.
            // For example, SKUs (Red,S), (Red,M) and (Blue,S) give Red and Blue for Color.
            var values = mapping.SourceProductInfo?.PriceSkuList?.Select(s =>
            {
                var property = s.SkuPropertyList?.FirstOrDefault(p => p.PropertyName == first.PropertyName);
                return property;
            }).Where(s => s != null).DistinctBy(s => s.PropertyValueName);
            var mappingValues = new List<JSON.GTA.Entity.CaptureAttrValueMapping>();
            for (int i = 0; i < values.Count(); i++)
            {
                var sourceValue = values.ElementAt(i);
                // A target value is matched by its display string, Chinese name or English name.
                // Values already assigned in this call are skipped, so two source values never
                // share one target value.
                var value = (skuAttr as Entity.AliProductAttribute2WithChildren).Values.FirstOrDefault(s => (s.Names?.ToString() == sourceValue.PropertyValueName || s.Names.NameCn == sourceValue.PropertyValueName || s.Names.NameEn == sourceValue.PropertyValueName) && !mappingValues.Contains(f => f?.TargeAttrValueName == s.Names?.ToString()));
                // For attributes that allow custom names, an unmatched source value takes the
                // first still-unassigned target value. CustomAttrValue below keeps the source
                // name.
                if (value == null && skuAttr.CustomizedName)
                {
                    value = (skuAttr as Entity.AliProductAttribute2WithChildren).Values.FirstOrDefault(s => !mappingValues.Contains(f => f?.TargeAttrValueName == s.Names?.ToString()));
                }
                if (value != null)
                {
                    var skuProperty = new Entity.AliProductSkuProperty(
                    attrId: skuAttr.Id,
                    attrValueId: value.Id
                    );
                    skuProperty.CustomAttrValue = sourceValue.PropertyValueName;
                    if (skuAttr.CustomizedPic)
                    {
                        skuProperty.CustomImage = AliProductImage.Create(sourceValue.AttrValueImage);
                    }
                    skus.Add(skuProperty);
                    mappingValues.Add(new JSON.GTA.Entity.CaptureAttrValueMapping
                    {
                        SourceAttrValueId = sourceValue.PropertyValueId,
                        SourceAttrValueName = sourceValue.PropertyValueName,
                        TargeAttrValueId = value.Id,
                        TargeAttrValueName = value.Names?.ToString(),
                        CustomImage = sourceValue.AttrValueImage
                    });
                }
            }
            // The mapping is appended even when no values matched, in which case its value list is
            // empty.
            mapping.CaptureSkuMappings.Add(new JSON.GTA.Entity.CaptureAttrMapping
            {
                CaptureAttrValueMappings = mappingValues,
                SourceAttrId = first.PropertyId.ToString(),
                SourceAttrName = first.PropertyName,
                TargeAttrId = skuAttr.Id,
                TargeAttrName = skuAttr.DisplayName,
            });
        }

        /// <summary>
        /// 子界面回调
        /// </summary>
        /// <param name="isAdd"></param>
        /// <param name="listExistTemplates"></param>
        public void DetailTemplatesCallBack(bool isAdd, List<JSON.GTA.Entity.DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null)
        {
            // Passed to both matching dialogs; it opens the template editor modally with the
            // arguments it was given.
            JSON.GTA.CaptureData.Templates homePage = new JSON.GTA.CaptureData.Templates(isAdd, listExistTemplates, template);
            homePage.ShowDialog();
        }

        /// <summary>
        /// 产品抓取批量导入
        /// </summary>
        /// <returns></returns>
        public bool CaptureImport(global::GTA.Collect.Model.CollectBox.CaptureProduct[] products)
        {
            //根据类目映射出速卖通相关参数 再用规则获取属性值
            foreach (var captureProduct in products)
            {
                // Builds the product from captured fields. At most the first six images are used,
                // and package sizes are truncated by the int cast (12.9 becomes 12). The HTML
                // detail is stored as a single en_US locale.
                var aliProduct = new Entity.AliProduct
                {
                    //产品标题
                    Subject = captureProduct.Subject,
                    //商品主图
                    Images = AliProductImage.Create(captureProduct.ProductImg?.Take(6).ToArray()),
                    //包装高
                    PackageHeight = (int)captureProduct.PackageHeigth,
                    //包装长
                    PackageLength = (int)captureProduct.PackageLength,
                    //包装宽
                    PackageWidth = (int)captureProduct.PackageWidth,
                    //商家编码
                    SkuCode = captureProduct.ParentSku,
                    //毛重尺寸
                    GrossWeight = captureProduct.ProductWeight,
                    //多语言详情
                    DetailSourceList = new ReadOnlyCollection<Entity.DeTailLocale>(new List<Entity.DeTailLocale>(){
                        new Entity.DeTailLocale()
                        {
                            LocaleType = Locale.en_US,
                            WebDetail = new List<ProductDetailNew>(){
                                new ProductDetailNewForHtml(){
                                    Contents=captureProduct.ProductDeteil,
                                }
                            },
                        }
                    })
                };
                // Same mapping request as the direct branch of ImportProduct, but applied to every
                // captured product without a shop-type check.
                var mapping = MappingManager.GetMapping(new MappingModel()
                {
                    SourceProductInfo = captureProduct,
                    TargePlatFormType = global::GTA.Collect.Model.PlatFormType.AliExpress,
                    TargetSite = JSON.GTA.API.Contract.ShopSite.Vidaxl,
                    GetTargetProperties = (categoryId) => GetProperty(categoryId)
                });
                aliProduct.CaptureMappingInfo = mapping;
                //映射
                SetProductAttr(aliProduct, mapping, ProductBLL);
                // Converts the prices from the product's currency, which is USD once SKU prices
                // were built, to the current shop's currency.
                ProductBLL.UpdateCurrency(aliProduct, aliProduct.Currency, ProductBLL.CurrentShop.Currency);

                // An import record is uploaded only when the local save succeeds. A failed product
                // is skipped and the loop continues.
                if (ProductBLL.EnsureLocalLatest(aliProduct, false, true))
                {
                    //保存 导入记录
                    CaptureBLL.CreateInstance(ProductBLL.CurrentShop).UploadImportRecord(new int[] { captureProduct.ProductLocalId });
                }
            }
            // The method returns true whatever the individual save results were.
            return true;
        }
    }

}
