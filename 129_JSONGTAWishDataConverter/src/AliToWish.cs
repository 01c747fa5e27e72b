/*
 * Converts AliExpress-style products (Ali.AliProduct) into WishProduct records and saves them to
 * the current shop. ImportProduct first gathers each product's SKU attributes into one
 * ProductDataCategory per category, merging repeated attributes and values. It then shows the
 * AttributeMatching dialog on the UI thread. If the user confirms, it builds each product's
 * variants with adjusted prices and Color/Size values taken from the matched attributes, then
 * collapses variants that share a Color/Size. When no product has SKU attribute data, products are
 * saved directly with raw SKU prices and no dialog. Progress and success/failure counts are
 * reported through the optional GTATask.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Security;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JSON.GTA.Wish.DataConverter
{
    using Ali = JSON.GTA.Ali.Entity;

    /// <summary>
    /// Implements IShopInteraction for importing into the Wish shop that is current when the
    /// converter is constructed. The attribute-matching dialog is the only user interaction, and it
    /// runs synchronously in the middle of ImportProduct.
    /// </summary>
    public class AliToWish : IShopInteraction
    {
        /// <summary>
        /// 商品BLL
        /// </summary>
        ProductBLL bll;

        /// <summary>
        /// Handed unchanged to every AttributeMatching dialog that ImportProduct opens; this class
        /// never raises it itself.
        /// </summary>
        public EventHandler<System.Windows.RoutedEventArgs> OpenCommonAttriSet;

        /// <summary>
        /// The BLL is bound to AppContext.CurrentShop once, here, so every save goes to that shop
        /// even if the current shop changes later. Task titles, by contrast, read
        /// AppContext.CurrentShop again on each update.
        /// </summary>
        public AliToWish(EventHandler<System.Windows.RoutedEventArgs> openCommonAttriSet)
        {
            this.OpenCommonAttriSet = openCommonAttriSet;
            this.bll = ProductBLL.CreateInstances(AppContext.CurrentShop);
        }

        #region 过滤详情

        /// <summary>
        /// Turns HTML product detail into plain text. It strips tags, then entities (replaced with
        /// nothing, so "a&amp;nbsp;b" becomes "ab"), then the "free shipping" phrase. Finally any
        /// run of two or more newlines, including whitespace between them, collapses to one
        /// Environment.NewLine. For example "&lt;p&gt;Bag&lt;/p&gt;\n \n\nFree Shipping" becomes
        /// "Bag". Regex.Replace rejects a null input, so detail must not be null.
        /// </summary>
        private string DetailFilter(string detail)
        {
            string result = Regex.Replace(detail, "<[^>]+>", "");
            result = Regex.Replace(result, "&[^;]+;", "");
            result = ReplaceString(result);
            result = Regex.Replace(result, "(\\n\\s*){2,}", Environment.NewLine);
            return result.Trim();
        }
        #endregion

        /// <summary>
        /// Removes every occurrence of "free shipping" regardless of case; the text around it is
        /// kept as is, including its spaces. Used for the description and, in the mapped import
        /// path only, for the product name.
        /// </summary>
        private string ReplaceString(string text)
        {
            return Regex.Replace(text, "free shipping", "", RegexOptions.IgnoreCase);
        }


        // 重写接口方法
        #region IShopInteraction 成员

        /// <summary>
        /// 导入商品
        /// </summary>
        public void ImportProduct(ICrossPlatform[] ProductData, ONLINE_SHOP fromShop, JSON.GTA.Tasks.GTATask task)
        {
            // index counts products saved successfully and failureCount counts failed saves; both
            // appear in every progress message and in the final summary.
            int index = 0;
            int failureCount = 0;
            // A null or empty input does nothing at all, not even a task update.
            if (ProductData != null && ProductData.Count() > 0)
            {
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = String.Format(WSInteractionLang.ShopInteraction, fromShop.SHOP_NAME, AppContext.CurrentShop.Nickname);
                }

                // Keeps the converted products in input order for the second pass, which runs only
                // after the attribute dialog has returned.
                IList<Ali.AliProduct> aliCollection = new List<Ali.AliProduct>();

                IList<ProductDataCategory> dataList = new List<ProductDataCategory>();
                // 数据转化
                foreach (ICrossPlatform item in ProductData)
                {
                    // Every element must be an Ali.AliProduct, because the result of the cast is
                    // used without a null check.
                    var ali = item as Ali.AliProduct;

                    ProductDataCategory data = new ProductDataCategory();
                    data.CategoryName = ali.CategoryName;
                    data.CategoryId = ali.CategoryId;
                    // Products without SKU prices add nothing to dataList but are still queued for
                    // import below.
                    if (ali.SkuPriceList != null && ali.SkuPriceList.Count() > 0)
                    {
                        IList<ProductAttributeConverter> attr = new List<ProductAttributeConverter>();
                        foreach (var price in ali.SkuPriceList)
                        {
                            if (price.SkuPropertyList != null && price.SkuPropertyList.Count > 0)
                            {
                                // Reused buffer for a single property's values. Each property gets
                                // at most one value here, and same-ID attributes are merged later
                                // by ClearRepeatAttribute.
                                IList<ProductAttrValueConverter> Attroption = new List<ProductAttrValueConverter>();
                                foreach (var skuProperty in price.SkuPropertyList)
                                {
                                    ProductAttributeConverter pro = new ProductAttributeConverter();
                                    ProductAttrValueConverter val = new ProductAttrValueConverter();
                                    // With attribute metadata present, display names use the form
                                    // English(Chinese), e.g. NameEn "Color" with NameCn X gives
                                    // "Color(X)". A customer-entered CustomAttrValue wins over the
                                    // value looked up by AttrValueId.
                                    if (skuProperty.Attr != null)
                                    {
                                        pro.OtherShopAttributeName = skuProperty.Attr.Names.NameEn;
                                        pro.OtherShopAttributeNameCn = skuProperty.Attr.Names.NameEn + "(" + skuProperty.Attr.Names.NameCn + ")";
                                        pro.OtherShopAttributeID = skuProperty.Attr.Id.ToString();
                                        val.OtherShopValueID = skuProperty.AttrValueId.ToString();
                                        if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                        {
                                            val.OtherShopValue = skuProperty.CustomAttrValue;
                                            val.OtherShopValueCn = skuProperty.CustomAttrValue;
                                        }
                                        else
                                        {
                                            // If no allowed value has the referenced ID, the value
                                            // text stays empty and the value is dropped by the
                                            // blank check further down.
                                            var 允许值组 = skuProperty.Attr.Values;
                                            var 值名 = 允许值组.FirstOrDefault(v => v.Id == skuProperty.AttrValueId);
                                            if (值名 != null)
                                            {
                                                val.OtherShopValue = 值名.Names.NameEn;
                                                val.OtherShopValueCn = 值名.Names.NameEn + "(" + 值名.Names.NameCn + ")";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without metadata, the numeric IDs stand in as both names
                                        // and values, so the dialog shows the raw numbers.
                                        pro.OtherShopAttributeName = skuProperty.AttrId.ToString();
                                        pro.OtherShopAttributeNameCn = skuProperty.AttrId.ToString();
                                        pro.OtherShopAttributeID = skuProperty.AttrId.ToString();
                                        val.OtherShopValueID = skuProperty.AttrValueId.ToString();
                                        if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                        {
                                            val.OtherShopValue = skuProperty.CustomAttrValue;
                                            val.OtherShopValueCn = skuProperty.CustomAttrValue;
                                        }
                                        else
                                        {
                                            val.OtherShopValue = skuProperty.AttrValueId.ToString();
                                            val.OtherShopValueCn = skuProperty.AttrValueId.ToString();
                                        }
                                    }
                                    // Blank values are skipped, so an attribute can end up with an
                                    // empty AttrValue array.
                                    if (!string.IsNullOrWhiteSpace(val.OtherShopValue))
                                    {
                                        Attroption.Add(val);
                                    }
                                    // ToArray takes a copy before Clear, so each attribute keeps
                                    // its own array while the buffer is reused for the next
                                    // property.
                                    pro.AttrValue = Attroption.ToArray();
                                    attr.Add(pro);
                                    Attroption.Clear();
                                }
                            }

                        }
                        data.DataAttribute = attr.ToArray<ProductAttributeConverter>();

                        // First merges same-ID attributes within this product, then merges the
                        // product into the entry for its category, so dataList ends up with one
                        // entry per CategoryId.
                        ClearRepeatAttribute(data);
                        if (dataList.Count > 0)
                        {
                            MergeRepeatData(dataList, data);
                        }
                        else
                        {
                            dataList.Add(data);
                        }

                    }
                    aliCollection.Add(ali);
                }
                // Post-processing per category: duplicate values (same OtherShopValue text) are
                // removed, a placeholder entry is added, and attributes are sorted by name.
                if (dataList.Count > 0)
                {
                    foreach (var item in dataList)
                    {
                        foreach (var attr in item.DataAttribute)
                        {
                            if (attr != null && attr.AttrValue != null && attr.AttrValue.Count() > 0)
                            {
                                //去重 
                                attr.AttrValue = attr.AttrValue.ToList().Distinct(new RecommendationCompare<ProductAttrValueConverter>(new EqualsComparer<ProductAttrValueConverter>((x, y) => x.OtherShopValue == y.OtherShopValue))).ToArray();
                            }
                        }
                        List<ProductAttributeConverter> attribute = new List<ProductAttributeConverter>(item.DataAttribute);
                        // The placeholder sets only OtherShopAttributeNameCn, so its
                        // OtherShopAttributeName is null. The default string ordering sorts null
                        // first, and OrderBy is stable, so the placeholder stays at the front.
                        attribute.Insert(0, new ProductAttributeConverter { OtherShopAttributeNameCn = "请选择" });
                        item.DataAttribute = attribute.OrderBy(l => l.OtherShopAttributeName).ToArray();
                    }
                }
                ProductDataCategory[] array = null;
                bool _isShow = false;
                // An empty dataList means no product had SKU attribute data, so the dialog is
                // skipped and the plain import path is taken.
                if (dataList.Count() == 0)
                {
                    _isShow = true;
                }
                if (dataList != null && dataList.Count() > 0)
                {
                    // Dispatcher.Invoke runs the delegate synchronously on the WPF UI thread,
                    // where the dialog window must be created, and blocks this method until the
                    // dialog closes. Cancelling returns null and leaves _isShow false, so nothing
                    // is imported.
                    array = (ProductDataCategory[])Application.Current.Dispatcher.Invoke(new Func<ProductDataCategory[]>(() =>
                    {
                        ProductDataCategory[] _dataList = dataList.ToArray();
                        AttributeMatching ams = new AttributeMatching(_dataList, fromShop, OpenCommonAttriSet);
                        // ShowDialog returns a nullable bool; only an explicit true counts as
                        // confirmation.
                        _isShow = ams.ShowDialog().GetValueOrDefault() == true;
                        if (_isShow)
                        {
                            // The same category objects passed to the dialog are returned. The
                            // fields read later (WishShopAttributeName, Operation, ValueRate,
                            // PriceOperationType) are taken from them after the dialog closes.
                            return _dataList;
                        }
                        return null;
                    }));
                }

                if (array != null && array.Length > 0)
                {
                    ProductDataCategory[] productDataList = array.ToArray();

                    foreach (Ali.AliProduct aliProduct in aliCollection)
                    {
                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = String.Format(WSInteractionLang.ShopInteraction, fromShop.SHOP_NAME, AppContext.CurrentShop.Nickname);
                            task.Message = String.Format(WSInteractionLang.ShopInteractionProductName, aliProduct.Subject, index, failureCount);
                        }
                        // Selects the dialog's settings for this product's category. Element [0]
                        // supplies the price operation, the rate and the duplicate-variant rule
                        // used below.
                        ProductDataCategory[] currentPDC = productDataList.Where(c => c.CategoryId == aliProduct.CategoryId).ToArray();
                        WishProduct product = new WishProduct();
                        if (aliProduct.Images != null)
                        {
                            // Each image's ImageUri becomes an extra image; the single Image field
                            // becomes the main image.
                            product.ExtraImage = WishProductImage.Create(aliProduct.Images.Select(i => i.ImageUri));
                        }
                        product.MainImage = WishProductImage.Create(aliProduct.Image);
                        product.Name = ReplaceString(aliProduct.Subject);
                        if (!string.IsNullOrWhiteSpace(aliProduct.SkuCode))
                        {
                            product.ParentSku = aliProduct.SkuCode;
                        }
                        else if (aliProduct.PropertyList != null)
                        {
                            if (aliProduct.PropertyList.FirstOrDefault(p => p.Attribute.DisplayName == "型号") != null)
                            {
                                product.ParentSku = aliProduct.PropertyList.FirstOrDefault(p => p.Attribute.DisplayName == "型号").AttrValue;
                            }
                        }
                        // Joins the non-blank keywords with commas, e.g. "bag", null, "tote" gives
                        // "bag,tote".
                        product.Tags = string.Join(",", new string[] { aliProduct.Keyword, aliProduct.ProductMoreKeywords1, aliProduct.ProductMoreKeywords2 }.Where(t => !string.IsNullOrWhiteSpace(t)));
                        product.ProductLocaStatus = WSProductLocalStatus.NONE_PUSH;
                        #region 商品的描述

                        product.Description = DetailFilter(aliProduct.Detail);
                        #endregion

                        IList<WishProductVariants> vairants = new List<WishProductVariants>();
                        // Tracks the longest common prefix of the SKU codes seen so far; the
                        // result becomes the parent SKU.
                        String avgParentSku = String.Empty;
                        if (aliProduct.SkuPriceList != null && aliProduct.SkuPriceList.Count() > 0)
                        {
                            for (int skuIndex = 0; skuIndex < aliProduct.SkuPriceList.Count; skuIndex++)
                            {

                                string skuStr = string.Empty;

                                char[] skuArr = null;
                                if (!String.IsNullOrWhiteSpace(aliProduct.SkuPriceList[skuIndex].SkuCode))
                                {
                                    skuArr = aliProduct.SkuPriceList[skuIndex].SkuCode.ToCharArray();
                                }

                                // Keeps the characters both strings share from the start,
                                // comparing only up to the shorter length. Example: "AB-01-R" then
                                // "AB-01-B" gives "AB-01-", and a following "AB-02-R" gives
                                // "AB-0".
                                if (!string.IsNullOrWhiteSpace(avgParentSku) && skuArr != null)
                                {
                                    char[] arr = avgParentSku.ToCharArray();
                                    if (arr.Length > skuArr.Length)
                                    {
                                        for (int arrIndex = 0; arrIndex < skuArr.Length; arrIndex++)
                                        {
                                            if (arr[arrIndex] != skuArr[arrIndex])
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                skuStr += arr[arrIndex];
                                            }
                                        }
                                    }
                                    else
                                    {

                                        for (int avgParentSkuIndex = 0; avgParentSkuIndex < avgParentSku.Length; avgParentSkuIndex++)
                                        {
                                            if (arr[avgParentSkuIndex] != skuArr[avgParentSkuIndex])
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                skuStr += arr[avgParentSkuIndex];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Only the first SKU seeds the prefix. A blank SKU code later
                                    // on, or a pair with no shared first character, sets the
                                    // prefix to empty, and it then stays empty for the remaining
                                    // SKUs.
                                    if (skuIndex == 0)
                                    {
                                        skuStr = aliProduct.SkuPriceList[skuIndex].SkuCode;
                                    }
                                }
                                avgParentSku = skuStr;



                                WishProductVariants vairant = new WishProductVariants(product);
                                // The SKU price is adjusted by the category's operation and rate;
                                // see PriceOperation.
                                vairant.Price = PriceOperation(currentPDC[0].Operation, aliProduct.SkuPriceList[skuIndex].SkuPrice, currentPDC[0].ValueRate);
                                vairant.SKU = aliProduct.SkuPriceList[skuIndex].SkuCode;
                                // The minimum shipping time is fixed at 2; the maximum is
                                // DeliveryTime truncated to an integer.
                                vairant.ShippingMinTime = 2;
                                vairant.ShippingMaxTime = (Int32)aliProduct.DeliveryTime;
                                // For each SKU property, finds the attribute with the same ID in
                                // the matching categories, then the value matched the same way
                                // values were built above: by AttrValueId, or by text when a
                                // custom value exists.
                                foreach (var attribute in aliProduct.SkuPriceList[skuIndex].SkuPropertyList)
                                {
                                    var pdc = currentPDC.Select(
                                        c => c.DataAttribute.FirstOrDefault(
                                            a => a.OtherShopAttributeID == attribute.AttrId.ToString())
                                    );

                                    if (pdc != null && pdc.Count() > 0 && pdc.ToArray()[0] != null)
                                    {
                                        var pVal = pdc.Select(v => v.AttrValue.FirstOrDefault(s =>
                                        {
                                            if (string.IsNullOrWhiteSpace(attribute.CustomAttrValue))
                                            {
                                                return s.OtherShopValueID == attribute.AttrValueId.ToString();
                                            }
                                            else
                                            {
                                                return s.OtherShopValue == attribute.CustomAttrValue;
                                            }
                                        }));
                                        // Only attributes mapped exactly to "Color" or "Size" fill
                                        // in the variant; attributes mapped to any other Wish name
                                        // are ignored here.
                                        if (pdc.ToArray()[0].WishShopAttributeName == "Color")
                                        {
                                            if (pVal != null && pVal.Count() > 0 && pVal.ToArray()[0] != null)
                                            {
                                                vairant.Color = pVal.ToArray()[0].WishShopAttrValue;
                                            }
                                        }
                                        else if (pdc.ToArray()[0].WishShopAttributeName == "Size")
                                        {
                                            if (pVal != null && pVal.Count() > 0 && pVal.ToArray()[0] != null)
                                            {
                                                vairant.Size = pVal.ToArray()[0].WishShopAttrValue;
                                            }
                                        }
                                    }
                                }
                                vairants.Add(vairant);
                            }
                            // When the prefix is empty and there are several SKUs, the first SKU
                            // code is used as the parent SKU.
                            if (string.IsNullOrWhiteSpace(avgParentSku) && aliProduct.SkuPriceList.Count > 1)
                            {
                                avgParentSku = aliProduct.SkuPriceList[0].SkuCode;
                            }
                        }
                        else
                        {
                            WishProductVariants vairant = new WishProductVariants(product);
                            vairant.Price = aliProduct.ProductPrice;
                            vairant.SKU = aliProduct.SkuCode;
                            vairant.ShippingMinTime = 2;
                            vairant.ShippingMaxTime = (Int32)aliProduct.DeliveryTime;
                            vairants.Add(vairant);
                        }
                        // Falls back to the product's own SKU code when no prefix was found.
                        product.ParentSku = !string.IsNullOrWhiteSpace(avgParentSku) ? avgParentSku : aliProduct.SkuCode;
                        // Removes a single trailing '-', so "AB-01-" becomes "AB-01"; "AB--"
                        // becomes "AB-".
                        if (!string.IsNullOrWhiteSpace(product.ParentSku) && product.ParentSku.LastIndexOf('-') + 1 == product.ParentSku.Length)
                        {
                            product.ParentSku = product.ParentSku.Substring(0, product.ParentSku.Length - 1);
                        }
                        product.Variants = vairants.ToArray();
                        // Collapsing needs at least two variants. It uses the category's
                        // PriceOperationType to decide the price of the merged variant.
                        if (product.Variants != null && product.Variants.Length >= 2)
                        {
                            product = ClearRepeatAttrVariants(product, currentPDC[0].PriceOperationType);
                        }
                        // Each product is saved on its own, and a failed save only increments
                        // failureCount, so the remaining products are still processed.
                        if (bll.SaveProduct(product) == true)
                        {
                            index++;
                        }
                        else
                        {
                            failureCount++;
                        }
                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = String.Format(WSInteractionLang.ShopInteraction, fromShop.SHOP_NAME, AppContext.CurrentShop.Nickname);
                            task.Message = String.Format(WSInteractionLang.ShopInteractionProductName, product.Name, index, failureCount);
                        }
                    }
                }
                else
                {
                    // Plain path: no attribute mapping. Prices are copied unchanged, no Color or
                    // Size is set, no SKU prefix is computed, and duplicate variants are not
                    // collapsed. The name is also not passed through ReplaceString.
                    if (_isShow)
                    {
                        foreach (Ali.AliProduct aliProduct in aliCollection)
                        {   
                            if (task != null)
                            {
                                task.CheckIsPause();
                                task.Title = String.Format(WSInteractionLang.ShopInteraction, fromShop.SHOP_NAME, AppContext.CurrentShop.Nickname);
                                task.Message = String.Format(WSInteractionLang.ShopInteractionProductName, aliProduct.Subject, index, failureCount);
                            }
                            WishProduct product = new WishProduct();
                            if (aliProduct.Images != null)
                            {
                                product.ExtraImage = WishProductImage.Create(aliProduct.Images.Select(i => i.ImageUri));
                            }
                            product.MainImage = WishProductImage.Create(aliProduct.Image);
                            product.Name = aliProduct.Subject;
                            if (!string.IsNullOrWhiteSpace(aliProduct.SkuCode))
                            {
                                product.ParentSku = aliProduct.SkuCode;
                            }
                            else if (aliProduct.PropertyList != null)
                            {
                                if (aliProduct.PropertyList.FirstOrDefault(p => p.Attribute.DisplayName == "型号") != null)
                                {
                                    product.ParentSku = aliProduct.PropertyList.FirstOrDefault(p => p.Attribute.DisplayName == "型号").AttrValue;
                                }
                            }
                            // Shop is cleared explicitly only in this path.
                            product.Shop = null;
                            product.Tags = string.Join(",", new string[] { aliProduct.Keyword, aliProduct.ProductMoreKeywords1, aliProduct.ProductMoreKeywords2 }.Where(t => !string.IsNullOrWhiteSpace(t)));
                            product.ProductLocaStatus = WSProductLocalStatus.NONE_PUSH;
                            #region 商品的描述

                            product.Description = DetailFilter(aliProduct.Detail);
                            #endregion

                            IList<WishProductVariants> vairants = new List<WishProductVariants>();
                            if (aliProduct.SkuPriceList != null && aliProduct.SkuPriceList.Count() > 0)
                            {
                                foreach (var item in aliProduct.SkuPriceList)
                                {
                                    WishProductVariants vairant = new WishProductVariants(product);

                                    vairant.Price = item.SkuPrice;
                                    vairant.SKU = item.SkuCode;
                                    vairant.ShippingMinTime = 2;
                                    vairant.ShippingMaxTime = (Int32)aliProduct.DeliveryTime;
                                    vairants.Add(vairant);
                                }
                            }
                            else
                            {
                                WishProductVariants vairant = new WishProductVariants(product);
                                vairant.Price = aliProduct.ProductPrice;
                                vairant.SKU = aliProduct.SkuCode;
                                vairant.ShippingMinTime = 2;
                                vairant.ShippingMaxTime = (Int32)aliProduct.DeliveryTime;
                                vairants.Add(vairant);
                            }
                            product.Variants = vairants.ToArray();
                            if (bll.SaveProduct(product) == true)
                            {
                                index++;
                            }
                            else
                            {
                                failureCount++;
                            }
                            if (task != null)
                            {
                                task.CheckIsPause();
                                task.Title = String.Format(WSInteractionLang.ShopInteraction, fromShop.SHOP_NAME, AppContext.CurrentShop.Nickname);
                                task.Message = String.Format(WSInteractionLang.ShopInteractionProductName, product.Name, index, failureCount);

                            }
                        }
                    }
                }
                // The final update switches the title to the end text and reports totals. It runs
                // even when the dialog was cancelled and nothing was saved.
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = String.Format(WSInteractionLang.ShopInteractionEnd, fromShop.SHOP_NAME, AppContext.CurrentShop.Nickname);
                    task.Message = String.Format(WSInteractionLang.ShopInteractionComplete, index, failureCount);
                }
            }
        }

        /// <summary>
        /// Applies the operation with the rate to the original price and rounds to 2 decimals. For
        /// example, 12.5 with Add 3 gives 15.5, and 12.5 with Multiply 1.2 gives 15. A null or
        /// unlisted operation returns the price unchanged. Because these are doubles, Divide with a
        /// rate of 0 gives infinity rather than throwing.
        /// </summary>
        private double PriceOperation(Operation? operation, double OriginalPrice, double price)
        {
            if (operation != null)
            {
                Operation op = (Operation)operation;
                switch (op)
                {
                    case Operation.Add:
                        return Math.Round((OriginalPrice + price), 2);
                    case Operation.Divide:
                        return Math.Round((OriginalPrice / price), 2);
                    case Operation.Multiply:
                        return Math.Round((OriginalPrice * price), 2);
                    case Operation.Subtract:
                        return Math.Round((OriginalPrice - price), 2);
                    default:
                        break;
                }
            }
            return OriginalPrice;
        }

        /// <summary>
        /// 清理相同属性的sku
        /// </summary>
        public WishProduct ClearRepeatAttrVariants(WishProduct product, PriceOperation? operation)
        {
            // Does nothing unless a rule is given and there are at least two variants; in every
            // case the same product instance is returned.
            if (operation != null && product != null && product.Variants != null && product.Variants.Length >= 2)
            {
                List<WishProductVariants> resultVariants = new List<WishProductVariants>();

                List<WishProductVariants> repeatVariants = new List<WishProductVariants>();

                // Scans variants in order. A variant whose Color and Size match a variant still in
                // resultVariants moves that earlier variant, together with itself, into
                // repeatVariants.
                for (int i = 0; i < product.Variants.Length; i++)
                {
                    try
                    {

                        // First throws InvalidOperationException when nothing matches; the catch
                        // below treats that as "no duplicate yet" and keeps the variant.
                        WishProductVariants v1 = resultVariants.First(v => v.Color == product.Variants[i].Color && v.Size == product.Variants[i].Size);
                        resultVariants.Remove(v1);
                        repeatVariants.Add(v1);
                        repeatVariants.Add(product.Variants[i]);
                    }
                    catch (System.InvalidOperationException)
                    {
                        resultVariants.Add(product.Variants[i]);
                    }
                }

                // Each repeated variant gets the Average, Max or Min price of its Color/Size
                // group, rounded to 2 decimals; a group with no prices gets 0. Example with Max:
                // red/M variants at 10 and 12 both get 12.
                if (repeatVariants != null && repeatVariants.Count > 0)
                {
                    List<WishProductVariants> list = new List<WishProductVariants>();

                    foreach (WishProductVariants variant in repeatVariants)
                    {
                        var p = repeatVariants.Where(v => v.Color == variant.Color && v.Size == variant.Size).ToList();
                        double price = 0.0;
                        // Any rule other than Average, Max or Min adds nothing to list, so the
                        // repeated variants are left out of the result entirely.
                        switch (operation)
                        {
                            case JSON.GTA.Wish.DataConverter.PriceOperation.Average:
                                price = Math.Round(p.Average(p1 => p1.Price).GetValueOrDefault(), 2);
                                variant.Price = price;
                                list.Add(variant);
                                break;
                            case JSON.GTA.Wish.DataConverter.PriceOperation.Max:
                                price = Math.Round(p.Max(p1 => p1.Price).GetValueOrDefault(), 2);
                                variant.Price = price;
                                list.Add(variant);
                                break;
                            case JSON.GTA.Wish.DataConverter.PriceOperation.Min:
                                price = Math.Round(p.Min(p1 => p1.Price).GetValueOrDefault(), 2);
                                variant.Price = price;
                                list.Add(variant);
                                break;
                            default:
                                break;
                        }
                    }
                    // Keeps one variant per Color/Size pair, namely the first one in repeat order,
                    // and appends it after the unique variants.
                    List<WishProductVariants> temp = list.Distinct(new RecommendationCompare<WishProductVariants>(new EqualsComparer<WishProductVariants>((x, y) => x.Color == y.Color && x.Size == y.Size))).ToList();
                    resultVariants.AddRange(temp);
                }
                product.Variants = resultVariants.ToArray();
            }
            return product;
        }
        #endregion
        #region 清理相同属性 & 合并相同数据

        /// <summary>
        /// Merges attributes that share an OtherShopAttributeID into one entry by concatenating
        /// their values; a merged entry moves to the end of the list. Example: [14:Red, 5:M,
        /// 14:Blue] becomes [5:M, 14:Red,Blue]. The first attribute's object is reused and its
        /// AttrValue is replaced.
        /// </summary>
        private static void ClearRepeatAttribute(ProductDataCategory dataList)
        {
            if (dataList.DataAttribute != null && dataList.DataAttribute.Length > 0)
            {
                IList<ProductAttributeConverter> list = new List<ProductAttributeConverter>();
                IList<ProductAttributeConverter> arr = new List<ProductAttributeConverter>();
                foreach (var item in dataList.DataAttribute)
                {
                    arr.Add(item);
                    dataList.DataAttribute.ToList().Remove(item);
                }

                foreach (var item in arr)
                {
                    if (list.Count() > 0)
                    {
                        try
                        {
                            // Lookup by First; the InvalidOperationException raised when no entry
                            // has this ID adds the attribute as a new entry.
                            ProductAttributeConverter v = list.First(r => r.OtherShopAttributeID == item.OtherShopAttributeID);
                            List<ProductAttrValueConverter> test = new List<ProductAttrValueConverter>(v.AttrValue);
                            test.AddRange(item.AttrValue);
                            list.Remove(v);
                            v.AttrValue = test.ToArray();
                            list.Add(v);
                            test.Clear();
                        }
                        catch (System.InvalidOperationException)
                        {
                            list.Add(item);
                        }
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                dataList.DataAttribute = list.ToArray();
                arr.Clear();
                list.Clear();
            }
        }


        /// <summary>
        /// Merges data into the entry in dataList with the same CategoryId. Both attribute lists
        /// are combined and same-ID attributes are merged as in ClearRepeatAttribute. The existing
        /// entry is then removed and re-added at the end. When no entry matches, First throws and
        /// data is added as a new category.
        /// </summary>
        private static void MergeRepeatData(IList<ProductDataCategory> dataList, ProductDataCategory data)
        {
            try
            {
                var d = dataList.First(d1 => d1.CategoryId == data.CategoryId);

                List<ProductAttributeConverter> v = new List<ProductAttributeConverter>(d.DataAttribute);

                v.AddRange(data.DataAttribute);
                dataList.Remove(d);
                IList<ProductAttributeConverter> list = new List<ProductAttributeConverter>();
                // Iterates over a snapshot of the combined attributes. Attributes from the
                // existing entry come first, so their objects absorb the values of later
                // attributes with the same ID.
                foreach (var item in v.ToList())
                {
                    if (list.Count() > 0)
                    {
                        try
                        {
                            ProductAttributeConverter v1 = list.First(r => r.OtherShopAttributeID == item.OtherShopAttributeID);
                            List<ProductAttrValueConverter> test = new List<ProductAttrValueConverter>(v1.AttrValue);
                            test.AddRange(item.AttrValue);
                            list.Remove(v1);
                            v1.AttrValue = test.ToArray();
                            list.Add(v1);
                            test.Clear();
                        }
                        catch (System.InvalidOperationException)
                        {
                            list.Add(item);
                        }
                    }
                    else
                    {
                        list.Add(item);
                    }

                }
                d.DataAttribute = list.ToArray();

                dataList.Add(d);
                v.Clear();
                list.Clear();
            }
            catch (System.InvalidOperationException)
            {
                dataList.Add(data);
            }

        }

        #endregion
    }
}
