/*
 * Runs the ylexp order window. Each source order becomes an editable ylexpOrder. The nested
 * ViewModels loads express kinds after the window loads and pre-fills each order's kind from the
 * shipping-way mapping, while the buttons submit, reset or remove orders. Submissions run on a
 * worker thread through ThreadProxy, and DefaultCallback offers to drop submitted orders. The
 * window closes with DialogResult true once no orders remain, and ShowDialog returns that value.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.ylexp
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑：编辑订单、选择快递类别后提交
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                // A window closed by Exit or the title bar leaves DialogResult null, which ??
                // turns into false.
                return new CreateOrder(datas, type).ShowDialog() ?? false;
            }
            // Off the UI thread the call re-enters through the dispatcher and runs there.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's button carries its order in Tag; the submit runs off the UI thread,
                // and DefaultCallback handles the bool it returns.
                ThreadProxy.Execute<ylexpOrder, bool>(_viewModels.Submit, (ylexpOrder)((Button)sender).Tag, DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // ToArray hands the worker a fixed array instead of the live collection the grid
                // is bound to.
                ThreadProxy.Execute<ylexpOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The removal prompt appears only when at least one order returned true; a false
            // result shows nothing more.
            if ((bool)obj.Result && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray is needed because removing from an ObservableCollection while
                // enumerating it throws InvalidOperationException.
                foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }
                if (_viewModels.Orders.Count == 0)
                {
                    // The window closes with true once every order is gone; RemoveSingle does the
                    // same, so true can also follow plain removals.
                    this.DialogResult = true;
                }
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                ((ylexpOrder)((Button)sender).Tag).Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                _viewModels.Orders.Remove((ylexpOrder)((Button)sender).Tag);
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
                foreach (var order in _viewModels.Orders)
                {
                    order.Reset();
                }
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            InputClientAccount.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Re-applies the mapping to every order; before the kinds have loaded it does nothing.
            _viewModels.MappingWays();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog reports false.
            this.Close();
        }
            /// <summary>
        /// 视图模型：窗口加载后取快递类别，按映射分配给订单；提交由 Helper.Submit 完成
        /// </summary>
        private class ViewModels : System.ComponentModel.INotifyPropertyChanged
        {
            private readonly CreateOrder _owner;
            /// <summary>
            /// Express kind names; null until loading finishes.
            /// </summary>
            private ReadOnlyCollection<string> _channels;
            private bool _isWaiting;
            /// <summary>
            /// Status text set during the kind fetch and cleared afterwards.
            /// </summary>
            private string _waitMessage;

            public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                Source = datas;
                ShopType = type;
                Orders = new ObservableCollection<ylexpOrder>(datas.Select(d => new ylexpOrder(d)));
                // The fetch starts on Loaded, so the window is open before the callback may set
                // its DialogResult.
                owner.Loaded += (s, e) => ThreadProxy.Execute<string[]>(GetChannels, GetChannelsCallback);
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
            public ShopType ShopType { get; private set; }
            public ObservableCollection<ylexpOrder> Orders { get; private set; }
            /// <summary>
            /// Passes through to static lists on ylexpOrder.
            /// </summary>
            public System.Collections.Generic.List<MyType> ItemTypes { get { return ylexpOrder.ItemTypes; } }
            public System.Collections.Generic.List<MyType> NLanguagesList { get { return ylexpOrder.NLanguages; } }
            public System.Collections.Generic.List<MyType> NPayWays { get { return ylexpOrder.NPayWays; } }
            public System.Collections.Generic.IList<Country2> Countrys { get { return Country2Collection.Current; } }

            public ReadOnlyCollection<string> Channels
            {
                get { return _channels; }
                set { _channels = value; OnPropertyChanged("Channels"); }
            }

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set { _isWaiting = value; OnPropertyChanged("IsWaiting"); }
            }

            public string WaitMessage
            {
                get { return _waitMessage; }
                set { _waitMessage = value; OnPropertyChanged("WaitMessage"); }
            }

            private string[] GetChannels()
            {
                IsWaiting = true;
                WaitMessage = JSON.GTA.Lang.LoadingShippingWays;
                try
                {
                    // A refused login returns null; the callback then closes the window with false
                    // and no message.
                    return Helper.ValidationLogin() ? Helper.GetEmsKinds(Helper.GetClientAccount()) : null;
                }
                finally
                {
                    IsWaiting = false;
                    // Both values are cleared in finally, so a failed request does not leave the
                    // window busy.
                    WaitMessage = string.Empty;
                }
            }

            private void GetChannelsCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError || obj.Result == null)
                {
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    }
                    // IsOpen guards against setting DialogResult on a window that has already
                    // closed.
                    if (_owner.IsOpen()) _owner.DialogResult = false;
                    return;
                }
                Channels = new ReadOnlyCollection<string>((string[])obj.Result);
                MappingWays();
            }

            public void MappingWays()
            {
                if (Channels == null) return;
                // Channels are plain names here, so the mapped name is stored as EMSKIND without a
                // lookup; a name not found in Channels is still assigned as it is.
                var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.ylexp, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.ToArray(), true);
                if (result != null)
                {
                    foreach (var order in Orders)
                    {
                        string name;
                        // Orders whose old shipping way has no mapping keep their current EMSKIND;
                        // three orders on one way produce a single mapping entry.
                        if (result.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                        {
                            order.EMSKIND = name;
                        }
                    }
                }
            }

            public bool Submit(ylexpOrder order)
            {
                return Submit(new[] { order });
            }

            public bool Submit(ylexpOrder[] orders)
            {
                IsWaiting = true;
                try
                {
                    // The account is read once and shared by every order in the batch.
                    var account = Helper.GetClientAccount();
                    bool result = false;
                    foreach (var order in orders)
                    {
                        // |= does not short-circuit, so every order is sent; the result is true if
                        // any call returned true.
                        result |= Helper.Submit(account, order);
                    }
                    return result;
                }
                finally
                {
                    // Cleared in finally, so an exception from the account lookup or a submit
                    // still ends the busy state.
                    IsWaiting = false;
                }
            }
        }
    }
}
