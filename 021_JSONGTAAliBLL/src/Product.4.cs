/*
 * Localises a product's images (main, SKU, marketing and description) into a per-product folder
 * and rewrites the product so that it points at the saved copies. SaveAllImage decides from the
 * requested DownLoadWatermark modes which sections to process and hands each image to a SaveImage
 * overload. Description images go through tryImageSave, which uses a dictionary shared across the
 * whole description so that a repeated image is saved only once. GetProductImagePath and
 * GetImageKey supply the target folder and the cache key, and the SaveImage shown at the end
 * copies, downloads or watermarks a single file and falls back to the source URI whenever it
 * cannot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web;
using HtmlAgilityPack;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using JSON.Trackers;

namespace JSON.GTA.Ali.BLL
{
    // ReSharper disable once InconsistentNaming
    public partial class Product : BaseBll
    {
        /// <summary>
        /// Replaces the image references on product with saved copies, section by section, and
        /// mutates product in place. When isFileExists is false every enabled section is processed;
        /// when it is true a section (or, for marketing and HTML images, a single image) is
        /// processed only if ValidationImageExists accepts its URLs.
        /// </summary>
        private void SaveAllImage(AliProduct product, bool isDownloadImage, DownLoadWatermark[] downLoadImageWay,
            bool isFileExists, bool isBatchSave, OnlineShop shop = null)
        {
            // Rejected before anything else because the ID is also the folder name used by
            // GetProductImagePath.
            if (product.ID <= 0)
            {
                throw new ArgumentOutOfRangeException("product.Id");
            }

            // One watermark object is taken from CurrentShop and passed to every save below; the
            // shop argument only changes the target directory.
            ImageWaterMark waterMark = ImageWaterMark.EnsureInstance(CurrentShop);

            // Every section writes into a subfolder of this path: pImg, sImg, MImg and dImgNew.
            string imagePath = GetProductImagePath(product.ID, shop);

            // Main switches on all four sections. Otherwise each flag needs its own mode; for
            // example, {Sku} enables only the SKU section, and {MobileDescription} enables only
            // the main images.
            bool isThereInitMaster = downLoadImageWay.Contains(DownLoadWatermark.Main) ||
                                     downLoadImageWay.Contains(DownLoadWatermark.MobileDescription) ||
                                     downLoadImageWay.Contains(DownLoadWatermark.ProductDetail);
            bool isThereInitSku = downLoadImageWay.Contains(DownLoadWatermark.Main) ||
                                  downLoadImageWay.Contains(DownLoadWatermark.Sku);
            bool isThereInitMarket = downLoadImageWay.Contains(DownLoadWatermark.Main) ||
                                     downLoadImageWay.Contains(DownLoadWatermark.Marketing);
            bool isThereInitDetail = downLoadImageWay.Contains(DownLoadWatermark.Main) ||
                                     downLoadImageWay.Contains(DownLoadWatermark.ThisSite);

            //判断是否生成商品主图
            if (product.Images != null && product.Images.Length > 0 && isThereInitMaster)
            {
                //商品路径
                string pImgPath = Path.Combine(imagePath, "pImg");

                //商品图片
                List<string> imgList = product.Images.Where(w => !string.IsNullOrWhiteSpace(w.ImageUri))
                    .Select(s => s.ImageUri)
                    .ToList();
                // Validation covers only non-blank URIs, but the loop below still walks every
                // entry in product.Images.
                if (!isFileExists || ValidationImageExists(imgList))
                {
                    // Built as a new array of the same length and swapped in at the end, so every
                    // slot is filled in the same order as the source.
                    AliProductImage[] newAliProductImages = new AliProductImage[product.Images.Length];

                    for (int i = 0; i < product.Images.Length; i++)
                    {
                        //是否添加水印&下载图片到服务器
                        if (downLoadImageWay.Contains(DownLoadWatermark.ProductDetail))
                        {
                            // In ProductDetail mode only the first image is re-saved (prefix
                            // "PImg1_"); the rest keep their original objects.
                            if (i == 0)
                            {
                                newAliProductImages[i] = AliProductImage.Create(
                                    SaveImage(product.Images[i].ImageUri, true, waterMark, pImgPath,
                                        string.Format("PImg{0}_", (i + 1)), isDownloadImage,
                                        "主图", product.GetMinPrice(), isBatchSave));
                            }
                            else
                            {
                                newAliProductImages[i] = product.Images[i];
                            }
                        }
                        else
                        {
                            // Without ProductDetail, image i is saved with the prefix
                            // "PImg{i+1}_", so the third image becomes "PImg3_".
                            newAliProductImages[i] = AliProductImage.Create(SaveImage(product.Images[i].ImageUri, true,
                                waterMark, pImgPath, string.Format("PImg{0}_", (i + 1)), isDownloadImage,
                                "主图", product.GetMinPrice(), isBatchSave));
                        }

                        // The upload-failure flag is copied from the old image so that re-saving
                        // does not clear it.
                        newAliProductImages[i].IsUploadFail = product.Images[i].IsUploadFail;
                    }

                    product.Images = newAliProductImages;
                }
            }


            //判断是否生成子库存 商品sku图
            string skuImagePath = Path.Combine(imagePath, "sImg");
            // Custom SKU images are collected here and assigned after the loop; the 50 is only an
            // initial capacity.
            List<KeyValuePair<AliProductSkuProperty, AliProductImage>> skuList =
                new List<KeyValuePair<AliProductSkuProperty, AliProductImage>>(50);
            if (product.SkuPropertyList != null && isThereInitSku)
            {
                List<string> skuImgList =
                    product.SkuPropertyList.Where(c => c.CustomImage != null)
                        .Select(s => s.CustomImage)
                        .Where(w => !string.IsNullOrWhiteSpace(w.ImageUri))
                        .Select(m => m.ImageUri)
                        .ToList();
                // If validation fails, skuList stays empty and the assignment loop below changes
                // nothing.
                if (!isFileExists || ValidationImageExists(skuImgList))
                {
                    foreach (var aliProductSkuProperty in product.SkuPropertyList)
                    {
                        if (aliProductSkuProperty.CustomImage != null)
                        {
                            // The SKU value text plus "_" is the file prefix, so every image of
                            // one SKU value shares a prefix.
                            AliProductImage aliImage = AliProductImage.Create(SaveImage(aliProductSkuProperty.CustomImage.ImageUri, true, waterMark, skuImagePath,
                                aliProductSkuProperty.CustomAttrValue + "_", isDownloadImage, "SKU图片", product.GetMinPrice(),
                                isBatchSave));

                            aliImage.IsUploadFail = aliProductSkuProperty.CustomImage.IsUploadFail;

                            skuList.Add(
                                new KeyValuePair<AliProductSkuProperty, AliProductImage>(aliProductSkuProperty,
                                    aliImage));
                        }

                        // SKU gallery images are handled separately from the single custom image
                        // but use the same folder and prefix.
                        if (aliProductSkuProperty.SkuImages.IsEmptyAndGreaterThanZero())
                        {
                            // Copied to a list so that entries can be replaced by index and
                            // written back as a new array.
                            var aliSkuPicture = aliProductSkuProperty.SkuImages.ToList();
                            for (int i = 0; i < aliSkuPicture.Count(); i++)
                            {
                                // Null entries and blank URLs are left untouched in their slots.
                                if (!string.IsNullOrWhiteSpace(aliSkuPicture[i]?.ImageUri))
                                {
                                    var isUploadFail = aliSkuPicture[i].IsUploadFail;
                                    aliSkuPicture[i] = AliProductImage.Create(SaveImage(aliSkuPicture[i].ImageUri, true,
                                        waterMark, skuImagePath, aliProductSkuProperty.CustomAttrValue + "_",
                                        isDownloadImage, "SKU图片", product.GetMinPrice(), isBatchSave));
                                    aliSkuPicture[i].IsUploadFail = isUploadFail;
                                }
                            }
                            aliProductSkuProperty.SkuImages = aliSkuPicture.ToArray();
                        }
                    }
                }

                // Applies the saved custom images only after the SKU loop has finished with the
                // originals.
                foreach (var sku in skuList)
                {
                    sku.Key.CustomImage = sku.Value;
                }
            }

            //判断是否生成营销图片链接
            if (product.MarketImages.IsEmptyAndGreaterThanZero() && isThereInitMarket)
            {
                // Rebuilt from scratch: an entry whose URL is blank keeps its name with a null
                // value, and an entry that fails validation is left out entirely.
                List<CommonModel> marketImages = new List<CommonModel>();
                foreach (var marketImage in product.MarketImages)
                {
                    if (string.IsNullOrWhiteSpace(marketImage.Value))
                    {
                        marketImages.Add(new CommonModel(marketImage.Name, null));
                    }
                    else
                    {
                        // Each marketing image is validated on its own, so one missing image drops
                        // only that entry.
                        if (isFileExists)
                        {
                            if (!ValidationImageExists(new List<string>() {marketImage.Value}))
                            {
                                continue;
                            }
                        }
                        string marketFilePath = Path.Combine(imagePath, "MImg");
                        // Marketing images are saved with watermarking off and no file prefix.
                        var imagePathName = SaveImage(marketImage.Value, false, waterMark, marketFilePath, string.Empty,
                            isDownloadImage, "营销图片", product.GetMinPrice(), isBatchSave);
                        CommonModel data = new CommonModel(marketImage.Name, imagePathName);

                        marketImages.Add(data);
                    }
                }

                // Stored back as a read-only wrapper over the rebuilt list.
                product.MarketImages = new ReadOnlyCollection<CommonModel>(marketImages);
            }

            //判断是否生成商品详情描述链接
            if (isThereInitDetail && product.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                // Numbers description files across desktop HTML images; it is passed by value to
                // DescribeImagesSave, so that method numbers from the current value.
                int detailImageTotalCounter = 0;
                string detailImagePath = Path.Combine(imagePath, "dImgNew");
                // Shared by every locale and by both desktop and mobile modules, so an image that
                // appears in several places is saved once and the same new path is reused.
                Dictionary<string, string> imgDicy = new Dictionary<string, string>();

                // The locale objects are changed in place and the list is reassigned at the end.
                List<DeTailLocale> detailList = product.DetailSourceList.ToList();
                foreach (var t in detailList)
                {
                    #region 桌面模块

                    if (t.WebDetail.IsEmptyAndGreaterThanZero())
                    {
                        // The count is re-read on every pass because modules can be removed during
                        // the loop.
                        for (int j = 0; j < t.WebDetail.Count(); j++)
                        {
                            if (t.WebDetail[j] is ProductDetailNewForImge)
                            {
                                ProductDetailNewForImge wImage = t.WebDetail[j] as ProductDetailNewForImge;
                                if (wImage != null)
                                {
                                    List<string> imgList = wImage.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl))
                                        .Select(s => s.ImgUrl)
                                        .ToList();
                                    if (!isFileExists || ValidationImageExists(imgList))
                                    {
                                        DescribeImagesSave(wImage.Images, detailImageTotalCounter, isDownloadImage,
                                            waterMark,
                                            detailImagePath, imgDicy, false, product.GetMinPrice(), isBatchSave);
                                    }


                                    // An image module that ends with no images is dropped. j is
                                    // decremented so that the module which shifts into slot j is
                                    // not skipped.
                                    if (!wImage.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        t.WebDetail.Remove(t.WebDetail[j]);
                                        j--;
                                    }
                                }
                            }
                            else if (t.WebDetail[j] is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage wTextImage =
                                    t.WebDetail[j] as ProductDetailNewFroTextImage;
                                if (wTextImage != null)
                                {
                                    List<string> imgList = wTextImage.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl))
                                        .Select(s => s.ImgUrl)
                                        .ToList();
                                    if (!isFileExists || ValidationImageExists(imgList))
                                    {
                                        DescribeImagesSave(wTextImage.Images, detailImageTotalCounter,
                                            isDownloadImage, waterMark, detailImagePath, imgDicy, false,
                                            product.GetMinPrice(), isBatchSave);
                                    }
                                }
                            }
                            else if (t.WebDetail[j] is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml wHtml = t.WebDetail[j] as ProductDetailNewForHtml;
                                // Only img tags inside the HTML are localised; the rest of the
                                // markup is kept as parsed.
                                if (!string.IsNullOrWhiteSpace(wHtml.Contents))
                                {
                                    HtmlDocument htmlDoc = new HtmlDocument();
                                    htmlDoc.LoadHtml(wHtml.Contents);
                                    var imgNodes = htmlDoc.DocumentNode.SelectNodes("//img");
                                    if (imgNodes != null)
                                    {
                                        foreach (HtmlNode node in imgNodes)
                                        {
                                            var imgUrl = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                                            var style = HttpUtility.HtmlDecode(node.GetAttributeValue("style", string.Empty));
                                            // Hidden images have their src cleared and are not
                                            // saved or counted.
                                            if (style.Contains("display:none") || style.Contains("overflow:hidden;"))
                                            {
                                                node.SetAttributeValue("src", string.Empty);
                                                continue;
                                            }
                                            if (!string.IsNullOrWhiteSpace(imgUrl))
                                            {
                                                if (isFileExists)
                                                {
                                                    // With isFileExists set, an image that fails
                                                    // validation is left completely unchanged.
                                                    if (!ValidationImageExists(new List<string> {imgUrl}))
                                                    {
                                                        continue;
                                                    }
                                                }

                                                bool isThereWatermark = true;
                                                // Incremented before the save and used plus one, so
                                                // with a counter starting at 0 the first HTML image
                                                // gets prefix "DImgNew2_"; the number is used up
                                                // even if the save fails.
                                                detailImageTotalCounter += 1;

                                                try
                                                {
                                                    imgUrl = tryImageSave(imgUrl, isThereWatermark, waterMark,
                                                        detailImagePath,
                                                        string.Format("DImgNew{0}_",
                                                            (detailImageTotalCounter + 1)), isDownloadImage, "描述图片",
                                                        imgDicy,
                                                        product.GetMinPrice(), isBatchSave);
                                                    // A node marked as failed on an earlier run gets its
                                                    // original class and title back from g-class and
                                                    // g-title once it saves successfully.
                                                    if (node.GetAttributeValue("class", string.Empty) ==
                                                        DetailUploadFailClassName)
                                                    {
                                                        node.SetAttributeValue("class",
                                                            node.GetAttributeValue("g-class", string.Empty));
                                                        node.SetAttributeValue("title",
                                                            node.GetAttributeValue("g-title", string.Empty));
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // On failure the original class and title are
                                                    // stashed in g-class and g-title, the node is given
                                                    // the failure class, and the error message becomes
                                                    // its title.
                                                    var classValue = node.GetAttributeValue("class", string.Empty);
                                                    if (!string.IsNullOrWhiteSpace(classValue))
                                                    {
                                                        // When the node is already marked as failed, its
                                                        // title (the old error) is cleared so that g-title
                                                        // keeps the original title rather than being
                                                        // overwritten with the error.
                                                        if (classValue == DetailUploadFailClassName)
                                                        {
                                                            node.SetAttributeValue("title", string.Empty);
                                                        }
                                                        else
                                                        {
                                                            node.SetAttributeValue("g-class", classValue);
                                                        }
                                                    }
                                                    node.SetAttributeValue("class", DetailUploadFailClassName);
                                                    var titleValue = node.GetAttributeValue("title", string.Empty);
                                                    if (!string.IsNullOrWhiteSpace(titleValue))
                                                    {
                                                        node.SetAttributeValue("g-title", titleValue);
                                                    }
                                                    node.SetAttributeValue("title", HttpUtility.HtmlEncode(e.Message));
                                                }


                                                // On failure imgUrl still holds the decoded source
                                                // URL, so src keeps pointing at the original image.
                                                node.SetAttributeValue("src", HttpUtility.HtmlEncode(imgUrl));

                                                if (isThereWatermark)
                                                {
                                                    node.Attributes.Remove("watermark");
                                                }
                                            }
                                        }

                                        // The HTML is written back only when img nodes were found,
                                        // so HTML without images is left exactly as it was.
                                        wHtml.Contents = htmlDoc.DocumentNode.InnerHtml;
                                    }
                                }
                            }
                        }
                    }

                    #endregion

                    #region 移动模块

                    // Mobile modules get no isFileExists check and are never removed, unlike the
                    // desktop ones.
                    if (t.MobileDetail.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var m in t.MobileDetail)
                        {
                            if (m is ProductDetailNewForImge)
                            {
                                ProductDetailNewForImge mImage = m as ProductDetailNewForImge;
                                if (mImage != null)
                                {
                                    DescribeImagesSave(mImage.Images, detailImageTotalCounter, isDownloadImage,
                                        waterMark,
                                        detailImagePath, imgDicy, true, product.GetMinPrice(), isBatchSave
                                        );
                                }
                            }
                            else if (m is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage mTextImage = m as ProductDetailNewFroTextImage;
                                if (mTextImage != null)
                                {
                                    DescribeImagesSave(mTextImage.Images, detailImageTotalCounter, isDownloadImage,
                                        waterMark,
                                        detailImagePath, imgDicy, true, product.GetMinPrice(), isBatchSave);
                                }
                            }
                        }
                    }
                    #endregion
                }

                // Republishes the mutated locales as a read-only collection.
                product.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(detailList);
            }
        }

        /// <summary>
        /// Saves each image item through the shared cache and marks whether it succeeded.
        /// IsThereAre becomes true when the save and the path update complete and false when any
        /// step throws, and the exception is swallowed.
        /// </summary>
        public void DescribeImagesSave(MobileDetailForImageItem[] Images, int i, bool isDownloadImage,
            ImageWaterMark watermark, string detailImagePath, Dictionary<string, string> keyValuePairs,
            bool IsMobileDescription, double minPrice, bool isBatchSave)
        {
            if (Images.IsEmptyAndGreaterThanZero())
            {
                foreach (MobileDetailForImageItem item in Images)
                {
                    try
                    {
                        item.IsThereAre = true;

                        string imgNewPathName;

                        // i is incremented before use and formatted as i+1, so when called with i
                        // = 0 the items get prefixes "DImgNew2_", "DImgNew3_", and so on.
                        i += 1;
                        imgNewPathName = tryImageSave(item.ImgUrl, true, watermark, detailImagePath,
                            string.Format("DImgNew{0}_", (i + 1)), isDownloadImage, "描述图片", keyValuePairs,
                            minPrice, isBatchSave);
                        // A source in the temp-images area is deleted once it has been saved; a
                        // failed delete is ignored and the item still gets its new path.
                        if (item.ImgUrl.Contains(AppUtility.Temp_Images))
                        {
                            try
                            {
                                File.Delete(item.ImgUrl);
                            }
                            catch
                            {
                            }
                        }
                        item.ImgUrl = imgNewPathName;
                    }
                    catch (Exception)
                    {
                        item.IsThereAre = false;
                    }
                }
            }
        }

        /// <summary>
        /// 存储图片方法
        /// </summary>
        /// <param name="sourceImageUri">原始图片路径</param>
        /// <param name="isWatermark">是否加水</param>
        /// <param name="imagePath">存储路径</param>
        /// <param name="prefixName">文件前缀名</param>
        /// <param name="isDownloadImage">是否下载图片</param>
        /// <param name="ImageType">添加log类型描述</param>
        private string tryImageSave(string sourceImageUri, bool isWatermark, ImageWaterMark watermark,
            string imagePath, string prefixName, bool isDownloadImage, string ImageType,
            Dictionary<string, string> imgDicy, double minPrice, bool isBatchSave)
        {
            // Blank input is returned as-is and never enters the cache.
            if (string.IsNullOrWhiteSpace(sourceImageUri))
                return sourceImageUri;

            string newImgUrl;
            // Looked up first by the raw URI and then by the content key. A hit on either returns
            // the earlier result without saving again.
            if (!imgDicy.TryGetValue(sourceImageUri, out newImgUrl))
            {
                // This can throw for a string that Uri cannot parse; the caller's catch handles
                // it.
                string machineImgUrl = GetImageKey(sourceImageUri);
                if (!imgDicy.TryGetValue(machineImgUrl, out newImgUrl))
                {
                    newImgUrl = SaveImage(sourceImageUri, isWatermark, watermark, imagePath, prefixName,
                        isDownloadImage,
                        ImageType, minPrice, isBatchSave);
                    // Both keys are stored, so the next lookup with either the same URI or a file
                    // with the same content hits the cache. The source key is guarded because it
                    // can equal the content key.
                    imgDicy.Add(machineImgUrl, newImgUrl);
                    if (!imgDicy.ContainsKey(sourceImageUri))
                    {
                        imgDicy.Add(sourceImageUri, newImgUrl);
                    }
                }
            }
            return newImgUrl;
        }

        public string GetImageKey(string imageUrl)
        {
            string imageKey = imageUrl;

            // When Uri reports the address as loopback, the key becomes the MD5 hash of the file
            // at its local path, so two paths to identical bytes share one key; any other URL is
            // its own key.
            Uri fileImageUri = new Uri(imageUrl);
            if (fileImageUri.IsLoopback)
            {
                imageKey = ImageUtility.GetMD5HashFromFile(fileImageUri.LocalPath);
            }

            return imageKey;
        }

        public string GetProductImagePath(int seqId, OnlineShop shop = null)
        {
            if (shop != null)
            {
                // Products are bucketed in groups of 1000 by ID, so ID 12345 maps to
                // ".../12/12345" under the shop's platform image path or under _imageRootPath.
                return Path.Combine(shop.GetPlatformImagePath(), (seqId / 1000).ToString(), seqId.ToString());
            }
            return Path.Combine(_imageRootPath, (seqId / 1000).ToString(), seqId.ToString());
        }

        /// <summary>
        /// Returns the path of the new local copy, or sourceImageUri unchanged when the URI is not
        /// absolute, the file is missing, the copy is skipped, or any step throws.
        /// </summary>
        private string SaveImage(string sourceImageUri, WatermarlTemplat setting, string imagePath, string prefixName,
            bool isDownloadImage, double minPrice)
        {
            Uri imageUri;
            if (Uri.TryCreate(sourceImageUri.CompletionUri(), UriKind.Absolute, out imageUri))
            {
                // The target directory is created only when something will actually be written,
                // that is for local files or when downloading is on.
                if (imageUri.IsFile || isDownloadImage)
                {
                    if (!Directory.Exists(imagePath))
                    {
                        Directory.CreateDirectory(imagePath);
                    }
                }
                if (imageUri.IsFile)
                {
                    try
                    {
                        if (File.Exists(imageUri.LocalPath))
                        {
                            var extensionName = Path.GetExtension(imageUri.LocalPath);
                            // Temporary files are given a .jpg name in the target folder.
                            if (extensionName == ".tmp")
                            {
                                extensionName = ".jpg";
                            }
                            var newPath = GetNewFileName(imagePath, prefixName, extensionName);

                            // The source already lies inside the target folder (case-insensitive
                            // prefix match), so it is only re-copied when needed.
                            if (
                                imageUri.LocalPath.IndexOf(imagePath,
                                    StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                // With a template, the watermarked image is written to newPath and
                                // the source file is left as it is.
                                if (setting != null)
                                {
                                    using (var water = new Watermarker(imageUri.LocalPath,
                                        WatermarkTemplateDatasBLL.GetWatermarkPromotion(setting.Id,
                                            setting.WatermarkType),
                                        WatermarkTemplateDatasBLL.GetWatermarkSetting(setting.Id,
                                            setting.WatermarkType)))
                                    {
                                        water.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(setting.Id,
                                            setting.WatermarkType),
                                            WatermarkTemplateDatasBLL.GetWatermarkSetting(setting.Id,
                                                setting.WatermarkType), newPath, minPrice);
                                    }

                                    return newPath;
                                }
                                //非需要水印图片
                                if (!string.IsNullOrWhiteSpace(prefixName) &&
                                    Path.GetFileName(imageUri.LocalPath)
                                        .IndexOf(prefixName,
                                            StringComparison.CurrentCultureIgnoreCase) != 0)
                                {
                                    File.Copy(imageUri.LocalPath, newPath);
                                    return newPath;
                                }
                            }
                            else
                            {
                                // A file outside the target folder is always brought in, either
                                // watermarked or copied as-is.
                                if (setting != null)
                                {
                                    using (
                                        var water =
                                            new Watermarker(imageUri.LocalPath,
                                                WatermarkTemplateDatasBLL.GetWatermarkPromotion(setting.Id,
                                                    setting.WatermarkType),
                                                WatermarkTemplateDatasBLL.GetWatermarkSetting(setting.Id,
                                                    setting.WatermarkType)))
                                    {
                                        water.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(setting.Id,
                                            setting.WatermarkType),
                                            WatermarkTemplateDatasBLL.GetWatermarkSetting(setting.Id,
                                                setting.WatermarkType), newPath, minPrice);
                                    }
                                    return newPath;
                                }
                                File.Copy(imageUri.LocalPath, newPath);
                                return newPath;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (isDownloadImage)
                {
                    try
                    {
                        // Downloads are always converted to JPEG and saved under a .jpg name
                        // before any watermark is applied.
                        var newPath = GetNewFileName(imagePath, prefixName, ".jpg");
                        File.WriteAllBytes(newPath,
                            ImageUtility.ConvertToJPG(ImageUtility.DownloadImage(imageUri.OriginalString)));
                        if (setting != null)
                        {
                            // A failed watermark is ignored here, so the unwatermarked JPEG is
                            // still returned.
                            try
                            {
                                using (var water =
                                    new Watermarker(newPath,
                                        WatermarkTemplateDatasBLL.GetWatermarkPromotion(setting.Id,
                                            setting.WatermarkType),
                                        WatermarkTemplateDatasBLL.GetWatermarkSetting(setting.Id, setting.WatermarkType))
                                    )
                                {
                                    water.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(setting.Id,
                                        setting.WatermarkType), WatermarkTemplateDatasBLL.GetWatermarkSetting(setting.Id,
                                            setting.WatermarkType), newPath, minPrice);
                                }
                            }
                            catch
                            {
                            }
                        }
                        return newPath;
                    }
                    catch
                    {
                    }
                }
            }

            // Reached for a non-absolute URI, a remote URI with downloading off, or any swallowed
            // failure above.
            return sourceImageUri;
        }
    }
}
