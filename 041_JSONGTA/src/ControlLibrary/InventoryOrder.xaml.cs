/*
 * Lists inventory-count tasks (LiquidationTask) in pages, filtered by status and search text, and
 * lets the user start or cancel them. The window fills the page-size and status combo boxes, then
 * creates the nested view model, whose constructor loads the first page at once. Setting
 * SelectedStatus, PageSize or PageIndex to a new value reloads; SerachTxt is only used when the
 * refresh or search button calls Load. Each load goes through ThreadProxy.Execute: LoadDatas
 * returns the array and LoadDatasCallback replaces Datas. IsWaiting is set by Load and cleared by
 * the callbacks, so a Load issued while it is true is skipped.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Controls;
using System.ComponentModel;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryOrder.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryOrder : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and used by the button handlers to reload or cancel.
        /// </summary>
        InventoryOrderViewModel _viewModel;
        public InventoryOrder()
        {
            InitializeComponent();
            // These are fixed choices for the combo box; the view model's starting page size comes
            // from the BLL config instead.
            cbxPageSize.ItemsSource = new int[] { 50, 100, 200, 500 };
            List<string> list = InventoryOrderBLL.EnsureInstance.OrderStatus.Keys.ToList();
            // The extra first entry matches no TaskStatusType display name, so LoadDatas leaves
            // the status filter null when it is chosen.
            list.Insert(0, "全部");
            cbxStatus.ItemsSource = list;
            // Creating the view model runs its first Load, so the combo boxes are filled before
            // the data request is made.
            DataContext = _viewModel = new InventoryOrderViewModel();
        }

        private void btnCreateOrder_Click(object sender, RoutedEventArgs e)
        {
            InventoryOrderAdd add = new InventoryOrderAdd();
            add.ShowDialog();
        }

        /// <summary>
        /// Shared by the row hyperlink and the toolbar button: the hyperlink carries its task in
        /// Tag, and the button uses the list selection.
        /// </summary>
        private void btnOrderStart_Click(object sender, RoutedEventArgs e)
        {
            LiquidationTask orderModel = null;
            var link = sender as Hyperlink;
            if (link != null)
            {
                orderModel = link.Tag as LiquidationTask;
            }
            else
            {
                // With zero or several rows selected, orderModel stays null and the message below
                // is shown.
                if (listView.SelectedItems.Count == 1)
                {
                    orderModel = listView.SelectedItem as LiquidationTask;
                }
            }
            if (orderModel != null)
            {
                // A waiting task may be started by anyone; a task already being counted may only
                // be reopened by the operator whose Id matches the current member. Any other
                // status falls through to the message.
                if (orderModel.TaskStatus == TaskStatusType.Waiting ||
              (orderModel.TaskStatus == TaskStatusType.Liquidating && orderModel.LiquidationOperator == ApiClient.GetMemberInfo().Id))
                {
                    InventoryOrderInput input = new InventoryOrderInput(orderModel);
                    input.ShowDialog();
                    return;
                }
            }
            // Also reached when a task was found but its status or operator did not pass the check
            // above.
            MessageBoxHelper.ShowMessage("请选择要开始的项");
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Load();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            if (listView.SelectedItems.Count > 0)
            {
                List<LiquidationTask> orders = listView.SelectedItems.Cast<LiquidationTask>().ToList();
                // Only waiting or in-progress tasks are sent; if the filter removes every selected
                // row, the message is shown instead.
                orders = orders.Where(i => i.TaskStatus == TaskStatusType.Waiting || i.TaskStatus == TaskStatusType.Liquidating).ToList();
                if (orders.Count > 0)
                {
                    // CancelOrderStatus gets the array, and DefaultCallback clears IsWaiting and
                    // reports an error if one occurred.
                    ThreadProxy.Execute<LiquidationTask[]>(_viewModel.CancelOrderStatus, orders.ToArray(), _viewModel.DefaultCallback);
                    return;
                }
            }
            MessageBoxHelper.ShowMessage("请选择要取消的项");
        }

        private void CopySku_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {

        }


        #region ViewModel
        /// <summary>
        /// Holds the paging, filter and loading state that the window binds to, and talks to
        /// InventoryOrderBLL for reads and status updates.
        /// </summary>
        private class InventoryOrderViewModel : INotifyPropertyChanged
        {

            #region INotifyPropertyChanged
            /// <summary>
            /// The handler list lives in an explicit field so the event can use custom add/remove
            /// accessors.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// Reads the field once per call; nothing happens when no handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            //状态
            string _selectedStatus = DisplayHelper.GetDisplayName(TaskStatusType.Waiting);

            readonly InventoryOrderBLL _bll;
            /// <summary>
            /// The page size is read from config before Load so that the first request already uses
            /// it.
            /// </summary>
            public InventoryOrderViewModel()
            {
                _bll = InventoryOrderBLL.EnsureInstance;
                _pageSize = _bll.Config.OrderPageSize;
                Load();
            }
            /// <summary>
            /// Used for the cancel operation; unlike LoadDatasCallback it does not touch Datas.
            /// </summary>
            public void DefaultCallback(ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
            /// <summary>
            /// The value is a display name, not an enum; LoadDatas maps it back to TaskStatusType.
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
                        Load();
                    }
                }
            }

            string _serachTxt;

            /// <summary>
            /// No reload here, so typing only changes the next query started by the search or
            /// refresh buttons.
            /// </summary>
            public string SerachTxt
            {
                get { return _serachTxt; }
                set
                {
                    if (_serachTxt != value)
                    {
                        _serachTxt = value;
                        OnPropertyChanged("SerachTxt");
                    }
                }
            }
            private int _pageSize;
            /// <summary>
            /// An unchanged value causes neither a notification nor a reload.
            /// </summary>
            public int PageSize
            {
                get { return _pageSize; }
                set
                {
                    if (_pageSize != value)
                    {
                        _pageSize = value;
                        OnPropertyChanged("PageSize");
                        Load();
                    }
                }
            }

            private int _pageIndex = 1;
            /// <summary>
            /// Starts at 1 and is passed straight to the BLL as the page number.
            /// </summary>
            public int PageIndex
            {
                get { return _pageIndex; }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        OnPropertyChanged("PageIndex");
                        Load();
                    }
                }
            }

            private int _pageCount = 1;
            /// <summary>
            /// Set from the background load; a total of zero is stored as 1.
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

            private ObservableCollection<LiquidationTask> _datas = new ObservableCollection<LiquidationTask>();
            /// <summary>
            /// Each load replaces the whole collection rather than editing it, so the change
            /// notification carries the new rows.
            /// </summary>
            public ObservableCollection<LiquidationTask> Datas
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
            /// Acts as the busy flag that Load checks before starting.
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
            private string _waiting;

            /// <summary>
            /// Text for the busy indicator, changed per item during cancellation.
            /// </summary>
            public string Waiting
            {
                get { return _waiting; }
                set
                {
                    if (_waiting != value)
                    {
                        _waiting = value;
                        OnPropertyChanged("Waiting");
                    }
                }
            }


            /// <summary>
            /// 数据加载
            /// </summary>
            public void Load()
            {
                // A second request while one is running is dropped, not queued.
                if (IsWaiting)
                {
                    return;
                }
                IsWaiting = true;
                Waiting = "数据加载中.....";
                ThreadProxy.Execute<LiquidationTask[]>(LoadDatas, LoadDatasCallback);
            }
            /// <summary>
            /// Walks every TaskStatusType value and picks the first whose display name equals
            /// SelectedStatus; for example, the default (the display name of Waiting) maps back to
            /// TaskStatusType.Waiting.
            /// </summary>
            private LiquidationTask[] LoadDatas()
            {
                TaskStatusType? statusType = null;
                foreach (var str in Enum.GetNames(typeof(TaskStatusType)))
                {
                    TaskStatusType status = (TaskStatusType)Enum.Parse(typeof(TaskStatusType), str);
                    if (DisplayHelper.GetDisplayName(status) == SelectedStatus)
                    {
                        statusType = status;
                        break;
                    }
                }
                // Filled by the BLL through the out parameter.
                int totalCount = 0;
                List<LiquidationTask> list = _bll.GetLiquidationTaskList(PageIndex, PageSize, SerachTxt, statusType, out totalCount);
                // For example, a total of 0 gives PageCount 1, and a total of 37 gives 37.
                PageCount = totalCount == 0 ? 1 : totalCount;
                return list.ToArray();
            }
            private void LoadDatasCallback(ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                // A result that is not a LiquidationTask array leaves the current Datas unchanged.
                LiquidationTask[] result = e.Result as LiquidationTask[];
                if (result != null)
                {
                    Datas = new ObservableCollection<LiquidationTask>(result);
                }
            }
            /// <summary>
            /// Updates the tasks one by one in order; the pre-increment makes the text read 1/3,
            /// 2/3, 3/3 for three orders.
            /// </summary>
            public void CancelOrderStatus(LiquidationTask[] orders)
            {
                int index = 0;
                foreach (var item in orders)
                {
                    Waiting = string.Format("正在取消中 {0}/{1}.....", ++index, orders.Length);
                    _bll.UpdateLiquidationTaskStatus(item.SeqId, TaskStatusType.Canceled);
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs Load with the current SerachTxt, status and paging.
        /// </summary>
        private void btnSerach_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Load();
        }






    }
}
