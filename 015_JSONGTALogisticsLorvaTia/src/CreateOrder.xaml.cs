/*
 * Dialog that lists editable LorvaTia orders, built by ViewModels from the passed orders and shop
 * type, and lets the user submit, reset or remove them one at a time or all together. Submitting
 * runs ViewModels.Submit off the UI thread through ThreadProxy. DefaultCallback then shows any
 * error, or, after the user confirms, removes submitted orders from the shared Orders collection.
 * Every path that empties Orders sets DialogResult to true, which closes the dialog with a true
 * result. The static ShowDialog can be called from any thread because it moves itself onto the UI
 * thread first.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑：编辑订单、选择快递类别后提交
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// This is also the DataContext, and every handler reads or edits its Orders collection, so
        /// the rows the window shows are exactly these orders.
        /// </summary>
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// Off the UI thread, this method calls itself again through the dispatcher and blocks
        /// until the dialog closes. A null dialog result, for example from closing the window,
        /// counts as false.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() ?? false;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The clicked button's Tag must hold that row's LorvaTiaOrder, otherwise the cast
                // throws. Only the one order is passed to Submit.
                ThreadProxy.Execute<LorvaTiaOrder, bool>(_viewModels.Submit, (LorvaTiaOrder)((Button)sender).Tag, DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Submitting everything first makes sure a complete client account exists and shows
            // the input window when none does. The single-item path goes straight to the
            // confirmation.
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // ToArray passes a snapshot of the orders rather than the live collection that the
                // callback later edits.
                ThreadProxy.Execute<LorvaTiaOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        /// <summary>
        /// On error only the message is shown and the list is left alone. Otherwise the Result is
        /// cast to bool, so Submit must return a boolean, and only a true result offers to drop the
        /// submitted orders.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            if ((bool)obj.Result && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray copies the matches first, because removing from the ObservableCollection
                // while enumerating it would throw.
                foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }
                // Removing the last order ends the dialog with a true result.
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
                ((LorvaTiaOrder)((Button)sender).Tag).Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                // The row's order is taken from the button Tag, as in the submit handler. When it
                // is the last order, the dialog closes.
                _viewModels.Orders.Remove((LorvaTiaOrder)((Button)sender).Tag);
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
                // Reset rebuilds each order from its own Source, so edits to receiver fields and
                // products are lost. The chosen express kind stays.
                foreach (var order in _viewModels.Orders)
                {
                    order.Reset();
                }
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // The result of the account window is not used here. Helper reads the saved account
            // again whenever it is needed.
            InputClientAccount.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
