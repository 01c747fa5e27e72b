/*
 * Handles toolbar and row actions on the product management page. Most handlers record a usage
 * entry through FunctionRecord, check that something is selected and confirm with the user. They
 * then pass the work to the view model's ProductBLL, to a modal window, or to a background GTATask
 * queued on TaskEngine. Two lists are involved: productList holds local AliProductItem rows, and
 * offProductList holds OfflineProduct publish tasks guarded by CheckSelectOfflineProduct. Image
 * compression runs in two background steps, and ImagesCallbackMethod chains the second step after
 * the first step's dialog.
 */
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.OfflineProduct;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsManage : Page
    {
        /// <summary>
        /// Builds one PMSProduct per item by reloading the local product, assigning it to the
        /// current shop and resolving its category name and attribute definitions. The whole batch
        /// then goes to ProductImportToShop.CreateProductManager in a single call. When a GTATask
        /// is given, CheckIsPause runs before each item, so a paused task waits between products.
        /// The finished message is set only after the batch call returns. An empty items array
        /// still reaches CreateProductManager as an empty array.
        /// </summary>
        private void import(List<OnlineShop> importSelectShops, AliProductItem[] items, bool isDirectImport, GTATask task = null)
        {
            List<PMSProduct> jsonProduct = new List<PMSProduct>();
            foreach (var v in items)
            {
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Message = "正在导入产品，请稍后...";
                }

                // The product is reloaded by ID and then reassigned to the shop currently shown,
                // so the converted copy always carries the current shop's id.
                AliProduct product = _viewModel.ProductBLL.GetLocalProductById(v.ID, false);
                product.ShopId = _viewModel.CurrentShop.ShopId;
                // The null-conditional leaves CategoryName null when no local leaf category
                // matches CategoryId.
                product.CategoryName = _viewModel.ProductBLL.CategoryBLL.GetLocalLeafCategoryById(product.CategoryId)?.DisplayName;

                // Definitions are fetched once per product and matched to each property by AttrId.
                // A property whose id has no match gets a null Attribute.
                AliProductAttribute2[] attrs = _viewModel.ProductBLL.CategoryBLL.GetProductAttributes(product.CategoryId, false, true);
                if (product.PropertyList != null && product.PropertyList.Any())
                {
                    foreach (var property in product.PropertyList)
                    {
                        property.Attribute = attrs?.FirstOrDefault(t => t.Id == property.AttrId);
                    }
                }
                // SKU definitions come from a separate ProductCategory2BLL instance for the
                // current shop and are filtered to the AliProductAttribute2ForSku subtype. Only
                // those can be linked to SkuPropertyList entries.
                var skuAttrs = ProductCategory2BLL.CreateInstance(_viewModel.CurrentShop).GetProductAttributes(product.CategoryId, false, true).OfType<AliProductAttribute2ForSku>().ToArray();
                if (product.SkuPropertyList != null && product.SkuPropertyList.Any())
                {
                    foreach (var skuProperty in product.SkuPropertyList)
                    {
                        skuProperty.Attr = skuAttrs?.FirstOrDefault(t => t.Id == skuProperty.AttrId);
                    }
                }                

                // Conversion runs after both linking loops, so Attribute and Attr are already set
                // on the product when ConvertToPMS reads it.
                jsonProduct.Add(product.ConvertToPMS());
            }
            // The selected target shops and isDirectImport are forwarded unchanged, together with
            // the current shop.
            ProductImportToShop.CreateProductManager(jsonProduct.ToArray() , _viewModel .CurrentShop , importSelectShops ,isDirectImport );

            if (task != null) task.Message = Lang.ProductPmsTaskOver;
        }

        #region 切换回旧版速卖通发布菜单

        private void CutNewUI_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation warns that the switch cannot be reversed. Answering yes restarts
            // the application immediately; answering no does nothing.
            if (MessageBoxHelper.ConfirmYesNo("    提示：如果切换至新版本速卖通产品编辑，将可以编辑多国语言标题与描述，也可与后台一样使用新的描述与手机描述格式编辑；<font color='red'>但切换后就不可再切换回到旧版的编辑，请知悉！</font>" + Environment.NewLine + Environment.NewLine + "<font color='red'>重启软件生效,确认后将自动重启！</font>")) AppUtility.Restart();
        }

        #endregion

        /// <summary>
        /// 词典，阿里翻译
        /// </summary>
        private void AliAIDict_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.词汇表);
            // The return value is not used here, so anything the user sees from this action comes
            // from inside GetLexiconUrl.
            GTA.BLL.AlitranslateBLL.CreateInstance().GetLexiconUrl();
        }

        /// <summary>
        /// 阿里翻译诊断店铺
        /// </summary>
        private void AliShopDiagnose_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里翻译诊断店铺);
            // Opens a fixed external page. No selection or shop state is involved.
            WebUtility.OpenUrl("https://www.alifanyi.com/diagnosis.html");
        }

        /// <summary>
        /// 标题智能优化
        /// </summary>
        private void AiTitle_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectProducts())
            {
                FunctionRecord.Current.Record(GtaFunctions.标题智能优化);
                // The selected count drives a cost estimate of 1000 characters per product, so 3
                // selected products show 3000 in the confirmation.
                var count = this._viewModel.GetSelectedItems().Select(x => x.ID).Count();
                string allowCopyCount = (count * 1000).ToString();
                if (MessageBoxHelper.ConfirmYesNo(string.Format("当前选中{0}个产品，批量智能优化标题将使用{1}个字符，是否继续优化", count.ToString(), allowCopyCount), null))
                {
                    // The selection is read again here, and the dialog receives only the product
                    // IDs, not the items themselves.
                    var productTitleSeoWindow = new PorductSuggestionsNew(_viewModel.CurrentShop, _viewModel.GetSelectedItems().Select(x => x.ID).ToArray()) { Owner = Window.GetWindow(this) };                   
                    productTitleSeoWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 批量适配车型
        /// </summary>
        private void BatchCarCascade_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectProducts())
            {
                // Passes productList.SelectedItems directly instead of going through the view
                // model's selection.
                var items = productList.SelectedItems;
                BatchCarCascadeWindow carCascade = new BatchCarCascadeWindow(_viewModel.CurrentShop, items) { Owner = Window.GetWindow(this) };
                carCascade.ShowDialog();
            }
        }

        private void DiagnosisTitle_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectProducts())
            {
                FunctionRecord.Current.Record(GtaFunctions.批量诊断标题);
                // Uses the same 1000-per-product estimate as title optimization: 5 selected
                // products show 5000 characters.
                var count = productList.SelectedItems.Count()                    ;
                string allowCopyCount = (count * 1000).ToString();
                if (MessageBoxHelper.ConfirmYesNo(string.Format("当前选中{0}个产品，批量诊断标题将使用{1}个字符，是否继续诊断？", count.ToString(), allowCopyCount), null))
                {
                    var items = productList.SelectedItems;
                    // BatchTitleDiagnosis runs as a queued background task that receives the
                    // selected items and the task itself. This handler returns without waiting for
                    // it.
                    TaskEngine.AddTask(new GTATask("批量诊断标题", new Action<AliProductItem[], GTATask>(_viewModel.ProductBLL.BatchTitleDiagnosis), true, true, new object[] { items }));
                }
            }
        }

        /// <summary>
        /// 图片识别
        /// </summary>
        private void ToolButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectProducts())
            {
                // The selection is taken from productList.GetSelectedItems rather than from the
                // view model.
                this._viewModel.Imagerecognizes(this.productList .GetSelectedItems());
            }
        }

        /// <summary>
        /// 移至删除菜单
        /// </summary>
        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_移至回收站);
            // Usage is recorded before any selection check, so an empty selection is left for
            // DeleteProductMethod to handle.
            this._viewModel.DeleteProductMethod();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_刷新);
            // Reloads the product data through ProductBLL. No selection is required.
            _viewModel.ProductBLL.RefreshData();
        }

        /// <summary>
        /// 检查是否选中了发布产品
        /// </summary>
        private bool CheckSelectOfflineProduct()
        {
            // A null selection and an empty selection both count as nothing selected and produce
            // the same prompt.
            var items = offProductList.SelectedItems;
            if (items != null && items.Any()) return true;

            MessageBoxHelper.ShowMessage("请选择要操作的数据！");
            return false;
        }

        /// <summary>
        /// 重新发布
        /// </summary>
        private void RetryRelease_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_重新发布);
            if (CheckSelectOfflineProduct())
            {
                // Rows that already have an OnlineProductIdentity were published successfully.
                // They are counted only for the warning text and are excluded from both retry sets
                // below.
                var downFailed = offProductList.SelectedItems.Where(s => !string.IsNullOrWhiteSpace(s.OnlineProductIdentity));
                var downFailedStr = "";

                if (downFailed != null && downFailed.Any())
                {
                    downFailedStr = $"其中包含 <b>{downFailed.Count()}</b> 个已发布成功产品，将自动过滤！";
                }


                if (MessageBoxHelper.Confirm($"确定重新发布当前选中的产品？" + downFailedStr))
                {
                    // Unpublished rows are split by TaskType: Image tasks go to Retry, and Product
                    // tasks go to RetryByTimer. A selected row with any other TaskType is not
                    // retried.
                    var passDataSource = offProductList.SelectedItems.Where(s => s.TaskType == OssBucketName.Image && string.IsNullOrWhiteSpace(s.OnlineProductIdentity));
                    var passLocalSource = offProductList.SelectedItems.Where(s => s.TaskType == OssBucketName.Product && string.IsNullOrWhiteSpace(s.OnlineProductIdentity));

                    // Under immediate publishing, Product tasks are rescheduled for DateTime.Now.
                    // If SelectCategory is neither of the two categories checked, confirming
                    // retries nothing.
                    if (_viewModel.ProductBLL.SelectCategory == OfflineCategory.立即发布)
                    {
                        if (passDataSource != null && passDataSource.Any())
                        {
                            _viewModel.ProductBLL.Retry(passDataSource?.Select(s => s.Id).ToArray());
                        }

                        if (passLocalSource != null && passLocalSource.Any())
                        {
                            _viewModel.ProductBLL.RetryByTimer(DateTime.Now, passLocalSource?.Select(s => s.Id).ToArray());
                        }
                    }
                    if (_viewModel.ProductBLL.SelectCategory == OfflineCategory.定时发布)
                    {
                        if (passDataSource != null && passDataSource.Any())
                        {
                            _viewModel.ProductBLL.Retry(passDataSource?.Select(s => s.Id).ToArray());
                        }

                        // Under scheduled publishing, Retry has already run before the time dialog
                        // opens. Cancelling the dialog skips only the Product tasks.
                        if (passLocalSource != null && passLocalSource.Any())
                        {
                            var dialog = new SelectTimer();
                            if (dialog.ShowDialog() == true) _viewModel.ProductBLL.RetryByTimer((DateTime)dialog.SelectTime, passLocalSource?.Select(s => s.Id).ToArray());
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 下载产品
        /// </summary>
        private void DownloadOfflineProduct_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_下载);
            if (CheckSelectOfflineProduct())
            {
                // Counts rows with an OnlineProductIdentity, but here the warning says they will
                // move to the failed status. Every selected row, these included, is passed to
                // DownLoadProduct.
                var downFailed = offProductList.SelectedItems.Where(s => !string.IsNullOrWhiteSpace(s.OnlineProductIdentity));
                var downFailedStr = "";

                if (downFailed != null && downFailed.Any())
                {
                    downFailedStr = $"其中包含 <b>{downFailed.Count()}</b> 个发布失败产品，将同步至发布失败状态！";
                }

                if (MessageBoxHelper.Confirm($"确定将当前选中的产品下载至新增中？{downFailedStr}"))
                {
                    // The download runs as a queued background task, and the handler returns at
                    // once.
                    TaskEngine.AddTask(new GTATask("下载指定的产品", new Action<OfflineProduct[], GTATask>(_viewModel.ProductBLL.DownLoadProduct), true, true, new object[] { offProductList.SelectedItems }));
                }
            }
        }

        /// <summary>
        /// 销售产品
        /// </summary>
        private void OfflineProductSynchr_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_同步至平台);
            if (CheckSelectOfflineProduct() && MessageBoxHelper.Confirm($"确定同步当前选中的产品至销售中？"))
            {
                // Every selected row is sent to SyncProduct with no filtering or warning count.
                TaskEngine.AddTask(new GTATask("同步指定的产品", new Action<OfflineProduct[], GTATask>(_viewModel.ProductBLL.SyncProduct), true, true, new object[] { offProductList.SelectedItems }));
            }
        }

        /// <summary>
        /// 取消发布
        /// </summary>
        private void CancelRelease_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_取消发布);
            if (CheckSelectOfflineProduct() && MessageBoxHelper.Confirm($"确定取消发布当前选中的产品？"))
            {
                // Cancel runs synchronously on this thread with the ids of every selected row,
                // published or not.
                _viewModel.ProductBLL.Cancel(offProductList.SelectedItems.Select(s => s.Id).ToArray());
            }
        }

        /// <summary>
        /// 修改产品
        /// </summary>
        private void UpdateTime_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.阿里速卖通产品发布_修改定时发布时间);
            if (CheckSelectOfflineProduct() && MessageBoxHelper.Confirm($"确定修改当前选中的产品？"))
            {
                updateTime(offProductList.SelectedItems.Select(s => s.Id).ToArray());
            }
        }

        /// <summary>
        /// Shared by the toolbar button and the per-row link; params lets a single id or an array
        /// be passed. UpdateScheduledTime is called only when the SelectTimer dialog returns true.
        /// </summary>
        private void updateTime(params int[] taskIds)
        {
            var dialog = new SelectTimer();
            if (dialog.ShowDialog() == true) _viewModel.ProductBLL.UpdateScheduledTime((DateTime)dialog.SelectTime, taskIds);
        }

        /// <summary>
        /// 详情中取消发布
        /// </summary>
        private void offProductList_CancelClick(object sender, RoutedEventArgs e)
        {
            // The clicked row's OfflineProduct is carried in the hyperlink's Tag.
            var offProduct = (sender as Hyperlink).Tag as OfflineProduct;

            if (MessageBoxHelper.Confirm("确定取消发布当前产品？"))
            {
                _viewModel.ProductBLL.Cancel(offProduct.Id);
            }
        }

        /// <summary>
        /// 详情中修改时间
        /// </summary>
        private void offProductList_EditTimeClick(object sender, RoutedEventArgs e)
        {
            var offProduct = (sender as Hyperlink).Tag as OfflineProduct;

            updateTime(offProduct.Id);
        }

        /// <summary>
        /// 详情中编辑产品
        /// </summary>
        private void offProductList_EditClick(object sender, RoutedEventArgs e)
        {
            var offProduct = (sender as Hyperlink).Tag as OfflineProduct;

            // Published products are blocked from editing, and the message tells the user to
            // download them locally before making changes.
            if (!string.IsNullOrWhiteSpace(offProduct.OnlineProductIdentity))
            {
                MessageBoxHelper.ShowMessage($"当前产品已经发布成功，不可编辑，请下载到本地后，再编辑修改！");
                return;
            }

            var product = new EditProduct(_viewModel.CurrentShop, false, 0, offProduct);
            // The image-selection handler is attached before ShowDialog, so it is in place for the
            // whole time the modal window is open. e.Handled is set after the dialog closes.
            product.SelectOnlineBankImage += product_SelectOnlineBankImage;
            product.ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// 批量压缩图片菜单
        /// </summary>
        private void BatchCompress_Click(object sender, RoutedEventArgs e)
        {
            // Shows the progress bar, then runs Images_Compress on the selected items off the UI
            // thread. ImagesCallbackMethod receives the outcome and hides the bar.
            ProgressBarHelper.SetIsShowProgressBar(true, Window.GetWindow(this));
            ProgressBarHelper.SetProgressMessage("批量压缩图片...", Window.GetWindow(this));
            ThreadProxy.Execute((AliProductItem[] items) =>
            {
                return _viewModel.Images_Compress(items);
            }, _viewModel.GetSelectedItems(), (ThreadProxyCallbackResult obj) =>
            {
                ImagesCallbackMethod(obj);
            });
        }

        /// <summary>
        /// Receives the first step's outcome and expects Result to be a Dictionary&lt;string,
        /// string&gt;. On error it shows the message and stops. When the dictionary passes
        /// IsEmptyAndGreaterThanZero, it shows ImagesCompress. Only a true dialog result starts the
        /// second background step, which passes compress.Datas (the dialog's data) to
        /// ReplaceCompressImage rather than the original dictionary.
        /// </summary>
        private void ImagesCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // The progress UI is cleared before the error check, so it is hidden on both the error
            // path and the success path.
            ProgressBarHelper.SetIsShowProgressBar(false, Window.GetWindow(this));
            ProgressBarHelper.SetProgressMessage("", Window.GetWindow(this));
            if (obj.HasError == true)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            Dictionary<string, string> data = obj.Result as Dictionary<string, string>;
            if (data.IsEmptyAndGreaterThanZero())
            {
                ImagesCompress compress = new ImagesCompress(data);
                bool? reslut = compress.ShowDialog();
                if (reslut == true)
                {
                    ProgressBarHelper.SetIsShowProgressBar(true, Window.GetWindow(this));
                    ProgressBarHelper.SetProgressMessage("正在操作压缩图片...", Window.GetWindow(this));
                    ThreadProxy.Execute((Dictionary<string, string> d) =>
                    {
                        _viewModel.ReplaceCompressImage(d);
                    }, compress.Datas, (ThreadProxyCallbackResult objs) =>
                    {
                        // The second step clears the progress UI the same way before reporting
                        // either its error or success.
                        ProgressBarHelper.SetIsShowProgressBar(false, Window.GetWindow(this));
                        ProgressBarHelper.SetProgressMessage("", Window.GetWindow(this));
                        if (objs.HasError == true)
                        {
                            MessageBoxHelper.ShowMessage(objs.Error.Message);
                            return;
                        }
                        MessageBoxHelper.ShowMessage("替换成功");
                        return;
                    });
                }
            }
            else
            {
                // Reached when the dictionary fails IsEmptyAndGreaterThanZero, including when
                // Result was not a Dictionary<string, string>.
                MessageBoxHelper.ShowMessage("需压缩的图片为空");
            }
        }

        /// <summary>
        /// 产地菜单
        /// </summary>
        private void PlaceProduction_Click(object sender, RoutedEventArgs e)
        {
            // Batch windows share this pattern: CheckIsSelected guards the action, the window
            // opens modally, and any exception from creating or showing it is shown as a message
            // instead of propagating.
            if (_viewModel.CheckIsSelected())
            {
                try
                {
                    // _shop is passed here, while the publishing and import handlers use
                    // _viewModel.CurrentShop.
                    var bemw = new PlaceProduction(_viewModel.GetSelectedItems(), _shop);
                    bemw.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }
        private void BtnAdded_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnAdded_MouseLeave(object sender, MouseEventArgs e)
        {
        }


        private void BtnAddedDownload_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnDownSelect_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnDownSelect_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 批量编辑营销信息
        /// </summary>
        private void BatchEditMarketing_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CheckIsSelected())
            {
                try
                {
                    // Same guarded pattern: the selected items and _shop go to
                    // BatchEditMarktering, and any failure is shown as a message.
                    var batchEdit = new BatchEditMarktering(_viewModel.GetSelectedItems(), _shop);
                    batchEdit.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// 批量生成营销信息
        /// </summary>
        private void BatchGenerateMarketing_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CheckIsSelected())
            {
                try
                {
                    var batchGenerate = new BatchGenerateMarketing(_viewModel.GetSelectedItems(), _viewModel.ProductBLL);
                    var reslut = batchGenerate.ShowDialog();
                    // With several products selected, nothing is reassigned after the dialog. With
                    // exactly one, reassigning productList.SelectedItems to the same selection is
                    // what triggers the refresh.
                    if (reslut == true && _viewModel.GetSelectedItems().Length == 1) productList.SelectedItems = _viewModel.GetSelectedItems(); //单个产品生成优惠时自动刷新         
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// 打开尺码模板
        /// </summary>
        private void SizeTemplateManager_Click(object sender, RoutedEventArgs e)
        {
            // Opens without any selection or shop argument.
            var std = new SizeTemplateManager();
            std.ShowDialog();
        }

        /// <summary>
        /// 产品设置
        /// </summary>
        private void ProductSet_Click(object sender, RoutedEventArgs e)
        {
            // Opens settings for _shop. No selection is needed.
            var productSet = new ProductSetting(_shop);
            productSet.ShowDialog();
        }

        /// <summary>
        /// 违禁处理
        /// </summary>
        private void TortAction_Click(object sender, RoutedEventArgs e)
        {
            // BannedWordManager receives a callback that opens TortActionSetting for the same
            // shop, so that window appears only when the manager invokes the callback.
            var tma = new BannedWordManager(_shop, () =>
            {
                var actionSetting = new TortActionSetting(_shop);
                actionSetting.ShowDialog();
            });
            tma.ShowDialog();
        }

        /// <summary>
        /// 第三方认证
        /// </summary>
        private void Authentication_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CheckIsSelected())
            {
                try
                {
                    // Same guarded pattern as the other batch windows, passing the selected items
                    // and _shop.
                    var auth = new Authentication(_viewModel.GetSelectedItems(), _shop);
                    auth.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// 扫描枪搜索菜单
        /// </summary>
        private void SearchForScanAndInput_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.扫描枪输入);
            var key = string.Empty;
            // ShowInputDialog fills key through ref and returns true on confirm. The search box is
            // left unchanged on cancel.
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref key))
            {
                // CRLF is replaced first so that a Windows line break becomes one comma, not two.
                // For example, "A1\r\nB2 C3" becomes "A1,B2,C3". Consecutive separators still
                // produce consecutive commas.
                this.searchText.Text = key.Replace("\r\n", ",").Replace('\r', ',').Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
            }
        }
    }
}
