/*
 * WPF dialog for reviewing ChuKou1 orders and submitting them. When it loads, it checks the login,
 * loads the account's transport types on a background thread through ThreadProxy, and asks the
 * view model to map each row's shipping way. Submissions also run through ThreadProxy and end in
 * DefaultCallback, which can remove the submitted rows. The dialog closes with true once no rows
 * remain. A successful login through LoginWindow restarts the load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.ChuKou1.Views
{
    /// <summary>
    /// 出口易创建订单：窗口加载后取运输方式并按映射分配，逐个或全部提交
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModels = new ViewModels(datas, type);
            // The load waits for Loaded, when the window is shown as a dialog and DialogResult may
            // be set if the login check fails.
            Loaded += (s, e) => LoadExpressTypes();
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // When called from another thread it calls itself again through the dispatcher, so the
            // window is built and shown on the UI thread; the bool is unboxed from Invoke's object
            // result.
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void LoadExpressTypes()
        {
            if (!Helper.ValidationLogin(_viewModels))
            {
                DialogResult = false;
                return;
            }
            // The account is selected again before every load, including the retry after a fresh
            // login.
            _viewModels.Account = Helper.GetAccount();
            // _viewModels.LoadExpressTypes runs in the background and its array arrives in
            // LoadExpressTypesCallback.
            ThreadProxy.Execute<MyTypes[]>(_viewModels.LoadExpressTypes, LoadExpressTypesCallback);
        }

        private void LoadExpressTypesCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // On an unlicensed error the user may confirm and log in again, which restarts the
                // load; because of the short-circuit order, the login window opens only after the
                // user confirms.
                if (obj.Error is UnlicensedException && MessageBoxHelper.Confirm(Properties.Resources.AccountInvalidRetry) && LoginWindow.ShowWindow(_viewModels))
                {
                    LoadExpressTypes();
                    return;
                }
                // Unlicensed errors that were not retried close the dialog without another
                // message; any other error is shown first.
                if (!(obj.Error is UnlicensedException)) MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                if (this.IsOpen()) DialogResult = false;
                return;
            }
            // The as cast yields null if the result is not an array, and MappingWays then has
            // nothing to do.
            _viewModels.ExpressTypes = obj.Result as MyTypes[];
            _viewModels.MappingWays();
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The button's Tag carries the order of its row.
                ThreadProxy.Execute<ChuKou1Order, bool>(_viewModels.Submit, (ChuKou1Order)((Button)sender).Tag, DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                ThreadProxy.Execute<ChuKou1Order[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The bool is the Submit result, which for the all-items path is true if any order
            // succeeded.
            if ((bool)obj.Result && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot of the submitted rows before removing them, because the
                // collection cannot change while it is being enumerated.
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
                ((ChuKou1Order)((Button)sender).Tag).Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                _viewModels.Orders.Remove((ChuKou1Order)((Button)sender).Tag);
                // Removing the last row closes the dialog with a true result.
                if (_viewModels.Orders.Count == 0) DialogResult = true;
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            if (LoginWindow.ShowWindow(_viewModels))
            {
                // After a successful login the transport types are loaded again for the new
                // account.
                LoadExpressTypes();
            }
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
