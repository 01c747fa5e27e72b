/*
 * Dialog for reviewing orders and submitting them to the Ecshipper service. The constructor builds
 * ViewModels from the incoming orders. Once the window has loaded, LoadShipWays checks the login
 * and fetches shipping products through ThreadProxy.Execute. The callback stores the products on
 * the view model and runs MappingWays to preselect each order's product from its old shipping way.
 * The submit buttons send one order or all orders. DefaultCallback then removes the submitted
 * orders after confirmation and closes the dialog with true once the list is empty.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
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

    /// <summary>
    /// 东莞邮局创建订单：窗口加载后取物流产品并按映射分配，逐个或全部提交
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModels = new ViewModels(datas, type);
            // Ship ways are fetched on Loaded rather than in the constructor, because LoadShipWays
            // may set DialogResult, and WPF throws if DialogResult is set before the window is
            // shown as a dialog.
            Loaded += (s, e) => LoadShipWays();
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // When called from another thread, the method re-invokes itself on the dispatcher with
            // the same arguments and unboxes the bool result, because WPF windows must be created
            // on the UI thread.
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void LoadShipWays()
        {
            if (!Helper.ValidationLogin())
            {
                DialogResult = false;
                return;
            }
            // Helper.GetShipWays is run with the current token through ThreadProxy. Its MyType[]
            // result or its error comes back in LoadShipWaysCallback as a
            // ThreadProxyCallbackResult.
            ThreadProxy.Execute<string, MyType[]>(Helper.GetShipWays, Helper.GetToken(), LoadShipWaysCallback);
        }

        private void LoadShipWaysCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // An UnlicensedException offers a re-login. If the user confirms and the login
                // window succeeds, the load starts again; otherwise the dialog closes.
                if (obj.Error is UnlicensedException && MessageBoxHelper.Confirm(Properties.Resources.AccountInvalidRetry) && LoginWindow.ShowWindow())
                {
                    LoadShipWays();
                    return;
                }
                // No extra message is shown for the unlicensed case because the confirm prompt
                // already covered it. DialogResult is set only while this.IsOpen() reports the
                // window open.
                if (!(obj.Error is UnlicensedException)) MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                if (this.IsOpen()) DialogResult = false;
                return;
            }
            // The ShipWays setter raises PropertyChanged so the bound product list refreshes.
            // Mapping must come after this assignment because MappingWays returns early while
            // ShipWays is null.
            _viewModels.ShipWays = obj.Result as MyType[];
            _viewModels.MappingWays();
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The clicked button's Tag carries that row's EcshipperOrders. The generic
                // arguments select the single-order Submit overload.
                ThreadProxy.Execute<EcshipperOrders, bool>(_viewModels.Submit, (EcshipperOrders)((Button)sender).Tag, DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // ToArray passes a snapshot, so the array the submit loop walks is separate from
                // the ObservableCollection that DefaultCallback later edits.
                ThreadProxy.Execute<EcshipperOrders[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The result is true when at least one order succeeded. Only orders flagged
            // IsSubmitted are removed, and ToArray stops the collection from being changed while
            // it is being enumerated.
            if ((bool)obj.Result && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }
                if (_viewModels.Orders.Count == 0) DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                ((EcshipperOrders)((Button)sender).Tag).Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                _viewModels.Orders.Remove((EcshipperOrders)((Button)sender).Tag);
                // Removing the last row closes the dialog with true, the same as emptying the list
                // after a submit.
                if (_viewModels.Orders.Count == 0) DialogResult = true;
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            if (LoginWindow.ShowWindow()) LoadShipWays();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Reruns the automatic mapping. It overwrites ShipWayCode only on orders whose old
            // shipping way has an entry in the map.
            _viewModels.MappingWays();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 视图模型：订单、物流产品与选项列表
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            private MyType[] _shipWays;

            public ViewModels(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                Source = datas;
                ShopType = type;
                // Only orders with a receiver and a receiver country become rows. The rest stay in
                // Source but are never shown or submitted.
                Orders = new ObservableCollection<EcshipperOrders>(datas.Where(d => d.Receiver != null && d.Receiver.Country != null).Select(d => new EcshipperOrders(d)));
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            public ShopType ShopType { get; private set; }

            public ObservableCollection<EcshipperOrders> Orders { get; private set; }

            /// <summary>
            /// These option lists are shared statics from Country2Collection and EcshipperOrders.
            /// They are exposed here so the view can bind to them.
            /// </summary>
            public IList<Country2> Countrys { get { return Country2Collection.Current; } }

            public List<string> Currentcys { get { return EcshipperOrders.Currentcys; } }

            public List<MyType> CustomsTypes { get { return EcshipperOrders.CustomsTypes; } }

            public List<MyType> PrepaymentOfVats { get { return EcshipperOrders.PrepaymentOfVats; } }

            public List<MyType> BatteryFlags { get { return EcshipperOrders.BatteryFlags; } }

            public MyType[] ShipWays
            {
                get { return _shipWays; }
                set
                {
                    _shipWays = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShipWays"));
                }
            }

            public void MappingWays()
            {
                if (ShipWays == null) return;
                // The distinct old shipping ways of every source order, including orders filtered
                // out of Orders, are matched against the product names. The result is looked up by
                // old shipping way and yields a product name.
                var maps = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.EcShipper,
                    Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ShipWays.Select(w => w.Name).ToArray(), true);
                if (maps != null)
                {
                    foreach (var order in Orders)
                    {
                        string name;
                        if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                        {
                            // The name is turned back into its MyType item. If no product has that
                            // name, FirstOrDefault yields null and the order's selection is
                            // cleared.
                            order.ShipWayCode = ShipWays.FirstOrDefault(w => w.Name == name);
                        }
                    }
                }
            }

            public bool Submit(EcshipperOrders order)
            {
                return Helper.Submit(Helper.GetToken(), order);
            }

            public bool Submit(EcshipperOrders[] orders)
            {
                // One token is fetched for the whole batch. The results are ORed, so false, true,
                // false gives true. An exception from Helper.Submit leaves the loop, and the
                // remaining orders are not sent.
                var token = Helper.GetToken();
                bool result = false;
                foreach (var order in orders)
                {
                    result |= Helper.Submit(token, order);
                }
                return result;
            }
        }
    }
}
