/*
 * Shows one page at a time of a logistics account's numbers, filtered by number type and by used
 * or unused state, and lets the user refresh, copy or delete them. The window's click handlers
 * check the selection and ask for confirmation, then hand the work to the nested view model. The
 * view model runs each service call through ThreadProxy and receives the result in a callback.
 * Setting NumberType, IsUsed or PageIndex to a new value starts a reload, and a delete whose
 * result is true also reloads. IsWaiting is set true before each call and back to false in its
 * callback.
 */
using System;
using System.Linq;
using JSON.GTA.Utilities;
using System.ComponentModel;
using JSON.GTA.Service;
using JSON.GTA.Service.Contract;
using JSON.GTA.Controls;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary {

    /// <summary>
    /// LogisticsNumbers.xaml 的交互逻辑
    /// </summary>
    public partial class LogisticsNumbers : BaseWindow {
        /// <summary>
        /// The single view model, which is also the DataContext; the click handlers call its
        /// methods directly.
        /// </summary>
        private readonly ViewModel _viewModel;
        public LogisticsNumbers(LogisticsAccount account) {
            InitializeComponent();
            // The used filter offers exactly true and false, and the type filter lists every
            // LogisticsNumberType member.
            this.isUsed.ItemsSource = new[] { true, false };
            this.numberType.ItemsSource = Enum.GetValues(typeof(LogisticsNumberType));
            // Building the view model starts the first load at once, with type General, unused
            // numbers and page 1.
            this.DataContext = _viewModel = new ViewModel(account);
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e) {
            var cb = sender as CheckBox;
            // IsChecked is a nullable bool, so an indeterminate (null) checkbox fails the first
            // test and takes the unselect branch.
            if(cb.IsChecked == true && cb.IsChecked.HasValue)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }
        private void Refresh_Click(object sender, RoutedEventArgs e) {
            // Reloads with the current type, used state and page; the filters themselves are left
            // unchanged.
            _viewModel.LoadDatas();
        }
        private void DeleteSelect_Click(object sender, RoutedEventArgs e) {
            // Numbers that are already used cannot be deleted. This check runs before the
            // confirmation, and ViewModel.DeleteSelect repeats it.
            if(_viewModel.IsUsed) {
                MessageBoxHelper.ShowMessage(Lang.NotDeleteUsedLogisticsNumber);
                return;
            }
            if(CheckSelected()) {
                // The confirmation text receives the selection count; for example, three selected
                // rows put 3 into the first placeholder.
                if(MessageBoxHelper.Confirm(string.Format(Confirms.DeleteSelectedLogisticsNumber, listView.SelectedItems.Count))) {
                    _viewModel.DeleteSelect(this.listView.GetSelectedItems<LogisticsNumber>());
                }
            }
        }
        /// <summary>
        /// Unlike DeleteSelect, this asks the service to remove every number of the current type
        /// and state, not just the shown page.
        /// </summary>
        private void DeleteAll_Click(object sender, RoutedEventArgs e) {
            if(_viewModel.IsUsed) {
                MessageBoxHelper.ShowMessage(Lang.NotDeleteUsedLogisticsNumber);
                return;
            }
            // The early return above means IsUsed is false at this point, so the conditional
            // always picks the unused label here.
            if(MessageBoxHelper.Confirm(string.Format(Confirms.DeleteAllLogisticsNumber, _viewModel.Account.AccountKey,
                _viewModel.NumberType.GetDisplayName(), (_viewModel.IsUsed ? "已使用" : "未使用")))) {

                _viewModel.DeleteAll();
            }
        }
        /// <summary>
        /// Returns true when at least one row is selected; otherwise it shows a message and returns
        /// false.
        /// </summary>
        private bool CheckSelected() {
            if(this.listView.SelectedItems.Count > 0) {
                return true;
            }
            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }
        private void Copy_Click(object sender, RoutedEventArgs e) {
            if(listView.CheckIsSelected()) {
                // Joins the Number of each selected item with Environment.NewLine. For example,
                // items "A1" and "B2" become two lines. The success message appears only when
                // SetText returns true.
                if(ClipboardUtility.SetText(string.Join(Environment.NewLine, listView.GetSelectedItems<LogisticsNumber>().Select(item => item.Number)))) {
                    MessageBoxHelper.ShowMessage("复制成功");
                }
            }
        }
        /// <summary>
        /// Holds the account, filters, page and current page data. Every setter raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private LogisticsNumberType _numberType = LogisticsNumberType.General;
            private int _pageIndex = 1;
            private bool _isUsed;
            private LogisticsNumberCollection _data;
            private bool _isWaiting;
            private string _waitMessage;
            public ViewModel(LogisticsAccount account) {
                Account = account;
                this.LoadDatas();
            }
            public event PropertyChangedEventHandler PropertyChanged {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName) {
                if(_propertyChanged != null) {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public LogisticsAccount Account {
                get;
                private set;
            }
            /// <summary>
            /// A fixed page size of 10 is sent with every query.
            /// </summary>
            public int PageSize {
                get { return 10; }
            }
            public LogisticsNumberType NumberType {
                get {
                    return _numberType;
                }
                set {
                    if(_numberType != value) {
                        _numberType = value;
                        this.OnPropertyChanged("NumberType");
                        // PageIndex is not reset here, so the new filter is queried at the same
                        // page number. The page that comes back is then adopted in Data.
                        this.LoadDatas();
                    }
                }
            }
            public bool IsUsed {
                get {
                    return _isUsed;
                }
                set {
                    if(_isUsed != value) {
                        _isUsed = value;
                        this.OnPropertyChanged("IsUsed");
                        this.LoadDatas();
                    }
                }
            }
            public int PageIndex {
                get {
                    return _pageIndex;
                }
                set {
                    if(_pageIndex != value) {
                        _pageIndex = value;
                        this.OnPropertyChanged("PageIndex");
                        this.LoadDatas();
                    }
                }
            }
            public LogisticsNumberCollection Data {
                get {
                    return _data;
                }
                private set {
                    if(_data != value) {
                        _data = value;
                        // Writes the field instead of PageIndex, so adopting the returned page
                        // does not start another LoadDatas. For example, a request for page 5 that
                        // returns a collection whose PageIndex is 3 sets _pageIndex to 3 without
                        // reloading. No PageIndex change notification is raised.
                        if(value != null && value.PageIndex != this.PageIndex) {
                            _pageIndex = value.PageIndex;
                        }
                        this.OnPropertyChanged("Data");
                    }
                }
            }
            public bool IsWaiting {
                get {
                    return _isWaiting;
                }
                private set {
                    if(_isWaiting != value) {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            public string WaitMessage {
                get {
                    return _waitMessage;
                }
                set {
                    if(_waitMessage != value) {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            internal void LoadDatas() {
                IsWaiting = true;
                WaitMessage = Lang.LoadingDatasMessage;
                // The account id, filters, page and page size are captured when the call is made
                // and passed to loadDatas; loadDatasCallback then receives the result.
                ThreadProxy.Execute<int, LogisticsNumberType, bool, int, int, LogisticsNumberCollection>(loadDatas,
                    Account.AccountId, NumberType, IsUsed, PageIndex, PageSize, loadDatasCallback, null);
            }
            private static LogisticsNumberCollection loadDatas(int accountId, LogisticsNumberType numberType, bool isUsed, int pageIndex, int pageSize) {
                // Each call creates its own LogisticsClient, which the using block disposes.
                using(var client = new LogisticsClient()) {
                    return client.QueryNumberList(accountId, numberType, isUsed, pageIndex, pageSize);
                }
            }
            private void loadDatasCallback(ThreadProxyCallbackResult obj) {
                IsWaiting = false;
                // On error a message is shown and Data keeps its previous page. WaitMessage is not
                // cleared here, unlike in DefaultCallback.
                if(obj.HasError) {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                // If Result is not a LogisticsNumberCollection, the as-cast yields null and Data
                // becomes null.
                Data = obj.Result as LogisticsNumberCollection;
            }
            internal void DeleteSelect(LogisticsNumber[] numberList) {
                // Repeats the window's guard, so a call from anywhere cannot delete used numbers.
                if(IsUsed) {
                    MessageBoxHelper.ShowMessage(Lang.NotDeleteUsedLogisticsNumber);
                    return;
                }
                IsWaiting = true;
                WaitMessage = "正在删除选中的物流单号……";
                // Only the Number strings of the given items are sent, together with the account
                // id.
                ThreadProxy.Execute<int, string[], bool>(deleteSelect, Account.AccountId, numberList.Select(n => n.Number).ToArray(), DefaultCallback, null);
            }
            private static bool deleteSelect(int accountId, string[] numberList) {
                using(var client = new LogisticsClient()) {
                    return client.DeleteNumberList(accountId, numberList);
                }
            }
            internal void DeleteAll() {
                if(IsUsed) {
                    MessageBoxHelper.ShowMessage(Lang.NotDeleteUsedLogisticsNumber);
                    return;
                }
                IsWaiting = true;
                WaitMessage = "正在删除全部的物流单号……";
                // Because of the guard above, IsUsed is always passed as false.
                ThreadProxy.Execute<int, LogisticsNumberType, bool, bool>(deleteAll, Account.AccountId, NumberType, IsUsed, DefaultCallback, null);
            }

            private static bool deleteAll(int accountId, LogisticsNumberType numberType, bool isUsed) {
                using(var client = new LogisticsClient()) {
                    return client.DeleteAllNumber(accountId, numberType, isUsed);
                }
            }

            private void DefaultCallback(ThreadProxyCallbackResult obj) {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if(obj.HasError) {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                // Result is unboxed as a bool. True reloads the list; false leaves the list as it
                // was and shows no message.
                if((bool)obj.Result) {
                    LoadDatas();
                }
            }
        }
    }
}
