#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System.Windows.Documents;
using Lang = JSON.GTA.Ali.lang;
using JSON.GTA.Ali.BLL;

#endregion

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderRemind.xaml 的交互逻辑
    /// </summary>
    public partial class OrderRemind
    {
        private OrderRemindBLL _viewModel;
        private OnlineShop[] _shops;

        /// <summary>
        /// With shops, data is loaded for those shops and the six-hour auto refresh is skipped.
        /// Without shops, only the current shop is used.
        /// </summary>
        public OrderRemind(OnlineShop[] shops = null, List<AliOrder> orders = null)
        {
            this.InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if (shops != null)
                {
                    this.Title = "订单提醒(未授权店铺不加载数据)";
                    this.DataContext = _viewModel = new OrderRemindBLL(shops,orders);
                    _shops = shops;
                    // Return early so the stale-data check below applies only to the single
                    // current shop.
                    return;
                }
                _shops = new[] { AppContext.CurrentShop };
                this.DataContext = _viewModel = new OrderRemindBLL(null,orders);

                if (_viewModel.Data != null)
                {
                    //距离「上次刷新时间」超过6小时，重新统计数据
                    if ((DateTime.Now - _viewModel.Data.UpdateTime).TotalHours > 6)
                    {
                        _viewModel.Refresh();
                    }
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Refresh();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CopyOrderIds_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Hyperlink)sender).Tag as OrderRemindItem;
            // Copies only when the reminder has orders, so the clipboard is never overwritten with
            // an empty string. Two orders "A" and "B" give "A,B".
            if (item.Count > 0)
            {
                ClipboardUtility.SetText(string.Join(",", item.ContainOrderIds.Select(o => o.OrderId)));
                MessageBoxHelper.ShowMessage(Lang.CopySucceed);
            }
        }

        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Hyperlink)sender).Tag as OrderRemindItem;
            // Reminder types not listed here open nothing.
            switch (item.Type)
            {
                case OrderRemindType.WaitClose:
                case OrderRemindType.WaitConfirm:
                    var confirmUnfilledOrder = new ConfirmUnfilledOrders(item.Orders, false) { Title = item.Type.GetDisplayName() };
                    confirmUnfilledOrder.ShowDialog();
                    break;
                case OrderRemindType.WaitFillInLogisticsNumber:
                case OrderRemindType.WarningLogisticsNumber:
                case OrderRemindType.WaitSellerSignIn:
                case OrderRemindType.ExportException:
                    var lockLogisticsInfo = new LockLogisticsInfo(item.ContainOrderIds, item.Type);
                    lockLogisticsInfo.ShowDialog();
                    break;
            }
        }

        private void StoreSettings_Click(object sender, RoutedEventArgs e)
        {
            var selectStore = new SelectStoreList();
            selectStore.ShowDialog();
        }
    }
}
