/*
 * Command handlers and worker methods for the Ali product view model cover save-as-copy results,
 * reset, currency refresh, country selection, sync from the shop, advanced translation, and
 * opening or importing product images. The static Executed and CanExecute methods receive the view
 * model as a parameter and work on its Value product, its _bll and its CurrentShop. Longer work
 * goes through ThreadProxy.Execute, which takes a worker method and a callback; the callback hides
 * the progress indicator, checks HasError and reports the outcome. Sync replaces Value with a
 * fetched product, and translation edits the product's detail blocks in place. Image import sorts
 * a folder's .jpg files by filename pattern into main images, SKU custom images and detail images.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Commands;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Utilities;
using JSON.Translators;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ProcessPriorityClass = System.Diagnostics.ProcessPriorityClass;
using MessageBox = System.Windows.Forms.MessageBox;
using System.IO;
using HtmlAgilityPack;
using System.Web;
using JSON.GTA.ControlLibrary;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 阿里产品 视图模型
    /// </summary>
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 复制为新产品的回调
        /// </summary>
        /// <param name="result"></param>
        private void ProductSaveAsCallback(ThreadProxyCallbackResult result)
        {
            // 产品下载完成。隐藏进度栏
            OnIsShowProgressBar(false);

            // 有无异常信息
            if (result.HasError)
            {
                // On failure, the exception message is inserted into the localized format string,
                // and the method stops before Result is read.
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAsTitle, string.Format(Lang.ProductSaveAsFailFormat, result.Error.Message), false);
                return;
            }

            // 复制为新产品操作是否正确的保存了产品
            if ((bool)result.Result)
            {
                // After a true result, a dialog shows the success text (the copy was saved to the
                // "new" list). The dialog is tied to the WindowCloseNoHints_13 setting key, and
                // that same setting is then read to decide whether the second, localized success
                // message also appears.
                MessageBoxHelper.ShowDialogWindow("提示", "复制为新产品成功，产品已存至新增！", SettingKeys.WindowCloseNoHints_13, new string[] { "确定", "取消" }, "确定", "取消",false);
                // The setting is read as a boolean with false as the fallback, so a missing or
                // unparsable value skips the extra message.
                if (SettingBLL.CreateInstance().GetSetting(SettingKeys.WindowCloseNoHints_13).ToBoolean(false))
                {
                    MessageBoxHelper.ShowMessage(Lang.ProductSaveAsTitle, Lang.ProductSaveAsSuccessMessage, false);
                }
               
            }
            else
            {
                // A false result means the copy ran without an exception but did not save, so it
                // gets its own failure text and not the formatted error.
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAsTitle, Lang.ProductSaveAsFailMessage, false);
                return;
            }
        }

        /// <summary>
        /// 还原产品详细
        /// </summary>
        /// <param name="viewModel"></param>
        private static void ProductResetExecuted(ProductViewModel viewModel)
        {
            // The action is recorded before the reload, so it is logged even if LoadData throws.
            FunctionRecord.Current.Record(GtaFunctions.ProductReset);

            // IsUpdate is cleared only after LoadData, so the reloaded product ends up marked as
            // unchanged.
            viewModel.LoadData();
            viewModel.IsUpdate = false;
        }

        /// <summary>
        /// 是否允许 还原产品详细
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private static bool ProductResetCanExecute(ProductViewModel viewModel)
        {
            // Reset is offered only for a product whose ID is above zero; an ID of 0 or below, or
            // a null Value, disables the command.
            return viewModel.Value != null && viewModel.Value.ID > 0;
        }

        /// <summary>
        /// Asks the user for a conversion rate from the product's currency to the shop's currency
        /// and, on confirmation, applies it through _bll.UpdateCurrency.
        /// </summary>
        private static void RefreshCurrencyExecuted(ProductViewModel viewModel)
        {
            FunctionRecord.Current.Record(GtaFunctions.RefreshCurrency);

            // The shop currency is the conversion target; when it is blank the user is told to
            // re-authorize the shop and nothing is converted.
            if (string.IsNullOrWhiteSpace(viewModel.CurrentShop.Currency))
            {
                MessageBoxHelper.ShowMessage("店铺货币为空,请重新授权店铺");

                return;
            }
            // The dialog is built with the product currency first and the shop currency second,
            // matching the from/to order passed to UpdateCurrency below.
            var ticker = new UpdateCurrencyUnit(viewModel.Value.Currency, viewModel.CurrentShop.Currency);

            // ShowDialog returns a nullable bool; only an explicit true applies the rate, and
            // false or null leaves the product untouched.
            if (ticker.ShowDialog() == true)
            {
                // ticker.Rate is read only after the dialog has closed with true, so it holds the
                // value the user confirmed.
                viewModel._bll.UpdateCurrency(viewModel.Value, viewModel.Value.Currency, viewModel.CurrentShop.Currency, ticker.Rate);
                // Clearing IsUpdateCurrency after the update marks the product as already matching
                // the shop currency.
                viewModel.IsUpdateCurrency = false;
                MessageBoxHelper.ShowMessage("刷新成功");
            }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool isselectall { get; private set; }


        /// <summary>
        /// 全选 选中的国家
        /// </summary>
        /// <param name="viewModel"></param>
        private static void SelectAllExecuted(ProductViewModel viewModel)
        {
            // The selection is replaced outright with a fresh array of every supported country;
            // any earlier selection is discarded, not merged.
            List<string> nationalQuotes = NationalQuoteConfigurationSettings.Current.SupportCountries.ToList();

            viewModel.Value.NationalQuoteConfiguration.SelectedItems = nationalQuotes.ToArray();
        }

        /// <summary>
        /// 反选 选中的国家
        /// </summary>
        /// <param name="viewModel"></param>
        private static void InverseExecuted(ProductViewModel viewModel)
        {
            // Starts from the full supported-country list and removes the currently selected
            // entries, so only unselected countries remain.
            List<string> nationalQuotes = NationalQuoteConfigurationSettings.Current.SupportCountries.ToList();

            // The removal loop runs only when the current selection contains at least one string.
            if (viewModel.Value.NationalQuoteConfiguration.SelectedItems.OfType<string>().Count() > 0)
            {
                foreach (var item in viewModel.Value.NationalQuoteConfiguration.SelectedItems)
                {
                    // Example: supported {US, RU, FR} with RU selected leaves {US, FR}. Items that
                    // are not in the supported list are simply not found, so nothing is removed
                    // for them.
                    nationalQuotes.Remove(item.ToString());
                }
            }

            // The result is assigned as a new array, replacing the old selection object instead of
            // editing it.
            viewModel.Value.NationalQuoteConfiguration.SelectedItems = nationalQuotes.ToArray();
        }

        /// <summary>
        /// Shows the progress bar and message, then runs ProductSynchronizationMethod through
        /// ThreadProxy; ProductSynchronizationCallback receives its outcome.
        /// </summary>
        private static void ProductSynchronizationExecuted(ProductViewModel viewModel)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductSynchronization);

            viewModel.OnIsShowProgressBar(true);
            viewModel.OnProgressMessage(Lang.ProductSynchronizationMessage);
            ThreadProxy.Execute(viewModel.ProductSynchronizationMethod, viewModel.ProductSynchronizationCallback);
        }

        /// <summary>
        /// Fetches the shop's current copy of the product by ProductId.
        /// CanProductSynchronizationExecute guarantees ProductId is non-null, so .Value is safe to
        /// read here.
        /// </summary>
        private AliProduct ProductSynchronizationMethod()
        {
            AliProduct product;

            // onSelling and offline products are fetched with GetDraftProductDetail; any other
            // state uses DownloadSingle.
            if (Value.OnlineState is ProductOnlineState.onSelling or ProductOnlineState.offline)
            {
                //草稿箱产品同步
                product = _bll.GetDraftProductDetail(this.Value.ProductId.Value);

                // Only the GetDraftProductDetail branch copies the local ID onto the fetched
                // product; the DownloadSingle result is returned with whatever ID it carries.
                product.ID = Value.ID; //单条采集换产品时 ID也要更新
            }
            else
            {
                //在线产品同步
                product = _bll.DownloadSingle(this.Value.ProductId.Value);
            }

            // Resets the basis selection to the entry whose FileName is "请选择" (the "please select"
            // placeholder), or to null if there is none. This assignment happens inside the
            // worker, before the callback runs.
            SelectBasisInfo = productBasis.BasisItems.FirstOrDefault(b=>b.FileName== "请选择");

            return product;
        }

        /// <summary>
        /// Hides progress first, then either reports the error or installs the fetched product.
        /// </summary>
        private void ProductSynchronizationCallback(ThreadProxyCallbackResult result)
        {
            OnIsShowProgressBar(false);

            // When HasError is set, Result is not inspected and Value stays as it was.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationTitle, string.Format(Lang.ProductSynchronizationFailFormat, result.Error.Message), false);

                return;
            }

            // The pattern match also covers a null or non-product Result, which falls through to
            // the failure message.
            if (result.Result is AliProduct product)
            {
                this.Value = product;//从云端获取的值

                // The new product object has no handlers yet, so OnKeyword is subscribed to its
                // KeywordChanged event. It is then invoked once by hand so keyword-dependent state
                // reflects the fetched values immediately.
                this.Value.KeywordChanged += OnKeyword;
                this.OnKeyword(null, EventArgs.Empty);

                // The freshly fetched product is treated as saved, with no pending edits.
                this.IsUpdate = false;
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationTitle, Lang.ProductSynchronizationSuccessMessage, false);
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationTitle, Lang.ProductSynchronizationFailMessage, false);
            }
        }
       


        /// <summary>
        /// Sync needs a loaded product that already has a ProductId.
        /// </summary>
        private static bool CanProductSynchronizationExecute(ProductViewModel viewModel)
        {
            return viewModel.Value != null && viewModel.Value.ProductId != null;
        }

        /// <summary>
        /// 高级翻译
        /// </summary>
        /// <param name="viewModel"></param>
        private static void TranslateExecuted(ProductViewModel viewModel)
        {
            // Returns early when there is no view model or product; the progress flag is not
            // touched in that case.
            if (viewModel?.Value == null)
            {
                return;
            }

            // Sets the progress flag before dispatching, and the completion callback clears it.
            FunctionRecord.Current.Record(GtaFunctions.HighTranslateExecuted);
            viewModel.IsShowProgress = true;
            ThreadProxy.Execute(() =>
                {
                    // Value is checked again inside the worker because it may have been replaced
                    // or cleared between dispatch and execution.
                    if (viewModel?.Value == null)
                    {
                        return;
                    }

                    // The standard translation mode is used here, with false passed for
                    // Isprofessional.
                    Traslateec(viewModel.Value, false);

                }, result1 =>
                {
                    // The callback ignores result1, so the progress flag is cleared whether the
                    // translation succeeded or threw.
                    viewModel.IsShowProgress = false;
                }
            );

        }

        /// <summary>
        /// Handles the result of a module query: an error is shown as a dialog; otherwise Result is
        /// treated as a ModuleInfo array.
        /// </summary>
        private void QueryCallback(ThreadProxyCallbackResult obj)
        {
            try
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                }
                else
                { 
                    // Picks the module titled "高级翻译" (advanced translation) and opens its
                    // ModuleByPay dialog using that module's Id.
                    ModuleInfo m = (obj.Result as ModuleInfo[]).ToList().FirstOrDefault(x=>x.Title== "高级翻译");
                    ModuleByPay modulelist = new ModuleByPay(m.Id, false);
                    modulelist.ShowDialog();
                }
            }
            catch (Exception)
            {

                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }


        /// <summary>
        /// 高级翻译
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static bool Traslateec(AliProduct product, bool Isprofessional)
        {
            // First translates the product's top-level content from auto-detected language to
            // English, then handles the localized detail blocks.
            new TranslatorBLL().Translate(product, LanguagesEnum.Auto, LanguagesEnum.English, Isprofessional);
            if (product.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                // The detail items are copied into a mutable list; the items themselves are edited
                // in place, and the list is assigned back afterwards.
                var newOldDetailList = product.DetailSourceList.ToList();

                foreach (var detailItem in newOldDetailList)
                {
                    // The target language for this locale comes from
                    // LocaleTransitionMethod.Convert, which is given the default value 0 and the
                    // locale's LocaleType.
                    LanguagesEnum target = 0;
                    target = LocaleTransitionMethod.Convert(target, detailItem.LocaleType);

                    // PC detail blocks have three handled shapes: HTML blocks go through
                    // TranslateForHtml, while text and text-image blocks send Content and
                    // ContentTitle together in one call. Other block types are left untouched.
                    if (detailItem.WebDetail.IsEmptyAndGreaterThanZero())
                    {
                        //PC端详情
                        foreach (var webDetailItem in detailItem.WebDetail)
                        {
                            if (webDetailItem is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml forHtml = webDetailItem as ProductDetailNewForHtml;

                                forHtml.Contents = new TranslatorBLL(AppContext.CurrentShop, product.ProductId).TranslateForHtml(forHtml.Contents, LanguagesEnum.Chinese, target, Isprofessional);
                            }
                            else if (webDetailItem is ProductDetailNewForText)
                            {
                                ProductDetailNewForText forText = webDetailItem as ProductDetailNewForText;

                                // The results are read back by position: s[0] is the translated
                                // Content and s[1] the translated ContentTitle, matching the input
                                // order.
                                string[] s = new TranslatorBLL(AppContext.CurrentShop, product.ProductId).Translate(new string[] { forText.Content, forText.ContentTitle }, LanguagesEnum.Chinese, target, Isprofessional);

                                forText.Content = s[0];
                                forText.ContentTitle = s[1];
                            }
                            else if (webDetailItem is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage forTextImage = webDetailItem as ProductDetailNewFroTextImage;

                                string[] s = new TranslatorBLL(AppContext.CurrentShop, product.ProductId).Translate(new string[] { forTextImage.Content, forTextImage.ContentTitle }, LanguagesEnum.Chinese, target, Isprofessional);

                                forTextImage.Content = s[0];
                                forTextImage.ContentTitle = s[1];
                            }
                        }
                    }

                    // Mobile details are handled the same way as the PC details above, using the
                    // same source language and locale target.
                    if (detailItem.MobileDetail.IsEmptyAndGreaterThanZero())
                    {
                        //移动端详情
                        foreach (var mobileDetailItem in detailItem.MobileDetail)
                        {
                            if (mobileDetailItem is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml forHtml = mobileDetailItem as ProductDetailNewForHtml;

                                forHtml.Contents = new TranslatorBLL(AppContext.CurrentShop, product.ProductId).TranslateForHtml(forHtml.Contents, LanguagesEnum.Chinese, target , Isprofessional);
                            }
                            else if (mobileDetailItem is ProductDetailNewForText)
                            {
                                ProductDetailNewForText forText = mobileDetailItem as ProductDetailNewForText;

                                string[] s = new TranslatorBLL(AppContext.CurrentShop, product.ProductId).Translate(new string[] { forText.Content, forText.ContentTitle }, LanguagesEnum.Chinese, target , Isprofessional);

                                forText.Content = s[0];
                                forText.ContentTitle = s[1];
                            }
                            else if (mobileDetailItem is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage forTextImage = mobileDetailItem as ProductDetailNewFroTextImage;

                                string[] s = new TranslatorBLL(AppContext.CurrentShop, product.ProductId).Translate(new string[] { forTextImage.Content, forTextImage.ContentTitle }, LanguagesEnum.Chinese, target , Isprofessional);

                                forTextImage.Content = s[0];
                                forTextImage.ContentTitle = s[1];
                            }
                        }
                    }
                }

                // The edited items are wrapped in a new ReadOnlyCollection and assigned back to
                // DetailSourceList.
                product.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(newOldDetailList);
            }

            // The method returns true whenever it finishes; failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// The command is enabled only when the product has an image folder that exists on disk.
        /// </summary>
        private static bool OpenImageFolderCanExceute(ProductViewModel viewModel)
        {
            string folder;

            return viewModel.TryGetProductImagePath(out folder);
        }

        private static void OpenImageFolderExecuted(ProductViewModel viewModel)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductImageView);

            string folder;

            // The path is resolved and checked again at execution time, because the folder may
            // have been removed since CanExecute ran.
            if (viewModel.TryGetProductImagePath(out folder))
            {
                ProcessHelper.OpenDirectory(folder);
            }
        }

        /// <summary>
        /// The image folder is looked up only for a product with ID above zero. The result reports
        /// whether that directory exists, and folder is set on every path, as an out parameter
        /// requires.
        /// </summary>
        private bool TryGetProductImagePath(out string folder)
        {
            if (Value != null && Value.ID > 0)
            {
                folder = _bll.GetProductImagePath(Value.ID, null);

                return System.IO.Directory.Exists(folder);
            }

            folder = string.Empty;

            return false;
        }

        private static void UpdateImagesExecuted(ProductViewModel viewModel)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductImageImport);

            Uri uri;

            // The chosen Uri is later used as a directory through its LocalPath, and
            // ProductSaveImages runs through ThreadProxy with it.
            if (JSON.GTA.SelectImageHelper.SelectLocalImageFile(out uri))
            {
                ThreadProxy.Execute(viewModel.ProductSaveImages, uri, viewModel.UpdateImagesCanExceute);
            }
        }

        /// <summary>
        /// Imports images from a folder by filename. pImg1 to pImg6 become the main images, sImg
        /// names are matched to SKU custom images, and dImgN files fill the detail images in order.
        /// </summary>
        private void ProductSaveImages(Uri uri)
        {
            string fileRoot = uri.LocalPath;

            // Only .jpg files directly in the folder are considered; subfolders are ignored.
            string[] files = System.IO.Directory.GetFiles(fileRoot, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);

            if (files == null || files.Length < 1)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("文件夹没有图片,无法执行操作！");
                return;
            }

            // The three patterns are case-insensitive. For example, pImg3.jpg is a main image,
            // sImg_red_12.jpg is a SKU image, and dImg10.jpg is a detail image. SKU paths are
            // lower-cased here so they can be compared with the lower-cased expected path below.
            string[] productimgs = files.Where((string v) => { return Regex.IsMatch(v, @"\\pImg[1-6].jpg$", RegexOptions.IgnoreCase); }).ToArray();
            string[] skuimgs = files.Where((string v) => { return Regex.IsMatch(v, @"\\sImg+[\u4E00-\u9FA5A-Za-z0-9\s\\_\-]+.jpg$", RegexOptions.IgnoreCase); }).Select(v => v.ToLower()).ToArray();
            string[] trademkimgs = files.Where((string v) => { return Regex.IsMatch(v, @"\\dImg[1-9]\d*.jpg$", RegexOptions.IgnoreCase); }).ToArray();

            //规范排序
            SortByCount(productimgs);
            // Sorting by length and then by name gives natural numeric order within a folder. For
            // example, dImg10, dImg2 and dImg1 become dImg1, dImg2, dImg10.
            SortByCount(trademkimgs);

            bool hasAnyAction = false;

            if (productimgs != null && productimgs.Length != 0)
            {
                // Any match for the main-image pattern replaces the whole main image set.
                Value.Images = AliProductImage.Create(productimgs);

                hasAnyAction = true;
            }

            ReadOnlyCollection<AliProductSkuProperty> skus = Value.SkuPropertyList;

            if (skus != null && skuimgs != null && skuimgs.Length != 0)
            {
                for (int i = 0; i < skus.Count; i++)
                {
                    // Only SKUs whose attribute allows customized pictures are considered, and
                    // only while the SKU index is below the number of SKU image files.
                    if (skus[i].Attr.CustomizedPic && (i < skuimgs.Count()))
                    {
                        string skuimgPath = "";
                        // The expected file name is built from the SKU's values. For example, root
                        // C:\imgs, CustomAttrValue Red and AttrValueId 29 give
                        // C:\imgs\simg_Red_29.jpg, which is lower-cased to match the file list.
                        skuimgPath = Path.Combine(fileRoot, string.Format(@"{0}_{1}_{2}{3}", "simg", skus[i].CustomAttrValue, skus[i].AttrValueId, ".jpg"));

                        if (skuimgs.Contains(skuimgPath.ToLower()))
                        {                           
                            skus[i].CustomImage = AliProductImage.Create(skuimgPath);
                            hasAnyAction = true;
                        }
                    }
                }
            }

            // index is shared across all locales and blocks, so detail images are handed out in
            // sorted order and none is used twice.
            if (Value.DetailSourceList.IsEmptyAndGreaterThanZero() && trademkimgs.IsEmptyAndGreaterThanZero())
            {
                int index = 0;
                foreach (var dLocaleW in Value.DetailSourceList)
                {
                    foreach (var w in dLocaleW.WebDetail)
                    {
                        if (w is ProductDetailNewForHtml)
                        {
                            ProductDetailNewForHtml forHtml = w as ProductDetailNewForHtml;

                            if (!string.IsNullOrWhiteSpace(forHtml.Contents))
                            {
                                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();

                                doc.LoadHtml(forHtml.Contents);

                                var nodes = doc.DocumentNode.SelectNodes("//img");

                                if (nodes != null)
                                {
                                    foreach (HtmlNode node in nodes)
                                    {
                                        // The encoded src is escaped and replaced across the whole
                                        // document's InnerHtml, case-insensitively, so every
                                        // occurrence of that URL is swapped, not only this node's.
                                        var src = HttpUtility.HtmlEncode(node.GetAttributeValue("src", String.Empty));

                                        if (string.IsNullOrWhiteSpace(src))
                                        {
                                            // An img with an empty src stops processing the
                                            // remaining images in this HTML block.
                                            break;
                                        }

                                        // Stops once every detail image has been assigned.
                                        if (index >= trademkimgs.Count())
                                        {
                                            break;
                                        }

                                        doc.DocumentNode.InnerHtml = System.Text.RegularExpressions.Regex.Replace(doc.DocumentNode.InnerHtml, System.Text.RegularExpressions.Regex.Escape(src), trademkimgs[index], System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                                        index++;
                                    }

                                    // The rewritten HTML is written back only when the block
                                    // contained img nodes.
                                    forHtml.Contents = doc.DocumentNode.InnerHtml;
                                }
                            }

                        }
                        else if (w is ProductDetailNewForImge)
                        {
                            ProductDetailNewForImge forImge = w as ProductDetailNewForImge;

                            if (forImge != null)
                            {
                                // Collects the non-blank image URLs and fills their positions in
                                // that list from trademkimgs in order, advancing the shared index.
                                var imgs = forImge.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl))?.Select(s => s.ImgUrl)?.ToList();

                                if (imgs.IsEmptyAndGreaterThanZero() && index < trademkimgs.Count())
                                {
                                    for (int i = 0; i < imgs.Count(); i++)
                                    {
                                        if (index < trademkimgs.Count())
                                        {
                                            imgs[i] = trademkimgs[index];
                                            index++;
                                        }
                                    }
                                }
                            }
                        }
                        else if (w is ProductDetailNewFroTextImage)
                        {
                            ProductDetailNewFroTextImage forTextImge = w as ProductDetailNewFroTextImage;

                            if (forTextImge != null)
                            {
                                var imgs = forTextImge.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl))?.Select(s => s.ImgUrl)?.ToList();

                                if (imgs.IsEmptyAndGreaterThanZero() && index < trademkimgs.Count())
                                {
                                    for (int i = 0; i < imgs.Count(); i++)
                                    {
                                        if (index < trademkimgs.Count())
                                        {
                                            imgs[i] = trademkimgs[index];
                                            index++;
                                        }
                                    }
                                }
                            }
                        }
                    }

                   // The images not yet used are passed to Process, which appends them as image
                   // items to this locale's PC details.
                   var surplusimgs= trademkimgs.Skip(index).ToArray();

                    Process(dLocaleW.WebDetail, surplusimgs);
                    hasAnyAction = true;
                }
            }

            // The success message appears, and SKUs are reassigned, only if at least one group
            // changed something; in the detail branch, reaching any locale counts as a change.
            if (hasAnyAction)
            {
                Value.SkuPropertyList = skus;
                MessageBoxHelper.ShowMessage("图片导入成功！请保存产品");
            }
        }

        /// <summary>
        /// Appends one image item per URL in argument. If the last block is an image block, the
        /// URLs are added to its Images; otherwise a new image block is added at the end. When
        /// value has no items, a new list holding one image block is created and returned.
        /// </summary>
        private List<ProductDetailNew> Process(List<ProductDetailNew>? value, string[] argument)
        {
            if (value.IsEmptyAndGreaterThanZero())
            {
                if (value[value.Count() - 1] is ProductDetailNewForImge forImge)
                {
                    List<MobileDetailForImageItem>? mobileDetailForImageItems = forImge.Images?.ToList();

                    // When the block has no existing images, a new list is started.
                    if (!mobileDetailForImageItems.IsEmptyAndGreaterThanZero())
                    {
                        mobileDetailForImageItems = new List<MobileDetailForImageItem>();
                    }

                    foreach (var item in argument)
                    {
                        mobileDetailForImageItems.Add(new MobileDetailForImageItem() { ImgUrl = item });
                    }

                    forImge.Images = mobileDetailForImageItems.ToArray();
                }
                else
                {
                    var forImge2 = new ProductDetailNewForImge();

                    List<MobileDetailForImageItem>? mobileDetailForImageItems = new List<MobileDetailForImageItem>();

                    foreach (var item in argument)
                    {
                        mobileDetailForImageItems.Add(new MobileDetailForImageItem() { ImgUrl = item });
                    }

                    forImge2.Images = mobileDetailForImageItems.ToArray();

                    value.Add(forImge2);
                }
            }
            else
            {
                value = new List<ProductDetailNew>();

                var forImge = new ProductDetailNewForImge();

                List<MobileDetailForImageItem> mobileDetailForImageItems = new List<MobileDetailForImageItem>();

                foreach (var item in argument)
                {
                    mobileDetailForImageItems.Add(new MobileDetailForImageItem() { ImgUrl = item });
                }

                forImge.Images = mobileDetailForImageItems.ToArray();

                value.Add(forImge);
            }

            return value;
        }






        // 先按长度排序 再按字母排序
        public void SortByCount(string[] source)
        {
            // Sorts the array in place, by length first and then by String.Compare for equal
            // lengths.
            Comparison<string> comparison = function;
            Array.Sort(source, comparison);
        }
            /// <summary>
            /// Comparison for SortByCount: a negative result means s1 comes first. For example,
            /// "b.jpg" comes before "aa.jpg" because it is shorter, and "a.jpg" comes before
            /// "b.jpg" at equal length.
            /// </summary>
            private int function(string s1, string s2)
            {
                if(s1.Length-s2.Length!=0)
                {
                    return s1.Length - s2.Length;
                }
               return String.Compare(s1, s2);
            }


    }
   
}
