/*
 * Code-behind for the order management page: it reacts to the user's toolbar clicks and to
 * category and filter changes by calling into the shared order business object `_msOrderBLL`, then
 * refreshes the order list view. Third-party logistics buttons are built at runtime from
 * `SmtThridLogisticsConfig`. A click parses the button's company into `_smtThridCompany` and
 * fetches logistics info on a background thread. The callback then reads that field to create the
 * orders, so the parse must come first. Archiving runs as a queued task guarded by the
 * `taskOrderArchive` flag. Downloads are started with a fixed or user-chosen set of order states
 * and shops, and only when no download is already running.
 */
using JSON.GTA.Ali.BLL;
using Category = JSON.GTA.Ali.BLL.Category;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Logistics;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Language = JSON.GTA.BasicLibrary.LanguagesEnum;
using FilterConditionsChangedEventArgs = JSON.GTA.Ali.BLL.FilterConditionsChangedEventArgs;
using System.Collections.Generic;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using System.Linq;
using JSON.GTA.Ali.CustomControls;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using System.Windows.Data;
using JSON.GTA.ComponentModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using JSON.GTA.Entity;
using System.ComponentModel;
using System.Windows.Media.Animation;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Utilities;
using System.Windows.Markup;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using System.ComponentModel.DataAnnotations;
using LiveCharts;
using GTA.AliTranslate.SdkModel;
using System.Windows.Interop;
using NPOI.HSSF.Util;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSOrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class MSOrderManage : Page
    {
        #region 初始化
        /// <summary>
        /// Returns true only for the SendOff and WaitSend local states; every other state gives
        /// false.
        /// </summary>
        private bool ConfirmLocalState(AliOrderLocalState state)
        {
            return state == AliOrderLocalState.SendOff || state == AliOrderLocalState.WaitSend;
        }

        /// <summary>
        /// Rebuilds the config-driven buttons on `smtThridLogisticsTool`. On the first call the
        /// counter still holds -1, so nothing is removed and only the current item count is stored.
        /// Later calls remove just the buttons whose Tag is a `SmtThridLogisticsConfigItem`, so the
        /// static toolbar items stay. In both cases every common config item is then inserted
        /// again.
        /// </summary>
        private void InitSmtThridLogisticsToolButtons()
        {
            // Does nothing until the page has been initialized, so an earlier call leaves the
            // toolbar untouched.
            if (this.IsInitialized)
            {
                if (_smtTridLogisticsCount == -1)
                {
                    _smtTridLogisticsCount = smtThridLogisticsTool.Items.Count;
                }
                else
                {
                    // Matching buttons are gathered into a separate list first, because removing
                    // from `Items` while enumerating it would break the enumeration.
                    var oldItems = new List<ToolButton>();
                    foreach (var item in smtThridLogisticsTool.Items)
                    {
                        var tool = item as ToolButton;
                        if (tool != null)
                        {
                            var config = tool.Tag as SmtThridLogisticsConfigItem;
                            if (config != null)
                            {
                                oldItems.Add(tool);
                            }
                        }
                    }
                    foreach (var old in oldItems)
                    {
                        smtThridLogisticsTool.Items.Remove(old);
                    }
                }

                // Each item is inserted just before `moreOffLineLogistics`, so the buttons keep
                // config order. Starting from [A, More], X goes in at index 1, giving [A, X,
                // More], and Y goes in at index 2, giving [A, X, Y, More].
                foreach (var thridLogisticsConfig in SmtThridLogisticsConfig.Current.CommonItems)
                {
                    SmtThridLogisticsToolAdd(thridLogisticsConfig);
                }
            }
        }

        private void SmtThridLogisticsToolAdd(SmtThridLogisticsConfigItem item)
        {
            // Requires `moreOffLineLogistics` to be present in `Items`, because its position is
            // the insertion point.
            int index = smtThridLogisticsTool.Items.IndexOf(moreOffLineLogistics);
            smtThridLogisticsTool.Items.Insert(index, CreateSmtThridLogisticsToolButton(item));
        }

        /// <summary>
        /// The Tag carries the config item, and `SmtThirdPartyLogistics_Click` reads it back to get
        /// the company value. KeyName combines a fixed prefix with that value.
        /// </summary>
        private ToolButton CreateSmtThridLogisticsToolButton(SmtThridLogisticsConfigItem item)
        {
            var toolButton = new ToolButton()
            {
                Tag = item,
                Header = item.DisplayName,
                IsNew = item.IsNew,
            };
            // Every generated button shares this single handler; the buttons differ only by their
            // Tag.
            toolButton.Click += SmtThirdPartyLogistics_Click;
            toolButton.KeyName = "ThridLogistics" + item.Value;

            return toolButton;
        }

        /// <summary>
        /// Records the feature use, then lets the user move items between the non-common and common
        /// lists. The dialog gets new collections built from the config lists, so adding or
        /// removing in the dialog changes nothing until its result is passed to `SetDisplayItems`.
        /// </summary>
        private void MoreOffLine_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.MoreOffLineLogistics);
            var result = SmtThridShowHideConfig.ShowDialog("常用物流配置", new ObservableCollection<SmtThridLogisticsConfigItem>(SmtThridLogisticsConfig.Current.NoCommonItems),
                new ObservableCollection<SmtThridLogisticsConfigItem>(SmtThridLogisticsConfig.Current.CommonItems), Window.GetWindow(this));

            SmtThridLogisticsConfig.Current.SetDisplayItems(result);
        }

        private void SmtThirdPartyLogistics_Click(object sender, RoutedEventArgs e)
        {
            // The clicked generated button is taken from OriginalSource, and its config item from
            // the Tag set in `CreateSmtThridLogisticsToolButton`.
            var tool = e.OriginalSource as ToolButton;
            var config = tool.Tag as SmtThridLogisticsConfigItem;

            // The && short-circuits, so the no-selection message appears before any parsing. If
            // the config Value does not parse as a `LogisticsCompany`, the click does nothing. On
            // success the company is stored in `_smtThridCompany` for the callback.
            if (CheckIsSelectOrders() && CompanyTryParse(config.Value, out _smtThridCompany))
            {
                // Only selected orders that are not archived are sent on; a null from
                // `GetManualDatas` ends the operation.
                var orders = GetManualDatas(this.NotArchiveOrder);
                if (orders == null) return;

                // The waiting state is set here and cleared at the start of
                // `GetLogisticsInfoForOnlieAndSubmitThridCallback`.
                _msOrderBLL.IsWaiting = true;
                // Runs `GetLogisticsInfoForOnlie` off the UI thread with the orders. Its
                // dictionary result reaches the callback through `result.Result`.
                ThreadProxy.Execute<AliOrder[], Dictionary<OrderPacketInfo, LogisticsInfo[]>>(GetLogisticsInfoForOnlie, orders, GetLogisticsInfoForOnlieAndSubmitThridCallback);
            }
        }

        /// <summary>
        /// `Enum.TryParse` accepts a member name or a numeric string and is case-sensitive. On
        /// failure it returns false and sets `company` to the default value.
        /// </summary>
        bool CompanyTryParse(string value, out LogisticsCompany company)
        {
            return Enum.TryParse(value, out company);
        }

        /// <summary>
        /// Clears the waiting state, then either shows the background error or opens the online
        /// logistics dialog modally. Both branches then go on to create the orders.
        /// </summary>
        void GetLogisticsInfoForOnlieAndSubmitThridCallback(ThreadProxyCallbackResult result)
        {
            _msOrderBLL.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                var logisticsInfos = result.Result as Dictionary<OrderPacketInfo, LogisticsInfo[]>;
                // The dialog opens only when at least one packet has logistics info; a null or
                // empty dictionary skips it.
                if (logisticsInfos != null && logisticsInfos.Count > 0)
                {
                    new MSOnlineLogisticsInfo(this._msOrderBLL, logisticsInfos) { Owner = Window.GetWindow(this) }.ShowDialog();
                }
            }
            // Because `ShowDialog` is modal, this runs only after the dialog closes. It uses the
            // company parsed at click time and re-reads the current selection. Only orders that
            // are not archived and have `SmtIsUpdateSuccess` set are included.
            ThreadProxy.Execute(_msOrderBLL.CreateOrdersForSmt, _smtThridCompany, NotArchiveOrder.Where(p => p.SmtIsUpdateSuccess).ToArray(), DefaultCallback);
        }
        #endregion
        /// <summary>
        /// Acts only when no filter is selected yet. It looks up the filter with the event's Id and
        /// falls back to `OrderFilter.Empty`, so `SelectFilterItem` is not left null by this
        /// handler.
        /// </summary>
        private void CustomFilterBLL_FilterConditionsChanged(object sender, FilterConditionsChangedEventArgs e)
        {
            if (_msOrderBLL.SelectFilterItem == null)
            {
                _msOrderBLL.SelectFilterItem = _msOrderBLL.FilterBLL.Filters.FirstOrDefault(i => i.Id == e.Id);
                if (_msOrderBLL.SelectFilterItem == null)
                {
                    _msOrderBLL.SelectFilterItem = JSON.GTA.Ali.Entity.Filter.OrderFilter.Empty;
                }
            }
        }

        /// <summary>
        /// 当点击分类时，清除过滤器和搜索的信息
        /// </summary>
        private void _msOrderBLL_SelectedCategoryChanged(object sender, ChangedEventArgs<Category> e)
        {
            SelectedCategoryChanged();
        }

        /// <summary>
        /// 待处理出库
        /// </summary>
        /// <param name="aliOrders"></param>
        public void OutInventoryDeal(AliOrder[] aliOrders)
        {
            // Opens the outbound dialog modally for the given orders, using the same business
            // object as the page.
            var dialog = new MSOutInventory(this._msOrderBLL, aliOrders);
            dialog.ShowDialog();
        }

        #region 初始化
        #region
        /// <summary>
        /// 数据模型服务初始化接口验证
        /// </summary>
        private void initialize()
        {
            // Collects tax numbers for authorized shops on a background thread. Nothing waits for
            // this job, so it runs alongside the initialization started below.
            ThreadProxy.Execute(() =>
            {
                foreach (var shop in _msOrderBLL.Shops)
                {
                    if (shop.Authrized)
                    {
                        //获取跨境宝税号
                        _msOrderBLL.IossTaxs.Add(shop, _msOrderBLL.GetTax(shop));
                    }
                }

            });
            
            // Filter data is loaded on the calling thread before `BeginInitialize` is queued.
            _msOrderBLL.FilterBLL.InitFilterDatas();
            ThreadProxy.Execute(() =>
            {
                _msOrderBLL.BeginInitialize();
                
            }, (result) =>
            {
                // `EndInitialize` is called on failure as well as success, so the business object
                // always leaves the initializing state. On failure the message shows `WaitMessage`
                // and the error first.
                if (result.HasError) { MessageBoxHelper.ShowDialogMessage(String.Format("初始化{0}失败,失败原因:{1}", _msOrderBLL.WaitMessage, result.Error), null); _msOrderBLL.EndInitialize(); }
                else { _msOrderBLL.EndInitialize(); }
            });
        }
        #endregion


        #region 公共函数
        private JSON.GTA.Ali.Entity.AliOrder[] GetSelectedItems()
        {
            // Returns the list view's current selection, which every selection-based action here
            // starts from.
            return this.listView.SelectedItems;
        }


        private void SetSelectedItems(JSON.GTA.Ali.Entity.AliOrder[] datas)
        {
            this.listView.SelectedItems = datas;
        }

        /// <summary>
        /// Gate used before selection-based actions: it returns false and shows the no-selection
        /// message when the list view reports nothing selected.
        /// </summary>
        private bool CheckIsSelectOrders()
        {
            if (this.listView.IsSelected)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
        }

        #endregion


        #region 通过命令修改列表信息
        /// <summary>
        /// 当过滤条件改变时通知客户端
        /// </summary>
        private void _msOrderBLL_SelectedFilterChanged(object sender, EventArgs e)
        {
            // Any filter change re-applies `listView_Filter` and recounts.
            RefreshCollection();
        }

        /// <summary>
        /// Marshals itself to the UI thread with a synchronous `Dispatcher.Invoke`. On the UI
        /// thread, and only when a category is selected, it updates the send-off/finish controls,
        /// refreshes the list, enables the matching toolbar buttons and toggles the manual-order
        /// control. The view columns are updated even when no category is selected.
        /// </summary>
        private void SelectedCategoryChanged()
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                if (null != _msOrderBLL.SelectedCategory)
                {
                    SetSendOffAndFinishControls();
                    RefreshCollection();
                   #region 当前状态变换按钮的可以运用
                   foreach (FrameworkElement btn in leftTools.Tools)
                    {
                        // A button is enabled when its Tag is null or its Tag text contains the
                        // category name. For example, a Tag of "WaitSend,SendOff" stays enabled
                        // for the WaitSend category, while any other Tag is disabled.
                        if (btn.Tag == null || btn.Tag.ToString().IndexOf(_msOrderBLL.SelectedCategory.CategoryName.ToString()) != -1)
                            btn.IsEnabled = true;
                        else btn.IsEnabled = false;
                    }

                   
                    leftTools.RefreshItems(false);

                    // The manual-order control is shown only for the All category.
                    if (_msOrderBLL.SelectedCategory.CategoryName == CategoryName.All)
                        this._manualOrder.Visibility = Visibility.Visible;
                    else this._manualOrder.Visibility = Visibility.Collapsed;
                    #endregion
                }

                listView.UpdateVeiwColumns();
            }
            else Application.Current.Dispatcher.Invoke(new Action(SelectedCategoryChanged));
        }

        /// <summary>
        /// Hides the product filter for the ApplySuccess and WaitApply categories and shows it for
        /// all others. It reads `SelectedCategory` without a null check, so a category must be
        /// selected.
        /// </summary>
        private void SetFilterProductControls()
        {
            if (_msOrderBLL.SelectedCategory.CategoryName == CategoryName.ApplySuccess || _msOrderBLL.SelectedCategory.CategoryName == CategoryName.WaitApply)
            {
                filterProduct.Visibility = Visibility.Collapsed;
            }
            else
            {
                filterProduct.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// The list view refreshes only once the page is initialized, but the counts are recomputed
        /// on every call.
        /// </summary>
        private void RefreshCollection()
        {
            if (this.IsInitialized) this.listView.Refresh();
            _msOrderBLL.ReCount();
        }

        /// <summary>
        /// Each item is kept or hidden by the business object's filter, which takes in the selected
        /// category and filter.
        /// </summary>
        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            e.Accepted = _msOrderBLL.Filter(e.Item);
        }
        #endregion

        #region 订单归档

        #region 验证订单是否已归档

        /// <summary>
        /// Returns false, with a message, when no selected order is unarchived; one unarchived
        /// order in the selection is enough for true.
        /// </summary>
        private bool CheckOrderIsNotArchive()
        {
            var selectOrders = GetSelectedItems().Where(s => s.IsArchive == false).ToArray();

            if (selectOrders.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
                return false;
            }
            return true;
        }
        #endregion

        #region 获取未归档订单数据集合
        /// <summary>
        /// Recomputed on every read from the current selection, so each access returns a new array
        /// that reflects the selection at that moment.
        /// </summary>
        private JSON.GTA.Ali.Entity.AliOrder[] NotArchiveOrder
        {
            get
            {
                return GetSelectedItems().Where(s => s.IsArchive == false).ToArray();
            }
        }
        #endregion

        #region 打开订单归档窗体
        private void OrderArchive_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.YJach);            
            OpenArchive(null);
        }

        /// <summary>
        /// Opens the archive window non-modally; the toolbar button passes a null search text.
        /// </summary>
        private void OpenArchive(string searchText)
        {
            OrderArchive orderArchive = new OrderArchive(_msOrderBLL, searchText);
            orderArchive.Show();
        }
        #endregion

        /// <summary>
        /// Clears the running flag set in `OrderArchive` and recounts after the archive task ends.
        /// </summary>
        private void Task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            taskOrderArchive = false;
            _msOrderBLL.ReCount();
        }

        /// <summary>
        /// 订单归档
        /// </summary>
        private void Pigeonhole_Click(object sender, RoutedEventArgs e)
        {
            // `taskOrderArchive` blocks a second archive while one is running. Eligible orders are
            // unarchived ones in the Finish or SendFail state. After confirmation and
            // `GetManualDatas`, the orders are passed to a queued task as its argument.
            FunctionRecord.Current.Record(GtaFunctions.OrderArchive);
            if (taskOrderArchive)
            {
                MessageBoxHelper.ShowMessage("已有任务处理中，请勿重复操作。");
            }
            else
            {
                if (CheckIsSelectOrders())
                {
                    // For a selection of an archived Finish order, an unarchived Finish order and
                    // an unarchived WaitSend order, only the second one passes.
                    var aliOrders = GetSelectedItems().Where(i => !i.IsArchive && (i.LocalState == AliOrderLocalState.Finish || i.LocalState == AliOrderLocalState.SendFail))?.ToArray();
                    if (aliOrders.Length == 0)
                    {
                        MessageBoxHelper.ShowMessage("符合规范的订单为空，需选择已完成的和已结束的订单.");
                        return;
                    }
                    if (MessageBoxHelper.Confirm("确定让选中订单归档"))
                    {
                        aliOrders = GetManualDatas(aliOrders);
                        if (aliOrders == null) return;

                        var task = new Tasks.GTATask("订单归档", new Action<IList<AliOrder>, Tasks.GTATask>(OrderArchive), true, false, new object[] { aliOrders });
                        Tasks.TaskEngine.AddTask(task);
                        // `Task_TaskCompleted` clears `taskOrderArchive` and recounts when the
                        // task ends.
                        task.TaskCompleted += Task_TaskCompleted;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes the deletion handler before starting, so orders deleted by this shop- and
        /// time-based archive leave the page's data.
        /// </summary>
        void OrderArchive(DateTime? time, OnlineShop[] shops)
        {
            OrderArchiveBLL.Current.OnDeleteOrder += Current_OnDeleteOrder;
            OrderArchiveBLL.Current.OrderArchive(shops, time);
        }

        /// <summary>
        /// Runs as the task body. The running flag is set here, when the task starts, and cleared
        /// in `Task_TaskCompleted`.
        /// </summary>
        void OrderArchive(IList<AliOrder> aliOrders, Tasks.GTATask task = null)
        {
            taskOrderArchive = true;
            OrderArchiveBLL.Current.OnDeleteOrder += Current_OnDeleteOrder;
            OrderArchiveBLL.Current.OrderArchive(aliOrders, task);
        }

        /// <summary>
        /// The event's sender is the deleted order. It is marked deleted and removed from `Datas`
        /// only where both the order ID and the shop ID match, so an order with the same ID in
        /// another shop stays. The handler is attached from the archive task body, and removal goes
        /// through `RemoveForThread`.
        /// </summary>
        void Current_OnDeleteOrder(object sender, EventArgs e)
        {
            var order = sender as AliOrder;
            if (order != null)
            {
                if (_msOrderBLL.Datas != null)
                {
                    order.IsDelete = true;
                    _msOrderBLL.Datas.RemoveForThread(d => d.ID == order.ID && d.CurrentShop.ShopId == order.CurrentShop.ShopId);
                }
            }
        }
        #endregion

        #region 订单下载
        /// <summary>
        /// Downloads only when no download is running. On OK it passes the high-speed dialog's
        /// shops and dates with a fixed state list, and takes the inventory and remark flags from
        /// the dialog.
        /// </summary>
        private void HighSpeedDownloadForAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Download);
            if (!_msOrderBLL.IsDownloading)
            {
                MsHighSpeedDownloadOrder highSpeedDownloadOrder = new MsHighSpeedDownloadOrder(_msOrderBLL);
                highSpeedDownloadOrder.Owner = Window.GetWindow(this);
                if (highSpeedDownloadOrder.ShowDialog() == true)
                {
                    _msOrderBLL.DownloadShopOrder(highSpeedDownloadOrder.SetShop, highSpeedDownloadOrder.StartCreateDate, highSpeedDownloadOrder.EndCreateDate,
                        new AliOrderState[] { AliOrderState.PLACE_ORDER_SUCCESS, AliOrderState.PLACE_ORDER_SUCCESS }, highSpeedDownloadOrder.IsSyncMsgCount, true, highSpeedDownloadOrder.IsInventory, highSpeedDownloadOrder.IsOrderRemark, true);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }

        private void DownloadForAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadForAll);
            if (!_msOrderBLL.IsDownloading)
            {
                #region GET
                // When the API version is not Agent and the "HighSetter" setting is blank, a hint
                // dialog is shown first.
                string HighSetter = AppUtility.ReadForSetting("HighSetter");
                if (AppContext.ApiVersion != JSON.GTA.API.Contract.ApiVersion.Agent && string.IsNullOrWhiteSpace(HighSetter))
                {
                    OrderDownloadHint orderDownloadHint = new OrderDownloadHint();
                    if (orderDownloadHint.ShowDialog() == true)
                    {
                        MsHighSpeedDownloadOrder highSpeedDownloadOrder = new MsHighSpeedDownloadOrder(_msOrderBLL);
                        highSpeedDownloadOrder.ShowDialog();
                        // Accepting the hint opens the high-speed dialog instead and returns, so
                        // the normal download dialog is skipped and this handler starts no
                        // download. Declining the hint falls through to the normal dialog.
                        return;
                    }
                }
                MSDownloadOrder downloadOrder = new MSDownloadOrder(_msOrderBLL);
                downloadOrder.Owner = Window.GetWindow(this);
                if (downloadOrder.ShowDialog() == true)
                {
                    // Uses the statuses the user picked in the dialog, unlike the toolbar handlers
                    // below, which pass fixed status lists.
                    _msOrderBLL.DownloadShopOrder(downloadOrder.SetShop, downloadOrder.StartCreateDate, downloadOrder.EndCreateDate, downloadOrder.SelectedStatusList, downloadOrder.IsSyncMsgCount, true, downloadOrder.IsInventory, downloadOrder.IsOrderRemark);
                }
                #endregion
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        #endregion

        #region 快速物流信息提示
        private void ShowQuickLogisticsMessage(List<AliOrder> orders)
        {
            // Re-invokes itself synchronously on the UI thread when called from another thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                var showOrders = from m in orders
                                 where !string.IsNullOrWhiteSpace(m.PreferredMessage)
                                 select m;
                // `Count()` runs the query and `ToArray()` runs it again. The dialog opens only
                // when at least one order has a non-blank `PreferredMessage`, and the chosen
                // logistics are forwarded to `_msOrderBLL.SelectedLogistics`.
                if (showOrders != null && showOrders.Count() > 0)
                {
                    AutoQuickLogistics autoQuickLogistics = new AutoQuickLogistics(showOrders.ToArray());
                    autoQuickLogistics.SelectedLogisticsedEvent += _msOrderBLL.SelectedLogistics;
                    autoQuickLogistics.ShowDialog();
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action<List<AliOrder>>(ShowQuickLogisticsMessage), orders);
            }
        }

        private void DownloadOrder_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadOrder);
            if (CheckIsSelectOrders())
            {
                // Uses the whole selection, archived orders included, and stops if
                // `GetManualDatas` returns null.
                var datas = GetManualDatas(GetSelectedItems());
                if (datas == null) return;

                _msOrderBLL.IsWaiting = true;
                _msOrderBLL.WaitMessage = Lang.DownloadOrderMessage;
                // `DownloadSelect` runs in the background, and `DownloadSelectCallback` replaces
                // the selection with the orders it returns.
                ThreadProxy.Execute(_msOrderBLL.DownloadSelect, datas, DownloadSelectCallback);
            }
        }

        private void DownloadSelectCallback(ThreadProxyCallbackResult result)
        {
            // The waiting state is cleared after either outcome.
            if (result.HasError) MessageBoxHelper.ShowMessage(result.Error.Message);
            else SetSelectedItems(result.Result as AliOrder[]);
            _msOrderBLL.IsWaiting = false;
        }


        /// <summary>
        /// 待发货时，只下载待发货订单
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void DownloadWaitSend_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadWaitDelivery);
            if (!_msOrderBLL.IsDownloading)
            {
                // Only orders waiting for shipment or waiting for stock-list confirmation are
                // downloaded, with no date range.
                AliOrderState[] aliOrderStatus = new AliOrderState[]{
                        AliOrderState.WAIT_SELLER_SEND_GOODS,//待发货订单
                        AliOrderState.SELECTION_CONFIRM_ORDER//待确认备货清单
                };

                //判断当前店铺模式是单店or多店
                if (JSON.GTA.BLL.GTASetting.Current.AliShopModelValue == JSON.GTA.BLL.AliShopModelType.Single)
                {
                    // In single-shop mode every shop is used without asking. In multi-shop mode
                    // the user must confirm the shop dialog with at least one shop selected. This
                    // handler always passes true for the logistics flag, while the two handlers
                    // below take it from `MSDownloadOrderSetting`.
                    this._msOrderBLL.DownloadShopOrder(_msOrderBLL.Shops, default(DateTime?), default(DateTime?), aliOrderStatus,
                       MSDownloadOrderSetting.Current.IsSyncMsgCount, true, MSDownloadOrderSetting.Current.IsInventory,
                        MSDownloadOrderSetting.Current.IsOrderRemark);
                }
                else //多店
                {
                    SelectMsShop selectShop = new SelectMsShop(_msOrderBLL.Shops, true);
                    if (selectShop.ShowDialog() == true && selectShop.SelectedShops.Length > 0)
                    {
                        this._msOrderBLL.DownloadShopOrder(selectShop.SelectedShops, default(DateTime?), default(DateTime?), aliOrderStatus,
                       MSDownloadOrderSetting.Current.IsSyncMsgCount, true, MSDownloadOrderSetting.Current.IsInventory,
                       MSDownloadOrderSetting.Current.IsOrderRemark);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }

        /// <summary>
        /// 监听订单不一致入库警告
        /// </summary>
        /// <param name="sender">动作触发对象</param>
        /// <param name="e">事件参数</param>
        public void OrderFailureDialog(object sender, EventArgs e)
        {
            // Passes the event sender to the failure dialog and shows it modally.
            OrderFailureDialog failureDialog = new OrderFailureDialog(sender);
            failureDialog.ShowDialog();
        }

        /// <summary>
        /// 待处理纠纷和冻结
        /// </summary>
        /// <param name="sender">动作触发对象</param>
        /// <param name="e">事件参数</param>
        private void DownloadIssueAndFrozen_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AllHazards);
            if (!_msOrderBLL.IsDownloading)
            {
                // Downloads orders in dispute or frozen, following the same single-shop and
                // multi-shop pattern as the waiting-for-shipment handler.
                AliOrderState[] aliOrderStatus = new AliOrderState[]{
                        AliOrderState.IN_ISSUE,//待处理纠纷
                        AliOrderState.IN_FROZEN//联系卖家
                };

                //判断当前店铺模式是单店or多店
                if (JSON.GTA.BLL.GTASetting.Current.AliShopModelValue == JSON.GTA.BLL.AliShopModelType.Single)
                {
                    this._msOrderBLL.DownloadShopOrder(_msOrderBLL.Shops, default(DateTime?), default(DateTime?), aliOrderStatus,
                       MSDownloadOrderSetting.Current.IsSyncMsgCount, MSDownloadOrderSetting.Current.IsLogistics, MSDownloadOrderSetting.Current.IsInventory,
                        MSDownloadOrderSetting.Current.IsOrderRemark);
                }
                else //多店
                {
                    SelectMsShop selectShop = new SelectMsShop(_msOrderBLL.Shops, true);
                    if (selectShop.ShowDialog() == true && selectShop.SelectedShops.Length > 0)
                    {
                        this._msOrderBLL.DownloadShopOrder(selectShop.SelectedShops, default(DateTime?), default(DateTime?), aliOrderStatus,
                       MSDownloadOrderSetting.Current.IsSyncMsgCount, MSDownloadOrderSetting.Current.IsLogistics, MSDownloadOrderSetting.Current.IsInventory,
                       MSDownloadOrderSetting.Current.IsOrderRemark);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }

        /// <summary>
        /// 全部除已发货和已完成
        /// </summary>
        /// <param name="sender">动作触发对象</param>
        /// <param name="e">事件参数</param>
        private void DownloadAllExSendOffAndFinish_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AllExSendAndFinished);
            if (!_msOrderBLL.IsDownloading)
            {
                // Covers eight states: partly shipped, waiting for buyer acceptance, cancelling,
                // waiting for shipment, stock confirmation, dispute, frozen and after-sale
                // processing. The shop choice follows the same single-shop and multi-shop rule as
                // above.
                AliOrderState[] aliOrderStatus = new AliOrderState[]{
                    AliOrderState.SELLER_PART_SEND_GOODS,//部分发货
                    AliOrderState.WAIT_BUYER_ACCEPT_GOODS,//已投递，部分已发货
                    AliOrderState.IN_CANCEL,//取消中
                    AliOrderState.WAIT_SELLER_SEND_GOODS,//待发货订单
                    AliOrderState.SELECTION_CONFIRM_ORDER,//待确认备货清单
                    AliOrderState.IN_ISSUE,//待处理纠纷
                    AliOrderState.IN_FROZEN,//联系卖家
                    AliOrderState.AFTER_SALE_PROCESSING//售后单处理中
                };

                //判断当前店铺模式是单店or多店
                if (JSON.GTA.BLL.GTASetting.Current.AliShopModelValue == JSON.GTA.BLL.AliShopModelType.Single)
                {
                    this._msOrderBLL.DownloadShopOrder(_msOrderBLL.Shops, default(DateTime?), default(DateTime?), aliOrderStatus,
                       MSDownloadOrderSetting.Current.IsSyncMsgCount, MSDownloadOrderSetting.Current.IsLogistics, MSDownloadOrderSetting.Current.IsInventory,
                        MSDownloadOrderSetting.Current.IsOrderRemark);
                }
                else //多店
                {
                    SelectMsShop selectShop = new SelectMsShop(_msOrderBLL.Shops, true);
                    if (selectShop.ShowDialog() == true && selectShop.SelectedShops.Length > 0)
                    {
                        this._msOrderBLL.DownloadShopOrder(selectShop.SelectedShops, default(DateTime?), default(DateTime?), aliOrderStatus,
                       MSDownloadOrderSetting.Current.IsSyncMsgCount, MSDownloadOrderSetting.Current.IsLogistics, MSDownloadOrderSetting.Current.IsInventory,
                       MSDownloadOrderSetting.Current.IsOrderRemark);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }
        #endregion
        #endregion
    }
}
