/*
 * Shows a list of `OnlineLogisticsInfo` records in a dialog titled with the display name of the
 * `OrderRemindType`. It lets the user copy order ids to the clipboard, either one row, every row,
 * or the selected rows, with several ids joined by commas. It can also open a tracking web page
 * for a row's `LpNumber`, open the store selection dialog, and select or clear all rows. Row-level
 * handlers read their record from the clicked `Hyperlink`'s `Tag`.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;
using System.Timers;
using JSON.GTA.Utilities;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// LockLogisticsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class LockLogisticsInfo : JSON.GTA.ControlLibrary.BaseWindow
    {
        JSON.GTA.Ali.Entity.OnlineLogisticsInfo[] ContainOrderIds;
        OrderRemindType Type { get; set; }
        public LockLogisticsInfo(JSON.GTA.Ali.Entity.OnlineLogisticsInfo[] containOrderIds, OrderRemindType type)
        {
            // `InitializeComponent` runs first so that `listView` exists before `ItemsSource` is
            // assigned.
            this.InitializeComponent();
            this.Title = DisplayHelper.GetDisplayName(type);
            this.ContainOrderIds = containOrderIds;
            this.Type = type;
            this.listView.ItemsSource = this.ContainOrderIds;
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Hyperlink)sender).Tag as JSON.GTA.Ali.Entity.OnlineLogisticsInfo;
            // The confirmation message appears only when `SetText` returns true. Otherwise the
            // click does nothing visible.
            if (JSON.GTA.Utilities.ClipboardUtility.SetText(item.OrderId.ToString()))
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("复制成功");
            }
            return;
        }

        private void CopyAll_Click(object sender, RoutedEventArgs e)
        {

            // This copies every record passed in, whatever is selected. For example, order ids 101
            // and 102 become "101,102".
            if (JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(",", this.ContainOrderIds.Select(o => o.OrderId))))
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("复制成功");
            }
            return;
        }

        private void CopySelect_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, a message is shown instead of copying.
            if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count > 0)
            {
                // `OfType` skips any selected item that is not an `OnlineLogisticsInfo`.
                if (JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(",",
                    this.listView.SelectedItems.OfType<JSON.GTA.Ali.Entity.OnlineLogisticsInfo>().Select(o => o.OrderId))))
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("复制成功");
                }
                return;
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("选择项为空");
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Hyperlink)sender).Tag as JSON.GTA.Ali.Entity.OnlineLogisticsInfo;
            // A blank or whitespace `LpNumber` opens nothing. Otherwise the number is appended to
            // a fixed query URL.
            if (!string.IsNullOrWhiteSpace(item.LpNumber))
            {
                JSON.GTA.Utilities.WebUtility.OpenUrl(new Uri("https://cainiao.aliexpress.com/export/ae/logistics/order/getDetail.htm?lgOrderCode=" + item.LpNumber));
            }
            return;
        }

        private void ShopSetting_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.Ali.Views.SelectStoreList selectStoreList = new SelectStoreList();
            // This call blocks until the store dialog closes, and its result is ignored.
            selectStoreList.ShowDialog();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // `IsChecked` is nullable, so only true selects all. False or null clears the
            // selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
