/*
 * Handles product descriptions for the product editor. Two routines build per-locale copies of the
 * Chinese web or mobile description by translating its text and HTML modules into every other
 * configured locale. A click handler sends the description's images through a temporary upload and
 * an image-translation dialog, then writes the chosen translated image URLs back. Button handlers
 * start the translation routines through ThreadProxy.Execute with CallbackMethod after raising the
 * progress flag. Each routine reads the zh entry of DetailSourceList, inserts or updates one entry
 * per locale in a copied list, and publishes that copy as a new ReadOnlyCollection. A helper walks
 * the visual tree for the first element that has a validation error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using NPOI.XWPF.UserModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl, IDisposable
    {
        /// <summary>
        /// 网页详情多语种翻译
        /// 翻译描述及描述里面的图片
        /// </summary>
        /// <param name="_viewModel"></param>
        public void PlurilingualConvertWebDetail(ViewModels.ProductViewModel _viewModel)
        {
            // Runs only when more than one locale is configured; with a single locale nothing is
            // translated and no completion message is shown.
            if (_viewModel.settingKeysBLL.Locales.Count() > 1)
            {
                //获取翻译后的描述
                var DetailSource = _viewModel.Value.DetailSourceList?.ToList();
                //循环语言
                foreach (var locale in _viewModel.settingKeysBLL.Locales)
                {
                    // Chinese is the source language, so its entry is read but never overwritten
                    // here.
                    if (locale != Entity.Locale.zh)
                    {
                        //获取单个商品原中文的实体
                        var webDetailOld = Entity.DeTailLocale.ObjectReferences(_viewModel.Value.DetailSourceList.FirstOrDefault(o => o.LocaleType == Entity.Locale.zh).WebDetail);

                        // Locales are skipped when this returns false, the same result
                        // Button_Click treats as an empty description.
                        if (webDetailOld.IsEmptyAndGreaterThanZero())
                        {
                            //获取翻译的实体
                            var webDetailNew = webDetailOld;
                            //翻译语种
                            var TargetLang = BasicLibrary.LanguagesEnum.English;
                            //根据上面商品已经翻译的语种转换为百度翻译的语种
                            TargetLang = Entity.LocaleTransitionMethod.Convert(TargetLang, locale);
                            foreach (var webdetailmodel in webDetailNew)
                            {
                                // Dispatches on module type; any other module type, such as
                                // image-only modules, passes through unchanged.
                                if (webdetailmodel is Entity.ProductDetailNewForHtml)
                                {
                                    var webdetailmodelnew = webdetailmodel as Entity.ProductDetailNewForHtml;
                                    // HTML is translated with AsyncTranslate, and Contents is set
                                    // only inside the callback and only on success. The stored
                                    // entry can therefore receive its translated HTML after this
                                    // method has stored it and shown the completion message. On
                                    // failure the original text stays.
                                    new JSON.GTA.BLL.TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).AsyncTranslate(webdetailmodelnew.Contents, true, BasicLibrary.LanguagesEnum.Auto, TargetLang,
                                    (isSuccess, result) =>
                                    {
                                        if (isSuccess)
                                        {
                                            webdetailmodelnew.Contents = result;
                                        }
                                    }, true);
                                }
                                else if (webdetailmodel is Entity.ProductDetailNewForText)
                                {
                                    var webdetailmodelnew = webdetailmodel as Entity.ProductDetailNewForText;
                                    // Content and title go out together in one synchronous call
                                    // and come back by position: index 0 is Content and index 1 is
                                    // ContentTitle, so the array order must stay matched with the
                                    // reads below.
                                    var tranlist = new JSON.GTA.BLL.TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).Translate(new string[] { webdetailmodelnew.Content, webdetailmodelnew.ContentTitle }, BasicLibrary.LanguagesEnum.Auto, TargetLang, true);
                                    webdetailmodelnew.Content = tranlist[0];
                                    webdetailmodelnew.ContentTitle = tranlist[1];
                                }
                                else if (webdetailmodel is Entity.ProductDetailNewFroTextImage)
                                {
                                    // Handled like a text module; the images of this module are
                                    // not touched by translation.
                                    var webdetailmodelnew = webdetailmodel as Entity.ProductDetailNewFroTextImage;
                                    var tranlist = new JSON.GTA.BLL.TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).Translate(new string[] { webdetailmodelnew.Content, webdetailmodelnew.ContentTitle }, BasicLibrary.LanguagesEnum.Auto, TargetLang, true);
                                    webdetailmodelnew.Content = tranlist[0];
                                    webdetailmodelnew.ContentTitle = tranlist[1];
                                }
                            }
                            // Upsert by locale. A locale with no entry gets a new DeTailLocale
                            // with only WebDetail set. For an existing entry only WebDetail is
                            // replaced, so its MobileDetail is kept.
                            if (DetailSource.FirstOrDefault(o => o.LocaleType == locale) == null)
                            {
                                DetailSource.Add(new Entity.DeTailLocale() { LocaleType = locale, WebDetail = webDetailNew });
                            }
                            else
                            {
                                DetailSource.FirstOrDefault(o => o.LocaleType == locale).WebDetail = webDetailNew;
                            }
                        }
                    }
                }
                // Assigning a new ReadOnlyCollection over the copy gives the view model a new list
                // object that includes the added locales.
                _viewModel.Value.DetailSourceList = new System.Collections.ObjectModel.ReadOnlyCollection<Entity.DeTailLocale>(DetailSource);
                ControlLibrary.MessageBoxHelper.ShowMessage("多语种翻译完成");
            }
        }

        /// <summary>
        /// Raises the progress flag first, then hands the web-detail translation and the view model
        /// to ThreadProxy.Execute, with CallbackMethod as the completion callback.
        /// </summary>
        private void _btn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsShowProgress = true;
            Utilities.ThreadProxy.Execute<ViewModels.ProductViewModel>(this.PlurilingualConvertWebDetail, _viewModel, CallbackMethod);
        }

        /// <summary>
        /// 手机详情多语种翻译
        /// </summary>
        /// <param name="_viewModel"></param>
        public void PlurilingualConvertMobileDetail(ViewModels.ProductViewModel _viewModel)
        {
            // Mirrors the web routine but reads and writes MobileDetail instead of WebDetail.
            if (_viewModel.settingKeysBLL.Locales.Count() > 1)
            {
                var DetailSource = _viewModel.Value.DetailSourceList?.ToList();
                foreach (var locale in _viewModel.settingKeysBLL.Locales)
                {
                    if (locale != Entity.Locale.zh)
                    {
                        // Has the same requirement for an existing zh entry as the web routine.
                        var mobileDetailOld = Entity.DeTailLocale.ObjectReferences(_viewModel.Value.DetailSourceList.FirstOrDefault(o => o.LocaleType == Entity.Locale.zh).MobileDetail);

                        if (mobileDetailOld.IsEmptyAndGreaterThanZero())
                        {
                            var mobileDetailNew = mobileDetailOld;
                            //翻译语种
                            var TargetLang = BasicLibrary.LanguagesEnum.English;
                            //根据上面商品已经翻译的语种转换为百度翻译的语种
                            TargetLang = Entity.LocaleTransitionMethod.Convert(TargetLang, locale);
                            // Only text and text-image modules are translated. HTML modules in the
                            // mobile detail stay unchanged, and there is no asynchronous path
                            // here.
                            foreach (var webdetailmodel in mobileDetailNew)
                            {
                                if (webdetailmodel is Entity.ProductDetailNewForText)
                                {
                                    var webdetailmodelnew = webdetailmodel as Entity.ProductDetailNewForText;
                                    // Only TargetLang is passed by name, so the other Translate
                                    // parameters keep their defaults, whereas the web routine
                                    // passes Auto and true explicitly.
                                    var tranlist = new JSON.GTA.BLL.TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).Translate(new string[] { webdetailmodelnew.Content, webdetailmodelnew.ContentTitle },TargetLang:TargetLang);
                                    webdetailmodelnew.Content = tranlist[0];
                                    webdetailmodelnew.ContentTitle = tranlist[1];
                                }
                                else if (webdetailmodel is Entity.ProductDetailNewFroTextImage)
                                {
                                    var webdetailmodelnew = webdetailmodel as Entity.ProductDetailNewFroTextImage;
                                    var tranlist = new JSON.GTA.BLL.TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId).Translate(new string[] { webdetailmodelnew.Content, webdetailmodelnew.ContentTitle },TargetLang:TargetLang);
                                    webdetailmodelnew.Content = tranlist[0];
                                    webdetailmodelnew.ContentTitle = tranlist[1];
                                }
                            }
                            // The upsert sets only MobileDetail: an existing entry keeps its
                            // WebDetail, and a new entry is created without one.
                            if (DetailSource.FirstOrDefault(o => o.LocaleType == locale) == null)
                            {
                                DetailSource.Add(new Entity.DeTailLocale() { LocaleType = locale, MobileDetail = mobileDetailNew });
                            }
                            else
                            {
                                DetailSource.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = mobileDetailNew;
                            }
                        }
                    }
                }
                _viewModel.Value.DetailSourceList = new System.Collections.ObjectModel.ReadOnlyCollection<Entity.DeTailLocale>(DetailSource);
                ControlLibrary.MessageBoxHelper.ShowMessage("多语种翻译完成");
            }
        }

        /// <summary>
        /// Same flow as the web button, for the mobile detail.
        /// </summary>
        private void _btn1_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsShowProgress = true;
            Utilities.ThreadProxy.Execute<ViewModels.ProductViewModel>(this.PlurilingualConvertMobileDetail, _viewModel, CallbackMethod);
        }

        /// <summary>
        /// 获取视觉树中第一个校验出错的子元素
        /// </summary> 
        public T GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject tTextBox = null;
            T retT = null;
            // Searches depth-first through visual children in index order and returns the first T
            // whose Validation.GetHasError is true, or null when none is found. Non-T children are
            // searched recursively. A child that is a T but has no error is not searched further,
            // so errors nested inside it are never reached.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                tTextBox = VisualTreeHelper.GetChild(obj, i);
                if (tTextBox is T)
                { 
                    T t = (T)tTextBox;
                    if (Validation.GetHasError(t))
                    {
                        // A message box is shown before the element is returned.
                        MessageBoxHelper.ShowMessage("test"); 
                        return t;
                    }
                }
                else
                {
                    // The first hit found in a subtree ends the whole search.
                    retT = GetChildObjects<T>(tTextBox);
                    if (retT != null)
                    {
                        return retT;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the images of the current locale's description with uploaded copies, lets the
        /// user pick translated versions in a dialog, and writes the chosen URLs back into the
        /// modules.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stops with a message when DetailSourceList has no entries.
            if (!_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }

            var datas = _viewModel.Value.DetailSourceList?.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).WebDetail;
            // datas is first taken from WebDetail and then overwritten with the MobileDetail of
            // the same entry, so only the mobile description is processed below. The entry is
            // looked up by the product's current LocaleType.
            datas = _viewModel.Value.DetailSourceList?.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType).MobileDetail;
            if (!datas.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            //网站图片地址
            List<string> urllist = new List<string>();
            // Keyed by target language; it receives at most one entry, the collected URLs for
            // TargetLang.
            Dictionary<BasicLibrary.LanguagesEnum, string[]> Dictionaryimages = new Dictionary<BasicLibrary.LanguagesEnum, string[]>();

            // 翻译语种
            var TargetLang = Entity.DeTailLocale.LanguagesConvert(_viewModel.Value.LocaleType);


            // First pass: every image URL is replaced by the URL that AliimageUploadTempImage
            // returns, and the returned URLs are collected without duplicates. The second pass
            // matches these replaced URLs against the dialog's results.
            for (int i = 0; i < datas.Count(); i++)
            {

                if (datas[i] is Entity.ProductDetailNewForImge)
                {
                    var webdetailmodelnew = datas[i] as Entity.ProductDetailNewForImge;
                    var imagesurllist = new Dictionary<int, string>();
                    if (webdetailmodelnew.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in webdetailmodelnew.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                //图片准备上传
                                image.ImgUrl = new JSON.GTA.Ali.ViewModels.ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                // Duplicates are checked on the returned URL. For example, two
                                // modules that both point at a.jpg and both get back u1 add u1
                                // only once.
                                if (urllist.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    urllist.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (datas[i] is Entity.ProductDetailNewFroTextImage)
                {
                    var webdetailmodelnew = datas[i] as Entity.ProductDetailNewFroTextImage;
                    if (webdetailmodelnew.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in webdetailmodelnew.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                //图片准备上传
                                image.ImgUrl = new JSON.GTA.Ali.ViewModels.ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                if (urllist.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    urllist.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (datas[i] is Entity.ProductDetailNewForHtml)
                {
                    var webdetailmodelnew = datas[i] as Entity.ProductDetailNewForHtml;

                    if (webdetailmodelnew != null && !String.IsNullOrWhiteSpace(webdetailmodelnew.Contents))
                    {
                        // The pattern must expose a named group imgsrc; every non-blank capture is
                        // uploaded.
                        var Regex = new System.Text.RegularExpressions.Regex(StaticConfiguration.HtmlImgSrc, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
                        var matches = Regex.Matches(webdetailmodelnew.Contents);
                        foreach (System.Text.RegularExpressions.Match match in matches)
                        {
                            var matchstr = match.Groups["imgsrc"].Value;
                            if (!string.IsNullOrWhiteSpace(matchstr))
                            {
                                //图片准备上传
                                var TargetUrl = new JSON.GTA.Ali.ViewModels.ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(matchstr);

                                if (TargetUrl != matchstr)
                                {
                                    // string.Replace swaps every occurrence of the source in
                                    // Contents, so an image used twice is rewritten in both
                                    // places.
                                    webdetailmodelnew.Contents = webdetailmodelnew.Contents.Replace(matchstr, TargetUrl);
                                }
                                // The returned URL is collected even when it equals the original
                                // source.
                                if (urllist.FirstOrDefault(o => o == TargetUrl) == null)
                                {
                                    urllist.Add(TargetUrl);
                                }
                            }
                        }
                    }
                }
            }
            // When no image URL was collected, only a message is shown.
            if (urllist.IsEmptyAndGreaterThanZero())
            {
                Dictionaryimages.Add(TargetLang, urllist.ToArray());//网站里面的图
              
                // Dispatcher.Invoke runs the dialog on the UI dispatcher and does not return until
                // the modal dialog closes.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
       
                    // The dialog receives the URL dictionary and ShopType.Ali; after it closes,
                    // its datas property is read for the results.
                    var Shes = new ControlLibrary.MelroDex.Images(Dictionaryimages, shopType: JSON.GTA.API.Contract.ShopType.Ali);
                    var result = Shes.ShowDialog();
                    // Changes are applied only when the dialog returns true; otherwise the modules
                    // keep the uploaded URLs from the first pass.
                    if (result == true)
                    {
                        // The second pass walks the same modules in the same order as the first.
                        for (int i = 0; i < datas.Count(); i++)
                        {
                            if (datas[i] is Entity.ProductDetailNewForImge)
                            {
                                var webdetailmodelnew = datas[i] as Entity.ProductDetailNewForImge;
                                var imagesurllist = new Dictionary<int, string>();
                                if (webdetailmodelnew.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in webdetailmodelnew.Images)
                                    {
                                        if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                        {
                                            // Finds the dialog's entry for TargetLang, then a
                                            // checked item of type Translate whose
                                            // InitialImagesUrl equals the current, already
                                            // replaced URL. A non-blank TranslatedImagesUrl
                                            // replaces the URL; a null anywhere in the chain
                                            // leaves it unchanged. Example: ImgUrl u1 with a
                                            // checked Translate item {InitialImagesUrl u1,
                                            // TranslatedImagesUrl t1} becomes t1.
                                            if (!string.IsNullOrWhiteSpace(Shes.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                image.ImgUrl = Shes.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (datas[i] is Entity.ProductDetailNewFroTextImage)
                            {
                                var webdetailmodelnew = datas[i] as Entity.ProductDetailNewFroTextImage;

                                if (webdetailmodelnew.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in webdetailmodelnew.Images)
                                    {
                                        if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                        {
                                            // Uses the same lookup as for image modules, applied
                                            // to the images of text-image modules.
                                            if (!string.IsNullOrWhiteSpace(Shes.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                image.ImgUrl = Shes.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (datas[i] is Entity.ProductDetailNewForHtml)
                            {
                                var webdetailmodelnew = datas[i] as Entity.ProductDetailNewForHtml;

                                if (webdetailmodelnew != null && !String.IsNullOrWhiteSpace(webdetailmodelnew.Contents))
                                {
                                    var Regex = new System.Text.RegularExpressions.Regex(StaticConfiguration.HtmlImgSrc, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
                                    var matches = Regex.Matches(webdetailmodelnew.Contents);
                                    foreach (System.Text.RegularExpressions.Match match in matches)
                                    {
                                        var HtmlImgSrc = match.Groups["imgsrc"].Value;
                                        if (!string.IsNullOrWhiteSpace(HtmlImgSrc))
                                        {
                                            // The regex runs on Contents as rewritten in the first
                                            // pass, so the captured sources are the uploaded URLs
                                            // and match the dialog's InitialImagesUrl values.
                                            if (!string.IsNullOrWhiteSpace(Shes.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == HtmlImgSrc && o.Type == ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                // Every occurrence of the matched source is replaced
                                                // with the chosen translated URL.
                                                webdetailmodelnew.Contents = webdetailmodelnew.Contents.Replace(HtmlImgSrc, Shes.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == HtmlImgSrc && o.Type == ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The modules were changed in place, so this assignment only gives the
                        // property a new ReadOnlyCollection wrapping the existing list.
                        _viewModel.Value.DetailSourceList = new System.Collections.ObjectModel.ReadOnlyCollection<Entity.DeTailLocale>(_viewModel.Value.DetailSourceList);
                    }
                }));
            }
            else
            {
                // Reached when no image module, text-image module or HTML source produced a URL.
                MessageBoxHelper.ShowMessage("所需要翻译图片为空");
            }
        }


    }
}
