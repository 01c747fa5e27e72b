/*
 * Translates the current locale's detail blocks in place and handles the title optimisation
 * callback. Translation covers HTML blocks, plus the content and title of text and text-image
 * blocks, with an empty source language and a target derived from the locale. After translating,
 * the detail list is reassigned so the property gets a new reference. Errors in both paths end up
 * in a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.MelroDex;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Controls
{
    public partial class Product
    {
        /// <summary>
        /// 翻译当前语种的 PC 端（isWeb）或无线端详描的文字块；isHigh 为高级（专业）翻译，否则为普通翻译
        /// </summary>
        private void SetTranslateNewVersion(bool isWeb, bool isHigh)
        {
            try
            {
                // The target language comes from LocaleTransitionMethod.Convert with English and
                // the current locale type.
                LanguagesEnum target = LocaleTransitionMethod.Convert(LanguagesEnum.English, this._viewModel.Value.LocaleType);
                DeTailLocale locale = _viewModel.Value.DetailSourceList?.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType);
                List<ProductDetailNew> datas = locale == null ? null : (isWeb ? locale.WebDetail : locale.MobileDetail);
                // A missing locale gives null here, and when IsEmptyAndGreaterThanZero is false
                // the description is reported as empty and nothing is translated.
                if (!datas.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage("描述为空");
                    return;
                }
                TranslatorBLL translator = new TranslatorBLL(_viewModel.CurrentShop, _viewModel.Value.ProductId);
                foreach (var item in datas)
                {
                    if (item is ProductDetailNewForHtml html)
                    {
                        // The source language is passed as default(LanguagesEnum) and not set
                        // explicitly.
                        html.Contents = translator.TranslateForHtml(html.Contents, default(LanguagesEnum), target, isHigh);
                    }
                    else if (item is ProductDetailNewForText text)
                    {
                        // Content and title are translated in one call and read back by position:
                        // index 0 is the content and index 1 the title.
                        var texts = translator.Translate(new string[] { text.Content, text.ContentTitle }, default(LanguagesEnum), target, isHigh);
                        text.Content = texts[0];
                        text.ContentTitle = texts[1];
                    }
                    else if (item is ProductDetailNewFroTextImage textImage)
                    {
                        var texts = translator.Translate(new string[] { textImage.Content, textImage.ContentTitle }, default(LanguagesEnum), target, isHigh);
                        textImage.Content = texts[0];
                        textImage.ContentTitle = texts[1];
                    }
                }
                // A new collection over the same entries gives the property a new reference after
                // the blocks were changed in place.
                _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(_viewModel.Value.DetailSourceList);
                MessageBoxHelper.ShowMessage("翻译成功");
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 标题优化的回调：带着诊断结果打开标题优化窗口，采用时把优化后的标题写回产品
        /// </summary>
        private void CallbackMethodTitle(ThreadProxyCallbackResult obj)
        {
            // The progress indicator is hidden before the error check, so it is cleared on failure
            // as well.
            _viewModel.IsShowProgress = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var rewrite = new TitleRewrite { Title = _viewModel.Value.Subject, CategoryId = _viewModel.Value.CategoryId, TargetLang = LanguagesEnum.English };
            // The diagnosis result is passed with an as-cast, so an unexpected result type reaches
            // the window as null.
            var window = new AliTitleOptimize(rewrite, obj.Result as DiagnosisTitle) { Owner = Window.GetWindow(this) };
            // A blank optimised title leaves the subject unchanged even if the dialog was
            // accepted.
            if (window.ShowDialog() == true && !string.IsNullOrWhiteSpace(window.GetOptimizedTitle()))
            {
                _viewModel.Value.Subject = window.GetOptimizedTitle();
            }
        }
    }
}
