/*
 * Lists orders awaiting seller feedback across the selected shops and posts one chosen feedback
 * template to them in bulk. The window's code-behind wires buttons, selection, search and column
 * layout to the nested view model, which is its DataContext. The view model loads orders on a
 * BackgroundWorker, page by page per shop, and can hand them to DownloadEvalutionOrderTaskInfo to
 * fetch order details on five tasks. It then assigns Datas, which restores "do not evaluate" marks
 * from a local file and recounts statuses. Evaluation runs through ThreadProxy, grouped by shop,
 * with up to three attempts per order, and toggling again cancels it between shops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using JSON.GTA.Ali.API;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Exceptions;
using JSON.GTA.Security;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSAKeyEvaluation.xaml 的交互逻辑
    /// </summary>
    public partial class MSAKeyEvaluation : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Holds the BLL's full shop set, which Refresh_Click offers again for reselection; the
        /// shops passed to the constructor only seed the first load.
        /// </summary>
        private OnlineShop[] ShopList;
        #region ViewModel

        /// <summary>
        /// 数据模型
        /// </summary>
        private MSAKeyEvaluationViewModel _viewModel;

        #region 构造器

        /// <summary>
        /// 一键评价界面
        /// </summary>
        /// <param name="shops"></param>
        /// <param name="isDownloadOrderDetail"></param>
        /// <param name="msOrderBLL"></param>
        /// <param name="isLoadMark"></param>
        public MSAKeyEvaluation(OnlineShop[] shops, bool isDownloadOrderDetail, MSOrderBLL msOrderBLL, bool isLoadMark)
        {
            ShopList = msOrderBLL.Shops;
            this.InitializeComponent();

            // The view model's constructor starts loading orders at once, so loading is under way
            // before the columns are built and before the Refresh handler is attached below.
            this.DataContext = this._viewModel = new MSAKeyEvaluationViewModel(shops, isDownloadOrderDetail, msOrderBLL, isLoadMark);

            // Passing true forces a full rebuild from the saved layout, or from the default
            // columns when none is saved.
            this.UpdateAKeyEvaluVeiwColumns(true);

            // Refresh is raised only by Search, so the list re-runs AKeyEvaluationList_Filter
            // after the search terms change.
            this._viewModel.Refresh += _viewModel_Refresh;
        }

        #endregion

        #endregion

        #region 事件

        /// <summary>
        /// 配置模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Only templates with SqlId above zero go to the editor; the blank template appended
            // in RefreshConfigs sets no SqlId, so it is left out.
            EvaluationTemplate evaluationTemplate = new EvaluationTemplate(this._viewModel.Configs.Where(i=>i.SqlId>0).ToArray(), WindowCloseFunc);
            evaluationTemplate.ShowDialog();
        }

        /// <summary>
        /// Callback handed to EvaluationTemplate: it shows any error, then reloads the templates
        /// either way so Configs matches what the editor left behind.
        /// </summary>
        private void WindowCloseFunc(ThreadProxyCallbackResult e)
        {
           if (e.HasError)
           {
               MessageBoxHelper.ShowMessage(e.Error.Message);
           }
           ThreadProxy.Execute(_viewModel.RefreshConfigs, null, null);
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Refresh_Click(object sender, RoutedEventArgs e)
        {
            SelectShopsAKeyEvaluation selectShopWindow = new SelectShopsAKeyEvaluation(ShopList);
            if (selectShopWindow.ShowDialog() == true)
            {
                // On confirm, only the download flag and shop set are taken from the dialog;
                // IsLoadMark keeps its value from construction, and LoadDatas starts a fresh
                // background load.
                this._viewModel.IsDownloadOrderDetail = selectShopWindow._viewModel.IsDownloadOrderDetail;
                this._viewModel.AliShops = selectShopWindow.SelAliShops;
                this._viewModel.LoadDatas();
            }
        }

        void Evaluation_Click(object sender, RoutedEventArgs e)
        {
            // ToggleExecuted doubles as start and cancel: while IsRunning it cancels, otherwise it
            // confirms and starts a run over all of Datas.
            if (this._viewModel.Datas != null && this._viewModel.Datas.Any())
            {
                this._viewModel.ToggleExecuted();
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有可评价的数据！");
            }

        }

        /// <summary>
        /// 退出界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing during a run asks Yes/No/Cancel: Yes cancels the close and hides the window,
            // leaving the view model and its run in place; Cancel (null) keeps the window visible;
            // only No lets the close go through.
            if (this._viewModel.IsRunning)
            {
                bool? result = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmIsContinueEvaluate);
                e.Cancel = result != false;
                if (result == true)
                {
                    this.Hide();
                }
            }
        }


        /// <summary>
        /// 将选中项设置成已评价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetEvaluation_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                foreach (var item in this.listView.GetSelectedItems<EvaluationItem>())
                {
                    // Reverses SetNotEvaluation_Click for the selected rows.
                    item.IsNotEvaluation = false;
                }
            }
        }

        /// <summary>
        /// 回车键搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Search_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.SearchMethod();
            }
        }

        /// <summary>
        /// 搜索订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SerchOrder_Click(object sender, RoutedEventArgs e)
        {
            this.SearchMethod();
        }

        private void SearchMethod()
        {
            // An empty box shows a prompt instead of searching; Reset_Click is the path that
            // clears an active search.
            if (!string.IsNullOrEmpty(this._viewModel.SearchString))
            {
                this._viewModel.Search();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入要所搜的订单号");
            }
        }

        /// <summary>
        /// 清空条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Clearing SearchString makes the Search call at the end set HasSearch to false, so
            // the filter accepts every row again.
            this._viewModel.SearchString = string.Empty;

            // Columns that are not MultiFonctionGridViewColumn, or that have no FilterItems, are
            // skipped.
            foreach (var item in AkeyEvaluGridView.Columns)
            {
                MultiFonctionGridViewColumn multiFonctionGridViewColumn = item as MultiFonctionGridViewColumn;
                if (multiFonctionGridViewColumn != null && multiFonctionGridViewColumn.FilterItems != null)
                {
                    foreach (var child in multiFonctionGridViewColumn.FilterItems)
                    {
                        if (child.IsSelected)
                        {
                            child.IsSelected = false;
                        }
                    }
                }
            }
            this._viewModel.Search();
        }

        void AKeyEvaluationList_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            // Visibility of each row comes from the view model's Filter, which looks only at the
            // parsed search ids.
            e.Accepted = this._viewModel.Filter(e.Item);
        }

       /// <summary>
        /// 复制订单号
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        void CopyOrderID_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                var items = this.listView.GetSelectedItems<EvaluationItem>();
                // Order ids are joined with commas, a separator Search splits on, so a copied list
                // can be pasted back into the search box.
                ClipboardUtility.SetText(string.Join(",", items.Select(p => p.OrderId)));
            }
        }

       /// <summary>
        /// 全选
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.listView.SelectAll();
        }

        /// <summary>
        /// 反选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Inverse_Click(object sender, RoutedEventArgs e)
        {
            // Three cases: nothing selected selects all, everything selected clears the selection,
            // otherwise the selection becomes its complement within Datas. Example: Datas has 5
            // rows and rows 1 and 4 are selected, so the loop below selects rows 2, 3 and 5.
            var items = this.listView.GetSelectedItems<EvaluationItem>();
            if (items.Length == 0)
            {
                this.listView.SelectAll();
                return;
            }
            // The all-selected test compares with Datas.Length, the whole loaded list, not the
            // rows left visible by a search.
            if (items.Length == this._viewModel.Datas.Length)
            {
                this.listView.UnselectAll();
                return;
            }

            // The complement is built from the items array captured above, which no longer tracks
            // SelectedItems once it is cleared.
            this.listView.SelectedItems.Clear();
            foreach (var item in this._viewModel.Datas)
            {
                if (!items.Contains(item))
                {
                    this.listView.SelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// 设置为不评价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetNotEvaluation_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                foreach (var item in this.listView.GetSelectedItems<EvaluationItem>())
                {
                    item.IsNotEvaluation = true;
                }
            }
        }

        /// <summary>
        /// 自定义表头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AKeyEvalutionSetting_Click(object sender, RoutedEventArgs e)
        {
            // The editor starts from the columns GetAKeyEvaluDisplayColumns currently resolves, so
            // saved widths and filter settings carry into it.
            GridViewConfig configWindow = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetAKeyEvaluDisplayColumns())));
            configWindow.Owner = System.Windows.Window.GetWindow(this);
            if (configWindow.ShowDialog() == true)
            {
                // The chosen layout is stored under AKeyEvaluGridViewConfigKey before rebuilding,
                // because the rebuild reads the layout back from that key.
                GridViewColumnConfig.Save(AKeyEvaluGridViewConfigKey, configWindow.DisplayColumns);
                this.UpdateAKeyEvaluVeiwColumns(true);
            }
        }

        #region 一键评价界面自定义表头

        /// <summary>
        /// 自定义表头区分配置
        /// </summary>
        private const string AKeyEvaluGridViewConfigKey = "Ali.OrderAKeyEvaluList";

        /// <summary>
        /// 判断是否自定义显示了表头
        /// </summary>
        private bool _isCustomDislpayColumn = false;

        /// <summary>
        /// 刷新界面表头
        /// </summary>
        private void UpdateAKeyEvaluVeiwColumns(bool isRefresh)
        {
            // With isRefresh false the grid is rebuilt only when the last layout read fell back to
            // defaults; both calls in this window pass true, so the rebuild runs every time.
            if (isRefresh || false == this._isCustomDislpayColumn)
            {
                this.AkeyEvaluGridView.Columns.Clear();
                // SelectColumn is put first on every rebuild and is not part of the saved layout.
                this.AkeyEvaluGridView.Columns.Add(this.SelectColumn);
                
                foreach (var item in this.GetAKeyEvaluDisplayColumns())
                {
                    this.AkeyEvaluGridView.Columns.Add(item);
                }
            }
        }

        /// <summary>
        /// 获取已经显示的表头
        /// </summary>
        /// <returns></returns>
        private List<MultiFonctionGridViewColumn> GetAKeyEvaluDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> columns = new List<MultiFonctionGridViewColumn>();
            // Each saved entry names a column declared in the XAML; FindName resolves it, and
            // names that no longer match a column of this type are skipped silently.
            var dap = GridViewColumnConfig.Read(AKeyEvaluGridViewConfigKey);
            if (dap != null && dap.Length > 0)
            {
                foreach (var item in dap)
                {
                    MultiFonctionGridViewColumn column = this.FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        // The saved width overrides the width declared on the column.
                        column.Width = item.Width;
                        //这里应该只需赋值，但是设计时找到控件中的FilterRange项对于的值FilterRange="Price"，正常情况下是对象。
                        //因此设置通过赋值行不通，因为可能类型不对产生其他问题，这里应要强制赋值
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }
                        columns.Add(column);
                    }
                }
                // Set as soon as any saved entries exist, even if none of them resolved; the count
                // check below resets it in that case.
                this._isCustomDislpayColumn = true;
            }

            // Falls back to the nine default columns when nothing was saved or no saved name
            // resolved, for example after a column is renamed in the XAML.
            if (columns.Count == 0)
            {
                this._isCustomDislpayColumn = false;
                columns.Add(OrderIdColumn);
                columns.Add(OrderStatuColumn);
                columns.Add(MarksColumn);
                columns.Add(ContactColumn);
                columns.Add(OrderAmoutColumn);
                columns.Add(IssueStatusColumn);
                columns.Add(BuyerEvaluationColumn);
                columns.Add(BuyerFeedbackColumn);
                columns.Add(ExpiredDateColumn);
            }

            return columns;
        }

        #endregion

        /// <summary>
        /// 刷新事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _viewModel_Refresh(object sender, EventArgs e)
        {
            // Re-applies AKeyEvaluationList_Filter to the list so a new search takes effect.
            this.listView.Refresh();
        }

       #region 除按钮外的评价

        void EvaluationSelect_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Evaluation_Click this passes only the selected rows, and the view model then
            // posts feedback for them whatever their status.
            if (this.listView.SelectedItems.Count > 0)
            {
                EvaluationItem[] items = this.listView.SelectedItems.Cast<EvaluationItem>().ToArray();
                this._viewModel.ToggleExecuted(items);
            }
        }

        #endregion


       #region 扫描枪扫描订单ID

        /// <summary>
        /// 扫描枪扫描，并点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
       void SearchForScanAndInput_Click(object sender, RoutedEventArgs e)
       {
           FunctionRecord.Current.Record(GtaFunctions.ScanOrder);
           string input = string.Empty;
           if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref input))
           {
               // "\r\n" is replaced before the single '\r' and '\n' so a Windows line break yields
               // one comma, not two. Example: "1001\r\n1002\t1003" becomes "1001,1002,1003". Runs
               // of separators leave empty entries, which Search drops. The text is only placed in
               // the box; searching still needs Enter or the search button.
               this._viewModel.SearchString = input.Replace("\r\n", ",").Replace('\r',',').Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
           }
       }

        #endregion

        #endregion

        #region ViewModel

        /// <summary>
        /// 数据模型
        /// </summary>
        private class MSAKeyEvaluationViewModel : INotifyPropertyChanged
        {
            #region 类属性

            /// <summary>
            /// These public fields are read by the background load, so Refresh_Click sets them
            /// before calling LoadDatas and the next load uses the new values.
            /// </summary>
            public bool IsDownloadOrderDetail;
            public bool IsLoadMark;
            public OnlineShop[] AliShops;
            
            /// <summary>
            /// Local order store, used only to copy Marks onto loaded items.
            /// </summary>
            private MSOrderBLL _orderBLL;
            /// <summary>
            /// 订单ID
            /// </summary>
            private long[] OrderIds;
            /// <summary>
            /// 是否已经搜索了
            /// </summary>
            private bool HasSearch = false;
            /// <summary>
            /// 是否已经取消
            /// </summary>
            private bool _isCancel = false;

            #region 属性

            #region Message

            private string _message;

            /// <summary>
            /// Status text for a run; like the other properties here, its setter raises
            /// PropertyChanged only on an actual change.
            /// </summary>
            public string Message
            {
                get { return this._message; }
                private set
                {
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }

            #endregion

            #region IsLoading

            /// <summary>
            /// 是否正在加载待评价列表中
            /// </summary>
            private bool _isLoading;

            /// <summary>
            /// 获取或设置一个值，该值指示 是否正在加载待评价列表中。
            /// </summary>
            public bool IsLoading
            {
                // Set to true on the worker thread in LoadDatas_DoWork and back to false in the
                // completed handler, so it spans one whole load.
                get { return this._isLoading; }
                private set
                {
                    if (_isLoading != value)
                    {
                        _isLoading = value;
                        OnPropertyChanged("IsLoading");
                    }
                }
            }

            #endregion 

            #region Levels

            private ObservableCollection<int> _levels;

            /// <summary>
            /// 星级
            /// </summary>
            public ObservableCollection<int> Levels
            {
                // Fixed star levels 1 to 5, built once in the constructor; there is no setter.
                get { return this._levels; }
            }

            #endregion

            #region SearchString

            private string _searchString;

            /// <summary>
            /// 搜索关键字
            /// </summary>
            public string SearchString
            {
                get { return this._searchString; }
                set
                {
                    // Holds only the raw text; it affects the list after Search parses it into
                    // OrderIds.
                    if (this._searchString != value)
                    {
                        this._searchString = value;
                        this.OnPropertyChanged("SearchString");
                    }
                }
            }

            #endregion

            #region Config

            private TemplateEvaluation _config;

            /// <summary>
            /// 当前评价的模版配置
            /// </summary>
            public TemplateEvaluation Config
            {
                get { return this._config; }
                set
                {
                    // The template ToggleExecuted validates and evaluation posts; RefreshConfigs
                    // resets it to the first entry of Configs.
                    if (this._config != value)
                    {
                        this._config = value;
                        this.OnPropertyChanged("Config");
                    }
                }
            }

            #endregion

            #region Configs

            private ObservableCollection<TemplateEvaluation> _configs;

            /// <summary>
            /// 评价模版配置
            /// </summary>
            public ObservableCollection<TemplateEvaluation> Configs
            {
                get { return this._configs; }
                set
                {
                    // Configs is replaced on every load in LoadDatas_DoWork, so bindings receive a
                    // new collection each time.
                    if (this._configs != value)
                    {
                        this._configs = value;
                        this.OnPropertyChanged("Configs");
                    }
                }
            }

            #endregion

            #region Datas

            private JSON.GTA.Ali.Entity.EvaluationItem[] _datas;

            /// <summary>
            /// 待评价的列表
            /// </summary>
            public JSON.GTA.Ali.Entity.EvaluationItem[] Datas
            {
                get { return this._datas; }
                private set
                {
                    if (this._datas != value)
                    {
                        // Handlers are removed from the incoming items before being added again
                        // below, so an item is never subscribed twice to data_StatusChanged.
                        if (value != null)
                        {
                            foreach (var item in value)
                            {
                                item.StatusChanged -= data_StatusChanged;
                            }
                        }
                        this._datas = value;

                        this.OnPropertyChanged("Datas");

                        // Ids stored in the file are re-marked on the new list; ids no longer
                        // present are ignored. Example: the file holds 11 and 22 and the new list
                        // has 22 and 33, so only 22 is marked.
                        var orderIds = this.ReadNotEvaluationOrderIds();
                        for (int i = 0; i < orderIds.Length; i++)
                        {
                            var orderId = orderIds[i];
                            var eI = this.Datas.FirstOrDefault(p => p.OrderId == orderId);
                            if (eI != null)
                            {
                                eI.IsNotEvaluation = true;
                            }
                        }
                        // The recount rewrites the file with the ids whose Status is NotEvaluation
                        // in the current list, so ids absent from the list, like 11 above, are not
                        // written back.
                        this.CountAndSaveNotEvaluation();

                        if (value != null)
                        {
                            foreach (var item in value)
                            {
                                item.StatusChanged += data_StatusChanged;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 待评价数
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void data_StatusChanged(object sender, EventArgs e)
            {
                // Every status change of one item recounts all items and rewrites the file, so the
                // cost grows with the list size.
                this.CountAndSaveNotEvaluation();
            }

            /// <summary>
            /// 统计各状态的数量并保存不评价的数据
            /// </summary>
            private void CountAndSaveNotEvaluation()
            {
                List<long> orderIds = new List<long>();
               
                // One slot per status, indexed by the enum's integer value; the four counts read
                // below rely on those values lying in 0 to 3, since any other value throws
                // IndexOutOfRangeException here.
                var sCount = new int[4];
                foreach (var item in this.Datas)
                {
                    sCount[(int)item.Status]++;
                    if (item.Status == EvaluationStatus.NotEvaluation)
                    {
                        orderIds.Add(item.OrderId);
                    }
                }

                this.WaitCount = sCount[(int)EvaluationStatus.Wait];
                this.CompletedCount = sCount[(int)EvaluationStatus.Completed];
                this.ErrorCount = sCount[(int)EvaluationStatus.Error];
                this.NotEvaluationCount = sCount[(int)EvaluationStatus.NotEvaluation];

                // The file is overwritten on each count, so it holds exactly the ids counted as
                // NotEvaluation above.
                this.SaveNotEvaluationOrderIds(orderIds);
            }

            #endregion

            #region WaitCount

            /// <summary>
            /// Number of items still in Wait status; it is shown in the start confirmation and
            /// updated by every recount.
            /// </summary>
            private int _waitCount;

            /// <summary>
            /// 待评价
            /// </summary>
            public int WaitCount
            {
                get { return this._waitCount; }
                private set
                {
                    if (_waitCount != value)
                    {
                        _waitCount = value;
                        OnPropertyChanged("WaitCount");
                    }
                }
            }


            #endregion

            #region CompletedCount

            private int _completedCount;

            /// <summary>
            /// 已完成
            /// </summary>
            public int CompletedCount
            {
                get { return this._completedCount; }
                private set
                {
                    if (_completedCount != value)
                    {
                        _completedCount = value;
                        OnPropertyChanged("CompletedCount");
                    }
                }
            }

            #endregion

            #region ErrorCount

            private int _errorCount;

            /// <summary>
            /// 执行出错的数量
            /// </summary>
            public int ErrorCount
            {
                get { return this._errorCount; }
                private set
                {
                    if (_errorCount != value)
                    {
                        _errorCount = value;
                        OnPropertyChanged("ErrorCount");
                    }
                }
            }

            #endregion

            #region NotEvaluationCount

            private int _notEvaluationCount;

            /// <summary>
            /// 不评价 
            /// </summary>
            public int NotEvaluationCount
            {
                get { return this._notEvaluationCount; }
                private set
                {
                    if (_notEvaluationCount != value)
                    {
                        _notEvaluationCount = value;
                        OnPropertyChanged("NotEvaluationCount");
                    }
                }
            }

            #endregion

            #region IsRunning

            private bool _isRunning;

            /// <summary>
            /// 是否在执行
            /// </summary>
            public bool IsRunning
            {
                // OnExecuted keeps this true for a whole run; both ToggleExecuted overloads and
                // the window's OnClosing read it.
                get { return _isRunning; }
                set
                {
                    if (_isRunning != value)
                    {
                        _isRunning = value;
                        OnPropertyChanged("IsRunning");
                    }
                }
            }

            #endregion

            #region LoadMessage

            /// <summary>
            /// 正在加载的消息
            /// </summary>
            private string _loadMessage;

            /// <summary>
            /// 获取或设置 正在加载的消息
            /// </summary>
            public string LoadMessage
            {
                // Progress text written from the load worker thread and from the detail download
                // tasks.
                get { return _loadMessage; }
                set
                {
                    if (_loadMessage != value)
                    {
                        _loadMessage = value;
                        OnPropertyChanged("LoadMessage");
                    }
                }
            }

            #endregion


            #endregion

            #endregion

            #region 构造器

            /// <summary>
            /// Stores the inputs and starts loading right away, so every construction triggers a
            /// network load.
            /// </summary>
            public MSAKeyEvaluationViewModel(OnlineShop[] shops, bool isDownloadOrderDetail, MSOrderBLL orderBLL, bool isLoadMark)
            {
                this._orderBLL = orderBLL;
                IsDownloadOrderDetail = isDownloadOrderDetail;
                IsLoadMark = isLoadMark;
                this.AliShops = shops;

                this._levels = new ObservableCollection<int>() { 1, 2, 3, 4, 5 };
                this.LoadDatas();
            }

            #endregion

            #region 加载订单

            /// <summary>
            /// 加载订单数据
            /// </summary>
            public void LoadDatas()
            {
                // A new worker is made per call; the completed handler detaches its handlers and
                // disposes it. Two calls in a row run two loads side by side, and whichever
                // finishes later sets Datas last.
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += LoadDatas_DoWork;
                backgroundWorker.RunWorkerCompleted += LoadDatas_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync();
            }

            private void LoadDatas_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
                backgroundWorker.DoWork -= LoadDatas_DoWork;
                backgroundWorker.RunWorkerCompleted -= LoadDatas_RunWorkerCompleted;
                backgroundWorker.Dispose();

                this.IsLoading = false;
                if (e.Error != null)
                {
                    // These three failure types are shown as messages; any other error is rethrown
                    // from the completed handler, which is raised through the synchronization
                    // context captured when RunWorkerAsync was called.
                    if (e.Error is RequestWebException || e.Error is ShopNoLoginException || e.Error is AliApiException)
                    {
                        MessageBoxHelper.ShowMessage(e.Error.Message);
                    }
                    else
                    {
                        throw e.Error;
                    }
                }
                else
                {
                    IEnumerable<EvaluationItem> data = e.Result as IEnumerable<EvaluationItem>;
                    // An empty result leaves Datas as it was and only shows a message, so the
                    // previous list stays on screen.
                    if (data != null && data.Count() > 0)
                    {
                        this.Datas = data.ToArray();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(lang.NotEvaluationOrder);
                    }
                }
            }

            private void LoadDatas_DoWork(object sender, DoWorkEventArgs e)
            {
                // Runs on the worker thread: orders are fetched first and templates afterwards, so
                // on the first load Configs is null until the order fetch returns.
                this.IsLoading = true;
                e.Result = this.GetEvaluationOrder(IsDownloadOrderDetail);
                this.Configs = new ObservableCollection<TemplateEvaluation>();
                this.RefreshConfigs();
            }

            /// <summary>
            /// 刷新配置
            /// </summary>
            public void RefreshConfigs()
            {
                // Saved evaluation templates come from the message-template store; each becomes
                // one TemplateEvaluation carrying its score as Level and SeqId as SqlId.
                var datas = new MsgTemplateBLL().GetMesTemplateFoType(MsgTemplateType.Evaluation);
                this.Configs.RemoveAllForThread(i => true);
                foreach (var item in datas)
                {
                    this.Configs.AddForThread(new TemplateEvaluation() { Content = item.Content, Level = item.EvaluationScore, Title = item.Title, SqlId = item.SeqId });
                }

                // A blank template with level 5 is appended after the saved ones, so Config falls
                // back to it when no template is saved.
                this.Configs.AddForThread(new TemplateEvaluation() { Title = "空模版", Level = 5 });
                this.Config = this.Configs.FirstOrDefault();
            }

            /// <summary>
            /// 加评价订单列表
            /// </summary>
            /// <param name="isDownloadOrderDetail"></param>
            /// <returns></returns>
            public EvaluationItem[] GetEvaluationOrder(bool isDownloadOrderDetail)
            {
                // Results accumulate across shops; a failure in one shop is reported and the loop
                // moves on, keeping any pages already read from the failed shop.
                this.LoadMessage = "正在获取待评价的订单列表……";
                List<EvaluationItem> arrayItems = new List<EvaluationItem>();
                //所有选择的店铺
                foreach (var item in AliShops)
                {
                    try
                    {
                        // pageEnd starts equal to page, so the loop runs at least once; the real
                        // page count is known only after the first call returns totalCount.
                        int page = 1;
                        int pageSize = 50;
                        int pageEnd = page;//总页数
                        while (page <= pageEnd)
                        {
                            if (page > 1)
                            {
                                this.LoadMessage = string.Format("正在获取 {2} 店铺的待评价订单列表……({0}/{1})",
                                    page, pageEnd, item.Nickname);
                            }

                            int totalCount = 0;
                            // The first call returns this page's order ids; the second asks for
                            // the buyer's feedback on just those ids and is skipped when the page
                            // is empty.
                            long[] ids2 = OrderQmApi.Current.GetSellerEvaluationOrderList(item, page, pageSize, out totalCount);
                            EvaluationListorderevaluationGetModel[] ids = new EvaluationListorderevaluationGetModel[] { };
                            if (ids2 != null && ids2.Any())
                            {
                                ids = OrderQmApi.Current.EvaluationListorderevaluationGet(item, ids2);
                            }
                            // The page count is totalCount divided by pageSize, rounded up.
                            // Example: totalCount 120 gives 120 / 50 = 2 with remainder 20, so
                            // pageEnd becomes 3. A totalCount of 0 leaves pageEnd at 1 and the
                            // loop stops after page one.
                            if (totalCount > 0 && page == 1)
                            {
                                pageEnd = totalCount / pageSize;
                                if ((totalCount % pageSize) > 0)
                                {
                                    pageEnd++;
                                }
                            }
                            if (ids2 != null)
                            {
                                foreach (var id in ids2)
                                {
                                    var evaluationItem = new EvaluationItem(new AliOrder(item) { OrderID = id }, false, item);

                                    // Marks are copied from the local order store when either flag
                                    // is set; orders not stored locally get no mark.
                                    if (IsLoadMark || IsDownloadOrderDetail)
                                    {
                                        var aliOrder = this._orderBLL.GetOrderForLocal(id);
                                        if (aliOrder != null)
                                        {
                                            evaluationItem.Marks = aliOrder?.Marks;
                                        }
                                    }
                                    if (ids != null && ids.Any())
                                    {
                                        // Buyer feedback is matched by ParentOrderId, and the
                                        // score gets the suffix "星", so a score of 4 shows as
                                        // "4星".
                                        var bid = ids.FirstOrDefault(s => s.ParentOrderId == id);
                                        if (bid != null)
                                        {
                                            evaluationItem.BuyerEvaluation = bid.BuyerEvaluation + "星";
                                            evaluationItem.BuyerFeedback = bid.BuyerFeedback;
                                        }
                                    }
                                    arrayItems.Add(evaluationItem);
                                }
                            }

                            page++;
                        }
                        // Details are fetched after all of this shop's pages; arrayItems at this
                        // point also holds items from shops handled earlier in the loop, and Start
                        // blocks until its tasks finish.
                        if (isDownloadOrderDetail)
                        {
                            new DownloadEvalutionOrderTaskInfo(this, item, arrayItems).Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        UserInterfaceFactory.Message.ShowDialogMessage(ex.Message);
                    }
                }

                return arrayItems.ToArray();
            }

            #endregion

            #region 数据操作

            /// <summary>
            /// 搜索
            /// </summary>
            public void Search()
            {
                if (!string.IsNullOrEmpty(this.SearchString))
                {
                    // Ids may be separated by ASCII or full-width commas; tokens that do not parse
                    // as long are dropped. Example: "123,abc，456" yields OrderIds {123, 456}. If
                    // no token parses, OrderIds is empty while HasSearch is true, so Filter hides
                    // every row.
                    string[] orderids = this.SearchString.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);
                    List<long> ids = new List<long>();
                    foreach (var item in orderids)
                    {
                        long tid = 0;
                        if (long.TryParse(item, out tid))
                        {
                            ids.Add(tid);
                        }
                    }
                    this.OrderIds = ids.ToArray();
                    this.HasSearch = true;
                }
                else
                {
                    this.HasSearch = false;
                }
                // Refresh is raised in both branches, so clearing the search also redraws the full
                // list.
                this.OnRefresh();
            }

            /// <summary>
            /// 取消执行
            /// </summary>
            private void CancelExecuted()
            {
                // Only sets a flag; evaluation checks it before each shop group, so the orders of
                // the current shop finish before the run stops.
                this._isCancel = true;
                this.Message = lang.CancelEvaluation;
            }

            /// <summary>
            /// 当前评价
            /// </summary>
            public void ToggleExecuted()
            {
                if (this.IsRunning)
                {
                    this.CancelExecuted();
                }
                else
                {
                    // Config.Error holds a validation message for the chosen template; any
                    // non-blank text blocks the start and is shown instead.
                    string err = this.Config.Error;
                    if (string.IsNullOrWhiteSpace(err))
                    {
                        // lang.ComfirmStartEvaluation is filled with the waiting count, the
                        // not-evaluate count, the total, then the template's level and content.
                        if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmStartEvaluation, this.WaitCount, NotEvaluationCount, Datas.Length, this.Config.Level, this.Config.Content)))
                        {
                            // The cancel flag is reset before every start; otherwise a cancel left
                            // over from the previous run would stop the new one before its first
                            // shop.
                            this._isCancel = false;
                            // isSelect false means only items in Wait status get feedback and the
                            // rest are counted as ignored.
                            ThreadProxy.Execute<EvaluationItem[], bool>(this.OnExecuted, this.Datas, false);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(err);
                    }
                }
            }

            /// <summary>
            /// 当前评价
            /// </summary>
            public void ToggleExecuted(EvaluationItem[] evaluations)
            {
                if (this.IsRunning)
                {
                    this.CancelExecuted();
                }
                else
                {
                    string err = this.Config.Error;
                    if (string.IsNullOrWhiteSpace(err))
                    {
                        // For a selection, the first two counts become the selected rows and the
                        // remaining rows of Datas.
                        if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmStartEvaluation, evaluations.Length, Datas.Length - evaluations.Length, Datas.Length, this.Config.Level, this.Config.Content)))
                        {
                            this._isCancel = false;
                            // isSelect true makes evaluation post feedback for every passed item,
                            // including ones already Completed, Error or NotEvaluation.
                            ThreadProxy.Execute<EvaluationItem[], bool>(this.OnExecuted, evaluations, true);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(err);
                    }
                }
            }

            /// <summary>
            /// 开始执行评价
            /// </summary>
            private void OnExecuted(EvaluationItem[] evaluations, bool isSelect)
            {
                // IsRunning stays true for the whole run, and the finally block clears it even
                // when evaluation throws; the exception text ends up in Message.
                this.IsRunning = true;
                this.Message = "开始评价……";
                try
                {
                    this.evaluation(evaluations, isSelect);
                }
                catch (Exception ex)
                {
                    this.Message = ex.Message;
                }
                finally
                {
                    this.IsRunning = false;
                }
            }

            private void evaluation(EvaluationItem[] datas,bool isSelect)
            {
                // The module check comes first; when it fails nothing is posted and only Message
                // changes.
                if (VerifyHelper.VerifyAli(Modules.AkeyEvaluation, false, true))
                {
                    if (datas != null)
                    {
                        int sCount = 0;
                        int eCount = 0;
                        int ignoreCount = 0;
                        // Items are grouped by CurrentShop, so cancellation is checked once per
                        // shop rather than once per order.
                        var shopDatas = datas.GroupBy(i => i.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());
                        int cIndex = 0;
                        foreach (var shopData in shopDatas)
                        {
                            if (this._isCancel)
                            {
                                break;
                            }
                            foreach (var item in shopData.Value)
                            {
                                // Example: 10 items of which 3 are Completed, with isSelect false,
                                // give 7 posts and ignoreCount 3; cIndex counts only posted items,
                                // so the progress ends at 7 of 10.
                                if (item.Status == EvaluationStatus.Wait || isSelect)
                                {
                                    string message = string.Empty;
                                    bool isNew = false;
                                    this.Message = string.Format(lang.EvaluationMessageFormat, ++cIndex, datas.Length, sCount, eCount, ignoreCount);
                                    // Up to three attempts per order: a true result ends the loop,
                                    // an AliApiException ends it at once with its message, and any
                                    // other exception or a false result tries again.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        try
                                        {
                                            if (OrderQmApi.Current.SaveSellerFeedback(item.CurrentShop, item.OrderId, this.Config.Level, this.Config.Content))
                                            {
                                                isNew = true;
                                                break;
                                            }
                                        }
                                        catch (AliApiException aex)
                                        {
                                            message = aex.Message;
                                            break;
                                        }
                                        catch (Exception ex)
                                        {
                                            message = ex.Message;
                                        }
                                    }
                                    // Without success the item becomes Error with the last
                                    // captured message, which stays empty when all three attempts
                                    // returned false without throwing.
                                    if (isNew)
                                    {
                                        item.Status = EvaluationStatus.Completed;
                                        item.Message = string.Empty;
                                        sCount++;
                                    }
                                    else
                                    {
                                        item.Status = EvaluationStatus.Error;
                                        item.Message = message;
                                        eCount++;
                                    }
                                }
                                else
                                {
                                    ignoreCount++;
                                }
                            }
                        }
                        // A cancel that arrives during the last shop still reports as cancelled,
                        // although every shop was processed.
                        if (this._isCancel)
                        {
                            this.Message = lang.SuccessCancelEvaluation;
                        }
                        else
                        {
                            this.Message = string.Format(lang.EvaluationCompletedMessageFormat,
                                sCount, eCount, ignoreCount);
                        }
                    }
                    else
                    {
                        this.Message = lang.NotEvaluationOrder;
                    }
                }
                else
                {
                    Message = @"您没有开通该功能或已过期";
                }
            }


            #region 过滤

            /// <summary>
            /// 过滤
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public bool Filter(object value)
            {
                EvaluationItem model = value as EvaluationItem;
                if (model != null)
                {
                    // With no active search every EvaluationItem passes; with one, only rows whose
                    // OrderId is in OrderIds pass. Objects of other types, and null, are rejected.
                    if (this.HasSearch && this.OrderIds != null)
                    {
                        //搜索订单Id
                        if (this.OrderIds.Contains(model.OrderId))
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
                return false;
            }

            #endregion

            #region 不评价的订单

            private string GetSaveNotEvaluationFilePath()
            {
                // The file sits under AppUtility.ExecPath in Platforms\Ali\Data; File.WriteAllText
                // does not create missing folders, so saving needs that folder to exist.
                return Path.Combine(AppUtility.ExecPath, "Platforms\\Ali\\Data", "MSNotEvaluation.dat");
            }

            internal void SaveNotEvaluationOrderIds(IList<long> orderIds)
            {
                // One order id per line; an empty list writes an empty file rather than deleting
                // it.
                File.WriteAllText(this.GetSaveNotEvaluationFilePath(), string.Join(Environment.NewLine, orderIds));
            }


            internal long[] ReadNotEvaluationOrderIds()
            {
                if (File.Exists(this.GetSaveNotEvaluationFilePath()))
                {
                    var lines = File.ReadAllLines(this.GetSaveNotEvaluationFilePath());
                    List<long> orderIds = new List<long>();
                    long v;
                    foreach (var line in lines)
                    {
                        // Lines that do not parse, such as blank ones, are skipped, and a repeated
                        // id is kept once; a missing file reads as no ids.
                        if (long.TryParse(line, out v) && !orderIds.Contains(v))
                        {
                            orderIds.Add(v);
                        }
                    }

                    return orderIds.ToArray();
                }
                else
                {
                    return new long[0];
                }
            }

            #endregion

            #region INotifyPropertyChanged 成员

            /// <summary>
            /// Separate from PropertyChanged and raised only by Search, it tells the window to
            /// re-filter the list.
            /// </summary>
            public event EventHandler Refresh;

            protected void OnRefresh()
            {
                if (Refresh != null)
                {
                    Refresh(this, EventArgs.Empty);
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #endregion
        }

        #endregion
        /// <summary>
        /// 查询订单下载详情
        /// </summary>
        private class DownloadEvalutionOrderTaskInfo
        {
            private readonly OnlineShop _shop;
            private readonly List<EvaluationItem> _datas;
            private Task[] _downloadTask;
            /// <summary>
            /// Shared cursor for the five tasks; it starts at -1 so the first Interlocked.Increment
            /// yields index 0.
            /// </summary>
            private int _currentIndex=-1;
            private MSAKeyEvaluationViewModel _viewModels;
            private readonly IOrderApi _orderAPI;

            /// <summary>
            /// Counts only successful downloads and is changed inside the lock in DoWork; failed
            /// items are not counted, so the progress can stop below the total.
            /// </summary>
            private int _finishCount;

            /// <summary>
            /// The list is the one GetEvaluationOrder is filling; that method adds nothing while
            /// Start runs, because Start blocks the calling thread.
            /// </summary>
            public DownloadEvalutionOrderTaskInfo(MSAKeyEvaluationViewModel viewModel, OnlineShop shop, List<EvaluationItem> datas)
            {
                this._viewModels = viewModel;
                this._shop = shop;
                this._datas = datas;
                this._orderAPI = OrderQmApi.Current;
            }
            public bool IsCanceled { get; private set; }
            public void Start()
            {
                this._viewModels.LoadMessage = "正在获取待评价的订单详情……";
                // The null check makes a second Start on the same instance only reset LoadMessage.
                if (this._downloadTask == null)
                {
                    // Five tasks pull indexes from one counter, so each item is handled by exactly
                    // one task however the work is spread.
                    this._downloadTask = new Task[5];
                    for (int i = 0; i < this._downloadTask.Length; i++)
                    {
                        this._downloadTask[i] = new Task(this.DoWork);
                        this._downloadTask[i].Start();
                    }
                    try
                    {
                        // WaitAll blocks the calling worker thread until all five tasks end, so
                        // the load does not move to the next shop before the details arrive.
                        Task.WaitAll(this._downloadTask);
                    }
                    finally
                    {
                        for (int j = 0; j < this._downloadTask.Length; j++)
                        {
                            this._downloadTask[j].Dispose();
                        }
                    }
                }
            }
            private void DoWork()
            {
                while (true)
                {
                    // Interlocked.Increment hands out each index once. Example: with 12 items,
                    // indexes 0 to 11 are claimed; each task then draws a value of 12 or more and
                    // exits.
                    int current = Interlocked.Increment(ref this._currentIndex);
                    if (current >= this._datas.Count)
                    {
                        break;
                    }
                    EvaluationItem item = this._datas[current];

                    try
                    {
                       
                        // A failed request is swallowed below and leaves that item's
                        // EvaluationOrder unchanged.
                        item.EvaluationOrder = this._orderAPI.GetEvaluationOrder(item.CurrentShop, item.OrderId);

                        // The lock keeps the _finishCount increments and the progress text
                        // consistent between the five tasks.
                        lock (this)
                        {
                            this._finishCount++;
                            this._viewModels.LoadMessage = string.Format("正在获取 {2} 店铺的待评价的订单详情……({0}/{1})", this._finishCount, this._datas.Count, this._shop.Nickname);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

    }
}
