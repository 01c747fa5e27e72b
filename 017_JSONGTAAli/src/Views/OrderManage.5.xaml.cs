/*
 * Click handlers for the order management page. Most handlers first record a usage entry through
 * FunctionRecord, then check the selection, open a dialog, and pass the work to the view model or
 * to ThreadProxy. ThreadProxy runs a method with its arguments and then calls a completion
 * handler; the handlers here use it to clear the waiting state, refresh the list and show the
 * error message. The two batch-update paths build a BatchConfig and run BatchUpdate, which fills
 * product fields, asks the API once per product per run and saves each changed order line. The
 * download handlers refuse to start while IsDownloading is set and pass status lists and dates to
 * the view model's Download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using JSON.GTA.Ali.Views;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Caching;
using Product = JSON.GTA.Ali.BLL.Product;
using DownloadOrderSetting = JSON.GTA.Ali.Views.MSDownloadOrderSetting;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        /// <summary>
        /// 根据UnionTag分单
        /// </summary>
        private void MergerAllWithSync_Click(object sender, RoutedEventArgs e)
        {
            // The true argument goes to MergerAll as it is; merging itself happens in the view
            // model.
            FunctionRecord.Current.Record(GtaFunctions.Merge);
            _viewModel.MergerAll(true);
        }

        /// <summary>
        /// 拆单
        /// </summary>
        private void SplitOrder_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DismantlingTracking);
            // && short-circuits, so the archive check runs only when some orders are selected.
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                AliOrder[] orders = NotArchiveOrder;

                // Splitting goes ahead only when no order in the array has MergeFlag false, so one
                // unmerged order shows the message instead. An empty array also passes this test.
                if (orders.FirstOrDefault(item => !item.MergeFlag) == null)
                {
                    // If the user declines, nothing is split.
                    if (MessageBoxHelper.Confirm(Confirms.SplitSelectOrder))
                    {
                        _viewModel.SplitSelect(orders);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.SplitOrderOnlyAccordingToMergeOrderMessage);
                }
            }
        }

        /// <summary>
        /// 弹窗 扫描枪输入
        /// </summary>
        private void ScanningGunInput_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.QuickTrackNo);
            // val starts empty and is passed by ref; the keyword changes only when the dialog
            // returns true.
            string val = string.Empty;
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref val))
            {
                // "\r\n" is replaced first so a Windows line break becomes one comma, not two. For
                // example, "A1\r\nB2 C3" becomes "A1,B2,C3". Adjacent separators still give
                // adjacent commas, so two spaces give ",,".
                _viewModel.SearchValue.Keyword = val.Replace("\r\n", ",").Replace('\r', ',').Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
            }
        }

        /// <summary>
        /// 算重量 长宽高 翻译 获取备货单编码
        /// </summary>
        private void BatchUpdateProperty_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchProcessing);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
               
                // Owner ties the settings dialog to the window that hosts this page.
                var set = new BatchSetting() { Owner = Window.GetWindow(this) };
                if (set.ShowDialog() == true)
                {
                    // The waiting state is set before the run starts; the completion lambda below
                    // clears it.
                    _viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = "订单批量处理中.....";
                    AliOrder[] orders = NotArchiveOrder;
                    // Copies the five choices from the dialog into the config that BatchUpdate
                    // reads.
                    var batchConfig = new BatchConfig() { isCKG = set.isCKG, isDeclareInfo = set.isDeclareInfo, isTranslate = set.isTranslate, isWeight = set.isWeight,isSku = set.isSku };

                    // ThreadProxy calls BatchUpdate(orders, batchConfig). The lambda then clears
                    // the waiting flag and refreshes the list, and shows the error message if the
                    // run failed.
                    ThreadProxy.Execute<AliOrder[], BatchConfig>(BatchUpdate, orders, batchConfig, o =>
                             {
                                 _viewModel.IsWaiting = false;
                                 RefreshCollection();
                                 if (o.HasError)
                                     MessageBoxHelper.ShowMessage(o.Error.Message);
                             }, null);
                }
            }
        }



        /// <summary>
        /// 生产菜单批量翻译中英文。。。
        /// </summary>
        private void ListView_OnBatchClick(object sender, EventArgs e)
        {
            // Unlike the toolbar path, there is no selection check here; only the archive check
            // gates the run.
            if (CheckOrderIsNotArchive())
            {

                BatchConfig batchConfig = new BatchConfig();
                // The menu item identifies itself through sender.ToString(). A string that matches
                // no case leaves the BatchConfig as it was constructed.
                switch (sender.ToString())
                {
                    case "CN":
                        batchConfig.isTranslate = "CN";
                        break;
                    case "EN":
                        batchConfig.isTranslate = "EN";
                        break;
                    // The label is matched exactly as written, so the menu must send this same
                    // spelling.
                    case "Weigth":
                        batchConfig.isWeight = true;
                        break;
                    case "CKG":
                        batchConfig.isCKG = true;
                        break;
                    case "DeclareInfo":
                        batchConfig.isDeclareInfo = true;
                        break;
                }
                _viewModel.IsWaiting = true;
                // This does the same completion work as BatchUpdateCallback, written inline.
                // WaitMessage is not set here, so the waiting text stays as it was until
                // BatchUpdate sets its own.
                ThreadProxy.Execute<AliOrder[], BatchConfig>(BatchUpdate, NotArchiveOrder, batchConfig, o =>
                {
                    _viewModel.IsWaiting = false;
                    RefreshCollection();
                    if (o.HasError)
                        MessageBoxHelper.ShowMessage(o.Error.Message);
                }, null);
            }
        }

        void BatchUpdateCallback(ThreadProxyCallbackResult e)
        {
            _viewModel.IsWaiting = false;
            RefreshCollection();
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }

        /// <summary>
        /// Does nothing unless OrderBLL.IsLicense is true. Three phases run in a fixed order:
        /// translation, product fetch from the API, and declare info. The declare-cache clear runs
        /// between the second and third phases on every licensed run.
        /// </summary>
        void BatchUpdate(AliOrder[] datas, BatchConfig config)
        {
            if (_viewModel.OrderBLL.IsLicense)
            {
                // The cache is keyed by ProductID. It is passed to the translation calls and then
                // read in the fetch phase, so any product it already holds is not requested again.
                var dic = new Dictionary<long, AliProduct>();
                if (!string.IsNullOrWhiteSpace(config.isTranslate))
                {
                    _viewModel.WaitMessage = "批量翻译中.....";
                }
                // Only "CN" and "EN" trigger translation; any other value, including null, skips
                // it.
                switch (config.isTranslate)
                {
                    case "CN":
                        _viewModel.OrderBLL.BatchProductPropertyCH(datas, _viewModel.SetMessage, dic);
                        break;
                    case "EN":
                        _viewModel.OrderBLL.BatchProductPropertyEN(datas, _viewModel.SetMessage, dic);
                        break;
                }
                String resServiceName = "";
                if (config.isWeight || config.isCKG || config.isSku)
                {
                    // Each selected part adds a leading full-width comma. For example, weight plus
                    // SKU gives "，重量，商家编码", and Remove(0,1) turns that into "重量，商家编码". The length
                    // check guards the empty case.
                    String resName = (config.isWeight ? "，重量" : "") + (config.isCKG ? "，长宽高" : "") + (config.isSku ? "，商家编码" : "");
                    resName = resName.Length > 0 ? resName.Remove(0, 1): resName;
                    resServiceName = "批量获取" + (resName);
                    _viewModel.WaitMessage = "批量获取" + (resName) + ".....";
                    // A 1-based progress counter per order, shown as e.g. "批量获取重量 3/10.....".
                    int i = 1;
                    foreach (AliOrder item in datas)
                    {
                        _viewModel.SetMessage(resServiceName + " " + i + "/" + datas.Length + ".....");
                        i++;
                        foreach (AliOrderProduct itemProduct in item.OrderProducts)
                        {
                            // Order lines with ProductID 0 are skipped entirely and not saved.
                            if (itemProduct.ProductID != 0)
                            {
                                AliProduct product = null;
                                // Each product is fetched at most once per run, however many order
                                // lines refer to it.
                                if (!dic.TryGetValue(itemProduct.ProductID, out product))
                                {
                                    // Any exception from the fetch is swallowed and product stays
                                    // null. The null is cached below, so a failing product is not
                                    // retried in this run and all its lines are skipped.
                                    try
                                    {
                                        product = ProductQmApi.EnsureInstance(item.CurrentShop).GetProduct(itemProduct.ProductID);
                                    }
                                    catch { }
                                    // Add runs only after TryGetValue has failed, so the key is
                                    // new and Add cannot throw for a duplicate.
                                    dic.Add(itemProduct.ProductID, product);
                                }
                                if (product != null)
                                {
                                    // CategoryId is copied whenever the product is found, whatever
                                    // the flags. The declare-name step below depends on it.
                                    itemProduct.CategoryId = product.CategoryId;
                                    if (config.isSku)
                                    {
                                        if (product.SkuPriceList != null)
                                        {
                                            // Takes the first SKU where none of its properties is
                                            // missing from the line's AnalyzeSku, matching AttrId
                                            // to Pid and AttrValueId to PValueId. For example,
                                            // properties {(1,10),(2,20)} match a line whose
                                            // AnalyzeSku holds both pairs. A SKU with no
                                            // properties matches any line.
                                            foreach (var skuPrice in product.SkuPriceList)
                                            {
                                                if (!skuPrice.SkuPropertyList.Contains(sp =>
                                                    !itemProduct.AnalyzeSku.Contains(s =>
                                                    s.Pid == sp.AttrId &&
                                                    s.PValueId == sp.AttrValueId)))
                                                {
                                                    // The break keeps the first match. If no SKU
                                                    // matches, StoreCode is left as it was.
                                                    itemProduct.StoreCode = skuPrice.SkuCode;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A product with no SKU price list supplies its
                                            // product-level SkuCode instead.
                                            itemProduct.StoreCode = product.SkuCode;
                                        }
                                    }
                                    if (config.isWeight)
                                    {
                                        // DeclaredWeight is filled only when UnitWeight is missing
                                        // or 0; a line that already has a unit weight keeps its
                                        // declared weight.
                                        if (!itemProduct.UnitWeight.HasValue || itemProduct.UnitWeight.Value == 0)
                                        {
                                            itemProduct.DeclaredWeight = product.GrossWeight;
                                        }
                                    }
                                    if (config.isCKG)
                                    {
                                        // Package dimensions are overwritten without any check on
                                        // existing values.
                                        itemProduct.PackageLength = product.PackageLength;
                                        itemProduct.PackageWidth = product.PackageWidth;
                                        itemProduct.PackageHeight = product.PackageHeight;
                                    }
                                    // Declare names come from the category only when both names
                                    // are blank; if either one is filled, both are kept.
                                    if (itemProduct.CategoryId > 0 && string.IsNullOrWhiteSpace(itemProduct.CHDeclareName) && string.IsNullOrWhiteSpace(itemProduct.ENDeclareName))
                                    {
                                        AliProductCategory category = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductCategoryDAL(item.CurrentShop).GetCategoryCacheList().FirstOrDefault(c => c.ID == itemProduct.CategoryId);
                                        // continue moves to the next order line, so
                                        // UpdateOrderProduct below is not called for this line.
                                        if (category == null)
                                            continue;
                                        itemProduct.CHDeclareName = category.CnName;
                                        itemProduct.ENDeclareName = category.EnName;
                                    }
                                    // Saves the line once, after all the selected changes have
                                    // been applied.
                                    _viewModel.OrderBLL.UpdateOrderProduct(item, itemProduct);
                                }
                            }
                        }
                    }
                }
                if (config.isDeclareInfo)
                {
                    // The message text has no placeholders, so string.Format returns it unchanged.
                    _viewModel.WaitMessage =
                                    string.Format("批量获取产品报关信息.....");
                }
                // Runs on every licensed run, even when declare info is off, and always before any
                // Product.GetDeclare call in this method.
                InventoryDeclareBLL.EnsureInstance().ClearCache();
                if (config.isDeclareInfo)
                {
                    int i = 1;
                    foreach (AliOrder item in datas)
                    {
                        _viewModel.SetMessage(
                                        string.Format("批量获取产品报关信息{0}/{1}.....", i, datas.Length));
                        i++;
                        // GetDeclare works on the whole order. Afterwards every line of the order
                        // is saved, whether or not it changed.
                        Product.GetDeclare(item);
                        foreach (AliOrderProduct itemProduct in item.OrderProducts)
                        {
                            _viewModel.OrderBLL.UpdateOrderProduct(item, itemProduct);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 批量获取产品报关信息
        /// </summary>
        private void BatchDeclareInfo_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal window holding the selected orders that are not archived; no usage
            // entry is recorded here.
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                var productCustomInfoInventoryWin = new ProductCustomInfoInventory(NotArchiveOrder);
                productCustomInfoInventoryWin.ShowDialog();
            }
        }

        /// <summary>
        /// 进入批量修改SKU库存页面
        /// </summary>
        private void BatchSkuStock_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchSkuStock);
            BatchSkuStock batchSkuStockWin = null;
            // Looks for an open BatchSkuStock window that belongs to the current shop. A window
            // for another shop is discarded (reset to null) and the search goes on.
            foreach (Window item in Application.Current.Windows)
            {
                if (item is BatchSkuStock)
                {
                    batchSkuStockWin = ((BatchSkuStock)item);
                    if (batchSkuStockWin.OwnerShop == AppContext.CurrentShop)
                    {
                        break;
                    }
                    else
                    {
                        batchSkuStockWin = null;
                    }
                }
            }
            if (batchSkuStockWin == null)
            {
                // A new window is created only when no window matches the current shop.
                batchSkuStockWin = new BatchSkuStock(AppContext.CurrentShop, null);
            }
            // Show is non-modal, and Activate brings a reused window to the front.
            batchSkuStockWin.Show();
            batchSkuStockWin.Activate();
        }

        /// <summary>
        /// 新增快捷选项
        /// </summary>
        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // Two null arguments open the manager for a new filter, as a modal dialog.
            OrderFilterManager orderFilterManager = new OrderFilterManager(null, null);
            orderFilterManager.ShowDialog();
        }

        /// <summary>
        /// 编辑快捷选项
        /// </summary>
        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.QuickPickEdit);
            // Saves the selected filter's Id so that the selection can be found again by Id after
            // editing.
            Guid tempOldGuid = _viewModel.SelectFilterItem == null ? Guid.Empty : _viewModel.SelectFilterItem.Id;
            // The hyperlink's Tag type picks the editor. Any other Tag opens nothing, but the
            // reselection below still runs.
            if (((Hyperlink)sender).Tag is OrderFilterConditions)
            {
                var filter = ((Hyperlink)sender).Tag as OrderFilterConditions;
                if (filter != null)
                {
                    var orderFilterManager = new OrderFilterManager(filter, null);
                    orderFilterManager.ShowDialog();
                }
            }
            else if (((Hyperlink)sender).Tag is OrderFilterConditionsMulti)
            {
                var filter = ((Hyperlink)sender).Tag as OrderFilterConditionsMulti;
                if (filter != null)
                {
                    // The combined filter is edited through an OrderFilter built from its fields.
                    // IsOftened becomes true only when Isoftened == true.
                    var inputWin = new OrderFilterCombined(new Entity.Filter.OrderFilter { Name = filter.FileName, Sort = filter.Sort, IsOftened = filter.Isoftened == true, IsCombination = true });
                    inputWin.ShowDialog();
                }
            }
            // Reads the filter list again and selects the entry with the saved Id. If that entry
            // is gone, the selection becomes null.
            _viewModel.SelectFilterItem = _viewModel.FilterBLL.OldGetFilterDatas().FirstOrDefault(m => m.Id == tempOldGuid);
        }


        /// <summary>
        /// 加载已发货和已完成(删除所有记录重新加载符合查询条件的已发货和已完成订单)
        /// </summary>
        private void LoadSendOffAndFinish_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.LoadCompletedOrder);
            // Nothing happens if no time span is selected or the user declines.
            DateTimeSpan selected = selectSendOffAndFinish.SelectedItem as DateTimeSpan;
            if (selected != null && MessageBoxHelper.Confirm(string.Format("确定加载的<B>{0}</B>，仅包括已发货和已完成(<Font Color='Red'>加载越多越占内存，导致电脑卡顿</Font>)？", selected.Title)))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = Lang.LoadOrderWaitMessage;
                // Passes the selected span to LoadSendOffAndFinishOrder; the callback resets the
                // controls afterwards.
                ThreadProxy.Execute<DateTimeSpan>(_viewModel.OrderBLL.LoadSendOffAndFinishOrder, selected, LoadSendOffAndFinishOrderCallback, null);
            }
        }

        private void LoadSendOffAndFinishOrderCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            // The controls are reset before any error is shown, so the panel reflects the month
            // list even after a failure.
            SetSendOffAndFinishControls();
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// 设置已发货和已完成控件状态
        /// </summary>
        private void SetSendOffAndFinishControls()
        {
            // The panel shows only for the Finish or SendOff category and only when at least one
            // month item exists. It then selects the first month.
            if ((_viewModel.SelectedCategory.CategoryName == Ali.Entity.CategoryName.Finish || _viewModel.SelectedCategory.CategoryName == Ali.Entity.CategoryName.SendOff)
                && _viewModel.OrderBLL.MonthItems.Count > 0)
            {
                sendOffAndFinish.Visibility = Visibility.Visible;
                selectSendOffAndFinish.SelectedItem = _viewModel.OrderBLL.MonthItems.FirstOrDefault();
            }
            else sendOffAndFinish.Visibility = Visibility.Collapsed;
            // ReCount runs in both branches.
            _viewModel.ReCount();
        }

        /// <summary>
        /// 排队下载某个订单
        /// </summary>
        private void DownloadSingle_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadThisOrder);
            var control = e.OriginalSource as ICommandSource;
            // The clicked element's CommandParameter carries the order; a parameter of any other
            // type is ignored.
            if (control.CommandParameter is AliOrder)
            {
                _viewModel.DownloadSingle(control.CommandParameter as AliOrder);
            }
        }

        /// <summary>
        /// 高速下载订单
        /// </summary>
        private void HighSpeedDownloadAll_Click(object sender, RoutedEventArgs e)
        {
            // Only one download may run at a time; while one is running, the handler shows a
            // message instead.
            if (!_viewModel.IsDownloading)
            {
                FunctionRecord.Current.Record(GtaFunctions.HighSpeedDownloadOrder);
                HighSpeedDownloadOrder win = new HighSpeedDownloadOrder();
                win.Owner = Window.GetWindow(this);
                var res = win.ShowDialog();
                ///只有在确定下载时，才进入该判断
                if (res == true)
                {
                    ///如果要下载物流，但是配置快捷物流，则先配置
                    if (win.IsLogistics)
                    {
                        // Looks for a quick logistics template whose ShopAddressInfo includes the
                        // current shop. If none exists, the user can configure one; otherwise the
                        // handler returns without downloading.
                        if (QuickTemplateBLL.CreateInstances().Filters.Where(f => f.ShopAddressInfo != null && f.ShopAddressInfo.Contains(s => s.ShopId == AppContext.CurrentShop.ShopId)).Count() == 0)
                        {
                            if (MessageBoxHelper.ConfirmYesNo("请先配置快捷物流"))
                            {
                                var win1 = new WarehouseOrderFilterTemplateView();
                                win1.ShowDialog();
                                ///再次验证配置文件，如果未配置，则返回
                                if (QuickTemplateBLL.CreateInstances().Filters.Where(f => f.ShopAddressInfo != null && f.ShopAddressInfo.Contains(s => s.ShopId == AppContext.CurrentShop.ShopId)).Count() == 0)
                                    return;
                            }
                            else
                                return;
                        }
                    }
                    // The high-speed path always downloads these two states. It passes true as the
                    // last Download argument, where the other download handlers pass false.
                    AliOrderState[] status = new AliOrderState[] { AliOrderState.PLACE_ORDER_SUCCESS, AliOrderState.WAIT_BUYER_ACCEPT_GOODS };
                    _viewModel.Download(win.StartCreateDate, win.EndCreateDate, status, win.IsSyncMsgCount, win.IsLogistics, win.IsInventory, true);
                };
                win = null;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        /// <summary>
        /// 下载全部订单、
        /// </summary>
        private void DownloadAll_Click(object sender, RoutedEventArgs e)
        {
            if (!_viewModel.IsDownloading)
            {
                // When the API version is not Old and the HighSetter setting is blank, the hint
                // dialog comes first.
                string highSetter = AppUtility.ReadForSetting("HighSetter");

                if (AppContext.ApiVersion != JSON.GTA.API.Contract.ApiVersion.Old && string.IsNullOrWhiteSpace(highSetter))
                {

                    OrderDownloadHint orderDown = new OrderDownloadHint();
                    var hintRes = orderDown.ShowDialog();
                    // Accepting the hint opens the high-speed dialog and returns, so no Download
                    // call is made on this path. Declining falls through to the normal dialog.
                    if (hintRes == true)
                    {
                        HighSpeedDownloadOrder win = new HighSpeedDownloadOrder();
                        win.ShowDialog();
                        return;
                    }
                }

                FunctionRecord.Current.Record(GtaFunctions.SetupGetOrder);
                DownloadOrder win1 = new DownloadOrder();
                win1.Owner = Window.GetWindow(this);
                var res = win1.ShowDialog();
                ///只有在确定下载时，才进入该判断
                if (res == true)
                {
                    ///如果要下载物流，但是配置快捷物流，则先配置
                    if (win1.IsLogistics)
                    {
                        // The same logistics-template check as in the high-speed path. It runs
                        // only when the user chose logistics, and it checks again after the
                        // configuration window closes.
                        if (QuickTemplateBLL.CreateInstances().Filters.Where(f => f.ShopAddressInfo != null && f.ShopAddressInfo.Contains(s => s.ShopId == AppContext.CurrentShop.ShopId)).Count() == 0)
                        {
                            if (MessageBoxHelper.ConfirmYesNo("请先配置快捷物流"))
                            {
                                var win = new WarehouseOrderFilterTemplateView();
                                win.ShowDialog();
                                ///再次验证配置文件，如果未配置，则返回
                                if (QuickTemplateBLL.CreateInstances().Filters.Where(f => f.ShopAddressInfo != null && f.ShopAddressInfo.Contains(s => s.ShopId == AppContext.CurrentShop.ShopId)).Count() == 0)
                                    return;
                            }
                            else
                                return;
                        }
                    }
                    // Uses the states the user picked in the dialog, unlike the fixed lists in the
                    // other handlers.
                    _viewModel.Download(win1.StartCreateDate, win1.EndCreateDate, win1.SelectedStatusList, win1.IsSyncMsgCount, win1.IsLogistics, win1.IsInventory, false);
                }
                win1 = null;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        /// <summary>
        /// 手工下载所选订单（仅下载未归档的订单）
        /// </summary>
        private void DownloadSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.GetSelectOrder);
            // Archived orders are dropped. If every selected order is archived, the no-selection
            // message appears.
            var items = this.GetSelectedItems().Where(o => !o.IsArchive).ToArray();
            if (items.Length > 0)
            {
                _viewModel.DownloadSelect(items);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            }
        }
        /// <summary>
        /// 下载等待发货
        /// </summary>
        private void DownloadWaitSend_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.FetchPendingOrder);
            if (!_viewModel.IsDownloading)
            {
                // Null dates pass no date range. The three sync options come from
                // DownloadOrderSetting.Current rather than from a dialog.
                AliOrderState[] status = new AliOrderState[] { AliOrderState.WAIT_SELLER_SEND_GOODS, AliOrderState.WAIT_BUYER_ACCEPT_GOODS };
                _viewModel.Download(null, null, status, DownloadOrderSetting.Current.IsSyncMsgCount, DownloadOrderSetting.Current.IsLogistics, DownloadOrderSetting.Current.IsInventory, false);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        /// <summary>
        /// 下载所有订单（除已发货、已取消、等待卖家接单及买家未付款外）
        /// </summary>
        private void DownloadAllExSendOffAndFinish_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.FetchAllOrders);
            if (!_viewModel.IsDownloading)
            {
                // Eight states; the summary above names the groups left out.
                AliOrderState[] status = new AliOrderState[] { AliOrderState.RISK_CONTROL, AliOrderState.SELLER_PART_SEND_GOODS, AliOrderState.FUND_PROCESSING, AliOrderState.WAIT_SELLER_SEND_GOODS, AliOrderState.WAIT_BUYER_ACCEPT_GOODS, AliOrderState.IN_ISSUE, AliOrderState.IN_FROZEN, AliOrderState.WAIT_SELLER_EXAMINE_MONEY };
                _viewModel.Download(null, null, status, DownloadOrderSetting.Current.IsSyncMsgCount, DownloadOrderSetting.Current.IsLogistics, DownloadOrderSetting.Current.IsInventory, false);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        /// <summary>
        /// 下载异常订单
        /// </summary>
        private void DownloadIssueAndFrozen_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadException);
            if (!_viewModel.IsDownloading)
            {
                // Only orders in dispute or frozen.
                AliOrderState[] status = new AliOrderState[] { AliOrderState.IN_ISSUE, AliOrderState.IN_FROZEN };
                _viewModel.Download(null, null, status, DownloadOrderSetting.Current.IsSyncMsgCount, DownloadOrderSetting.Current.IsLogistics, DownloadOrderSetting.Current.IsInventory, false);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        /// <summary>
        /// 延长买家收货时间
        /// </summary>
        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ExtendReceiveTime);
            if (CheckIsSelectOrders())
            {
                // 7 is pre-filled in the dialog; the value the user enters replaces it only when
                // the dialog returns true.
                int days = 7;
                if (InputDialog.ShowInputDialog("请输入延长买家收货天数", ref days))
                {
                    // All selected orders are passed, archived ones included. The returned
                    // AliOrder[] reaches the callback as Result.
                    ThreadProxy.Execute<AliOrder[], int, AliOrder[]>(_viewModel.ExtendsBuyerAcceptGoodsTime,
                                                                      GetSelectedItems(), days,
                                                                      ExtendsBuyerAcceptGoodsTimeCallback,
                                                                      null);
                }
            }
        }

        void ExtendsBuyerAcceptGoodsTimeCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // On success, the list selection is replaced by the orders that
                // ExtendsBuyerAcceptGoodsTime returned.
                listView.SelectedItems = obj.Result as AliOrder[];
            }
        }

        /// <summary>
        /// 生成订单备注
        /// </summary>
        private void GenerateRemark_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.GenerateOrderInfo);
            if (this.CheckIsSelectOrders()&&this.CheckOrderIsNotArchive())
            {
                GenerateRemark remarkWin = new GenerateRemark();
                remarkWin.Owner = Window.GetWindow(this);
                // Owner is set on the line above so the remark dialog stays attached to this
                // page's window.
                var res = remarkWin.ShowDialog();
                ///只有在确定生成时，才进入该判断
                if (res == true)
                {
                    _viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = "正在生成备注...";
                    // Runs this class's GenerateRemark method with the chosen format and the
                    // unarchived orders; DefaultCallback handles completion.
                    ThreadProxy.Execute<string, AliOrder[]>(this.GenerateRemark, remarkWin.GenerateFormat, this.NotArchiveOrder, DefaultCallback, null);
                }
            }
        }
    }
}
