/*
 * Rewrites every image reference of a captured product to point at locally saved copies. When no
 * source-to-local map is supplied, it instead gathers those references so they can be downloaded
 * first. It also saves or deletes the product's capture mapping file. disposeAllImage walks the
 * main images, SKU property images, HTML detail, mobile detail, marketing images and per-locale
 * new-style detail in that order, and hands each hit from localImages to SaveImage with a
 * per-section subfolder of the product image path. The product is changed in place, and the list
 * of unresolved URIs is returned.
 */
using HtmlAgilityPack;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// 保存图片,本地Json数据,主要用于保存一些在转化规则修改情况下,但又来不及抓数据的情况使用.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="localImages">采集图片与转化规则后的图片对应的关系</param>
        /// <returns>
        /// 无_localImages，则需要返回待下载图片
        /// </returns>
        private List<string> disposeAllImage(AliProduct product, Dictionary<string, string> localImages)
        {
            // The ID selects the image folder through GetProductImagePath, so a zero or negative
            // ID is rejected before anything is saved.
            if (product.ID <= 0) throw new ArgumentOutOfRangeException("product.Id");
            // One watermark instance for the current shop is shared by every SaveImage call below.
            ImageWaterMark imgWaterMark = ImageWaterMark.EnsureInstance(base.CurrentShop);
            var productImagePath = GetProductImagePath(product.ID, null);
            //无_localImages，则需要返回待下载图片
            var notLocalImages = new List<string>();
            #region 主图
            // Main images go into the pImg subfolder; the other sections use sImg, dImg, mdImg,
            // MImg and dImgNew, so their files stay apart.
            var pImgsPhysicalDirectory = Path.Combine(productImagePath, "pImg");
            if (product.Images != null && product.Images.Length > 0)
            {
                AliProductImage[] imgs = product.Images;
                for (int i = 0; i < imgs.Length; i++)
                {
                    // Two modes repeat in every section. With a non-empty map, each URI is looked
                    // up and replaced by the saved local copy. With a null or empty map, nothing
                    // is saved and the URI is only recorded for download. In map mode, a URI
                    // missing from the map or mapped to an empty value is left unchanged and not
                    // recorded.
                    if (localImages != null && localImages.Any())
                    {
                        string tmpUri = string.Empty;
                        if (localImages.TryGetValue(product.Images[i].ImageUri, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                        {
                            // The file-name prefix is one-based, so i = 0 gives "PImg1_" and i = 1
                            // gives "PImg2_"; the image's own IsWatermark flag decides
                            // watermarking for main images.
                            imgs[i] = AliProductImage.Create(SaveImage(tmpUri, product.Images[i].IsWatermark, imgWaterMark, pImgsPhysicalDirectory, "PImg" + (i + 1) + "_", false, "主图", product.GetMinPrice(), false));
                        }
                    }
                    else

                        notLocalImages.Add(product.Images[i].ImageUri);
                }
                // Writes the entries, some possibly replaced, back to the product.
                product.Images = imgs;
            }
            #endregion

            #region Sku图片

            var sImgsPhysicalDirectory = Path.Combine(productImagePath, "sImg");
            // SKU replacements are gathered here and applied in a second pass after the loop over
            // SkuPropertyList has finished.
            var _skuImages = new List<KeyValuePair<AliProductSkuProperty, AliProductImage>>();
            if (product.SkuPropertyList != null)
            {
                foreach (var skuProperty in product.SkuPropertyList)
                {
                    // Properties without a custom image are skipped in both modes.
                    if (skuProperty.CustomImage != null)//skuProperty
                    {
                        if (localImages != null && localImages.Any())
                        {
                            string tmpUri = string.Empty;
                            if (localImages.TryGetValue(skuProperty.CustomImage.ImageUri, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                            {
                                // Files are named by the property's CustomAttrValue plus "_", so
                                // two properties with the same value get the same prefix.
                                _skuImages.Add(new KeyValuePair<AliProductSkuProperty, AliProductImage>(skuProperty, AliProductImage.Create(
                                      SaveImage(tmpUri, skuProperty.CustomImage.IsWatermark, imgWaterMark, sImgsPhysicalDirectory, skuProperty.CustomAttrValue + "_", false, "SKU图片", product.GetMinPrice(), false)
                                  )));
                            }
                        }
                        else

                            notLocalImages.Add(skuProperty.CustomImage.ImageUri);
                    }
                }
                foreach (var item in _skuImages)
                {
                    // Swaps the saved image onto the same property object taken from
                    // product.SkuPropertyList.
                    item.Key.CustomImage = item.Value;//重新替换属性值图片
                }
            }
            #endregion

            #region 详情(Web+APP)

            var detail = product.Detail;
            if (!string.IsNullOrWhiteSpace(detail))
            {
                var dImgsPhysicalDirectory = Path.Combine(productImagePath, "dImg");
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(detail);
                // HtmlAgilityPack returns null, not an empty collection, when no img node matches,
                // hence the null check.
                var docs = doc.DocumentNode.SelectNodes("//img");
                if (docs != null)
                {
                    Int32 i = 0;

                    foreach (HtmlNode node in docs)
                    {
                        // The src is HTML-decoded so it can match raw URI keys in localImages; for
                        // example, "a.jpg?x=1&amp;y=2" becomes "a.jpg?x=1&y=2" before the lookup.
                        var src = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                        if (!string.IsNullOrWhiteSpace(src))
                        {
                            // A watermark="true" attribute on the img tag marks the image for
                            // watermarking; a missing or unparsable attribute reads as false.
                            var isWatermark = node.GetAttributeValue("watermark", false);
                            i++;
                            if (localImages != null && localImages.Any())
                            {
                                string tmpUri = string.Empty;
                                if (localImages.TryGetValue(src, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                    src = SaveImage(tmpUri, isWatermark, imgWaterMark, dImgsPhysicalDirectory, "", false, "描述图片", product.GetMinPrice(), false);
                            }
                            else
                                notLocalImages.Add(src);

                            // The src is re-encoded before being written back; this runs in both
                            // modes, so even with no map the detail HTML is re-serialized.
                            node.SetAttributeValue("src", HttpUtility.HtmlEncode(src));
                            // The marker attribute is dropped once it has been read, so it does
                            // not remain in the stored HTML.
                            if (isWatermark)
                                node.Attributes.Remove("watermark");
                        }
                    }
                    // The re-serialized HTML is taken only when img nodes were found; otherwise
                    // the original detail text is assigned back unchanged.
                    detail = doc.DocumentNode.InnerHtml;
                }
                product.Detail = detail;
            }
            #region 手机详情
            // Mobile detail is an array of typed blocks, and only blocks whose Type is Image are
            // handled.
            var pdts = product.MobileDetail;
            if (pdts != null)
            {
                var dImgsPhysicalDirectory = Path.Combine(productImagePath, "mdImg");
                for (int index = 0; index < pdts.Length; index++)
                {
                    if (pdts[index].Type == MobileDetailType.Image)
                    {
                        // The as-cast yields null if a block reports the Image type but is not a
                        // MobileDetailForImage, and such a block is skipped.
                        var imgs = (pdts[index] as MobileDetailForImage);
                        if (imgs != null)
                            for (int j = 0; j < imgs.Images.Length; j++)
                            {
                                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                                // Each bare URL is wrapped in a one-image HTML snippet so the same
                                // decode, lookup and encode steps as the web detail apply to it.
                                doc.LoadHtml(string.Format("<p><img src=\"{0}\"/></p>", imgs.Images[j].ImgUrl));
                                var docs = doc.DocumentNode.SelectNodes("//img");
                                // After processing, the wrapper text is stripped off the
                                // serialized snippet so ImgUrl holds only the encoded src value;
                                // this depends on the parser writing the tag back as <p><img
                                // src="..."></p>.
                                if (docs != null)
                                {
                                    Int32 i = 0;
                                    foreach (HtmlNode node in docs)
                                    {
                                        var src = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                                        if (!string.IsNullOrWhiteSpace(src))
                                        {
                                            var isWatermark = node.GetAttributeValue("watermark", false);
                                            i++;
                                            if (localImages != null && localImages.Any())
                                            {
                                                string tmpUri = string.Empty;
                                                // Mobile detail images are always saved with
                                                // watermarking off, whatever the tag's watermark
                                                // attribute says.
                                                if (localImages.TryGetValue(src, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                                    src = SaveImage(tmpUri, false, imgWaterMark, dImgsPhysicalDirectory, "", false, "手机描述图片", product.GetMinPrice(), false);
                                            }
                                            else
                                                notLocalImages.Add(src);

                                            // The stored ImgUrl therefore ends up HTML-encoded,
                                            // for example "&amp;" in place of "&".
                                            node.SetAttributeValue("src", HttpUtility.HtmlEncode(src));
                                            if (isWatermark)
                                                node.Attributes.Remove("watermark");
                                        }
                                    }
                                    (pdts[index] as MobileDetailForImage).Images[j].ImgUrl = doc.DocumentNode.InnerHtml.Replace("<p><img src=\"", "").Replace("\"></p>", "");
                                }
                            }
                    }
                }
                // Assigns back the array whose image entries were edited above.
                product.MobileDetail = pdts;//重新赋回值
            }
            #endregion


            #region 营销
            // Marketing images are processed only when IsEmptyAndGreaterThanZero returns true for
            // the collection.
            if (product.MarketImages.IsEmptyAndGreaterThanZero())
            {
                var _marketImages = new List<CommonModel>();
                foreach (var arg in product.MarketImages)
                {
                    // An entry with a blank Value keeps its Name with a null value and is never
                    // looked up or recorded.
                    if (string.IsNullOrWhiteSpace(arg.Value))
                        _marketImages.Add(new CommonModel(arg.Name, null));
                    else
                    {
                        var mImgsPhysicalDirectory = Path.Combine(productImagePath, "MImg");
                        // uri defaults to the original value, so an entry not found in the map
                        // keeps its remote URI.
                        var uri = arg.Value;
                        if (localImages != null && localImages.Any())
                        {
                            string tmpUri = string.Empty;
                            if (localImages.TryGetValue(arg.Value, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                uri = SaveImage(tmpUri, false, imgWaterMark, mImgsPhysicalDirectory, "", false, "营销图片", product.GetMinPrice(), false);
                        }
                        else
                            notLocalImages.Add(arg.Value);

                        var img = new CommonModel(arg.Name, uri);
                        _marketImages.Add(img);
                    }
                }
                // The list is rebuilt in the original order and stored as a new read-only
                // collection, even when nothing was saved.
                product.MarketImages = new ReadOnlyCollection<CommonModel>(_marketImages);
            }
            #endregion


            #region 详情(新版，协议后)
            if (product.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                // indexImg is a single counter across all locales and both web and mobile blocks,
                // so prefixes keep rising rather than restarting per locale.
                int indexImg = 0;
                var dImgsPhysicalDirectory = Path.Combine(productImagePath, "dImgNew");
                foreach (var item in product.DetailSourceList.ToList<DeTailLocale>())
                {
                    if (item.WebDetail.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var web in item.WebDetail)
                        {
                            if (web is ProductDetailNewForImge)
                            {
                                var _web = web as ProductDetailNewForImge;
                                if (_web != null && _web.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var webImage in _web.Images)
                                    {
                                        // The counter is incremented before the name is built, so
                                        // the first image (indexImg = 1) gets the prefix
                                        // "DImgNew2_" and the next gets "DImgNew3_".
                                        indexImg++;
                                        if (localImages != null && localImages.Any())
                                        {
                                            string tmpUri = string.Empty;
                                            if (localImages.TryGetValue(webImage.ImgUrl, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                                webImage.ImgUrl = SaveImage(tmpUri, false, imgWaterMark, dImgsPhysicalDirectory, "DImgNew" + (indexImg + 1) + "_", false, "新版描述", product.GetMinPrice(), false);
                                        }
                                        else
                                            notLocalImages.Add(webImage.ImgUrl);
                                    }
                                }
                            }
                            else if (web is ProductDetailNewFroTextImage)
                            {
                                // Text-and-image blocks are treated exactly like image-only blocks
                                // and share the same counter.
                                var _web = web as ProductDetailNewFroTextImage;
                                if (_web != null && _web.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var webImage in _web.Images)
                                    {
                                        indexImg++;
                                        if (localImages != null && localImages.Any())
                                        {
                                            string tmpUri = string.Empty;
                                            if (localImages.TryGetValue(webImage.ImgUrl, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                                webImage.ImgUrl = SaveImage(tmpUri, false, imgWaterMark, dImgsPhysicalDirectory, "DImgNew" + (indexImg + 1) + "_", false, "新版描述", product.GetMinPrice(), false);
                                        }
                                        else
                                            notLocalImages.Add(webImage.ImgUrl);
                                    }
                                }
                            }
                            else if (web is ProductDetailNewForHtml)
                            {
                                var _web = web as ProductDetailNewForHtml;
                                // HTML blocks reuse the decode, lookup and encode steps of the old
                                // detail but do not advance indexImg, so all images in one block
                                // share a prefix ("DImgNew1_" if no image came before). Unlike
                                // image blocks, they pass the tag's watermark attribute on to
                                // SaveImage.
                                if (!string.IsNullOrWhiteSpace(_web.Contents))
                                {
                                    var doc = new HtmlAgilityPack.HtmlDocument();
                                    doc.LoadHtml(_web.Contents);
                                    var docs = doc.DocumentNode.SelectNodes("//img");
                                    if (docs != null)
                                    {
                                        Int32 i = 0;

                                        foreach (HtmlNode node in docs)
                                        {
                                            var src = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                                            if (!string.IsNullOrWhiteSpace(src))
                                            {
                                                var isWatermark = node.GetAttributeValue("watermark", false);
                                                i++;
                                                if (localImages != null && localImages.Any())
                                                {
                                                    string tmpUri = string.Empty;
                                                    if (localImages.TryGetValue(src, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                                        src = SaveImage(tmpUri, isWatermark, imgWaterMark, dImgsPhysicalDirectory, "DImgNew" + (indexImg + 1) + "_", false, "描述图片", product.GetMinPrice(), false);
                                                }
                                                else
                                                    notLocalImages.Add(src);

                                                node.SetAttributeValue("src", HttpUtility.HtmlEncode(src));
                                                if (isWatermark)
                                                    node.Attributes.Remove("watermark");
                                            }
                                        }
                                        // Contents is replaced only when the block contained img
                                        // nodes.
                                        _web.Contents = doc.DocumentNode.InnerHtml;
                                    }
                                }
                            }
                        }
                    }
                    //手机版
                    if (item.MobileDetail.IsEmptyAndGreaterThanZero())
                    {
                        // Mobile blocks of the new detail handle only the image and text-and-image
                        // types; any other block type is left untouched. Their files also go into
                        // the dImgNew folder.
                        foreach (var web in item.MobileDetail)
                        {
                            if (web is ProductDetailNewForImge)
                            {
                                var _web = web as ProductDetailNewForImge;
                                if (_web != null && _web.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var webImage in _web.Images)
                                    {
                                        indexImg++;
                                        if (localImages != null && localImages.Any())
                                        {
                                            string tmpUri = string.Empty;
                                            if (localImages.TryGetValue(webImage.ImgUrl, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                                webImage.ImgUrl = SaveImage(tmpUri, false, imgWaterMark, dImgsPhysicalDirectory, "DImgNew" + (indexImg + 1) + "_", false, "新版描述", product.GetMinPrice(), false);
                                        }
                                        else
                                            notLocalImages.Add(webImage.ImgUrl);
                                    }
                                }
                            }
                            else if (web is ProductDetailNewFroTextImage)
                            {
                                var _web = web as ProductDetailNewFroTextImage;
                                if (_web != null && _web.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var webImage in _web.Images)
                                    {
                                        indexImg++;
                                        if (localImages != null && localImages.Any())
                                        {
                                            string tmpUri = string.Empty;
                                            if (localImages.TryGetValue(webImage.ImgUrl, out tmpUri) && !string.IsNullOrEmpty(tmpUri))
                                                webImage.ImgUrl = SaveImage(tmpUri, false, imgWaterMark, dImgsPhysicalDirectory, "DImgNew" + (indexImg + 1) + "_", false, "新版描述", product.GetMinPrice(), false);
                                        }
                                        else
                                            notLocalImages.Add(webImage.ImgUrl);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion


            #endregion
            // The list is empty whenever localImages had entries. Otherwise it holds each image
            // URI met, in section order, with duplicates kept; blank HTML src values and blank
            // marketing values are not included.
            return notLocalImages;
        }

        /// <summary>
        /// 保存产品在映射文件
        /// </summary>
        /// <param name="product">The product.</param>
        public void SaveMappingFile(AliProduct product)
        {
            // The mapping file is kept only for a product with a positive ID, no ProductId value
            // yet, and non-null mapping info.
            if (product.ID > 0
                && !product.ProductId.HasValue
                && product.CaptureMappingInfo != null)
            {
                CaptureMappingFileBLL.SaveMappingFile(this.CurrentShop, product.ID, product.CaptureMappingInfo);
            }
            else
            {
                // In every other case the in-memory mapping info is cleared and the file for
                // product.ID is deleted, so the object and the stored file agree.
                product.CaptureMappingInfo = null;
                CaptureMappingFileBLL.DeleteMappingFile(this.CurrentShop, product.ID);
            }
        }
    }
}
