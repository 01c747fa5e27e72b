/*
 * Handles toolbar actions of the order management window: printing online shipping labels, print
 * tasks and invoices, generating warehouse transfer appointment forms, trial freight calculation,
 * and opening settings and management dialogs. Most order actions first check the selection with
 * CheckIsSelectOrders and drop orders of the manual shop through GetManualDatas. Print actions
 * also ask through IsPrint whether already printed orders should be printed again. Slow work runs
 * through ThreadProxy.Execute: _msOrderBLL.IsWaiting and WaitMessage are set before the call and
 * cleared in the callback, which then reports the outcome or opens the next window. func and
 * GetFourPXPackageRecord find a package in _msOrderBLL.Datas from a scanned value and turn it into
 * a package record with a declared weight.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity.FourPXBig;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.Ali.Views.OverseaLocation;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.BLL;
using System.Windows;
using GtaFunctions = JSON.GTA.Entity.GtaFunctions;
using Formats = JSON.GTA.Logistics.Formats;
using JSON.GTA.Utilities;
using JSON.Translators;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.Views
{
    public partial class MSOrderManage
    {
        #region  线上发货标签
        /// <summary>
        /// Opens the silent print window for the packages built from the current selection, after
        /// the selection check passes.
        /// </summary>
        private void GetOnlinePrintLabels6_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelectOrders())
            {
                return;
            }

            try
            {
                var packages = GetOnlinePrintLablesPackages();
                // When this check on the package list fails, no window opens and the message is
                // formatted with the "线上发货" label.
                if (packages.IsEmptyAndGreaterThanZero())
                {
                    SilentPrint print = new SilentPrint(packages, _msOrderBLL);
                    print.ShowDialog();
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, "线上发货"));
                }
            }
            catch (Exception ex)
            {
                // An exception whose message is blank is swallowed with no feedback, so the user
                // sees nothing in that case.
                if (!string.IsNullOrWhiteSpace(ex.Message))
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }
        #endregion

        #region 收货单录入
        /// <summary>
        /// 收货单录入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReceiptRecord_Click(object sender, RoutedEventArgs e)
        {
            // Records use of this function before the receipt entry dialog opens with the selected
            // orders.
            FunctionRecord.Current.Record(Track_CODE.Order_Receipt_Record);
            ReceiptRecordManage manage = new ReceiptRecordManage(GetSelectedItems(), _msOrderBLL);
            manage.ShowDialog();
        }
        #endregion

        #region 调仓预约单(手动)
        /// <summary>
        /// Orders without an LP order code first get online delivery data generated in the
        /// background; the create dialog opens only after that finishes. Orders that already have
        /// codes go straight to the dialog.
        /// </summary>
        private void CreateReceipt_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders())
            {
                // A null result means GetManualDatas found only manual orders and has already told
                // the user.
                AliOrder[] aliOrders = GetManualDatas(GetSelectedItems());
                if (aliOrders == null)
                {
                    return;
                }
                // lplOrderEmpty is a deferred query, so each Count() below re-runs the filter over
                // aliOrders.
                var lplOrderEmpty = aliOrders.Where(x => string.IsNullOrEmpty(x.LPOrderCode));
                if (lplOrderEmpty.IsEmptyAndGreaterThanZero())
                {
                    _msOrderBLL.IsWaiting = true;
                    int success = 0;
                    JSON.GTA.Utilities.ThreadProxy.Execute(() => _msOrderBLL.GenerateOnlineDelivery(lplOrderEmpty.ToArray()),
                        callback =>
                        {
                            _msOrderBLL.IsWaiting = false;
                            Dictionary<OrderPacketInfo, LogisticsInfo[]> result = callback.Result as Dictionary<OrderPacketInfo, LogisticsInfo[]>;
                            if (result != null)
                            {
                                // Success is the number of distinct ship orders among the result
                                // keys. Several packets of one order count once. For example, 5
                                // orders without codes and keys pointing to 3 distinct orders give
                                // "成功3,失败2".
                                success = result.Select(p => p.Key.ShipOrder).Distinct().Count();
                            }
                            if (success == 0)
                            {
                                success = 0;
                                MessageBoxHelper.ShowMessage("调仓预约单生成失败");
                                return;
                            }
                            if (success == lplOrderEmpty.Count())
                            {
                                MessageBoxHelper.ShowMessage("全部生成调仓预约单");
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage($"批量生成调仓预约单,成功{success},失败{lplOrderEmpty.Count() - success}");
                            }
                            // The dialog opens with every filtered order, not only the ones
                            // generated just now. The two false flags mean not scanning and not
                            // merged.
                            ReceiptCreate manage = new ReceiptCreate(aliOrders, _msOrderBLL, false, false) { Owner = Window.GetWindow(this) };
                            manage.ShowDialog();
                        }, null);
                    return;
                }
                // Reached when every order already has an LP order code, so no generation step is
                // needed.
                ReceiptCreate manageOrder = new ReceiptCreate(aliOrders, _msOrderBLL, false, false) { Owner = Window.GetWindow(this) };
                manageOrder.ShowDialog();
            }
        }
        #endregion

        #region 调仓预约单(扫描)
        /// <summary>
        /// Opens the create dialog with no orders and the scanning flag set, so the orders come
        /// from scanning inside the dialog.
        /// </summary>
        private void ScanCreate_Click(object sender, RoutedEventArgs e)
        {
            ReceiptCreate manage = new ReceiptCreate(null, _msOrderBLL, true, false) { Owner = Window.GetWindow(this) };
            manage.ShowDialog();
        }
        #endregion

        #region 合单调仓预约单(手动)
        /// <summary>
        /// Merged variant of CreateReceipt_Click. Generation gets the extra arguments (false,
        /// true), and the dialog gets its last flag set to true.
        /// </summary>
        private void CreateReceipt1_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders())
            {
                AliOrder[] aliOrders = GetManualDatas(GetSelectedItems());
                if (aliOrders == null)
                {
                    return;
                }
                var lplOrderEmpty = aliOrders.Where(x => string.IsNullOrEmpty(x.LPOrderCode));
                if (lplOrderEmpty.IsEmptyAndGreaterThanZero())
                {
                    int success = 0;
                    _msOrderBLL.IsWaiting = true;
                    JSON.GTA.Utilities.ThreadProxy.Execute(() => _msOrderBLL.GenerateOnlineDelivery(lplOrderEmpty.ToArray(), false, true),
                        ca =>
                        {
                            _msOrderBLL.IsWaiting = false;
                            Dictionary<OrderPacketInfo, LogisticsInfo[]> result = ca.Result as Dictionary<OrderPacketInfo, LogisticsInfo[]>;
                            if (result != null)
                            {
                                // Success here is the number of distinct OnlineDelivery values
                                // among the result keys. Packets that share one delivery count
                                // once. This total is compared with the number of orders lacking
                                // an LP order code.
                                success = result.Keys.Select(p => p.OnlineDelivery).Distinct().Count();
                            }
                            if (success == 0)
                            {
                                success = 0;
                                MessageBoxHelper.ShowMessage("调仓预约单生成失败");
                                return;
                            }
                            if (success == lplOrderEmpty.Count())
                            {
                                MessageBoxHelper.ShowMessage("全部生成调仓预约单");
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage($"批量生成调仓预约单,成功{success},失败{lplOrderEmpty.Count() - success}");
                            }
                            ReceiptCreate manage = new ReceiptCreate(aliOrders, _msOrderBLL, false, true) { Owner = Window.GetWindow(this) };
                            manage.ShowDialog();

                        }, null);

                    return;
                }
                ReceiptCreate manageOrder = new ReceiptCreate(aliOrders, _msOrderBLL, false, true) { Owner = Window.GetWindow(this) };
                manageOrder.ShowDialog();
            }
        }
        #endregion

        #region 合单调仓预约单(扫描)
        /// <summary>
        /// Scanning entry for the merged variant. It passes no orders, with both the scanning flag
        /// and the merged flag set.
        /// </summary>
        private void ScanCreate1_Click(object sender, RoutedEventArgs e)
        {
            ReceiptCreate manage = new ReceiptCreate(null, _msOrderBLL, true, true) { Owner = Window.GetWindow(this) };
            manage.ShowDialog();
        }
        #endregion

        #region 左边框显示隐藏
        /// <summary>
        /// Flips the left reminder panel's visibility and saves the new value as a string, so the
        /// choice is kept across sessions.
        /// </summary>
        private void Visibility_Click(object sender, RoutedEventArgs e)
        {
            if (_msOrderBLL.OrderRemindVisibility)
            {
                _msOrderBLL.OrderRemindVisibility = false;
            }
            else
            {
                _msOrderBLL.OrderRemindVisibility = true;
            }
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.OrderRemindVisible, this._msOrderBLL.OrderRemindVisibility.ToString());
        }
        #endregion

        #region 批量试算运费
        /// <summary>
        /// Runs _msOrderBLL.SelectedLogistic in the background over the selected orders. The
        /// callback only clears the wait state and reports completion; it does not inspect the
        /// result.
        /// </summary>
        private void CalculateFreight_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders())
            {
                _msOrderBLL.IsWaiting = true;
                _msOrderBLL.WaitMessage = "正在批量试算运费...";
                JSON.GTA.Utilities.ThreadProxy.Execute(_msOrderBLL.SelectedLogistic, GetSelectedItems(),
                       callback =>
                       {
                           _msOrderBLL.IsWaiting = false;
                           _msOrderBLL.WaitMessage = "";
                           MessageBoxHelper.ShowMessage("试算运费完成");
                       }, null);
            }

        }
        #endregion
        #region 物流商管理
        private void LogisticsManager_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.LogisticsNew.Views.LogisticsManager logisticsManager = new JSON.GTA.LogisticsNew.Views.LogisticsManager();
            logisticsManager.ShowDialog();
        }
        #endregion
        #region 渠道管理
        private void AddChannels_Click(object sender, RoutedEventArgs e)
        {
            SelectLogisticsCompany manage = new SelectLogisticsCompany(false);
            manage.ShowDialog();
        }
        #endregion

        #region 快速规则管理
        private void QuickRuleManager_Click(object sender, RoutedEventArgs e)
        {
            // The rule manager opens for the TaoBao shop type with its flag set to true.
            OrderRuleManager manage = new OrderRuleManager(ShopType.TaoBao, true);
            manage.ShowDialog();
        }
        #endregion

        #region LP账号管理
        private void LanShouPeople_Click(object sender, RoutedEventArgs e)
        {
            LanShouPeopleManage accountsBasic = new LanShouPeopleManage();
            accountsBasic.ShowDialog();

        }
        #endregion

        #region 客户端拣货
        private void ScanningPicking_Click(object sender, RoutedEventArgs e)
        {
            // Passes all loaded orders, not just the selected ones, to the picking window.
            ScanningPicking manage = new ScanningPicking(_msOrderBLL.Datas);
            manage.ShowDialog();
        }
        #endregion
        /// <summary>
        /// Returns the orders to print after asking about repeats, or null when the user cancels.
        /// An order counts as printed when its OtherMarks holds a mark with the OrderPrint
        /// sequence; null OtherMarks means not printed. For example, 10 orders with 3 printed: "否"
        /// returns the 7 unprinted ones, "是" returns all 10.
        /// </summary>
        public AliOrder[] IsPrint(AliOrder[] aliOrders)
        {
            int a = aliOrders.Where(p => p.OtherMarks?.FirstOrDefault(o => o.SeqId == MarkSeq.OrderPrint) != null).Count();

            if (a > 0)
            {
                // The dialog offers 是/否/取消. The last two arguments appear to name the default and
                // the cancel answer.
                string ret = JSON.GTA.ControlLibrary.MessageBoxHelper.ShowDialogWindow("提示", a.ToString() + "笔订单已经打印，是否需要重复打印", new string[] { "是", "否", "取消" }, "是", "否");
                if (ret == "否")
                {
                    return aliOrders.Where(p => p.OtherMarks?.FirstOrDefault(o => o.SeqId == MarkSeq.OrderPrint) == null).ToArray();
                }
                else if (ret == "取消")
                {
                    return null;
                }
                else
                {
                    // Any answer other than 否 or 取消, including 是, keeps every order.
                    return aliOrders;
                }
            }

            // No printed orders were found, so the input is returned unchanged without asking.
            return aliOrders;

        }
        private void Forecas_Click(object sender, RoutedEventArgs e)
        {
            // Only orders whose local state is customs file failed, passed or succeeded are handed
            // to the forecast manager.
            OrderForecasManager order = new OrderForecasManager(_msOrderBLL.Datas.Where(s => s.LocalState == AliOrderLocalState.CustomsFileFailed || s.LocalState == AliOrderLocalState.CustomsFilePass || s.LocalState == AliOrderLocalState.CustomsFileSuccess));
            order.ShowDialog();
        }

        private void ForecasSetting_Click(object sender, RoutedEventArgs e)
        {
            ForecasSetting Forecass = new ForecasSetting();
            Forecass.ShowDialog();
        }
        /// <summary>
        /// 海外仓库存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverseaLocation_Click(object sender, RoutedEventArgs e)
        {
            OverseaLocationManage manage = new OverseaLocationManage();
            manage.ShowDialog();
        }

        private void OrderSet_Click(object sender, RoutedEventArgs e)
        {
            // Order settings open for the shop held in AppContext.CurrentShop.
            OrderSetting orderSetting = new OrderSetting(AppContext.CurrentShop);
            orderSetting.ShowDialog();
        }

        private void FreightManager_Click(object sender, RoutedEventArgs e)
        {
            FreightManager f = new FreightManager();
            f.ShowDialog();
        }
        /// <summary>
        /// Removes orders whose CurrentShop is the manual online shop. It returns null after a
        /// message when nothing is left. When only some orders were removed, it shows a notice and
        /// returns the rest. For example, 4 selected orders with 1 manual return 3 orders plus the
        /// notice.
        /// </summary>
        public AliOrder[] GetManualDatas(AliOrder[] aliOrders)
        {
            AliOrder[] aliOrders1 = aliOrders.Where(o => o.CurrentShop != StaticConfiguration.ManualOnlineShop).ToArray();
            if (!aliOrders1.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("请选择非手工订单操作");
                return null;
            }
            if (aliOrders.Length != aliOrders1.Length)
            {
                MessageBoxHelper.ShowMessage("当前操作不支持手工订单，已过滤!");
            }
            return aliOrders1;

        }


        #region 线上发货
        /// <summary>
        /// Print task flow: check the selection and the archive state, decide on repeat printing,
        /// drop manual orders, get print settings from the dialog, load the print data in the
        /// background, then show the print manager.
        /// </summary>
        private void PrintTask_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // Works on NotArchiveOrder, the unarchived part of the selection that the archive
                // check is about.
                AliOrder[] aliOrders = IsPrint(NotArchiveOrder);
                aliOrders = GetManualDatas(aliOrders);
                if (aliOrders == null)
                {
                    return;
                }
                // Catches the case where the user chose 否 and every order had already been
                // printed, leaving an empty list.
                if (!aliOrders.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                    return;
                }
                var dialog = new PrintSettingView();
                bool? dialogResult = dialog.ShowDialog();
                // Only an explicit OK counts. A false or null result from closing the dialog stops
                // the flow.
                if (dialogResult == true)
                {
                    _msOrderBLL.IsWaiting = true;
                    _msOrderBLL.WaitMessage = "正在加载数据...";
                    JSON.GTA.Utilities.ThreadProxy.Execute(() =>
                    {
                        return _msOrderBLL.Print(aliOrders);
                    }, result =>
                    {
                        _msOrderBLL.IsWaiting = false;
                        _msOrderBLL.WaitMessage = string.Empty;
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                        else
                        {
                            // A result of any other type is ignored without a message.
                            if (result.Result is List<PrintManagerModel>)
                            {
                                var data = result.Result as List<PrintManagerModel>;
                                // The view opens modeless and gets SaveOrderMarks as a callback,
                                // so print marks are stored when it reports printed models.
                                var printView = new PrintManagerView(dialog.PrintSetting, data, SaveOrderMarks);
                                printView.Show();
                            }
                        }
                    }, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Same gating as PrintTask_Click but with no settings dialog. It loads invoice data in the
        /// background and shows it in a modal invoice view.
        /// </summary>
        private void PrintInvoice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                AliOrder[] aliOrders = IsPrint(NotArchiveOrder);
                aliOrders = GetManualDatas(aliOrders);

                if (aliOrders == null)
                {
                    return;
                }

                if (!aliOrders.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                    return;
                }

                _msOrderBLL.IsWaiting = true;
                _msOrderBLL.WaitMessage = "正在加载数据...";
                JSON.GTA.Utilities.ThreadProxy.Execute(() =>
                {
                    return _msOrderBLL.GetInvoices(aliOrders);
                }, result =>
                {
                    _msOrderBLL.IsWaiting = false;
                    _msOrderBLL.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        if (result.Result is List<PrintOrderInfo>)
                        {
                            var data = result.Result as List<PrintOrderInfo>;
                            PrintInvoiceView invoice = new PrintInvoiceView(data, false);
                            invoice.ShowDialog();
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// Saves marks per shop. Models are grouped by Shop, and for each shop a map from order
        /// LocalID to marks is sent with one UpdateMark call. When several models share a LocalID,
        /// only the first one's marks are kept. Shops with no entries cause no call.
        /// </summary>
        public void SaveOrderMarks(PrintManagerModel[] prints)
        {
            foreach (KeyValuePair<OnlineShop, PrintManagerModel[]> item in prints.GroupBy(s => s.Shop).ToDictionary(x => x.Key, x => x.ToArray()))
            {
                System.Collections.Generic.Dictionary<long, IList<MemberMark>> updateDatas = new System.Collections.Generic.Dictionary<long, IList<MemberMark>>();
                foreach (var model in item.Value)
                {
                    if (!updateDatas.ContainsKey(model.OrderInfo.LocalID))
                    {
                        updateDatas.Add(model.OrderInfo.LocalID, model.Marks.ToList());
                    }
                }
                if (updateDatas.Any())
                {
                    this._msOrderBLL.UpdateMark(item.Key, updateDatas);
                }
            }
        }

        /// <summary>
        /// Finds the package for a scanned value among loaded orders. scanType 0 matches
        /// TrackingNumber, 1 matches PackageCode, and any other value throws. The record is built
        /// only when a packet is found; otherwise it returns null.
        /// </summary>
        public FourPXPackageRecord func(int scanType, string scanInput)
        {
            AliOrder order;
            OrderPacketInfo packet;
            switch (scanType)
            {
                case 0:
                    // The order is found first and the packet is then searched again inside it, so
                    // the first order containing a match wins.
                    order = this._msOrderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.TrackingNumber == scanInput) != null);
                    packet = order?.OrderPacketInfoList.FirstOrDefault(p => p.TrackingNumber == scanInput);
                    break;
                case 1:
                    order = this._msOrderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == scanInput) != null);
                    packet = order?.OrderPacketInfoList.FirstOrDefault(p => p.PackageCode == scanInput);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scanType));
            }
            // Fallback: when no order matched and the input contains "LP", the value is treated as
            // a PostAccountId and searched again.
            if (order == null)
            {
                if (scanInput?.Contains("LP") == true)
                {
                    order = this._msOrderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.PostAccountId == scanInput) != null);
                    packet = order?.OrderPacketInfoList.FirstOrDefault(p => p.PostAccountId == scanInput);
                }

            }
            if (packet != null)
            {
                return GetFourPXPackageRecord(packet);
            }
            return null;
        }



        /// <summary>
        /// Builds a package record for a packet. The weight starts as the sum of quantity times
        /// declared weight over its products; for example, 2 × 0.5 plus 1 × 1.0 gives 2.0. Matching
        /// online delivery data replaces it when that data has declared products.
        /// </summary>
        public FourPXPackageRecord GetFourPXPackageRecord(OrderPacketInfo packet)
        {
            var onlineDelivery = new OnlineDeliveryBLL().Read(packet.ShipOrder.CurrentShop, packet.PackageID);
            double declaredWeight = packet.PacketOrderProductList.Sum(o => o.Product.Quantity * o.Product.DeclaredWeight).Value;
            // The stored delivery is discarded when it belongs to another order. For merged
            // orders, the package code must contain the delivery's TradeOrderId. Otherwise,
            // TradeOrderId must equal the order's OrderID.
            if (onlineDelivery != null && (packet.ShipOrder.MergeFlag ? !packet.PackageCode.Contains($"{onlineDelivery.TradeOrderId}") : onlineDelivery.TradeOrderId != packet.ShipOrder.OrderID))
            {
                onlineDelivery = null;
            }
            if (onlineDelivery != null && onlineDelivery.DeclareProducts.IsEmptyAndGreaterThanZero())
            {
                // The delivery's product weights are summed as they are, with no quantity factor,
                // unlike the product sum above.
                declaredWeight = onlineDelivery.DeclareProducts.Sum(o => (double)o.ProductWeight);
            }
            FourPXPackageRecord record = new FourPXPackageRecord()
            {
                CurrentShop = packet.ShipOrder.CurrentShop,
                OrderNumber = packet.TrackingNumber,
                PackagerID = packet.PackageCode,
                OrderID = packet.ShipOrder.OrderID,
                Weight = declaredWeight,
            };
            // A missing Logistics leaves LogisticsMode unset and records the reason. The same text
            // is used when the tracking number is blank.
            if (packet.Logistics == null)
            {
                record.Reason = "LP单号为空";
            }
            else
            {
                // The logistics mode uses the logistics display name and its SeqId as a string.
                record.LogisticsMode = new LogisticsMode(packet.Logistics.DisplayName, packet.Logistics.SeqId.ToString());
            }
            if (string.IsNullOrWhiteSpace(packet.TrackingNumber))
            {
                record.Reason = "LP单号为空";
            }
            return record;

        }
        /// <summary>
        /// Collects the seller warehouse addresses per shop, in shop order. A null array gives an
        /// empty result.
        /// </summary>
        private WarehouseAddressInfo[] GetWarehouseAddresses(OnlineShop[] shops)
        {
            List<WarehouseAddressInfo> details = new List<WarehouseAddressInfo>();
            if (shops != null)
            {
                foreach (var item in shops)
                {
                    details.Add(QuickOnlineSubmitBLL.Current.GetLogisticsSellerAddresses(item));
                }
            }
            return details.ToArray();
        }

    }
}
