/*
 * Handles the toolbar and list events of the order management page. It searches orders, fetches
 * ids missing from the local store, clears filters, sorts the list and saves the sort choice to a
 * file, opens dialogs, and queues background work. Long jobs run through ThreadProxy or
 * TaskEngine. Most of them set _msOrderBLL.IsWaiting and WaitMessage before they start, and a
 * callback clears IsWaiting when they finish. The search and sort handlers share OrderSortIsAsc
 * and the combo selection. A column header click sets that selection to -1, which turns off
 * combo-based sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using FilterEventArgs = System.Windows.Data.FilterEventArgs;
using ComboBox = System.Windows.Controls.ComboBox;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class MSOrderManage : Page
    {
        /// <summary>
        /// Asks for scanner input and stores it as the search keyword with every separator turned
        /// into a comma. It does not run the search.
        /// </summary>
        private void SearchForScanAndInput_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_SearchForScanAndInput);
            string msg = string.Empty;
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref msg))
            {
                // "\r\n" is replaced before the single '\r' and '\n', so a Windows line break
                // becomes one comma instead of two. For example "1001\r\n1002 1003" becomes
                // "1001,1002,1003". Repeated separators still leave empty entries such as
                // "1001,,1002".
                _msOrderBLL.SearchValue.Keyword = msg.Replace("\r\n", ",").Replace('\r', ',').Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_OrderSearch);
            Search();
        }

        /// <summary>
        /// Runs the search and recounts the local results. If the search is by order id and the
        /// current shop's setting allows online search, it fetches the ids that were not found
        /// locally. Example: searched ids {1,2,3}, local ids {1,3}, so only 2 is sent to
        /// LoadOrDownloadTheOrders. RefreshCollection runs right after the fetch starts, so the
        /// list first shows only the local matches.
        /// </summary>
        private void Search()
        {
            if (this._msOrderBLL.SearchValue.Search())
            {
                // The ids returned by ReCount are the orders found locally. They are compared with
                // the requested ids below.
                List<Int64> orderIds = _msOrderBLL.ReCount();

                // 如果是按订单号搜索, 并且需要从网上抓取遗漏的订单
                if (this._msOrderBLL.SearchValue.SelectedOption is MSOrderBLL.SearchInfo.OrderIdSearchOption)
                {
                    MSOrderBLL.SearchInfo.OrderIdSearchOption value = (MSOrderBLL.SearchInfo.OrderIdSearchOption)this._msOrderBLL.SearchValue.SelectedOption;
                    // The cast assumes the current shop's Setting is an AliShopSetting.
                    if (value.OrderIds != null && value.OrderIds.Length > 0 && ((AliShopSetting)AppContext.CurrentShop.Setting).IsSearchOnlineOrder)
                    {
                        // 计算出本地不存在的订单
                        var loadOrderIds = value.OrderIds.Where(orderId => !orderIds.Contains(orderId)).ToArray();
                        if (loadOrderIds.Length > 0)
                        {
                            LoadOrDownloadTheOrders(loadOrderIds);
                        }
                    }
                }
                this.RefreshCollection();
            }
        }

        /// <summary>
        /// 加载(或下载)指定的订单
        /// </summary>
        /// <param name="orderIds">订单列表</param>
        private void LoadOrDownloadTheOrders(long[] orderIds)
        {
            // The waiting flag is set before the background call, and DownloadTheOrdersCallback
            // clears it. The ids are passed twice: once as the worker's argument and once as the
            // callback tag, so the callback can read them back.
            _msOrderBLL.IsWaiting = true;
            _msOrderBLL.WaitMessage = Lang.DownloadOrderMessage;

            ThreadProxy.Execute<long[], string>(_msOrderBLL.LoadOrDownloadTheOrders, orderIds, this.DownloadTheOrdersCallback, orderIds);
        }

        /// <summary>
        /// 同步订单(从网上)完成
        /// </summary>
        /// <param name="obj"></param>
        private void DownloadTheOrdersCallback(ThreadProxyCallbackResult obj)
        {
            // The worker's result is the message to show, and an empty result shows nothing. A
            // result that mentions archiving offers an action that opens the archive with the ids
            // joined by commas. Any other result is shown as a plain message.
            string result = (string)obj.Result;
            if (!result.IsEmpty())
            {
                if (result.Contains("归档"))
                {
                    long[] oids = obj.Tag as long[];
                    if (oids != null)
                    {
                        MessageBoxHelper.ShowMessage("同步指定订单完成", result.ToString(), new LockDetail(this.OpenArchive), string.Join(",", oids));
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("同步指定订单完成", result.ToString(), false);
                }
            }

            // Runs on every path that reaches the end, so the wait indicator is cleared whether or
            // not a message was shown.
            _msOrderBLL.IsWaiting = false;
        }

        private void ClearSearch_Click(object sender, RoutedEventArgs e)
        {
            // Resets the search values and the custom filter, and unselects each selected filter
            // item in every grid column. It then refreshes the view so the list matches the
            // cleared state.
            FunctionRecord.Current.Record(GtaFunctions.from_OrderClearSearchValues);
            _msOrderBLL.SearchValue.Reset();
            _msOrderBLL.SelectFilterItem = JSON.GTA.Ali.Entity.Filter.OrderFilter.Empty;
            foreach (var column in this.listView.gridView.Columns)
            {
                MultiFonctionGridViewColumn gridColumn = column as MultiFonctionGridViewColumn;
                if (gridColumn != null && gridColumn.FilterItems != null)
                {
                    foreach (var item in gridColumn.FilterItems)
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
            this.RefreshCollection();
        }

        private void selectSendOffAndFinish_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_SendOffAndFinish);
            // Indexes MonthItems[0], so the list must not be empty when this fires. The first
            // item's date is taken as lastDate before any more orders load.
            DateTime lastDate = this._msOrderBLL.MonthItems[0].GetDatetime;
            DateTimeSpan span = selectSendOffAndFinish.SelectedItem as DateTimeSpan;
            // Choosing the first span does not load anything. SetSendOffAndFinishControls selects
            // that span, so resetting the selector never starts a load. Any other span loads only
            // after the user confirms.
            if (span != null && span != this._msOrderBLL.MonthItems.FirstOrDefault() && MessageBoxHelper.Confirm(string.Format("确定加载的<B>{0}</B>，仅包括已发货和已完成(<Font Color='Red'>加载越多越占内存，导致电脑卡顿</Font>)？", span.Title)))
            {
                this.LoadMoreOrder(span, lastDate);
            }
        }

        private void SetSendOffAndFinishControls()
        {
            // The month span selector is shown only for the SendOff or Finish categories, and only
            // when there is at least one month item. A null MonthItems makes the check false, so
            // the selector stays collapsed.
            if (this._msOrderBLL.SelectedCategory.CategoryName == CategoryName.SendOff || this._msOrderBLL.SelectedCategory.CategoryName == CategoryName.Finish)
            {
                if (this._msOrderBLL.MonthItems?.Count > 0)
                {
                    sendOffAndFinish.Visibility = Visibility.Visible;
                    // Resets the selection to the first span, which the selection handler ignores.
                    selectSendOffAndFinish.SelectedItem = this._msOrderBLL.MonthItems.FirstOrDefault();
                }
                else
                {
                    sendOffAndFinish.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                sendOffAndFinish.Visibility = Visibility.Collapsed;
            }
        }

        private void DownloadSingle_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_DownloadSingle);
            ICommandSource ics = e.OriginalSource as ICommandSource;

            // The originating control's CommandParameter carries the order. Other parameter types
            // are ignored.
            if (ics.CommandParameter is AliOrder)
            {
                _msOrderBLL.DownloadSingle(ics.CommandParameter as AliOrder);
            }
        }

        private void LookAeAnouncement_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_LookAeAnouncement);
            new LookAeAnouncement() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void OrderChart_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_OrderChart);
            new OrderChart() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void OrderRemind_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_OrderRemind);
            // The reminder dialog is modal. The warning data below is recomputed only after it
            // closes.
            new OrderRemind(this.GetChoiceShop().ToArray(), this._msOrderBLL.AllWaitDeliveryOrders) { Owner = Window.GetWindow(this) }.ShowDialog();
            List<OnlineShop> tempChoiceShops = new List<OnlineShop>();
            // In single-shop mode only the first shop is used. Otherwise the shops chosen on the
            // page are used.
            if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
            {
                tempChoiceShops.Add(this._msOrderBLL.Shops[0]);
            }
            else
            {
                tempChoiceShops = GetChoiceShop();
            }
            if (tempChoiceShops != null && tempChoiceShops.Any())
            {
                // The limit starts as the largest WarnningFate among the shops; for example, shops
                // set to 2 and 5 give 5.
                int timeLimint = tempChoiceShops.Max(o =>
                {
                    return (int)(o.Setting as AliShopSetting).WarnningFate;
                });
                /*提前发货天数*/
                string day = SettingBLL.CreateInstance().GetSetting(SettingKeys.AliWarnningFate);
                if (!string.IsNullOrWhiteSpace(day))
                {
                    // A stored AliWarnningFate JSON setting overrides the shop maximum. When its
                    // "WarnningFate" value converts to no number, the limit becomes 0.
                    timeLimint = Newtonsoft.Json.Linq.JObject.Parse(day).Value<string>("WarnningFate").ToInt32().GetValueOrDefault();
                }

                // Starts GetOrderListInfos in the background with the shop list and the limit. No
                // callback is given.
                ThreadProxy.Execute<List<OnlineShop>, int, List<AliOrder>>(GetOrderListInfos, tempChoiceShops != null ? tempChoiceShops.ToList() : default(List<OnlineShop>), timeLimint, null);//开始线程获取报警数据
            }
            else
            {
                // With no shops, the one-delivery count is reset to 0.
                _msOrderBLL.OneDelivery = 0;
            }
        }
        /// <summary>
        /// 获取订单买家黑名单的举报次数
        /// </summary>
        private void BatchGetBlackList_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_GetOblisterCount);
            // Works only on selected orders that pass the archive check. A null from
            // GetManualDatas cancels the action.
            if (this.CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                var currentItems = GetSelectedItems();
                currentItems = GetManualDatas(currentItems);

                if (null == currentItems)
                {
                    return;
                }

                // The order array is wrapped in an object[] argument list for the queued task.
                TaskEngine.AddTask(new GTATask("获取订单买家黑名单举报次数", new Action<AliOrder[], GTATask>(this._msOrderBLL.BatchGetBuyerBlackListCount), true, false, new object[] { currentItems }));
            }
        }

        private void AddFilterManage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_AddFilterManage);
            OrderFilterManage frm = new OrderFilterManage(ShopType.Ali);//筛选按钮管理
            frm.ShowDialog();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // The filter list shows enabled filters for this shop type, plus the empty filter.
            OrderFilterModel filter = e.Item as OrderFilterModel;
            e.Accepted = filter.IsEnable && (filter.ShopType == ShopType.Ali || filter.IsEmpty);
        }

        private void FrequentlyShopsCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            OrderFilterModel filter = (OrderFilterModel)e.Item;
            // Quick buttons also need IsOftened. The direct cast means every item must be an
            // OrderFilterModel.
            e.Accepted = filter.ShopType == ShopType.Ali && filter.IsOftened && filter.IsEnable;
        }

        private void QuickButton_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.from_ClickQuickFilter);
            // The button's Tag holds a filter model. Matching by Id rather than by reference
            // selects the item that customFilter itself holds.
            OrderFilterModel model = ((Button)sender).Tag as OrderFilterModel;
            foreach (OrderFilterModel filter in this.customFilter.Items)
            {
                if (filter.Id == model.Id)
                {
                    customFilter.SelectedItem = filter;
                    break;
                }
            }
        }

        private void RecreatePackageCodeRemove_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // Runs on NotArchiveOrder rather than the whole selection. DefaultCallback handles
                // the result.
                ThreadProxy.Execute<AliOrder[]>(this._msOrderBLL.RecreatePackageCode, this.NotArchiveOrder, DefaultCallback);
            }
            else
            {
                // Also shown when the selection fails the archive check.
                MessageBoxHelper.ShowMessage("请选择要操作的项");
            }
        }

        private void BatchExportLocalNote_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectOrders())
            {
                var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                var dialogResult = folderDialog.ShowDialog();
                // Both OK and Yes from the folder dialog count as confirmation.
                if (dialogResult == System.Windows.Forms.DialogResult.OK || dialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    // Exports the selected orders' local notes in the background to the chosen
                    // folder.
                    ThreadProxy.Execute<AliOrder[], string>(this._msOrderBLL.BatchExportLocalNote, this.GetSelectedItems(), folderDialog.SelectedPath, DefaultCallRemarkback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要操作的项");
            }
        }

        private void DefaultCallRemarkback(ThreadProxyCallbackResult result)
        {
            // Clears the wait indicator first, then shows either the error message or the success
            // text.
            this._msOrderBLL.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("下载成功!");
        }

        private void SearchProduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The product type and the sort index are saved only once the list has an items
            // source. The search then runs in every case.
            if (this.listView?.ItemsSource != null)
            {
                this.SaveSelectProductType(new List<string>() {
                    ((int)this._msOrderBLL.SearchValue.SelectProductType).ToString(),
                    this.cmbSelectProducsType.SelectedIndex.ToString()});
            }

            this.Search();
        }

        private void cmbSelectProducsType_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Every click of the sort combo toggles the direction and swaps the icon before
            // sorting.
            var cmbSelectProducsType = this.cmbSelectProducsType as ComboBox;

            if (this.listView?.ItemsSource != null)
            {
                this.SaveSelectProductType(new List<string>() {
                    ((int)this._msOrderBLL.SearchValue.SelectProductType).ToString(),
                    cmbSelectProducsType.SelectedIndex.ToString()});
            }

            // OrderSort sorts ascending while OrderSortIsAsc is false. So when the flag turns
            // false the "Asc" image is shown, and the icon matches the order applied.
            if (OrderSortIsAsc)
            {
                OrderSortIsAsc = false;
                this.timeAsc.Source = (ImageSource)FindResource("Images_Other_Asc");
            }
            else
            {
                OrderSortIsAsc = true;
                this.timeAsc.Source = (ImageSource)FindResource("Images_Other_Desc");
            }
            this.OrderSort(cmbSelectProducsType);
        }

        /// <summary>
        /// 设定订单排序
        /// </summary>
        /// <param name="cmb"></param>
        private void OrderSort(ComboBox cmb)
        {
            // Index 0 sorts by product, 1 by SKU and 2 by time. Any other index does nothing,
            // including the -1 set by a column header click.
            if (cmb.SelectedIndex == 0)
            {
                if (!OrderSortIsAsc)
                {
                    this.ProSort(ListSortDirection.Ascending);
                }
                else
                {
                    this.ProSort(ListSortDirection.Descending);
                }
            }
            else if (cmb.SelectedIndex == 1)
            {
                if (!OrderSortIsAsc)
                {
                    this.SkuSort(ListSortDirection.Ascending);
                }
                else
                {
                    this.SkuSort(ListSortDirection.Descending);
                }
            }
            else if (cmb.SelectedIndex == 2)
            {
                if (!OrderSortIsAsc)
                {
                    this.TimeSort(ListSortDirection.Ascending);
                }
                else
                {
                    this.TimeSort(ListSortDirection.Descending);
                }
            }
        }
        /// <summary>
        /// SKU方式排序
        /// </summary>
        /// <param name="sortDirection"></param>
        private void SkuSort(ListSortDirection sortDirection)
        {
            // Column sort arrows are cleared so the headers do not suggest a different order.
            this.ClearColumnsSort();
            List<AliOrder> currentItems = this.listView.ItemsSource?.Cast<AliOrder>().ToList();
            // With an empty or missing items source, the current sort is left unchanged.
            if (currentItems != null && currentItems.Any())
            {
                currentItems.OrderBy(o =>
                {
                    return Convert.ToInt32(o.OrderProductQuantity);
                });
                this.listView.listView.Items.SortDescriptions.Clear();
                // "Stick" descending always comes first, so pinned orders stay on top whatever the
                // direction. The later keys break ties in order.
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("Stick", ListSortDirection.Descending));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("StoreCodes", sortDirection));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("OrderProductQuantity", sortDirection));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("OrderBeginDate", sortDirection));
            }
        }
        /// <summary>
        /// 商品编码方式排序
        /// </summary>
        /// <param name="sortDirection"></param>
        private void ProSort(ListSortDirection sortDirection)
        {
            // Product sort reaches into the first product through property paths. An empty list
            // leaves both the column arrows and the sort unchanged.
            List<AliOrder> currentItems = this.listView.ItemsSource?.Cast<AliOrder>().ToList();
            if (currentItems != null && currentItems.Any())
            {
                this.ClearColumnsSort();
                currentItems.OrderBy(o =>
                {
                    return Convert.ToInt32(o.OrderProductQuantity);
                });
                this.listView.listView.Items.SortDescriptions.Clear();
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("Stick", ListSortDirection.Descending));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("FirstOrderProduct.ProductID", sortDirection));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("FirstOrderProduct.SkuDisplayText", sortDirection));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("OrderProductQuantity", sortDirection));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("OrderBeginDate", sortDirection));
            }
        }
        /// <summary>
        /// 时间方式排序
        /// </summary>
        /// <param name="sortDirection"></param>
        private void TimeSort(ListSortDirection sortDirection)
        {
            // Time sort keeps pinned orders first, then orders by OrderBeginDate.
            List<AliOrder> currentItems = (this.listView.ItemsSource as IEnumerable)?.Cast<AliOrder>().ToList();
            if (currentItems != null && currentItems.Any())
            {
                this.ClearColumnsSort();
                currentItems.OrderBy(o =>
                {
                    return Convert.ToInt32(o.OrderProductQuantity);
                });
                this.listView.listView.Items.SortDescriptions.Clear();
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("Stick", ListSortDirection.Descending));
                this.listView.listView.Items.SortDescriptions.Add(new SortDescription("OrderBeginDate", sortDirection));
            }
        }

        private void SelectOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the mouse-up handler, this saves and re-sorts without toggling the direction.
            var selectOrder = (ComboBox)sender;

            if (this.listView?.ItemsSource != null)
            {
                this.SaveSelectProductType(new List<string>() {
                    ((int)this._msOrderBLL.SearchValue.SelectProductType).ToString(),
                    selectOrder.SelectedIndex.ToString()});
            }

            this.OrderSort(selectOrder);
        }

        /// <summary>
        /// 保存选择商品类型
        /// </summary>
        private void SaveSelectProductType(List<string> lst)
        {
            try
            {
                // Writes one value per line: first the numeric SelectProductType, then the sort
                // index. A write failure is shown as a message instead of being thrown.
                File.WriteAllLines(selectProducsTypeConfig, lst?.ToArray());
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets SortDirection to null on every multi-function column so no header shows a sort
        /// arrow.
        /// </summary>
        private void ClearColumnsSort()
        {
            if (this.listView.gridView != null && this.listView.gridView.Columns != null)
            {
                foreach (var column in this.listView.gridView.Columns)
                {
                    MultiFonctionGridViewColumn gridColumn = column as MultiFonctionGridViewColumn;
                    if (gridColumn != null)
                    {
                        gridColumn.SortDirection = null;
                    }
                }
            }
        }

        private void listView_ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            // Clears the sort combo so OrderSort does nothing until a sort option is chosen again.
            this.cmbSelectProducsType.SelectedIndex = -1;
        }

        /// <summary>
        /// 工作台菜鸟云打印按钮
        /// </summary>
        private void CaiNiaoPrintLabels_Click(object sender, RoutedEventArgs e)
        {
            // Starts cloud printing in the background. SrartPrintCallBack receives the result.
            this._msOrderBLL.IsWaiting = true;
            this._msOrderBLL.WaitMessage = "正在启动云打印...";
            ThreadProxy.Execute<bool>(CaiNiaoBLL.CreateInstance().StartCNPrint, SrartPrintCallBack);
        }

        // 菜鸟标记
        private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // sender is expected to be the mark array. Each result string holds an order id in
                // its first comma field, for example "123,x" gives 123.
                MemberMark[] MemberMarks = sender as MemberMark[];
                string[] result = e.Result as string[];
                if (result?.Any() == true)
                {
                    // Runs on the dispatcher because it sets the waiting state and starts a
                    // background call from the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Ids with no local order are dropped, and only the orders found are
                        // marked.
                        var orderIds = result
                            .Select((string orderId) => _msOrderBLL.GetOrderForLocal(orderId.Split(',')[0].ToInt64()))
                            .Where((AliOrder order) => order != null)
                            .ToArray();

                        _msOrderBLL.IsWaiting = true;
                        _msOrderBLL.WaitMessage = lang.WaitingUpdateMarkMessage;

                        // The worker returns the AddMark result together with the orders, so
                        // UpdateMarksCallback gets both.
                        ThreadProxy.Execute<AliOrder[], MemberMark[], object[]>((AliOrder[] items, MemberMark[] marks) => new object[] { this._msOrderBLL.AddMark(items, marks), items, }, orderIds, MemberMarks, UpdateMarksCallback);
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception here is shown to the user instead of escaping the completion
                // event.
                MessageBoxHelper.ShowMessage(ex);
            }
        }

    }
}
