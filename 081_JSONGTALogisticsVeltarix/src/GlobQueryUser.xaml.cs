/*
 * Customer account window that first verifies the user on load. It then fetches the profile, the
 * account balance and a page of fund records, each through a background ThreadProxy call whose
 * callback updates the view. The profile is bound to gridUserInfo and kept for the edit-profile
 * dialog, while the balance is written straight into a text block. Fund records live in a private
 * view model bound to gridListView: changing its page index or page size issues a new query, and
 * each result writes back the page count and index. A payment button asks the service for a URL
 * and opens it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 物流客户信息
    /// </summary>
    public partial class GlobQueryUser
    {
        private ViewModel vm;
        private UserDetails userDetail;
        public GlobQueryUser()
        {
            InitializeComponent();
            gridListView.DataContext = vm = new ViewModel();
            cbxPageSize.ItemsSource = new int[] { 10, 20, 30, 50 };
            // Index 3 selects 50, the same page size the view model starts with.
            cbxPageSize.SelectedIndex = 3;
            // Work is deferred to the Loaded event, so the user check and the queries run once the
            // window has loaded.
            this.Loaded += new RoutedEventHandler(GlobQueryUser_Loaded);
        }

        void GlobQueryUser_Loaded(object sender, RoutedEventArgs e)
        {
            //用户资料验证
            if (GlobContext.Current.VerifyUser())
            {
                Query();
            }
            else
            {
                // A failed user check closes the window without querying anything.
                this.Close();
            }
        }

        private void Query()
        {
            // The three requests start without waiting for each other. Both the profile and
            // balance callbacks clear the progress bar, so it hides as soon as the first of those
            // two returns.
            IsShowProgressBar = true;
            ThreadProxy.Execute(new VeltarixBLL().QueryCusInfo, GlobContext.Current.User, QueryCallback);
            ThreadProxy.Execute(new VeltarixBLL().QueryCustomerbalance, GlobContext.Current.User, QueryCustomerCallback);

            // The fund page uses the view model's current PageIndex and PageSize.
            vm.QueryFund();
        }

        private void QueryCustomerCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // The result is unboxed as a decimal, so any other result type would throw here.
                txb_Amount.Text = ((decimal)obj.Result).ToString();
            }

        }

        private void QueryCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                // The window closes with false only when GlobContext reports the error as not
                // handled; otherwise it stays open after the message.
                if (!GlobContext.Current.HandleException(obj.Error, true))
                {
                    DialogResult = false;
                }
            }
            else
            {
                // The details are kept in userDetail so ChangeUser_Click can pass the phone, QQ,
                // email and address to the edit dialog.
                gridUserInfo.DataContext = userDetail = (UserDetails)obj.Result;

            }
        }
        private void ChangeUser_Click(object sender, RoutedEventArgs e)//修改个人资料
        {
            // Nothing opens until a profile query has succeeded.
            if (userDetail != null)
            {
                new ChangeUserInfo(userDetail.Phone, userDetail.QQ, userDetail.Email, userDetail.Address).ShowDialog();
            }
        }
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            Query();
        }

        public static bool? ShowDialog(Window owner)
        {
            // Returns the dialog's result. When called from a worker thread, it marshals itself
            // onto the UI thread through the dispatcher and waits for the window to close.
            if (Application.Current.IsUIThread())
            {
                GlobQueryUser window = new GlobQueryUser();
                if (owner != null)
                {
                    window.Owner = owner;
                }
                return window.ShowDialog();
            }
            else
            {
                return (bool?)Application.Current.Dispatcher.Invoke(new Func<Window, bool?>(ShowDialog), owner);
            }
        }

        private void Payment_Click(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(new VeltarixBLL().GetPreferentialURL, GlobContext.Current.User, PaymentCallback);
        }

        private void PaymentCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);

            }
            else
            {
                // An empty or whitespace URL is ignored rather than opened.
                if (!string.IsNullOrWhiteSpace(obj.Result.ToString()))
                {
                    LogisticsClientHelper.OpenUri(obj.Result.ToString());
                }
            }

        }
        #region view 即时资金

        /// <summary>
        /// 列表数据适配器
        /// </summary>
        private class ViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            [field: NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                var handler = _propertyChanged;
                if (handler != null)
                {
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Pages count from 1. A PageIndex of 0 is stored and announced but does not start a
            /// query.
            /// </summary>
            private int _pageIndex = 1;
            private int _pageCount;
            public int PageCount
            {
                get
                {
                    return _pageCount;
                }
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        this.OnPropertyChanged("PageCount");
                    }
                }
            }
            public int PageIndex
            {
                get
                {
                    return this._pageIndex;
                }
                set
                {
                    if (this._pageIndex != value)
                    {
                        this._pageIndex = value;
                        this.OnPropertyChanged("PageIndex");
                        // Because the callback writes PageIndex back, an unchanged index stops
                        // here. For example, setting page 3 queries page 3, the reply carries page
                        // 3, and the equality check ends the cycle.
                        if (_pageIndex != 0)
                            this.QueryFund();
                    }
                }
            }
            public int _pageSize = 50;
            public int PageSize
            {
                get { return _pageSize; }
                set
                {
                    if (this._pageSize != value)
                    {
                        this._pageSize = value;
                        this.OnPropertyChanged("PageSize");
                        // Any size change queries again with the current page index.
                        this.QueryFund();
                    }
                }
            }


            private ObservableCollection<QueryFundViewModel> _datas;
            public ObservableCollection<QueryFundViewModel> Datas
            {
                get
                {
                    return this._datas;
                }
                set
                {
                    if (this._datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }
            public void QueryFund()
            {
                ThreadProxy.Execute(new VeltarixBLL().QueryFund,
                    GlobContext.Current.User, PageIndex, PageSize, QueryFundCallback);
            }

            private void QueryFundCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    // The error is shown and then passed to GlobContext, and the list keeps its
                    // previous contents.
                    GlobContext.Current.HandleException(obj.Error, true);
                    return;
                }
                ListResult<QueryFundViewModel> list = (ListResult<QueryFundViewModel>)obj.Result;
                if (list != null)
                {
                    // A new collection replaces the old one, so the Datas binding is re-read in a
                    // single notification. A null result leaves the data, count and index as they
                    // were.
                    this.Datas = new ObservableCollection<QueryFundViewModel>(list.Items);
                    this.PageCount = list.PageCount;
                    this.PageIndex = list.PageIndex;
                }
            }
        }
        #endregion
    }
}
