/*
 * Handles the order page's toolbar and menu clicks: logistics tracking, order marks, archiving and
 * restoring, one-key evaluation, server upload and download, buyer messages and emails, and order
 * merging. Click handlers log the function used through FunctionRecord.Current.Record. Most then
 * check the list selection with CheckIsSelectOrders, adding CheckOrderIsNotArchive for edits, and
 * either open a window or pass work to _viewModel and its OrderBLL. Mark changes run on
 * ThreadProxy between _viewModel.IsWaiting being set and UpdateMarksCallback. Archiving is queued
 * as a GTATask on TaskEngine, and the taskOrderArchive flag is checked before archiving and
 * cleared when that task completes.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Entity;
using System.Windows.Media.Effects;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.ViewModels;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using System.Windows.Threading;
using JSON.Trackers.Entity;
using JSON.GTA.Ali.Views.Message;
using System.ComponentModel;
using Order = JSON.GTA.Ali.BLL.Order;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        #region 追踪物流

        /// <summary>
        /// The Tag of the clicked ToolButton picks the tracking mode. "Ali" and "CaiNiao" open a
        /// tracking window for the selected orders. Any other tag asks the user for tracking
        /// numbers. The event must come from a ToolButton, because its Tag is read without a null
        /// check.
        /// </summary>
        private void Tracking_Click(object sender, RoutedEventArgs e)
        {
            string tag = (e.OriginalSource as ToolButton).Tag as string;

            switch (tag)
            {
                case "Ali":
                    if (CheckIsSelectOrders())
                    {
                        FunctionRecord.Current.Record(GtaFunctions.TrackingLogisticsT);
                        TrackLogistics view = new TrackLogistics(_viewModel.OrderBLL, GetSelectedItems());
                        view.Show();
                    }
                    break;
                // Works like the "Ali" case, but records a different function and opens the
                // CaiNiao tracking window.
                case "CaiNiao":
                    if (CheckIsSelectOrders())
                    {
                        FunctionRecord.Current.Record(GtaFunctions.TrackingLogisticsC);
                        CaiNiaoTrackLogistics view2 = new CaiNiaoTrackLogistics(_viewModel.OrderBLL, GetSelectedItems());
                        view2.Show();
                    }
                    break;
                default:
                    // Only a confirmed dialog (true) continues. Cancelling, or closing with a null
                    // result, does nothing and records nothing.
                    var ipn = new InputTrackingNumber(7, "仅支持菜鸟追踪");
                    bool? dialogResult = ipn.ShowDialog();

                    if (dialogResult == true)
                    {
                        FunctionRecord.Current.Record(GtaFunctions.TrackingLogisticsI);
                        List<AliOrder> dataSource = new List<AliOrder>();
                        List<string> unMatchTrackingNumber = new List<string>();

                        // Each entered number is looked up only among the selected orders, not the
                        // whole list. For example, with numbers A and B, where selected order 1
                        // has a package numbered A, dataSource becomes [order 1] and
                        // unMatchTrackingNumber becomes [B].
                        foreach (var trackNum in ipn.TrackingNumbers)
                        {
                            // An order matches when any entry in its OrderPacketInfoList has this
                            // TrackingNumber. Orders without a packet list are skipped.
                            var order = listView.SelectedItems.Where(t => t.OrderPacketInfoList != null && t.OrderPacketInfoList.Contains(pack => pack.TrackingNumber == trackNum));
                            if (order != null && order.Count() > 0)
                            {
                                dataSource.AddRange(order);
                            }
                            else
                            {
                                unMatchTrackingNumber.Add(trackNum);
                            }
                        }

                        // Numbers that matched no order are passed along, so the tracking window
                        // receives them along with the matched orders, under LogisticsType.Local.
                        CaiNiaoTrackLogistics view2 = new CaiNiaoTrackLogistics(_viewModel.OrderBLL, dataSource, unMatchTrackingNumber.ToArray(), LogisticsType.Local);
                        view2.Show();
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// 异常标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExceptionMark_Click(object sender, RoutedEventArgs e)
        {
            // Passes isException = true. This only matters for the CancelAll mark type, where it
            // decides which group of marks is removed.
            FunctionRecord.Current.Record(GtaFunctions.ExceptionMark1);
            OnMark(e.OriginalSource, true, MarkType.Exception);
        }

        /// <summary>
        /// 正常标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NormalMark_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.NormalMark1);
            OnMark(e.OriginalSource, false, MarkType.Normal);
        }


        /// <summary>
        /// The clicked element's Tag must hold a MarkItem. A Customisation item only opens the mark
        /// editor dialog for markType and changes no order. Any other item needs a selection with
        /// no archived orders.
        /// </summary>
        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            MarkItem mark = (originalSource as FrameworkElement).Tag as MarkItem;
            if (mark.Type == MarkItemType.Customisation)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
                return;
            }

            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // The wait state is set before the background call. UpdateMarksCallback clears it
                // on success.
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = lang.WaitingUpdateMarkMessage;

                // The lambda runs off the UI thread with NotArchiveOrder, mark and isException as
                // its arguments. Each branch returns an array with the BLL result at index 0 and
                // the processed orders at index 1. UpdateMarksCallback reads index 1, so that
                // layout must stay.
                ThreadProxy.Execute<AliOrder[], MarkItem, bool, object[]>(
                     (_items, _mark, _isException) =>
                     {
                         switch (_mark.Type)
                         {
                             case MarkItemType.Mark:
                                 // Mark adds the parent's value as one mark, and Cancel removes
                                 // that same value. CancelAll removes all marks of the exception
                                 // or normal kind, as chosen by _isException. Any other type
                                 // changes nothing and returns false.
                                 return new object[] { _viewModel.OrderBLL.AddMark(_items, new[] { _mark.Parent.Value }), _items };
                             case MarkItemType.Cancel:
                                 return new object[] { _viewModel.OrderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
                             case MarkItemType.CancelAll:
                                 return new object[] { _viewModel.OrderBLL.RemoveAllMark(_items, _isException), _items };
                             default:
                                 return new object[] { false, _items };
                         }
                     }, NotArchiveOrder, mark, isException, UpdateMarksCallback);
            }
        }
        /// <summary>
        /// Applies a MemberMark to the non-archived selection through OrderBLL.ModifyMark. It uses
        /// the same wait state and the same two-element result layout as the MarkItem overload, so
        /// it can share UpdateMarksCallback.
        /// </summary>
        private void OnMark(MemberMark mark)
        {
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = lang.WaitingUpdateMarkMessage;

                ThreadProxy.Execute<AliOrder[], MemberMark, object[]>(
                    (items, memberMark) => new object[] { _viewModel.OrderBLL.ModifyMark(items, memberMark), items }, NotArchiveOrder, mark, UpdateMarksCallback);
            }
        }

        /// <summary>
        /// Runs after the background mark work. An error only shows its message. On success the
        /// wait state is cleared, and the list selection is set back to the processed orders taken
        /// from index 1 of the result array.
        /// </summary>
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                _viewModel.IsWaiting = false;
                var data = result.Result as object[];
                listView.SelectedItems = data[1] as AliOrder[];
            }
        }

        /// <summary>
        /// Moves archived orders back out of the archive. Only selected orders with IsArchive are
        /// used. The else message is shown both when no archived order is selected and when the
        /// user declines the confirmation.
        /// </summary>
        private void InsertOrders_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.MoveOutOfArchive);
            var items = GetSelectedItems().Where(i => i.IsArchive).ToArray();
            if (items.Length > 0 &&
                MessageBoxHelper.Confirm("确定取消选中订单归档"))
            {
                _viewModel.IsWaiting = true;
                // OrderInsert runs on a background thread with the archived orders, and
                // DefaultCallback handles the result.
                ThreadProxy.Execute<AliOrder[]>(OrderArchiveBLL.Current.OrderInsert, items, DefaultCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            }
        }

        /// <summary>
        /// Refuses to start while taskOrderArchive is set. Otherwise it asks for an archive date.
        /// If SeparateOrderSetting.IsShow is set, a second dialog decides which shops to archive,
        /// starting from the current shop. If not, only the current shop is archived.
        /// </summary>
        private void SeparateOrders_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Archive);
            if (taskOrderArchive)
            {
                MessageBoxHelper.ShowMessage("已有任务处理中，请勿重复操作。");
                return;
            }
            SeparateOrderSetting sos = new SeparateOrderSetting();
            sos.Owner = Window.GetWindow(this);
            if (sos.ShowDialog() == true)
            {
                if (sos.IsShow)
                {
                    SeparateCount sc = new SeparateCount(sos.SelectDateTime, new OnlineShop[] { _viewModel.CurrentShop });
                    if (sc.ShowDialog() == true)
                    {
                        Archive(sos.SelectDateTime, sc.Shops);
                    }
                }
                else
                {
                    Archive(sos.SelectDateTime, new OnlineShop[] { _viewModel.CurrentShop });
                }
            }
        }

        /// <summary>
        /// The Recall handler is attached after Show, since the window is modeless. Orders sent
        /// back through Recall are merged into this page's list.
        /// </summary>
        private void OrderArchive_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.OrderArchive);
            OrderArchive ov = new OrderArchive(AppContext.CurrentShop);
            ov.Show();
            ov.Recall += new EventHandler(Dialog_Recall);
        }

        /// <summary>
        /// The Recall event passes the orders as its sender. Each order replaces the list item with
        /// the same ID, or is inserted if no item has that ID.
        /// </summary>
        private void Dialog_Recall(object sender, EventArgs e)
        {
            AliOrder[] orderList = sender as AliOrder[];
            if (orderList != null && orderList.Count() > 0)
            {
                foreach (var item in orderList)
                {
                    _viewModel.OrderBLL.Items.InsertOrReplaceForThread(item, (arg1, arg2) => { return arg1.ID == arg2.ID; });
                }
            }
        }

        /// <summary>
        /// The task wraps OrderArchive with archiveTime and shops as its arguments and is handed to
        /// TaskEngine. The TaskCompleted handler then clears taskOrderArchive.
        /// </summary>
        private void Archive(DateTime? archiveTime, OnlineShop[] shops)
        {
            GTATask task = new GTATask("订单归档", new Action<DateTime?, OnlineShop[], GTATask>(OrderArchive), true, false, archiveTime, shops);
            TaskEngine.AddTask(task);
            task.TaskCompleted += new RunWorkerCompletedEventHandler(Task_TaskCompleted);
        }

        void Task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            taskOrderArchive = false;
        }

        /// <summary>
        /// Subscribes to OnDeleteOrder before calling OrderArchive, so orders deleted during the
        /// archive run are also removed from this page's list.
        /// </summary>
        private void OrderArchive(DateTime? time, OnlineShop[] shops, GTATask task = null)
        {
            OrderArchiveBLL.Current.OnDeleteOrder += new EventHandler(Current_OnDeleteOrder);
            OrderArchiveBLL.Current.OrderArchive(shops, time, task);
        }

        /// <summary>
        /// The sender is the deleted AliOrder. It is flagged IsDelete and removed with the
        /// ForThread removal, since the event can come from the task that runs OrderArchive.
        /// </summary>
        private void Current_OnDeleteOrder(object sender, EventArgs e)
        {
            var item = sender as AliOrder;
            if (item != null)
            {
                item.IsDelete = true;
                _viewModel.OrderBLL.Items.RemoveForThread(item);
            }
        }

        /// <summary>
        /// 一键评价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AKeyEvaluation_Click(object sender, RoutedEventArgs e)
        {
            // Reuses an open AKeyEvaluation window only if its OwnerShop is the current shop.
            // Otherwise a selection dialog collects four download and load options for a new
            // window. If that dialog is cancelled, no window is shown.
            FunctionRecord.Current.Record(GtaFunctions.AKeyEvaluation);
            AKeyEvaluation akey = null;
            foreach (var window in Application.Current.Windows)
            {
                if (window is AKeyEvaluation)
                {
                    akey = window as AKeyEvaluation;
                    if (akey.OwnerShop == AppContext.CurrentShop)
                        break;
                    else
                        akey = null;
                }
            }
            if (akey == null)
            {
                SelectAKeyEvaluation selectAKeyEvaluation = new SelectAKeyEvaluation();
                if (selectAKeyEvaluation.ShowDialog() == true)
                {
                    akey = new AKeyEvaluation(AppContext.CurrentShop, selectAKeyEvaluation._viewModel.IsDownloadOrderDetail, selectAKeyEvaluation._viewModel.IsDownloadCenterCount, selectAKeyEvaluation._viewModel.IsDownloadMsgCount, selectAKeyEvaluation._viewModel.IsLoadMark);
                }
            }

            if (akey != null)
            {
                akey.Show();
                akey.Activate();
            }
            
        }

        /// <summary>
        /// Only the orders FindCanUploadToServer accepts are uploaded, and their count is shown in
        /// the confirmation. The false flag marks an upload of the selection. The upload-all
        /// handler below passes true.
        /// </summary>
        private void UploadSelectToServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.UploadOnlineSelectOrdersWithUI);
            if (CheckIsSelectOrders())
            {
                var canUploadData = _viewModel.OrderBLL.FindCanUploadToServer(listView.SelectedItems);
                if (canUploadData.Length > 0)
                {
                    if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmUploadSelectOrderToServerFormat, canUploadData.Length), Window.GetWindow(this)))
                    {
                        _viewModel.UploadToServer(canUploadData, false);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.NotFindCanUploadOrder);
                }
            }
        }

        private void UploadAllToServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.UploadOnlineOrdersWithUI);
            // Filters the whole OrderBLL.Items list, not the selection, so no selection check is
            // needed.
            var canUploadData = _viewModel.OrderBLL.FindCanUploadToServer(_viewModel.OrderBLL.Items);
            if (canUploadData.Length > 0)
            {
                if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmUploadAllOrderToServer, canUploadData.Length), Window.GetWindow(this)))
                {
                    _viewModel.UploadToServer(canUploadData, true);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NotFindCanUploadOrder);
            }
        }

        private void DownloadSelectFromServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadOnlineSelectOrdersWithUI);
            if (CheckIsSelectOrders())
            {
                // Uses the same FindCanUploadToServer filter as the upload handlers, so only
                // selected orders that pass it are downloaded.
                var selectCanDownloadData = _viewModel.OrderBLL.FindCanUploadToServer(listView.SelectedItems);
                if (selectCanDownloadData.Length > 0)
                {
                    if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmDownloadSelectOrderFromServerFormat, selectCanDownloadData.Length), Window.GetWindow(this)))
                    {
                        _viewModel.DownloadSelectFromServer(selectCanDownloadData);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.NotFindCanUploadOrder);
                }
            }
        }

        /// <summary>
        /// Downloads everything after one confirmation. No selection check or filtering happens
        /// here.
        /// </summary>
        private void DownloadAllFromServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadOnlineOrdersWithUI);
            if (MessageBoxHelper.Confirm(lang.ComfirmDownloadAllOrderFromServer, Window.GetWindow(this)))
            {
                _viewModel.DownloadAllFromServer();
            }
        }

        /// <summary>
        /// Opens the batch editor for the non-archived selection of the current shop.
        /// </summary>
        private void BatchEditSelectByCustom_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchEditOrders);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                var batchEditOrder = new ProductCustomInfo(NotArchiveOrder, _viewModel.CurrentShop);
                batchEditOrder.Show();
            }
        }

        #region 自动归档

        /// <summary>
        /// Runs only when the shop setting enables warnings. It collects listed orders that still
        /// wait for shipment and whose ExpiredDate is less than WarnningFate whole days away.
        /// Example: with WarnningFate 3, an order due in 2 days 5 hours gives Days = 2 and is
        /// included. An order already past due gives a negative value and is included too. Later in
        /// the method comes either the automatic archive or the prompt to archive.
        /// </summary>
        private void ConfirmExpiredOrder()
        {
            AliShopSetting shopSetting = AppContext.CurrentShop.Setting as AliShopSetting;
            if (shopSetting != null && shopSetting.IsWarnning)
            {
                var wf = shopSetting.WarnningFate;

                if (listView.ItemsSource != null)
                {
                    List<AliOrder> orders = null;

                    try
                    {
                        // The typed range variable casts every ItemsSource element to AliOrder.
                        // Any failure in the query, such as a failed cast, is caught by the empty
                        // catch, leaving orders null so no window opens.
                        orders = (from AliOrder t in listView.ItemsSource
                                  where t.ExpiredDate.HasValue && ConfirmOrder(t) && (t.ExpiredDate.Value - DateTime.Now).Days < wf
                                  select t).ToList();
                    }
                    catch { }

                    if (orders != null && orders.Count > 0)
                    {
                        Window view = new ConfirmUnfilledOrders(orders.ToArray());
                        view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        view.Show();
                    }
                }
            }

            // On the first call, the shop is archived automatically unless SelectedArchiveTime is
            // Not, and isFrist is cleared. Later calls offer archiving only when GetArchiveShops
            // finds the current shop, then follow the same dialog flow as SeparateOrders_Click.
            if (isFrist)
            {
                if (shopSetting.SelectedArchiveTime != SeparateOrderTime.Not)
                {
                    Archive(SelectDateTime, new OnlineShop[] { _viewModel.CurrentShop });
                }
                isFrist = false;
            }
            else
            {
                if (OrderArchiveBLL.Current.GetArchiveShops(new OnlineShop[] { _viewModel.CurrentShop }).Count > 0 &&
                    MessageBoxHelper.ConfirmYesNo("当前订单数据过多，请及时归档(归档后可提升软件速度)"))
                {
                    SeparateOrderSetting sos = new SeparateOrderSetting();
                    sos.Owner = Window.GetWindow(this);
                    if (sos.ShowDialog() == true)
                    {
                        if (sos.IsShow)
                        {
                            SeparateCount sc = new SeparateCount(sos.SelectDateTime, new OnlineShop[] { _viewModel.CurrentShop });
                            if (sc.ShowDialog() == true)
                            {
                                Archive(sos.SelectDateTime, sc.Shops);
                            }
                        }
                        else
                        {
                            Archive(sos.SelectDateTime, new OnlineShop[] { _viewModel.CurrentShop });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An order counts as unshipped only when both its online state and its local state
        /// qualify.
        /// </summary>
        private bool ConfirmOrder(AliOrder t)
        {
            return ConfirmOnlineState(t.OrderState) && ConfirmLocalState(t.LocalState);
        }

        private bool ConfirmOnlineState(AliOrderState state)
        {
            // Only RISK_CONTROL and WAIT_SELLER_SEND_GOODS qualify as online states.
            return state == AliOrderState.RISK_CONTROL || state == AliOrderState.WAIT_SELLER_SEND_GOODS;
        }

        private bool ConfirmLocalState(AliOrderLocalState state)
        {
            // Only None and WaitSend qualify as local states. Any other local processing state
            // excludes the order.
            return state == AliOrderLocalState.None || state == AliOrderLocalState.WaitSend;
        }

        #endregion

        #region 提醒

        private void OrderRemind_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.RemindSetting);
            // Opens the reminder settings as a modal dialog owned by this page's window, passing
            // null.
            var view = new OrderRemind(null) { Owner = Window.GetWindow(this) };
            view.ShowDialog();
        }

        #endregion

        #region AE公告

        private void LookAeAnouncement_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.LookAnnouncement);
            // Opens the announcement viewer as a modal dialog owned by this page's window.
            var view = new LookAeAnouncement() { Owner = Window.GetWindow(this) };
            view.ShowDialog();
        }

        #endregion

        /// <summary>
        /// 更新订单未读消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateSelectOrderMsgCount_Click(object sender, RoutedEventArgs e)
        {
            // Records the function only after the selection check passes, then refreshes unread
            // message counts for the selected orders.
            if (CheckIsSelectOrders())
            {
                FunctionRecord.Current.Record(GtaFunctions.UpdateSelectOrderMsgCount);
                _viewModel.UpdateSelectOrderMsgCount(GetSelectedItems());
            }
        }

        /// <summary>
        /// 订单留言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchSendSelectOrderMsg2_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.LeaveMessageOrders);
            if (CheckIsSelectOrders())
            {
                // One order message per selected order, using the OrderMsg source.
                SendMessage2.ShowMessage(_viewModel.CurrentShop, true, Window.GetWindow(this), GetSelectedItems(), MsgSources.OrderMsg);
            }
        }

        /// <summary>
        /// 按会员留言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchSendSelectOrderMsgByMerger2_Click(object sender, RoutedEventArgs e)
        {
            // Sends one message per buyer. Selected orders are grouped by BuyerInfo.LoginId and
            // the first order of each group is kept. Example: orders A1 and A2 from buyer x plus
            // B1 from buyer y give [A1, B1]. Every selected order needs a non-null BuyerInfo here.
            FunctionRecord.Current.Record(GtaFunctions.LeaveMessageMembers);
            if (CheckIsSelectOrders())
            {
                List<AliOrder> data = new List<AliOrder>();
                var orders = GetSelectedItems().GroupBy(o => o.BuyerInfo.LoginId);
                foreach (var order in orders)
                {
                    data.Add(order.ToArray()[0]);
                }

                SendMessage2.ShowMessage(_viewModel.CurrentShop, true, Window.GetWindow(this), data.ToArray(), MsgSources.OrderMsg);
            }
        }



        /// <summary>
        /// 更新会员未读消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateSelectBuyerMsgCount_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.UpdateSelectBuyerMsgCount);
            if (CheckIsSelectOrders())
            {
                _viewModel.UpdateSelectBuyerMsgCount(GetSelectedItems());
            }
        }

        private void BatchSendSelectBuyerMsg2_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.LeaveMessageOrders1);
            if (CheckIsSelectOrders())
            {
                // Same as the order message, but with the MsgCenter source.
                SendMessage2.ShowMessage(_viewModel.CurrentShop, true, Window.GetWindow(this), GetSelectedItems(), MsgSources.MsgCenter);
            }
        }

        private void BatchSendSelectBuyerMsgByMerger2_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.LeaveMessageMembers1);
            if (CheckIsSelectOrders())
            {
                // Lets ShowBuyerMessage handle buyer-level messages for the whole selection.
                SendMessage2.ShowBuyerMessage(_viewModel.CurrentShop, true, Window.GetWindow(this), true, GetSelectedItems());
            }
        }

        /// <summary>
        /// Builds one email record per order returned by Order.GetNotMergeOrders for the selection.
        /// Email and name are filled only when BuyerInfo is present. Tracking number and logistics
        /// company come from GetLogisticsInfo for that single order.
        /// </summary>
        private void BatchSendEmailForOrder_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SendEmailOrders);
            if (CheckIsSelectOrders())
            {
                var selectData = listView.SelectedItems;
                var orders = Order.GetNotMergeOrders(selectData);
                SendEmailTask.Data[] datas = new SendEmailTask.Data[orders.Length];
                for (int i = 0; i < datas.Length; i++)
                {
                    var order = orders[i];
                    datas[i] = new SendEmailTask.Data();
                    if (order.BuyerInfo != null)
                    {
                        datas[i].Email = order.BuyerInfo.Email;
                        datas[i].Name = order.BuyerInfo.Name;
                    }
                    datas[i].OrderIds = order.OrderID.ToString();
                    string trackingNumber, logisticsCompany;
                    SendMessageTaskRecordData2.GetLogisticsInfo(out trackingNumber, out logisticsCompany, order);
                    datas[i].TrackingNumber = trackingNumber;
                    datas[i].LogisticsCompany = logisticsCompany;
                }
                EmailParameters mp = EmailParameters.Content;
                var sendEmailTaskView = new SendEmailTaskView(datas, mp) { Owner = Window.GetWindow(this) };
                sendEmailTaskView.ShowDialog();
            }
        }

        /// <summary>
        /// Builds one email record per buyer LoginId and skips orders whose LoginId is null or
        /// empty. Example: buyer x with orders 101 and 102 gives OrderIds "101,102", and logistics
        /// info is gathered from both orders. Every order needs a non-null BuyerInfo for the
        /// grouping.
        /// </summary>
        private void BatchSendEmailForBuyer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SendEmailMembers);
            if (CheckIsSelectOrders())
            {
                var orders = Order.GetNotMergeOrders(listView.SelectedItems);
                List<SendEmailTask.Data> datas = new List<SendEmailTask.Data>();
                foreach (var g in orders.GroupBy(tmp => tmp.BuyerInfo.LoginId))
                {
                    if (string.IsNullOrEmpty(g.Key))
                        continue;
                    var osObj = g.ToArray();
                    SendEmailTask.Data data = new SendEmailTask.Data();
                    // Contact details are taken from the first order in the group.
                    data.Email = osObj[0].BuyerInfo.Email;
                    data.Name = osObj[0].BuyerInfo.Name;
                    data.OrderIds = string.Join(",", osObj.Select(o => o.OrderID));
                    string trackingNumber, logisticsCompany;
                    SendMessageTaskRecordData2.GetLogisticsInfo(out trackingNumber, out logisticsCompany, osObj);
                    data.TrackingNumber = trackingNumber;
                    data.LogisticsCompany = logisticsCompany;
                    datas.Add(data);
                }
                EmailParameters mp = EmailParameters.Content;
                var sendEmailTaskView = new SendEmailTaskView(datas.ToArray(), mp) { Owner = Window.GetWindow(this) };
                sendEmailTaskView.ShowDialog();
            }
        }


        /// <summary>
        /// Merges only the non-archived selection, after the same checks as the other edit actions.
        /// </summary>
        private void MergerSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CombineOrdersSelected);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                _viewModel.MergerSelect(NotArchiveOrder);
            }
        }

        /// <summary>
        /// Merges through the view model without checking the selection.
        /// </summary>
        private void MergerAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CombineOrdersBuyer);
            _viewModel.MergerAll();
        }
    }
}
