/*
 * Gathers image URLs from a set of Ali products and maps each distinct URL to the result of an
 * ALiImages lookup for the view model's current shop. For each product it first works out which
 * SKU properties to use, then checks the requested DownLoadWatermark kinds one by one and appends
 * matching URLs to a shared list: gallery images, SKU images, custom SKU images, detail-page
 * images, the master image and market images. After every product has been scanned, the list is
 * de-duplicated and each URL is passed to Aliimage to fill the returned dictionary.
 */
using GTA;
using HtmlAgilityPack;
using JSON.GTA.Ali;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.LogisticsFactory;
using JSON.Libraries.ExcelTemplate;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfPrintingNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JSON.GTA.Ali.Views
{
    public partial class ProductsManage : Page, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Returns a dictionary keyed by image URL whose value is what Aliimage gives for that URL;
        /// when nothing is collected the dictionary comes back empty. The order in which URLs reach
        /// the list follows product order and, within a product, the order of the checks below.
        /// </summary>
        private Dictionary<string, string> ProductImagesDownLoad(DownLoadWatermark[] downLoad, List<AliProduct> pros, ProductsManageViewModel viewModel)
        {
            // Created once per call and used only at the end, so every URL is looked up against
            // the same shop.
            ALiImages aLiImages = new ALiImages(viewModel.CurrentShop);
            // Accumulates URLs from all products and all sources, duplicates included; duplicates
            // are removed only when the dictionary is built.
            List<string> list = new List<string>();
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Each product is handled on its own; the only state carried between iterations is the
            // shared URL list.
            foreach (AliProduct aliProduct in pros)
            {
                // Looked up per product because products may belong to different categories. This
                // flag decides which image source the SkuDetail and SkuAttrImg options read, and
                // the two options swap sources depending on it.
                bool colourAtla = ProductCategory2BLL.CreateInstance(viewModel.CurrentShop).GetColourAtla(aliProduct.CategoryId);
                // Keeps only SKU attributes of the product's category whose CustomizedPic flag is
                // set; the query is deferred, so it runs again each time it is enumerated below.
                IEnumerable<AliProductAttribute2> aliProductAttribute2s = from a in viewModel.ProductBLL.CategoryBLL.GetProductAttributes(aliProduct.CategoryId, false, true)
                                                                          where a as AliProductAttribute2ForSku != null && (a as AliProductAttribute2ForSku).CustomizedPic
                                                                          select a;
                // Starts as a copy of the product's full SKU property list, or null when the
                // product has none; it is replaced below only when customised-picture attributes
                // exist.
                List<AliProductSkuProperty> aliProductSkuProperties = (aliProduct.SkuPropertyList != null ? aliProduct.SkuPropertyList.ToList<AliProductSkuProperty>() : null);
                if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductSkuProperty>(aliProduct.SkuPropertyList))
                {
                    // Without any customised-picture attributes, the full copied list from above
                    // stays in use.
                    if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductAttribute2>(aliProductAttribute2s))
                    {
                        // Rebuilds the list so it holds only properties of customised-picture
                        // attributes, ordered first by attribute and then by the order of that
                        // attribute's Values, not by the product's own order.
                        aliProductSkuProperties = new List<AliProductSkuProperty>();
                        foreach (AliProductAttribute2 attribute in aliProductAttribute2s)
                        {
                            // Picks the product's SKU properties that belong to the current
                            // attribute; an attribute the product does not use adds nothing.
                            IEnumerable<AliProductSkuProperty> aliProductSkuProperties1 = from a in aliProduct.SkuPropertyList
                                                                                          where a.AttrId == attribute.Id
                                                                                          select a;
                            if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductSkuProperty>(aliProductSkuProperties1))
                            {
                                // Example: if the attribute's Values are [v2, v1] and the product
                                // has properties for v1, v2 and v3, the result gets the v2
                                // property and then the v1 property, and the v3 property is left
                                // out.
                                foreach (AliProductAttributeValue2 value in (attribute as AliProductAttribute2ForSku).Values)
                                {
                                    // Only the first property per value id is added, so several
                                    // properties sharing one AttrValueId contribute one entry.
                                    if (aliProductSkuProperties1.FirstOrDefault<AliProductSkuProperty>((AliProductSkuProperty y) => y.AttrValueId == value.Id) != null)
                                    {
                                        aliProductSkuProperties.Add(aliProductSkuProperties1.FirstOrDefault<AliProductSkuProperty>((AliProductSkuProperty y) => y.AttrValueId == value.Id));
                                    }
                                }
                            }
                        }
                    }
                }
                // The SkuImg option reads the product's general image list (all its entries, not
                // just the first), skipping blank URIs.
                if (((IEnumerable<DownLoadWatermark>)downLoad).Contains<DownLoadWatermark>(DownLoadWatermark.SkuImg))
                {
                    string[] array = (
                        from o in aliProduct.Images
                        select o.ImageUri).ToArray<string>();
                    if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)array))
                    {
                        for (int i = 0; i < ((IEnumerable<string>)array).Count<string>(); i++)
                        {
                            if (!string.IsNullOrWhiteSpace(array[i]))
                            {
                                list.Add(array[i]);
                            }
                        }
                    }
                }
                // With colourAtla set, SkuDetail takes every image in each property's SkuImages;
                // otherwise it takes each property's single CustomImage.
                if (((IEnumerable<DownLoadWatermark>)downLoad).Contains<DownLoadWatermark>(DownLoadWatermark.SkuDetail))
                {
                    if (colourAtla)
                    {
                        if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductSkuProperty>(aliProductSkuProperties))
                        {
                            for (int j = 0; j < aliProductSkuProperties.Count; j++)
                            {
                                AliProductSkuProperty item = aliProductSkuProperties[j];
                                if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductImage>(item.SkuImages))
                                {
                                    AliProductImage[] skuImages = item.SkuImages;
                                    for (int k = 0; k < skuImages.Length; k++)
                                    {
                                        AliProductImage aliProductImage = skuImages[k];
                                        // The null-conditional guards against null entries inside
                                        // SkuImages as well as blank URIs.
                                        if (!string.IsNullOrWhiteSpace(aliProductImage?.ImageUri))
                                        {
                                            list.Add(aliProductImage.ImageUri);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductSkuProperty>(aliProductSkuProperties))
                    {
                        // Branch for categories without colourAtla: one CustomImage URL per
                        // property, skipped when the image is missing or its URI is blank.
                        for (int l = 0; l < aliProductSkuProperties.Count; l++)
                        {
                            AliProductSkuProperty aliProductSkuProperty = aliProductSkuProperties[l];
                            if (aliProductSkuProperty.CustomImage != null && !string.IsNullOrWhiteSpace(aliProductSkuProperty.CustomImage.ImageUri))
                            {
                                list.Add(aliProductSkuProperty.CustomImage.ImageUri);
                            }
                        }
                    }
                }
                // Mirror of the SkuDetail rule: without colourAtla this option takes SkuImages,
                // and with it takes CustomImage. A request with both options therefore collects
                // both kinds of image.
                if (((IEnumerable<DownLoadWatermark>)downLoad).Contains<DownLoadWatermark>(DownLoadWatermark.SkuAttrImg))
                {
                    if (!colourAtla)
                    {
                        if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductSkuProperty>(aliProductSkuProperties))
                        {
                            for (int m = 0; m < aliProductSkuProperties.Count; m++)
                            {
                                AliProductSkuProperty item2 = aliProductSkuProperties[m];
                                if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductImage>(item2.SkuImages))
                                {
                                    AliProductImage[] skuImages = item2.SkuImages;
                                    for (int k = 0; k < skuImages.Length; k++)
                                    {
                                        AliProductImage aliProductImage2 = skuImages[k];
                                        if (!string.IsNullOrWhiteSpace(aliProductImage2?.ImageUri))
                                        {
                                            list.Add(aliProductImage2.ImageUri);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductSkuProperty>(aliProductSkuProperties))
                    {
                        // colourAtla branch: one CustomImage URL per property, skipped when absent
                        // or blank.
                        for (int n = 0; n < aliProductSkuProperties.Count; n++)
                        {
                            AliProductSkuProperty aliProductSkuProperty1 = aliProductSkuProperties[n];
                            if (aliProductSkuProperty1.CustomImage != null && !string.IsNullOrWhiteSpace(aliProductSkuProperty1.CustomImage.ImageUri))
                            {
                                list.Add(aliProductSkuProperty1.CustomImage.ImageUri);
                            }
                        }
                    }
                }
                // Walks every detail locale and collects images from both the web detail and the
                // mobile detail blocks.
                if (((IEnumerable<DownLoadWatermark>)downLoad).Contains<DownLoadWatermark>(DownLoadWatermark.ProductDetail))
                {
                    foreach (DeTailLocale deTailLocale in aliProduct.DetailSourceList)
                    {
                        // Web detail blocks come in three kinds handled below; a block of any
                        // other type contributes nothing.
                        if (LinqExtension.IsEmptyAndGreaterThanZero<ProductDetailNew>(deTailLocale.WebDetail))
                        {
                            foreach (ProductDetailNew webDetail in deTailLocale.WebDetail)
                            {
                                if (webDetail is ProductDetailNewForImge)
                                {
                                    ProductDetailNewForImge productDetailNewForImge = webDetail as ProductDetailNewForImge;
                                    if (productDetailNewForImge != null)
                                    {
                                        MobileDetailForImageItem[] images = productDetailNewForImge.Images;
                                        // Flattens the block's image items into their non-blank
                                        // ImgUrl values; a null Images array gives a null list,
                                        // which the following guard tests.
                                        List<string> list2 = (images != null ? (from w in images
                                                                                where !string.IsNullOrWhiteSpace(w.ImgUrl)
                                                                                select w).Select<MobileDetailForImageItem, string>((MobileDetailForImageItem s) => s.ImgUrl).ToList<string>() : null);
                                        if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)list2))
                                        {
                                            for (int num = 0; num < list2.Count<string>(); num++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(list2[num]))
                                                {
                                                    list.Add(list2[num]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (webDetail is ProductDetailNewFroTextImage)
                                {
                                    // Text-and-image blocks are read the same way as pure image
                                    // blocks, through their Images array.
                                    ProductDetailNewFroTextImage productDetailNewFroTextImage = webDetail as ProductDetailNewFroTextImage;
                                    if (productDetailNewFroTextImage != null)
                                    {
                                        MobileDetailForImageItem[] images1 = productDetailNewFroTextImage.Images;
                                        List<string> list3 = (images1 != null ? (from w in images1
                                                                                  where !string.IsNullOrWhiteSpace(w.ImgUrl)
                                                                                  select w).Select<MobileDetailForImageItem, string>((MobileDetailForImageItem s) => s.ImgUrl).ToList<string>() : null);
                                        if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)list3))
                                        {
                                            for (int num1 = 0; num1 < list3.Count<string>(); num1++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(list3[num1]))
                                                {
                                                    list.Add(list3[num1]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (webDetail is ProductDetailNewForHtml)
                                {
                                    // HTML blocks have no structured image list, so their markup
                                    // is parsed to find embedded image tags.
                                    ProductDetailNewForHtml productDetailNewForHtml = webDetail as ProductDetailNewForHtml;
                                    if (!string.IsNullOrWhiteSpace(productDetailNewForHtml.Contents))
                                    {
                                        HtmlDocument htmlDocument = new HtmlDocument();
                                        htmlDocument.LoadHtml(productDetailNewForHtml.Contents);
                                        // SelectNodes returns null rather than an empty collection
                                        // when no img tag matches, hence the null check.
                                        HtmlNodeCollection nodes = htmlDocument.DocumentNode.SelectNodes("//img");
                                        if (nodes != null)
                                        {
                                            foreach (HtmlNode node in nodes)
                                            {
                                                // A missing src attribute yields the empty default,
                                                // which the blank check then rejects. HtmlDecode
                                                // turns entity-encoded URLs into plain ones, e.g.
                                                // "a.jpg?x=1&amp;y=2" becomes "a.jpg?x=1&y=2".
                                                string str = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                                                if (!string.IsNullOrWhiteSpace(str) && !string.IsNullOrWhiteSpace(str))
                                                {
                                                    list.Add(str);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Mobile detail is read only for image and text-and-image blocks; HTML
                        // blocks in the mobile list are not parsed.
                        if (LinqExtension.IsEmptyAndGreaterThanZero<ProductDetailNew>(deTailLocale.MobileDetail))
                        {
                            foreach (ProductDetailNew productDetailNew in deTailLocale.MobileDetail)
                            {
                                if (productDetailNew is ProductDetailNewForImge)
                                {
                                    ProductDetailNewForImge productDetailNewForImge1 = productDetailNew as ProductDetailNewForImge;
                                    if (productDetailNewForImge1 != null)
                                    {
                                        MobileDetailForImageItem[] mobileDetailForImageItemArray = productDetailNewForImge1.Images;
                                        List<string> list4 = (mobileDetailForImageItemArray != null ? (from w in mobileDetailForImageItemArray
                                                                                                       where !string.IsNullOrWhiteSpace(w.ImgUrl)
                                                                                                       select w).Select<MobileDetailForImageItem, string>((MobileDetailForImageItem s) => s.ImgUrl).ToList<string>() : null);
                                        if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)list4))
                                        {
                                            for (int num2 = 0; num2 < list4.Count<string>(); num2++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(list4[num2]))
                                                {
                                                    list.Add(list4[num2]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (productDetailNew is ProductDetailNewFroTextImage)
                                {
                                    ProductDetailNewFroTextImage productDetailNewFroTextImage1 = productDetailNew as ProductDetailNewFroTextImage;
                                    if (productDetailNewFroTextImage1 != null)
                                    {
                                        MobileDetailForImageItem[] mobileDetailForImageItemArray1 = productDetailNewFroTextImage1.Images;
                                        List<string> list5 = (mobileDetailForImageItemArray1 != null ? (from w in mobileDetailForImageItemArray1
                                                                                                        where !string.IsNullOrWhiteSpace(w.ImgUrl)
                                                                                                        select w).Select<MobileDetailForImageItem, string>((MobileDetailForImageItem s) => s.ImgUrl).ToList<string>() : null);
                                        if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)list5))
                                        {
                                            for (int num3 = 0; num3 < list5.Count<string>(); num3++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(list5[num3]))
                                                {
                                                    list.Add(list5[num3]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Only the first entry of the product's image list is treated as the master image,
                // and it is added only when it is not blank.
                if (((IEnumerable<DownLoadWatermark>)downLoad).Contains<DownLoadWatermark>(DownLoadWatermark.ProductMasterImg))
                {
                    string[] masterImages = (
                        from o in aliProduct.Images
                        select o.ImageUri).ToArray<string>();
                    if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)masterImages) && !string.IsNullOrWhiteSpace(masterImages[0]))
                    {
                        list.Add(masterImages[0]);
                    }
                }
                // This check must stay last in the loop body: the continue statements skip
                // straight to the next product, so any step placed after them would not run for
                // products lacking this option or lacking market images.
                if (!((IEnumerable<DownLoadWatermark>)downLoad).Contains<DownLoadWatermark>(DownLoadWatermark.ProductSizeChart))
                {
                    continue;
                }
                // Market images are read as the Value strings of the product's MarketImages
                // collection; a null collection gives a null array.
                ReadOnlyCollection<CommonModel> marketImages = aliProduct.MarketImages;
                string[] strArray = (marketImages != null ? (
                    from o in marketImages
                    select o.Value).ToArray<string>() : null);
                // A product whose market-image array does not pass the guard adds nothing here and
                // moves on to the next product.
                if (!LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)strArray))
                {
                    continue;
                }
                // Each non-blank market image Value is added in its existing order.
                foreach (string str1 in strArray)
                {
                    if (!string.IsNullOrWhiteSpace(str1))
                    {
                        list.Add(str1);
                    }
                }
            }
            // Runs once after all products, so the lookups happen only after collection is
            // finished.
            if (LinqExtension.IsEmptyAndGreaterThanZero<string>((IEnumerable<string>)list))
            {
                // Distinct is needed because Dictionary.Add throws on a repeated key, and one URL
                // can be gathered more than once. For example, with both SkuImg and
                // ProductMasterImg requested, the first gallery image is added twice. The
                // comparison is the default case-sensitive string equality.
                foreach (string str in list.Distinct<string>())
                {
                    // Each distinct URL becomes a key, with the value returned by Aliimage stored
                    // against it; any exception Aliimage throws propagates out of this method.
                    dictionary.Add(str, aLiImages.Aliimage(str));
                }
            }
            // The caller gets URLs in first-seen order paired with their Aliimage results.
            return dictionary;
        }
    }
}
