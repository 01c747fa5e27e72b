/*
 * Lists unfilled orders and copies their order IDs to the clipboard as a comma-separated list,
 * either for the selected rows or for every row. A merged order contributes its child orders' IDs
 * instead of its own. When any order expires within six hours, the close button is disabled and
 * counts down three seconds before it can be used.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ConfirmUnfilledOrders.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmUnfilledOrders : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The path is built once from the application's execution path under Platforms/Ali/Setting
        /// and is shared by all instances.
        /// </summary>
        public static string fileUrl = System.IO.Path.Combine(AppUtility.ExecPath, "Platforms", "Ali", "Setting", "ConfirmUnfilledNoRemind.txt");

        public ConfirmUnfilledOrders(AliOrder[] order, bool isRemind = false)
        {
            InitializeComponent();
            this.listView.ItemsSource = order;
            // For example, an ExpiredDate of 18:00 checked at 12:30 gives 12:00 <= 12:30, so the
            // countdown starts; orders already expired also match. A null array skips the check
            // through ?.
            if (order?.FirstOrDefault(o => o.ExpiredDate.HasValue && o.ExpiredDate.Value.AddHours(-6) <= System.DateTime.Now) != null)
            {
                GetForbidClose();
            }
        }

        public void GetForbidClose()
        {
            // The button is captured in a local so the lambda keeps updating that same button.
            Button tempButton = this._cancel;
            // Each UI change is marshalled through Application.Current.Dispatcher.Invoke, and
            // Thread.Sleep pauses whichever thread runs this lambda. The completion callback does
            // nothing.
            ThreadProxy.Execute(() =>
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    tempButton.IsEnabled = false;
                }));
                // The button shows 3, 2 and 1 for one second each. Invoke is synchronous, so each
                // label reads i before the loop decrements it.
                for (int i = 3; i > 0; i--)
                {
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        tempButton.Content = i.ToString();
                    }));
                    Thread.Sleep(1000);
                }
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    tempButton.IsEnabled = true;
                    // Once the countdown ends, the button is re-enabled and its label goes back to
                    // the "Close" text.
                    tempButton.Content = "关闭";
                }));
            },
            (obj) =>
            {
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        public AliOrder[] SelectedItems
        {
            get
            {
                return this.listView.GetSelectedItems<AliOrder>();
            }
            set
            {
                // The setter replaces the whole selection. A null value leaves nothing selected.
                this.listView.SelectedItems.Clear();
                if (value != null)
                {
                    foreach (var order in value)
                    {
                        this.listView.SelectedItems.Add(order);
                    }
                }
            }
        }
        private void OKSelect_Click(object sender, RoutedEventArgs e)
        {
            // With no rows selected, the user is prompted and nothing is copied.
            if (SelectedItems == null || this.SelectedItems.Count() < 1)
            {
                MessageBoxHelper.ShowDialogMessage("请选中订单", null);
                return;
            }
            var orderIds = new System.Collections.Generic.List<long>();
            foreach (var order in this.SelectedItems)
            {
                // For example, a merged order with children 11 and 12 plus a plain order 20 copies
                // "11,12,20".
                if (order.MergeFlag)
                {
                    orderIds.AddRange(order.ChildOrders.Select(o => o.OrderID).ToList());
                }
                else
                {
                    orderIds.Add(order.OrderID);
                }
            }
            ClipboardUtility.SetText(string.Join(",", orderIds));
            MessageBoxHelper.ShowMessage("复制成功");
        }
        private void OKAll_Click(object sender, RoutedEventArgs e)
        {
            var orderIds = new System.Collections.Generic.List<long>();
            // Iterates the bound source instead of the selection, so every listed order is copied;
            // each item is cast to AliOrder.
            foreach (AliOrder order in this.listView.ItemsSource)
            {
                if (order.MergeFlag)
                {
                    orderIds.AddRange(order.ChildOrders.Select(o => o.OrderID).ToList());
                }
                else
                {
                    orderIds.Add(order.OrderID);
                }
            }
            ClipboardUtility.SetText(string.Join(",", orderIds));
            MessageBoxHelper.ShowMessage("复制成功");
        }

        private void StoreSettings_Click(object sender, RoutedEventArgs e)
        {
            SelectStoreList storeList = new SelectStoreList();
            storeList.ShowDialog();
        }
    }
}
