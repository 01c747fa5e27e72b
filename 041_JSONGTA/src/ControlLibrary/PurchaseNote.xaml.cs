/*
 * Backs a WPF window that lists purchase orders from the inventory API and lets the user page,
 * sort, filter, complete, cancel, continue, re-purchase, import, export and print them. The nested
 * view model holds the query state, and changing the page, page size, sort field, sort direction
 * or a non-null saved filter starts ThreadProxy.Execute(LoadData, LoadCallBack), which fetches one
 * page off the UI thread and replaces Datas on return. Choosing a status instead raises
 * OnStatusChange, and the window's handler sets which action buttons are visible before it
 * reloads. Save, Continue and Again send the selected orders one at a time on a BackgroundWorker,
 * put each accepted order back into Datas by SeqId, and then reload. Page size and the
 * cost-overwrite choice are kept in small setting files and read back when the view model is
 * built.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Text.RegularExpressions;
using JSON.GTA.Utilities;
using System.IO;
using JSON.GTA.Excel;
using System.Linq;
using JSON.GTA.ControlLibrary.Print;
using System.Reflection;
using ContractHelper = JSON.Veltarix.API.Contract.ContractHelper;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// PutchaseNote.xaml 的交互逻辑
    /// </summary>
    public partial class PurchaseNote : BaseWindow
    {
        /// <summary>
        /// Sort fields offered to the user. LoadData matches the selected Display name back to a
        /// member and sends the member name itself ("UpdateTime", "Sku" or "seqId") as the sort
        /// field, so renaming a member changes what the server receives.
        /// </summary>
        public enum OrderByName
        {
            [Display(Name = @"修改时间")]
            UpdateTime,
            [Display(Name = @"商品编码")]
            Sku,
            [Display(Name = @"采购编号")]
            seqId,
        }

        /// <summary>
        /// Sort directions. As with OrderByName, the member name ("desc" or "asc") is what LoadData
        /// sends, and the Display name is only used to match the selection.
        /// </summary>
        public enum OrderByType
        {
            [Display(Name="降序")]
            desc,
            [Display(Name="升序")]
            asc,
        }

        /// <summary>
        /// View model bound by the window. It owns the paging, sort, filter and status state and
        /// the busy flags, and it runs every API call either through ThreadProxy or through its
        /// BackgroundWorker.
        /// </summary>
        class ViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// 导入时是否覆盖采购单单价之前采购成本
            /// </summary>
            private CoverUnitCostType _isCoverUnitCost;

            /// <summary>
            /// Worker shared by Save, Continue and Again. Each of those calls creates a new one
            /// here, and the shared completion handler unhooks, disposes and clears it.
            /// </summary>
            private BackgroundWorker _backgroundWorker;

            /// <summary>
            /// The setting reads write the backing fields directly, so building the view model does
            /// not save them back or start a load. The API client and BLL must be in place before
            /// UpdateFilters, because that call uses the BLL.
            /// </summary>
            public ViewModels()
            {
                GetPageSize();
                GetCoverUnitCost();
                _api = ApiClient.GetInventoryClient();
                bll = InventoryBLL.EnsureInstance();
                // Fills Filters and selects the first entry without going through the SelectFilter
                // setter, so building the view model starts no load.
                this.UpdateFilters();
            }

            /// <summary>
            /// Completion handler for every LoadData run. An error shows its message, and a Result
            /// that is not an order array (a null result included) leaves Datas as it was. In every
            /// case the busy flag is cleared, and this is the step that ends the wait started by
            /// the callers.
            /// </summary>
            public void LoadCallBack(ThreadProxyCallbackResult result)
            {
                if (result != null)
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    else
                    {
                        // The whole collection is replaced rather than edited, so the list binding
                        // sees a single Datas change per load.
                        InvertoryPurchaseOrder[] datas = result.Result as InvertoryPurchaseOrder[];
                        if (datas != null)
                            Datas = new ObservableCollection<InvertoryPurchaseOrder>(datas);
                    }
                IsWaiting = false;
            }

            #region INotifyPropertyChanged set

            /// <summary>
            /// The event uses an explicit delegate field so the NonSerialized attribute can be put
            /// on it. Serializing the view model then skips its subscribers.
            /// </summary>
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                // The handler is copied to a local first, so a subscriber removed between the null
                // check and the call cannot cause a null invocation.
                var handler = _propertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion INotifyPropertyChanged

            /// <summary>
            /// Inventory API client used for paging, import and every per-order update.
            /// </summary>
            private readonly IInventory _api;

            private ObservableCollection<InvertoryPurchaseOrder> _datas;

            /// <summary>
            /// 主数据
            /// </summary>
            public ObservableCollection<InvertoryPurchaseOrder> Datas
            {
                get { return _datas; }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            private bool _isWaiting;
            /// <summary>
            /// 是否等待中
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            private string _waitMessage;
            /// <summary>
            /// 等待提示信息
            /// </summary>
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>
            /// Business layer used for saved filter lists and Excel export.
            /// </summary>
            private InventoryBLL bll { get; set; }

            /// <summary>
            /// 加载采购单
            /// </summary>
            /// <returns></returns>
            public InvertoryPurchaseOrder[] LoadData()
            {
                // Runs on a ThreadProxy worker. It sets the wait state, turns the selected display
                // strings back into query values and returns one page of orders.
                IsWaiting = true;
                WaitMessage = lang.Loading;
                // Matches the selected status text against each status's Display name. When
                // nothing matches, as with a null selection, status ends as null and the query has
                // no status filter. For example, if the selected text equals the Display name of
                // InPurchase, the loop stops with that value.
                InvertoryPurchaseOrderStatus? status = null;
                foreach (var s in Enum.GetNames(typeof(InvertoryPurchaseOrderStatus)))
                {
                    status = (InvertoryPurchaseOrderStatus)Enum.Parse(typeof(InvertoryPurchaseOrderStatus), s);
                    if (DisplayHelper.GetDisplayName(status) == SelectedStatus)
                        break;
                    else
                        status = null;
                }
                // If the selected text matches no Display name, sorting falls back to "UpdateTime"
                // and, below, to "desc", which are the same defaults the selection fields start
                // with.
                string orderByName = "UpdateTime";
                foreach (var name in Enum.GetNames(typeof(OrderByName)))
                    if (DisplayHelper.GetDisplayName((OrderByName)Enum.Parse(typeof(OrderByName), name)) == SelectedOrderByName)
                    {
                        orderByName = name;
                        break;
                    }
                var orderByType = "desc";
                foreach (var name in Enum.GetNames(typeof(OrderByType)))
                    if (DisplayHelper.GetDisplayName((OrderByType)Enum.Parse(typeof(OrderByType), name)) == SelectedOrderByType)
                    {
                        orderByType = name;
                        break;
                    }

                // The query combines the paging values, the status, the free-text FilterValue, the
                // sort pair and the saved filter that is currently selected.
                ListResult<InvertoryPurchaseOrder> result = _api.GetInvertoryPurchaseOrder(PageIndex, PageSize, new InvertoryPurchaseOrderCondition()
                {
                    Status = status,
                    FilterName = this.FilterValue,
                    OrderByName = orderByName,
                    OrderByType = orderByType,
                    Filter = this.SelectFilter
                });

                // A server count of 0 (no matches) is shown as 1 page, so the pager never reads as
                // zero pages.
                PageCount = result.PageCount == 0 ? 1 : result.PageCount;
                // A null Items list becomes an empty array, so LoadCallBack still replaces Datas
                // and clears old rows.
                return result.Items ?? new InvertoryPurchaseOrder[0];
            }

            private int _pageindex = 1;
            /// <summary>
            /// 当前页
            /// </summary>
            public int PageIndex
            {
                get { return _pageindex; }
                set
                {
                    // Only real changes are handled. Setting the same page again neither notifies
                    // nor reloads, and btnSearch_Click depends on this.
                    if (_pageindex != value)
                    {
                        _pageindex = value;
                        OnPropertyChanged("PageIndex");
                        // A page of 0 is stored and announced but no load is started.
                        if (value != 0)
                            ThreadProxy.Execute(LoadData, LoadCallBack);
                    }
                }
            }

            private int _pageSize;
            /// <summary>
            ///  分页页数量
            /// </summary>
            public int PageSize
            {
                get { return _pageSize; }
                set
                {
                    // A new size is saved to its setting file, and the page goes back to 1 before
                    // the reload. The page is written to the field directly, so its setter does
                    // not start a second load.
                    if (_pageSize != value)
                    {
                        _pageSize = value;
                        OnPropertyChanged("PageSize");
                        SavePageSize();
                        this._pageindex = 1;
                        ThreadProxy.Execute(LoadData, LoadCallBack);
                    }
                }
            }

            /// <summary>
            /// Setting file that holds the page size as plain text, read by GetPageSize.
            /// </summary>
            private const string PageSizePath = @"PurchaseNotePageSize.txt";

            /// <summary>
            /// Setting file that holds the serialized cost-overwrite choice.
            /// </summary>
            private const string CoverUnitCostPath = @"PurchaseNoteCoverUnitCost.txt";

            private string _filterValue;
            /// <summary>
            /// 搜索条件
            /// </summary>
            public string FilterValue
            {
                get { return _filterValue; }
                set
                {
                    if (_filterValue != value)
                    {
                        _filterValue = value;
                        OnPropertyChanged("FilterValue");
                    }
                }
            }

            /// <summary>
            /// Status filter shown as its display text. Changing it does not load by itself. It
            /// raises OnStatusChange with the new text as the sender, and the window's handler
            /// adjusts the buttons and reloads.
            /// </summary>
            private string _selectedStatus;
            /// <summary>
            /// 状态
            /// </summary>
            public string SelectedStatus
            {
                get { return _selectedStatus; }
                set
                {
                    if (_selectedStatus != value)
                    {
                        _selectedStatus = value;
                        OnPropertyChanged("SelectedStatus");
                        if (OnStatusChange != null)
                            OnStatusChange(value, null);
                    }
                }
            }

            /// <summary>
            /// Raised with the new status text as the sender and null event arguments.
            /// </summary>
            public event EventHandler OnStatusChange;

            /// <summary>
            /// 导入时是否覆盖采购单单价之前采购成本
            /// </summary>
            public CoverUnitCostType IsCoverUnitCost
            {
                get { return _isCoverUnitCost; }
                set
                {
                    // A new choice is stored at once. It is then passed to every update and import
                    // call that comes after.
                    if (_isCoverUnitCost != value)
                    {
                        _isCoverUnitCost = value;
                        OnPropertyChanged("IsCoverUnitCost");
                        SaveCoverUnitCost();
                    }
                }
            }

            private int _pageCount = 1;
            /// <summary>
            /// 总页数
            /// </summary>
            public int PageCount
            {
                get { return _pageCount; }
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        OnPropertyChanged("PageCount");
                    }
                }
            }

            /// <summary>
            /// Sort field shown as its Display name. Any change reloads the current page.
            /// </summary>
            public string SelectedOrderByName
            {
                get
                {
                    return _selectedOrderByName;
                }
                set
                {
                    if (_selectedOrderByName != value)
                    {
                        _selectedOrderByName = value;
                        OnPropertyChanged("SelectedOrderByName");
                        ThreadProxy.Execute(LoadData, LoadCallBack);
                    }
                }
            }

            /// <summary>
            /// Starts at the Display name of desc, matching the fallback in LoadData.
            /// </summary>
            private string _selectedOrderByType= DisplayHelper.GetDisplayName(OrderByType.desc);
            public string SelectedOrderByType
            {
                get { return _selectedOrderByType; }
                set
                {
                    if (_selectedOrderByType != value)
                    {
                        _selectedOrderByType = value;
                        OnPropertyChanged("SelectedOrderByType");
                        ThreadProxy.Execute(LoadData, LoadCallBack);
                    }
                }
            }

            /// <summary>
            /// Starts at the Display name of UpdateTime, matching the fallback in LoadData.
            /// </summary>
            private string _selectedOrderByName = DisplayHelper.GetDisplayName(OrderByName.UpdateTime);

            #region 分页保存和读取

            /// <summary>
            /// 保存分布规则
            /// </summary>
            private void SavePageSize()
            {
                // Writes the size as text. GetPageSize converts it back with Convert.ToInt32.
                AppUtility.SaveForSetting(PageSizePath, this.PageSize.ToString());
            }

            /// <summary>
            /// 获取分页规则
            /// </summary>
            private void GetPageSize()
            {
                // Any read or parse failure is swallowed, and the finally block below sets the
                // size. For example, a file holding "abc" makes Convert throw, _pageSize stays 0
                // and then becomes 50.
                try
                {
                    _pageSize = Convert.ToInt32(AppUtility.ReadForSetting(PageSizePath));
                }
                catch
                {
                }
                finally
                {
                    // Zero or a negative stored value also falls back to 50 rows per page.
                    _pageSize = _pageSize <= 0 ? 50 : _pageSize;
                }
            }
            #endregion

            #region 是否覆盖采购单成本保存和读取

            /// <summary>
            /// 保存是否覆盖采购单单价之前采购成本
            /// </summary>
            private void SaveCoverUnitCost()
            {
                AppUtility.SaveForSetting(CoverUnitCostPath, ContractHelper.Serialize(_isCoverUnitCost));
            }

            /// <summary>
            /// 获取是否覆盖采购单单价之前采购成本
            /// </summary>
            private void GetCoverUnitCost()
            {
                try
                {
                    // The stored text is deserialized with the same ContractHelper used by
                    // SaveCoverUnitCost.
                    _isCoverUnitCost = ContractHelper.Deserialize<CoverUnitCostType>(AppUtility.ReadForSetting(CoverUnitCostPath));
                }
                catch
                {
                    // A missing or unreadable setting falls back to NotProcessing.
                    _isCoverUnitCost = CoverUnitCostType.NotProcessing;
                }
            }
            #endregion

            #region 筛选条件

            private ObservableCollection<FilterInfo> _filters;
            /// <summary>
            /// 筛选条件
            /// </summary>
            public ObservableCollection<FilterInfo> Filters
            {
                get { return _filters; }
                set
                {
                    if (_filters != value)
                    {
                        _filters = value;
                        OnPropertyChanged("Filters");
                    }
                }
            }

            private FilterInfo _selectFilter;
            /// <summary>
            /// 选中的查询条件
            /// </summary>
            public FilterInfo SelectFilter
            {
                get { return _selectFilter; }
                set
                {
                    if (_selectFilter != value)
                    {
                        _selectFilter = value;
                        OnPropertyChanged("SelectFilter");
                        // Clearing the selection to null does not reload. The next load then sends
                        // a null Filter.
                        if (value != null)
                            ThreadProxy.Execute(this.LoadData, LoadCallBack);
                    }
                }
            }

            /// <summary>
            /// 更新筛选条件
            /// </summary>
            public void UpdateFilters()
            {
                // Loads saved filters from the BLL (the call passes the argument 1) and replaces
                // the whole collection.
                this.Filters = new ObservableCollection<FilterInfo>(
                                this.bll.LoadFilterList(1));
                // Assigns the field instead of the property, so picking the first filter (or null
                // when the list is empty) starts no load. The editor dialogs call this after
                // saving, and the list is not refreshed here.
                _selectFilter = this.Filters.FirstOrDefault();
            }

            #endregion

            /// <summary>
            /// 打印采购单
            /// </summary>
            /// <param name="datas"></param>
            /// <param name="owner"></param>
            public void Print(PurchaseEntity[] datas, Window owner)
            {
                // The report template is looked up in a Print folder next to the entry executable.
                // When the file is absent, printing stops with a message and the busy flag is
                // never set.
                string reportPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Print\PutchaseNote\采购单.frx");
                if (!File.Exists(reportPath))
                    reportPath = "";
                if (string.IsNullOrWhiteSpace(reportPath))
                {
                    MessageBoxHelper.ShowMessage("缺少模板文件");
                    return;
                }
                // The template is tagged "PutchaseNote" for PrintHelper, which gets the rows, the
                // template, the completion callback and the owner window.
                ReportTemplate templateModel = new ReportTemplate(reportPath, "PutchaseNote");
                IsWaiting = true;
                WaitMessage = "正在打印";
                // PrintCallback clears the busy flag that was set just above.
                PrintHelper.Execute(datas, templateModel, new Action(PrintCallback),owner);
            }

            private void PrintCallback()
            {
                IsWaiting = false;
            }

            /// <summary>
            /// 导出excel
            /// </summary>
            /// <param name="datas"></param>
            public void ExportExcel(InvertoryPurchaseOrder[] datas)
            {
                // ShowSaveFileDialog fills saveName through its out parameter. Export runs only
                // when the dialog returns true.
                string saveName = ExcelTemplateFactory.PutchaseNoteFileName;
                if (MessageBoxHelper.ShowSaveFileDialog(lang.ExportData, lang.ExportFilter, out saveName, ""))
                {
                    // The sheet columns are built from every value of the InventoryPurchaseNote
                    // enum in declaration order, so adding a member to that enum adds an export
                    // column.
                    ExportSheet excelTemplate = new ExportSheet(ExportDataSource.PurchaseJson, new List<ExportColumn>(ExportColumn.CreateItems(typeof(InventoryPurchaseNote).GetEnumValues().Cast<InventoryPurchaseNote>().ToArray()).ToArray()));
                    IsWaiting = true;
                    WaitMessage = lang.ExportExcelLoad;
                    // The BLL export runs on a worker with the sheet layout, the chosen path and
                    // only the rows passed in. ExportExcelCallBack reports the result.
                    ThreadProxy.Execute<ExportSheet, string, InvertoryPurchaseOrder[]>(bll.ExportExcel, excelTemplate, saveName, datas, ExportExcelCallBack);
                }
            }

            private void ExportExcelCallBack(ThreadProxyCallbackResult result)
            {
                // The wait state is cleared before any message box, so the overlay is gone while
                // the result is shown.
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result != null)
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    else
                        MessageBoxHelper.ShowMessage("导出成功!");
            }
            /// <summary>
            /// Excel导入采购单
            /// </summary>
            /// <param name="listInvetory"></param>
            public void ExcelImport(InvertoryPurchaseOrder[] listInvetory)
            {
                // Runs on a ThreadProxy worker started by ExcelImport_Click and sends the rows one
                // by one, updating the progress text before each. An exception from the API call
                // leaves the loop, so later rows are not sent.
                int total = listInvetory.Length;
                for (int i = 0; i < total; i++)
                {
                    this.WaitMessage = string.Format("正在导入{0}/{1}", i + 1, total);
                    // Every imported row is marked PurchaseCompleted before it is sent, whatever
                    // status the sheet implied. The current cost-overwrite choice is sent along
                    // with it.
                    listInvetory[i].Status = InvertoryPurchaseOrderStatus.PurchaseCompleted;
                    _api.ImportInvertoryPurchaseOrder(listInvetory[i], IsCoverUnitCost);
                }
            }
            public void ImprotExcelCallBack(ThreadProxyCallbackResult result)
            {
                // On success the busy flag stays set and a reload starts, and LoadCallBack clears
                // it. On error or a null result the flag is cleared here.
                if (result != null)
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    else
                    {
                        this.WaitMessage = @"导入成功!";
                        ThreadProxy.Execute(this.LoadData, LoadCallBack);
                        return;
                    }
                IsWaiting = false;
            }

            /// <summary>
            /// 保存(取消)采购单
            /// </summary>
            /// <param name="items"></param>
            /// <param name="status"></param>
            public void Save(List<InvertoryPurchaseOrder> items, InvertoryPurchaseOrderStatus status)
            {
                #region 检验采购单是否正确

                // Takes the first selected order whose Error text is not blank. When the target is
                // CancelOfPurchase this check is skipped, so orders with validation errors can
                // still be cancelled.
                var error = items.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.Error));
                if (status != InvertoryPurchaseOrderStatus.CancelOfPurchase && error != null)
                {
                    MessageBoxHelper.ShowMessage(error.Error);
                    return;
                }

                #endregion

                IsWaiting = true;

                // Changes the status on the caller's own order objects before any server call. The
                // worker then sends those objects as they are.
                items.ForEach(i => i.Status = status);

                // The BackgroundWorker raises RunWorkerCompleted on the thread that started it.
                // Because Save is called from a click handler, the completion handler runs on the
                // UI thread.
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.DoWork += _backgroundWorker_DoWork;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.RunWorkerAsync(items.ToArray());
            }

            /// <summary>
            /// Shared by Save, Continue and Again. It unhooks this worker's handlers and disposes
            /// it, shows any exception that ended DoWork, and always reloads the page, even after
            /// an error. The reload also clears the busy flag.
            /// </summary>
            private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                _backgroundWorker.DoWork -= _backgroundWorker_DoWork;
                _backgroundWorker.RunWorkerCompleted -= _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.Dispose();
                _backgroundWorker = null;
                // An exception thrown inside DoWork arrives here as e.Error. Orders already
                // handled before it stay changed.
                if (e.Error != null)
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                ThreadProxy.Execute(LoadData, LoadCallBack);
            }

            /// <summary>
            /// Runs on a pool thread. Each order is sent with the current cost-overwrite choice.
            /// The progress count comes from i++ before the increment, so the first order shows
            /// 0/N.
            /// </summary>
            private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                var items = e.Argument as InvertoryPurchaseOrder[];
                int i = 0;
                // e.Cancel is only read here. When it is true, the remaining orders are skipped.
                foreach (var item in items)
                {
                    if (e.Cancel)
                        break;
                    this.WaitMessage = string.Format("库存正在修改中{0}/{1}...", i++, items.Length);
                    if (_api.UpdateInvertoryPurchaseOrder(item, IsCoverUnitCost))
                    {
                        // An accepted order replaces the row with the same SeqId at that row's
                        // position, and the ForThread helpers are used because this runs off the
                        // UI thread. For example, a match at index 3 is removed and the order is
                        // inserted again at 3. An order not in the list is inserted at the top.
                        int index = Datas.IndexOfForThread(d => d.SeqId == item.SeqId);
                        if (index != -1)
                            Datas.RemoveAtForThread(index);
                        else index = 0;
                        Datas.InsertForThread(index, item);
                    }
                }
            }

            /// <summary>
            /// 继续采购单
            /// </summary>
            /// <param name="items"></param>
            public void Continue(List<InvertoryPurchaseOrder> items)
            {
                #region 检验采购单是否正确

                // Unlike Save, any order with a non-blank Error blocks the whole batch, and no
                // status is changed before the worker starts.
                var error = items.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.Error));
                if (error != null)
                {
                    MessageBoxHelper.ShowMessage(error.Error);
                    return;
                }

                #endregion

                IsWaiting = true;

                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.DoWork += _backgroundWorker_ContinueDoWork;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.RunWorkerAsync(items.ToArray());
            }

            /// <summary>
            /// Same loop as the Save worker, but each order is marked PurchaseCompleted just before
            /// ContinueInvertoryPurchaseOrder and no cost-overwrite choice is sent.
            /// </summary>
            private void _backgroundWorker_ContinueDoWork(object sender, DoWorkEventArgs e)
            {
                var items = e.Argument as InvertoryPurchaseOrder[];
                int i = 0;
                foreach (var item in items)
                {
                    if (e.Cancel)
                        break;
                    this.WaitMessage = string.Format("库存正在修改中{0}/{1}...", i++, items.Length);
                    item.Status = InvertoryPurchaseOrderStatus.PurchaseCompleted;
                    if (_api.ContinueInvertoryPurchaseOrder(item))
                    {
                        int index = Datas.IndexOfForThread(d => d.SeqId == item.SeqId);
                        if (index != -1)
                            Datas.RemoveAtForThread(index);
                        else index = 0;
                        Datas.InsertForThread(index, item);
                    }
                }
            }

            /// <summary>
            /// 再次采购
            /// </summary>
            /// <param name="items"></param>
            public void Again(List<InvertoryPurchaseOrder> items)
            {
                // Starts the re-purchase worker without any error check. Only each order's SeqId
                // reaches the server.
                IsWaiting = true;
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.DoWork += _backgroundWorker_AgainDoWork;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.RunWorkerAsync(items.ToArray());
            }

            /// <summary>
            /// Asks the server to create a new purchase from each SeqId. On success the local order
            /// object, unchanged, is put back at its row, and the reload in the completion handler
            /// then brings in the server's data.
            /// </summary>
            private void _backgroundWorker_AgainDoWork(object sender, DoWorkEventArgs e)
            {
                var items = e.Argument as InvertoryPurchaseOrder[];
                int i = 0;
                foreach (var item in items)
                {
                    if (e.Cancel)
                        break;
                    this.WaitMessage = string.Format("采购单生成中{0}/{1}...", i++, items.Length);
                    // A false result leaves the row untouched and moves on. It produces no
                    // message.
                    if (_api.AgainInvertoryPurchaseOrder(item.SeqId))
                    {
                        int index = Datas.IndexOfForThread(d => d.SeqId == item.SeqId);
                        if (index != -1)
                            Datas.RemoveAtForThread(index);
                        else index = 0;
                        Datas.InsertForThread(index, item);
                    }
                }
            }
        }

        /// <summary>
        /// View model for this window, and the target of the status-change subscription.
        /// </summary>
        private ViewModels _viewModels;

        /// <summary>
        /// Called with the new status text as the sender. A null sender (status cleared) changes
        /// nothing and does not reload.
        /// </summary>
        private void _viewModels_OnStatusChange(object sender, EventArgs e)
        {
            if (sender != null)
            {
                // Uses the same Display-name match as LoadData, so text that matches no status
                // leaves every action control hidden.
                InvertoryPurchaseOrderStatus? status = null;
                foreach (var s in Enum.GetNames(typeof(InvertoryPurchaseOrderStatus)))
                {
                    status = (InvertoryPurchaseOrderStatus)Enum.Parse(typeof(InvertoryPurchaseOrderStatus), s);
                    if (DisplayHelper.GetDisplayName(status) == sender.ToString())
                        break;
                    else
                        status = null;
                }
                #region 权限判断
                // All six controls are hidden first, and only the ones allowed for the chosen
                // status are shown again below.
                this.btnSave.Visibility = System.Windows.Visibility.Collapsed;
                this.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                this.btnAgain.Visibility = System.Windows.Visibility.Collapsed;
                this.btnContinue.Visibility = System.Windows.Visibility.Collapsed;
                this.tbIsCoverUnitCost.Visibility = System.Windows.Visibility.Collapsed;
                this.cbxIsCoverUnitCost.Visibility = System.Windows.Visibility.Collapsed;
                if (status != null)
                    switch (status)
                    {
                        // New orders (No) can be completed or cancelled, and only here is the
                        // cost-overwrite selector shown.
                        case InvertoryPurchaseOrderStatus.No:
                            this.btnSave.Visibility = System.Windows.Visibility.Visible;
                            this.cbxIsCoverUnitCost.Visibility = System.Windows.Visibility.Visible;
                            this.tbIsCoverUnitCost.Visibility = System.Windows.Visibility.Visible;
                            this.btnCancel.Visibility = System.Windows.Visibility.Visible;
                            break;
                        // Cancelled and completed orders can only be purchased again.
                        case InvertoryPurchaseOrderStatus.CancelOfPurchase://已取消
                        case InvertoryPurchaseOrderStatus.PurchaseCompleted://采购完成
                            this.btnAgain.Visibility = System.Windows.Visibility.Visible;
                            break;
                        // Orders in purchase can be completed, cancelled or continued, but the
                        // cost-overwrite selector stays hidden.
                        case InvertoryPurchaseOrderStatus.InPurchase:
                            this.btnSave.Visibility = System.Windows.Visibility.Visible;
                            this.btnCancel.Visibility = System.Windows.Visibility.Visible;
                            this.btnContinue.Visibility = System.Windows.Visibility.Visible;
                            break;
                    }

                #endregion

                // The busy flag is set here because LoadData's own flag is set only once the
                // worker starts. LoadCallBack clears it.
                _viewModels.IsWaiting = true;

                ThreadProxy.Execute(_viewModels.LoadData, _viewModels.LoadCallBack);
            }
        }

        /// <summary>
        /// The header check box selects or clears every row. An indeterminate (null) state counts
        /// as unchecked.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        private void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            // The link's Tag holds the address. It is opened only when it starts with "http:" or
            // "https:", so an address without a scheme shows the invalid-link message.
            Hyperlink hy = (Hyperlink)sender;
            var url = hy.Tag != null ? hy.Tag.ToString() : null;
            if (!string.IsNullOrWhiteSpace(url) && new Regex("^https?:").IsMatch(url))
                WebUtility.OpenUrl(new Uri(url));
            else
                MessageBoxHelper.ShowMessage("产品链接无效，无法打开！");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes the window when it was opened with ShowDialog.
            this.DialogResult = false;
        }

        /// <summary>
        /// 导出excal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Only the selected rows are exported. The rows currently shown but not selected are
            // left out.
            if (listView.SelectedItems.Count > 0)
            {
                List<InvertoryPurchaseOrder> list = listView.SelectedItems.Cast<InvertoryPurchaseOrder>().ToList();
                _viewModels.ExportExcel(list.ToArray());
            }
            else
                MessageBoxHelper.ShowMessage("请选择要导出的数据！");
        }

        /// <summary>
        /// excel导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExcelImport_Click(object sender, RoutedEventArgs e)
        {
            // The mapping dialog offers the four columns below. The tuple it returns gives the
            // sheet source and the column mapping that GetTableSource reads.
            var mappingList = GetExcelMappingColumn();
            var tuple = ImportExeclMapping.ShowDialog(mappingList, "ImportStorageForExcel", null, System.Windows.Visibility.Collapsed, "采购编号必须与导出时的采购编号一致,否则将修改失败或出错误！");

            if (tuple != null)
            {
                _viewModels.IsWaiting = true;
                ImportExcelBLL excelBll = new ImportExcelBLL();
                // Parsing happens on the UI thread. Any parse error stops the import before a
                // single server call and clears the busy flag.
                var invertroyPurchaseOrder = excelBll.GetTableSource<InvertoryPurchaseOrder>(tuple.Item1, tuple.Item2);
                if (!string.IsNullOrEmpty(excelBll.ErrorMessage))
                {
                    MessageBoxHelper.ShowMessage("导入失败!" + excelBll.ErrorMessage);
                    _viewModels.IsWaiting = false;
                    return;
                }
                // The parsed rows go to ExcelImport on a worker, and ImprotExcelCallBack decides
                // whether the busy flag is cleared or a reload is started.
                ThreadProxy.Execute(_viewModels.ExcelImport, invertroyPurchaseOrder, _viewModels.ImprotExcelCallBack);
            }
        }

        /// <summary>
        /// 获取匹配字段
        /// </summary>
        /// <returns></returns>
        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            InvertoryPurchaseOrder invertroyPurchaseOrder = new InvertoryPurchaseOrder();
            // Maps the spreadsheet headings to order properties. SeqId must match an order that
            // already exists, as the hint passed to the dialog warns.
            List<ExcelMappingColumn> list = new List<ExcelMappingColumn>()
            {
                new ExcelMappingColumn("采购编号", "SeqId", null, true, false, false, true),
                new ExcelMappingColumn("采购数量", "PracticalQuantity", null, true, false, false, true),
                new ExcelMappingColumn("采购单价", "PurchasePrice", "单个产品的采购单价，导入时可在下方选择分滩成本，覆盖成本，不处理", false, false, false, true),
                new ExcelMappingColumn("备注", "Remark", null, false, false, false, true),
            };
            return list;
        }

        /// <summary>
        /// 打印采购单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // Turns each selected order into a print row. Null purchase quantity and null unit
            // cost become 0 through GetValueOrDefault.
            if (listView.SelectedItems.Count > 0)
            {
                List<PurchaseEntity> list = new List<PurchaseEntity>();
                foreach (var item in listView.SelectedItems)
                {
                    InvertoryPurchaseOrder order = item as InvertoryPurchaseOrder;
                    PurchaseEntity entity = new PurchaseEntity();
                    list.Add(new PurchaseEntity()
                    {
                        ImageUrl = order.ImageUrl,
                        Positions = order.Positions,
                        ProductName = order.Name,
                        Property = order.Property,
                        PurchaseForecast = order.PredictQuantity,
                        PurchaseQuantity = order.PracticalQuantity.GetValueOrDefault(),
                        Remark = order.Remark,
                        Sku = order.Sku,
                        UnitCost = order.UnitCost.GetValueOrDefault(),
                        Url = order.Url,
                        WeekAvgSale = order.WeekAvgSale,
                        MonthAvgSale = order.MonthAvgSale,
                        SixtyDaysAvgSale = order.SixtyDaysAvgSale
                    });
                }
                // The owner passed along is this window's own Owner, not the window itself.
                _viewModels.Print(list.ToArray(),this.Owner);
            }
            else
                MessageBoxHelper.ShowMessage("请选择要打印的数据！");
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // If the page is already 1, setting it to 1 would change nothing and the PageIndex
            // setter would not load, so the load is started directly. Otherwise the setter's
            // reload does the search.
            if (_viewModels.PageIndex == 1)
            {
                ThreadProxy.Execute(this._viewModels.LoadData, _viewModels.LoadCallBack);
            }
            else
            {
                this._viewModels.PageIndex = 1;
            }
        }

        /// <summary>
        /// 点击保存或取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                // Only selected orders in status No or InPurchase are completed, and others are
                // dropped without notice. For example, selecting three orders where one is already
                // completed saves two.
                var list = listView.SelectedItems.Cast<InvertoryPurchaseOrder>().Where(i => i.Status == InvertoryPurchaseOrderStatus.No || i.Status == InvertoryPurchaseOrderStatus.InPurchase).ToList();
                if (list.Count > 0)
                {
                    _viewModels.Save(list, InvertoryPurchaseOrderStatus.PurchaseCompleted);//采购完成  
                    return;
                }
            }
            MessageBoxHelper.ShowMessage("请选择采购中的项");
        }

        private void SaveCancel_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                var list = listView.SelectedItems.Cast<InvertoryPurchaseOrder>().Where(i => i.Status == InvertoryPurchaseOrderStatus.No || i.Status == InvertoryPurchaseOrderStatus.InPurchase).ToList();
                // The same status filter as completing. Answering no to the confirmation also ends
                // at the message below.
                if (list.Count > 0 && MessageBoxHelper.ConfirmYesNo("确定取消采购？"))
                {
                    _viewModels.Save(list, InvertoryPurchaseOrderStatus.CancelOfPurchase);//已取消
                    return;
                }
            }
            // Reached when nothing is selected, when no selected order is No or InPurchase, or
            // when the cancel confirmation is declined.
            MessageBoxHelper.ShowMessage("请选择采购中的项");
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopySku_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                List<string> sku = new List<string>();
                // Copies the selected SKUs one per line. With nothing selected the clipboard is
                // left as it was.
                foreach (InvertoryPurchaseOrder item in listView.SelectedItems)
                {
                    sku.Add(item.Sku);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, sku));
            }
        }

        /// <summary>
        /// 继续采购
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                List<InvertoryPurchaseOrder> list = listView.SelectedItems.Cast<InvertoryPurchaseOrder>().ToList();
                // Asks for confirmation when any selected order already has an actual quantity at
                // or above its forecast. For example, forecast 10 and actual 10 asks, and a null
                // actual quantity compares as false and does not ask.
                if (list.Count(l => l.PredictQuantity <= l.PracticalQuantity) > 0
                    && !MessageBoxHelper.ConfirmYesNo("保存提示", "实际采购数量不低于预计采购数量将直接完成采购"))
                    return;
                _viewModels.Continue(list);
            }
            else
                MessageBoxHelper.ShowMessage("请选择要操作的采购单");
        }

        /// <summary>
        /// 再次采购
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Again_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                // Confirmation comes before the list is built. Orders of any status are sent,
                // although the button is only shown for cancelled and completed orders.
                if (MessageBoxHelper.ConfirmYesNo("确定再次采购？"))
                {
                    List<InvertoryPurchaseOrder> list = listView.SelectedItems.Cast<InvertoryPurchaseOrder>().ToList();
                    _viewModels.Again(list);
                }
            }
            else
                MessageBoxHelper.ShowMessage("请选择要操作的采购单");
        }

        #region 搜索过滤

        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // A null argument opens the filter editor for a new filter. Filters are reloaded only
            // when the dialog returns true.
            InventoryPurchaseFilter ofto = new InventoryPurchaseFilter(null);
            ofto.Owner = Window.GetWindow(this);
            if (ofto.ShowDialog() == true)
            {
                this._viewModels.UpdateFilters();
            }
        }

        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hy = (Hyperlink)sender;
            // The link's Tag carries the filter to edit. After saving, UpdateFilters selects the
            // first filter again without reloading.
            FilterInfo filterInfo = hy.Tag as FilterInfo;
            InventoryPurchaseFilter ofto = new InventoryPurchaseFilter(filterInfo);
            ofto.Owner = Window.GetWindow(this);
            if (ofto.ShowDialog() == true)
            {
                this._viewModels.UpdateFilters();
            }
        }

        #endregion 搜索过滤

        #region 显示列设定

        /// <summary>
        /// Key under which GridViewColumnConfig saves and reads this list's column layout.
        /// </summary>
        private const string GridViewConfigKey = @"PurchaseNote.ListView";
        /// <summary>
        /// 标记当前显示的列是自定义的
        /// </summary>
        private bool _isCustomDislpayColumn = false; 
        /// <summary>
        /// 点击显示设定按钮
        /// </summary>
        private void ListViewSetting_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialog is seeded from the columns shown now. Saving stores the new
            // layout and forces the grid to rebuild.
            GridViewConfig config = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(
                    GridViewColumnConfig.Create(this, GetDisplayColumns())
                ));
            config.Owner = Window.GetWindow(this);
            if (config.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, config.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }

        /// <summary>
        /// 获取当前需要显示的列
        /// </summary>
        /// <returns></returns>
        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            // Saved settings win when present. Each saved name is resolved with FindName, its
            // width and any filter range are applied, and the saved order becomes the column
            // order. Names that resolve to no column are skipped.
            List<MultiFonctionGridViewColumn> result = new List<MultiFonctionGridViewColumn>();
            var configs = GridViewColumnConfig.Read(GridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                foreach (var c in configs)
                {
                    MultiFonctionGridViewColumn col = this.FindName(c.Name) as MultiFonctionGridViewColumn;
                    if (col != null)
                    {
                        col.Width = c.Width;
                        if (c.IsFilterRange)
                        {
                            col.FilterRange = c.FilterRange;
                        }
                        result.Add(col);
                    }

                }
                // Marked custom as soon as saved settings exist. If none of them resolves to a
                // column, the block below resets the flag and uses the defaults.
                _isCustomDislpayColumn = true;
            }

            // The fallback layout is the fixed default set of fifteen columns.
            if (result.Count == 0)
            {
                _isCustomDislpayColumn = false;
                result.Add(ImageColumn);
                result.Add(PurchaseNumberColumn);
                result.Add(SkuColumn);
                result.Add(PurchasingStatusColumn);
                result.Add(CostColumn);
                result.Add(SevenDaySalesColumn);
                result.Add(ThirtyDaySalesColumn);
                result.Add(SixtyDaySalesColumn);
                result.Add(RemarkColumn);
                result.Add(PropertyColumn);
                result.Add(PositionsColumn);
                result.Add(UpdateTimeColumn);
                result.Add(PurchaseQuantityColumn);
                result.Add(PracticalQuantityColumn);
                result.Add(PurchasePriceColumn);
            }
            return result;
        }

        /// <summary>
        /// 更新显示的列
        /// </summary>
        /// <param name="isRefresh">是否强制刷新 true：转入显示列设定窗口  false:初始化列表时候刷新，如果有设定显示列表，就不刷新</param>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            // When isRefresh is false, a layout already marked custom is left untouched. The flag
            // is set only by GetDisplayColumns, so it stays false until that method has run at
            // least once.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                gridView.Columns.Clear();
                // The selection check box column is always first and is not part of the saved
                // layout.
                gridView.Columns.Add(this.SelectColumn);
                foreach (var col in GetDisplayColumns())
                {
                    gridView.Columns.Add(col);
                }
            }
        }


        #endregion

        private void txtShow_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
