/*
 * Runs a dialog that gathers order-download options: the selected shops, an order status and a
 * date range. The OK handler copies these into read-only properties and sets DialogResult, so the
 * caller reads them only after the dialog returns true. The bindings work against a ShopBLL for
 * the current shop, whose EnableShop collection feeds the selection buttons.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Views
{
    using JSON.GTA.ControlLibrary;

    /// <summary>
    /// DownloadOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadOrder
    {
        private ShopBLL shopBll;
        public DownloadOrder(bool isHigh = false)
        {
            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // the ShopBLL from the start.
            DataContext = shopBll = ShopBLL.CreateInstance(AppContext.CurrentShop);
            InitializeComponent();
            this.orderStatus.ItemsSource = System.Enum.GetValues(typeof(OrderDownloadStatus)).Cast<OrderDownloadStatus>().ToArray();
            // The combo lists every OrderDownloadStatus value and defaults to waiting for
            // shipment.
            this.orderStatus.SelectedItem = OrderDownloadStatus.Waiting_for_shipment;
            if (isHigh)
            {
                // With isHigh, the status and time sections are hidden.
                this.borStatus.Visibility = Visibility.Collapsed;
                this.bortime.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// 下载的店铺集合
        /// </summary>
        public WishShop[] Shops
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否进行数据覆盖
        /// </summary>
        public bool IsReplace
        {
            get;
            private set;
        }

        /// <summary>
        /// 下载起始时间
        /// </summary>
        public DateTime? StartDateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 下载截至时间
        /// </summary>
        public DateTime? EndDateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderDownloadStatus OrderStatus
        {
            get;
            private set;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Shops = this.downloadShop.SelectedItems.Cast<WishShop>().ToArray();
            // SelectedItem is an OrderDownloadStatus, so its name is parsed back into the same
            // value.
            OrderStatus = (OrderDownloadStatus)Enum.Parse(typeof(OrderDownloadStatus), this.orderStatus.SelectedItem.ToString());
            StartDateTime = dateTimeRangKind.StartDateTime;
            EndDateTime = dateTimeRangKind.EndDateTime;
            // Assigned last, after every result property is filled in, because setting it ends the
            // dialog.
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void TheSelected_Click(object sender, RoutedEventArgs e)
        {
            // If anything is selected, the new selection keeps only the selected shops that are
            // not in EnableShop. With nothing selected, every enabled shop is selected.
            if (downloadShop.SelectedItems.Cast<WishShop>().ToArray() != null && downloadShop.SelectedItems.Cast<WishShop>().Count() > 0)
            {
                ObservableCollection<WishShop> shops = new ObservableCollection<WishShop>();
                foreach (var item in downloadShop.SelectedItems.Cast<WishShop>().ToArray())
                {
                    if (!shopBll.EnableShop.Contains(item))
                    {
                        shops.Add(item);
                    }
                }
                downloadShop.SelectedItems = shops;
            }
            else
            {
                downloadShop.SelectedItems = shopBll.EnableShop;
            }
        }
        private void checkSelected_Click(object sender, RoutedEventArgs e)
        {
            // Selects every shop in EnableShop.
            downloadShop.SelectedItems = shopBll.EnableShop;
        }

    }
}
