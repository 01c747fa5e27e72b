/*
 * Shows the member accounts returned by CollectAPI.GetAlibabaMembers and lets the user select,
 * delete, re-authorize or add accounts. The window's data context is a private view model. That
 * view model loads the list and runs deletions on a worker through ThreadProxy.Execute. It raises
 * IsWaiting while a call runs, then clears it and reports any error in the completion callback.
 * The click handlers turn hyperlink and checkbox clicks into view model calls, and any
 * authorization dialog that returns true triggers a full reload of the list.
 */
namespace JSON.GTA.CaptureData
{
    using global::GTA.Collect.Model.CollectBox;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using System;
    using AppContext = JSON.GTA.AppContext;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// AlibabaShopManager.xaml 的交互逻辑
    /// </summary>

    public partial class AlibabaShopManager : BaseWindow
    {
        /// <summary>
        /// Kept alongside DataContext so the click handlers can call GetSelectShops and DeleteShop
        /// without casting the DataContext.
        /// </summary>
        private ViewModel _viewModels;
        public AlibabaShopManager()
        {
            InitializeComponent();
            // The view model's constructor starts loading right away, so the list can fill in
            // after the window has appeared.
            this.DataContext = _viewModels = new ViewModel();
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value really changes, so assigning an
        /// equal value causes no rebinding.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public ViewModel()
            {
                GetSelectShops();
            }
            private ObservableCollection<AlibabaMember> _shops;
            private bool _isWaiting;
            private string _waitMessage;
            public ObservableCollection<AlibabaMember> Shops
            {
                get
                {
                    return _shops;
                }
                set
                {
                    if (_shops != value)
                    {
                        _shops = value;
                        OnPropertyChanged("Shops");
                    }
                }
            }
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

            [field: NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                var propertyNameEventArgs = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
                var eventHandler = PropertyChanged;
                // Copying the handler to a local first means a subscriber that detaches between
                // the null check and the call cannot cause a null invocation.
                eventHandler?.Invoke(this, propertyNameEventArgs);
            }
            public void GetSelectShops()
            {
                // Set before the worker starts and reset only in the completion callback, so the
                // wait state covers both success and failure.
                this.IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    // Runs on the worker and builds a new collection each time, so the previous
                    // instance's items are replaced rather than merged.
                    this.Shops = new ObservableCollection<AlibabaMember>(CollectAPI.CreateInstance().GetAlibabaMembers());
                }, result =>
                {
                    this.IsWaiting = false;
                    // Exceptions thrown inside the worker reach the user here through
                    // result.HasError instead of propagating.
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                });
            }
            public void DeleteShop(long aliId)
            {
                this.IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    // The local list changes only when the server reports the deletion succeeded;
                    // a false return leaves the list as it was and this block shows no message.
                    if (CollectAPI.CreateInstance().DeleteAliMember(aliId))
                    {
                        // RemoveForThread is called from the worker thread, and entries are
                        // matched by AliId rather than by object reference.
                        this.Shops.RemoveForThread(s => s.AliId == aliId);
                        MessageBoxHelper.ShowMessage("删除成功");
                    }
                }, result =>
                {
                    this.IsWaiting = false;
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                });
            }
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; only an explicit true selects all, so false and the null
            // indeterminate state both clear the selection.
            if (((CheckBox)(sender)).IsChecked == true)
            {
                this.shopList.SelectAll();
            }
            else
            {
                this.shopList.UnselectAll();
            }
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Each row's hyperlink carries its AlibabaMember in Tag; the as-cast gives null for
            // any other Tag value.
            var member = (((Hyperlink)sender)).Tag as AlibabaMember;
            if (MessageBoxHelper.ConfirmYesNo("确定删除账号（" + member.Name + "）"))
            {
                _viewModels.DeleteShop(member.AliId);
            }
        }
        private void Anew_Click(object sender, RoutedEventArgs e)
        {

            var member = (((Hyperlink)sender)).Tag as AlibabaMember;
            // The request string joins the online account id, account name, password and the
            // member's AliId with semicolons, e.g. id 7 and AliId 42 give
            // "7;<name>;<password>;42".
            var url = CollectAPI.CreateInstance().GetAuthorizationUrl(string.Format("{0};{1};{2};{3}", AppContext.OnlineAccount.Id, AppContext.AccountName, AppContext.AccountPassword, member.AliId));
            if (!string.IsNullOrWhiteSpace(url))
            {
                if (!string.IsNullOrWhiteSpace(url))
                    if (new EmpowerAlibaba(url).ShowDialog() == true)
                    {
                        this._viewModels.GetSelectShops();
                    }
            }
            else
                MessageBoxHelper.ShowMessage("打开授权页面失败，请重试！");
        }
        private void Search_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this._viewModels.GetSelectShops();
        }
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // A last segment of 0 requests authorization for a new account; the returned URL is
            // only tested for being non-blank, and the dialog is opened without it, so the dialog
            // requests its own.
            if (!string.IsNullOrWhiteSpace(CollectAPI.CreateInstance().GetAuthorizationUrl(string.Format("{0};{1};{2};{3}", AppContext.OnlineAccount.Id, AppContext.AccountName, AppContext.AccountPassword, 0))))
            {
                var empower = new EmpowerAlibaba();
                if (empower.ShowDialog() == true)
                {
                    this._viewModels.GetSelectShops();
                }
            }
            else
                MessageBoxHelper.ShowMessage("打开授权页面失败，请重试！");
        }
    }
}
