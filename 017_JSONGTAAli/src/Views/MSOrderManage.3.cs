/*
 * Handles a group of order-page toolbar actions. The two 4PX actions first set the shared
 * _msOrderBLL wait flag and message, gather shop and package data on a background thread through
 * ThreadProxy, and in the callback clear the wait state and open a ReceiptCreate dialog. Manual
 * order creation and import recompute each order's total quantity and hand the order to
 * EnsureLocalForSync. The order-state control saves a setting and switches the state column
 * between two layouts.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.Views.ManualOrder;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Entity.FourPXBig;
    using JSON.GTA.Entity.Warehouse;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class MSOrderManage : Page
    {
        private void FourPXScanCreate_Click(object sender, RoutedEventArgs e)
        {
            _msOrderBLL.IsWaiting = true;
            _msOrderBLL.WaitMessage = "正在准备需要组包的数据，请稍后...";
            Func<OnlineShop[], WarehouseAddressInfo[]> getAddresses = GetWarehouseAddresses;
            OnlineShop[] shops;
            if (_msOrderBLL.Datas == null)
            {
                shops = null;
            }
            else
            {
                // Distinct keeps one entry per shop under OnlineShop's equality, so three loaded
                // orders from two shops give a two-element array.
                shops = _msOrderBLL.Datas.Select(o => o.CurrentShop).Distinct().ToArray();
            }
            // The callback clears the wait state before checking for an error, so the wait message
            // is dismissed on failure as well as on success.
            ThreadProxy.Execute<OnlineShop[], WarehouseAddressInfo[]>(getAddresses, shops, obj =>
            {
                _msOrderBLL.IsWaiting = false;
                _msOrderBLL.WaitMessage = "";
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                WarehouseAddressInfo[] addresses = obj.Result as WarehouseAddressInfo[];
                // No prebuilt records and the flag true are passed here, while
                // FourPXCreateReceipt_Click passes the selected orders' records and false.
                ReceiptCreate window = new ReceiptCreate((FourPXPackageRecord[])null, addresses, true, new Func<int, string, FourPXPackageRecord>(func));
                ((BaseWindow)window).ShowDialog();
            }, null);
        }

        private void FourPXSReceiptRecord_Click(object sender, RoutedEventArgs e)
        {
            ReceiptRecordManage window = new ReceiptRecordManage();
            ((BaseWindow)window).ShowDialog();
        }

        /// <summary>
        /// Runs on the background thread. It turns every packet of every order into one record, and
        /// an order list with no packets yields an empty list. It returns a two-element array,
        /// records then addresses, which the caller's callback unpacks by position, so that order
        /// must stay the same.
        /// </summary>
        public object[] GetSubmitLogistics(AliOrder[] aliOrders, OnlineShop[] onlineShops)
        {
            List<FourPXPackageRecord> records = new List<FourPXPackageRecord>();
            WarehouseAddressInfo[] addresses;
            foreach (AliOrder order in aliOrders)
            {
                foreach (OrderPacketInfo packet in order.OrderPacketInfoList)
                {
                    records.Add(GetFourPXPackageRecord(packet));
                }
            }
            addresses = GetWarehouseAddresses(onlineShops);
            return new object[] { records, addresses };
        }

        private void FourPXCreateReceipt_Click(object sender, RoutedEventArgs e)
        {
            // Data preparation starts only when orders are selected and none of them fail the
            // archive check.
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                _msOrderBLL.IsWaiting = true;
                _msOrderBLL.WaitMessage = "正在准备需要组包的数据，请稍后...";
                ThreadProxy.Execute<AliOrder[], OnlineShop[], object[]>(new Func<AliOrder[], OnlineShop[], object[]>(GetSubmitLogistics), GetSelectedItems(), _msOrderBLL.Datas.Select(o => o.CurrentShop).Distinct().ToArray(), obj =>
                {
                    _msOrderBLL.IsWaiting = false;
                    _msOrderBLL.WaitMessage = "";
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                        return;
                    }
                    object[] result = obj.Result as object[];
                    // Slot 0 is cast back to the record list and slot 1 to the address array,
                    // matching the order GetSubmitLogistics builds.
                    ReceiptCreate window = new ReceiptCreate((result[0] as List<FourPXPackageRecord>).ToArray(), result[1] as WarehouseAddressInfo[], false, new Func<int, string, FourPXPackageRecord>(func));
                    ((BaseWindow)window).ShowDialog();
                }, null);
            }
        }

        private void CreateManualOrder_Click(object sender, RoutedEventArgs e)
        {
            CreateManualOrder window = new CreateManualOrder();
            if (window.ShowDialog() == true)
            {
                // The total is recomputed from the products before the order is stored, so
                // products with quantities 2 and 3 give 5.
                window.AliOrder.OrderProductQuantity = window.AliOrder.OrderProducts.Sum(o => o.Quantity);
                _msOrderBLL.EnsureLocalForSync(window.AliOrder, false);
            }
        }

        private void ImportManualOrder_Click(object sender, RoutedEventArgs e)
        {
            ImportManualOrder window = new ImportManualOrder();
            if (window.ShowDialog() == true)
            {
                foreach (AliOrder order in window.Orders)
                {
                    // Each imported order gets the same quantity recomputation as a manually
                    // created one before it is passed on.
                    order.OrderProductQuantity = order.OrderProducts.Sum(o => o.Quantity);
                    _msOrderBLL.EnsureLocalForSync(order, false);
                }
            }
        }

        private void Blacklist_Click(object sender, RoutedEventArgs e)
        {
            BlackListManage window = new BlackListManage();
            window.ShowDialog();
        }

        private void MultiComboBox_SelectionChanged(object sender, EventArgs e)
        {
            Search();
        }

        private void ShowOrderState_Click(object sender, MouseButtonEventArgs e)
        {
            // The value saved is the display type held before setOrderStateShowType flips it on
            // the next line.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.OrderStateShowType, _msOrderBLL.SelectShowStateType.ToString());
            setOrderStateShowType();
        }

        /// <summary>
        /// This toggles the display mode. Title switches to Image, which gives a 54-wide column, a
        /// disabled splitter and the second list view. Any other value switches to Title, which
        /// gives a 200-wide column and the first list view.
        /// </summary>
        private void setOrderStateShowType()
        {
            if (_msOrderBLL.SelectShowStateType == ShowStateType.Title)
            {
                _msOrderBLL.SelectShowStateType = ShowStateType.Image;
                colState.Width = new GridLength(54d);
                spli.IsEnabled = false;
                categoryListView2.Visibility = Visibility.Visible;
                categoryListView.Visibility = Visibility.Collapsed;
                imgShow.Source = (ImageSource)this.FindResource("Images_Other_Right1");
                return;
            }
            _msOrderBLL.SelectShowStateType = ShowStateType.Title;
            colState.Width = new GridLength(200d);
            spli.IsEnabled = true;
            categoryListView2.Visibility = Visibility.Collapsed;
            categoryListView.Visibility = Visibility.Visible;
            imgShow.Source = (ImageSource)this.FindResource("Images_Other_Left");
        }
    }
}
