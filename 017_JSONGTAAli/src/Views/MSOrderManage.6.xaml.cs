/*
 * Click and search handlers for an AliExpress order-management page, all working on the shared
 * _msOrderBLL (its Datas, Shops, IsWaiting and WaitMessage). Most order actions run the same gate
 * in the same order: record the function use, require a selection through CheckIsSelectOrders,
 * often require non-archived orders through CheckOrderIsNotArchive and then read NotArchiveOrder,
 * and finally pass the set through GetManualDatas, whose null result aborts the action. Each
 * action then ends in one of two ways. It may open a dialog window that does the rest, or it may
 * hand the work to ThreadProxy.Execute with a completion callback, setting IsWaiting first so the
 * page shows it is busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModel;
using JSON.GTA.API;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

using JSON.GTA.Utilities;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.Trackers.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Ali.Views.Warehouse;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 全球速卖通-订单管理
    /// </summary>
    public partial class MSOrderManage : Page
    {
        // 设置第三方物流
        private void SetThirdPartyLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Recorded before the dialog opens, so the use counts even when the user cancels.
            FunctionRecord.Current.Record(GtaFunctions.S8SetDisplayCarrier);
            var winSetCarriers = new ThirdpartyLogisticsManager(LogisticsConfig.Current.AllItems.ToObservableCollection(),
                LogisticsConfig.Current.DisplayItems.ToObservableCollection());
            var result = winSetCarriers.ShowDialog();
            // ShowDialog returns bool?; both null and false mean the dialog was cancelled and
            // nothing is saved.
            if (result != null && (bool)result)
            {
                if (winSetCarriers.SelectLogistics != null)
                {
                    // The displayed carriers are replaced only when the dialog exposes a
                    // selection; a null selection leaves the current display list untouched.
                    LogisticsConfig.Current.SetDisplayItems(winSetCarriers.SelectLogistics.ToArray());
                }

                // The full carrier list is saved only when it passes IsEmptyAndGreaterThanZero,
                // the same guard used below before the cancelled-order warnings.
                if (winSetCarriers.AllLogistics.IsEmptyAndGreaterThanZero())
                {
                    LogisticsConfig.Current.SaveAllLogistics(winSetCarriers.AllLogistics);
                }
            }
        }

        /// <summary>
        /// 提交发货
        /// </summary>
        private void SubmitDelivery_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8ApplyToSendOut);
            // Each check returns false to stop the handler; NotArchiveOrder is read only after the
            // archive check has passed.
            if (!CheckIsSelectOrders()) return;
            if (!CheckOrderIsNotArchive()) return;
            // Picks orders carrying a system mark whose SeqId is OrderCanceled; orders with null
            // SystemMarks are skipped. The query is deferred, so Count() below enumerates it
            // again.
            var cancelOrders = NotArchiveOrder.Where(s => s.SystemMarks != null && s.SystemMarks.Contains(m => m.SeqId == SellerSearchOrderLableType.OrderCanceled));
            if (cancelOrders.IsEmptyAndGreaterThanZero())
            {
                // Answering no aborts the whole submission, not just the flagged orders: with 2 of
                // 5 orders flagged, "no" submits none of the 5.
                if (!MessageBoxHelper.ConfirmYesNo("提示", string.Format("您有 {0} 笔合并订单已被买家部分取消，是否继续申明发货？", cancelOrders.Count())))
                {
                    return;
                }
            }
            var ids = NotArchiveOrder;
            // GetManualDatas can return null to abort; otherwise its array replaces the set, so
            // the count shown below is the count after that step.
            ids = GetManualDatas(ids);
            if (ids == null) return;
            if (MessageBoxHelper.Confirm(
                string.Format("是否将选中的{0}订单提交到速卖通（填写发货通知），若发货失败，失败原因请在包裹中查看！",
                    ids.Length)))
            {
                // Busy state is set on the UI thread before the background work and cleared in the
                // completion callback, whether or not the work failed.
                _msOrderBLL.IsWaiting = true;
                _msOrderBLL.WaitMessage = "正在执行任务，请稍后...";
                // The manager is created on the UI thread from _msOrderBLL and then used inside
                // the background action.
                DeliveryManager DeliveryManagerBLL = DeliveryManager.CreateInstance(_msOrderBLL);
                ThreadProxy.Execute(() =>
                {
                    // SubmitSendOut's result feeds straight into Delivery with a default
                    // DeliveryConfig, so no per-run settings are asked for in this path.
                    var result = _msOrderBLL.SubmitSendOut(ids);
                    DeliveryManagerBLL.Delivery(result, new DeliveryConfig(), true);
                }, result =>
                {
                    _msOrderBLL.IsWaiting = false;
                    _msOrderBLL.WaitMessage = string.Empty;
                    // A failure is only reported by message; the order list is not refreshed here.
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                },null);
            }
        }

        /// <summary>
        /// 提交发货通知
        /// </summary>
        private void SubmitDeliveryNotice_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same gate and cancelled-order warning as SubmitDelivery_Click, but asks for
            // a delivery configuration and hands the rest to a modal SellerDelivertyManager
            // instead of a background task.
            FunctionRecord.Current.Record(GtaFunctions.S8ApplyToSendOutByErrorLog);
            if (!CheckIsSelectOrders()) return;
            if (!CheckOrderIsNotArchive()) return;
            var cancelOrders = NotArchiveOrder.Where(s => s.SystemMarks != null && s.SystemMarks.Contains(m => m.SeqId == SellerSearchOrderLableType.OrderCanceled));
            if (cancelOrders.IsEmptyAndGreaterThanZero())
            {
                if (!MessageBoxHelper.ConfirmYesNo("提示", string.Format("您有 {0} 笔合并订单已被买家部分取消，是否继续申明发货？", cancelOrders.Count())))
                {
                    return;
                }
            }
            var ids = NotArchiveOrder;
            ids = GetManualDatas(ids);
            if (ids == null) return;

            // The count is passed as text. The false flag is the only difference from
            // SubmitLocalSendOut_Click, apart from the recorded function.
            DeliveryConfirmYesNo winSetMM = new DeliveryConfirmYesNo(ids.Length.ToString(), false);

            if (winSetMM.ShowDialog() == true)
            {
                // SubmitSendOut runs on the UI thread here, unlike the background call in
                // SubmitDelivery_Click.
                var totalModel = _msOrderBLL.SubmitSendOut(ids);
                var win = new SellerDelivertyManager(totalModel, winSetMM.GetDeliverConfig(), _msOrderBLL, false);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// 申报发货
        /// </summary>
        private void SubmitLocalSendOut_Click(object sender, RoutedEventArgs e)
        {
            // Identical to SubmitDeliveryNotice_Click except for the recorded function and the
            // true flag passed to DeliveryConfirmYesNo.
            FunctionRecord.Current.Record(GtaFunctions.S8ApplyToSendOutNotUpOnline);
            if (!CheckIsSelectOrders()) return;
            if (!CheckOrderIsNotArchive()) return;
            var cancelOrders = NotArchiveOrder.Where(s => s.SystemMarks != null && s.SystemMarks.Contains(m => m.SeqId == SellerSearchOrderLableType.OrderCanceled));
            if (cancelOrders.IsEmptyAndGreaterThanZero())
            {
                if (!MessageBoxHelper.ConfirmYesNo("提示", string.Format("您有 {0} 笔合并订单已被买家部分取消，是否继续申明发货？", cancelOrders.Count())))
                {
                    return;
                }
            }
            var ids = NotArchiveOrder;
            ids = GetManualDatas(ids);
            if (ids == null) return;
            DeliveryConfirmYesNo winSetMM = new DeliveryConfirmYesNo(ids.Length.ToString(),true);

            if (winSetMM.ShowDialog() == true)
            {
                var totalModel = _msOrderBLL.SubmitSendOut(ids);
                var win = new SellerDelivertyManager(totalModel, winSetMM.GetDeliverConfig(), _msOrderBLL, false);
                win.ShowDialog();
            }

        }

        /// <summary>
        /// 修改发货信息
        /// </summary>
        private void Modification_Click(object sender, RoutedEventArgs e)
        {
            // 功能记录
            FunctionRecord.Current.Record(GtaFunctions.S8ApplyToSendOutByErrorLog);
            // Unlike the delivery handlers, this path shows no warning about orders partly
            // cancelled by the buyer.
            if (!CheckIsSelectOrders()) return;
            if (!CheckOrderIsNotArchive()) return;
            var ids = NotArchiveOrder;
            ids = GetManualDatas(ids);
            if (ids == null) return;
            ModifyShipments win = new ModifyShipments(_msOrderBLL, ids);
            var result = win.ShowDialog();
            // The list is refreshed only when the edit window closes with true; a cancel leaves it
            // as it was.
            if (result == true)
            {
                RefreshCollection();
            }
        }

        /// <summary>
        /// 订单发货通知扫包裹
        /// </summary>
        private void SubmitDeliveryNoticeForScan_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8ApplyToSendOutByScanner);
            // Scanner mode needs no selection: no orders or config are passed, only the true flag.
            SellerDelivertyManager win = new SellerDelivertyManager(null, null, _msOrderBLL, true);
            win.ShowDialog();
            // Counts are recomputed after the modal window closes, whatever its result.
            _msOrderBLL.ReCount();
        }

        /// <summary>
        /// 预报采购
        /// </summary>
        private void Forecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8ForecastAndPurchasing);
            if (!CheckIsSelectOrders()) return;
            // Uses GetSelectedItems rather than NotArchiveOrder, so archived orders are included
            // here.
            var ids = GetSelectedItems();
            ids = GetManualDatas(ids);
            if (ids == null) return;
            // The Count() check stops an empty array coming back from GetManualDatas from reaching
            // the confirmation.
            if (ids.Count() > 0 && MessageBoxHelper.ConfirmYesNo("确定将选中订单预报采购(预报采购重复和没有商家编码将自动过滤)?"))
            {
                // The forecast runs in the background with the selected orders as its argument,
                // and _msOrderBLL.ForecastDeliveryCallback handles completion.
                ThreadProxy.Execute(_msOrderBLL.ForecastDeliverty, ids, _msOrderBLL.ForecastDeliveryCallback, null);
            }
        }

        /// <summary>
        /// 打开预报采购单
        /// </summary>
        private void OpenForecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8ViewForecast);
            new InventoryWarning { Owner = Window.GetWindow(this)}.ShowDialog();
        }
        /// <summary>
        /// 打开库存查看采购时间单
        /// </summary>
        private void OpenInertory_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8ViewInventory);
            new PurchaseNote { Owner = Window.GetWindow(this) }.ShowDialog();
        }
        /// <summary>
        /// 扣除（出库）
        /// </summary>
        private void BuckleInventory_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8StockOut);
            if (!CheckIsSelectOrders()) return;
            var ids = GetSelectedItems();
            List<AliOrder> delivertyOrders = new List<AliOrder>();
            List<AliOrder> notDelivertyOrders = new List<AliOrder>();
            // Splits the selection by the presence of a mark with SeqId 104; orders with null
            // Marks, or without that mark, go to notDelivertyOrders.
            foreach (var item in ids)
            {
                if (item.Marks != null)
                {
                    if (item.Marks.FirstOrDefault(s => s.SeqId == 104) != null)
                    {
                        delivertyOrders.Add(item);
                        continue;
                    }
                }
                notDelivertyOrders.Add(item);

            }
            // Stays null when the dialog is cancelled, and then neither branch below starts any
            // work.
            bool? blCoeram = null;
            if (delivertyOrders.Count() > 0)
            {
                var winYesOrNo = new StorageConfirm("当前选中订单包含已出库(扣库存)订单,是否需要重新扣库存？",true) { Owner = Window.GetWindow(this) };
                if (winYesOrNo.ShowDialog() == true)
                {
                    blCoeram = winYesOrNo.isYesOrNo;
                }
                // Yes re-processes the whole selection, including the marked orders. No processes
                // only the unmarked ones, and only if there are any. Example: of 3 selected
                // orders, 1 is marked; yes sends 3 and no sends 2. If all 3 are marked, no sends
                // nothing.
                if (blCoeram == true)
                {
                    ThreadProxy.Execute(_msOrderBLL.Delivery, ids, _msOrderBLL.DeliveryCallback, null);
                }
                else if (blCoeram == false && notDelivertyOrders.Count > 0)
                {
                    ThreadProxy.Execute(_msOrderBLL.Delivery, notDelivertyOrders.ToArray(), _msOrderBLL.DeliveryCallback, null);
                }
            }
            else
            {
                // With no marked orders there is one plain confirmation, and only a true answer
                // starts the stock-out.
                var win = new StorageConfirm(string.Format("确定将选中的 {0} 个订单出库（扣库存）？", ids.Length),false) { Owner = Window.GetWindow(this) };
                if (win.ShowDialog() == true)
                {
                    blCoeram = win.isYesOrNo;
                }
                if (blCoeram == true)
                {
                    ThreadProxy.Execute(_msOrderBLL.Delivery, ids, _msOrderBLL.DeliveryCallback, null);
                }
            }
        }

        /// <summary>
        /// 填写包裹追踪号
        /// </summary>
        private void Tracking_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the mode: "CaiNiao" works on the selected orders, and any
            // other tag asks for tracking numbers instead.
            if ((e.OriginalSource as ToolButton).Tag as string == "CaiNiao")
            {
                if (!CheckIsSelectOrders()) return;

                // Here the function is recorded after the selection check, so an empty selection
                // is not counted.
                FunctionRecord.Current.Record(GtaFunctions.S8TrackingByCainiao);
                var ids = this.GetManualDatas(this.GetSelectedItems());
                if (ids == null) return;

                var win = new MSCaiNiaoTrackLogistics(this._msOrderBLL, ids);
                // Shown non-modally, so the page stays usable while tracking runs.
                win.Show();
                return;
            }
            // This path needs no selection; orders are found by tracking number among the loaded
            // _msOrderBLL.Datas.
            InputTrackingNumber win1 = new InputTrackingNumber((int)LogisticsType.Aliexpress, "仅支持菜鸟追踪");
            if (win1.ShowDialog() == true)
            {
                FunctionRecord.Current.Record(GtaFunctions.S8BulkTracking2);

                var SelectOrders = new List<AliOrder>();
                var NoOrders = new List<string>();
                foreach (var trackNum in win1.TrackingNumbers)
                {
                    // Matches every loaded order with a packet carrying this tracking number. If
                    // two entered numbers belong to the same order, that order is added twice.
                    var orderdata = _msOrderBLL.Datas
                        .Where(t => t.OrderPacketInfoList != null && t.OrderPacketInfoList.Contains(pack => pack.TrackingNumber == trackNum));
                    if (orderdata != null && orderdata.Count() > 0)
                    {
                        SelectOrders.AddRange(orderdata);
                    }
                    else
                    {
                        // Numbers that match no loaded order are collected and passed separately,
                        // so the tracking window can still show them.
                        NoOrders.Add(trackNum);
                    }
                }

                // Matched orders and unmatched numbers go to the tracking window with
                // LogisticsType.International, whereas the input dialog above was opened with the
                // Aliexpress type.
                var wins = new MSCaiNiaoTrackLogistics(_msOrderBLL, SelectOrders, NoOrders.ToArray(), LogisticsType.International);
                wins.Show();
            }
        }

        /// <summary>
        /// AKeyEvaluation
        /// </summary>
        private void AKeyEvaluation_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8AppraiseInBatch);
            MSAKeyEvaluation winSendMsg = null;
            if (winSendMsg == null)
            {
                // The evaluation window is built only when the shop dialog returns true, from its
                // chosen shops and two options read from its view model; on cancel nothing opens.
                var win = new SelectShopsAKeyEvaluation(_msOrderBLL.Shops);
                if (win.ShowDialog() == true)
                {
                    winSendMsg = new MSAKeyEvaluation(win.SelAliShops, win._viewModel.IsDownloadOrderDetail, this._msOrderBLL, win._viewModel.IsLoadMark);
                }
            }
            if (winSendMsg != null)
            {
                // Shown non-modally and activated so it comes to the front.
                winSendMsg.Show();
                winSendMsg.Activate();
            }
        }

        /// <summary>
        /// 上传当前查询的订单至云端
        /// </summary>
        private void UploadSelectToServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliUploadCurrentOrder);
            if (!CheckIsSelectOrders()) return;
            // Only orders accepted by FindCanUploadToServer go on; if none remain after
            // GetManualDatas, the NotFindCanUploadOrder message is shown instead.
            var canUploadSelectOrders = _msOrderBLL.FindCanUploadToServer(GetSelectedItems());
            canUploadSelectOrders = GetManualDatas(canUploadSelectOrders);
            if (canUploadSelectOrders == null) return;
            if (canUploadSelectOrders.Length > 0)
            {
                if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmUploadSelectOrderToServerFormat, canUploadSelectOrders.Length), Window.GetWindow(this)))
                {
                    _msOrderBLL.IsWaiting = true;
                    // The false argument marks an upload of the selection; the upload of all
                    // orders below passes true.
                    ThreadProxy.Execute(_msOrderBLL.UploadToServer, canUploadSelectOrders, false, DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NotFindCanUploadOrder);
            }
        }

        /// <summary>
        /// 上传所有的订单至云端
        /// </summary>
        private void UploadAllToServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliUploadAllOrder);
            // Works on every loaded order, so no selection is required.
            var canUploadAllOrders = _msOrderBLL.FindCanUploadToServer(_msOrderBLL.Datas);
            canUploadAllOrders = GetManualDatas(canUploadAllOrders);
            if (canUploadAllOrders == null) return;
            if (canUploadAllOrders.Length > 0)
            {
                if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmUploadAllOrderToServer, canUploadAllOrders.Length), Window.GetWindow(this)))
                {
                    _msOrderBLL.IsWaiting = true;
                    // IsWaiting is set before the upload starts; clearing it is left to
                    // DefaultCallback.
                    ThreadProxy.Execute(_msOrderBLL.UploadToServer, canUploadAllOrders, true, DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NotFindCanUploadOrder);
            }
        }

        /// <summary>
        /// 同步当前查询的订单
        /// </summary>
        private void DownloadSelectFromServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliSyncCurrentOrder);
            // A sync is refused while a download is already running, before the selection is even
            // checked.
            if (_msOrderBLL.IsDownloading)
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
                return;
            }
            if (!CheckIsSelectOrders()) return;
            // Syncing the selection reuses the upload filter and its "nothing found" message.
            var canUploadSelectOrders = _msOrderBLL.FindCanUploadToServer(GetSelectedItems());
            canUploadSelectOrders = GetManualDatas(canUploadSelectOrders);
            if (canUploadSelectOrders == null) return;
            if (canUploadSelectOrders.Length > 0)
            {
                if (MessageBoxHelper.Confirm(string.Format(lang.ComfirmDownloadSelectOrderFromServerFormat, canUploadSelectOrders.Length), Window.GetWindow(this)))
                {
                    _msOrderBLL.IsWaiting = true;
                    ThreadProxy.Execute(_msOrderBLL.DownloadSelectFromServer, canUploadSelectOrders, DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NotFindCanUploadOrder);
            }
        }

        /// <summary>
        /// 同步所有的订单
        /// </summary>
        private void DownloadAllFromServer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliSyncAllOrder);
            if (_msOrderBLL.IsDownloading)
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
                return;
            }
            if (MessageBoxHelper.Confirm(lang.ComfirmDownloadAllOrderFromServer, Window.GetWindow(this)))
            {
                // Previously chosen shop ids are stored comma-joined under "SelectShopsRecord" and
                // matched against the loaded Shops by ShopId text; a stored "12,34" matches the
                // shops with ids 12 and 34.
                var selectedShopRecord = AppUtility.ReadForSetting("SelectShopsRecord");
                var saveHistorySelectShops = new List<OnlineShop>();
                if (!string.IsNullOrWhiteSpace(selectedShopRecord))
                {
                    var selectedShops = selectedShopRecord.Split(',');
                    var onlineShops = _msOrderBLL.Shops;
                    foreach (OnlineShop item in onlineShops)
                    {
                        if (selectedShops.Contains(shop => shop == item.ShopId.ToString()))
                        {
                            saveHistorySelectShops.Add(item);
                        }
                    }
                }
                // With no stored record or no matching shop, the current shop is used as the
                // fallback.
                if (!saveHistorySelectShops.Any())
                {
                    saveHistorySelectShops.Add(AppContext.CurrentShop);
                }
                var win = new SelectMsShop(this._msOrderBLL.Shops, true) { Owner = Window.GetWindow(this) };
                if (win.ShowDialog() == true)
                {
                    _msOrderBLL.IsWaiting = true;

                    // The chosen shops are saved on OK before the download starts, so the record
                    // reflects the latest choice even if the download fails.
                    AppUtility.SaveForSetting("SelectShopsRecord", string.Join(",", win.SelectedShops.Select(s => s.ShopId)));

                    ThreadProxy.Execute(_msOrderBLL.DownloadAllFromServer, win.SelectedShops, DefaultCallback);
                }
            }
        }

        /// <summary>
        /// 编辑自定义申报信息
        /// </summary>
        private void EditProductDeclare_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.EditCustomerInfo);
            if (!CheckIsSelectOrders()) return;
            if (!CheckOrderIsNotArchive()) return;
            var ids = NotArchiveOrder;
            ids = GetManualDatas(ids);
            if (ids == null) return;
            // Opened non-modally; no refresh follows from this handler.
            ProductCustomInfo winSetMM = new ProductCustomInfo(ids);
            winSetMM.Show();
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        private void DeleteOrder_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.S8DeleteOrder);
            if (!CheckIsSelectOrders()) return;
            // GetSelectedItems is read once for the count and again for the delete, and the delete
            // runs in the background without a callback.
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确定删除选中的{0}个订单", GetSelectedItems().Count())))
            {
                ThreadProxy.Execute(_msOrderBLL.Delete, GetSelectedItems());
            }
        }

        /// <summary>
        /// Every selection change in a search control re-runs the search.
        /// </summary>
        private void Search_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Search();
        }

        private void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter runs a search from the keyboard and records the use.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                FunctionRecord.Current.Record(GtaFunctions.S20Search);
                Search();
            }
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text re-runs the search at once; typing does not, and waits for Enter.
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                Search();
            }
        }
    }
}
