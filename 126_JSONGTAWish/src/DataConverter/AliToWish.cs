/*
 * Turns Ali product records into Wish products and saves them through ProductBLL. ImportProduct
 * first collects each product's SKU attributes into one ProductDataCategory per category id,
 * merging and deduplicating repeats with ClearRepeatAttribute and MergeRepeatData. It then shows
 * an AttributeMatching dialog on the UI thread so the user can map those attributes. After
 * confirmation, each product is rebuilt with mapped Color and Size variants, a common-prefix
 * parent SKU and a description assembled by AttriBute, DetailFilter and PcConvertWeb. When no
 * product had SKU attributes, products are saved with plain SKUs instead. Every save repeats per
 * selected shop, and running success and error counts are reported on the optional GTATask.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.GlobalLanguage;
using JSON.GTA.PMS;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using JSON.GTA.Tasks;

namespace JSON.GTA.Wish.DataConverter
{
    /// <summary>
    /// 速卖通到Wish数据转化工具
    /// </summary>
    public class AliToWish
    {
        /// <summary>
        /// Wish数据操作工具
        /// </summary>
        private ProductBLL bll;

        /// <summary>
        /// 打开通用规则属性设置
        /// </summary>
        public EventHandler<RoutedEventArgs> OpenCommonAttriSet;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="openCommonAttriSet">打开通用规则属性设置</param>
        public AliToWish(EventHandler<RoutedEventArgs> openCommonAttriSet)
        {
            // Kept so it can be handed to the AttributeMatching dialog that ImportProduct opens.
            OpenCommonAttriSet = openCommonAttriSet;
            // The data layer is created once, from the shop that is current when the converter is
            // constructed.
            bll = ProductBLL.CreateInstances(AppContext.CurrentShop);
        }

        /// <summary>
        /// 描述文本新规则描述过滤
        /// </summary>
        /// <param name="detail">描述文本原始描述</param>
        /// <returns>描述文本过滤后描述</returns>
        private string DetailFilter(string detail)
        {
            // Blank input yields null; in ImportProduct a null concatenated into the description
            // contributes nothing.
            if (string.IsNullOrWhiteSpace(detail))
            {
                return null;
            }

            // HTML tags and then entities are stripped, so "&amp;" is removed, not decoded. Runs
            // of two or more line breaks are then collapsed into a single newline.
            var result = Regex.Replace(detail, "<[^>]+>", "");
            result = Regex.Replace(result, "&[^;]+;", "");

            // The phrase is removed only after tags are stripped, so "Free <b>Shipping</b>" first
            // becomes "Free Shipping" and is then removed as well.
            result = ReplaceString(result);
            result = Regex.Replace(result, @"(\n\s*){2,}", Environment.NewLine);
            // Trim drops the leading and trailing whitespace left behind by removed tags and
            // collapsed breaks.
            return result.Trim();
        }

        /// <summary>
        /// 从aliProduct对象中获取pc端产品描述带有文本信息数据
        /// </summary>
        /// <param name="aliProduct">AliProduct对象</param>
        /// <returns>pc端带有文本信息的数据</returns>
        private string PcConvertWeb(AliProduct aliProduct)
        {
            // Starts as an empty string, so the result is empty rather than null when no text is
            // found.
            string pcWebStr = string.Empty;
            if (aliProduct.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                // Only the detail source whose LocaleType is Locale.Enhance is read; the other
                // locale entries are ignored.
                if (aliProduct.DetailSourceList.FirstOrDefault(o => o.LocaleType == Locale.Enhance).WebDetail.IsEmptyAndGreaterThanZero())
                {
                    foreach (var o in aliProduct.DetailSourceList.FirstOrDefault(o => o.LocaleType == Locale.Enhance).WebDetail)
                    {
                        // HTML blocks are parsed by DetailHtmlAnalysis.GetMobileDetails with
                        // TextAndImage extraction, and only the text pieces are kept, so images in
                        // the HTML do not reach the description.
                        if (o is ProductDetailNewForHtml)
                        {
                            ProductDetailNewForHtml html = o as ProductDetailNewForHtml;
                            if (!string.IsNullOrWhiteSpace(html.Contents))
                            {
                                var es = DetailHtmlAnalysis.GetMobileDetails(html.Contents, DetailExtractType.TextAndImage, 0, 0, false);
                                if (es.IsEmptyAndGreaterThanZero() && es.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var e in es)
                                    {
                                        if (e is MobileDetailForText)
                                        {
                                            MobileDetailForText text = e as MobileDetailForText;
                                            if (!string.IsNullOrWhiteSpace(text.Content))
                                            {
                                                // Pieces are appended with no separator, so "Red"
                                                // followed by "Cotton" becomes "RedCotton".
                                                pcWebStr += text.Content;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Plain text blocks go straight into the result without tag or entity
                        // filtering.
                        if (o.Type == NewMobileDetailType.Text)
                        {
                            ProductDetailNewForText text = o as ProductDetailNewForText;
                            if (!string.IsNullOrWhiteSpace(text.Content))
                            {
                                pcWebStr += text.Content;
                            }
                        }
                    }
                }
            }
            return pcWebStr;
        }

        /// <summary>
        /// 描述替换
        /// </summary>
        /// <param name="text">无规则字符串</param>
        /// <returns>替换后的字符</returns>
        private string ReplaceString(string text)
        {
            // Case-insensitive, and surrounding spaces stay: "Dress Free Shipping" becomes "Dress
            // ".
            return Regex.Replace(text, "free shipping", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 速卖通数据转换
        /// </summary>
        /// <param name="ProductData">速卖通产品数据</param>
        /// <param name="shops">导入的Wish店铺</param>
        public void ImportProduct(ICrossPlatform[] ProductData, WishShop[] shops, GTATask task)
        {
            // These counters advance once per SaveProduct call, so one product saved to three
            // shops can add up to three.
            int successSum = 0;
            int errorSum = 0;
            //获取最终提交的数据
            if (ProductData != null && ProductData.Count() > 0)
            {

                // CheckIsPause runs before each progress update, here and in the publishing loops.
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = string.Format(WSInteractionLang.ShopInteraction, AppContext.CurrentShop.Nickname);
                }
                // Every input product is queued here in input order, including those without SKU
                // rows; both save loops iterate this list, not ProductData.
                IList<AliProduct> aliProductTemporaryList = new List<AliProduct>();
                var dataList = new List<ProductDataCategory>();
                ProductDataCategory[] result = null;
                foreach (var data in ProductData)
                {
                    AliProduct aliProduct = data as AliProduct;
                    // One category object per product; entries sharing a CategoryId are merged
                    // further down.
                    ProductDataCategory category = new ProductDataCategory();
                    category.CategoryName = aliProduct.CategoryName;//第一级分类名
                    category.CategoryId = aliProduct.CategoryId;//第一分类ID
                    // A product without SKU rows contributes no category and therefore no dialog
                    // data, but is still queued for saving.
                    if (aliProduct.SkuPriceList != null && aliProduct.SkuPriceList.Count() > 0)
                    {
                        var DataAttribute = new List<ProductAttributeConverter>();
                        foreach (var row in aliProduct.SkuPriceList)
                        {
                            if (row.SkuPropertyList != null && row.SkuPropertyList.Count > 0)//速卖通的SKU属性值数组
                            {
                                var DataAttrValue = new List<ProductAttrValueConverter>();
                                // Each SKU property becomes its own attribute entry holding at
                                // most one value; entries for the same attribute id are folded
                                // together by ClearRepeatAttribute afterwards.
                                foreach (AliProductSkuProperty skuProperty in row.SkuPropertyList)//速卖通具体一个属性值
                                {
                                    ProductAttributeConverter skuAttribute = new ProductAttributeConverter();
                                    ProductAttrValueConverter skuValue = new ProductAttrValueConverter();

                                    // With attribute metadata, the English name is the key and the
                                    // display name is "En(Cn)", e.g. NameEn "Color" and NameCn X
                                    // give "Color(X)".
                                    if (skuProperty.Attr != null)//速卖通具体的属性名
                                    {
                                        skuAttribute.OtherShopAttributeName = skuProperty.Attr.Names.NameEn;
                                        skuAttribute.OtherShopAttributeNameCn = skuProperty.Attr.Names.NameEn + "(" + skuProperty.Attr.Names.NameCn + ")";
                                        skuAttribute.OtherShopAttributeID = skuProperty.Attr.Id.ToString();
                                        skuValue.OtherShopValueID = skuProperty.AttrValueId.ToString();
                                        // Free-text custom values take precedence over the
                                        // metadata lookup and fill both value fields.
                                        if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                        {
                                            //自定义值
                                            skuValue.OtherShopValue = skuProperty.CustomAttrValue;
                                            skuValue.OtherShopValueCn = skuProperty.CustomAttrValue;
                                        }
                                        else
                                        {
                                            // The value is looked up by AttrValueId; when nothing
                                            // matches, OtherShopValue stays unset and the value is
                                            // dropped at the blank check below.
                                            if (skuProperty.Attr.Values != null)
                                            {
                                                //找到对应的属性值
                                                var skuAttributeValue = skuProperty.Attr.Values.FirstOrDefault(v => v.Id == skuProperty.AttrValueId);
                                                if (skuAttributeValue != null)
                                                {
                                                    skuValue.OtherShopValue = skuAttributeValue.Names.NameEn;
                                                    skuValue.OtherShopValueCn = skuAttributeValue.Names.NameEn + "(" + skuAttributeValue.Names.NameCn + ")";
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without metadata, the numeric attribute id stands in as
                                        // the name, and the value id as the value unless custom
                                        // text exists.
                                        skuAttribute.OtherShopAttributeName = skuProperty.AttrId.ToString();
                                        skuAttribute.OtherShopAttributeNameCn = skuProperty.AttrId.ToString();
                                        if (skuProperty.Attr != null)
                                        {
                                            skuAttribute.OtherShopAttributeID = skuProperty.Attr.Id.ToString();
                                        }
                                        skuValue.OtherShopValueID = skuProperty.AttrValueId.ToString();
                                        if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                        {
                                            //自定义值
                                            skuValue.OtherShopValue = skuProperty.CustomAttrValue;
                                            skuValue.OtherShopValueCn = skuProperty.CustomAttrValue;
                                        }
                                        else
                                        {
                                            //找到对应的属性值
                                            skuValue.OtherShopValue = skuProperty.AttrValueId.ToString();
                                            skuValue.OtherShopValueCn = skuProperty.AttrValueId.ToString();
                                        }
                                    }

                                    // Blank values are not kept, so an attribute entry can end up
                                    // with an empty AttrValue array.
                                    if (!string.IsNullOrWhiteSpace(skuValue.OtherShopValue))
                                    {
                                        DataAttrValue.Add(skuValue);
                                    }

                                    // ToArray takes a snapshot before the shared list is cleared,
                                    // so the Clear below does not empty the array just assigned.
                                    skuAttribute.AttrValue = DataAttrValue.ToArray();
                                    DataAttribute.Add(skuAttribute);
                                    DataAttrValue.Clear();
                                }
                            }
                        }
                        category.DataAttribute = DataAttribute.ToArray();
                        // Collapses this product's entries for the same attribute id into one
                        // entry whose values are concatenated.
                        ClearRepeatAttribute(category);
                        // The first category goes in directly; later ones go through
                        // MergeRepeatData, which merges into an entry with the same CategoryId or
                        // appends a new one.
                        if (dataList.Count > 0)
                        {
                            MergeRepeatData(dataList, category);
                        }
                        else
                        {
                            dataList.Add(category);
                        }
                    }
                    aliProductTemporaryList.Add(aliProduct);
                }
                if (dataList.Count > 0)
                {
                    foreach (var data in dataList)
                    {
                        foreach (var daat in data.DataAttribute)
                        {
                            if (daat != null && daat.AttrValue != null && daat.AttrValue.Count() > 0)
                            {
                                // Values are deduplicated by OtherShopValue, so "Red" collected
                                // from several SKU rows is offered to the dialog once.
                                daat.AttrValue = daat.AttrValue.ToList().Distinct(new RecommendationCompare<ProductAttrValueConverter>(new EqualsComparer<ProductAttrValueConverter>((x, y) => x.OtherShopValue == y.OtherShopValue))).ToArray();
                            }
                        }
                        var attributeList = new List<ProductAttributeConverter>(data.DataAttribute);
                        // A placeholder entry with only the display name "请选择" is added; its
                        // OtherShopAttributeName is null, and OrderBy's default string comparer
                        // sorts null first, so it stays at the top after sorting.
                        attributeList.Insert(0, new ProductAttributeConverter() { OtherShopAttributeNameCn = "请选择" });
                        data.DataAttribute = attributeList.OrderBy(l => l.OtherShopAttributeName).ToArray();
                    }
                }
                result = null;
                bool _IsShow = false;
                // No SKU attributes at all means there is nothing to map, so the plain save path
                // below is chosen without showing the dialog.
                if (dataList.Count() == 0)
                {
                    _IsShow = true;
                }
                if (dataList != null && dataList.Count() > 0)
                {
                    // The dialog must run on the WPF dispatcher thread; Invoke blocks this thread
                    // until the dialog closes and returns its result.
                    result = (ProductDataCategory[])Application.Current.Dispatcher.Invoke(new Func<ProductDataCategory[]>(() =>
                    {
                        // The returned array holds the same objects passed to the dialog, so
                        // whatever it sets on them (such as WishShopAttributeName and
                        // WishShopAttrValue) is what the publishing loop reads.
                        ProductDataCategory[] results = dataList.ToArray();
                        AttributeMatching matching = new AttributeMatching(results, OpenCommonAttriSet);
                        bool? dialogResult = matching.ShowDialog();
                        // Closing or cancelling gives null and leaves _IsShow false, so neither
                        // save path runs and only the final summary is reported.
                        _IsShow = dialogResult == true ? true : false;
                        if (_IsShow)
                        {
                            return results;
                        }
                        else
                        {
                            return null;
                        }
                    }));
                }

                //----------发布到wish----------
                if (result != null && result.Length > 0)
                {
                    var copyResult = result.ToArray();
                    foreach (var aliProduct in aliProductTemporaryList)
                    {
                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = string.Format(WSInteractionLang.ShopInteraction, AppContext.CurrentShop.Nickname);
                            task.Message = string.Format(WSInteractionLang.ShopInteractionProductName, aliProduct.Subject, successSum, errorSum);
                        }
                        // Selects the mapped categories for this product's category id; merging by
                        // id normally leaves one.
                        ProductDataCategory[] param = copyResult.Where(c => c.CategoryId == aliProduct.CategoryId).ToArray();

                        WishProduct product = new WishProduct();
                        if (aliProduct.Images != null)
                        {
                            product.ExtraImage = WishProductImage.Create(aliProduct.Images.Select(m => m.ImageUri).ToArray());
                        }
                        product.MainImage = WishProductImage.Create(aliProduct.Image);
                        // The name goes through ReplaceString here; the plain path below does not
                        // filter it.
                        product.Name = ReplaceString(aliProduct.Subject);
                        product.ParentSku = aliProduct.SkuCode;
                        product.ProductLocaStatus = WSProductLocalStatus.Formal;
                        // Description is attribute lines, then the filtered detail, a CRLF, then
                        // text from the PC web detail.
                        product.Description = AttriBute(aliProduct.PropertyList, aliProduct.CustomPropertyList) + DetailFilter(aliProduct.Detail) + "\r\n" + PcConvertWeb(aliProduct);

                        IList<WishProductVariants> variantsList = new List<WishProductVariants>();

                        // Narrowed row by row to the longest common prefix of all SKU codes.
                        string parentSku = string.Empty;
                        if (aliProduct.SkuPriceList != null && aliProduct.SkuPriceList.Count() > 0)
                        {
                            var skuPrice = aliProduct.SkuPriceList[0];
                            if (!string.IsNullOrWhiteSpace(skuPrice.SkuCode))
                            {
                                skuPrice.SkuCode.ToCharArray();
                            }
                            // Example: codes "AB-RED" and "AB-BLU". Row 0 seeds "AB-RED"; for row
                            // 1 the lengths are equal, so the char loop keeps "A", "B", "-" and
                            // stops at R versus B, giving "AB-"; the trailing dash is removed
                            // later, leaving "AB".
                            for (int i = 0; i < aliProduct.SkuPriceList.Count; i++)
                            {
                                string tempSku = string.Empty;
                                char[] newChar = null;
                                if (!string.IsNullOrWhiteSpace(aliProduct.SkuPriceList[i].SkuCode))
                                    newChar = aliProduct.SkuPriceList[i].SkuCode.ToCharArray();
                                if (!string.IsNullOrWhiteSpace(parentSku))
                                {
                                    //1.2取最小位数 
                                    var tarChar = parentSku.ToCharArray();
                                    // When the new code is shorter, the comparison is bounded by
                                    // its length; otherwise it is bounded by the current prefix.
                                    if (tarChar.Length > newChar?.Length)
                                    {
                                        int minNumber = 0;
                                        while (minNumber < newChar?.Length)
                                        {
                                            if (tarChar[minNumber] != newChar[minNumber])
                                            {
                                                break;
                                            }
                                            tempSku += tarChar[minNumber].ToString();
                                            minNumber++;
                                        }
                                    }
                                    else
                                    {
                                        for (int j = 0; j < parentSku.Length; j++)
                                        {
                                            if (newChar != null && tarChar[j] == newChar[j])
                                            {
                                                tempSku += tarChar[j].ToString();
                                                continue;
                                            }
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Only row 0 seeds the prefix; once the prefix becomes empty,
                                    // later rows leave it empty.
                                    if (i == 0)
                                    {
                                        tempSku = aliProduct.SkuPriceList[i].SkuCode;
                                    }
                                }
                                parentSku = tempSku;

                                WishProductVariants variants = new WishProductVariants(product);
                                variants.SKU = aliProduct.SkuPriceList[i].SkuCode;
                                // Each source SKU property is looked up by attribute id in the
                                // mapped categories to set the variant's Color or Size.
                                foreach (var attribute in aliProduct.SkuPriceList[i].SkuPropertyList)
                                {
                                    // Yields one entry per matched category; only the first ([0])
                                    // is examined below.
                                    IEnumerable<ProductAttributeConverter> categoryAttr = param.Select(c => c.DataAttribute.FirstOrDefault(a => a.OtherShopAttributeID == attribute.AttrId.ToString()));
                                    if (categoryAttr != null && categoryAttr.Count() > 0 && categoryAttr.ToArray()[0] != null)
                                    {
                                        // Custom text is matched by value; otherwise the match is
                                        // by value id, mirroring how the values were collected
                                        // above.
                                        IEnumerable<ProductAttrValueConverter> categoryValue = categoryAttr.Select(v => v.AttrValue.FirstOrDefault(s => string.IsNullOrWhiteSpace(attribute.CustomAttrValue) ? s.OtherShopValueID == attribute.AttrValueId.ToString() : s.OtherShopValue == attribute.CustomAttrValue));
                                        // Only attributes mapped to exactly "Color" or "Size"
                                        // affect the variant; other mappings are ignored.
                                        if (categoryAttr.ToArray()[0].WishShopAttributeName == "Color")
                                        {
                                            if (categoryValue != null && categoryValue.Count() > 0 && categoryValue.ToArray()[0] != null)
                                            {
                                                variants.Color = categoryValue.ToArray()[0].WishShopAttrValue;
                                            }
                                        }
                                        else if (categoryAttr.ToArray()[0].WishShopAttributeName == "Size")
                                        {

                                            if (categoryValue != null && categoryValue.Count() > 0 && categoryValue.ToArray()[0] != null)
                                            {
                                                variants.Size = categoryValue.ToArray()[0].WishShopAttrValue;
                                            }
                                        }
                                        continue;
                                    }
                                }
                                variantsList.Add(variants);
                            }
                            // With no common prefix and more than one row, the first row's code
                            // becomes the parent SKU.
                            if (string.IsNullOrWhiteSpace(parentSku) && aliProduct.SkuPriceList.Count > 1)
                            {
                                parentSku = aliProduct.SkuPriceList[0].SkuCode;
                            }
                        }
                        else
                        {
                            WishProductVariants variants = new WishProductVariants(product);
                            variants.SKU = aliProduct.SkuCode;
                            variantsList.Add(variants);
                        }
                        // Falls back to the product-level SkuCode when no prefix was derived.
                        product.ParentSku = !string.IsNullOrWhiteSpace(parentSku) ? parentSku : aliProduct.SkuCode;
                        // Removes one trailing dash only: "AB-" becomes "AB", while "AB--" becomes
                        // "AB-".
                        if (!string.IsNullOrWhiteSpace(product.ParentSku) && product.ParentSku.LastIndexOf('-') + 1 == product.ParentSku.Length)
                        {
                            product.ParentSku = product.ParentSku.Substring(0, product.ParentSku.Length - 1);
                        }
                        product.Variants = variantsList.ToArray();

                        if (product.Variants != null && product.Variants.Length >= 2)
                        {
                            // The first mapped category's PriceOperationType is passed along; when
                            // it is null, ClearRepeatAttrVariants returns the product unchanged.
                            product = ClearRepeatAttrVariants(product, param[0].PriceOperationType);
                        }
                        //提交数据
                        if (shops != null && shops.Any())
                        {
                            // The same product object is saved once per shop, with only Shop
                            // reassigned before each call.
                            foreach (var shop in shops)
                            {
                                product.Shop = shop;
                                if (bll.SaveProduct(product, false))
                                {
                                    successSum++;
                                }
                                else
                                {
                                    errorSum++;
                                }
                            }
                        }
                        else
                        {
                            // With no shops given, the product is saved with whatever Shop a new
                            // WishProduct has.
                            if (bll.SaveProduct(product, false))
                            {
                                successSum++;
                            }
                            else
                            {
                                errorSum++;
                            }
                        }
                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = string.Format(WSInteractionLang.ShopInteraction, AppContext.CurrentShop.Nickname);
                            task.Message = string.Format(WSInteractionLang.ShopInteractionProductName, product.Name, successSum, errorSum);
                        }
                    }
                }
                else if (_IsShow)
                {
                    // Plain path: no attribute mapping, no name filtering and no prefix
                    // derivation; each SKU row becomes a variant carrying only its SKU.
                    foreach (var aliProduct in aliProductTemporaryList)
                    {
                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = string.Format(WSInteractionLang.ShopInteraction, AppContext.CurrentShop.Nickname);
                            task.Message = string.Format(WSInteractionLang.ShopInteractionProductName, aliProduct.Subject, successSum, errorSum);
                        }
                        WishProduct product = new WishProduct();
                        if (aliProduct.Images != null)
                        {
                            product.ExtraImage = WishProductImage.Create(aliProduct.Images.Select(m => m.ImageUri).ToArray());
                        }
                        product.MainImage = WishProductImage.Create(aliProduct.Image);
                        product.Name = aliProduct.Subject;
                        product.ParentSku = aliProduct.SkuCode;
                        // Set to null explicitly for the save without shops below.
                        product.Shop = null;
                        product.ProductLocaStatus = WSProductLocalStatus.Formal;
                        product.Description = AttriBute(aliProduct.PropertyList, aliProduct.CustomPropertyList) + DetailFilter(aliProduct.Detail) + "\r\n" + PcConvertWeb(aliProduct);

                        IList<WishProductVariants> variantsList = new List<WishProductVariants>();
                        if (aliProduct.SkuPriceList != null && aliProduct.SkuPriceList.Count() > 0)
                        {
                            foreach (var row in aliProduct.SkuPriceList)
                            {
                                WishProductVariants variants = new WishProductVariants(product);
                                variants.SKU = row.SkuCode;
                                variantsList.Add(variants);
                            }
                        }
                        else
                        {
                            WishProductVariants variants = new WishProductVariants(product);
                            variants.SKU = aliProduct.SkuCode;
                            variantsList.Add(variants);
                        }
                        product.Variants = variantsList.ToArray();
                        if (shops != null && shops.Any())
                        {
                            foreach (var shop in shops)
                            {
                                product.Shop = shop;
                                if (bll.SaveProduct(product, false))
                                {
                                    successSum++;
                                }
                                else
                                {
                                    errorSum++;
                                }
                            }
                        }
                        else
                        {
                            //提交数据
                            if (bll.SaveProduct(product, false))
                            {
                                successSum++;
                            }
                            else
                            {
                                errorSum++;
                            }
                        }

                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = string.Format(WSInteractionLang.ShopInteraction, AppContext.CurrentShop.Nickname);
                            task.Message = string.Format(WSInteractionLang.ShopInteractionProductName, product.Name, successSum, errorSum);
                        }
                    }
                }
                // The summary is reported whenever a task is given, even if nothing was saved.
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = string.Format(WSInteractionLang.ShopInteractionEnd, AppContext.CurrentShop.Nickname);
                    task.Message = string.Format(WSInteractionLang.ShopInteractionComplete, successSum, errorSum);
                }
            }
        }

        /// <summary>
        /// Builds "Name:Value" lines ending in CRLF. A standard property can add two lines when
        /// both its value object and its AttrValue text are set. Custom pairs are kept when either
        /// side is non-blank, so name "Material" with a blank value yields "Material:".
        /// </summary>
        private string AttriBute(ReadOnlyCollection<AliProductProperty> propertyList, ReadOnlyCollection<AliProductCustomProperty> customPropertyList)
        {
            string attribute = string.Empty;
            if (propertyList != null)
            {
                foreach (var pro in propertyList)
                {
                    if (pro.Attribute != null)
                    {
                        if (pro.AttributeValue != null)
                        {
                            attribute += pro.Attribute.Names.NameEn + ":" + pro.AttributeValue.Names.NameEn + "\r\n";
                        }
                        if (!string.IsNullOrWhiteSpace(pro.AttrValue))
                        {
                            attribute += pro.Attribute.Names.NameEn + ":" + pro.AttrValue + "\r\n";
                        }
                    }
                }
            }
            if (customPropertyList != null)
            {
                foreach (var pro in customPropertyList)
                {
                    if (!string.IsNullOrWhiteSpace(pro.Name) || !string.IsNullOrWhiteSpace(pro.Value))
                    {
                        attribute += pro.Name + ":" + pro.Value + "\r\n";
                    }
                }
            }
            return attribute;
        }
        /// <summary>
        /// 价格计算
        /// </summary>
        /// <param name="operation">运算方式</param>
        /// <param name="OriginalPrice">源价格</param>
        /// <param name="price">参数价格</param>
        /// <returns>计算价格</returns>
        private double PriceOperation(Operation? operation, double OriginalPrice, double price)
        {
            // A null operation returns the original price; other results are rounded to two
            // decimals, e.g. Multiply 12.5 by 1.3 gives 16.25. Dividing by 0.0 follows double
            // arithmetic (Infinity or NaN) and does not throw.
            if (operation != null && operation.HasValue)
            {
                switch (operation)
                {
                    case Operation.Add:
                        return Math.Round(OriginalPrice + price, 2);
                    case Operation.Divide:
                        return Math.Round(OriginalPrice / price, 2);
                    case Operation.Multiply:
                        return Math.Round(OriginalPrice * price, 2);
                    case Operation.Subtract:
                        return Math.Round(OriginalPrice - price, 2);
                    default:
                        return OriginalPrice;
                }
            }
            return OriginalPrice;
        }
        /// <summary>
        /// 清理重复SKU属性的产品SKU
        /// </summary>
        /// <param name="product">产品数据</param>
        /// <returns>产品数据</returns>
        public WishProduct ClearRepeatAttrVariants(WishProduct product, PriceOperation? operation)
        {
            // A null price operation leaves the variants untouched.
            if (operation == null && !operation.HasValue)
            {
                return product;
            }
            if (product == null || product.Variants == null || product.Variants.Length < 2)
            {
                return product;
            }
            // Variants are grouped by their Color and Size pair; one variant per group survives.
            var temp = product.Variants.GroupBy(m => new
            {
                m.Color,
                m.Size
            });

            List<WishProductVariants> variantsList = new List<WishProductVariants>();
            if (temp.Count() > 1)
            {
                // When there are several groups, a group whose first variant has neither Color nor
                // Size is dropped, e.g. groups ("", "") and (Red, S) leave only (Red, S).
                temp = temp.Where(m => !string.IsNullOrWhiteSpace(m.FirstOrDefault().Color) || !string.IsNullOrWhiteSpace(m.FirstOrDefault().Size));
            }
            // Keeps the first variant of each remaining group in group order, e.g. Red/S, Red/S,
            // Blue/S become Red/S and Blue/S.
            if (temp.Count() > 1)
            {
                WishProductVariants result = null;
                foreach (var v in temp)
                {
                    result = v.First();
                    if (result != null)
                    {
                        variantsList.Add(result);
                    }
                }
            }
            else
            {
                // A single group collapses to its first variant, so three variants with no Color
                // or Size leave only the first one.
                variantsList = temp.Select(m => m.FirstOrDefault()).ToList();
            }
            product.Variants = variantsList.ToArray();

            return product;
        }

        /// <summary>
        /// 清理第二级重复属性
        /// </summary>
        /// <param name="dataList">数据源</param>
        private static void ClearRepeatAttribute(ProductDataCategory dataList)
        {
            if (dataList.DataAttribute != null && dataList.DataAttribute.Length > 0)
            {
                IList<ProductAttributeConverter> templist = new List<ProductAttributeConverter>();
                 IList<ProductAttributeConverter> list1 = new List<ProductAttributeConverter>();
                foreach (var l in dataList.DataAttribute)
                {
                    list1.Add(l);
                    dataList.DataAttribute.ToList().Remove(l);
                }

                foreach (var item in list1)
                {
                    if (templist.Count() > 0)
                    {
                        try
                        {
                            // First throws InvalidOperationException when no entry has this id;
                            // the catch below treats that as a new attribute.
                            var _first = templist.First(r => r.OtherShopAttributeID == item.OtherShopAttributeID);
                            var _firstList = new List<ProductAttrValueConverter>(_first.AttrValue);
                            _firstList.AddRange(item.AttrValue);
                            templist.Remove(_first);
                            _first.AttrValue = _firstList.ToArray();
                            templist.Add(_first);
                            _firstList.Clear();
                            continue;
                        }
                        catch (InvalidOperationException)
                        {


                            templist.Add(item);
                            continue;
                        }
                    }
                    templist.Add(item);
                }
                // Replaces the category's attribute array with the folded list; values are not
                // deduplicated here.
                dataList.DataAttribute = templist.ToArray();
                list1.Clear();
                templist.Clear();
            }
        }

        /// <summary>
        /// 数据合并
        /// </summary>
        /// <param name="dataList">数据源</param>
        /// <param name="data"></param>
        private static void MergeRepeatData(IList<ProductDataCategory> dataList, ProductDataCategory data)
        {
            try
            {
                var _first = dataList.First(d => d.CategoryId == data.CategoryId);
                var _firstList = new List<ProductAttributeConverter>(_first.DataAttribute);
                _firstList.AddRange(data.DataAttribute);
                dataList.Remove(_first);
                IList<ProductAttributeConverter> templist = new List<ProductAttributeConverter>();
                foreach (var item in _firstList)
                {
                    if (templist.Count() > 0)
                    {
                        try
                        {
                            // No match throws InvalidOperationException, which adds the item as a
                            // new attribute entry.
                            var _first_s = templist.First(r => r.OtherShopAttributeID == item.OtherShopAttributeID);
                            var _firstList_s = new List<ProductAttrValueConverter>(_first_s.AttrValue);
                            _firstList_s.AddRange(item.AttrValue);
                            templist.Remove(_first_s);
                            _first_s.AttrValue = _firstList_s.ToArray();
                            templist.Add(_first_s);
                            _firstList_s.Clear();
                            continue;
                        }
                        catch (InvalidOperationException)
                        {


                            templist.Add(item);
                            continue;
                        }
                    }
                    templist.Add(item);
                }
                // The existing category object is updated and reused; data's own entries can be
                // changed as they are folded in.
                _first.DataAttribute = templist.ToArray();
                dataList.Add(_first);
                _firstList.Clear();
                templist.Clear();
            }
            catch (InvalidOperationException)
            {
                dataList.Add(data);
            }
        }
    }
}
