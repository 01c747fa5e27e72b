/*
 * Shows one China Post account's logistics numbers in a paged list that can be filtered by number
 * type and by used or unused state, and lets the user copy, delete selected or delete all of them.
 * The window sets a private ViewModel as its DataContext, and the button handlers send work to it.
 * Changing NumberType, IsUsed or PageIndex on the view model calls LoadDatas again.
 * LoadDatasCallback and DefaultCallback take the results, clear the waiting state and report any
 * error in a message box.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Service;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public partial class ChinaPostNumbers : BaseWindow
    {
        /// <summary>
        /// Held in a field, as well as in DataContext, so the click handlers can call the view
        /// model directly.
        /// </summary>
        readonly ViewModel _viewModel;

        public ChinaPostNumbers(ChinaPostAccount account)
        {
            this.InitializeComponent();

            // The used-state filter offers only the two boolean values, in this order.
            this.isUsed.ItemsSource = new[] { true, false };
            this.numberType.ItemsSource = Enum.GetValues(typeof(ChinaPostNumberType));
            // The ViewModel constructor calls LoadDatas itself, so loading starts before the
            // window is shown.
            this.DataContext = _viewModel = new ViewModel(account);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so an indeterminate (null) state counts as unchecked and
            // clears the selection.
            if ((sender as CheckBox).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadDatas();
        }

        private void DeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            // Deletion is refused outright while the used filter is on, before any selection or
            // confirmation check.
            if (_viewModel.IsUsed)
            {
                MessageBoxHelper.ShowMessage(Lang.NotDeleteUsedLogisticsNumber);
                return;
            }
            if (this.CheckSelected())
            {
                // The confirmation text is formatted with the number of selected rows.
                if (MessageBoxHelper.Confirm(string.Format(Confirms.DeleteSelectedLogisticsNumber, listView.SelectedItems.Count)))
                {
                    _viewModel.DeleteSelect(listView.GetSelectedItems<ChinaPostNumber>());
                }
            }
        }

        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.IsUsed)
            {
                MessageBoxHelper.ShowMessage(Lang.NotDeleteUsedLogisticsNumber);
                return;
            }
            // The confirmation names the account key, the display name of the current number type
            // and the used-state label.
            if (MessageBoxHelper.Confirm(
                string.Format(Confirms.DeleteAllLogisticsNumber, _viewModel.Account.AccountKey, _viewModel.NumberType.GetDisplayName(), _viewModel.IsUsed ? "已使用" : "未使用")))
            {
                _viewModel.DeleteAll();
            }
        }

        /// <summary>
        /// Returns true when at least one row is selected; otherwise it shows a message and returns
        /// false.
        /// </summary>
        bool CheckSelected()
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
            {
                // Selected numbers are joined one per line, so two selected rows give two lines on
                // the clipboard.
                var result = ClipboardUtility.SetText(string.Join(Environment.NewLine, listView.GetSelectedItems<ChinaPostNumber>().Select(item => item.Number)));
                // The success message appears only when SetText reports success; a failed copy
                // shows nothing here.
                if (result)
                {
                    MessageBoxHelper.ShowMessage("复制成功");
                }
            }
        }

        private void txtLogisticsNumber_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Runs on every key press in the box, whatever the key, so each keystroke starts a
            // reload.
            _viewModel.LoadDatas();
        }

        private partial class ViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// The filters start at the PS type, unused numbers and page 1.
            /// </summary>
            ChinaPostNumberType _numberType = ChinaPostNumberType.PS;
            int _pageIndex = 1;
            bool _isUsed;

            ListResult<ChinaPostNumber> _data;
            bool _isWaiting;
            string _waitMessage;
            string _trackNumber;

            public ViewModel(ChinaPostAccount account)
            {
                this.Account = account;
                this.LoadDatas();
            }

            public ChinaPostAccount Account { get; private set; }

            public int PageSize
            {
                // The page size is fixed at 10 rows.
                get { return 10; }
            }

            public ChinaPostNumberType NumberType
            {
                get { return _numberType; }
                set
                {
                    // Assigning the current value does nothing, so no reload runs when a binding
                    // writes back an unchanged value.
                    if (_numberType != value)
                    {
                        _numberType = value;
                        OnPropertyChanged("NumberType");
                        this.LoadDatas();
                    }
                }
            }

            public bool IsUsed
            {
                get { return _isUsed; }
                set
                {
                    if (_isUsed != value)
                    {
                        _isUsed = value;
                        OnPropertyChanged("IsUsed");
                        this.LoadDatas();
                    }
                }
            }

            public int PageIndex
            {
                get { return _pageIndex; }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        OnPropertyChanged("PageIndex");
                        this.LoadDatas();
                    }
                }
            }

            public ListResult<ChinaPostNumber> Data
            {
                get { return _data; }
                private set
                {
                    if (_data != value)
                    {
                        _data = value;
                        // When the server returns a different page than the one asked for, the
                        // backing field is updated directly. Going around the PageIndex setter
                        // avoids a second LoadDatas call, and no PageIndex change notice is
                        // raised. For example, asking for page 5 and getting a result for page 3
                        // leaves _pageIndex at 3.
                        if (value != null && value.PageIndex != this.PageIndex)
                        {
                            _pageIndex = value.PageIndex;
                        }
                        OnPropertyChanged("Data");
                    }
                }
            }

            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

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

            public string TrackNumber
            {
                get { return _trackNumber; }
                set
                {
                    if (_trackNumber != value)
                    {
                        _trackNumber = value;
                        OnPropertyChanged("TrackNumber");
                    }
                }
            }

            /// <summary>
            /// Completion handler for operations that return a flag. It clears the waiting state
            /// and message first, then shows any error. Otherwise it unboxes Result as a bool and
            /// reloads the list only when the flag is true.
            /// </summary>
            void DefaultCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    if ((bool)obj.Result)
                    {
                        LoadDatas();
                    }
                }
            }

            /// <summary>
            /// Only IsWaiting is reset here, not WaitMessage. On error, Data keeps its previous
            /// value.
            /// </summary>
            private void LoadDatasCallback(ThreadProxyCallbackResult result)
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The "as" cast means a result of any other type sets Data to null.
                Data = result.Result as ListResult<ChinaPostNumber>;
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
