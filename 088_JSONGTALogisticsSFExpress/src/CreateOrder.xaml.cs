/*
 * Dialog where SF Express orders are reviewed, reset, removed and submitted. Row buttons pass
 * their SFOrder through Tag, and single and bulk submission both go through Submit. Submit needs a
 * valid login and the user's confirmation, saves the pickup address, then hands the orders to
 * ViewModels.Submit on a worker thread. The window closes with DialogResult true once every
 * remaining order is submitted or the last order is removed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// 提交到顺丰：逐单编辑收件人、快件类别与申报物品，填写发件人与店铺信息后提交
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private readonly ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Off the UI thread the call re-runs itself through the dispatcher; the result is true
            // only when the window closed with DialogResult true.
            if (Application.Current.IsUIThread()) return new CreateOrder(datas, type).ShowDialog() == true;
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void Submit(SFOrder[] orders)
        {
            // The prompt depends on the count: one order gets the single-item prompt, and any
            // other count gets the all-items prompt.
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(orders.Length == 1 ? Confirms.SubmitCurrentItem : Confirms.SubmitAllItems))
            {
                // The pickup address is saved before the background submit starts, so it is kept
                // even if that submit fails.
                _viewModels.SavePickupAddress();
                ThreadProxy.Execute<SFOrder[], bool>(_viewModels.Submit, orders, obj =>
                {
                    // An error shows a dialog and leaves the window open; on success the window
                    // closes only when every order in the list, not just the ones sent, is marked
                    // submitted.
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    }
                    else if (_viewModels.Orders.All(o => o.IsSubmitted))
                    {
                        DialogResult = true;
                    }
                });
            }
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            Submit(new[] { (SFOrder)((Button)sender).Tag });
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Every order in the list is passed, with no filtering by IsSubmitted here.
            Submit(_viewModels.Orders.ToArray());
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                ((SFOrder)((Button)sender).Tag).reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                _viewModels.Orders.Remove((SFOrder)((Button)sender).Tag);
                // Removing the last order closes the dialog as a success.
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();
        }

        private void ShopMessage_Click(object sender, RoutedEventArgs e)
        {
            // The shop information editor opens modally, owned by this window.
            new ShopMessage { Owner = this }.ShowDialog();
        }

        private void CustomsCodeMatching_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.CustomsCodeMatching();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
