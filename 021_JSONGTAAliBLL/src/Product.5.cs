using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using JSON.Trackers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HtmlAgilityPack;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.BasicLibrary;
using JSON.GTA.CaptureData;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品基础逻辑类
    /// </summary>
    public partial class Product : BaseBll
    {
        #region 是否正在加载产品

        /// <summary>
        /// 是否正在获取产品
        /// </summary>
        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set
            {
                if (isLoadingData != value)
                {
                    isLoadingData = value;
                    OnPropertyChanged("IsLoadingData");
                }
            }
        }

        #endregion

        #region 图片处理

        #region 保存图片

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="sourceImageUri">源图片路径</param>
        /// <param name="isWatermark">是否需要加水印</param>
        /// <param name="watermark">水印类</param>
        /// <param name="imagePath">保存路径</param>
        /// <param name="prefixName">前缀名称</param>
        /// <param name="isDownloadImage">是否下载图片</param>
        /// <param name="ImageType">图片类型</param>
        /// <param name="isBatchSave">是否批量保存</param>
        /// <returns>保存后的路径</returns>
        private string SaveImage(string sourceImageUri, bool isWatermark, ImageWaterMark watermark,
            string imagePath, string prefixName, bool isDownloadImage, string ImageType, double minPrice, bool isBatchSave = false)
        {

            Uri originalImageUri;

            if (Uri.TryCreate(StringUtility.CompletionUri(sourceImageUri), UriKind.Absolute, out originalImageUri))
            {
                // The target folder is created only when something will actually be written: a
                // local file to copy, or a remote image to download.
                if ((originalImageUri.IsFile || isDownloadImage) && !Directory.Exists(imagePath))
                {
                    Directory.CreateDirectory(imagePath);
                }
                if (originalImageUri.IsFile)
                {
                    try
                    {
                        if (File.Exists(originalImageUri.LocalPath))
                        {
                            string extensionName = Path.GetExtension(originalImageUri.LocalPath);
                            // Files with the .tmp extension are saved as .jpg so the copy gets an
                            // image extension.
                            if (extensionName == ".tmp")
                                extensionName = ".jpg";
                            string newFileName = GetNewFileName(imagePath, prefixName, extensionName);
                            if (originalImageUri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                // The trailing IndexOf check contradicts the enclosing branch,
                                // which only runs when the source already lies under imagePath, so
                                // this watermark branch is never taken here; the file is either
                                // copied below or returned unchanged.
                                if ((watermark.Setting != null & isWatermark) && (watermark.ImagePecies?.Contains(ImageType) ?? false) && originalImageUri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) != 0)
                                {
                                    try
                                    {
                                        using (Watermarker w = new Utilities.Watermarker(originalImageUri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                        {
                                            w.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newFileName, minPrice);
                                        }
                                        return newFileName;
                                    }
                                    catch (Exception ex)
                                    {
                                        File.Copy(originalImageUri.LocalPath, newFileName);
                                        UserInterfaceFactory.Message.ShowMessage("添加水印失败", $"图片:{newFileName}\r\n异常:{ex.Message}");
                                    }
                                }
                                else
                                {
                                    // A source that already lives in the target folder and already
                                    // carries the prefix is left where it is, and the original URI
                                    // is returned at the end. An empty or whitespace prefix also
                                    // skips the copy.
                                    if (!string.IsNullOrWhiteSpace(prefixName) &&
                                        Path.GetFileName(originalImageUri.LocalPath).IndexOf(prefixName,StringComparison.CurrentCultureIgnoreCase) != 0)
                                    {
                                        File.Copy(originalImageUri.LocalPath, newFileName);
                                        // Only files staged under the temp images folder are
                                        // removed after copying. In batch mode the same temp file
                                        // may feed several products, so it is kept.
                                        if (originalImageUri.LocalPath.Contains(AppUtility.Temp_Images) && !isBatchSave)
                                        {
                                            try
                                            {
                                                File.Delete(originalImageUri.LocalPath);
                                            }
                                            catch
                                            {

                                            }
                                        }
                                        return newFileName;
                                    }
                                }
                            }
                            else
                            {

                                // Here the source lies outside imagePath, so the IndexOf condition
                                // always holds. The watermark is applied only when a setting
                                // exists, watermarking is requested, and this image type is in the
                                // configured list. The non-short-circuit & still reads Setting
                                // even when isWatermark is false.
                                if ((watermark.Setting != null & isWatermark) && (watermark.ImagePecies?.Contains(ImageType) ?? false) && originalImageUri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) != 0)
                                {
                                    try
                                    {
                                        using (Watermarker w = new Utilities.Watermarker(originalImageUri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                        {
                                            w.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newFileName, minPrice);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // If watermarking fails, the unwatermarked image is copied
                                        // so the caller still gets a file at newFileName. The user
                                        // is told about the failure.
                                        File.Copy(originalImageUri.LocalPath, newFileName);
                                        UserInterfaceFactory.Message.ShowMessage("添加水印失败", $"图片:{newFileName}\r\n异常:{ex.Message}");
                                    }

                                }

                                else
                                {
                                    File.Copy(originalImageUri.LocalPath, newFileName);
                                    if (originalImageUri.LocalPath.Contains(AppUtility.Temp_Images) && !isBatchSave)
                                    {
                                        try
                                        {
                                            File.Delete(originalImageUri.LocalPath);
                                        }
                                        catch
                                        {

                                        }
                                    }

                                }


                                // From outside the target folder, the new path is returned whether
                                // the watermark succeeded or the file was copied.
                                return newFileName;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    if (isDownloadImage)
                    {
                        try
                        {
                            var newFileName = GetNewFileName(imagePath, prefixName, ".jpg");
                            // Downloaded images are always re-encoded to JPEG and saved under a
                            // .jpg name, whatever format the remote server sent.
                            File.WriteAllBytes(newFileName, ImageUtility.ConvertToJPG(ImageUtility.DownloadImage(originalImageUri.OriginalString)));
                            if ((watermark.Setting != null & isWatermark) && (watermark.ImagePecies?.Contains(ImageType) ?? false) && originalImageUri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) != 0)
                            {
                                try
                                {
                                    // The watermark is drawn over the file just downloaded. Source
                                    // and destination are the same path, and a failure leaves the
                                    // plain JPEG in place.
                                    using (Watermarker w = new Utilities.Watermarker(newFileName, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                    {
                                        w.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newFileName, minPrice);
                                    }
                                }
                                catch
                                {

                                }
                            }
                            return newFileName;
                        }
                        catch
                        { }
                    }
                }
            }
            // Reached when the URI cannot be parsed, when a remote image is not to be downloaded,
            // when a local file is missing, or after any swallowed failure. The input string is
            // returned as-is.
            return sourceImageUri;
        }

        /// <summary>
        /// 获取新的文件名
        /// </summary>
        /// <param name="imagePath">图片路径</param>
        /// <param name="prefixName">前缀名称</param>
        /// <param name="extensionName">扩展名</param>
        /// <returns>新的文件名</returns>
        private static string GetNewFileName(string imagePath, string prefixName, string extensionName)
        {
            string newFileName;
            // A new random 8-character name is drawn until it collides with no existing file, so
            // no existing image is overwritten.
            do
            {
                newFileName = Path.Combine(imagePath, prefixName + StringUtility.BuildRandomString(8) + extensionName);
            } while (File.Exists(newFileName));

            return newFileName;
        }

        #endregion

        /// <summary>
        /// Copies local marketing images into the product's image folder before saving, so the
        /// stored paths point into that folder rather than at the original location. Remote URLs
        /// are kept unchanged.
        /// </summary>
        public void UpdateBatchMarktering(int id, CommonModel[] items)
        {
            var path = GetProductImagePath(id);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            foreach (var image in items)
            {
                if (!string.IsNullOrWhiteSpace(image.Value))
                {
                    // The Uri constructor throws on a value that is not an absolute URI. Unlike
                    // SaveImage, no completion or TryCreate is done here.
                    var originalImageUri = new Uri(image.Value);

                    if (originalImageUri.IsFile)
                    {
                        string extensionName = Path.GetExtension(originalImageUri.LocalPath);
                        if (extensionName == ".tmp")
                            extensionName = ".jpg";

                        string newFileName = GetNewFileName(path, "", extensionName);
                        File.Copy(originalImageUri.LocalPath, newFileName);
                        image.Value = newFileName;
                    }
                }
            }

            // The summary list and the item's marketing images are refreshed only when the
            // database update succeeds.
            if (_productDAL.UpdateMarketingImage(id, items))
            {
                var item = GetProductItemByID(id, false);
                SummaryProducts.InsertOrReplaceForThread(item,
                (m, s) => AliProductItem.Compare(m, s));
                AliProductItem.SetMartetImages(items, item);
            }

        }


        /// <summary>
        /// 验证图片是否存在
        /// </summary>
        /// <param name="imgUrls"></param>
        /// <returns></returns>
        private bool ValidationImageExists(List<string> imgUrls)
        {
            if (imgUrls != null && imgUrls.Any())
            {
                // Entries that start with http or https are treated as remote and are not checked.
                // The pattern has no end anchor, so any prefix match counts.
                List<string> target = imgUrls.Where(w => !Regex.IsMatch(w, @"^(http|https)://*.*")).ToList();
                if (target.Count == 0) return true;
                List<string> list = new List<string>();
                foreach (var imgUrl in target)
                {
                    Uri imgUri;
                    if (Uri.TryCreate(StringUtility.CompletionUri(imgUrl), UriKind.Absolute, out imgUri))
                    {
                        // Only local file URIs are checked. Strings that cannot be made into an
                        // absolute URI are silently ignored.
                        if (imgUri.IsFile && !File.Exists(imgUri.LocalPath))
                        {
                            list.Add(imgUri.LocalPath);
                        }
                    }
                }
                if (list.Count > 0)
                {
                    // All missing files are reported in one exception, one path per line, instead
                    // of failing on the first.
                    throw new Exception("请确认产品图片是否全部存在，未找到图片：" + string.Join("\r\n", list));
                }

            }

            // Returns true for a null or empty list. A failure is signalled only by the exception.
            return true;
        }


        #endregion
        #region 网页编辑转换

        /// <summary>
        /// html编码
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public string HtmlEncode(string text)
        {
            // After normal HTML encoding, every character above 127 becomes a numeric entity, for
            // example "中" becomes "&#20013;", so the output is pure ASCII. Throws on null text,
            // because text.Length is read.
            var list = HttpUtility.HtmlEncode(text).ToCharArray();
            // The buffer starts at the text length plus 10%. Non-ASCII text grows past this and
            // the builder expands as needed.
            StringBuilder sb = new StringBuilder(text.Length + (int)(text.Length * 0.1));

            foreach (char Char in list)
            {
                int iChar = Convert.ToInt32(Char);

                if (iChar > 127)
                {
                    sb.AppendFormat("&#{0};", iChar);
                }
                else
                {
                    sb.Append(Char);
                }
            }
            return sb.ToString();
        }



        /// <summary>
        /// 保存到草稿箱
        /// </summary>
        /// <param name="product">产品</param>
        /// <returns>保存结果</returns>
        public bool SaveDraft(AliProduct product)
        {
            product.LocalState = LocalState.Draft;
            // Marks the product as a draft before saving, so the stored state is Draft whatever it
            // was before.
            return EnsureLocalLatest(product, false, false, false);
        }

        /// <summary>
        /// 转换原始移动详为集合
        /// </summary>
        /// <param name="detail"></param>
        public static List<MobileDetail> ConvertMoblieDetail(string detail)
        {
            if (!string.IsNullOrWhiteSpace(detail))
            {
                try
                {

                    // The input must be a JSON object with a "mobileDetail" array. Any parse or
                    // shape error, such as a missing array, makes the method return null instead
                    // of throwing.
                    JObject jsonSummary = JObject.Parse(detail);
                    JArray details = jsonSummary.Value<JArray>("mobileDetail");
                    List<MobileDetail> mDetail = new List<MobileDetail>();

                    foreach (var item in details)
                    {
                        // Blocks whose type is neither "text" nor "image" are dropped silently.
                        var type = item.Value<string>("type");
                        if (type == "text")
                        {
                            var td = new MobileDetailForText();
                            td.Content = item.Value<string>("content");
                            mDetail.Add(td);
                        }
                        else if (type == "image")
                        {
                            var td = new MobileDetailForImage();
                            td.Col = item.Value<int>("col");
                            JArray images = item.Value<JArray>("images");
                            int i = 0;
                            var mobileDetailForImageItems = new MobileDetailForImageItem[images.Count];
                            foreach (var im in images)
                            {
                                var mii = new MobileDetailForImageItem();
                                mii.ImgUrl = im.Value<string>("imgUrl");
                                mii.TargetUrl = im.Value<string>("targetUrl");
                                // The "Height" and "Width" keys are read with a capital letter,
                                // while ConvertJsonDetail writes lowercase "height" and "width".
                                // JToken key lookup is case-sensitive.
                                mii.Height = im.Value<int>("Height");
                                mii.Width = im.Value<int>("Width");
                                mobileDetailForImageItems[i] = mii;
                                i++;
                            }
                            td.Images = mobileDetailForImageItems;
                            mDetail.Add(td);
                        }
                    }
                    return mDetail;
                }
                catch (Exception)
                {

                }
            }

            return null;
        }

        /// <summary>版本号：详情json字段; 无复制处理</summary>
        public static string ConvertJsonDetail(MobileDetail[] details)
        {
            // The JSON is built by hand, so every field value must be escaped before it is
            // appended. Only text content passes through HandDescriptionJsonCharts; image URLs are
            // inserted as they are.
            StringBuilder builder = new StringBuilder();
            builder.Append("{\"mobileDetail\":[ ");
            for (var i = 0; i < details.Length; i++)
            {
                #region 文件详情
                if (details[i] is MobileDetailForText)
                {
                    MobileDetailForText mobileDetailForText = details[i] as MobileDetailForText;
                    builder.Append("{");
                    builder.AppendFormat(@"""content"":""{0}""" + ",", HandDescriptionJsonCharts(mobileDetailForText.Content));
                    builder.AppendFormat(@"""type"":""text""");
                    builder.Append("}");
                }
                #endregion

                #region 图片详情
                if (details[i] is MobileDetailForImage)
                {
                    MobileDetailForImage mobileDetailForImage = details[i] as MobileDetailForImage;
                    builder.Append("{");
                    // col is written as a JSON string, for example "col":"2", even though
                    // ConvertMoblieDetail reads it back as an int.
                    builder.AppendFormat(@"""col"":""{0}""" + ",", mobileDetailForImage.Col);
                    builder.Append(@"""images"":[");
                    for (var j = 0; j < mobileDetailForImage.Images.Length; j++)
                    {
                        builder.Append("{");
                        builder.AppendFormat(@"""imgUrl"": ""{0}""" + ",", mobileDetailForImage.Images[j].ImgUrl);
                        builder.AppendFormat(@"""targetUrl"":""{0}""" + ",", mobileDetailForImage.Images[j].TargetUrl);
                        // Height and width are written only when they are positive, so an image
                        // with a height but no width ends with a trailing comma before "}".
                        if (mobileDetailForImage.Images[j].Height > 0)
                        {
                            builder.AppendFormat(@"""height"":{0}" + ",", mobileDetailForImage.Images[j].Height);
                        }
                        if (mobileDetailForImage.Images[j].Width > 0)
                        {
                            builder.AppendFormat(@"""width"":{0}", mobileDetailForImage.Images[j].Width);
                        }
                        builder.Append("}");
                        if ((j + 1) != mobileDetailForImage.Images.Length)
                        {
                            builder.Append(",");
                        }
                    }
                    builder.Append("],");
                    builder.AppendFormat(@"""type"":""image""");
                    builder.Append("}");
                }
                #endregion


                // A comma is placed between blocks but not after the last one. A details element
                // that is neither text nor image still gets a separating comma.
                if ((i + 1) != details.Length)
                {
                    builder.Append(",");
                }
            }
            // The version fields are fixed. An empty details array gives {"mobileDetail":[
            // ],"version": "1.0","versionNum": 1}.
            builder.Append(@"],""version"": ""1.0"",""versionNum"": 1}");
            return builder.ToString();

        }

        /// <summary> json转为JS字符串 </summary>
        public static string HandDescriptionJsonCharts(string context)
        {
            // Angle brackets and quotes become HTML entities, so the content cannot close the JSON
            // string it is embedded in. A backslash is doubled so it stays literal in the JSON.
            context = context.Replace(">", "&gt;");
            context = context.Replace("<", "&lt;");
            context = context.Replace("\"", "&quot;");
            context = context.Replace("'", "&#39;");
            context = context.Replace(@"\", @"\\");
            // This runs after the other replacements, and none of them create "&nbsp;", so only
            // non-breaking spaces already in the input are turned into plain spaces.
            context = context.Replace("&nbsp;", " ");
            return context;
        }


        /// <summary>
        /// 详情描述处理符号
        /// example : english dot "…" handle to  "..."
        /// </summary>
        public static string HandDescriptionCharts(string description)
        {
            description = description.Replace("…", "...");
            description = description.Replace("，", ",");
            description = description.Replace("。", ".");
            description = description.Replace("、", ".");
            description = description.Replace("’", "'");
            description = description.Replace("–", "-");
            description = description.Replace("：", ":");
            description = description.Replace("；", ";");
            // The zero-width BOM character is removed first, so the BOM-plus-full-width-space rule
            // on the next line can never match. Full-width spaces are then handled by the rule
            // after it.
            description = description.Replace("\uFEFF", "");
            description = description.Replace("\uFEFF　", "&nbsp;");
            // A full-width space becomes a non-breaking space entity, not an ordinary space.
            description = description.Replace("　", "&nbsp;");
            description = description.Replace("（", "(");
            description = description.Replace("）", ")");
            description = description.Replace("？", "?");
            description = description.Replace("！", "!");
            
            return description;
        }

        /// <summary>
        ///  去除空白字符
        /// </summary>
        /// <param name="content">源字符串</param>
        /// <returns>空白字符串</returns>
        public static string ReplaceBlankCharts(string content)
        {
            //html编码
            string source = HttpUtility.HtmlEncode(content);
            //获取空白字符
            Regex reg = new Regex(@"(&#)\d{0,4}(;)", RegexOptions.IgnoreCase);
            // Matches named entities of up to four word characters, such as "&amp;". These are
            // decoded back to their characters further down.
            Regex reg2 = new Regex(@"(&)\w{0,4}(;)", RegexOptions.IgnoreCase);
            // Common entities produced by HtmlEncode are mapped back to plain characters before
            // any entity is removed, so quotes, angle brackets and ampersands survive.
            source = source.Replace("&nbsp;", " ")
                            .Replace("&#160;", " ")
                             .Replace("&#60;", "<")
                             .Replace("&#62;", ">")
                             .Replace("&#38;", "&")
                             .Replace("&#34;", "\"")
                             .Replace(@"\&#39;", "'")
                             .Replace("&#39;", "'");

            // Every numeric entity still left, which means non-ASCII characters encoded as
            // &#NNNN;, is deleted outright. Numbers of five digits or more are only partly
            // matched.
            source = reg.Replace(source, "");
            MatchCollection mc = reg2.Matches(source);

            if (mc.Count != 0)
            {
                foreach (var m in mc)
                {
                    source = source.Replace(m.ToString(), HttpUtility.HtmlDecode(m.ToString()));
                }
            }

            return source;
        }

        #endregion

        #region 另存为

        /// <summary>
        /// 将发布在线的产品进行另存为
        /// </summary>
        /// <param name="sourceProduct">源产品</param>
        /// <returns>新产品</returns>
        public AliProduct SaveAs(AliProduct sourceProduct)
        {
            var newProduct = new AliProduct();

            // The copy is marked LocalLatest, so it is treated as a new local product and not as
            // the online original.
            newProduct.LocalState = LocalState.Draft;

            newProduct.Subject = sourceProduct.Subject;
            newProduct.SubjectList = sourceProduct.SubjectList;
            newProduct.AddUnit = sourceProduct.AddUnit;
            newProduct.AddWeight = sourceProduct.AddWeight;
            newProduct.BaseUnit = sourceProduct.BaseUnit;
            newProduct.Brand = sourceProduct.Brand;
            newProduct.BulkDiscount = sourceProduct.BulkDiscount;
            newProduct.BulkOrder = sourceProduct.BulkOrder;
            newProduct.CategoryId = sourceProduct.CategoryId;
            newProduct.CategoryName = sourceProduct.CategoryName;
            newProduct.Currency = sourceProduct.Currency;
            newProduct.CustomPropertyList = sourceProduct.CustomPropertyList;
            newProduct.DeliveryTime = sourceProduct.DeliveryTime;
            newProduct.DeposiotCharacter = sourceProduct.DeposiotCharacter;
            newProduct.Detail = sourceProduct.Detail;
            newProduct.DetailSourceList = sourceProduct.DetailSourceList;
            newProduct.DetailType = sourceProduct.DetailType;
            newProduct.Diagnosis = sourceProduct.Diagnosis;
            newProduct.DiagnosisName = sourceProduct.DiagnosisName;
            newProduct.DiscountPrice = sourceProduct.DiscountPrice;
            newProduct.DisplayDatas = sourceProduct.DisplayDatas;
            newProduct.DRPId = sourceProduct.DRPId;
            newProduct.EffectivityDay = sourceProduct.EffectivityDay;
            newProduct.FreightTemplateId = sourceProduct.FreightTemplateId;
            newProduct.FromShopType = sourceProduct.FromShopType;
            // Many fields here share references with the source, including collections. Only the
            // source list and the SKU lists are rebuilt; the subject and detail edits below change
            // the source objects too.
            newProduct.GmtCreate = sourceProduct.GmtCreate;
            newProduct.GmtModified = sourceProduct.GmtModified;
            newProduct.GrossWeight = sourceProduct.GrossWeight;
            newProduct.AddWeight = sourceProduct.AddWeight;
            newProduct.GroupIds = sourceProduct.GroupIds;
            newProduct.Images = sourceProduct.Images;
            newProduct.ImportSoure = sourceProduct.ImportSoure;
            newProduct.InventoryNumber = sourceProduct.InventoryNumber;
            newProduct.IpmSkuStock = sourceProduct.IpmSkuStock;
            newProduct.IsAlibaba = sourceProduct.IsAlibaba;
            newProduct.IsBulk = sourceProduct.IsBulk;
            newProduct.IsImport = sourceProduct.IsImport;
            newProduct.IsPackSell = sourceProduct.IsPackSell;
            newProduct.IsPerform = sourceProduct.IsPerform;
            newProduct.IsQuote = sourceProduct.IsQuote;
            newProduct.IsVideo = sourceProduct.IsVideo;
            newProduct.IsSelected = sourceProduct.IsSelected;
            newProduct.Locale = sourceProduct.Locale;
            newProduct.LocaleType = sourceProduct.LocaleType;
            newProduct.LotNum = sourceProduct.LotNum;
            newProduct.MarketImages = sourceProduct.MarketImages;
            newProduct.Marks = sourceProduct.Marks;
            newProduct.MaxDiscountPrice = sourceProduct.MaxDiscountPrice;
            newProduct.MediaId = sourceProduct.MediaId;
            newProduct.MinDiscountPrice = sourceProduct.MinDiscountPrice;
            newProduct.MobileDetail = sourceProduct.MobileDetail;
            newProduct.Model = sourceProduct.Model;
            newProduct.MutualCount = sourceProduct.MutualCount;
            newProduct.OfflineReason = sourceProduct.OfflineReason;
            newProduct.PackageLength = sourceProduct.PackageLength;
            newProduct.PackageHeight = sourceProduct.PackageHeight;
            newProduct.PackageType = sourceProduct.PackageType;
            newProduct.PackageWidth = sourceProduct.PackageWidth;
            newProduct.Parameter = sourceProduct.Parameter;
            newProduct.PriceProperty = sourceProduct.PriceProperty;
            newProduct.ProductPlace = sourceProduct.ProductPlace;
            newProduct.ProductPrice = sourceProduct.ProductPrice;
            newProduct.PromiseTemplateID = sourceProduct.PromiseTemplateID;
            newProduct.PropertyList = sourceProduct.PropertyList;
            newProduct.PropertyListForTranslate = sourceProduct.PropertyListForTranslate;
            newProduct.ReduceStrategy = sourceProduct.ReduceStrategy;
            newProduct.ReportDictionary = sourceProduct.ReportDictionary;
            newProduct.SelectNationalQuoteType = sourceProduct.SelectNationalQuoteType;
            newProduct.SelectSubjectLang = sourceProduct.SelectSubjectLang;
            newProduct.ShopId = sourceProduct.ShopId;
            newProduct.SizeChartId = sourceProduct.SizeChartId;
            newProduct.SkuCode = sourceProduct.SkuCode;
            newProduct.SkuPriceList = sourceProduct.SkuPriceList;
            newProduct.Source = sourceProduct.Source;
            newProduct.Subject = sourceProduct.Subject;
            newProduct.SubjectList = sourceProduct.SubjectList;
            newProduct.Title = sourceProduct.Title;
            newProduct.TitleDiagnosis = sourceProduct.TitleDiagnosis;
            newProduct.UnitID = sourceProduct.UnitID;
            newProduct.VideoInfos = sourceProduct.VideoInfos;
            newProduct.VideoUrl = sourceProduct.VideoUrl;
            newProduct.WsValidNum = sourceProduct.WsValidNum;

            #region 重新实例化

            #region SkuPropertyList
            newProduct.SkuPropertyList = sourceProduct.SkuPropertyList;
            #endregion

            #region qualification
            newProduct.QualificationStruct = sourceProduct.QualificationStruct;
            #endregion

            #region msrEu
            newProduct.MsrEuId = sourceProduct.MsrEuId;
            newProduct.MsrEuName = sourceProduct.MsrEuName;
            #endregion

            #region 线上链接

            //不为空
            if (sourceProduct.SourceList.IsEmptyAndGreaterThanZero())
            {
                List<AliProductSource> list = new List<AliProductSource>();
                foreach (var item in sourceProduct.SourceList)
                {
                    list.Add(new AliProductSource() { Index = item.Index, Remark = item.Remark, Title = item.Title, Uri = item.Uri });

                }

                if (list.IsEmptyAndGreaterThanZero())
                {
                    newProduct.SourceList = list.ToArray();
                }
            }




            #endregion

            #region 跨境属性

            //一下字段不需要复制
            newProduct.ProductRefrence.TradeNameCN = null;
            // Cross-border reference data that belongs to the original listing is cleared, so the
            // copy starts without cost or declaration values.
            newProduct.ProductRefrence.CostPrice = null;
            newProduct.ProductRefrence.DeclarePrice = null;
            newProduct.ProductRefrence.DeclareWeight = null;

            #endregion

            #region skuProperty

            if (newProduct.SkuPropertyList != null)
            {
                List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
                foreach (var skuProperty in newProduct.SkuPropertyList)
                {
                    // New SKU property objects are created so the copy does not share them with
                    // the source. SkuImages is still a shared reference.
                    list.Add(new AliProductSkuProperty(skuProperty.AttrId, skuProperty.AttrValueId)
                    {
                        CustomAttrValue = skuProperty.CustomAttrValue,
                        CustomImage = skuProperty.CustomImage,
                        SkuImages = skuProperty.SkuImages
                    });
                }

                newProduct.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(list);

                List<AliProductSkuPrice> newProductSkuPriceList = new List<AliProductSkuPrice>();

                foreach (var skuPrice in newProduct.SkuPriceList)
                {
                    list = new List<AliProductSkuProperty>();
                    foreach (var skuProperty in skuPrice.SkuPropertyList)
                    {
                        // Each SKU price is relinked to the new property instances with the same
                        // attribute and value ids. First throws if a price refers to a property
                        // that is not in the property list.
                        list.Add(newProduct.SkuPropertyList.First(pro => pro.AttrId == skuProperty.AttrId && pro.AttrValueId == skuProperty.AttrValueId));
                    }
                    newProductSkuPriceList.Add(new AliProductSkuPrice(list)
                    {
                        SkuCode = skuPrice.SkuCode,
                        SkuPrice = skuPrice.SkuPrice,
                        IpmSkuStock = skuPrice.IpmSkuStock
                    });

                }
                newProduct.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(newProductSkuPriceList);
            }



            #endregion

            #region subjectList
            if (sourceProduct.SubjectList.IsEmptyAndGreaterThanZero())
            {
                // Every subject except the Chinese one is blanked, so the copy keeps only the zh
                // title for translation. The list object is shared, so the source's entries are
                // cleared as well.
                foreach (var item in newProduct.SubjectList)
                {
                    if (item.Name != Locale.en_US.ToString())
                    {
                        item.Value = "";
                    }
                }
            }

            #endregion
            #region detailSourceList
            if (sourceProduct.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in newProduct.DetailSourceList)
                {
                    // Localized web and mobile details are dropped, and only the default-locale
                    // detail is kept. This also changes the source's shared entries.
                    if (item.LocaleType != Locale.en_US)
                    {
                        item.WebDetail = null;
                        item.MobileDetail = null;
                    }
                }
            }

            #endregion

            #endregion

            newProduct.NationalQuoteConfiguration = sourceProduct.NationalQuoteConfiguration;

            // The copy is persisted through EnsureLocalLatest with a one-element watermark array
            // whose only entry is left null.
            EnsureLocalLatest(newProduct, false, true, false, new DownLoadWatermark[1], true, false);


            return newProduct;
        }

        #endregion

        #region 删除文件

        /// <summary>
        /// 删除文档
        /// </summary>
        /// <param name="product">产品</param>
        /// <param name="shiftDelete">是否是彻底删除</param>
        /// <returns>删除是否成功</returns>
        public bool Delete(AliProduct product, bool shiftDelete = false)
        {
            // The item is taken from the in-memory summary list. If it is not there, a null
            // element is passed on and the other Delete overload fails on i.ID.
            var item = SummaryProducts.FirstOrDefaultForThread(s => s.ID == product.ID);
            Delete(new[] { item }, shiftDelete);
            return true;
        }

        /// <summary>
        /// 删除文档
        /// </summary>
        /// <param name="items">产品</param>
        /// <param name="shiftDelete">是否是彻底删除</param>
        public void Delete(AliProductItem[] items, bool shiftDelete = false)
        {
            // The in-memory list is changed only after the database delete succeeds. Walking
            // backwards keeps removal from the list consistent with the indexes.
            if (_productDAL.DeleteProductList(items.Select(i => i.ID).ToArray(), shiftDelete))
            {

                for (int i = items.Length - 1; i >= 0; i--)
                {
                    if (shiftDelete)
                    {
                        try
                        {
                            // A permanent delete also removes the mapping file and the local
                            // images. Failures there are ignored so the list entry is still
                            // removed.
                            CaptureMappingFileBLL.DeleteMappingFile(CurrentShop, items[i].ID);
                            DeleteLocalImage(items[i].ID);
                        }
                        catch (Exception)
                        {

                        }
                        SummaryProducts.RemoveForThread(items[i]);
                        SelectRepeatProducts();
                    }
                    else
                    {
                        SummaryProducts.RemoveForThread(items[i]);
                        // A soft delete keeps the item but marks it Deleted and moves it to the
                        // top of the list. Duplicate detection is rerun after each item.
                        items[i].LocalState = LocalState.Delete;
                        SummaryProducts.InsertForThread(0, items[i]);
                        SelectRepeatProducts();
                    }
                }

            }
        }


        #endregion

        #region 获取产品

        /// <summary>
        /// 获取并统计本地产品根据本地编号
        /// </summary>
        /// <param name="localId">本地编号</param>
        /// <returns>产品</returns>
        public AliProduct GetAndStatisticalProductByLocalId(int localId)
        {
            return GetLocalProductById(localId, false);
        }


        /// <summary>
        /// 获取本地产品，根据本地的ID
        /// </summary>
        /// <param name="localId">本地编号</param>
        /// <param name="isSummary">是否统计产品</param>
        /// <returns>产品</returns>
        public AliProduct GetLocalProductById(int localId, bool isSummary = false)
        {
            return GetProductByLocalIdForDAL(localId, isSummary);
        }



        /// <summary>
        /// 获取本地或在线产品（根据在线产品ID查找）
        /// </summary>
        /// <param name="productId">在线产品编号</param>
        /// <returns>产品</returns>
        public AliProduct GetLocalProductByOnlineId(long productId)
        {
            // Ids of zero or below are treated as no online product. Otherwise the local copy is
            // preferred, and the online API is asked only when there is none locally.
            if (productId > 0)
            {
                var product = GetProductByOnlineIDForDAL(productId, false);
                if (product == null)
                {
                    product = _productAPI.GetProductInfo(productId, false);
                }
                return product;
            }

            return null;
        }



        #endregion

        #region 加载产品

        /// <summary>
        /// 加载产品完成的事件
        /// </summary>
        public event EventHandler LoadedProducts;

        /// <summary>
        /// 加载产品完成事件
        /// </summary>
        private void OnLoadedProducts()
        {
            if (LoadedProducts != null)
            {
                LoadedProducts(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 批量

        /// <summary>
        /// 批量编辑类目和属性
        /// </summary>
        /// <param name="product"></param>
        public void UpdateCategoryAndProperty(AliProduct product)
        {
            _productDAL.UpdateCategoryAndProperty(product);
            SummaryProducts.InsertOrReplaceForThread(GetProductItemByID(product.ID, false),
                (m, s) => AliProductItem.Compare(m, s));
        }
        #endregion



        public bool SaveNationalQuoteConfiguration(AliProduct product)
        {
            // The summary row is built from the product in memory before the save. The list shows
            // LocalModified even if the database write below returns false.
            AliProductItem item = new AliProductItem();
            product.LocalState = LocalState.Changed;
            item.UpdateProperty(product);
            SummaryProducts.InsertOrReplaceForThread(item,
                (m, s) => AliProductItem.Compare(m, s));
            return _productDAL.SaveNationalQuoteConfiguration(product.ID, product.NationalQuoteConfiguration, product.SelectNationalQuoteType);

        }
    }
}
