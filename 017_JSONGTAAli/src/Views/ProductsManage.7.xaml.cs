/*
 * Replaces image links inside a batch of products with translated ones, for each kind of image the
 * caller picked in the DownLoadWatermark array. Each link on a product is looked up in
 * dictionaryImages to get a key. That key is matched against the InitialImagesUrl of a Translate
 * entry in imagesDatas, and a non-blank TranslatedImagesUrl then replaces the link. Main images,
 * SKU images, custom SKU images, detail blocks (including img tags inside HTML detail), the
 * main-video option and market images each have their own block. Links without a translation stay
 * as they were, and each product is passed to EnsureLocalLatest after its links are rewritten.
 */
using HtmlAgilityPack;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.ControlLibrary.Properties;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsManage : Page
    {
        /// <summary>
        /// Changes the products in pros and returns nothing. Every non-blank link met in a selected
        /// kind must be a key of dictionaryImages, because the indexer is used directly and a
        /// missing key throws KeyNotFoundException. Example: a main image link A, with
        /// dictionaryImages[A] = B and an imagesDatas entry with InitialImagesUrl B, Type Translate
        /// and TranslatedImagesUrl C, becomes AliProductImage.Create(C). If C is blank or no such
        /// entry exists, A is kept.
        /// </summary>
        private void ImagesDataSave(DownLoadWatermark[] downLoad, List<AliProduct> pros, List<ImagesData> imagesDatas,
            Dictionary<string, string> dictionaryImages)
        {
            // Products are handled one at a time, and the category lookups below run again for
            // each product even when products share a category.
            foreach (AliProduct item in pros)
            {
                // This category flag decides which SKU image field the SkuImage and SkuCustomImage
                // options target further down; the two options swap targets when it flips.
                bool enableimgColor = ProductCategory2BLL.CreateInstance(_viewModel.CurrentShop).GetColourAtla(item.CategoryId);
                // Keeps only the SKU attributes of the product's category that are marked
                // CustomizedPic; these decide which SKU properties survive when the list is
                // rebuilt below.
                var newAtts = _viewModel.ProductBLL.CategoryBLL.GetProductAttributes(item.CategoryId, false, true).Where(i => i is AliProductAttribute2ForSku && (i as AliProductAttribute2ForSku).CustomizedPic);

                // Starts as a list of all the product's SKU properties, or null when
                // SkuPropertyList is null; the SKU blocks below check it with
                // IsEmptyAndGreaterThanZero before looping.
                List<AliProductSkuProperty> skupp = item.SkuPropertyList?.ToList();
                // When both the product's SKU properties and the CustomizedPic attributes pass the
                // check, the list is rebuilt so that only properties of those attributes remain,
                // ordered by each attribute's Values.
                if (item.SkuPropertyList.IsEmptyAndGreaterThanZero() && newAtts.IsEmptyAndGreaterThanZero())
                {
                    skupp = new List<AliProductSkuProperty>();
                    foreach (AliProductAttribute2 Attribute in newAtts)
                    {
                        // Lazy filter on the product's properties for this attribute; it is
                        // evaluated again on every FirstOrDefault call below.
                        var aliProductSkuProperties = item.SkuPropertyList.Where(i => i.AttrId == Attribute.Id);
                        if (aliProductSkuProperties.IsEmptyAndGreaterThanZero())
                        {
                            // Walks the category's value order, not the product's: values ordered
                            // 3, 1 with product properties for 1 and 3 give the list 3, 1. Only
                            // the first property per value id is added, so duplicate value ids
                            // collapse to one, and properties whose value id is not in Values are
                            // dropped.
                            foreach (var value in (Attribute as AliProductAttribute2ForSku).Values)
                            {
                                if (aliProductSkuProperties.FirstOrDefault(y => y.AttrValueId == value.Id) != null)
                                {
                                    skupp.Add(aliProductSkuProperties.FirstOrDefault(y => y.AttrValueId == value.Id));
                                }
                            }
                        }
                    }
                }

                // Main images are replaced by index, so a translated link takes the same position
                // as the link it replaces.
                if (downLoad.Contains(DownLoadWatermark.Image))
                {
                    //商城主图
                    if (item.Images.IsEmptyAndGreaterThanZero())
                    {
                        for (int i = 0; i < item.Images.Count(); i++)
                        {
                            string keystr = item.Images[i]?.ImageUri;
                            // The blank check on keystr runs first, so the dictionary is indexed
                            // only for non-blank links; the second check skips links that map to a
                            // blank key.
                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                            {
                                // A match needs both the mapped key and the Translate type, so
                                // imagesDatas entries of any other ImagesDataType are never used;
                                // the same search runs again for the assignment.
                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                {
                                    item.Images[i] = AliProductImage.Create(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                }
                            }
                        }
                    }
                }

                if (downLoad.Contains(DownLoadWatermark.SkuImage))
                {
                    // With the category flag on, SkuImage rewrites the entries of each SKU
                    // property's SkuImages array; with it off, it rewrites the single CustomImage
                    // instead.
                    if (enableimgColor)
                    {
                        if (skupp.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skupp.Count; i++)
                            {
                                var sku = skupp[i];
                                if (sku.SkuImages.IsEmptyAndGreaterThanZero())
                                {
                                    // Entries are replaced inside the existing array by index, so
                                    // its length and order stay the same.
                                    for (int j = 0; j < sku.SkuImages.Length; j++)
                                    {
                                        string keystr = sku.SkuImages[j]?.ImageUri;
                                        if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                        {
                                            if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                sku.SkuImages[j] = AliProductImage.Create(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (skupp.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skupp.Count; i++)
                            {
                                var sku = skupp[i];
                                // A property without a CustomImage gives a null key and is skipped
                                // by the blank check.
                                string keystr = sku.CustomImage?.ImageUri;
                                if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                {
                                    if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                    {
                                        sku.CustomImage = AliProductImage.Create(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                    }
                                }
                            }
                        }
                    }
                }

                // Mirrors the SkuImage block with the flag reversed: flag off rewrites SkuImages,
                // flag on rewrites CustomImage. Selecting both options therefore touches both
                // fields whichever way the flag is set.
                if (downLoad.Contains(DownLoadWatermark.SkuCustomImage))
                {
                    if (!enableimgColor)
                    {
                        if (skupp.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skupp.Count; i++)
                            {
                                var sku = skupp[i];
                                if (sku.SkuImages.IsEmptyAndGreaterThanZero())
                                {
                                    for (int j = 0; j < sku.SkuImages.Length; j++)
                                    {
                                        string keystr = sku.SkuImages[j]?.ImageUri;
                                        if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                        {
                                            if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                sku.SkuImages[j] = AliProductImage.Create(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (skupp.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skupp.Count; i++)
                            {
                                var sku = skupp[i];
                                string keystr = sku.CustomImage?.ImageUri;
                                if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                {
                                    if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                    {
                                        sku.CustomImage = AliProductImage.Create(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                    }
                                }
                            }
                        }
                    }
                }

                // Covers WebDetail and MobileDetail of every detail source; ImgUrl is overwritten
                // on the existing image objects rather than replacing them.
                if (downLoad.Contains(DownLoadWatermark.Detail))
                {
                    foreach (var aa in item.DetailSourceList)
                    {
                        if (aa.WebDetail.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var bb in aa.WebDetail)
                            {
                                // Each detail block is matched by its runtime type; blocks of any
                                // other type are left untouched.
                                if (bb is ProductDetailNewForImge)
                                {
                                    ProductDetailNewForImge cc = bb as ProductDetailNewForImge;
                                    if (cc != null && cc.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        for (int i = 0; i < cc.Images.Count(); i++)
                                        {
                                            string keystr = cc.Images[i]?.ImgUrl;
                                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                            {
                                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    cc.Images[i].ImgUrl = imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (bb is ProductDetailNewFroTextImage)
                                {
                                    // Text-image blocks go through the same lookup as image
                                    // blocks, using their own Images list.
                                    ProductDetailNewFroTextImage dd = bb as ProductDetailNewFroTextImage;
                                    if (dd != null && dd.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        for (int i = 0; i < dd.Images.Count(); i++)
                                        {
                                            string keystr = dd.Images[i]?.ImgUrl;
                                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                            {
                                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    dd.Images[i].ImgUrl = imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (bb is ProductDetailNewForHtml)
                                {
                                    // HTML blocks are parsed so that links inside img tags can be
                                    // swapped without rewriting the rest of the markup by hand.
                                    ProductDetailNewForHtml ee = bb as ProductDetailNewForHtml;
                                    if (!string.IsNullOrWhiteSpace(ee.Contents))
                                    {
                                        HtmlDocument hd = new HtmlDocument();
                                        hd.LoadHtml(ee.Contents);
                                        // SelectNodes returns null when the markup has no img tag,
                                        // hence the null check before looping.
                                        var nodeCollection = hd.DocumentNode.SelectNodes("//img");
                                        if (nodeCollection != null)
                                        {
                                            foreach (var htmlNode in nodeCollection)
                                            {
                                                // The src attribute is HTML-decoded before lookup
                                                // because dictionary keys are raw links. For
                                                // example, "&amp;" in the markup must become "&" to
                                                // match.
                                                string keystr = System.Web.HttpUtility.HtmlDecode(htmlNode.GetAttributeValue("src", string.Empty));
                                                // A missing src yields the empty default and is
                                                // skipped before the dictionary is indexed.
                                                if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                                {
                                                    if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                    {
                                                        // The translated link is HTML-encoded before being
                                                        // set, the reverse of the decoding done when src was
                                                        // read.
                                                        htmlNode.SetAttributeValue("src", System.Web.HttpUtility.HtmlEncode(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl));
                                                    }
                                                }
                                            }
                                            // Contents is written back only when at least one img
                                            // node was found; markup without img tags keeps its
                                            // original string.
                                            ee.Contents = hd.DocumentNode.InnerHtml;
                                        }
                                    }
                                }
                            }
                        }

                        if (aa.MobileDetail.IsEmptyAndGreaterThanZero())
                        {
                            // Mobile detail handles image and text-image blocks only; HTML blocks
                            // in MobileDetail are not rewritten here.
                            foreach (var bb in aa.MobileDetail)
                            {
                                if (bb is ProductDetailNewForImge)
                                {
                                    ProductDetailNewForImge cc = bb as ProductDetailNewForImge;
                                    if (cc != null && cc.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        for (int i = 0; i < cc.Images.Count(); i++)
                                        {
                                            string keystr = cc.Images[i]?.ImgUrl;
                                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                            {
                                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    cc.Images[i].ImgUrl = imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (bb is ProductDetailNewFroTextImage)
                                {
                                    ProductDetailNewFroTextImage dd = bb as ProductDetailNewFroTextImage;
                                    if (dd != null && dd.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        for (int i = 0; i < dd.Images.Count(); i++)
                                        {
                                            string keystr = dd.Images[i]?.ImgUrl;
                                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                                            {
                                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    dd.Images[i].ImgUrl = imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                // Goes through the product's image list as an array and stops at the first link
                // that has a translation.
                if (downLoad.Contains(DownLoadWatermark.MainVideo))
                {
                    AliProductImage[] images = item.Images.ToArray();
                    if (images.IsEmptyAndGreaterThanZero())
                    {
                        for (int i = 0; i < images.Length; i++)
                        {
                            string keystr = images[i]?.ImageUri;
                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                            {
                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                {
                                    images[i] = AliProductImage.Create(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                    // Ends the loop after one replacement, so at most one entry is
                                    // changed here; if entries 0 and 2 both have translations,
                                    // only entry 0 is replaced.
                                    break;
                                }
                            }
                        }
                    }
                }

                // Market images keep their link in Value, which is overwritten on the existing
                // objects.
                if (downLoad.Contains(DownLoadWatermark.MarketImg))
                {
                    if (item.MarketImages.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var img in item.MarketImages)
                        {
                            // A null market image entry gives a null key and is skipped by the
                            // blank check.
                            string keystr = img?.Value;
                            if (!string.IsNullOrWhiteSpace(keystr) && !string.IsNullOrWhiteSpace(dictionaryImages[keystr]))
                            {
                                if (!string.IsNullOrWhiteSpace(imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                {
                                    img.Value = imagesDatas.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[keystr] && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                }
                            }
                        }
                    }
                }

                // Runs once per product after every selected kind has been rewritten, so it
                // receives the product with its final links; the flag arguments are the same for
                // every product.
                _viewModel.ProductBLL.EnsureLocalLatest(item, false, true, false, null, false, false);
            }
        }
    }
}
