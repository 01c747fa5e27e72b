/*
 * Shows a shop's orders that are waiting for the seller's evaluation and submits evaluations for
 * them with a chosen template. The nested view model pages through the order list on a
 * BackgroundWorker, can fetch order details with five parallel tasks, and submits evaluations on a
 * ThreadProxy thread while the window's buttons start or cancel the run. Order ids whose items
 * have the NotEvaluation status are saved to a per-shop file and re-applied each time a new list
 * is loaded. The status counters and that file are recomputed whenever an item raises
 * StatusChanged. Searching by order or product id and the user's column layout are handled in the
 * window's code-behind through the view model's Filter and Refresh.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using JSON.GTA.Ali.Entity;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Exceptions;
using JSON.GTA.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ListView = JSON.GTA.Controls.MultiFonctionListView;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// AKeyEvaluation.xaml 的交互逻辑
    /// </summary>
    public partial class AKeyEvaluation : BaseWindow
    {
        /// <summary>
        /// View model bound as the window's DataContext. The constructor starts loading at once, so
        /// Datas, Configs and Config stay null until the background load finishes.
        /// </summary>
        class EvaluationViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Fixed score choices 1 to 5. They are filled after LoadDatas has already started the
            /// background load.
            /// </summary>
            private readonly ObservableCollection<int> _levels;
            public ObservableCollection<int> Levels => _levels;
            /// <summary>
            /// The four flags are read by LoadDatas_DoWork when it runs, not when it is queued.
            /// Refresh_Click changes three of them and then calls LoadDatas again.
            /// </summary>
            public bool IsDownloadOrderDetail;
            public bool IsDownloadCenterCount;
            public bool IsDownloadMsgCount;
            public bool IsLoadMark;
            /// <summary>
            /// Order business object for CurrentShop. It supplies local marks, the license check
            /// and the evaluation call.
            /// </summary>
            private JSON.GTA.Ali.BLL.Order _bll;
            /// <summary>
            /// Fetches details for a shared list of items with five worker tasks. Each task claims
            /// the next index through an atomic counter, and Start blocks until every task has
            /// finished.
            /// </summary>
            class DownloadEvalutionOrderTaskInfo
            {
                private readonly OnlineShop _shop;
                private readonly List<EvaluationItem> _datas;
                private readonly bool _isOrderMsgCount;
                private readonly bool _isMsgCenterCount;
                private Task[] _downloadTask;
                private EvaluationViewModel _viewModels;
                /// <summary>
                /// _finishCount is only changed under the lock in DoWork. _currentIndex starts at
                /// -1 so that the first Interlocked.Increment hands out index 0.
                /// </summary>
                private int _finishCount;
                private int _currentIndex = -1;

                /// <summary>
                /// Only stores its arguments; nothing is fetched until Start is called.
                /// </summary>
                public DownloadEvalutionOrderTaskInfo(EvaluationViewModel viewModel,OnlineShop shop, List<EvaluationItem> datas, bool isOrderMsgCount, bool isMsgCenterCount)
                {
                    _viewModels = viewModel;
                    this._shop = shop;
                    this._datas = datas;
                    this._isOrderMsgCount = isOrderMsgCount;
                    this._isMsgCenterCount = isMsgCenterCount;
                }

                public bool IsCanceled { get; private set; }

                /// <summary>
                /// Runs the download on the calling thread, which is the BackgroundWorker thread of
                /// GetEvaluationOrder, and blocks it until the work is done. The null check means a
                /// second call on the same instance returns without fetching anything.
                /// </summary>
                public void Start()
                {
                    _viewModels.LoadMessage = "正在获取待评价的订单详情……";
                    if (_downloadTask == null)
                    {
                        // Five tasks each run DoWork. With 23 items they share the indexes 0 to 22
                        // between them, and each task exits as soon as its own increment returns
                        // 23 or more.
                        _downloadTask = new Task[5];
                        for (var i = 0; i < _downloadTask.Length; i++)
                        {
                            _downloadTask[i] = new Task(DoWork);
                            _downloadTask[i].Start();
                        }
                        try
                        {
                            // The finally block disposes the tasks whether WaitAll returns
                            // normally or throws.
                            Task.WaitAll(_downloadTask);
                        }
                        finally
                        {
                            for (var i = 0; i < _downloadTask.Length; i++)
                            {
                                _downloadTask[i].Dispose();
                            }
                        }
                    }
                }

                void DoWork()
                {
                    while (true)
                    {
                        // The atomic increment gives every worker a distinct index without a lock.
                        // For example, two workers incrementing from 4 receive 5 and 6, never both
                        // 5.
                        var index = Interlocked.Increment(ref _currentIndex);
                        // Once the counter reaches Count, each worker breaks. The counter keeps
                        // growing past Count as the other workers hit it, which only makes them
                        // stop too.
                        if (index >= _datas.Count)
                        {
                            break;
                        }
                        var data = _datas[index];
                        try
                        {
                            // Each worker writes only to the item at its own index, so no two
                            // tasks set the same item's EvaluationOrder.
                            data.EvaluationOrder =
                                JSON.GTA.Ali.BLL.Order.EnsureInstance(_shop)
                                    .GetEvaluationOrder(data.OrderId, _isOrderMsgCount, _isMsgCenterCount);
                        }
                        catch (Exception ex)
                        {
                            // A failure on one order shows its message, leaves that item's
                            // EvaluationOrder unchanged, and the worker moves on to the next
                            // index.
                            MessageBoxHelper.ShowMessage(ex.Message);
                        }
                        finally
                        {

                            // The lock makes the increment and the progress text consistent across
                            // the five tasks, for example "(7/23)". Because this runs in the
                            // finally block, failed orders also count toward the total.
                            lock (this)
                            {
                                _finishCount++;
                                _viewModels.LoadMessage = string.Format("正在获取待评价的订单详情……({0}/{1})", _finishCount, _datas.Count);
                            }
                        }
                    }
                }
            }
            #region 下载评价验货宝订单

            /// <summary>
            /// The flags are assigned before LoadDatas because the worker's DoWork reads them.
            /// </summary>
            public EvaluationViewModel(OnlineShop currentShop, bool isDownloadOrderDetail, bool isDownloadCenterCount,
                bool isDownloadMsgCount, bool isLoadMark)
            {
                CurrentShop = currentShop;
                _bll = JSON.GTA.Ali.BLL.Order.EnsureInstance(CurrentShop);

                IsDownloadOrderDetail = isDownloadOrderDetail;
                IsDownloadCenterCount = isDownloadCenterCount;
                IsDownloadMsgCount = isDownloadMsgCount;
                IsLoadMark = isLoadMark;
                LoadDatas();

                _levels = new ObservableCollection<int>(new[] { 1, 2, 3, 4, 5 });
            }

            /// <summary>
            /// Each call creates a new BackgroundWorker. DoWork runs on a pool thread, and
            /// RunWorkerCompleted is raised through the synchronization context that was current
            /// when RunWorkerAsync was called.
            /// </summary>
            public void LoadDatas()
            {
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += LoadDatas_DoWork;
                backgroundWorker.RunWorkerCompleted += LoadDatas_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync();
            }

            /// <summary>
            /// Detaches both handlers and disposes the worker. IsLoading is cleared before the
            /// error check so the loading state ends on every path.
            /// </summary>
            private void LoadDatas_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                var backgroundWorker = (BackgroundWorker) sender;
                backgroundWorker.DoWork -= LoadDatas_DoWork;
                backgroundWorker.RunWorkerCompleted -= LoadDatas_RunWorkerCompleted;
                backgroundWorker.Dispose();
                IsLoading = false;
                if (e.Error != null)
                {
                    // Request, login and Ali API errors are shown as a message and leave Datas
                    // unchanged. Any other error is rethrown from the completion handler.
                    if (e.Error is RequestWebException || e.Error is ShopNoLoginException || e.Error is AliApiException)
                    {
                        MessageBoxHelper.ShowMessage(e.Error.Message);
                        return;
                    }
                    else
                    {
                        throw e.Error;
                    }
                }

                // DoWork stores an EvaluationItem array. A null or empty result shows the
                // no-orders message and keeps the previous Datas.
                var datas = e.Result as IEnumerable<EvaluationItem>;

                if (datas != null && datas.Count() > 0)
                    Datas = datas.ToArray();
                else
                    MessageBoxHelper.ShowMessage(lang.NotEvaluationOrder);
            }

            /// <summary>
            /// Sets IsLoading from the worker thread. On every load, Configs is replaced with a new
            /// empty collection that RefreshConfigs then fills.
            /// </summary>
            private void LoadDatas_DoWork(object sender, DoWorkEventArgs e)
            {
                IsLoading = true;
                e.Result = GetEvaluationOrder(IsDownloadOrderDetail, IsDownloadCenterCount, IsDownloadMsgCount);
                Configs = new ObservableCollection<TemplateEvaluation>();
                RefreshConfigs();
            }

            /// <summary>
            /// Clears and refills Configs with the stored evaluation templates, appends a blank
            /// template, and selects the first entry. Since the blank one is always added, Config
            /// is not null once this has run. The template window's callback also calls this off
            /// the UI thread, which is why it changes Configs only through the ForThread helpers.
            /// </summary>
            public void RefreshConfigs()
            {
                var cfgs = new JSON.GTA.BLL.MsgTemplateBLL().GetMesTemplateFoType(MsgTemplateType.Evaluation);
                Configs.RemoveAllForThread(i => true);
                foreach (var cfg in cfgs)
                {
                    Configs.AddForThread(new TemplateEvaluation()
                        {Content = cfg.Content, Level = cfg.EvaluationScore, Title = cfg.Title,SqlId = cfg.SeqId});
                }
                // The blank template has no Content and a Level of 5. Being last, it is selected
                // only when no stored templates exist.
                Configs.AddForThread(new TemplateEvaluation() {Title = "空模版", Level = 5});
                Config = Configs.FirstOrDefault();
            }

            /// <summary>
            /// Pages through the seller's evaluation list 10 orders at a time. pageCount starts at
            /// 1 so the first request always runs, and it is recomputed from the total that the
            /// first page reports.
            /// </summary>
            public EvaluationItem[] GetEvaluationOrder(bool isDownloadOrderDetail, bool isDownloadCenterCount,
                bool isDownloadMsgCount)
            {
                var page = 1;
                var pageSize = 10;
                //根据总条数算出总页数
                var pageCount = page;
                var totalCount = 0;
                LoadMessage = "正在获取待评价的订单列表……";
                var datas = new List<EvaluationItem>();
                try
                {
                    for (; page <= pageCount; page++)
                    {
                        if (page > 1)
                        {
                            LoadMessage = $"正在获取待评价的订单列表……({page}/{pageCount}页)";
                        }
                        // totalCount is filled by the API call for every page, but only the value
                        // from page 1 sets pageCount.
                        long[] evalutionOrder = OrderQmApi.Current.GetSellerEvaluationOrderList(CurrentShop, page, pageSize, out totalCount);
                        if (totalCount > 0 && page == 1)
                        {
                            // Ceiling division. A total of 23 gives 23/10 = 2, and the remainder 3
                            // adds a page, so there are 3 pages. A total of 20 gives exactly 2
                            // pages.
                            pageCount = totalCount/pageSize;
                            if (totalCount%pageSize > 0)
                            {
                                pageCount ++;
                            }
                        }
                        // A null page adds no items, and the loop still moves on to the next page.
                        if (evalutionOrder != null)
                        {
                            foreach (var item in evalutionOrder)
                            {
                                var edata = new EvaluationItem(
                                    new AliOrder(CurrentShop) {OrderID = item},
                                    false, CurrentShop);
                                // With IsLoadMark set, marks are copied from the locally stored
                                // order when one exists for this id.
                                if (IsLoadMark)
                                {
                                    var localOrder = _bll.GetOrderForLocal(item);
                                    if (localOrder != null)
                                    {
                                        edata.Marks = localOrder?.Marks;
                                    }
                                }
                                datas.Add(edata);
                            }
                        }
                    }

                    // Details are fetched only after all pages are read, so the task list is
                    // complete. Start blocks this worker thread until every item has been tried.
                    if (isDownloadOrderDetail)
                    {
                        var st = new DownloadEvalutionOrderTaskInfo(this,CurrentShop, datas, isDownloadMsgCount, isDownloadCenterCount);
                        st.Start();
                    }
                }
                catch (Exception ex)
                {
                    // An exception while paging or fetching details shows a dialog and returns the
                    // items gathered so far. For example, a failure on page 3 still returns the
                    // items from pages 1 and 2.
                    UserInterfaceFactory.Message.ShowDialogMessage(ex.Message);
                }
                return datas.ToArray();
            }

            private void SetLoadProgressMessage(string message)
            {
                LoadMessage = message;
            }

            #endregion

            #region binding property

            private bool _isLoading;

            /// <summary>
            /// Like every bound property here, it raises PropertyChanged only when the value
            /// actually changes.
            /// </summary>
            public bool IsLoading
            {
                get { return _isLoading; }
                set
                {
                    if (_isLoading != value)
                    {
                        _isLoading = value;
                        OnPropertyChanged("IsLoading");
                    }
                }
            }

            private string _loadMessage;

            /// <summary>
            /// Written from the paging loop and from all five detail tasks, so the bound text shows
            /// whichever update came last.
            /// </summary>
            public string LoadMessage
            {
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

            public OnlineShop CurrentShop { get; private set; }

            private TemplateEvaluation _config;

            /// <summary>
            /// The selected template. ToggleExecuted checks its Error, and the evaluation loop
            /// submits its Level and Content.
            /// </summary>
            public TemplateEvaluation Config
            {
                get { return _config; }
                set
                {
                    if (_config != value)
                    {
                        _config = value;
                        OnPropertyChanged("Config");
                    }
                }
            }

            private ObservableCollection<TemplateEvaluation> _configs;

            public ObservableCollection<TemplateEvaluation> Configs
            {
                get { return _configs; }
                set
                {
                    if (_configs != value)
                    {
                        _configs = value;
                        OnPropertyChanged("Configs");
                    }
                }
            }
            #region INotifyPropertyChanged 成员

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// With no subscribers, nothing is raised.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
            private EvaluationItem[] _datas;

            /// <summary>
            /// Only the load-completion handler assigns this. The setter marks items from the saved
            /// id file, recounts the statuses, and subscribes to each item's StatusChanged.
            /// </summary>
            public EvaluationItem[] Datas
            {
                get { return _datas; }
                private set
                {
                    if (_datas != value)
                    {
                        if (value != null)
                        {

                            foreach (var item in value)
                            {
                                item.StatusChanged -= data_StatusChanged;
                            }
                        }
                        _datas = value;
                        OnPropertyChanged("Datas");

                        // Ids from the file that match no current item are ignored.
                        // CountAndSaveNotEvaluation then rewrites the file with only the ids of
                        // current items whose status is NotEvaluation. For example, if the file
                        // holds 1001 and 1002 and the list holds only 1002, the file afterwards
                        // holds at most 1002.
                        var orderIds = ReadNotEvaluationOrderIds();
                        foreach (var orderId in orderIds)
                        {
                            var item = Datas.FirstOrDefault(i => i.OrderId == orderId);
                            if (item != null)
                                item.IsNotEvaluation = true;
                        }
                        CountAndSaveNotEvaluation();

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
            /// Any item's status change recounts all items and rewrites the saved file.
            /// </summary>
            void data_StatusChanged(object sender, EventArgs e)
            {
                CountAndSaveNotEvaluation();
            }

            /// <summary>
            /// The counts array is indexed by the integer value of Status, so it has exactly four
            /// slots. The assignments below map them to wait, completed, error and not-evaluated,
            /// and a status value outside 0 to 3 would throw.
            /// </summary>
            void CountAndSaveNotEvaluation()
            {
                var ps = new List<long>();
                var counts = new int[4];
                foreach (var item in Datas)
                {
                    counts[(int)item.Status]++;
                    if (item.Status == EvaluationStatus.NotEvaluation)
                    {
                        ps.Add(item.OrderId);
                    }
                }
                WaitCount = counts[0];
                CompletedCount = counts[1];
                ErrorCount = counts[2];
                NotEvaluationCount = counts[3];
                // The file is rewritten on every recount, which can happen for each item's status
                // change during a run.
                SaveNotEvaluationOrderIds(ps);
            }

            private int _waitCount;

            public int WaitCount
            {
                get { return _waitCount; }
                private set
                {
                    if (_waitCount != value)
                    {
                        _waitCount = value;
                        OnPropertyChanged("WaitCount");
                    }
                }
            }

            private int _completedCount;

            public int CompletedCount
            {
                get { return _completedCount; }
                private set
                {
                    if (_completedCount != value)
                    {
                        _completedCount = value;
                        OnPropertyChanged("CompletedCount");
                    }
                }
            }

            private int _errorCount;

            public int ErrorCount
            {
                get { return _errorCount; }
                private set
                {
                    if (_errorCount != value)
                    {
                        _errorCount = value;
                        OnPropertyChanged("ErrorCount");
                    }
                }
            }

            private int _notEvaluationCount;

            public int NotEvaluationCount
            {
                get { return _notEvaluationCount; }
                private set
                {
                    if (_notEvaluationCount != value)
                    {
                        _notEvaluationCount = value;
                        OnPropertyChanged("NotEvaluationCount");
                    }
                }
            }

            private bool _isRunning;

            /// <summary>
            /// True while OnExecuted runs. The window's OnClosing checks it before letting the
            /// window close.
            /// </summary>
            public bool IsRunning
            {
                get { return _isRunning; }
                private set
                {
                    if (_isRunning != value)
                    {
                        _isRunning = value;
                        OnPropertyChanged("IsRunning");
                    }
                }
            }

            private string _message;

            /// <summary>
            /// Progress and result text for the evaluation run.
            /// </summary>
            public string Message
            {
                get { return _message; }
                private set
                {
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }

            /// <summary>
            /// Acts as a start/cancel toggle. While a run is active it only sets the cancel flag.
            /// Otherwise it shows the template's Error if there is one, or asks for confirmation
            /// with the wait, not-evaluated and total counts, then runs OnExecuted over all Datas
            /// with isSelect false, so only items in Wait status are submitted.
            /// </summary>
            public void ToggleExecuted()
            {
                if (IsRunning)
                {
                    CancelExecuted();
                }
                else
                {
                    var errorMessage = Config?.Error;
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmStartEvaluation, WaitCount, NotEvaluationCount, Datas.Length, Config.Level, Config.Content)))
                        {
                            _isCancel = false;
                            ThreadProxy.Execute(OnExecuted, Datas, false);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(errorMessage);
                    }
                }
            }

            /// <summary>
            /// Variant for the selected rows. The confirmation shows the selected count and the
            /// remainder of Datas, and isSelect true means every selected item is submitted
            /// whatever its status.
            /// </summary>
            public void ToggleExecuted(EvaluationItem[] items)
            {
                if (IsRunning)
                {
                    CancelExecuted();
                }
                else
                {
                    var errorMessage = Config.Error;
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmStartEvaluation, items.Length, Datas.Length - items.Length, Datas.Length, Config.Level, Config.Content)))
                        {
                            _isCancel = false;
                            ThreadProxy.Execute(OnExecuted, items, true);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(errorMessage);
                    }
                }
            }

            /// <summary>
            /// Set by CancelExecuted and reset before each run. The evaluation loop reads it
            /// between items.
            /// </summary>
            private bool _isCancel;

            /// <summary>
            /// Cancelling does not interrupt the order being submitted; the loop stops before the
            /// next item.
            /// </summary>
            private void CancelExecuted()
            {
                _isCancel = true;
                Message = lang.CancelEvaluation;
            }

            /// <summary>
            /// Runs on the ThreadProxy thread. The finally block resets IsRunning even when
            /// evaluation throws, and the exception text goes to Message.
            /// </summary>
            private void OnExecuted(EvaluationItem[] datas, bool isSelect)
            {
                IsRunning = true;
                Message = "开始评价……";
                try
                {
                    evaluation(datas, isSelect);
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                }
                finally
                {
                    IsRunning = false;
                }
            }

            /// <summary>
            /// Requires the license flag on the order object. Each eligible item gets up to three
            /// submission attempts and ends as Completed or Error, and the counters feed the
            /// progress and summary text.
            /// </summary>
            private void evaluation(EvaluationItem[] datas,bool isSelect)
            {
                if (_bll.IsLicense)
                {
                    if (datas != null)
                    {
                        var successCount = 0;
                        var failureCount = 0;
                        var waitCount = 0;
                        for (var i = 0; i < datas.Length; i++)
                        {
                            if (_isCancel)
                            {
                                break;
                            }
                            // Example: with 10 items of which 6 are in Wait and isSelect false, 6
                            // are submitted and the other 4 are added to waitCount as skipped.
                            if ((datas[i].Status == EvaluationStatus.Wait) || isSelect)
                            {
                                var failureMessage = string.Empty;
                                bool isSuccess = false;
                                Message = string.Format(lang.EvaluationMessageFormat,
                                    i + 1, datas.Length, successCount, failureCount, waitCount);
                                // A false result or a general exception leads to another attempt,
                                // keeping the last exception message. An AliApiException stops the
                                // attempts at once. If all three attempts return false without
                                // throwing, the item becomes Error with an empty message.
                                for (var j = 0; j < 3; j++)
                                {

                                    try
                                    {
                                        if (_bll.Evaluation(datas[i].OrderId, Config.Level, Config.Content))
                                        {
                                            isSuccess = true;
                                            break;
                                        }
                                    }
                                    catch(AliApiException ex)
                                    {
                                        failureMessage = ex.Message;
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        failureMessage = ex.Message;
                                    }
                                }

                                if (isSuccess)
                                {
                                    datas[i].Status = EvaluationStatus.Completed;
                                    datas[i].Message = string.Empty;
                                    successCount++;
                                }
                                else
                                {
                                    datas[i].Status = EvaluationStatus.Error;
                                    datas[i].Message = failureMessage;
                                    failureCount++;
                                }
                            }
                            else
                            {
                                waitCount++;
                            }
                        }
                        // After a cancel, the cancel text replaces the summary, so the counts are
                        // not shown.
                        if (_isCancel)
                        {
                            Message = lang.SuccessCancelEvaluation;
                        }
                        else
                        {
                            Message = string.Format(lang.EvaluationCompletedMessageFormat, successCount, failureCount, waitCount);
                        }
                    }
                    else
                    {
                        Message = lang.NotEvaluationOrder;
                    }
                }
                else
                {
                    Message = "您没有开通该功能或已过期";
                }
            }

            #endregion

            #region 未评价记录
            /// <summary>
            /// Writes one id per line and replaces the whole file each time. An empty list leaves
            /// an empty file.
            /// </summary>
            internal void SaveNotEvaluationOrderIds(IList<long> orderIds)
            {
                File.WriteAllText(GetSaveNotEvaluationFilePath(), string.Join(Environment.NewLine, orderIds));
            }

            /// <summary>
            /// Skips lines that are not numbers, and repeated ids. A missing file gives an empty
            /// array. For example, the lines "12", "abc", "12", "34" give [12, 34].
            /// </summary>
            internal long[] ReadNotEvaluationOrderIds()
            {
                if (File.Exists(GetSaveNotEvaluationFilePath()))
                {
                    var ids = File.ReadAllLines(GetSaveNotEvaluationFilePath());
                    var list = new List<long>();
                    long orderId;
                    foreach (var item in ids)
                    {
                        if (long.TryParse(item, out orderId) && !list.Contains(orderId))
                        {
                            list.Add(orderId);
                        }
                    }
                    return list.ToArray();
                }
                return new long[0];
            }

            /// <summary>
            /// The file sits in the shop's database directory, so each shop keeps its own list.
            /// </summary>
            string GetSaveNotEvaluationFilePath()
            {
                return Path.Combine(CurrentShop.GetShopDBPath(true), "NotEvaluation.dat");
            }
            #endregion
            #region 搜索判断

            private string _searchString;

            /// <summary>
            /// Set by Search and read by Filter.
            /// </summary>
            private long[] OrderIds = null;

            private bool HasSearch = false;

            public string SearchString
            {
                get
                {
                    return _searchString;
                }
                set
                {
                    if (_searchString != value)
                    {
                        _searchString = value;
                        OnPropertyChanged("SearchString");
                    }
                }
            }
            /// <summary>
            /// 当筛选列表显示
            /// </summary>
            public event EventHandler Refresh;
            protected void OnRefresh()
            {
                if (Refresh != null)
                    Refresh.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Splits on ASCII and full-width commas and drops entries that are not numbers, so
            /// "123，abc,456" gives [123, 456]. If every entry is invalid, OrderIds is empty while
            /// HasSearch is true, and Filter then hides all items. An empty string turns the search
            /// off. Refresh is raised in every case so the list reapplies the filter.
            /// </summary>
            public void Search()
            {
                if (!string.IsNullOrEmpty(SearchString))
                {
                    var str = SearchString.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);
                    var list = new List<long>();
                    long lvalue;
                    foreach (var item in str)
                    {
                        if (long.TryParse(item, out lvalue))
                        {
                            list.Add(lvalue);
                        }
                    }
                    OrderIds = list.ToArray();
                    HasSearch = true;
                }
                else
                {
                    HasSearch = false;
                }
                OnRefresh();
            }

            /// <summary>
            /// Rejects anything that is not an EvaluationItem and accepts everything while no
            /// search is active. During a search, an item passes when its order id or any product
            /// id from its downloaded details is among the searched ids. Product ids exist only for
            /// items whose details were fetched.
            /// </summary>
            public bool Filter(object value)
            {
                var item = value as EvaluationItem;
                if (item != null)
                {
                    if (HasSearch && OrderIds != null)
                    {
                        var productIds = item.EvaluationOrder?.ProductIds;
                        if (productIds != null)
                        {
                            for (int i = 0; i < productIds.Length; i++)
                            {
                                if (OrderIds.Contains(productIds[i]))
                                {
                                    return true;
                                }
                            }
                        }
                        if (OrderIds.Contains(item.OrderId))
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
        }

        private EvaluationViewModel _viewModel;

        public OnlineShop OwnerShop { get; set; }

        /// <summary>
        /// True when the saved column configuration resolved to at least one column.
        /// </summary>
        private bool _isCustomDislpayColumn;

        /// <summary>
        /// Key under which the column layout is read and saved.
        /// </summary>
        private const string AKeyEvaluGridViewConfigKey = "Ali.OrderAKeyEvaluList";

        /// <summary>
        /// Creating the view model starts the background load. The template button is hidden for
        /// non-main accounts, and the message button is shown only when order details are being
        /// downloaded.
        /// </summary>
        public AKeyEvaluation(OnlineShop currentShop, bool isDownloadOrderDetail, bool isDownloadCenterCount, bool isDownloadMsgCount, bool isLoadMark)
        {
            InitializeComponent();
            this.OwnerShop = currentShop;
            DataContext = _viewModel = new EvaluationViewModel(currentShop, isDownloadOrderDetail, isDownloadCenterCount, isDownloadMsgCount, isLoadMark);
            UpdateAKeyEvaluVeiwColumns(true);
            _viewModel.Refresh += _viewModel_Refresh;
            if (!AppContext.IsMainAccount)
            {
                setterTemplate.Visibility = Visibility.Collapsed;
            }
            if (isDownloadOrderDetail)
            {
                sendOderMessage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The editor receives only stored templates (SqlId greater than 0), so the appended blank
        /// template is left out.
        /// </summary>
        private void ConfigTemplate_Click(object sender, RoutedEventArgs e)
        {
            var wind = new EvaluationTemplate(_viewModel.Configs.Where(i => i.SqlId > 0).ToArray(), WindowCloseFunc);
            wind.ShowDialog();
        }

        /// <summary>
        /// Errors from the template window are shown, and the templates are reloaded on a
        /// ThreadProxy thread either way.
        /// </summary>
        void WindowCloseFunc(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            ThreadProxy.Execute(_viewModel.RefreshConfigs);
        }

        private void Evaluation_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ToggleExecuted();
        }

        /// <summary>
        /// While a run is active, Yes hides the window and keeps the run going, Cancel keeps the
        /// window open, and No lets it close. Any result other than false cancels the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_viewModel.IsRunning)
            {
                var result = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmIsContinueEvaluate);
                e.Cancel = result != false;
                if (result == true)
                {
                    this.Hide();
                }
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Copies three download flags from the selection dialog and reloads. IsLoadMark keeps its
        /// original value.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            var selectWin = new SelectAKeyEvaluation() ;
            if (selectWin.ShowDialog() == true)
            {
                _viewModel.IsDownloadOrderDetail = selectWin._viewModel.IsDownloadOrderDetail;
                _viewModel.IsDownloadCenterCount = selectWin._viewModel.IsDownloadCenterCount;
                _viewModel.IsDownloadMsgCount = selectWin._viewModel.IsDownloadMsgCount;
                _viewModel.LoadDatas();
            }
        }

        /// <summary>
        /// Only sets the flag on the selected items. The counters and the saved file change only
        /// through data_StatusChanged.
        /// </summary>
        private void SetNotEvaluation_Click(object sender, RoutedEventArgs e)
        {
            if (listView.CheckIsSelected())
            {
                var items = listView.GetSelectedItems<EvaluationItem>();
                foreach (var item in items)
                {
                    item.IsNotEvaluation = true;
                }
            }
        }

        private void SetEvaluation_Click(object sender, RoutedEventArgs e)
        {
            if (listView.CheckIsSelected())
            {
                var items = listView.GetSelectedItems<EvaluationItem>();
                foreach (var item in items)
                {
                    item.IsNotEvaluation = false;
                }
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            listView.SelectAll();
        }

        /// <summary>
        /// No selection selects all, and a full selection clears it. Otherwise the complement
        /// within Datas is selected, for example the other 3 of 5 items when 2 are selected. The
        /// comparison uses Datas.Length, not the filtered view.
        /// </summary>
        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            var selects = listView.GetSelectedItems<EvaluationItem>();
            if (selects.Length == 0)
            {
                listView.SelectAll();
            }
            else if (selects.Length == _viewModel.Datas.Length)
            {
                listView.UnselectAll();
            }
            else
            {
                listView.SelectedItems.Clear();
                foreach (var item in _viewModel.Datas)
                {
                    if (!selects.Contains(item))
                    {
                        listView.SelectedItems.Add(item);
                    }
                }
            }
        }

        private void SerchOrder_Click(object sender, RoutedEventArgs e)
        {
            SearchMethod();
        }

        private void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SearchMethod();
            }
        }

        /// <summary>
        /// An empty search string shows a prompt and leaves the current filter in place.
        /// Reset_Click is the path that clears it.
        /// </summary>
        void SearchMethod()
        {
            if (!string.IsNullOrEmpty(_viewModel.SearchString))
            {
                _viewModel.Search();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入要所搜的订单号,或产品id");
            }
        }

        /// <summary>
        /// The dialog starts from the current display columns. On OK the layout is saved under the
        /// config key and the grid is rebuilt.
        /// </summary>
        private void AKeyEvalutionSetting_Click(object sender, RoutedEventArgs e)
        {
            var setWin = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetAKeyEvaluDisplayColumns())));
            setWin.Owner = GetWindow(this);
            if (setWin.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(AKeyEvaluGridViewConfigKey, setWin.DisplayColumns);
                UpdateAKeyEvaluVeiwColumns(true);
            }
        }

        /// <summary>
        /// 刷新列表单出现的项
        /// </summary>
        private void UpdateAKeyEvaluVeiwColumns(bool isRefresh)
        {
            // Both callers pass true, so the grid is always rebuilt, with SelectColumn always
            // placed first.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                AkeyEvaluGridView.Columns.Clear();
                AkeyEvaluGridView.Columns.Add(SelectColumn);
                foreach (var column in GetAKeyEvaluDisplayColumns())
                {
                    AkeyEvaluGridView.Columns.Add(column);
                }
            }
        }

        /// <summary>
        /// 获取显示在列表中的列
        /// </summary>
        /// <returns></returns>
        private List<MultiFonctionGridViewColumn> GetAKeyEvaluDisplayColumns()
        {
            var list = new List<MultiFonctionGridViewColumn>();
            // Saved names are resolved with FindName, and names that match no column are skipped.
            // Width and, when flagged, the filter range are applied to each match. If nothing
            // resolves, the nine default columns are used and the custom flag is cleared.
            var configs = GridViewColumnConfig.Read(AKeyEvaluGridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                foreach (var config in configs)
                {
                    var column = FindName(config.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = config.Width;
                        if (config.IsFilterRange)
                        {
                            column.FilterRange = config.FilterRange;
                        }
                        list.Add(column);
                    }
                }
                _isCustomDislpayColumn = true;
            }
            if (list.Count == 0)
            {
                _isCustomDislpayColumn = false;
                list.Add(OrderIdColumn);
                list.Add(OrderStatuColumn);
                list.Add(MarksColumn);
                list.Add(ContactColumn);
                list.Add(OrderPayTimeColumn);
                list.Add(OrderAmoutColumn);
                list.Add(IssueStatusColumn);
                list.Add(OrderMsgCountColumn);
                list.Add(MsgCenterCountColumn);
            }
            return list;
        }

        private void CopyOrderID_Click(object sender, RoutedEventArgs e)
        {
            if (listView.CheckIsSelected())
            {
                var items = listView.GetSelectedItems<EvaluationItem>();

                // The selected order ids are joined with commas, for example "1001,1002".
                ClipboardUtility.SetText(string.Join(",", items.Select(p => p.OrderId)));
            }
        }

        /// <summary>
        /// Clears the search text and unticks every column filter item. The following Search call
        /// with an empty string turns the search off and refreshes the list.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SearchString = string.Empty;
            foreach (var column in AkeyEvaluGridView.Columns)
            {
                if (column is MultiFonctionGridViewColumn fcolumn)
                {
                    if (fcolumn.FilterItems != null)
                    {
                        foreach (var item in fcolumn.FilterItems)
                        {
                            if (item.IsSelected)
                            {
                                item.IsSelected = false;
                            }
                        }
                    }
                }
            }
            this._viewModel.Search();
        }
        /// <summary>
        /// 当筛选列表显示
        /// </summary>
        void _viewModel_Refresh(object sender, EventArgs e)
        {
            // Re-runs the list's filtering so that a new search takes effect.
            listView.Refresh();
        }

        private void AKeyEvaluationList_Filter(object sender, FilterEventArgs e)
        {
            // The collection view's filter delegates to the view model's Filter.
            e.Accepted = _viewModel.Filter(e.Item);
        }

        private void SendMessage_Click(object sender, RoutedEventArgs e)
        {
            if (listView.CheckIsSelected())
            {
                var items = listView.GetSelectedItems<EvaluationItem>();

                // Opens the message sender for the selected items as order messages.
                SendMessage2.ShowMessage(_viewModel.CurrentShop, true, GetWindow(this), items, MsgSources.OrderMsg);
            }
        }

        private void EvaluationSelect_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no rows are selected.
            if (listView.SelectedItems.Count > 0)
            {
                var items = listView.SelectedItems.Cast<EvaluationItem>().ToArray();
                _viewModel.ToggleExecuted(items);
            }
        }

        private void SearchForScanAndInput_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ButtonSearchForScanAndInput);
            string value = string.Empty;
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref value))
            {
                // Line breaks, tabs and spaces become commas so that Search's comma split works.
                // For example, "111\r\n222 333" becomes "111,222,333". Empty entries from repeated
                // separators are dropped by Search. This only sets the text; searching still needs
                // the button or Enter.
                _viewModel.SearchString =
                    value.Replace("\r\n", ",")
                        .Replace('\r', ',')
                        .Replace('\n', ',')
                        .Replace('\t', ',')
                        .Replace(' ', ',');
            }
        }
    }
}
