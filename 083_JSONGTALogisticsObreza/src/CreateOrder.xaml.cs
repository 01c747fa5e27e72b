/*
 * Lets the user edit a batch of orders, pick a channel for each and submit them. The window wraps
 * each LogisticsOrder2 in an ObrezaOrder inside a private ViewModels. Once the window loads, the
 * view model fetches the channel list off the UI thread and assigns channels by the saved
 * shipping-way mapping. Submissions run through ThreadProxy, and DefaultCallback then offers to
 * drop submitted orders. The window closes with true once no orders remain, and with false when
 * channels can't be loaded.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Obreza
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑：编辑订单、选择渠道后提交到Obreza
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The view model is both the binding source and the field the click handlers use.
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Called off the UI thread, Dispatcher.Invoke reruns this same method on the UI
            // thread, where the check passes. A dialog closed without a result gives false.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                return new CreateOrder(datas, type).ShowDialog() ?? false;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (!Helper.ValidationLogin()) return;
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's button carries its ObrezaOrder in Tag. The submit runs in the
                // background and its bool result reaches DefaultCallback.
                ThreadProxy.Execute<ObrezaOrder, bool>(_viewModels.Submit, (ObrezaOrder)((Button)sender).Tag, DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (!Helper.ValidationLogin()) return;
            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // A snapshot array is submitted, so rows removed meanwhile don't change the batch.
                ThreadProxy.Execute<ObrezaOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else if ((bool)obj.Result && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a copy first, because removing from the ObservableCollection while
                // enumerating it would throw.
                foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }
                // Removing the last order closes the window as a success.
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                ((ObrezaOrder)((Button)sender).Tag).reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                _viewModels.Orders.Remove((ObrezaOrder)((Button)sender).Tag);
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                // Calls reset on each order, with no removal, so enumerating the live collection
                // here is fine.
                foreach (var order in _viewModels.Orders)
                {
                    order.reset();
                }
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            string value = string.Empty;
            if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
            {
                // Applies the typed name to every product of every order. Orders whose
                // ContainProduct is null are skipped.
                foreach (var product in _viewModels.Orders.Where(o => o.ContainProduct != null).SelectMany(o => o.ContainProduct))
                {
                    product.Name = value;
                }
            }
        }

        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            string value = string.Empty;
            if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
            {
                foreach (var product in _viewModels.Orders.Where(o => o.ContainProduct != null).SelectMany(o => o.ContainProduct))
                {
                    product.CnName = value;
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            // ReplaceTitle fills the {0} slot of the price title. Every product's Amount is then
            // overwritten.
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Properties.Resources.ReplaceTitle), ref value))
            {
                foreach (var product in _viewModels.Orders.Where(o => o.ContainProduct != null).SelectMany(o => o.ContainProduct))
                {
                    product.Amount = value;
                }
            }
        }

        /// <summary>
        /// 视图模型：窗口加载后取Obreza的渠道并按映射分配给订单
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// Kept so the callbacks can close the owning window.
            /// </summary>
            private readonly CreateOrder _owner;

            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                Source = datas;
                ShopType = type;
                Orders = new ObservableCollection<ObrezaOrder>(datas.Select(d => new ObrezaOrder(d)));
                // The channel fetch starts only after the window is shown, so the wait state and
                // any error dialogs have a visible owner.
                owner.Loaded += (s, e) => ThreadProxy.Execute<Channels[]>(GetLogisticsWays, GetLogisticsWayCallback);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            public ShopType ShopType { get; private set; }

            public ObservableCollection<ObrezaOrder> Orders { get; private set; }

            public IList<Country2> Countrys
            {
                get { return Country2Collection.Current; }
            }

            public IList<Channels> PrePaymentOfVats
            {
                get { return ObrezaOrder.PrePaymentOfVats; }
            }

            public Array Currencys
            {
                get { return Enum.GetValues(typeof(CurrencyCode)); }
            }

            private ReadOnlyCollection<Channels> _channels;

            /// <summary>
            /// Raises PropertyChanged only when a different collection reference is assigned.
            /// </summary>
            public ReadOnlyCollection<Channels> Channels
            {
                get { return _channels; }
                set
                {
                    if (_channels != value)
                    {
                        _channels = value;
                        OnPropertyChanged("Channels");
                    }
                }
            }

            private bool _isWaiting;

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

            /// <summary>
            /// Runs on the worker thread. When login validation fails it returns null, which the
            /// callback treats like an empty list.
            /// </summary>
            private Channels[] GetLogisticsWays()
            {
                IsWaiting = true;
                try
                {
                    return Helper.ValidationLogin() ? Obreza.Channels.GetChannelsByXml(Helper.GetLoginXml(Helper.GetCusPas())).ToArray() : null;
                }
                finally
                {
                    // In finally, so the wait flag clears even when fetching or parsing throws.
                    IsWaiting = false;
                }
            }

            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    // For an UnlicensedException the user may re-enter the account. After a
                    // successful login the fetch restarts with this same callback, and this can
                    // repeat.
                    if (obj.Error is UnlicensedException && MessageBoxHelper.ConfirmYesNo(Properties.Resources.AccountInvalidRetry) && LoginWindow.ShowWindow())
                    {
                        ThreadProxy.Execute<Channels[]>(GetLogisticsWays, GetLogisticsWayCallback);
                        return;
                    }
                    // UnlicensedException errors are not shown again, since the retry prompt
                    // already covered them.
                    if (!(obj.Error is UnlicensedException))
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    }
                    // Closing with false happens only while the window is still open, so a user
                    // who already closed it sees no error.
                    if (_owner.IsOpen()) _owner.DialogResult = false;
                    return;
                }
                var items = obj.Result as Channels[];
                // Without any channel the orders can't be submitted, so the window closes with
                // false.
                if (items == null || items.Length == 0)
                {
                    if (_owner.IsOpen()) _owner.DialogResult = false;
                    return;
                }
                Channels = new ReadOnlyCollection<Channels>(items);
                MappingWays();
            }

            public void MappingWays()
            {
                // Does nothing until channels have loaded, for example when mapping is clicked
                // before the fetch finishes.
                if (Channels == null) return;
                // Shipping ways are deduplicated before mapping. Old ways "A", "A", "B" are sent
                // as ["A", "B"] along with all channel names.
                var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.Obreza,
                    Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c.Name).ToArray(), true);
                if (result != null)
                {
                    foreach (ObrezaOrder order in Orders)
                    {
                        string name;
                        // An order whose old shipping way has no mapping keeps its current
                        // channel. A mapped name with no matching channel sets Channelid to null.
                        if (result.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                        {
                            order.Channelid = Channels.FirstOrDefault(c => c.Name == name);
                        }
                    }
                }
            }

            public bool Submit(ObrezaOrder order)
            {
                IsWaiting = true;
                try
                {
                    return Helper.Submit(Helper.GetCusPas(), order);
                }
                finally
                {
                    IsWaiting = false;
                }
            }

            /// <summary>
            /// The account is read once for the whole batch. An exception from one order stops the
            /// rest and reaches the callback as an error.
            /// </summary>
            public bool Submit(ObrezaOrder[] orders)
            {
                IsWaiting = true;
                try
                {
                    var account = Helper.GetCusPas();
                    bool result = false;
                    foreach (var order in orders)
                    {
                        // |= does not short-circuit, so every order is submitted. The result is
                        // true when at least one Submit returned true.
                        result |= Helper.Submit(account, order);
                    }
                    return result;
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }
    }
}
