/*
 * Code-behind for a WPF window that lists tracked shipment packets and runs actions on the rows
 * the user has selected. The constructor builds the view model and makes it the DataContext, so
 * the bindings and every handler here share that one instance. The listView_Filter handler hides
 * rows by the chosen category. The selected rows are turned into clipboard text, email records and
 * buyer or order message records, which are handed to other dialogs. Mark changes go through
 * ThreadProxy with a progress bar shown, and UpdateMarksCallback clears that bar when the work
 * ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Trackers.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OtherTrackLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class OtherTrackLogistics : BaseWindow
    {
         // ■============================= 属性或变量 ===================================■
        private ViewModels.OtherTrackLogisticsViewModel _viewModel;

        #region 构造函数

        /// <summary>
        /// 构造一个新的OtherTrackLogistics
        /// </summary>
        public OtherTrackLogistics(BLL.Order orderBLL, IEnumerable<AliOrder> orders)
        {
            // InitializeComponent must run first so that listView and popup exist before any
            // handler can touch them.
            InitializeComponent();
            // The XAML designer skips building the view model, so _viewModel stays null in design
            // mode and the handlers are never meant to run there.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = _viewModel = new ViewModels.OtherTrackLogisticsViewModel(this, orderBLL, orders);
            }
        }

        #endregion

        #region 事件处理

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Refresh requests are turned away while a load is in progress, so only one refresh
            // runs at a time.
            if (_viewModel.IsLoading)
            {
                MessageBoxHelper.ShowMessage(lang.LoadingTrackInfoMessage);
                return;
            }
            if (CheckIsSelelcted())
            {
                // Only the selected rows are refreshed, not the whole list.
                _viewModel.Refresh(GetSelectedItems());
            }
        }

        private ViewModels.OtherTrackLogisticsViewModel.Data[] GetSelectedItems()
        {
            // OfType drops any selected object that is not a Data row, so the array may be shorter
            // than SelectedItems.Count.
            return listView.SelectedItems.OfType<ViewModels.OtherTrackLogisticsViewModel.Data>().ToArray();
        }

        private bool CheckIsSelelcted()
        {
            // SelectedItem is non-null whenever at least one row is selected, so one check covers
            // multi-selection too.
            if (listView.SelectedItem != null)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            return false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; the indeterminate state (null) counts as unchecked and
            // clears the selection.
            if (((CheckBox)sender).IsChecked ?? false)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the category selection changes, the list is refreshed so its rows are judged
            // again against the new SelectedCategory.
            listView.Refresh();
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is ViewModels.OtherTrackLogisticsViewModel.Data)
            {
                var item = (ViewModels.OtherTrackLogisticsViewModel.Data)e.Item;
                // Category keys are used as bit flags: All accepts every row, otherwise a row
                // passes when it shares at least one bit with the selection. For example, a
                // selection of 0b0100 and row keys of 0b0110 give 0b0100, which is greater than 0,
                // so the row is shown.
                e.Accepted = _viewModel.SelectedCategory.Key == ViewModels.OtherTrackLogisticsViewModel.CategoryKey.All || (_viewModel.SelectedCategory.Key & item.CategoryKeys) > 0;
            }
            else
            {
                // Objects that are not Data rows are always hidden.
                e.Accepted = false;
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelelcted()) return;
            var items = GetSelectedItems();
            // The menu item's Tag holds a comma-separated list of column names, such as
            // "Number,Events", which decides what is copied and in what order.
            var keyNames = ((string)((FrameworkElement)e.OriginalSource).Tag).Split(',');
            // Each row gets its own block of keyNames.Length + 2 slots. The two extra slots stay
            // null, and string.Join writes null as an empty string, so each row ends with blank
            // lines.
            var maxWidth = keyNames.Length + 2;
            // For example, 2 names and 3 rows give 4 slots per row and 12 slots in all; the second
            // row uses slots 4 and 5, and slots 6 and 7 stay empty.
            var texts = new string[items.Length * maxWidth];
            for (int j = 0; j < keyNames.Length; j++)
            {
                switch (keyNames[j])
                {
                    case "Number":
                        for (int index = 0; index < items.Length; index++)
                        {
                            texts[index * maxWidth + j] = GetTrackingNumber(items[index]);
                        }
                        break;
                    case "OrderIds":
                        for (int index = 0; index < items.Length; index++)
                        {
                            texts[index * maxWidth + j] = GetOrderIds(items[index]);
                        }
                        break;
                    case "Event":
                        for (int index = 0; index < items.Length; index++)
                        {
                            texts[index * maxWidth + j] = GetEvent(items[index]);
                        }
                        break;
                    case "Events":
                        for (int index = 0; index < items.Length; index++)
                        {
                            texts[index * maxWidth + j] = GetEvents(items[index]);
                        }
                        break;
                    default:
                        // An unknown name leaves its slot null, so it comes out as an empty line
                        // in that row's block.
                        continue;
                }
            }
            // The message is shown only when ClipboardUtility.SetText reports success.
            if (ClipboardUtility.SetText(string.Join(Environment.NewLine, texts)))
            {
                MessageBoxHelper.ShowMessage(lang.CopySuccessMessage);
            }
        }

        private static string GetTrackingNumber(ViewModels.OtherTrackLogisticsViewModel.Data data)
        {
            return data.Packet.TrackingNumber;
        }

        private static string GetOrderIds(ViewModels.OtherTrackLogisticsViewModel.Data data)
        {
            if (data.Packet.ShipOrder != null)
            {
                // A merged shipment lists the IDs of all its child orders, separated by tabs, in
                // place of its own order ID.
                if (data.Packet.ShipOrder.MergeFlag)
                {
                    return string.Join("\t", data.Packet.ShipOrder.ChildOrders.Select(tmp => tmp.OrderID));
                }
                return data.Packet.ShipOrder.OrderID.ToString();
            }
            // A packet with no ship order gives an empty cell rather than null.
            return string.Empty;
        }

        private static string GetEvent(ViewModels.OtherTrackLogisticsViewModel.Data data)
        {
            if (data.Result != null && data.Result.LatestEvent != null)
            {
                return data.Result.LatestEvent.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// From-events come first and then to-events, one per line, each ending with a line break.
        /// The result is empty when there is no result or both lists are null.
        /// </summary>
        private string GetEvents(ViewModels.OtherTrackLogisticsViewModel.Data data)
        {
            var sb = new StringBuilder();
            if (data.Result != null)
            {
                if (data.Result.FromEventList != null)
                {
                    foreach (var item in data.Result.FromEventList)
                    {
                        sb.AppendLine(item.ToString());
                    }
                }
                if (data.Result.ToEventList != null)
                {
                    foreach (var item in data.Result.ToEventList)
                    {
                        sb.AppendLine(item.ToString());
                    }
                }
            }
            return sb.ToString();
        }

        private void SendEmail_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelelcted()) return;
            // The array is sized from SelectedItems and each entry is cast straight to Data, so
            // every selected object must be a Data row.
            var emailData = new SendEmailTask.Data[listView.SelectedItems.Count];
            ViewModels.OtherTrackLogisticsViewModel.Data data;
            for (int j = 0; j < emailData.Length; j++)
            {
                data = (ViewModels.OtherTrackLogisticsViewModel.Data)listView.SelectedItems[j];
                // Each entry is created before the null checks, so a row with no packet still
                // produces a record with empty fields.
                emailData[j] = new SendEmailTask.Data();
                if (data.Packet != null)
                {
                    if (data.Packet.ShipOrder != null)
                    {
                        if (data.Packet.ShipOrder.BuyerInfo != null)
                        {
                            emailData[j].Email = data.Packet.ShipOrder.BuyerInfo.Email;
                            emailData[j].Name = data.Packet.ShipOrder.BuyerInfo.Name;
                        }
                        if (data.Packet.ShipOrder.MergeFlag && data.Packet.ShipOrder.ChildOrders != null)
                        {
                            // For merged shipments, child order IDs of zero or less are dropped
                            // and duplicates are removed before joining with commas.
                            emailData[j].OrderIds = string.Join(",", data.Packet.ShipOrder.ChildOrders.Where(tmp => tmp.OrderID > 0).Select(tmp => tmp.OrderID).Distinct());
                        }
                        else
                        {
                            emailData[j].OrderIds = data.Packet.ShipOrder.OrderID.ToString();
                        }
                    }
                    emailData[j].TrackingNumber = data.Packet.TrackingNumber;
                    if (data.Packet.Logistics != null)
                    {
                        emailData[j].LogisticsCompany = data.Packet.Logistics.Display_Name;
                    }
                }
                if (data.Result != null && data.Result.LatestEvent != null)
                {
                    emailData[j].LastEventTime = data.Result.LatestEvent.Time;
                    emailData[j].LastEventMessage = data.Result.LatestEvent.Message;
                }
            }
            // The dialog is modal and owned by this window.
            new SendEmailTaskView(emailData, EmailParameters.ALl) { Owner = this }.ShowDialog();
        }


        private void EmailAccountSet_Click(object sender, RoutedEventArgs e)
        {
            EmailAccountSet.ShowDialog(this);
        }

        private void EmailTemplateSet_Click(object sender, RoutedEventArgs e)
        {
            // Passing null opens the template settings without a preselected template.
            EmailTemplateSet.ShowDialog((EmailTemplate)null, this);
        }

        /// <summary>
        /// 批量发送留言
        /// </summary>
        private void BatchSendBuyerMessage_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelelcted()) return;
            var items = listView.GetSelectedItems<ViewModels.OtherTrackLogisticsViewModel.Data>();
            var data = new Message.SendBuyerMessageTaskRecordData[items.Length];
            for (int j = 0; j < items.Length; j++)
            {
                // The nine slots are positional, so a value's index is the only thing that says
                // what it means. Slots 5 to 8 stay null when the logistics, result or latest event
                // are missing.
                var args = new string[9];
                args[0] = items[j].Packet.ShipOrder.BuyerInfo.LoginId;
                args[1] = items[j].Packet.ShipOrder.BuyerInfo.Name;
                // Slot 2 holds the number of orders in the packet, and slot 3 holds their keys
                // joined with commas.
                args[2] = items[j].Packet.ContainOrders.Count.ToString();
                args[3] = string.Join(",", items[j].Packet.ContainOrders.Select(tmp => tmp.Key));
                args[4] = items[j].Packet.TrackingNumber;
                if (items[j].Packet.Logistics != null)
                {
                    args[5] = items[j].Packet.Logistics.Display_Name;
                }
                if (items[j].Result != null)
                {
                    args[6] = items[j].Result.LogisticsStatus.ToString();
                    if (items[j].Result.LatestEvent != null)
                    {
                        args[7] = items[j].Result.LatestEvent.Time.ToString("yyyy-MM-dd HH:mm");
                        args[8] = items[j].Result.LatestEvent.Message;
                    }
                }
                // One buyer message record is built for each selected packet.
                data[j] = new Message.SendBuyerMessageTaskRecordData(args);
            }
            SendMessage.ShowMessage(new Message.SendMessageTaskRecord(_viewModel.OrderBLL.CurrentShop, true, MsgSources.BuyerMessage, Message.SendBuyerMessageTaskRecordData.ArgumentKeysByTrackLogistics, data), this);
        }

        /// <summary>
        /// 批量发送订单留言
        /// </summary>
        private void BatchSendOrderMessage_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelelcted()) return;
            var items = listView.GetSelectedItems<ViewModels.OtherTrackLogisticsViewModel.Data>();
            var data = new List<Message.SendOrderMessageTaskRecordData>();
            for (int j = 0; j < items.Length; j++)
            {
                // Slot 0 is left empty here because it is filled per order in the loop further
                // down.
                var args = new string[7];
                args[1] = items[j].Packet.ShipOrder.BuyerInfo.Name;
                args[2] = items[j].Packet.TrackingNumber;
                if (items[j].Packet.Logistics != null)
                {
                    args[3] = items[j].Packet.Logistics.Display_Name;
                }
                if (items[j].Result != null)
                {
                    args[4] = items[j].Result.LogisticsStatus.ToString();
                    if (items[j].Result.LatestEvent != null)
                    {
                        args[5] = items[j].Result.LatestEvent.Time.ToString("yyyy-MM-dd HH:mm");
                        args[6] = items[j].Result.LatestEvent.Message;
                    }
                }
                // One order message record is built for each order in the packet, so a packet
                // holding 3 orders yields 3 records. Only slot 0 (the order key) changes between
                // them, and slots 1 to 6 carry the packet's shared values.
                foreach (var order in items[j].Packet.ContainOrders)
                {
                    args[0] = order.Key.ToString();
                    data.Add(new Message.SendOrderMessageTaskRecordData(args));
                }
            }
            SendMessage.ShowMessage(new Message.SendMessageTaskRecord(_viewModel.OrderBLL.CurrentShop, true, MsgSources.OrderMsg, Message.SendOrderMessageTaskRecordData.ArgumentKeysByTrackLogistics, data.ToArray()), this);
        }

        #region 查看详情

        /// <summary>
        /// 查看详情超链接事件
        /// </summary>
        private void ShowDetails_Click(object sender, RoutedEventArgs e)
        {
            // The link's parent TextBlock serves as both the popup's anchor and the source of the
            // row's DataContext.
            var hyperlink = (Hyperlink)sender;
            var target = (TextBlock)hyperlink.Parent;
            // One popup is shared by all rows. Clicking a different row's link closes it, moves it
            // to that row and rebinds it to that row's data before it opens again.
            if (this.popup.PlacementTarget != target)
            {
                this.popup.IsOpen = false;
                this.popup.PlacementTarget = target;
                this.popup.DataContext = target.DataContext;
            }
            // Clicking the same link while the popup is open leaves it open.
            if (!this.popup.IsOpen)
            {
                this.popup.IsOpen = true;
            }
        }

        #endregion

        #region 标记

        /// <summary>
        /// 标记为异常
        /// </summary>
        private void ExceptionMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, true);
        }

        /// <summary>
        /// 标记为正常
        /// </summary>

        private void NormalMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, false);
        }

        private void OnMark(object originalSource, bool isException)
        {
            var menu = (FrameworkElement)originalSource;
            // The menu item's Tag holds the MarkItem; its Type decides which path is taken below.
            var mark = menu.Tag as MarkItem;
            if (mark.Type == MarkItemType.Custom)
            {
                // A custom mark only opens the mark editor dialog, and it needs no selected rows.
                MarkView.ShowDialog(System.Windows.Window.GetWindow(this));
            }
            else
            {
                if (CheckIsSelelcted())
                {
                    // The progress bar stays visible until UpdateMarksCallback clears it.
                    this.IsShowProgressBar = true;
                    ThreadProxy.Execute(
                        (AliOrder[] _items, MarkItem _mark, bool _isException) =>
                        {
                            if (_mark.Type == MarkItemType.Set)
                            {
                                // Set adds the value of the mark's parent to every order passed
                                // in. The returned array pairs the outcome of the call with the
                                // orders it applied to.
                                return new object[] { _viewModel.OrderBLL.AddMark(_items, new[] { _mark.Parent.Value }), _items };
                            }
                            else if (_mark.Type == MarkItemType.Cancel)
                            {
                                return new object[] { _viewModel.OrderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
                            }
                            else if (_mark.Type == MarkItemType.CancelAll)
                            {
                                // CancelAll removes every mark in the group chosen by
                                // _isException: true when the exception menu was used, false for
                                // the normal menu.
                                return new object[] { _viewModel.OrderBLL.RemoveAllMark(_items, _isException), _items };
                            }
                            else
                            {
                                // Any other mark type does nothing and reports false.
                                return new object[] { false, _items };
                            }
                        }
                        //参数
                        , GetSelectedItems().Select(d => d.Packet.ShipOrder).Distinct().ToArray(), mark, isException
                        //UI线程的回调
                        , UpdateMarksCallback
                        , null);
                }
            }
        }

        /// <summary>
        /// 更新标记成功后的回调
        /// </summary>
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            // The progress bar is cleared whether the work succeeded or failed. Only an error is
            // reported to the user; a successful result is not read here.
            this.IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        #endregion
        #region 自定义跟踪

        /// <summary>
        /// 自定义跟踪
        /// </summary>
        private void CustomTrack_Click(object sender, RoutedEventArgs e)
        {
            // This window is passed as the parent of the custom tracking feature.
            TrackingLogistic.Track(this);
        }

        #endregion

        #endregion

    }
}
