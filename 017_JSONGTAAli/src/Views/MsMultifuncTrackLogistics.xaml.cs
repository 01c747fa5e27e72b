using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using LogisticsInfo = JSON.GTA.Ali.Entity.LogisticsInfo;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MsMultifuncTrackLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class MsMultifuncTrackLogistics : BaseWindow
    {
        private MultifuncTrackLogisticsViewModel _viewModel;
        public MsMultifuncTrackLogistics()
        {
            InitializeComponent();
        }

        public MsMultifuncTrackLogistics(Dictionary<OrderPacketInfo, LogisticsInfo[]> datas, MSOrderBLL msOrderBLL)
            : this()
        {
            // The same view model serves as the binding source and as the handle for the button
            // actions.
            DataContext = _viewModel = new MultifuncTrackLogisticsViewModel(datas, msOrderBLL);
        }

        /// <summary>
        /// Shows a message when no row is selected. Returns true only when at least one row is
        /// selected.
        /// </summary>
        private bool CheckIsSelelcted()
        {
            if (listView.SelectedItem != null)
            {
                return true;
            }

            MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);

            return false;
        }

        private MultifuncTrackLogisticsViewModelInfo[] GetSelectedItems()
        {
            return listView.GetSelectedItems<MultifuncTrackLogisticsViewModelInfo>().ToArray();
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The filter reads SelectedCategory only when the view is refreshed, so a new category
            // takes effect only after this call.
            listView.Refresh();
        }

        /// <summary>
        /// 延长买家收货时间
        /// </summary>
        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelelcted())
            {
                return;
            }

            AliOrder[] orders = GetAliOrder();
            if (orders == null || orders.Length < 1)
            {
                return;
            }

            // The day count starts at 0 and holds whatever the input dialog writes back. It is
            // passed on only if the dialog returns true.
            int days = 0;
            if (!InputDialog.ShowInputDialog("请输入延长买家收货天数", ref days))
            {
                return;
            }

            // The selected orders are made distinct again before the background call, so an order
            // shared by several packets is sent only once.
            ThreadProxy.Execute(_viewModel.ExtendsBuyerAcceptGoodsTime, orders.Distinct().ToArray(), days, ExtendsBuyerAcceptGoodsTimeCallback);
        }

        private void ExtendsBuyerAcceptGoodsTimeCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            var orders = obj.Result as AliOrder[];
            var errorOrderIds = new List<long>();
            // An empty result array means none of the selected orders came back, so every selected
            // order id is reported as failed.
            if (orders.Length == 0)
            {
                errorOrderIds = GetSelectedItems()?.Select(s => s.PacketInfo.ShipOrder.OrderID)?.ToList();
            }

            else
            {
                // Selected rows are matched to returned orders by OrderID. A matched row takes the
                // returned order as its ShipOrder. An unmatched row counts as failed. The
                // selection is read again here, when the callback runs.
                foreach (var item in GetSelectedItems())
                {
                    var order = orders.FirstOrDefault(t => t.OrderID == item.PacketInfo.ShipOrder.OrderID);
                    if (order != null)
                    {
                        item.PacketInfo.ShipOrder = order;
                    }

                    else
                    {
                        errorOrderIds.Add(item.PacketInfo.ShipOrder.OrderID);
                    }
                }
            }

            if (errorOrderIds != null && errorOrderIds.Any())
            {
                // One order can appear in several packets, so the ids are made distinct before
                // they are shown.
                MessageBoxHelper.ShowMessage("延长买家收货时间失败<font color='red'>(具体错误可通过订单操作记录查看)</font>,不支持订单如下:" + string.Join(",", errorOrderIds?.Distinct()));
            }
        }

        private void SendEmail_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelelcted())
            {
                return;
            }

            AliOrder[] orders = GetAliOrder();
            if (orders == null || orders.Length < 1)
            {
                return;
            }

            var datas = new JSON.GTA.Entity.SendEmailTask.Data[orders.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                AliOrder order = orders[i];
                datas[i] = new JSON.GTA.Entity.SendEmailTask.Data();
                if (order.BuyerInfo != null)
                {
                    datas[i].Email = order.BuyerInfo.Email;
                    datas[i].Name = order.BuyerInfo.Name;
                }

                // A merged order lists its child order ids instead of its own. Children with an id
                // of 0 or less are dropped, and duplicate ids appear only once.
                if (order.MergeFlag && order.ChildOrders != null)
                {
                    datas[i].OrderIds = string.Join(",", order.ChildOrders.Where(tmp => tmp.OrderID > 0).Select(tmp => tmp.OrderID).Distinct());
                }

                else
                {
                    datas[i].OrderIds = order.OrderID.ToString();
                }

                // The packet is found by OrderID among the selected rows. When several selected
                // packets share an order, the first one gives the tracking number.
                var packet = GetPacket(order);
                datas[i].TrackingNumber = packet.TrackingNumber;
                if (packet.Logistics != null)
                {
                    datas[i].LogisticsCompany = packet.Logistics.DisplayName;
                }
            }
            var parameters = JSON.GTA.Entity.EmailParameters.AliOrder | JSON.GTA.Entity.EmailParameters.BuyerInfo | JSON.GTA.Entity.EmailParameters.Country | JSON.GTA.Entity.EmailParameters.LogisticsCompany | JSON.GTA.Entity.EmailParameters.Product | JSON.GTA.Entity.EmailParameters.ReceiveAddress | JSON.GTA.Entity.EmailParameters.ReceiveCompany | JSON.GTA.Entity.EmailParameters.ReceiveMobile | JSON.GTA.Entity.EmailParameters.ReceivePhone | JSON.GTA.Entity.EmailParameters.ShopInfo | JSON.GTA.Entity.EmailParameters.TrackingNumber;
            var sendEmailTaskView = new JSON.GTA.ControlLibrary.SendEmailTaskView(datas, parameters) { Owner = this };
            sendEmailTaskView.ShowDialog();
        }

        private void EmailAccountSet_Click(object sender, RoutedEventArgs e)
        {
            EmailAccountSet.ShowDialog(this);
        }

        private void EmailTemplateSet_Click(object sender, RoutedEventArgs e)
        {
            EmailTemplateSet.ShowDialog(null, this);
        }

        private AliOrder[] GetAliOrder()
        {
            var items = GetSelectedItems().Select(t => t.PacketInfo.ShipOrder).ToList();
            if (items == null || items.Count < 1)
            {
                return null;
            }

            // Several packets can ship the same order, so duplicates are removed. Returns null
            // when nothing is selected, and callers check for that.
            return items.Distinct().ToArray();
        }

        private OrderPacketInfo GetPacket(AliOrder order)
        {
            // Returns the first selected row whose ship order has this OrderID, or null when none
            // matches.
            var item = GetSelectedItems().FirstOrDefault(t => t.PacketInfo.ShipOrder.OrderID == order.OrderID);
            return item?.PacketInfo;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both the unchecked and the indeterminate state
            // clear the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }

            else
            {
                listView.UnselectAll();
            }
        }

        private void DownloadSingle_Click(object sender, RoutedEventArgs e)
        {
            var cmd = e.OriginalSource as ICommandSource;
            if (cmd.CommandParameter is AliOrder)
            {
                _viewModel.DownloadSingle(cmd.CommandParameter as AliOrder);
            }
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is MultifuncTrackLogisticsViewModelInfo)
            {
                var t = (MultifuncTrackLogisticsViewModelInfo)e.Item;
                // A category whose key is 0 shows every row. Any other key is a bit flag, and a
                // row is shown when its CategoryKeys share at least one bit with it. Example: key
                // 4 against keys 6 (binary 110) gives 4, so the row is shown. Against keys 3 it
                // gives 0, so the row is hidden.
                e.Accepted = _viewModel.SelectedCategory.Key == 0 || (_viewModel.SelectedCategory.Key & t.CategoryKeys) > 0;
            }

            else
            {
                e.Accepted = false;
            }
        }

        private void ExceptionMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, true, MarkType.Yellow);
        }

        private void NormalMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, false, MarkType.None);
        }

        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            // The clicked element carries its MarkItem in Tag. A Custom item opens the mark dialog
            // and does nothing to the selection.
            var mark = ((FrameworkElement)originalSource).Tag as MarkItem;
            if (mark.Type == MarkItemType.Custom)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
                return;
            }
            if (!CheckIsSelelcted())
            {
                return;
            }

            var items = GetAliOrder();
            if (items == null || items.Length < 1)
            {
                return;
            }

            // IsWaiting is set here and cleared in UpdateMarksCallback. That callback must run on
            // every path, errors included.
            _viewModel.IsWaiting = true;
            // The mark work runs off the UI thread. Each branch returns the call's result together
            // with the orders it was given. A mark type with no branch returns false and changes
            // nothing.
            ThreadProxy.Execute<AliOrder[], MarkItem, bool, object[]>((_items, _mark, _isException) =>
            {
                switch (_mark.Type)
                {
                    case MarkItemType.System:
                        return new object[] { _viewModel.MsOrderBLL.AddMark(_items, new MemberMark[] { _mark.Parent.Value }), _items };
                    case MarkItemType.Cancel:
                        return new object[] { _viewModel.MsOrderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
                    case MarkItemType.RemoveAll:
                        // RemoveAll is given the exception flag, so the exception and normal
                        // buttons remove different mark sets.
                        return new object[] { _viewModel.MsOrderBLL.RemoveAllMark(_items, _isException), _items };
                    default:
                        return new object[] { false, _items };
                }
            }, items, mark, isException, UpdateMarksCallback);
        }

        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
