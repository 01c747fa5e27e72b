/*
 * Replaces a product's image URLs with uploaded ones and writes them back into the product model
 * and its HTML descriptions. Detail sources, the single HTML description and SKU images are each
 * walked separately. The HTML and image-module paths first ask the photo bank, through
 * QueryPhotoBank or _imageAPI directly, which URLs it already holds, then send each image through
 * TryUploadImage or the OSS helper. A caller-supplied imageDicy maps an image key to its uploaded
 * URL, so a picture seen in several places is uploaded once. Failed HTML images get
 * DetailUploadFailClassName and the error text as their title, with the old class and title parked
 * in g-class and g-title so a later success can restore them. A full image bank aborts at once,
 * and other detail failures are gathered and raised together at the end.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using HtmlAgilityPack;
using System.Web;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Utilities;
using System.Text.RegularExpressions;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// Resolves one image to a usable URL, trying the cheapest source first: a URL already
        /// recorded under imageKey, then the product's own image URL, then an upload. Only the
        /// temp-upload path records its result, so OSS uploads are looked up afresh each time.
        /// </summary>
        string UploadTempImage(string imageURL, long? productId, long index, string fileName, string imageKey, bool isUpToOss = false, string folder = "", bool isUploadWebImgByOss = true, OssBucketName bucketName = OssBucketName.aliexpressbusiness)
        {
            // The record lookup and SaveImgRecord below share imageKey, so a URL saved by an
            // earlier call is reused here.
            var newUrl = _productDAL.QureyImgRecord(imageKey);
            if (!string.IsNullOrWhiteSpace(newUrl))
            {
                try
                {
                    //如果不存在，那么就删除                                                       
                    if (ImageUtility.ExistImageUrl(newUrl))
                        return newUrl;
                    // A recorded URL that no longer resolves is dropped, and the method falls
                    // through to the other sources.
                    _productDAL.DeleteImgRecord(newUrl);
                }
                catch (Exception ex)
                {
                    // A failed existence check is treated like a missing image: the record is
                    // removed and the image resolved again.
                    _productDAL.DeleteImgRecord(newUrl);
                }
            }
            // Matches the product's own image naming, e.g. productId 123 and index 5 look for
            // "/123_5.jpg" in the URL; such images need no upload.
            if (productId.HasValue && imageURL.IndexOf(string.Format("/{0}_{1}.jpg", productId.Value, index)) != -1)
            {
                if (imageURL.IndexOf("/draft") != -1)
                {
                    try
                    {
                        // The download only probes whether the draft copy still exists; if it
                        // fails, the same path without the "/draft/" segment is returned instead.
                        ImageUtility.DownloadImage(imageURL);
                    }
                    catch
                    {
                        return imageURL.Replace("/draft/", "/");
                    }
                }
                return imageURL;
            }
            // URLs that already fit ProductImagePattern are returned unchanged, but only when a
            // product id is known.
            if (productId.HasValue && Regex.IsMatch(imageURL, ProductImagePattern, RegexOptions.IgnoreCase))
                return imageURL;
            // The OSS result is returned directly and is not written through SaveImgRecord.
            if (isUpToOss)
                return _imageAPI.UploadImageByOss(imageURL, folder, isUploadWebImgByOss, bucketName);
            var newImageURL = _imageAPI.UploadTempImage(imageURL, fileName);
            // Recording the new URL under imageKey lets later calls with the same key skip the
            // upload.
            _productDAL.SaveImgRecord(imageKey, newImageURL);
            return newImageURL;
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="imageURL"></param>
        /// <param name="aeImageUris"></param>
        /// <returns></returns>
        public bool TryUploadImage(ref string imageURL, string[] aeImageUris)
        {
            // A URL the photo bank already holds is left untouched and reported as false, meaning
            // "not uploaded now", which callers use to skip caching it.
            if (aeImageUris != null && aeImageUris.Contains(imageURL))
                return false;
            // The upload name is the letter P followed by the current year, month, day, hour and
            // minute digits, so uploads within the same minute share a name.
            var result = _imageAPI.UploadImage(imageURL, DateTime.Now.ToString("'P'yyyyMMddHHmm"));
            switch (result.Status)
            {
                case UploadImageStatus.NOCAPACITY:
                    // A full bank raises a dedicated exception carrying total and used size, which
                    // every caller in this class rethrows to stop the whole run.
                    throw new ImageBankFullException(result.PhotobankTotalSize, result.PhotobankUsedSize);
                case UploadImageStatus.SUCCESS:
                // A duplicate upload still yields a usable photo bank URL, so it counts as
                // success.
                case UploadImageStatus.DUPLICATE:
                    imageURL = result.PhotobankUrl;
                    return true;
                default:
                    // Any other status is a failure without detail from the service.
                    throw new ImageUploadFailException("上传图片到图片银行失败，速卖通未知异常。");
            }
        }

        /// <summary>
        /// 查询在速卖通的图片
        /// </summary>
        /// <param name="images"></param>
        /// <param name="querys"></param>
        /// <returns></returns>
        public string[] QueryPhotoBank(string[] images, Dictionary<string, bool> querys)
        {
            // Returns the subset of images held by the photo bank, using querys as a per-run cache
            // of earlier answers so each path is sent to the service at most once per run.
            var result = new List<string>();
            var needQuery = new List<string>();
            foreach (var m in images)
            {

                bool v;

                // Unknown paths are queued once; known paths add to the result only when cached as
                // true. A path repeated in images is already queued and falls into the else branch
                // with v false, so it adds nothing.
                if (!querys.TryGetValue(m, out v) && !needQuery.Contains(m))
                    needQuery.Add(m);
                else if (v)
                    result.Add(m);
            }

            // Only paths not yet cached are sent; cached hits were added above.
            var aeImages = _imageAPI.QueryPhotoBankImageByPaths(needQuery.ToArray());
            // When the service returns nothing, no answers are cached, so those paths will be
            // queried again on the next call.
            if (aeImages != null && aeImages.Any())
            {
                result.AddRange(aeImages);
                // needQuery never holds a key already in querys, so these Add calls cannot
                // collide.
                foreach (var s in needQuery)
                {

                    if (aeImages.Contains(s))
                        querys.Add(s, true);
                    else
                        querys.Add(s, false);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// 上传详情数据源图片
        /// </summary> 
        /// <param name="product"></param>
        /// <param name="imageDicy"></param>
        public void UploadDetailSourceListImages(AliProduct product, Dictionary<string, string> imageDicy, OssBucketName bucketName = OssBucketName.aliexpressbusiness, bool isUpToOss = false, string folder = "", bool isUploadWebImgByOss = true)
        {
            // Any failure, including a full image bank, leaves as a plain Exception whose message
            // is prefixed with "详情描述：".
            try
            {
                // querys is shared by every module of every locale, so a path is queried at most
                // once per call; sbError and isHaserror gather non-fatal failures.
                var querys = new Dictionary<string, bool>();
                var sbError = new StringBuilder();
                var isHaserror = false;
                //详情数据源
                if (product.DetailSourceList.IsEmptyAndGreaterThanZero())
                {
                    // Items are changed in place through this copy, which is wrapped again as the
                    // read-only list at the end.
                    var list = product.DetailSourceList.ToList();
                    foreach (var item in list)
                    {
                        //手机描述
                        if (item.MobileDetail.IsEmptyAndGreaterThanZero())
                        {
                            // The module number is 1-based and counts every module, including
                            // those without images, so it matches the position shown in error
                            // messages.
                            int index = 0;
                            foreach (var m in item.MobileDetail)
                            {
                                index++;
                                if (m is ProductDetailNewForImge)
                                {
                                    var mobileDetail = m as ProductDetailNewForImge;
                                    if (mobileDetail != null)
                                    {
                                        // When VerifyImageSize rejects the list, the module is
                                        // skipped without an error being recorded.
                                        if (VerifyImageSize(mobileDetail.Images?.Select(s => s.ImgUrl).ToList()))
                                        {
                                            DescribeImagesUpload(mobileDetail.Images, querys, sbError, imageDicy, ref isHaserror
                , index, DisplayHelper.GetDisplayName(item.LocaleType), true, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                        }
                                    }
                                }
                                else if (m is ProductDetailNewFroTextImage)
                                {
                                    var mobileDetail = m as ProductDetailNewFroTextImage;
                                    if (mobileDetail != null)
                                    {
                                        if (VerifyImageSize(mobileDetail.Images?.Select(s => s.ImgUrl).ToList()))
                                        {
                                            DescribeImagesUpload(mobileDetail.Images, querys, sbError, imageDicy, ref isHaserror
                                                , index, DisplayHelper.GetDisplayName(item.LocaleType), true, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                        }
                                    }
                                }

                            }
                        }

                        if (item.WebDetail.IsEmptyAndGreaterThanZero())
                        {
                            int index = 0;
                            foreach (var m in item.WebDetail)
                            {
                                index++;
                                // HTML modules have their img src attributes rewritten inside the
                                // markup itself.
                                if (m is ProductDetailNewForHtml && !string.IsNullOrWhiteSpace((m as ProductDetailNewForHtml).Contents))
                                {
                                    var forHtml = m as ProductDetailNewForHtml;
                                    var docWeb = new HtmlDocument();
                                    docWeb.LoadHtml(forHtml.Contents);
                                    var nodes = docWeb.DocumentNode.SelectNodes("//img");

                                    if (nodes != null)
                                    {
                                        string[] images = null;
                                        // src is HTML-decoded before checking; nodes without src
                                        // give empty strings, which are passed to VerifyImageSize
                                        // and filtered out only afterwards.
                                        var arr = nodes.Select(c => HttpUtility.HtmlDecode(c.GetAttributeValue("src", string.Empty))).ToArray();
                                        if (VerifyImageSize(arr?.ToList()))
                                        {
                                            arr = arr?.Where(i => !string.IsNullOrWhiteSpace(i)).ToArray();
                                            images = QueryPhotoBank(arr, querys);

                                            // Counts only images with a src, giving the 1-based
                                            // image number used in the error text.
                                            var imageError = 0;
                                            foreach (var c in nodes)
                                            {
                                                var imageURL = HttpUtility.HtmlDecode(c.GetAttributeValue("src", string.Empty));
                                                if (!string.IsNullOrWhiteSpace(imageURL))
                                                {
                                                    imageError++;
                                                    try
                                                    {
                                                        // Either path rewrites imageURL through ref and
                                                        // throws on failure.
                                                        if (isUpToOss)
                                                            ImageUploadToOss(imageDicy, ref isHaserror, images, ref imageURL, folder, isUploadWebImgByOss, bucketName);
                                                        else
                                                            imageIsUpload(imageDicy, ref isHaserror, images, ref imageURL);

                                                        // The new URL is encoded back, since it was decoded
                                                        // on read.
                                                        c.SetAttributeValue("src", HttpUtility.HtmlEncode(imageURL));
                                                        // An image that failed on an earlier run gets its
                                                        // saved class and title back once it succeeds.
                                                        if (c.GetAttributeValue("class", string.Empty) == DetailUploadFailClassName)
                                                        {
                                                            c.SetAttributeValue("class", c.GetAttributeValue("g-class", string.Empty));
                                                            c.SetAttributeValue("title", c.GetAttributeValue("g-title", string.Empty));
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // The node is marked failed; its own class is kept
                                                        // in g-class unless it already carries the fail
                                                        // marker.
                                                        isHaserror = true;
                                                        var className = c.GetAttributeValue("class", string.Empty);
                                                        if (!string.IsNullOrWhiteSpace(className))
                                                        {
                                                            // For an already-failed image the old error text is
                                                            // cleared first, so it is not saved into g-title
                                                            // below.
                                                            if (className == DetailUploadFailClassName)
                                                                c.SetAttributeValue("title", string.Empty);
                                                            else
                                                                c.SetAttributeValue("g-class", className);
                                                        }
                                                        c.SetAttributeValue("class", DetailUploadFailClassName);
                                                        var oldTitle = c.GetAttributeValue("title", string.Empty);
                                                        if (!string.IsNullOrWhiteSpace(oldTitle))
                                                            c.SetAttributeValue("g-title", oldTitle);
                                                        c.SetAttributeValue("title", HttpUtility.HtmlEncode(ex.Message));
                                                        // On a full bank the partly rewritten markup is
                                                        // stored in product.Detail, not in this module's
                                                        // Contents, before aborting.
                                                        if (ex is ImageBankFullException)
                                                        {
                                                            product.Detail = docWeb.DocumentNode.InnerHtml;
                                                            throw ex;
                                                        }
                                                        sbError.AppendLine($"类型：详情描述，语种：{(DisplayHelper.GetDisplayName(item.LocaleType))}，第{index}栏的第{imageError}张图片错误：{ex.Message}");
                                                    }
                                                }
                                            }
                                            // Contents is written only after all nodes are
                                            // processed, so other failures still keep the
                                            // rewritten URLs.
                                            forHtml.Contents = docWeb.DocumentNode.InnerHtml;
                                        }
                                    }

                                }
                                else if (m is ProductDetailNewForImge)
                                {
                                    var mobileDetail = m as ProductDetailNewForImge;
                                    if (mobileDetail != null)
                                    {
                                        if (VerifyImageSize(mobileDetail.Images?.Select(s => s.ImgUrl).ToList()))
                                        {
                                            // Image modules under the web detail pass false so
                                            // their errors are labelled as detail description
                                            // rather than mobile description.
                                            DescribeImagesUpload(mobileDetail.Images, querys, sbError, imageDicy, ref isHaserror
                                                                               , index, DisplayHelper.GetDisplayName(item.LocaleType), false, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                        }
                                    }
                                }
                                else if (m is ProductDetailNewFroTextImage)
                                {
                                    var mobileDetail = m as ProductDetailNewFroTextImage;
                                    if (mobileDetail != null)
                                    {
                                        if (VerifyImageSize(mobileDetail.Images?.Select(s => s.ImgUrl).ToList()))
                                        {
                                            DescribeImagesUpload(mobileDetail.Images, querys, sbError, imageDicy, ref isHaserror
                                                                               , index, DisplayHelper.GetDisplayName(item.LocaleType), false, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The new wrapper holds the same, now updated, items.
                    product.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(list);
                }
                // Non-fatal failures from every locale and module are reported together after all
                // of them were tried.
                if (isHaserror)
                    throw new ImageUploadFailException(RSBll.UploadDescImageFail + Environment.NewLine + sbError.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception("详情描述：" + ex.Message);
            }
        }
        /// <summary>
        /// 图片上传
        /// </summary>
        /// <param name="Images"></param>
        private void DescribeImagesUpload(MobileDetailForImageItem[] Images, Dictionary<string, bool> Querys, StringBuilder imageError, Dictionary<string, string> imageDicy, ref bool isHasError
            , int moduleIndex, string LocaleTypeName, bool IsMobileDescription, bool isUpToOss, string folder, bool isUploadWebImgByOss, OssBucketName bucketName)
        {
            // Uploads one module's image items, numbering images from 1 among those with a URL,
            // and rewrites each ImgUrl and IsUploadFail flag. Failures other than a full bank are
            // only recorded in imageError, so the remaining images are still tried.
            if (Images.IsEmptyAndGreaterThanZero())
            {
                // The query includes items without a URL; the loop below skips those.
                var images = QueryPhotoBank(Images.Select(i => i.ImgUrl).ToArray(), Querys);
                int index = 0;
                foreach (var o in Images)
                {
                    if (!string.IsNullOrWhiteSpace(o.ImgUrl))
                    {
                        index++;
                        string ImgUrl = o.ImgUrl;
                        try
                        {
                            if (isUpToOss)
                                ImageUploadToOss(imageDicy, ref isHasError, images, ref ImgUrl, folder, isUploadWebImgByOss, bucketName);
                            else
                                imageIsUpload(imageDicy, ref isHasError, images, ref ImgUrl);
                            // Success writes the new URL and clears any earlier failure flag on
                            // the item.
                            o.ImgUrl = ImgUrl;
                            o.IsUploadFail = false;


                        }
                        catch (Exception ex)
                        {
                            // A failed item keeps its old URL and is flagged; the label depends on
                            // whether the module belongs to the mobile description.
                            o.IsUploadFail = true;

                            if (IsMobileDescription)
                                imageError.AppendLine($"类型：手机描述，语种：{LocaleTypeName}，第{moduleIndex}栏的第{index}张图片错误：{ex.Message}");
                            else
                                imageError.AppendLine($"类型：详情描述，语种：{LocaleTypeName}，第{moduleIndex}栏的第{index}张图片错误：{ex.Message}");


                            // A full bank stops the whole run instead of continuing with the next
                            // image.
                            if (ex is ImageBankFullException)
                                throw ex;
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Photo bank upload with reuse across the run: an image key already in imageDicy yields
        /// its stored URL; otherwise TryUploadImage runs and only a real upload (true) is added to
        /// imageDicy. Any failure sets isHasError before rethrowing, so callers only need to catch.
        /// </summary>
        private void imageIsUpload(Dictionary<string, string> imageDicy, ref bool isHasError, string[] aeImageUris, ref string imageURL)
        {
            try
            {
                var imageKey = GetImageKey(imageURL);
                if (!imageDicy.TryGetValue(imageKey, out string uploadImageUrl))
                {
                    if (TryUploadImage(ref imageURL, aeImageUris))
                        imageDicy.Add(imageKey, imageURL);
                }
                else
                    imageURL = uploadImageUrl;
            }
            catch (Exception ex)
            {
                isHasError = true;
                throw ex;
            }

        }

        /// <summary>
        /// 上传描述图片
        /// </summary>
        /// <param name="product"></param>
        private void UploadDescriptionImages(AliProduct product)
        {
            // Rewrites every img src in product.Detail to a photo bank URL, with the same
            // fail-marking rules as the detail sources, but without the shared caches or
            // imageDicy.
            var docWeb = new HtmlDocument();
            docWeb.LoadHtml(product.Detail);
            var nodes = docWeb.DocumentNode.SelectNodes("//img");

            if (nodes != null)
            {
                var imageError = false;
                string[] images = null;
                var arr = nodes.Select(c => c.GetAttributeValue("src", string.Empty)).ToArray();
                if (arr != null && arr.Length > 0)
                {                  
                    arr = arr?.Where(i => !string.IsNullOrWhiteSpace(i)).ToArray();
                    // The photo bank is queried directly, so nothing is cached between calls.
                    images = _imageAPI.QueryPhotoBankImageByPaths(arr);
                }            

                foreach (var m in nodes)
                {
                    var imageURL = HttpUtility.HtmlDecode(m.GetAttributeValue("src", string.Empty));
                    if (!string.IsNullOrWhiteSpace(imageURL))
                    {
                        try
                        {
                            // When the image is already in the photo bank, TryUploadImage returns
                            // false and the node, including any fail marker, is left as it is.
                            if (TryUploadImage(ref imageURL, images))
                            {
                                m.SetAttributeValue("src", HttpUtility.HtmlEncode(imageURL));
                                if (m.GetAttributeValue("class", string.Empty) == DetailUploadFailClassName)
                                {
                                    m.SetAttributeValue("class", m.GetAttributeValue("g-class", string.Empty));
                                    m.SetAttributeValue("title", m.GetAttributeValue("g-title", string.Empty));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failure is recorded but the loop goes on with the remaining images.
                            imageError = true;
                            var className = m.GetAttributeValue("class", string.Empty);
                            if (!string.IsNullOrWhiteSpace(className))
                            {
                                if (className == DetailUploadFailClassName)
                                    m.SetAttributeValue("title", string.Empty);
                                else
                                    m.SetAttributeValue("g-class", className);
                            }
                            m.SetAttributeValue("class", DetailUploadFailClassName);
                            var oldTitle = m.GetAttributeValue("title", string.Empty);
                            if (!string.IsNullOrWhiteSpace(oldTitle))
                                m.SetAttributeValue("g-title", oldTitle);
                            m.SetAttributeValue("title", HttpUtility.HtmlEncode(ex.Message));
                            // A full bank saves the markup processed so far into product.Detail
                            // before rethrowing.
                            if (ex is ImageBankFullException)
                            {
                                product.Detail = docWeb.DocumentNode.InnerHtml;
                                throw ex;
                            }

                        }
                    }
                }
                // The markup is stored before the error check, so successful rewrites survive even
                // when some images failed.
                product.Detail = docWeb.DocumentNode.InnerHtml;
                if (imageError)
                    throw new ImageUploadFailException(RSBll.UploadDescImageFail);
            }
        }

        /// <summary>
        /// 上传尺码图
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private bool UploadSizeChar(AliProduct product)
        {
            // Sets the size chart on the product, retrying failed calls up to three times; no size
            // chart (id 0 or less) counts as success. Requires ProductId to have a value when a
            // size chart is set.
            if (product.SizeChartId > 0)
            {
                var i = 0;
                while (true)
                {
                    try
                    {
                        return _productAPI.EditSizeChartId(product.ProductId.Value, product.SizeChartId);
                    }
                    catch
                    {
                        // Waits grow linearly: i = 0, 1, 2 give 1, 3 and 5 seconds, so four
                        // attempts fail in about 9 seconds before false is returned.
                        if (i < 3)
                        {
                            System.Threading.Thread.Sleep((i * 2 + 1) * 1000);
                            i++;
                        }
                        else
                        {
                            i++;
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 设置产品分组
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private bool UploadProductGroups(AliProduct product)
        {
            // Assigns the product to its groups and replaces GroupIds with the ids the service
            // returns; no groups counts as success.
            if (product.GroupIds != null && product.GroupIds.Count > 0)
            {
                var i = 0;
                while (true)
                {
                    try
                    {
                        var ids = _productAPI.SetProductGroupIds(product.ProductId.Value, product.GroupIds);
                        // An empty or missing answer clears GroupIds.
                        if (ids != null && ids.Length > 0)
                            product.GroupIds = new JSON.GTA.ComponentModel.SortReadOnlyCollection<long>(ids);
                        else
                            product.GroupIds = null;
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (i < 3)
                        {
                            // Only the "pending audit" message, in English or Chinese, is retried,
                            // with waits of 1, 3 and 5 seconds; any other error, or a fourth
                            // failure, appends its message to ErrorMessage and returns false.
                            if (ex.Message.Contains("Product is pending in audit process") || ex.Message.Contains("产品正在审核中"))
                            {
                                System.Threading.Thread.Sleep((i * 2 + 1) * 1000);
                                i++;
                                continue;
                            }
                        }
                        i++;
                        product.ErrorMessage += ex.Message;
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// 上传SKU图片
        /// </summary>
        /// <param name="product"></param>
        /// <param name="imageDicy"></param>        
        private void UploadSkuImages(AliProduct product, Dictionary<string, string> imageDicy = null, OssBucketName bucketName = OssBucketName.aliexpressbusiness, bool isUpToOss = false, string folder = "", bool isUploadWebImgByOss = true)
        {
            try
            {
                // Rewrites each SKU property's custom image and its SKU images, stopping at the
                // first failure.
                if (product.SkuPropertyList != null && product.SkuPropertyList.Any())
                {
                    // The list can contain nulls for properties without a custom image; if
                    // VerifyImageSize rejects it, no SKU image is processed and no error is
                    // raised.
                    var images = product.SkuPropertyList.Select(s => s.CustomImage?.ImageUri).ToList();
                    if (VerifyImageSize(images))
                    {
                        foreach (var m in product.SkuPropertyList)
                        {
                            if (m.CustomImage != null)
                            {
                                try
                                {
                                    // With imageDicy present, the key decides whether an earlier
                                    // upload is reused; without it every image goes through
                                    // UploadTempImage.
                                    var imageKey = GetImageKey(m.CustomImage.ImageUri);
                                    if (imageDicy != null)
                                    {
                                        if (!imageDicy.TryGetValue(imageKey, out string newImageUrl))
                                        {
                                            // AttrValueId serves as the image index and in the
                                            // file name, e.g. product ID 42 and value 7 give
                                            // "SkuImage_42_7" and match "/{ProductId}_7.jpg"
                                            // inside UploadTempImage.
                                            var uploadUrl = UploadTempImage(m.CustomImage.ImageUri, product.ProductId, m.AttrValueId,
                                                string.Format("SkuImage_{0}_{1}", product.ID, m.AttrValueId), imageKey, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                            m.CustomImage = AliProductImage.Create(uploadUrl);
                                            imageDicy.Add(imageKey, uploadUrl);
                                        }
                                        else
                                            m.CustomImage = AliProductImage.Create(newImageUrl);
                                    }
                                    else
                                        m.CustomImage = AliProductImage.Create(UploadTempImage(m.CustomImage.ImageUri, product.ProductId, m.AttrValueId,
                                            string.Format("SkuImage_{0}_{1}", product.ID, m.AttrValueId), imageKey, isUpToOss, folder, isUploadWebImgByOss, bucketName));
                                }
                                catch (Exception ex)
                                {
                                    // The flag is set on the original image object, since the
                                    // replacement was never assigned; the exception names the
                                    // attribute and value.
                                    m.CustomImage.IsUploadFail = true;
                                    throw new UploadImageException(m.CustomImage.ImageUri,
                                    $"价格图片{m.GetAttrNameCn()}：{m.GetAttrValueNameCn()}", ex);
                                }
                            }
                            // All SKU images of one property share the same file name and index as
                            // the custom image.
                            if (m.SkuImages.IsEmptyAndGreaterThanZero())
                            {
                                for (var i = 0; i < m.SkuImages.Length; i++)
                                {
                                    var imageModel = m.SkuImages[i];
                                    if (!string.IsNullOrWhiteSpace(imageModel.ImageUri))
                                    {
                                        try
                                        {
                                            var imageKey = GetImageKey(imageModel.ImageUri);
                                            if (imageDicy != null)
                                            {
                                                if (!imageDicy.TryGetValue(imageKey, out string newImageUrl))
                                                {
                                                    var uploadUrl = UploadTempImage(imageModel.ImageUri, product.ProductId, m.AttrValueId,
                                                        string.Format("SkuImage_{0}_{1}", product.ID, m.AttrValueId), imageKey, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                                    // The array slot is replaced, while imageModel still
                                                    // refers to the old object for the failure flag
                                                    // below.
                                                    m.SkuImages[i] = AliProductImage.Create(uploadUrl);
                                                    imageDicy.Add(imageKey, uploadUrl);
                                                }
                                                else
                                                    m.SkuImages[i] = AliProductImage.Create(newImageUrl);
                                            }
                                            else
                                                m.SkuImages[i] = AliProductImage.Create(UploadTempImage(imageModel.ImageUri, product.ProductId, m.AttrValueId,
                                            string.Format("SkuImage_{0}_{1}", product.ID, m.AttrValueId), imageKey, isUpToOss, folder, isUploadWebImgByOss, bucketName));
                                        }
                                        catch (Exception ex)
                                        {
                                            imageModel.IsUploadFail = true;
                                            throw new UploadImageException(imageModel.ImageUri,
                                            $"价格图片{m.GetAttrNameCn()}：{m.GetAttrValueNameCn()}", ex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is prefixed with "SKU图片：" and the original exception type is not
                // kept.
                throw new Exception("SKU图片：" + ex.Message);
            }
        }


    }
}
