/*
 * Validates a product being edited, builds its capture-to-target attribute mapping record, and
 * runs the save, save-draft, save-and-publish and save-as commands. Each static *Executed handler
 * records the function use and, except for save-draft, checks Verify(). It then shows the progress
 * bar and hands a worker method plus a callback to ThreadProxy.Execute. The worker methods call
 * getMappingInfo before persisting, so Value.CaptureMappingInfo reflects the current attribute
 * selections. Offline products go through _bll.OfflineUpdate with an inline callback instead of
 * the named worker/callback pair. The static isMultilin value links the language dialog in
 * save-and-publish to the worker call that follows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.MelroDex;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.ViewModels {
    /// <summary>
    /// 产品视图模型
    /// </summary>
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable {

        #region 属性

        /// <summary>
        /// 基础属性及SKU属性校验方法
        /// </summary>
        /// <returns></returns>
        private bool VerifyBasicAttributes() {
            // Only the first attribute with a non-empty Error is reported. Its text, split on CRLF
            // with blank lines dropped, goes to Value.ProductError, and IsOpenError is set so the
            // error list opens.
            if (BasicAttributes.IsEmptyAndGreaterThanZero()) {
                foreach (var att in BasicAttributes) {
                    var d = att.Error;
                    if (!string.IsNullOrEmpty(d)) {
                        Value.ProductError = d.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        MessageBoxHelper.ShowMessage(d);
                        IsOpenError = true;
                        return false;
                    }
                }
            }
            if (SkuAttributes.IsEmptyAndGreaterThanZero()) {
                foreach (var att in SkuAttributes) {
                    var error = ((AliProductAttribute2)att).Error;
                    if (!string.IsNullOrEmpty(error)) {
                        // SKU errors carry the same prefix as system-attribute errors, so the
                        // prefix is rewritten to the spec-attribute label before it is shown.
                        error = error.Replace("产品属性--系统属性", "规格属性-");
                        Value.ProductError = error.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        MessageBoxHelper.ShowMessage(error);
                        IsOpenError = true;
                        return false;
                    }
                }
            }
            // This limit only shows a message. Unlike the attribute checks, it leaves ProductError
            // and IsOpenError unchanged.
            if (SkuCount > 256) {
                MessageBoxHelper.ShowMessage("规格数量最多为256个"); return false;
            }

            if (Value.DetailSourceList.IsEmptyAndGreaterThanZero()) {
                foreach (var sourd in Value.DetailSourceList) {
                    // Detail sources whose locale is not in settingKeysBLL.Locales are skipped, so
                    // their module counts are never checked.
                    if (settingKeysBLL.Locales.Contains(sourd.LocaleType)) {
                        Int32 DynamicCount = 0, TocoCount = 0;
                        if (sourd.WebDetail.IsEmptyAndGreaterThanZero()) {
                            foreach (ProductDetailNew item in sourd.WebDetail) {
                                if (item.Type == NewMobileDetailType.Html) {
                                    ProductDetailNewForHtml data = item as ProductDetailNewForHtml;
                                    if (!String.IsNullOrWhiteSpace(data.Contents)) {
                                        // Captures the type attribute of each empty kse:widget
                                        // element in the HTML. For example, two widgets with type
                                        // "relation" make DynamicCount 2, which fails the check at
                                        // the "greater than 1" rule below.
                                        Regex r = new Regex(@"<kse:widget[^>]+type=""([^""]+)""></kse:widget>");
                                        if (r.IsMatch(data.Contents)) {
                                            foreach (Match match in r.Matches(data.Contents)) {
                                                switch (match.Groups[1].Value) {
                                                    case "relation": DynamicCount++; break;
                                                    case "custom": TocoCount++; break;
                                                }
                                            }
                                        }
                                    }
                                } else if (item.Type == NewMobileDetailType.Dynamic) {
                                    // For Dynamic items the module's MarketingType decides which
                                    // of the two counters grows. Other module types are not
                                    // counted.
                                    switch ((item as ProductDetailNewForDynamic).MarketingType) {
                                        case ModuleType.Custom: DynamicCount++; break;
                                        case ModuleType.Relation: TocoCount++; break;
                                    }
                                }
                            }
                        }
                        if (DynamicCount > 1) {
                            MessageBoxHelper.ShowMessage(sourd.LocaleType.GetDisplayName() + "的详情描述 关联产品模块不能大于1个");
                            return false;
                        }
                        if (TocoCount > 3) {
                            MessageBoxHelper.ShowMessage(sourd.LocaleType.GetDisplayName() + "的详情描述 插入的自定义模块模块不能大于3个");
                            return false;
                        }
                        // The combined cap also catches mixes such as 1 and 3, which pass both
                        // single checks above: the sum is 4, which exceeds 3.
                        if (TocoCount + DynamicCount > 3) {
                            MessageBoxHelper.ShowMessage(sourd.LocaleType.GetDisplayName() + "的详情描述 总模块不能超过3个");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the mapping list from scratch on each call and then replaces
        /// Value.CaptureMappingInfo.CaptureAttrMappings. Nothing is written when CaptureMappingInfo
        /// is null. When there are no basic attributes, an empty list is still stored together with
        /// the target category.
        /// </summary>
        private void getMappingInfo() {
            //获取字段映射信息数据
            List<CaptureAttrMapping> mappings = new List<CaptureAttrMapping>();
            if (Value.CaptureMappingInfo != null && BasicAttributes.IsEmptyAndGreaterThanZero()) {
                foreach (var item in BasicAttributes) {
                    switch (item.AttributeShowTypeValue) {
                        // List boxes are handled by getListBoxItem, which also descends into the
                        // selected option's child attributes.
                        case AliProductAttributeShowTypes.list_box:
                            if (item.CaptureMappingInfo?.CaptureAttrMapping != null) {
                                getListBoxItem(mappings, item);
                            }
                            break;
                        case AliProductAttributeShowTypes.radio:
                        case AliProductAttributeShowTypes.check_box:
                        case AliProductAttributeShowTypes.input:
                        case AliProductAttributeShowTypes.country:
                            if (item.CaptureMappingInfo?.CaptureAttrMapping != null) {
                                mappings.Add(new CaptureAttrMapping() {
                                    SourceAttrId = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrId,
                                    SourceAttrName = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrName,
                                    TargeAttrId = item.Id,
                                    TargeAttrName = item.DisplayName,
                                    CaptureAttrValueMappings = new List<CaptureAttrValueMapping>() {
                                        new CaptureAttrValueMapping {
                                            // Source value names are sorted and joined with commas
                                            // into a single value entry. For example, sources "b"
                                            // and "a" give "a,b". No target value id or name is
                                            // set here.
                                            SourceAttrValueName=string.Join(",",item.CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings?.OrderBy(s=>s.SourceAttrValueName).Select(s=>s.SourceAttrValueName))
                                        }
                                    }
                                });
                            }
                            break;
                        // Group tables keep a one-to-one copy of every source/target value pair,
                        // rather than a joined name string.
                        case AliProductAttributeShowTypes.group_table:
                            if (item.CaptureMappingInfo?.CaptureAttrMapping != null) {
                                mappings.Add(new CaptureAttrMapping() {
                                    SourceAttrId = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrId,
                                    SourceAttrName = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrName,
                                    TargeAttrId = item.Id,
                                    TargeAttrName = item.DisplayName,
                                    CaptureAttrValueMappings = item.CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings?.Select(s => new CaptureAttrValueMapping {
                                        SourceAttrValueId = s.SourceAttrValueId,
                                        SourceAttrValueName = s.SourceAttrValueName,
                                        TargeAttrValueId = s.TargeAttrValueId,
                                        TargeAttrValueName = s.TargeAttrValueName
                                    })?.ToList()
                                });
                            }
                            break;
                        case AliProductAttributeShowTypes.other:
                            break;
                        default:
                            break;
                    }
                }
            }
            // The target category id and name are refreshed from Value.CategoryId on every call,
            // so they follow a category change made after capture.
            if (Value.CaptureMappingInfo != null) {
                Value.CaptureMappingInfo.CaptureAttrMappings = mappings;
                Value.CaptureMappingInfo.TargeCategoryId = Value.CategoryId;
                Value.CaptureMappingInfo.TargeCategoryName = _bll.CategoryBLL.GetCategoryName(Value.CategoryId);
            }
        }

        /// <summary>
        /// Adds one mapping for a list-box attribute. The target value is the currently selected
        /// option's Id and Names. The sorted, comma-joined source value names are used, or null
        /// when there are none. It then recurses into child attributes of the selected option that
        /// have mapping info, so nested list boxes are flattened into the same list.
        /// </summary>
        private static void getListBoxItem(List<CaptureAttrMapping> mappings, AliProductAttribute2 item) {
            var list = item as AliProductAttribute2ForListBox;
            mappings.Add(new CaptureAttrMapping() {
                SourceAttrId = item.CaptureMappingInfo.CaptureAttrMapping?.SourceAttrId,
                SourceAttrName = item.CaptureMappingInfo.CaptureAttrMapping?.SourceAttrName,
                TargeAttrId = item.Id,
                TargeAttrName = item.DisplayName,
                CaptureAttrValueMappings = new List<CaptureAttrValueMapping>() {
                    new CaptureAttrValueMapping {
                        TargeAttrValueId=list?.SelectedItem?.Id,
                        TargeAttrValueName=list?.SelectedItem?.Names?.ToString(),
                        SourceAttrValueName=(item.CaptureMappingInfo.CaptureAttrMapping?.CaptureAttrValueMappings?.OrderBy(s=>s.SourceAttrValueName).Select(s=>s.SourceAttrValueName))?.ToList().IsEmptyAndGreaterThanZero()==true?
                        string.Join(",",item.CaptureMappingInfo.CaptureAttrMapping?.CaptureAttrValueMappings?.OrderBy(s=>s.SourceAttrValueName).Select(s=>s.SourceAttrValueName)):null
                    }
                }
            });
            if (list.SelectedItem != null && list.SelectedItem.HasSubAttr && list.SelectedItem.ChildAttributes.IsEmptyAndGreaterThanZero()) {
                foreach (var subItem in list.SelectedItem.ChildAttributes) {
                    if (subItem.CaptureMappingInfo != null) {
                        getListBoxItem(mappings, subItem);
                    }
                }
            }
        }
    

        #endregion

        #region Method

        #region Public Methods


        #region 商品保存到产品及发布

        #region 保存到产品
        /// <summary>
        /// 判断是否能保存到产品，若有Value肯定是可以的
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private static bool CanProcessProduct(ProductViewModel viewModel) {
            // Only requires a loaded Value; validation happens later in the executed handlers.
            return viewModel.Value != null;
        }


        #region 同步到产品的方法，用于调用Publish

        /// <summary>
        /// Offline products are updated locally through OfflineUpdate with the Filter
        /// prohibited-word mode. On success the owning window is closed. A false result without an
        /// error shows nothing. Online products use ProductSaveMethod and ProductSaveCallback.
        /// </summary>
        private static void ProductSaveExecuted(ProductViewModel viewModel) {
            FunctionRecord.Current.Record(GtaFunctions.AliProduct_Save, null);
            
            if (viewModel.Verify()) {
                viewModel.OnIsShowProgressBar(true);
                viewModel.OnProgressMessage(Lang.ProductSaveMessage);
                if (viewModel.IsOffline) {
                    ThreadProxy.Execute(() => viewModel._bll.OfflineUpdate(viewModel.Value, ProhibitedProcessModes.Filter, viewModel.OfflineProduct),
                         result => {
                             viewModel.OnIsShowProgressBar(false);
                             if (result.HasError) {
                                 MessageBoxHelper.ShowMessage(result.Error.Message);
                             } else if (result.Result == true) {
                                 MessageBoxHelper.ShowMessage("保存成功");
                                 if (viewModel.Owner != null) viewModel.Owner.Close();
                            }
                         });
                } else {
                    ThreadProxy.Execute(viewModel.ProductSaveMethod, viewModel.ProductSaveCallback);
                }
            }
        }


        public DiagnosisTitle BatchTitleDiagnosis(AliProduct product) {
            return null;
        }


        /// <summary>
        /// 保存到产品方法
        /// </summary>
        private bool ProductSaveMethod() {
            // Mapping info must be rebuilt before EnsureLocalLatest stores Value, or the saved
            // record would keep the previous mappings.
            getMappingInfo();
            return _bll.EnsureLocalLatest(Value);
        }

        #endregion
        /// <summary>
        /// 保存到产品回调方法
        /// </summary>
        private void ProductSaveCallback(ThreadProxyCallbackResult result) {
            // A true result picks the message by LocalState: Changed uses the localized success
            // text, and any other state uses a fixed "saved" text.
            OnIsShowProgressBar(false);
            if (result.HasError) {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle, string.Format(Lang.ProductSaveFailFormat, result.Error.Message), false);
            } else if ((bool)result.Result) {
                if (Value.LocalState == LocalState.Changed) {
                    MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle, Lang.ProductSaveSuccessMessage, false);
                }
                else {
                    MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle, "产品保存成功", false);
                }
            } else {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveTitle, Lang.ProductSaveFailFormat, false);
            }
        }
        /// <summary>
        /// 保存到草稿
        /// </summary>
        /// <param name="viewModel"></param>
        private static void ProductSaveDraftExecuted(ProductViewModel viewModel) {
            FunctionRecord.Current.Record(GtaFunctions.AliProduct_SaveDraft, null);
            
            // Saving a draft skips Verify(), so incomplete products can still be stored as drafts.
            viewModel.OnIsShowProgressBar(true);
            viewModel.OnProgressMessage(Lang.ProductSaveDraftMessage);
            ThreadProxy.Execute(viewModel.ProductSaveDraftMethod, viewModel.ProductSaveDraftCallback);
        }

        /// <summary>
        /// 保存到草稿方法
        /// </summary>
        private bool ProductSaveDraftMethod() {
            // Like ProductSaveMethod, it refreshes mappings first and then calls SaveDraft instead
            // of EnsureLocalLatest.
            getMappingInfo();
            return _bll.SaveDraft(Value);
        }

        /// <summary>
        /// 保存到草稿回调方法
        /// </summary>
        private void ProductSaveDraftCallback(ThreadProxyCallbackResult result) {
            OnIsShowProgressBar(false);
            if (result.HasError) {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveDraftTitle, string.Format(Lang.ProductSaveDraftFailFormat, result.Error.Message), false);
            } else if ((bool)result.Result) {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveDraftTitle, Lang.ProductSaveDraftSuccessMessage, false);
            }
            else {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveDraftTitle, Lang.ProductSaveDraftFailFormat, false);
            }
        }
        #endregion

        #region 保存并发布
        /// <summary>
        /// 保存并发布
        /// </summary>
        /// <param name="viewModel"></param>
        private static void ProductSaveAndPublishExecuted(ProductViewModel viewModel) {
            // Any exception thrown before the work is handed to ThreadProxy is caught at the end
            // of this method and shown as a message box.
            try {
                FunctionRecord.Current.Record(GtaFunctions.AliProduct_SaveAndPublish, null);
                
                if (viewModel.Verify()) {
                    // When VerifyImageBank returns true, publishing stops with a message asking
                    // the user to free image bank space.
                    if (viewModel._bll.VerifyImageBank()) {
                        MessageBoxHelper.ShowMessage("图片银行空间容量小于1M,请清理图片银行空间后发布产品!");
                        return;
                    }
                    // The language selection dialog applies only to online products. Offline
                    // products go straight to OfflineUpdate.
                    if (!viewModel.IsOffline) {
                        var localTitles = AliSettingKeysBLL.Ensureinstance(SettingKeys.Local).Datas;
                        var localDetails = AliSettingKeysBLL.Ensureinstance(SettingKeys.Local_Detail).Datas;
                        bool isShow = true; //判断是否弹窗
                        try {
                            // The dialog is skipped when titles are configured only for en_US and
                            // details only for NoTranslation. If evaluating these conditions
                            // throws, the empty catch leaves isShow true and the dialog is shown.
                            if (localTitles.Length == 1 && localTitles[0].ToString() == "en_US" && localDetails.Length == 1 && localDetails[0] == Locale.NoTranslation) {
                                isShow = false;
                            } else {
                                // Counts non-blank titles in configured locales other than en_US,
                                // and detail sources in configured locales other than
                                // NoTranslation that have any mobile or web entries. If both
                                // counts are zero, there is nothing translated to ask about.
                                var titleInCount = viewModel.Value.SubjectList.Where(w => localTitles.Contains(n => n.ToString() == w.Name) && w.Name != "en_US").Count(t => !string.IsNullOrWhiteSpace(t.Value));
                                var descriptionCount = viewModel.Value.DetailSourceList.Where(w => localDetails.Contains(n => n.ToString() == w.LocaleType.ToString()) && w.LocaleType != Locale.NoTranslation).Count(d => (d.MobileDetail != null && d.MobileDetail.Count > 0) || (d.WebDetail != null && d.WebDetail.Count > 0));
                                if (titleInCount == 0 && descriptionCount == 0) {
                                    isShow = false;
                                }
                            }
                        } catch { }

                        if (isShow) {
                            ProductLanguagesSelect select = new ProductLanguagesSelect();
                            select.ShowDialog();
                            // isMultilin is assigned from a static method without an instance, so
                            // it is shared by every ProductViewModel. It keeps the choice made in
                            // the dialog for the worker call below. Closing the dialog without
                            // release cancels the publish.
                            isMultilin = select.isMultilin;
                            if (!select.isRelease) return;
                        } 
                    }

                    viewModel.OnIsShowProgressBar(true);
                    viewModel.OnProgressMessage(Lang.ProductSaveAndPublishMessage);


                    if (viewModel.IsOffline) {
                        // Same as the offline save path, except that true is passed as the last
                        // argument to OfflineUpdate.
                        ThreadProxy.Execute(() => viewModel._bll.OfflineUpdate(viewModel.Value, ProhibitedProcessModes.Filter, viewModel.OfflineProduct, true),
                       result => {
                           viewModel.OnIsShowProgressBar(false);
                           if (result.HasError) {
                               MessageBoxHelper.ShowMessage(result.Error.Message);
                           } else if (result.Result == true) {
                               MessageBoxHelper.ShowMessage("保存成功");
                               if (viewModel.Owner != null) viewModel.Owner.Close();
                           }
                       });
                    } else {
                        // The isMultilin value captured above is passed as the worker's argument.
                        ThreadProxy.Execute(viewModel.ProductSaveAndPublishMethod, isMultilin, viewModel.ProductSaveAndPublishCallback);
                    }
                }
            } catch (Exception ex) {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 保存并发布方法
        /// </summary>
        /// <param name="isMultilin">检测到限制产品 是否只发布特定语言站点的产品</param>
        private bool ProductSaveAndPublishMethod(bool isMultilin) {
            // ErrorMessage is cleared first, because CheckProhibitedProcess reports findings by
            // writing into it. That text is then read back to decide whether to block.
            Value.ErrorMessage = string.Empty;
            _bll.GetWhiteWords();
            _bll.CheckProhibitedProcess(isMultilin, new AliProduct[] { Value });//检测到限制产品处理

            bool isSkip = true;
            if (!string.IsNullOrWhiteSpace(Value.ErrorMessage)) {
                // Intercept marks the product PublishFailError, stores it, and throws, so the
                // callback shows the failure text. Remind asks the user on the UI thread and
                // continues only if the dialog returns true. Any other action type publishes
                // anyway.
                if (_bll.ShopSetting.SelectTortActionType == TortActionType.Intercept) {  //阻止发布
                    Value.LocalState = LocalState.PublishFailError;
                    Value.ErrorMessage = Value.ErrorMessage;
                    _bll.EnsureLocalLatest(Value);
                    throw new Exception(Value.ErrorMessage);
                } else if (_bll.ShopSetting.SelectTortActionType == TortActionType.Remind) {//自行甄别
                    //弹出自行甄别框 执行发布
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        ProductProhibitedList productProhibitedList = new ProductProhibitedList(CurrentShop, new AliProduct[] { Value });
                        isSkip = productProhibitedList.ShowDialog() == true;
                    }));
                }
            }
            getMappingInfo();
            // The && chain short-circuits: a declined prohibited-word dialog skips saving, and a
            // failed save skips Publish. PublishCurrencyError is handed to Publish as its
            // currency-error handler.
            var isFlag = isSkip && _bll.EnsureLocalLatest(Value) && _bll.Publish(Value, PublishCurrencyError, isMultilin);

            #region 发布成功之后 同步线上数据
            if (isFlag) {
                // Online data is synced back only for products that have a ProductId, are on
                // selling, and belong to a shop with AutoSyncProduct enabled.
                if (Value.ProductId.HasValue && Value.OnlineState == ProductOnlineState.onSelling && ((AliShopSetting)CurrentShop.Setting).AutoSyncProduct) {
                    _bll.UpdateAuditingProducts(new long[] { Value.ProductId.Value });
                }
            }
            #endregion
            return isFlag;
        }
        /// <summary>
        /// 统一异常比
        /// </summary>
        /// <param name="message"></param>
        /// <param name="product"></param>
        /// <param name="bll"></param>
        /// <returns></returns>
        private bool PublishCurrencyError(string message, AliProduct product, JSON.GTA.Ali.BLL.Product bll) {
            // Shows the currency conversion dialog directly when already on the UI thread.
            // Otherwise it re-invokes itself through the dispatcher, so the dialog always opens on
            // the UI thread. It returns true only when the dialog result is true; a null result
            // from Invoke counts as false.
            if (Application.Current.IsUIThread()) {
                ProductCurrencyConverter productCurrency = new ProductCurrencyConverter(message, product, bll);
                return productCurrency.ShowDialog() == true ? true : false;
            }
             return Application.Current.Dispatcher.Invoke(new Func<string, AliProduct, JSON.GTA.Ali.BLL.Product, bool>(PublishCurrencyError), message,product,bll) as bool?==true;
        }

        /// <summary>
        /// 保存并发布回调方法
        /// </summary>
        private void ProductSaveAndPublishCallback(ThreadProxyCallbackResult result) {
            // Unlike the save callbacks, the progress bar is hidden only after the message box has
            // been shown.
            if (result.HasError) {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAndPublishTitle, string.Format(Lang.ProductSaveAndPublishFailFormat, result.Error.Message), false);
            } else if ((bool)result.Result) {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAndPublishTitle, Lang.ProductSaveAndPublishSuccessMessage, false);
            } else {
                MessageBoxHelper.ShowMessage(Lang.ProductSaveAndPublishTitle, Lang.ProductSaveAndPublishFailMessage, false);
            }

            OnIsShowProgressBar(false);
        }
        #endregion

        #region 另存

        /// <summary>
        /// 产品另存
        /// </summary>
        /// <returns></returns>
        private static void ProductSaveAsExecuted(ProductViewModel viewModel) {
            FunctionRecord.Current.Record(GtaFunctions.AliProduct_SaveAs, null);

            // Save-as runs only after Verify(), like the normal save, but it has no separate
            // offline branch.
            if (viewModel.Verify()) {
                viewModel.OnIsShowProgressBar(true);
                viewModel.OnProgressMessage(Lang.ProductSaveAsMessage);
                ThreadProxy.Execute(viewModel.ProductSaveAsMethod, viewModel.ProductSaveAsCallback);
            }

        }


        /// <summary>
        /// Sets Cancel when the online image picker returns false. Images is assigned the out array
        /// in either case.
        /// </summary>
        public void product_SelectOnlineBankImage(object sender, SelectImageEventArgs e) {
            string[] images;
            e.Cancel = !JSON.GTA.Ali.Views.ImageManage.SelectOnlineImages(e.CurrentShop, out images, false);
            e.Images = images;
        }

        /// <summary>
        /// 产品另存方法
        /// </summary>
        /// <returns></returns>
        private bool ProductSaveAsMethod() {
            try {
                // Success means SaveAs returned a record with a positive ID. Any failure is
                // rethrown as a plain Exception carrying only the message, which
                // ProductSaveAsCallback then receives.
                return _bll.SaveAs(Value).ID > 0;
            }
            catch (Exception ex) {

                throw new Exception(ex.Message);
            }
        }

        #endregion
        #endregion
        #endregion
        #endregion
    }

}
