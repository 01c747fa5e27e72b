/*
 * Handlers on the order management page that act on the selected orders: they generate remarks,
 * fetch product weights, submit orders to the DRP distributor, pull DRP logistics back into
 * packages, ship orders out of stock, forecast purchases, and submit orders through logistics
 * rules. Long tasks set _viewModel.IsWaiting and WaitMessage, run through ThreadProxy.Execute or a
 * delegate's BeginInvoke, and finish in a callback that clears the wait state and reports the
 * outcome. Both DRP callbacks treat a DRPException with MessageCode "401" the same way: they open
 * the Findtoken dialog and, if it returns true, rerun the same work on the list's current
 * selection. The rule-submission flow hands FrmLogisticsOrderSubmitView a callback that writes
 * each submitted result back into the matching order's packages.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using Order = JSON.GTA.Ali.BLL.Order;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        /// <summary>
        /// Builds each order's LocalRemark from the format with a 1-based running index, so the
        /// third of five orders gets index 3 and the message "3/5". The whole batch is passed to
        /// the view model only after every remark is set.
        /// </summary>
        private void GenerateRemark(string generateFormat, AliOrder[] orders)
        {
            var index = 0;
            var total = orders.Length;
            foreach (AliOrder t in orders)
            {
                index++;
                _viewModel.WaitMessage = string.Format("正在生成备注...{0}/{1}", index, total);
                t.LocalRemark = JSON.GTA.Ali.Views.GenerateRemark.RemarkFormat(t, generateFormat, index);
            }
            _viewModel.GenerateRemark(orders);
        }

        private void GetProductWeight_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectOrders())
            {
                _viewModel.IsWaiting = true;
                // The selected orders are sent to the view model's GetProductWeight, and
                // DefaultCallback handles the result.
                ThreadProxy.Execute(_viewModel.GetProductWeight, this.GetSelectedItems(), this.DefaultCallback);
            }
        }

        private void RechargeDRP_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenUri(ProductForDRP.GetRechargeUrl());
        }

        private void UpdateDRPLogisticsInfo_Click(object sender, RoutedEventArgs e)
        {

            if (this.CheckIsSelectOrders())
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在更新物流信息.....";
                // FindLogistics gets the current selection and FindLogisticsCellack gets its
                // outcome, which lets the callback retry the same call after authorization.
                ThreadProxy.Execute<AliOrder[], AliOrder[]>(FindLogistics, this.listView.SelectedItems, FindLogisticsCellack);
            }
        }

        /// <summary>
        /// Completion handler for FindLogistics. IsWaiting is cleared on every path except the
        /// retry, where it stays set until the rerun's own callback comes back.
        /// </summary>
        private void FindLogisticsCellack(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                // The 401 code from the distributor means authorization must be obtained again;
                // other errors and non-DRP exceptions only show their message.
                var err = e.Error as DRPException;
                //无法获取分销商授权需要重新验证就直接跳转到授权窗口
                if (err != null && err.MessageCode == "401")
                {

                    var waitFindTokenWindow = new Findtoken();
                    var result = waitFindTokenWindow.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        // The retry reads listView.SelectedItems again, so it works on the
                        // selection as it is now, not the one that started the first call.
                        ThreadProxy.Execute<AliOrder[], AliOrder[]>(FindLogistics, this.listView.SelectedItems, FindLogisticsCellack);
                    }
                    else
                    {
                        _viewModel.IsWaiting = false;
                        MessageBoxHelper.ShowMessage("请先获取DRP分销系统授权");
                    }
                }
                else
                {
                    _viewModel.IsWaiting = false;
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
            else
            {
                _viewModel.IsWaiting = false;
            }
        }

        /// <summary>
        /// 传入一个订单,更新该订单的物流信息,多个订单的物流信息,传入的订单必须是外部订单
        /// 只更新包裹(拆单订单)中未完成的订单
        /// </summary>
        private AliOrder[] FindLogistics(AliOrder[] orders)
        {
            // Collects DRP logistics records per package, groups them by order, maps every channel
            // code seen to a logistics way in one call, and then has the Order BLL update the
            // packages and return the changed orders.
            _viewModel.SetMessage("正在获取物流信息.....");

            var allChanneCodes = new List<string>();
            var drpPacketss = new List<KeyValuePair<AliOrder, DRPLogisics[]>>();//分销返回的物流信息

            int orderIndex = 1;
            // 循环订单 得到物流信息
            foreach (var order in orders)
            {
                // The percentage counts the order being started, so with 3 orders it shows 33.33%,
                // 66.67% and 100.00%.
                _viewModel.SetMessage(string.Format("正在获取物流信息 ({0:0.00}%).....", orderIndex * 100d / orders.Length));
                orderIndex++;
                var drpPackets = new List<DRPLogisics>();
                // Orders without a package list add nothing to the results.
                if (order.OrderPacketInfoList != null)
                {
                    foreach (var pakcet in order.OrderPacketInfoList)
                    {
                        var drps = ProductForDRP.FindLogistics(pakcet.PackageCode);
                        var channelCodess = drps.Where(l => !string.IsNullOrWhiteSpace(l.ChannelCode)).Select(l => l.ChannelCode).ToArray();
                        // A package is accepted only if every record it returns is Shipped or
                        // Paid. If any record has another status, the package gets the NotPayment
                        // display name as its error, and neither its records nor its channel codes
                        // are used.
                        if (drps.Contains(l => (l.DeliveryStatus != DeliveryStatu.Shipped && l.DeliveryStatus != DeliveryStatu.Paid)))
                        {
                            //拆单中部分已经支付部分未支付,,不做更新并且反写获取信息错误
                            pakcet.DRPErrorMessage = DeliveryStatu.NotPayment.GetDisplayName();
                        }
                        else
                        {
                            drpPackets.AddRange(drps);
                            allChanneCodes.AddRange(channelCodess);
                        }
                    }
                    // An order is added only when at least one of its packages was accepted.
                    // Records repeated across its packages are collapsed with DRPLogisicsComparer.
                    var comparer = new DRPLogisicsComparer();
                    if (drpPackets.Count > 0)
                    {
                        drpPacketss.Add(new KeyValuePair<AliOrder, DRPLogisics[]>(order, drpPackets.Distinct(comparer).ToArray()));
                    }
                }
            }

            Dictionary<string, MemberAliLogisticsWay> mappingData = null;
            // mappingData stays null when no accepted record had a non-blank channel code. Codes
            // from all orders are de-duplicated first, so each one is mapped only once.
            if (allChanneCodes.Count > 0)
            {
                mappingData = LogisticsHelper.MappingLogisitcs(allChanneCodes.Distinct().ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray());
            }

            _viewModel.SetMessage("正在修改订单.....");
            // SetMessage is passed in so the update can report its own progress.
            return Order.EnsureInstance(AppContext.CurrentShop).UpdateDRPPacket(drpPacketss, mappingData, _viewModel.SetMessage).ToArray();

        }

        private void DRPOrder_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectOrders())
            {
                var selectedItems = this.listView.SelectedItems;
                _viewModel.IsWaiting = true;
                // AddDRPOrder returns a "success丨error" count string that AddDRPOrderCellack
                // parses.
                ThreadProxy.Execute(AddDRPOrder, selectedItems, AddDRPOrderCellack);
            }
        }

        /// <summary>
        /// Handles the result of AddDRPOrder, with the same 401 re-authorization and retry path as
        /// FindLogisticsCellack.
        /// </summary>
        private void AddDRPOrderCellack(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                var err = e.Error as DRPException;
                //无法获取分销商授权需要重新验证就直接跳转到授权窗口
                if (err != null && err.MessageCode == "401")
                {
                    var waitFindTokenWindow = new Findtoken();
                    var result = waitFindTokenWindow.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        var selectedItems = this.listView.SelectedItems;
                        ThreadProxy.Execute(AddDRPOrder, selectedItems, AddDRPOrderCellack);
                    }
                    else
                    {
                        _viewModel.IsWaiting = false;
                        MessageBoxHelper.ShowMessage("请先获取DRP分销系统授权");
                    }
                }
                else
                {
                    _viewModel.IsWaiting = false;
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
            else
            {
                _viewModel.IsWaiting = false;
                // The result is split on '丨'; for example "3丨1" gives success 3 and fail 1. The
                // hint to check packages for errors is added only when at least one order
                // succeeded.
                string[] sucess_fail = e.Result.ToString().Split(new char[] { '丨' });
                var fail = int.Parse(sucess_fail[1]);
                var sucess = int.Parse(sucess_fail[0]);
                MessageBoxHelper.ShowMessage(string.Format("提交完成，成功{0}个，失败{1}个。{2}", sucess, fail, sucess > 0 ? "请在包裹里面查看错误信息" : string.Empty));
            }
        }

        /// <summary>
        /// Submits each order to the distributor. ProductForDRP.AddDRPOrder updates the running
        /// success and error counts by ref. After each order, the marks are switched so the order
        /// carries the mark with SeqId 100 on success or the one with SeqId 99 on failure.
        /// </summary>
        private string AddDRPOrder(AliOrder[] orders)
        {
            // The marks are looked up once; if a mark is not found, marking for that outcome is
            // skipped.
            var markY = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 100);//推(分)
            var markN = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 99);//未推(分)
            _viewModel.WaitMessage = "订单提交到分销商进行发货.....";
            int success = 0, error = 0;
 
            for (var i = 0; i < orders.Length; i++)
            {
                if (ProductForDRP.AddDRPOrder(orders[i], ref success, ref error))
                {
                    //成功,标记成功,去掉失败
                    if (success > 0 && markY != null)
                    {
                        // Adding one mark and removing the other keeps both marks from being on
                        // the same order.
                        _viewModel.OrderBLL.AddMark(new AliOrder[] { orders[i] }, new MemberMark[] { markY });
                        if (markN != null)
                            _viewModel.OrderBLL.RemoveMark(new AliOrder[] { orders[i] }, markN);
                    }
                }
                else
                {
                    //错误,标上失败
                    if (error > 0 && markN != null)
                    {
                        _viewModel.OrderBLL.AddMark(new AliOrder[] { orders[i] }, new MemberMark[] { markN });
                        if (markY != null)
                            _viewModel.OrderBLL.RemoveMark(new AliOrder[] { orders[i] }, markY);
                    }
                }
                // The percentage is computed from i after order i is done, so with 4 orders it
                // reads 0, 25, 50 and 75.
                _viewModel.WaitMessage = string.Format("订单提交中...{0}%", i * 100d / orders.Length);
            }
            // Counts are joined with the '丨' separator that AddDRPOrderCellack splits on.
            return success + "丨" + error;
        }

        private void Ship_Click(object sender, RoutedEventArgs e)
        {
            // The function use is recorded before the selection check, so it is logged even when
            // nothing is selected.
            FunctionRecord.Current.Record(GtaFunctions.订单出库);
            if (this.CheckIsSelectOrders())
            {
                var selectedItems = this.listView.SelectedItems;
                var inorders = new List<AliOrder>();
                var outorders = new List<AliOrder>();
                // Selected orders carrying the mark with SeqId 104 go to inorders, and the rest go
                // to outorders. The dialog text describes the marked ones as already shipped out
                // of stock.
                for (int i = 0; i < selectedItems.Length; i++)
                {
                    if (selectedItems[i].Marks != null && selectedItems[i].Marks.FirstOrDefault(j => j.SeqId == 104) != null)
                    {
                        inorders.Add(selectedItems[i]);
                    }
                    else
                    {
                        outorders.Add(selectedItems[i]);
                    }
                }

                // svalue stays null if the dialog is cancelled, and then nothing is delivered.
                bool? svalue = null;
                if (inorders.Count() > 0)//包含已出库的订单
                {
                    var alert = new StorageConfirm("当前选中订单包含已出库(扣库存)订单,是否需要重新扣库存？", true) { Owner = Window.GetWindow(this) };
                    if (alert.ShowDialog() == true)
                    {
                        svalue = alert.isYesOrNo;
                    }
                    // A yes answer delivers every selected order again, including the marked ones.
                    // A no answer delivers only the unmarked ones, if there are any.
                    if (svalue == true)
                    {
                        _viewModel.Delivery(selectedItems);
                    }
                    else if (svalue == false && outorders.Count > 0)
                    {
                        _viewModel.Delivery(outorders.ToArray());
                    }
                }
                else
                {
                   var  amount = new StorageConfirm(string.Format("确定将选中的 {0} 个订单出库（扣库存）？", selectedItems.Length), false) { Owner = Window.GetWindow(this) };
                    if (amount.ShowDialog() == true)
                    {
                        svalue = amount.isYesOrNo;
                    }
                    if (svalue == true)
                        _viewModel.Delivery(selectedItems);
                }
            }
        }

        private void OrderChart_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.订单统计图表);
            new OrderChart() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Forecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.预报采购);
            if (CheckIsSelectOrders())
            {
                var selectedItems = this.listView.SelectedItems;
                // Duplicate forecasts and orders without a merchant code are filtered out by
                // ForecastDelivery, as the prompt tells the user.
                if (selectedItems.Count() > 0 && MessageBoxHelper.ConfirmYesNo("确定将选中订单预报采购(预报采购重复和没有商家编码将自动过滤)?"))
                {
                    _viewModel.ForecastDelivery(selectedItems);
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one checks the selection directly instead of calling
        /// CheckIsSelectOrders.
        /// </summary>
        private void DeliveryForRule_Click(object sender, RoutedEventArgs e)
        {
            var aliOrders = listView.SelectedItems;
            if (aliOrders.Count() == 0)
            {
                MessageBoxHelper.ShowMessage("请选择要提交的订单！");
                return;
            }

            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "开始加载...";

            // Loads the shop type's enabled logistics rules and parses each rule's OrderFilterRule
            // JSON into an AliOrderFilterRule.
            Func<List<LogisticsRule>> async = () => {
                // The second sort replaces the first as the primary key, so rules end up newest
                // UpdateTime first. Because LINQ sorting is stable, rules with equal UpdateTime
                // stay in PriorityLevel order.
                var logisticsRules = ApiClient.GetLogisticsClient().GetRules(this._viewModel.CurrentShop.ShopType)
                    .Where(p => p.IsEnabled)
                    .OrderBy(p => p.PriorityLevel)
                    .OrderByDescending(p => p.UpdateTime)
                    .ToList();

                logisticsRules.ForEach(p => p.LogisticsRuleFilter = JsonConvert.DeserializeObject<AliOrderFilterRule>(p.OrderFilterRule));
                return logisticsRules;
            };
            // BeginInvoke runs the loader on a thread-pool thread. The completion callback also
            // runs off the UI thread, so EndInvoke and CreateLogisticsOrders execute there.
            async.BeginInvoke(result => {
                // EndInvoke rethrows any exception from the loader inside this callback.
                var logisticsRules = async.EndInvoke(result);

                var logisticsOrders = _viewModel.OrderBLL.CreateLogisticsOrders(aliOrders);

                //统一到UI线程

                if (!this.Dispatcher.CheckAccess())
                {
                    // The submit dialog is a WPF window, so it has to be created and shown on the
                    // dispatcher thread. Invoke blocks this worker until the dialog closes.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                        try
                        {
                            var frmLogisticsOrderManagerView = new FrmLogisticsOrderSubmitView(logisticsRules, logisticsOrders, ShopType.Ali,FrmLogisticsOrderManagerView_NotifySubmited);
                            frmLogisticsOrderManagerView.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            MessageBoxHelper.ShowDialogMessage(ex.ToString());
                        }
                        }
                    ));
                }
                // IsWaiting is cleared from the worker thread after the dialog is closed.
                _viewModel.IsWaiting = false;
            }, null);

            return;
        }
        /// <summary>
        /// Called per submitted order by the submit dialog. It finds the matching selected order
        /// and, for each of its packages, saves the result to the BLL; fields the result leaves
        /// null fall back to the package's existing values.
        /// </summary>
        private void FrmLogisticsOrderManagerView_NotifySubmited(LogisticsSubmitReslut logisticsSubmitReslut)
        {
            // This query is deferred, so the system logistics list is filtered again on each
            // FirstOrDefault inside the loop.
            var platformLogisticss = LogisticsBLL.EnsureInstance().Logisticses.Where(p => p.IsSystem);
            if (!this.Dispatcher.CheckAccess())
            {
                // All package changes are made on the UI thread, and only when the callback
                // arrives from another thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    var aliOrder = this.listView.SelectedItems.FirstOrDefault(p => p.OrderID == logisticsSubmitReslut.OrderId);
                    if (aliOrder != null)
                    {
                        var packets = new List<Entity.OrderPacketInfo>();
                        foreach (var packet in aliOrder.OrderPacketInfoList)
                        {
                            var platformLogisticsInfo = platformLogisticss.FirstOrDefault(p => p.ServiceName == logisticsSubmitReslut.PlatformLogisticsWay);
                            // The in-memory package is changed only if both UpdatePackageInfo and
                            // UpdatePackageIsSubmit return true. Because of &&, the second call is
                            // made only when the first succeeds.
                            if (_viewModel.OrderBLL.UpdatePackageInfo(packet, logisticsSubmitReslut.TrackingNumber ?? packet.TrackingNumber,
                                logisticsSubmitReslut.LogisticsCompany.GetDisplayName(),
                                platformLogisticsInfo,
                                logisticsSubmitReslut.PlatformLogisticsRemark ?? packet.Memo,
                              logisticsSubmitReslut.PlatformTrackingWebsite ?? packet.TrackingWebsite,
                              logisticsSubmitReslut.Weight ?? packet.Weight, logisticsSubmitReslut.Freight ?? packet.Freight, logisticsSubmitReslut.DeclareValue ?? packet.DeclareValue,
                                logisticsSubmitReslut.PostAccountId ?? packet.PostAccountId, logisticsSubmitReslut.PostAccountName ?? packet.PostAccountName, logisticsSubmitReslut.PostAccountAddress ?? packet.PostAccountAddress, logisticsSubmitReslut.ReturnPostOffice ?? packet.ReturnPostOffice)
                              && _viewModel.OrderBLL.UpdatePackageIsSubmit(packet, true, (int)logisticsSubmitReslut.LogisticsCompany, logisticsSubmitReslut.AccountSeqId, logisticsSubmitReslut.LogisticsWay))
                            {
                                packet.IsSubmit = true;
                                packet.TrackingNumber = logisticsSubmitReslut.TrackingNumber;
                                packet.LogisticsCompany = logisticsSubmitReslut.LogisticsCompany;
                                packet.LogisticsChannel = logisticsSubmitReslut.LogisticsWay;
                                packet.LogisticsClientAccountId = logisticsSubmitReslut.AccountSeqId;
                            }
                            packets.Add(packet);
                        }
                        // The order's package array is replaced by a new array holding the same
                        // packets, whether or not they were updated.
                        aliOrder.OrderPacketInfoList = packets.ToArray();
                    }
                }));
            }
        }

        private void LogisticsRuleManage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The rule manager gets Add and Edit callbacks, so this page opens the detail
                // dialog, and the manager's view model is asked to reload its rules.
                var frmLogisticsFileterRuleManagerView = new FrmLogisticsFileterRuleManagerView(ShopType.Ali, FrmLogisticsFileterRuleManagerView_Add, FrmLogisticsFileterRuleManagerView_Edit);
                frmLogisticsFileterRuleManagerView.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Opens the detail dialog with a null rule to create one, and reloads the manager's rule
        /// list only when the dialog returns true.
        /// </summary>
        private void FrmLogisticsFileterRuleManagerView_Add(LogisticsFileterRuleManagerViewModel viewModel)
        {
            try
            {
                var frmLogisticsRuleDetailView = new FrmLogisticsRuleDetailView(ShopType.Ali, (LogisticsRule)null);
                if (frmLogisticsRuleDetailView.ShowDialog() == true)
                {
                    viewModel.UpdateAllLogisticsRules();
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Same as the Add callback, but the detail dialog is opened with the existing rule to edit
        /// it.
        /// </summary>
        private void FrmLogisticsFileterRuleManagerView_Edit(LogisticsFileterRuleManagerViewModel viewModel, LogisticsRule rule)
        {
            try
            {
                var frmLogisticsRuleDetailView = new FrmLogisticsRuleDetailView(ShopType.Ali, rule);
                if (frmLogisticsRuleDetailView.ShowDialog() == true)
                {
                    viewModel.UpdateAllLogisticsRules();
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString());
            }
        }

        private void OpenForecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.查看预备采单通知);
            new InventoryWarning() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void OpenInertory_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.查看采购单);
            new PurchaseNote() { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
