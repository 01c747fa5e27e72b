/*
 * Handles the product editor's toolbar and button actions. These batch-translate description
 * images, open the price and stock editor, refresh shop categories, compress images, attach or
 * remove a video, add images from three sources and copy a quote template to the clipboard. All of
 * them read or change _viewModel.Value, the product being edited. Slow work goes through
 * ThreadProxy.Execute: the handler sets _viewModel.IsShowProgress to true, and the callback sets
 * it back to false before it checks the result for an error. Dialogs are modal, and most follow-up
 * work runs only when ShowDialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using JSON.GTA.BasicLibrary;
using System.Collections.Concurrent;
using JSON.GTA;
using JSON.GTA.Ali.ViewModels;
using VideoInfo = JSON.GTA.Ali.Entity.VideoInfo;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl
    {
        #region Event
        /// <summary>
        /// 批量翻译图片
        /// </summary>
        /// <param name="isWeb">是否为电脑端描述</param>
        public void AlitranslateImage(bool isWeb)
        {
            // Holds the detail blocks of one locale, either the desktop list or the mobile list.
            // Both passes below walk this same list object, so they see the same blocks in the
            // same order.
            List<ProductDetailNew> datas;
            // Stops early with a message when the product has no localized descriptions at all.
            if (!_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            if (isWeb)
            {
                // Uses the first DeTailLocale whose LocaleType equals the view model's current
                // locale, so only that language's description is translated.
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).WebDetail;
            }
            else
            {
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).MobileDetail;
            }
            // A locale whose chosen desktop or mobile list is empty gets the same message as
            // having no description.
            if (!datas.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            // imageUrls collects distinct URLs to send to the translation dialog. The dictionary
            // holds a single entry, keyed by the language mapped from the current locale.
            List<string> imageUrls = new List<string>();
            Dictionary<LanguagesEnum, string[]> Dictionaryimages = new Dictionary<LanguagesEnum, string[]>();
            LanguagesEnum TargetLang = DeTailLocale.LanguagesConvert(_viewModel.Value.LocaleType);
            // The first pass rewrites every image reference through AliimageUploadTempImage and
            // gathers the rewritten URLs. The second pass can then match the dialog's
            // InitialImagesUrl values against what is now stored in the blocks.
            for (int i = 0; i < datas.Count(); i++)
            {
                if (datas[i] is ProductDetailNewForImge)
                {
                    ProductDetailNewForImge productDetail = datas[i] as ProductDetailNewForImge;
                    if (productDetail.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in productDetail.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                // The rewritten URL is written back to the model right away, so it
                                // stays in the description even if the dialog is later cancelled.
                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                // Removes duplicate URLs. For example, if two image blocks point
                                // at the same picture, it is added once and translated once.
                                if (imageUrls.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    imageUrls.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (datas[i] is ProductDetailNewFroTextImage)
                {
                    ProductDetailNewFroTextImage productDetail = datas[i] as ProductDetailNewFroTextImage;
                    if (productDetail.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in productDetail.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                if (imageUrls.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    imageUrls.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (datas[i] is ProductDetailNewForHtml)
                {
                    ProductDetailNewForHtml productDetail = datas[i] as ProductDetailNewForHtml;
                    if (productDetail != null && !string.IsNullOrWhiteSpace(productDetail.Contents))
                    {
                        // The pattern from StaticConfiguration must define a named group "imgsrc".
                        // Only that group's value is used as the image address.
                        Regex regex = new Regex(StaticConfiguration.HtmlImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        foreach (Match match in regex.Matches(productDetail.Contents))
                        {
                            string HtmlImgSrc = match.Groups["imgsrc"].Value;
                            if (!string.IsNullOrWhiteSpace(HtmlImgSrc))
                            {
                                string TargetUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(HtmlImgSrc);
                                // string.Replace swaps every occurrence of the source address in
                                // the HTML, not just the matched tag.
                                if (TargetUrl != HtmlImgSrc)
                                {
                                    productDetail.Contents = productDetail.Contents.Replace(HtmlImgSrc, TargetUrl);
                                }
                                // For HTML the rewritten address is what gets collected, whether
                                // or not it differs from the original.
                                if (imageUrls.FirstOrDefault(o => o == TargetUrl) == null)
                                {
                                    imageUrls.Add(TargetUrl);
                                }
                            }
                        }
                    }
                }
            }
            // The dialog opens only when at least one image was found in any block type.
            if (imageUrls.IsEmptyAndGreaterThanZero())
            {
                Dictionaryimages.Add(TargetLang, imageUrls.ToArray());
                // Runs the dialog on the application's UI thread through Dispatcher.Invoke, which
                // blocks until the dialog closes and the replacements are done.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The Images dialog gets the language-to-URLs map and the Ali shop type. After
                    // it closes, its datas property holds the per-language selections.
                    Images images = new Images(Dictionaryimages, ShopType.Ali);
                    var result = images.ShowDialog();
                    if (result == true)
                    {
                        // The second pass mirrors the first. It replaces each reference with the
                        // translated URL that the dialog returned for the target language.
                        for (int i = 0; i < datas.Count(); i++)
                        {
                            if (datas[i] is ProductDetailNewForImge)
                            {
                                ProductDetailNewForImge productDetail = datas[i] as ProductDetailNewForImge;
                                if (productDetail.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in productDetail.Images)
                                    {
                                        if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                        {
                                            // A match needs three things: an entry for TargetLang,
                                            // a checked item of type Translate, and an
                                            // InitialImagesUrl equal to the current URL. When
                                            // there is no match, or the translation is blank, the
                                            // URL stays unchanged.
                                            if (!string.IsNullOrWhiteSpace(images.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                image.ImgUrl = images.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (datas[i] is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage productDetail = datas[i] as ProductDetailNewFroTextImage;
                                if (productDetail.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in productDetail.Images)
                                    {
                                        if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                        {
                                            if (!string.IsNullOrWhiteSpace(images.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                image.ImgUrl = images.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (datas[i] is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml productDetail = datas[i] as ProductDetailNewForHtml;
                                if (productDetail != null && !string.IsNullOrWhiteSpace(productDetail.Contents))
                                {
                                    Regex regex = new Regex(StaticConfiguration.HtmlImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    // The regex runs again over Contents, which already holds the
                                    // rewritten addresses from the first pass. So the matches line
                                    // up with the dialog's InitialImagesUrl values.
                                    foreach (Match match in regex.Matches(productDetail.Contents))
                                    {
                                        string HtmlImgSrc = match.Groups["imgsrc"].Value;
                                        if (!string.IsNullOrWhiteSpace(HtmlImgSrc))
                                        {
                                            if (!string.IsNullOrWhiteSpace(images.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == HtmlImgSrc && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                // Every occurrence of the matched address in the
                                                // HTML is replaced with its translated URL.
                                                productDetail.Contents = productDetail.Contents.Replace(HtmlImgSrc, images.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == HtmlImgSrc && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Assigns a new ReadOnlyCollection wrapping the existing list. The
                        // property gets a different object reference, while the elements it holds
                        // stay the same.
                        _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(_viewModel.Value.DetailSourceList);
                    }
                }));
            }
            else
            {
                // Shown when no block held a usable image reference.
                MessageBoxHelper.ShowMessage("所需要翻译图片为空");
            }
        }

        /// <summary>
        /// 取消更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Leaves update mode by clearing IsUpdate on the view model. No product data is
            // reverted here.
            this._viewModel.IsUpdate = false;
        }

        /// <summary>
        /// 批量修改SKU价格和库存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchSkuPriceAndStock_Click(object sender, RoutedEventArgs e)
        {
            // The batch editor gets the product object itself and edits it directly. The dialog's
            // result is not checked.
            BatchEditPriceAndStock BatchEditPriceAndStockWindow = new BatchEditPriceAndStock(_viewModel.Value);
            BatchEditPriceAndStockWindow.ShowDialog();
        }

        /// <summary>
        /// 刷新线上类目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshShopCategory(object sender, RoutedEventArgs e)
        {
            //进度条
            this._viewModel.IsShowProgress = true;

            // The category refresh runs through ThreadProxy. The callback hides the progress
            // indicator first, so it disappears on both success and failure.
            ThreadProxy.Execute(_viewModel.RefreshShopCategory, (result) =>
            {
                this._viewModel.IsShowProgress = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                MessageBoxHelper.ShowMessage("刷新成功");
            }, null);
        }

        /// <summary>
        /// 图片压缩
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Images_Compress(object sender, RoutedEventArgs e)
        {
            _viewModel.IsShowProgress = true;
            // Compression first collects candidate images from the product. ImagesCallbackMethod
            // receives the result.
            ThreadProxy.Execute(_viewModel.Images_Compress, _viewModel.Value, ImagesCallbackMethod);
        }

        /// <summary>
        /// 获取需压缩的图片回调方法
        /// </summary>
        /// <param name="obj"></param>
        private void ImagesCallbackMethod(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsShowProgress = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The candidates are expected as a string-to-string dictionary. The `as` cast gives
            // null for any other result type.
            Dictionary<string, string> task = obj.Result as Dictionary<string, string>;
            if (task.IsEmptyAndGreaterThanZero())
            {
                // The dialog gets the candidates and the product, plus the view model's
                // compression delegate, so it can run compression itself.
                ImagesCompress imagesCompress = new ImagesCompress(task, _viewModel.Value);
                imagesCompress.Images_Compress = _viewModel.Images_Compress;
                var result = imagesCompress.ShowDialog();
                if (result == true)
                {
                    // When the user confirms, the dialog's Datas are handed to
                    // ReplaceCompressImage to update the product. No progress indicator is shown
                    // for this step.
                    ThreadProxy.Execute(_viewModel.ReplaceCompressImage, imagesCompress.Datas, _viewModel.Value, (objs) =>
                    {
                        if (objs.HasError)
                        {
                            MessageBoxHelper.ShowMessage(objs.Error.Message);
                            return;
                        }
                        MessageBoxHelper.ShowMessage("替换成功");
                    });
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("需压缩的图片为空");
            }
        }

        /// <summary>
        /// 本地上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalUpload_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The first filter lists the allowed video extensions, and the second allows any file.
            openFileDialog.Filter = "自定义文件(*.wmv;*.avi;*.mpg;*.mpeg;*.3gpp;*.mov;*.m4v;*.mp4;*.m4vy;*.mkvy;*.f4v;*.m2t;*.mts;*.rmvb;*.vob)|*.wmv;*.avi;*.mpg;*.mpeg;*.3gpp;*.mov;*.m4v;*.mp4;*.m4vy;*.mkvy;*.f4v;*.m2t;*.mts;*.rmvb;*.vob|所有文件(*.*)|*.*";//展示文件的类型
            openFileDialog.Multiselect = false;//不允许选择多个文件
            // Nothing happens unless the user confirms a file.
            bool? entrys = openFileDialog.ShowDialog();
            if (entrys == true)
            {
                // The whole file is read into memory before its size is checked.
                byte[] videoData = File.ReadAllBytes(openFileDialog.FileName);
                // Length/1024 is whole kilobytes, compared against 102400 KB (100 MB). For
                // example, 104,858,624 bytes gives 102,401 and is rejected. Because the division
                // rounds down, anything up to 102,401 KB minus one byte still passes.
                if (videoData.Length / 1024 > 1024 * 100)
                {
                    MessageBoxHelper.ShowMessage("本地文件不能大于100M");
                    return;
                }
                // Handles an empty file separately from a file that is too large.
                if (videoData.IsEmptyAndGreaterThanZero())
                {
                    Guid guid = Guid.NewGuid();
                    //扩展名
                    string extension = System.IO.Path.GetExtension(openFileDialog.FileName);
                    // Builds the storage key as the account id, a slash, a new GUID and the
                    // original extension. Sub-accounts use their parent account's id, so all
                    // uploads share the owner's folder.
                    string filename = (AppContext.IsMainAccount ? AppContext.AccountId : AppContext.OnlineAccount.ParentId).ToString() + "/" + guid.ToString() + extension;
                    _viewModel.IsShowProgress = true;
                    // The key is passed both as the upload name and as the callback tag. That way
                    // the callback knows which key was stored without touching any shared state.
                    ThreadProxy.Execute(_viewModel._bll.Video, videoData, filename, VideoCallbackMethod, filename);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("本地文件为0M");
                }
            }
        }

        /// <summary>
        /// 上传本地视频回调方法
        /// </summary>
        /// <param name="obj"></param>
        private void VideoCallbackMethod(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsShowProgress = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // A successful call returns a bool that says whether the upload went through. An error
            // is reported before this cast is reached.
            if ((bool)obj.Result)
            {
                // Stores the upload key from the tag as VideoUrl. It also sets VideoInfos to a
                // single default entry so the product shows a video as present.
                _viewModel.Value.VideoUrl = obj.Tag.ToString();
                _viewModel.Value.VideoInfos = new VideoInfo[] { new VideoInfo() };
            }
            else
            {
                MessageBoxHelper.ShowMessage("上传本地视频失败,请重试");
            }
        }

        /// <summary>
        /// 网络视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkToUpload_Click(object sender, RoutedEventArgs e)
        {
            VideoUpload videoUpload = new VideoUpload();
            var result = videoUpload.ShowDialog();
            if (result == true)
            {
                // A network video is stored the same way as a local upload, as a URL plus one
                // default VideoInfo entry.
                _viewModel.Value.VideoUrl = videoUpload.VideoUrl;
                _viewModel.Value.VideoInfos = new VideoInfo[] { new VideoInfo() };
            }
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Deleting clears the URL, the info array and the MediaId together, so no stale video
            // reference is left on the product.
            _viewModel.Value.VideoUrl = string.Empty;
            _viewModel.Value.VideoInfos = null;
            _viewModel.Value.MediaId = null;
        }

        #region 几乎所有的添加图片事件
        /// <summary>
        /// The three add-image handlers differ only in image source. The button's Tag passes the
        /// target slot to AddMainImagesImg unchanged.
        /// </summary>
        private void Add_marketing_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button).Tag.ToString();
            this.AddImagesS(JSON.GTA.Entity.SelectImageType.Local, tag);
        }
        private void Add_marketing1_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button).Tag.ToString();
            this.AddImagesS(JSON.GTA.Entity.SelectImageType.Aliimages, tag);
        }
        private void Add_marketing2_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button).Tag.ToString();
            this.AddImagesS(JSON.GTA.Entity.SelectImageType.ManageUrl, tag);
        }
        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="type">图片类型</param>
        /// <param name="tag">值</param>
        private void AddImagesS(JSON.GTA.Entity.SelectImageType type, string tag)
        {
            // Casting between the two SelectImageType enums maps by underlying numeric value. The
            // members of both enums must therefore keep matching values.
            ControlLibrary.SelectImageUriEventArgs selectImageEvent = new ControlLibrary.SelectImageUriEventArgs(AppContext.CurrentShop, (ControlLibrary.SelectImageType)type);
            if (type == JSON.GTA.Entity.SelectImageType.ManageUrl)
            {
                // Picks from the image manager, offering the product's current images. Cancel
                // becomes true when the picker reports no selection.
                selectImageEvent.Cancel = !ImageManage.NewSelectOnlineImages(() => this._viewModel.Value.GetImages(), selectImageEvent.CurrentShop, out string[] images, false, 2);
                if (!selectImageEvent.Cancel && (images?.IsEmptyAndGreaterThanZero() ?? false))
                {
                    // The return inside the loop means only the first selected URL is added, and
                    // the method ends there.
                    foreach (string url in images)
                    {
                        this.AddMainImagesImg(url, type, tag);
                        return;
                    }
                }
            }
            else
            {
                IEnumerable<Uri> images;
                if (type == JSON.GTA.Entity.SelectImageType.Local)
                {
                    // Local selection fills images with file URIs. Cancel mirrors the picker's
                    // false result.
                    selectImageEvent.Cancel = !(SelectImageHelper.SelectLocalImages(out images, true, true, false));
                }
                else
                {
                    selectImageEvent.Cancel = !(SelectImageHelper.NewSelectOnlineImages(() => this._viewModel.Value.GetImages(), AppContext.CurrentShop, out string[] urls, true, 1, JSON.GTA.Entity.SelectImageType.Aliimages));
                    // Online URLs are wrapped as Uri objects. A null array leaves images null,
                    // which the check below filters out.
                    images = urls?.Select(u => new Uri(u));
                }
                selectImageEvent.Images = images;
            }
            if (!selectImageEvent.Cancel && selectImageEvent.Images != null)
            {
                foreach (Uri url in selectImageEvent.Images)
                {
                    // Only the first URI is used, as its absolute string. Extra selections are
                    // ignored.
                    this.AddMainImagesImg(url.AbsoluteUri, type, tag);
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// 复制模板excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyTemplateExcel_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsShowProgress = true;
            // Copy runs on a worker with the product's national quote settings and SKU price list.
            // The text it produces is handled in CopyCallbackMethod.
            ThreadProxy.Execute(Copy, _viewModel.Value.NationalQuoteConfiguration, _viewModel.Value.SkuPriceList, CopyCallbackMethod);
        }

        /// <summary>
        /// 复制excel模板回调方法
        /// </summary>
        /// <param name="obj"></param>
        private void CopyCallbackMethod(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsShowProgress = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The worker result is converted to text and placed on the clipboard before the
            // success message appears.
            ClipboardUtility.SetText(obj.Result.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        #endregion
    }
}
