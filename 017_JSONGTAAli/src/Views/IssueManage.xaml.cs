/*
 * Code-behind for the dispute (issue) management view. The constructor builds the view model,
 * starts loading the issue list on a worker thread, picks an order BLL by shop mode and registers
 * keyboard shortcuts, whose presses come back through Current_KeyHookSpecialEvent. Button handlers
 * check the list selection, set the view model's waiting state and hand the work to ThreadProxy,
 * and their callbacks clear that state or open a follow-up window. Which rows are visible is
 * decided per item by the view model in listView_Filter, and changes to the category, filter item
 * or search re-run that predicate through RefreshCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 纠纷处理界面
    /// </summary>
    public partial class IssueManage
    {
        /// <summary>
        /// Single view model instance, also used as DataContext; every handler below reads and
        /// writes state through it.
        /// </summary>
        private readonly IssueManageViewModels _viewModel;

        public IssueManage()
        {
            InitializeComponent();
            // The DataContext is assigned before initialize runs, so the bindings and the loading
            // callback share the same instance.
            DataContext = _viewModel = IssueManageViewModels.CreateInstance();
            // Returns at once; the issue list arrives later through EndInitialize in the worker
            // callback.
            initialize();
            //物流类型 => 自仓
            if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
            {
                // In single-shop mode the order BLL is bound to the current shop, otherwise it is
                // created with no shop. It is only read by AliTrackingCallback.
                _msOrderBLL = MSOrderBLL.CreateInstance(AppContext.CurrentShop, null);
            }
            else
            {
                _msOrderBLL = MSOrderBLL.CreateInstance(null, null);
            }
            _viewModel.SelectCategoryChanged +=new EventHandler<JSON.GTA.ComponentModel.ChangedEventArgs<JSON.GTA.Ali.ViewModels.IssueManageViewModels.IssueCategory>>(_viewModel_SelectCategoryChanged);
            _viewModel.FilterItemChange += new EventHandler(_viewModel_FilterItemChange);
            // Called once directly so the tool buttons match the initial category before any
            // change event fires.
            SelectedCategoryChanged();
            
            //添加快捷键
            KeyHookBLL.Current.Addkey(GTAWindowTab.Dispute, "Categoryleft", "纠纷状态向左", "Category+");
            KeyHookBLL.Current.Addkey(GTAWindowTab.Dispute, "CategoryRight", "纠纷状态向右", "Category-");
            // Each category registers itself as the sender, so its shortcut can select it
            // directly.
            foreach (var c in _viewModel.Categories)
                KeyHookBLL.Current.Addkey(GTAWindowTab.Dispute, c, "切换纠纷状态->" + c.Title, "Category" + c.CategoryName.ToString());

            foreach (IssueFilter filter in _viewModel.filterBll.Filters)
            {
                // Empty filters get no shortcut.
                if (!filter.IsEmpty)
                    KeyHookBLL.Current.Addkey(GTAWindowTab.Dispute, filter, "自定义快捷搜索->" + filter.FilterName, filter.Id.ToString());
            }

            KeyHookBLL.Current.KeyHookSpecialEvent += new KeyHookBLL.KeyHookEventHandler(Current_KeyHookSpecialEvent);
        }
        private void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, System.Windows.Input.KeyEventArgs e)
        {
            // Mark items are handled first; items of Value type send their Value to the other
            // OnMark overload, all other types use the MarkItem overload.
            var mk = sender.Sender as MarkItem;
            if (mk != null)
            {
                if (mk.Type == MarkItemType.Value)
                    OnMark(mk.Value);
                else
                    OnMark(mk);
            }

            // The mark branch above does not return, so the sender is still checked against
            // filters, categories and the two direction keys.
            if (sender.Sender is JSON.GTA.Ali.Entity.IssueFilter)
            {
                _viewModel.SelectFilterItem = sender.Sender as JSON.GTA.Ali.Entity.IssueFilter;
            }
            else if (sender.Sender is IssueManageViewModels.IssueCategory)
            {
                _viewModel.SelectedCategory = sender.Sender as IssueManageViewModels.IssueCategory;
            }
            else if (sender.Sender.Equals("Categoryleft"))
            {
                int selindex = _viewModel.Categories.IndexOf(_viewModel.SelectedCategory);
                // Moving left from the first category wraps to the last: with 5 categories, index
                // 0 selects index 4.
                if (selindex == 0)
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[_viewModel.Categories.Length - 1];
                }
                else
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[selindex - 1];
                }
            }
            else if (sender.Sender.Equals("CategoryRight"))
            {
                int selindex = _viewModel.Categories.IndexOf(_viewModel.SelectedCategory);
                // Moving right from the last category wraps to the first: with 5 categories, index
                // 4 selects index 0.
                if (selindex == _viewModel.Categories.Length - 1)
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[0];
                }
                else
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[selindex + 1];
                }
            }
        }
        void _viewModel_FilterItemChange(object sender, EventArgs e)
        {
            RefreshCollection();
        }

        #region IssueFilter

        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CreateOrEditIssueFiltrate);
            // Passing null opens the dialog for a new filter; its result is not read here.
            IssueFilterManager manager = new IssueFilterManager(null);
            manager.ShowDialog();
        }

        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.EditIssueFiltrate);
            var item = ((Hyperlink)sender).Tag as IssueFilter;
            if (item != null)
            {
                // The filter is taken from the clicked hyperlink's Tag, and nothing happens when
                // the Tag holds no IssueFilter.
                IssueFilterManager manager = new IssueFilterManager(item);
                manager.ShowDialog();
            }
        }
        #endregion

        #region 事件

        private void initialize()
        {
            // BeginInitialize runs on a worker thread. EndInitialize is called on both paths, with
            // null after an error, so the view model always gets its end call.
            ThreadProxy.Execute(_viewModel.BeginInitialize,
                p =>
                {
                    if (p.HasError)
                    {
                        MessageBoxHelper.ShowDialogMessage(string.Format(Lang.InitializingIssueMessageFormat, p.Error),
                                                           null);
                        _viewModel.EndInitialize(null);
                    }
                    else
                        _viewModel.EndInitialize(p.Result as AliIssueInfo[]);
                }, null);
        }

        /// <summary>
        /// 更改当前的状态事件接口
        /// </summary>
        private void _viewModel_SelectCategoryChanged(object sender, global::JSON.GTA.ComponentModel.ChangedEventArgs<IssueManageViewModels.IssueCategory> e)
        {
            SelectedCategoryChanged();
        }

        private void SelectedCategoryChanged()
        {
            // When called off the UI thread, the method re-runs itself through Dispatcher.Invoke,
            // which blocks until the UI thread has finished it.
            if (Application.Current.IsUIThread())
            {
                if (_viewModel.SelectedCategory != null)
                {
                    foreach (ToolButton tool in toolList.Tools)
                    {
                        // The tool's Tag is upper-cased and searched for the category name, and
                        // untagged tools are always enabled. Example: a Tag of "open,closed"
                        // becomes "OPEN,CLOSED" and enables the tool when the category name is
                        // OPEN. The name itself is not upper-cased, so only an upper-case name can
                        // match a tagged tool.
                        if (tool.Tag == null || tool.Tag.ToString().ToUpper().IndexOf(_viewModel.SelectedCategory.CategoryName.ToString()) != -1)
                            tool.IsEnabled = true;
                        else
                            tool.IsEnabled = false;
                    }
                    RefreshCollection();
                }
            }
            else
                Application.Current.Dispatcher.Invoke(new Action(SelectedCategoryChanged));
        }

        private void RefreshCollection()
        {
            // The refresh is skipped until the control reports IsInitialized.
            if (this.IsInitialized)
                listView.Refresh();
        }

        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            // Each refresh of the list calls this once per item, and the view model's Filter alone
            // decides whether the row is shown.
            e.Accepted = _viewModel.Filter(e.Item);
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void DownloadAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueAllDownload);
            SelectShop select = new SelectShop(_viewModel);
            // ShowDialog returns a nullable bool, so both false and null count as cancel.
            var IsOk = select.ShowDialog();
            if (IsOk == true)
            {
                // The shop choice and status array picked in the dialog go straight to the view
                // model's download.
                _viewModel.Dowmload(select.SetShop, select.IssueStatusArray);
            }
        }

        private bool CheckIsSelect()
        {
            // Shows a message and returns false when nothing is selected; every caller then does
            // nothing.
            if (!listView.IsSelected)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 刷新选择的列表
        /// </summary>
        private void DownLoadSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueSelectDownload);
            if (CheckIsSelect())
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = lang.DownloadSelectIssue;
                // The selection is copied into an array on the UI thread before it is handed to
                // the worker.
                ThreadProxy.Execute(_viewModel.DownloadSelect, listView.SelectedItems.Cast<AliIssueInfo>().ToArray(),
                                              DefaultCallBack, null);
            }
        }
        /// <summary>
        /// Shared completion for selected download, delete and export. It ignores a null result,
        /// clears the waiting state and then shows any error message.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result != null)
            {
                _viewModel.IsWaiting = false;
                _viewModel.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
        }

        #region 搜索
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueSearch);
            // Counts are recomputed and the list refreshed only when Search() returns true.
            if (_viewModel.SearchValue.Search())
            {
                _viewModel.ReCount();
                RefreshCollection();
            }
        }

        private void ResetSearch_Click(object sender, RoutedEventArgs args)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueResetSearch);
            ResetSearch();
        }
        /// <summary>
        /// Clears the search value, selects the first saved filter (null when there are none) and
        /// unticks every column filter item. Recount and refresh come last so the list reflects all
        /// of the cleared state at once.
        /// </summary>
        private void ResetSearch()
        {
            _viewModel.SearchValue.Reset();
            _viewModel.SelectFilterItem = _viewModel.filterBll.Filters.FirstOrDefault();
            foreach (GridViewColumn gClumn in this.listView.gridView.Columns)
            {
                // Only MultiFonctionGridViewColumn columns carry filter items; other columns are
                // skipped.
                MultiFonctionGridViewColumn column = gClumn as MultiFonctionGridViewColumn;
                if (column != null && column.FilterItems != null)
                {
                    foreach (FilterItem item in column.FilterItems)
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
            _viewModel.ReCount();
            RefreshCollection();
        }

        private void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key triggers a search, so typing alone does not re-filter the list.
            if (e.Key == Key.Return)
                search();
        }

        void search()
        {
            if (_viewModel.SearchValue.Search())
            {
                _viewModel.ReCount();
                RefreshCollection();
            }
        }

        private void Search_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            search();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            //当输入文本清空后，提交一次查询操作
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
                search();
        }
        #endregion
        /// <summary>
        /// 主动接受纠纷
        /// </summary>
        private void AcceptIssue_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // The batch dialog receives the current selection array.
                IssueBatchAgree batch = new IssueBatchAgree(GetSelectedItems());
                batch.ShowDialog();
            }
        }

        /// <summary>
        /// 买家确认收货
        /// </summary>
        private void Delivery_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxHelper.ShowMessage("由于速卖通对纠纷管理API进行改版，导致暂时不可用，技术正在紧急开发中，请期待...");
        }

        /// <summary>
        /// 客户端删除问题
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueDelete);
            if (CheckIsSelect() && MessageBoxHelper.Confirm("确定删除选中纠纷订单？"))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = Lang.DeleteIssueInfoing;
                // DeleteIssues runs on a worker thread and DefaultCallBack clears the waiting
                // message.
                ThreadProxy.Execute(_viewModel.DeleteIssues, GetSelectedItems(),
                                           DefaultCallBack, null);
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        private void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueExportExcel);
            if (CheckIsSelect())
            {
                SaveFileDialog excel = new SaveFileDialog();
                excel.Title = "打开文件";
                excel.Filter = "文件（.xlsx）|*.xlsx|所有文件|*.*";
                // GetValueOrDefault treats a null dialog result as cancel.
                if (excel.ShowDialog().GetValueOrDefault())
                {
                    _viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = "正在导出....";
                    // The export receives the selected issues and the chosen path. The "All files"
                    // filter lets the user pick a name without .xlsx.
                    ThreadProxy.Execute(_viewModel.ImportIssueData, GetSelectedItems(), excel.FileName, DefaultCallBack, null);
                }
            }
        }

        /// <summary>
        /// 追踪信息
        /// </summary>
        private void Tracking_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                FunctionRecord.Current.Record(GtaFunctions.IssueOrderTrack);
                // GetAliOrders runs on a worker thread, and AliTrackingCallback opens the tracking
                // window with its result.
                ThreadProxy.Execute(GetAliOrders, GetSelectedItems(), AliTrackingCallback, null);
            }
        }

        private MSOrderBLL _msOrderBLL;

        void AliTrackingCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // On error a message is shown and no tracking window opens.
                MessageBoxHelper.ShowMessage(obj.Error);
                return;
            }
            // Cast with as, so a result of another type reaches the tracking view as null.
            var aliorders = obj.Result as AliOrder[];

            MSCaiNiaoTrackLogistics view = new MSCaiNiaoTrackLogistics(_msOrderBLL, aliorders);
            view.Show();
        }

        /// <summary>
        /// Collects one order per distinct OrderID. Example: issues for orders 1001, 1001 and 1002
        /// trigger two detail lookups and return two orders. Lookups that return null are left out,
        /// and duplicates are found by a linear scan of the list built so far.
        /// </summary>
        private AliOrder[] GetAliOrders(AliIssueInfo[] aliIssue)
        {
            IList<AliOrder> orders = new List<AliOrder>();
            foreach (var issueInfo in aliIssue)
            {
                if (orders.FirstOrDefault(o => o.OrderID == issueInfo.OrderID) == null)
                {
                    var issueOrder = _viewModel._issueBll.GetIssueOrderDetail(issueInfo.CurrentShop, issueInfo.OrderID);
                    if (issueOrder != null)
                        orders.Add(issueOrder);
                }
            }
            return orders.ToArray();
        }

        /// <summary>
        /// 获取操作的Issue数据
        /// </summary>
        AliIssueInfo[] GetSelectedItems()
        {
            // Returns the list control's selection as it stands at call time.
            return listView.SelectedItems;
        }

        private void ScanningGunInput_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueScanInput);
            string txt = string.Empty;
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref txt))
            {
                // Turns scanner input into a comma-separated keyword, replacing "\r\n" first so
                // each line break becomes a single comma. Example: "A1 B2\r\nC3" becomes
                // "A1,B2,C3". Consecutive separators are not merged, so "A  B" becomes "A,,B".
                _viewModel.SearchValue.Keyword = txt.Replace("\r\n", ",")
                    .Replace('\r', ',')
                    .Replace('\n', ',')
                    .Replace('\t', ',')
                    .Replace(' ', ',');
            }
        }

        #region 打标签

        private void IssueMarks_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.IssueMark);
            // The mark comes from the Tag of the element the click started on (OriginalSource),
            // not from the handler's sender.
            var mark = ((FrameworkElement)e.OriginalSource).Tag as MarkItem;
            OnMark(mark);
        }

        private void OnMark(MarkItem mark)
        {
            // Edit opens the mark editor and returns without needing a selection.
            if (mark.Type == MarkItemType.Edit)
            {
                MarkView.ShowDialog(Window.GetWindow(this), MarkType.Normal);
                return;
            }
            if (CheckIsSelect())
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = lang.WaitingUpdateMarkMessage;

                // The worker returns the BLL result together with the items it worked on. Types
                // other than Mark, Cancel and CancelAll return false and call no BLL method.
                ThreadProxy.Execute((_items, _mark) =>
                {
                    switch (_mark.Type)
                    {
                        case MarkItemType.Mark:
                            // Mark and Cancel act on the parent item's Value; AddMark takes it
                            // wrapped in a one-element array.
                            return new object[] { _viewModel._issueBll.AddMark(_items, new[] { _mark.Parent.Value }), _items };
                        case MarkItemType.Cancel:
                            return new object[] { _viewModel._issueBll.RemoveMark(_items, _mark.Parent.Value), _items };
                        case MarkItemType.CancelAll:
                            return new object[] { _viewModel._issueBll.RemoveAllMark(_items), _items };
                        default:
                            return new object[] { false, _items };
                    }
                }, GetSelectedItems(), mark, UpdateMarksCallback);
            }
        }

        /// <summary>
        /// Overload for a MemberMark value, reached from a Value-type mark shortcut; the whole
        /// change is passed to ModifyMark.
        /// </summary>
        private void OnMark(MemberMark mark)
        {
            if (CheckIsSelect())
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = lang.WaitingUpdateMarkMessage;

                ThreadProxy.Execute((_items, _mark) =>
                {
                    return new object[] { _viewModel._issueBll.ModifyMark(_items, _mark), _items };
                }, GetSelectedItems(), mark, UpdateMarksCallback);
            }
        }

        void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            // On error the message is shown and the method returns before IsWaiting is set to
            // false.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            _viewModel.IsWaiting = false;
        }
        #endregion

        #region 拒绝纠纷
        private void Refused_Click(object sender, RoutedEventArgs e)
        {
            var item = GetSelectedItems();
            // This handler checks the selection itself instead of calling CheckIsSelect, so it
            // shows its own message text when nothing is selected.
            if (item != null && item.Any())
            {
                var view = new Issue.IssueBatchRefused(item);
                view.ShowDialog();
            }
            else
                MessageBoxHelper.ShowMessage("请勾选选中项!");

        }
        #endregion
        #endregion
    }
}
