/*
 * Shows orders waiting for batch shipment, each with a text beside it, and returns the orders the
 * user leaves selected. HandOrderConfirm may be called from any thread: off the UI thread it calls
 * itself again through the application dispatcher, so the window is always built on the UI thread.
 * While the marker file written by the no-remind checkbox exists, the dialog is skipped and null
 * is returned, the same result as Cancel.
 */
namespace JSON.GTA.Ali.Views {

    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ConfirmOrders : BaseWindow {
        /// <summary>
        /// 扫描订单配置文件
        /// </summary>
        static readonly string fileUrl = System.IO.Path.Combine(AppUtility.ExecPath, "Platforms", "Ali", "Setting", "SweepDeliveryNoRemind.txt");
        public ConfirmOrders() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The setter selects every row, so by default all orders continue; the getter returns null
        /// if the source is not such a dictionary.
        /// </summary>
        public Dictionary<AliOrder, string> ItemsSource {
            get { return this.listView.ItemsSource as Dictionary<AliOrder, string>; }
            set { this.listView.ItemsSource = value; this.listView.SelectAll(); }
        }

        /// <summary>
        /// Rows are dictionary entries; the orders (keys) of the selected rows are returned.
        /// </summary>
        public AliOrder[] SelectedItems
            => this.listView.SelectedItems.OfType<KeyValuePair<AliOrder, string>>().Select(item => item.Key).ToArray();

        private void OK_Click(object sender, RoutedEventArgs e) => this.DialogResult = true;

        private void Cancel_Click(object sender, RoutedEventArgs e) => this.DialogResult = false;

        private void SelectAll_Click(object sender, RoutedEventArgs e) {
            if (((CheckBox)sender).IsChecked == true) {
                this.listView.SelectAll();
            } else {
                this.listView.UnselectAll();
            }
        }

        /// <summary>
        /// 阿里订单批量发货用户确认
        /// </summary>
        /// <param name="confirmOrders">待确认订单</param>
        /// <param name="owner">父窗体</param>
        /// <returns>选中需要继续发货的订单</returns>
        public static AliOrder[] HandOrderConfirm(Dictionary<AliOrder, string> confirmOrders, DependencyObject owner) {
            // True only on the dispatcher's own thread, where the window can be created directly.
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == Application.Current.Dispatcher.Thread.ManagedThreadId) {
                //是否弹开文件刷新提示
                if (System.IO.File.Exists(fileUrl))
                    return null;

                var window = new ConfirmOrders();
                if (owner != null) {
                    window.Owner = Window.GetWindow(owner);
                }
                window.ItemsSource = confirmOrders;

                // Only OK returns the selection; Cancel or closing the window gives null.
                if (window.ShowDialog() == true) {
                    return window.SelectedItems;
                }
                return null;
            } else {
                // Invoke blocks the calling thread until the dialog closes, then returns its
                // result.
                return Application.Current.Dispatcher.Invoke((Delegate)new Func<Dictionary<AliOrder, string>, DependencyObject, AliOrder[]>(HandOrderConfirm), confirmOrders, owner) as AliOrder[];
            }
        }

        /// <summary>
        /// 阿里订单批量发货用户确认
        /// </summary>
        /// <param name="confirmOrders">待确认订单</param>
        /// <returns>选中需要继续发货的订单</returns>
        public static AliOrder[] HandOrderConfirm(Dictionary<AliOrder, string> confirmOrders) {
            return HandOrderConfirm(confirmOrders, null);
        }

        private void NoRemind_Click(object sender, RoutedEventArgs e) {
            try {
                // The file's content is not read elsewhere here; only its existence suppresses the
                // dialog.
                if (this.noRemind.IsChecked == true) {
                    //写
                    System.IO.File.WriteAllText(fileUrl, this.noRemind.IsChecked.ToString());
                } else {
                    System.IO.File.Delete(fileUrl);
                }

            } catch (Exception) {
                // After a failed write or delete, any existing marker is removed so the dialog
                // appears next time, and the user is asked to retry.
                if (System.IO.File.Exists(fileUrl)) {
                    System.IO.File.Delete(fileUrl);
                }
                MessageBoxHelper.ShowMessage("【不再提醒】设置异常,请重试!");
            }
        }
    }
}
