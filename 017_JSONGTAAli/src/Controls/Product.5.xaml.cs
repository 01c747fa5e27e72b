/*
 * Translates the detail description of the product's current locale, for either the web or the
 * mobile layout. The text-translation links read the clicked Hyperlink's Tag to choose basic or
 * advanced mode. They hand the work to SetTranslateNewVersion and then refresh the remaining
 * character count. Image translation uploads every description image as a temporary image and
 * shows a selection dialog. It then writes back the translated URLs the user accepts. SetTranslate
 * translates text and HTML blocks in place. Each path that changes blocks ends by wrapping
 * DetailSourceList in a new ReadOnlyCollection, so the view model receives a new reference.
 */
using JSON.DataTableConverter;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using Hyperlink = System.Windows.Documents.Hyperlink;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl
    {
        #region 翻译

        /// <summary>
        /// Handles the web-layout translate link. A Tag of "High" runs advanced translation, but
        /// only when the stored TranslationConfiguration setting is not the enum's default;
        /// otherwise the paid-users message is shown and nothing is translated. Any other Tag runs
        /// basic translation. Any exception is caught and shown as an error message.
        /// </summary>
        private void TranslateWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string TranslateType = ((Hyperlink)sender).Tag.ToString();
                // The setting is converted to TranslationConfiguration, with
                // default(TranslationConfiguration) as the fallback value; a result equal to that
                // default counts as not entitled to advanced translation.
                var translateTwitter = ConvertExt.ToEmun<TranslationConfiguration>(SettingBLL.CreateInstance().GetSetting(SettingKeys.TranslationConfiguration), default(TranslationConfiguration));
                if (TranslateType == "High" && translateTwitter != default(TranslationConfiguration))
                {
                    SetTranslateNewVersion(true, true);
                }
                else if (TranslateType != "High")
                {
                    SetTranslateNewVersion(true, false); 
                }
                else
                {
                    MessageBoxHelper.ShowMessage("高级翻译仅限付费用户使用。");
                }
                // Runs on every branch, including the refused "High" case, so the character count
                // shown in the shop view model is always reloaded after a click.
                AppContext.ReadData();
                // The shop translation view model may not exist yet; only an existing one receives
                // the refreshed CharactersRemaining.
                if (_viewModel.ShowTranslateShopViewModel != null)
                {
                    _viewModel.ShowTranslateShopViewModel.CharactersRemaining = AppContext.CharactersRemaining;
                }
            }
            catch (Exception X)
            {
                MessageBoxHelper.ShowMessage("操作错误！", X.Message, false);
            }
        }

        /// <summary>
        /// Same decision logic as TranslateWeb_Click, but passes false as the first argument so the
        /// mobile detail is translated instead of the web detail.
        /// </summary>
        private void TranslateMobile_Click(object sender, RoutedEventArgs e)
        {
            try { 
                string TranslateType = ((Hyperlink)sender).Tag.ToString();
                var translateTwitter = ConvertExt.ToEmun<TranslationConfiguration>(SettingBLL.CreateInstance().GetSetting(SettingKeys.TranslationConfiguration), default(TranslationConfiguration));
                if (TranslateType == "High" && translateTwitter != default(TranslationConfiguration))
                {
                    SetTranslateNewVersion(false, true);
                }
                else if (TranslateType != "High")
                {
                    SetTranslateNewVersion(false, false);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("高级翻译仅限付费用户使用。");
                }
                AppContext.ReadData();
                if (_viewModel.ShowTranslateShopViewModel != null)
                {
                    _viewModel.ShowTranslateShopViewModel.CharactersRemaining = AppContext.CharactersRemaining;
                }
       }
            catch (Exception X)
            {
                MessageBoxHelper.ShowMessage("操作错误！", X.Message, false);
            }
        }

        /// <summary>
        /// The two image links differ only in the flag they pass: true means the web detail list,
        /// false the mobile one.
        /// </summary>
        private void TranslateWebImage_Click(object sender, RoutedEventArgs e)
        {
            AlitranslateImageNew(true);
        }

        private void TranslateMobileImage_Click(object sender, RoutedEventArgs e)
        {
            AlitranslateImageNew(false);
        }



        /// <summary>
        /// Runs in two passes over the detail blocks of the current locale. The first pass uploads
        /// each image through ALiImages and rewrites the block to the returned URL. It also
        /// collects the distinct URLs for the dialog. If the dialog returns true, the second pass
        /// swaps each URL for its translated version when one was chosen.
        /// </summary>
        public void AlitranslateImageNew(bool isWeb)
        {
            List<ProductDetailNew> datas;
            // Stops with a "description empty" message when the locale list fails the
            // IsEmptyAndGreaterThanZero check; the same guard is applied to the chosen block list
            // below.
            if (!_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            // The entry whose LocaleType equals the product's current LocaleType supplies the
            // blocks, so only the language being edited is processed.
            if (isWeb)
            {
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).WebDetail;
            }
            else
            {
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).MobileDetail;
            }
            if (!datas.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }


            List<string> images = new List<string>();
            Dictionary<LanguagesEnum, string[]> Dictionaryimages = new Dictionary<LanguagesEnum, string[]>();
            LanguagesEnum TargetLang = LanguagesEnum.English;
            // TargetLang keys the dictionary sent to the dialog and is used again to find that
            // language's results in the dialog afterwards, so both lookups must use the same
            // value.
            TargetLang = DeTailLocale.LanguagesConvert(_viewModel.Value.LocaleType);

            // Image and text-image blocks carry an Images list, while HTML blocks embed their
            // images in Contents and are scanned with the HtmlImgSrc pattern. Other block types
            // are ignored.
            for (int i = 0; i < datas.Count(); i++)
            {
                if (datas[i] is ProductDetailNewForImge)
                {
                    ProductDetailNewForImge mpicture = datas[i] as ProductDetailNewForImge;
                    Dictionary<int, string> picsIndxe = new Dictionary<int, string>();
                    if (mpicture.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in mpicture.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                // ImgUrl is overwritten here, before the dialog opens, so the
                                // block keeps the uploaded URL even if the user later cancels.
                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                // Linear search that keeps the list distinct. For example, two
                                // blocks whose images upload to the same URL yield one entry in
                                // images.
                                if (images.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    images.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (datas[i] is ProductDetailNewFroTextImage)
                {
                    ProductDetailNewFroTextImage mpicture = datas[i] as ProductDetailNewFroTextImage;
                    if (mpicture.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in mpicture.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                if (images.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    images.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (datas[i] is ProductDetailNewForHtml)
                {
                    ProductDetailNewForHtml mdetail = datas[i] as ProductDetailNewForHtml;
                    if (mdetail != null && !string.IsNullOrWhiteSpace(mdetail.Contents))
                    {
                        // Each match's "imgsrc" group holds the src value; blank captures are
                        // skipped.
                        Regex regexImg = new Regex(StaticConfiguration.HtmlImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        foreach (Match match in regexImg.Matches(mdetail.Contents))
                        {
                            string imgSrc = match.Groups["imgsrc"].Value;
                            if (!string.IsNullOrWhiteSpace(imgSrc))
                            {
                                string TargetUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(imgSrc);
                                // string.Replace rewrites every occurrence of the old src in
                                // Contents, so an image repeated in the HTML is updated everywhere
                                // at once.
                                if (TargetUrl != imgSrc)
                                {
                                    mdetail.Contents = mdetail.Contents.Replace(imgSrc, TargetUrl);
                                }
                                if (images.FirstOrDefault(o => o == TargetUrl) == null)
                                {
                                    images.Add(TargetUrl);
                                }
                            }
                        }
                    }
                }
            }

            // The dialog opens only when at least one image URL was collected; otherwise a "no
            // images to translate" message is shown.
            if (images.IsEmptyAndGreaterThanZero())
            {
                Dictionaryimages.Add(TargetLang, images.ToArray());
                // Dispatcher.Invoke runs the modal dialog synchronously on the UI thread, and the
                // write-back below happens inside the same delegate.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        var setting = AliSettingKeysBLL.Ensureinstance(SettingKeys.ProductTranslateShow).Datas;
                        SelectTranslateImages lMaintainWayWindow = new SelectTranslateImages(Dictionaryimages, ShopType.Ali);
                        bool? result = lMaintainWayWindow.ShowDialog();
                        // Only an explicit true result applies translations; false or null leaves
                        // the uploaded URLs from the first pass in place.
                        if (result == true)
                        {
                            for (int i = 0; i < datas.Count(); i++)
                            {
                                if (datas[i] is ProductDetailNewForImge)
                                {
                                    ProductDetailNewForImge mpicture = datas[i] as ProductDetailNewForImge;
                                    Dictionary<int, string> picsIndxe = new Dictionary<int, string>();
                                    if (mpicture.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var image in mpicture.Images)
                                        {
                                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                // The lookup first takes the dialog's entry for
                                                // TargetLang, then the checked item whose
                                                // InitialImagesUrl equals the current URL and whose
                                                // Type is Translate. A match works because the first
                                                // pass already set ImgUrl to the uploaded URL that
                                                // was sent to the dialog. The URL is replaced only
                                                // when the translated URL is non-blank.
                                                if (!string.IsNullOrWhiteSpace(lMaintainWayWindow.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    image.ImgUrl = lMaintainWayWindow.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (datas[i] is ProductDetailNewFroTextImage)
                                {
                                    ProductDetailNewFroTextImage mpicture = datas[i] as ProductDetailNewFroTextImage;
                                    if (mpicture.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var image in mpicture.Images)
                                        {
                                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                if (!string.IsNullOrWhiteSpace(lMaintainWayWindow.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    image.ImgUrl = lMaintainWayWindow.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (datas[i] is ProductDetailNewForHtml)
                                {
                                    ProductDetailNewForHtml mdetail = datas[i] as ProductDetailNewForHtml;
                                    if (mdetail != null && !string.IsNullOrWhiteSpace(mdetail.Contents))
                                    {
                                        Regex regexImg = new Regex(StaticConfiguration.HtmlImgSrc, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                        foreach (Match match in regexImg.Matches(mdetail.Contents))
                                        {
                                            // The src is read again from Contents, which now holds
                                            // the uploaded URLs from the first pass, so it matches
                                            // the InitialImagesUrl values the dialog returned.
                                            string imgSrc = match.Groups["imgsrc"].Value;
                                            if (!string.IsNullOrWhiteSpace(imgSrc))
                                            {
                                                if (!string.IsNullOrWhiteSpace(lMaintainWayWindow.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == imgSrc && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    mdetail.Contents = mdetail.Contents.Replace(imgSrc, lMaintainWayWindow.datas.FirstOrDefault(o => o.TargetLang == TargetLang).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == imgSrc && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Rewrapping the same list in a new ReadOnlyCollection gives the
                            // property a new reference, so the changed blocks reach the view
                            // model.
                            _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(_viewModel.Value.DetailSourceList);
                        }
                    }));
            }
            else
            {
                MessageBoxHelper.ShowMessage("所需要翻译图片为空");
            }



        }

        /// <summary>
        /// Translates the text of the current locale's web or mobile blocks into that locale's
        /// language. HTML blocks go through TranslateForHtml. Text and text-image blocks translate
        /// Content and ContentTitle together in one call. Image-only blocks are left unchanged. The
        /// source language is passed as default(LanguagesEnum).
        /// </summary>
        private void SetTranslate(bool isWeb)
        {
            try { 
            LanguagesEnum TranslateTarget = LanguagesEnum.English;
            // Starts from English and lets LocaleTransitionMethod.Convert derive the target from
            // the product's LocaleType.
            TranslateTarget = LocaleTransitionMethod.Convert(TranslateTarget, this._viewModel.Value.LocaleType);
            if (!_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            List<ProductDetailNew> datas;
            if (isWeb)
            {
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).WebDetail;
            }
            else
            {
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).MobileDetail;
            }
            if (!datas.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            // A new TranslatorBLL is created for each block, always with the current shop and
            // product id.
            foreach (var item in datas)
            {
                if (item is ProductDetailNewForHtml)
                {
                    ProductDetailNewForHtml mdetail = item as ProductDetailNewForHtml;
                    mdetail.Contents = new TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).TranslateForHtml(mdetail.Contents, default(LanguagesEnum), TranslateTarget, true);
                }
                else if (item is ProductDetailNewForText)
                {
                    ProductDetailNewForText mtext = item as ProductDetailNewForText;
                    // The result array follows the input order: index 0 is Content and index 1 is
                    // ContentTitle.
                    var mtranslat = new TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).Translate(new string[] { mtext.Content, mtext.ContentTitle }, default(LanguagesEnum), TranslateTarget, true);
                    mtext.Content = mtranslat[0];
                    mtext.ContentTitle = mtranslat[1];
                }
                else if (item is ProductDetailNewFroTextImage)
                {
                    ProductDetailNewFroTextImage mpicture = item as ProductDetailNewFroTextImage;
                    var mtranslat = new TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).Translate(new string[] { mpicture.Content, mpicture.ContentTitle }, default(LanguagesEnum), TranslateTarget, true);
                    mpicture.Content = mtranslat[0];
                    mpicture.ContentTitle = mtranslat[1];
                }
            }
            // Reached only when every block succeeded. After an exception, blocks translated
            // before the failure keep their new text, but the list is not rewrapped and the
            // success message is not shown.
            _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(_viewModel.Value.DetailSourceList);
            MessageBoxHelper.ShowMessage("翻译成功");
            }
            catch (Exception X)
            {
                // Any failure in this method, including the empty checks above, ends here with the
                // exception message only.
                MessageBoxHelper.ShowMessage(X.Message);
            }
        }
        #endregion

    }
}
