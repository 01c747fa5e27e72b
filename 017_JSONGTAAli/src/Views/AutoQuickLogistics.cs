/*
 * Shows a list of orders and passes either all of them or only the selected ones to whatever
 * handles SelectedLogisticsedEvent, run through ThreadProxy.Execute with
 * ViewModels.DefaultCallback as the completion callback. The callback clears the wait state. It
 * then reports an error or removes the orders whose PreferredMessage is still blank. The checkbox
 * is loaded from the current shop's AutoQuickLogisticMessage setting in the constructor and
 * written back to the shop when the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// AutoQuickLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class AutoQuickLogistics : BaseWindow
    {
        private ViewModels _viewModels;
        public delegate void SelectedLogisticsed(List<AliOrder> orders);
        public event SelectedLogisticsed SelectedLogisticsedEvent;

        public AutoQuickLogistics(AliOrder[] orders)
        {
            InitializeComponent();
            // The same ViewModels instance is both the binding source and the field the handlers
            // use, so Orders and IsWaiting changes made in code reach the bound view.
            this.DataContext = _viewModels = new ViewModels(orders);
            // The cast assumes the current shop's Setting is an AliShopSetting; any other type
            // throws InvalidCastException when the window is constructed.
            this.checkBoxShow.IsChecked = ((JSON.GTA.Ali.Entity.AliShopSetting)AppContext.CurrentShop.Setting).AutoQuickLogisticMessage;
        }

        private void UpdateShopForSetting(bool isShow)
        {
            JSON.GTA.Ali.Entity.AliShopSetting tempSetting = (JSON.GTA.Ali.Entity.AliShopSetting)AppContext.CurrentShop.Setting;
            tempSetting.AutoQuickLogisticMessage = isShow;
            // The shop's setting object is changed in place and then persisted through AccountBLL,
            // so the in-memory setting and the stored one end up with the same value.
            new AccountBLL().UpdateShopForSetting(AppContext.CurrentShop, tempSetting);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // IsChecked is a bool?, so an indeterminate checkbox skips the save and leaves the
            // stored setting as it was.
            if (this.checkBoxShow.IsChecked != null)
            {
                UpdateShopForSetting(this.checkBoxShow.IsChecked.Value);
            }
            base.OnClosing(e);

        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The rule manager is opened modally for the Ali shop type, so this handler returns
            // only after that window closes.
            ChannelRuleManager view = new ChannelRuleManager(JSON.GTA.API.Contract.ShopType.Ali);
            view.ShowDialog();
        }

        private void PreferenceLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Nothing runs for an empty list. ToList hands the worker a snapshot, so the callback
            // removing items from the observable collection does not change the list being
            // processed.
            if (_viewModels.Orders != null && _viewModels.Orders.Count() > 0)
            {
                ThreadProxy.Execute<List<AliOrder>>(SelectedLogistic, _viewModels.Orders.ToList(), _viewModels.DefaultCallback);
            }
        }

        /// <summary>
        /// Work item for ThreadProxy.Execute: it marks the view model as waiting and then passes
        /// the orders to the event subscriber.
        /// </summary>
        private void SelectedLogistic(List<AliOrder> orders)
        {
            _viewModels.IsWaiting = true;
            SelectedLogisticsedEvent(orders);
        }

        private void PreferenceLogisticsSelected_Click(object sender, RoutedEventArgs e)
        {

            // The selected rows are copied into a list. An empty selection shows a "no orders
            // selected" message instead of starting the work.
            var temp = this.listView.SelectedItems.Cast<AliOrder>();
            var orders = temp == null ? null : temp.ToList();
            if (orders != null && orders.Count() > 0)
            {
                ThreadProxy.Execute<List<AliOrder>>(SelectedLogistic, orders, _viewModels.DefaultCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有选中订单");
            }

        }

        /// <summary>
        /// Binding source for the window: the order collection, the waiting flag and its message,
        /// each raising PropertyChanged only when the value actually changes.
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            public ViewModels(AliOrder[] orders)
            {
                // The given array is copied into a new ObservableCollection; a null array makes
                // that constructor throw ArgumentNullException.
                this.Orders = new ObservableCollection<AliOrder>(orders);
            }

            private ObservableCollection<AliOrder> _orders;
            public ObservableCollection<AliOrder> Orders
            {
                get
                {
                    return _orders;
                }
                set
                {
                    if (_orders != value)
                    {
                        _orders = value;
                        this.OnPropertyChanged("Orders");
                    }
                }
            }

            bool _isWaiting;
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                        // Leaving the waiting state also clears any wait message, so a stale
                        // message is not shown next time.
                        if (value == false)
                        {
                            WaitMessage = String.Empty;
                        }
                    }
                }
            }

            string _waitMessage;
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            #region INotifyPropertyChanged Members

            [NonSerialized]
            System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// Explicit accessors store handlers in a private field that OnPropertyChanged invokes
            /// directly.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
            /// <summary>
            /// Runs when the ThreadProxy work finishes. It clears IsWaiting first so the wait state
            /// ends even on error. For example, orders with PreferredMessage "A" and "  " leave
            /// only the first one in the list.
            /// </summary>
            public void DefaultCallback(ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else if (this.Orders != null)
                {
                    this.Orders.RemoveAllForThread<AliOrder>((m) => (string.IsNullOrWhiteSpace(m.PreferredMessage)));
                }
            }

        }

    }
}
