/*
 * Drives the Expresssns order-creation dialog. Once the window loads, it checks the login, fetches
 * freight ways through ThreadProxy and maps each order's platform shipping way onto one of them by
 * name. Submit buttons send one order or all of them the same way. The shared callback offers to
 * remove submitted orders and closes the dialog with a true result once none remain. The nested
 * ViewModels class holds the orders, the freight-way list and the mapping and submit logic. The
 * window handles confirmations, progress display and re-login after an unlicensed error.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Expresssns
{
    /// <summary>
    /// 快递速递创建订单：窗口加载后取物流渠道并按映射分配，逐个或全部提交
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The window and its bindings share one view model instance, so code-behind edits of
            // Orders show in the view.
            DataContext = _viewModels = new ViewModels(datas, type);
            // Running in Loaded means the window is already shown modally when LoadFreightWays
            // sets DialogResult, which WPF allows only for a dialog.
            Loaded += (s, e) => LoadFreightWays();
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // When IsUIThread returns false, the call is marshalled through the Dispatcher to this
            // same method, and its boxed bool result is unboxed.
            if (Application.Current.IsUIThread())
                return new CreateOrder(datas, type).ShowDialog() == true;
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void LoadFreightWays()
        {
            // A failed login check closes the dialog with false before any freight ways are
            // requested.
            if (!Helper.ValidationLogin())
            {
                DialogResult = false;
                return;
            }
            IsShowProgressBar = true;
            ProgressMessage = Properties.Resources.GetFreightWay;
            ThreadProxy.Execute<string[], MyTypes[]>(Helper.GetFreightWays, Helper.GetAccount(), LoadFreightWaysCallback);
        }

        private void LoadFreightWaysCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                // An UnlicensedException opens the login window, and after a successful login the
                // load restarts, including the login check and progress display.
                if (obj.Error is UnlicensedException && LoginWindow.ShowWindow())
                {
                    LoadFreightWays();
                    return;
                }
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                // DialogResult is set only while IsOpen reports the window as open.
                if (this.IsOpen()) DialogResult = false;
                return;
            }
            // The as cast yields null for a result of another type, and MappingWays then returns
            // without touching any order.
            _viewModels.FreightWays = obj.Result as MyTypes[];
            _viewModels.MappingWays();
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                IsShowProgressBar = true;
                ProgressMessage = Properties.Resources.InSubmission;
                // The clicked button's Tag carries the order of its row.
                ThreadProxy.Execute<ExpresssnsOrder, bool>(_viewModels.Submit, (ExpresssnsOrder)((Button)sender).Tag, DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                IsShowProgressBar = true;
                ProgressMessage = Properties.Resources.InSubmission;
                // A snapshot array of all orders is handed to the array overload, which attempts
                // each one.
                ThreadProxy.Execute<ExpresssnsOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Removal is offered only when the result is true, that is when at least one submit
            // returned true. The dialog closes with true once every order is gone.
            if ((bool)obj.Result && MessageBoxHelper.Confirm(Properties.Resources.IsRemoveSubmited))
            {
                foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                    _viewModels.Orders.Remove(order);
                if (_viewModels.Orders.Count == 0)
                    DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Properties.Resources.InReset))
                ((ExpresssnsOrder)((Button)sender).Tag).Reset();
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Properties.Resources.InRemove))
            {
                _viewModels.Orders.Remove((ExpresssnsOrder)((Button)sender).Tag);
                // Removing the last order closes the dialog with true, as after submission.
                if (_viewModels.Orders.Count == 0)
                    DialogResult = true;
            }
        }

        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            // weight starts at 0 and is passed by ref. Only a confirmed dialog applies it, and it
            // overwrites the weight of every order, including submitted ones.
            double weight = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref weight))
            {
                foreach (var order in _viewModels.Orders)
                    order.Weight = weight;
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // After a new login, freight ways are fetched and mapped again.
            if (LoginWindow.ShowWindow())
                LoadFreightWays();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 视图模型：运单与物流渠道
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            private MyTypes[] _freightWays;

            public ViewModels(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                Source = datas;
                ShopType = type;
                // Orders without a receiver or country are dropped, while Source keeps them all
                // for mapping.
                Orders = new ObservableCollection<ExpresssnsOrder>(datas.Where(d => d.Receiver != null && d.Receiver.Country != null).Select(d => new ExpresssnsOrder(d)));
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

            public ShopType ShopType { get; private set; }

            public ObservableCollection<ExpresssnsOrder> Orders { get; private set; }

            /// <summary>
            /// Each read returns a new array of all PackageTypeEnum values for binding as choices.
            /// </summary>
            public Array PackageTypes { get { return Enum.GetValues(typeof(PackageTypeEnum)); } }

            public MyTypes[] FreightWays
            {
                get { return _freightWays; }
                set
                {
                    // The setter notifies on every assignment, even with the same array.
                    _freightWays = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("FreightWays"));
                }
            }

            public void MappingWays()
            {
                // Nothing is mapped until freight ways have loaded.
                if (FreightWays == null)
                    return;
                var maps = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.ExpresssnsCn,
                    Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), FreightWays.Select(w => w.Name).ToArray(), true);
                if (maps != null)
                {
                    foreach (var order in Orders)
                    {
                        string name;
                        // Unmapped shipping ways leave FreightWay unchanged. A mapped name that is
                        // not among FreightWays sets it to null.
                        if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                            order.FreightWay = FreightWays.FirstOrDefault(w => w.Name == name);
                    }
                }
            }

            public bool Submit(ExpresssnsOrder order)
            {
                return Helper.Submit(Helper.GetAccount(), order);
            }

            public bool Submit(ExpresssnsOrder[] orders)
            {
                var account = Helper.GetAccount();
                // Every order is tried with the same account. The result is true if any call
                // returned true, and an exception stops the loop at that order and propagates.
                bool result = false;
                foreach (var order in orders)
                    result |= Helper.Submit(account, order);
                return result;
            }
        }
    }
}
