/*
 * Code-behind handlers for an order list page, each acting on the orders selected in listView.
 * Some work runs inline: building per-account label batches and opening dialogs. Other work goes
 * to background threads through a delegate's BeginInvoke, ThreadProxy or TaskEngine, such as
 * refreshing tracking numbers or running cloud printing, with _viewModel.IsWaiting and WaitMessage
 * showing progress. Cloud printing runs in a fixed order: CaiNiaoPrintLabels_Click starts the
 * print service, SrartPrintCallBack builds print orders through getPrintOrder and queues a
 * GTATask, and task_TaskCompleted ends the run. IsPrinting and printFilePath carry state across
 * those three steps.
 */
using System;
using System.Collections.Generic; 
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.CaiNiao;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity.CaiNiao;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using GtaFunctions = JSON.GTA.Entity.GtaFunctions;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage
    {
        /// <summary>
        /// Refreshes tracking numbers for every packet of the selected orders by asking each
        /// packet's logistics provider. The loop runs on a thread-pool thread through BeginInvoke
        /// while the view model shows a waiting message.
        /// </summary>
        private void UpdateLogisticsInfo_Click(object sender, RoutedEventArgs e)
        {
            var aliOrders = this.listView.SelectedItems;
            if (aliOrders.Count() == 0)
            {
                MessageBoxHelper.ShowMessage("请选择要更新信息的订单！");
                return;
            }
            this._viewModel.IsWaiting = true;
            this._viewModel.WaitMessage = "开始更新...";
            // Progress counts orders, not packets. For example, 3 selected orders with 2 packets
            // each end at "处理进度：3/3".
            int totalCount = aliOrders.Count();
            int currentCount = 0;
            //实例化委托对象
            Action func = () =>
            {
                // An exception from any provider ends the whole loop. Orders already handled keep
                // their new tracking numbers, the rest stay unchanged, and only the error text is
                // shown.
                try
                {
                    this._viewModel.WaitMessage = "处理进度：" + currentCount + "/" + totalCount;
                    foreach (var aOrder in aliOrders)
                    {
                        foreach (var orderPacketInfo in aOrder.OrderPacketInfoList)
                        {
                            // Packets sent online are skipped, so only packets with a
                            // provider-specific company reach a provider query.
                            if (orderPacketInfo.LogisticsCompany != LogisticsCompany.OnlineSend)
                            {
                                var logisticsBLL = JSON.GTA.Logistics.LogisticsBLL.CreateInstance(orderPacketInfo.LogisticsCompany);
                                // The provider gets an account only if it reports needing one;
                                // that account is fetched by the packet's own client account id.
                                if (logisticsBLL.HasAccount)
                                {
                                    logisticsBLL.Account = ApiClient.GetLogisticsClient().GetAccount(orderPacketInfo.LogisticsClientAccountId);
                                }
                                JSON.GTA.Logistics.LogisitcsQueryCondition qm = new JSON.GTA.Logistics.LogisitcsQueryCondition();
                                // The query carries the order ID as Number and the packet's
                                // PostAccountId in Other1.
                                qm.Number = aOrder.OrderID.ToString();
                                qm.Other1 = orderPacketInfo.PostAccountId;
                                JSON.GTA.Logistics.LogisticsSubmitReslut result = logisticsBLL.Query(qm);

                                // A null result leaves the packet's existing tracking number
                                // untouched.
                                if (result != null)
                                {
                                    orderPacketInfo.TrackingNumber = result.TrackingNumber;
                                }
                            }
                        }
                        //处理进度
                        currentCount++;
                        // Progress is updated once per order, after all of that order's packets
                        // are queried.
                        this._viewModel.WaitMessage = "处理进度：" + currentCount + "/" + totalCount;
                    }
                }
                catch (Exception ex)
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowDialogMessage(ex.Message);
                }
            };

            //开始异步调用
            func.BeginInvoke(result =>
            {
                // EndInvoke completes the asynchronous call. Errors are already caught inside the
                // delegate, so the waiting state is cleared on both success and failure.
                func.EndInvoke(result);
                this._viewModel.IsWaiting = false;
                this._viewModel.WaitMessage = String.Empty;
            }, null);
        }
        /// <summary>
        /// Groups the selected orders by logistics client account and opens the label print form
        /// with that grouping. Only the first packet of each order is used.
        /// </summary>
        private void BuildPrintLabel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var aliOrders = this.listView.SelectedItems;
                if (aliOrders.Count() == 0)
                {
                    MessageBoxHelper.ShowMessage("请选择要打印标签的订单！");
                    return;
                }
                Dictionary<GTA.API.Contract.LogisticsClientAccount, List<JSON.GTA.Logistics.LogisticsOrder>> data = new Dictionary<GTA.API.Contract.LogisticsClientAccount, List<JSON.GTA.Logistics.LogisticsOrder>>();
                AliOrder[] arrOrder = aliOrders.ToArray();
                foreach (var aOrder in arrOrder)
                {
                    // Orders with no packets, or whose first packet has no tracking number yet,
                    // are skipped silently.
                    if (aOrder.OrderPacketInfoList.Count() == 0 || String.IsNullOrWhiteSpace(aOrder.OrderPacketInfoList[0].TrackingNumber))
                    {
                        continue;
                    }
                    GTA.API.Contract.LogisticsClientAccount la = null;
                    // If the account lookup throws, only this order is skipped; the rest of the
                    // batch still goes through.
                    try
                    {
                        la = ApiClient.GetLogisticsClient().GetAccount(aOrder.OrderPacketInfoList[0].LogisticsClientAccountId);
                    }
                    catch { continue; }
                    JSON.GTA.Logistics.LogisticsOrder logisticsOrder = new JSON.GTA.Logistics.LogisticsOrder(aOrder.OrderID.ToString(), aOrder.CurrentShop, aOrder.OrderPacketInfoList[0].LogisticsCompany);
                    logisticsOrder.TrackingNumber = aOrder.OrderPacketInfoList[0].TrackingNumber;
                    logisticsOrder.Other1 = aOrder.OrderPacketInfoList[0].PostAccountId;
                    logisticsOrder.Country = aOrder.Country;
                    logisticsOrder.Province = aOrder.Province;
                    logisticsOrder.City = aOrder.City;
                    logisticsOrder.Street1 = aOrder.DetailAddress;
                    logisticsOrder.Street2 = aOrder.DetailAddress1;
                    // Orders are grouped under the account object used as the dictionary key. Two
                    // orders share a group only if LogisticsClientAccount treats their fetched
                    // accounts as equal keys.
                    if (data.ContainsKey(la))
                    {
                        List<JSON.GTA.Logistics.LogisticsOrder> lOrder;
                        data.TryGetValue(la, out lOrder);
                        lOrder.Add(logisticsOrder);
                    }
                    else
                    {
                        List<JSON.GTA.Logistics.LogisticsOrder> logisticsOrderList = new List<JSON.GTA.Logistics.LogisticsOrder>();
                        logisticsOrderList.Add(logisticsOrder);
                        data.Add(la, logisticsOrderList);
                    }
                }
                // Empty when every selected order was skipped by the checks above.
                if (data.Count() == 0)
                {
                    MessageBoxHelper.ShowMessage("没有符合打印标签条件的订单！");
                    return;
                }
                JSON.GTA.Logistics.View.FrmLogisticsOrderPrintView frmLP = new JSON.GTA.Logistics.View.FrmLogisticsOrderPrintView(data);
                frmLP.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.Message);
            }
        }
        /// <summary>
        /// Asks for confirmation, showing the number of selected orders, before passing them to the
        /// view model's SubmitSendOut. Nothing is submitted if the user declines.
        /// </summary>
        private void SubmitLocalSendOut_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.标记线上发货成功);
            if (!this.CheckIsSelectOrders())
            {
                return;
            }
            AliOrder[] selectOrders = this.GetSelectedItems();
            if (MessageBoxHelper.ConfirmYesNo(string.Format("是否将选中的 <b>{0}</b> 个订单提交到速卖通（填写发货通知并标记为虚假发货） ", selectOrders.Length), null))
            {
                this._viewModel.SubmitSendOut(selectOrders, false, true);
            }
        }


        /// <summary>
        /// Runs on the UI thread: if the user agrees, it opens the warehouse filter template dialog
        /// and then re-reads the quick templates. It returns true only when some filter has a shop
        /// address entry for the current shop.
        /// </summary>
        private bool isFilters(int i)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == System.Windows.Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo("请先配置快捷物流"))
                {
                    var warehouseOrderFilterTemplateView = new WarehouseOrderFilterTemplateView();
                    warehouseOrderFilterTemplateView.ShowDialog();
                    var quickTemplateInfo = QuickTemplateBLL.CreateInstances().Filters;
                    if (quickTemplateInfo.Contains(f => f.ShopAddressInfo != null && f.ShopAddressInfo.Contains(s => s.ShopId == AppContext.CurrentShop.ShopId)))
                    {
                        return true;
                    }
                }
                // False when the user declines the prompt or when no template matches the current
                // shop.
                return false;
            }

            // Called from another thread, the method re-enters itself on the UI thread through
            // Dispatcher.Invoke, which blocks the caller until the dialog work finishes, then
            // unboxes the bool.
            return (bool)(System.Windows.Application.Current.Dispatcher.Invoke(new Func<int, bool>(isFilters), i));
        }
      
        private void SelectedLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_选择线上发货);
            // Both the selection check and the archive check must pass; only the non-archived
            // orders are passed on.
            if (!this.CheckIsSelectOrders() || !this.CheckOrderIsNotArchive())
            {
                return;
            }
            this._viewModel.SelectedLogistics(this.NotArchiveOrder);
        }

        private void SelectedLogisticsForNull_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_未选择的订单快速选择线上发货);
            // Continues only if at least one non-archived order has a blank PreferredChannel. Even
            // then, the whole NotArchiveOrder set is passed on, including orders that already have
            // a channel.
            if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive() && this.NotArchiveOrder.Where(o => string.IsNullOrWhiteSpace(o.PreferredChannel)).ToArray().Length > 0)
            {
                this._viewModel.SelectedLogistics(this.NotArchiveOrder);
            }
        }

        private void QuickWarehouseOrder_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_快捷分仓管理);
            var warehouseOrderFilterTemplateView = new WarehouseOrderFilterTemplateView();
            warehouseOrderFilterTemplateView.ShowDialog();
        }

        private void QuickOnlineSubmit_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_快捷线上发货);
            if (!this.CheckIsSelectOrders() || !this.CheckOrderIsNotArchive())
            {
                return;
            }
            // The quick online submit dialog gets only non-archived orders; false is its second
            // constructor argument.
            var quickOnlineSubmit = new QuickOnlineSubmit(this.NotArchiveOrder, false);
            quickOnlineSubmit.ShowDialog();
        }

        /// <summary>
        /// An item is shown only when Isoftened has a value, that value is true, and IsEnable is
        /// true. A null or false Isoftened hides it.
        /// </summary>
        private void FrequentlyShopsCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is OrderFilterConditions)
            {
                // For example, Isoftened = true with IsEnable = false gives Accepted = false, and
                // Isoftened = null gives false whatever IsEnable is.
                e.Accepted = (e.Item as OrderFilterConditions).Isoftened == null ? false : (e.Item as OrderFilterConditions).Isoftened.Value ? (e.Item as OrderFilterConditions).IsEnable : false;
            }
            if (e.Item is OrderFilterConditionsMulti)
            {
                e.Accepted = (e.Item as OrderFilterConditionsMulti).Isoftened == null ? false : (e.Item as OrderFilterConditionsMulti).Isoftened.Value ? (e.Item as OrderFilterConditionsMulti).IsEnable : false;
            }
        }
        /// <summary>
        /// The clicked button's Tag holds an OrderFilter. The item in customFilter with the same Id
        /// becomes the selected filter.
        /// </summary>
        private void QuickButton_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_快捷筛选务按钮);
            var s = ((Button)sender).Tag as OrderFilter;
            var items = this.customFilter.Items;
            foreach (OrderFilter filter in items)
            {
                // Matching by Id rather than by reference lets a Tag object that is a different
                // instance still select the list's own item. If no Id matches, the selection stays
                // as it was.
                if (filter.Id == s.Id)
                {
                    this.customFilter.SelectedItem = filter;
                    break;
                }
            }
        }

        private void AutoSettingDeliveryMessage_Click(object sender, RoutedEventArgs e)
        {
            SettingDeliveryMessage settingWindow = new SettingDeliveryMessage();
            settingWindow.ShowDialog();
        }
        private void SubmitSendOutForScanPackDelivery_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_标记扫货发货成功);
            SubmitOrders submit = new SubmitOrders(true);
            // The owner is the window hosting this page, so the modal dialog stays on top of it.
            submit.Owner = Window.GetWindow(this);
            submit.ShowDialog();
        }

        private void BatchGetBlackList_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.批量获取黑名单);
            if (!this.CheckIsSelectOrders() || !this.CheckOrderIsNotArchive())
            {
                return;
            }
            var orders = listView.SelectedItems;
            // Queues the blacklist lookup on TaskEngine. The order array passed is
            // listView.SelectedItems, not the NotArchiveOrder set that was just checked.
            TaskEngine.AddTask(new GTATask("获取订单买家黑名单举报次数", (Action<AliOrder[], GTATask>)this._viewModel.BatchGetBuyerBlackListCount, true, false, new object[] { orders }));
        }
        private void AddrFilterCombined_Click(object sender, RoutedEventArgs e)
        {
            OrderFilterCombined addrFilter = new OrderFilterCombined(null);
            addrFilter.ShowDialog();
        }

        private void RequestEvaluation_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_留评管理);
            // The evaluation window is opened modeless with the view model's OrderBLL. Marking the
            // event handled stops the click from routing further up.
            SendMessage2 evaluateposting = new SendMessage2(MsgSources.OrderMsg, this._viewModel.OrderBLL);
            evaluateposting.Show();
            e.Handled = true;
        }
        private void AddFilterManage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliExpress订单管理_订单管理_快捷筛选管理);
            OrderQuickSearchManage qsm = new OrderQuickSearchManage();
            qsm.ShowDialog();
        }


        /// <summary>
        /// 过滤的时候会调用此方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Unlike FrequentlyShopsCollectionViewSource_Filter, this filter ignores Isoftened and
            // accepts any enabled condition. Items of other types keep the view's default
            // acceptance.
            if (e.Item is OrderFilterConditions)
            {
                e.Accepted = (e.Item as OrderFilterConditions).IsEnable;
            }
            if (e.Item is OrderFilterConditionsMulti)
            {
                e.Accepted = (e.Item as OrderFilterConditionsMulti).IsEnable;
            }
        }

        /// <summary>
        /// 更新邮政单号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecreatePackageCodeRemove_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // RecreatePackageCode runs on a background thread with the non-archived orders;
                // DefaultCallback handles the outcome.
                ThreadProxy.Execute<AliOrder[]>(_viewModel.RecreatePackageCode, NotArchiveOrder, DefaultCallback);
                return;
            }
            MessageBoxHelper.ShowMessage("请选择要操作的项");
        }
        /// <summary>
        /// 菜鸟云打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CaiNiaoPrintLabels_Click(object sender, RoutedEventArgs e)
        {
            // IsPrinting blocks a second cloud print run while one is queued. It is set in
            // SrartPrintCallBack and cleared in task_TaskCompleted.
            if (IsPrinting)
            {
                MessageBoxHelper.ShowMessage("正在执行打印操作，请稍后...");
                return;
            }
            else
            {
                this._viewModel.IsWaiting = true;
                this._viewModel.WaitMessage = "正在启动云打印...";
                // StartCNPrint runs off the UI thread; its bool result and any error reach
                // SrartPrintCallBack.
                ThreadProxy.Execute<bool>(CaiNiaoBLL.CreateInstance().StartCNPrint, SrartPrintCallBack);
            }
            return;
        }

        /// <summary>
        /// 任务完成回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cleared before anything else, so printing is unlocked even if the code below throws.
            IsPrinting = false;
            try
            {
                // Each returned string is split on commas, and its first part is read as a local
                // order id.
                var result = e.Result as string[];
                if (result != null && result.Any())
                {
                    // printFilePath is non-empty only when the print dialog had preview turned on.
                    if (!string.IsNullOrWhiteSpace(printFilePath))
                    {
                        if (UserInterfaceFactory.Message.ConfirmYesNo("是否打开当前文档？(建议使用PDF阅读器打印文档)"))
                        {
                            ProcessHelper.OpenFile(printFilePath);
                        }
                    }
                    /*
                     检查电子面单已经提交的订单 设置已提交
                     */
                    if (_viewModel.ShopSetting.AutoPrintMarkForm)
                    {
                        // Orders are reloaded from local storage by id; ids with no local order
                        // are skipped before the orders are marked as printed.
                        var aliOrders = new List<AliOrder>();
                        foreach (var s in result)
                        {
                            var order = _viewModel.OrderBLL.GetOrderForLocal(s.Split(',')[0].ToInt64(0));
                            if (order != null)
                                aliOrders.Add(order);
                        }
                        SeslectMarksForPrinted(aliOrders.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex);
            }
        }

        private void SrartPrintCallBack(ThreadProxyCallbackResult result)
        {
            // The waiting state set in CaiNiaoPrintLabels_Click is cleared first, whatever the
            // outcome.
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // A false result from StartCNPrint gets the same message as an empty or archived
            // selection.
            if ((bool)result.Result == false || !this.CheckIsSelectOrders() || !this.CheckOrderIsNotArchive())
            {
                MessageBoxHelper.ShowMessage("请选择要操作的项");
                return;
            }
            try
            {
                List<string> orderIds = new List<string>();
                // getPrintOrder returns the printable packets and fills orderIds with ids that
                // cannot be cloud printed.
                List<CaiNiaoPrintOrder> orders = getPrintOrder(this.NotArchiveOrder, orderIds);
                // One order can produce several print entries, one per packet, so ids are
                // de-duplicated before they are counted.
                List<string> selectOrderIds = orders.Select(s => s.OrderId).Distinct().ToList();
                // The dialog receives three things: the number of non-archived orders, the number
                // of distinct printable orders, and the ids that cannot be printed.
                var frmPrint = new CaiNiaoPrintManage(NotArchiveOrder.Count(), selectOrderIds.Count(), orderIds.ToArray(), orders);

                if (frmPrint.ShowDialog() == true)
                {
                    // Checked only after the dialog closes with true, so the dialog can still show
                    // the counts when nothing is printable.
                    if (!orders.Any())
                    {
                        MessageBoxHelper.ShowMessage("选择的订单没有支持云打印的数据!");
                        return;
                    }
                    IsPrinting = true;
                    // Preview is a string setting compared against the literal "true", not a bool.
                    if (frmPrint.PrintSetting.Priew == "true")
                    {
                        printFilePath = frmPrint.PrintSetting.PdfPath;
                    }
                    else
                    {
                        printFilePath = string.Empty;
                    }
                    // GetPrintData receives the print orders and the dialog's setting. Its
                    // string[] result is read by task_TaskCompleted through e.Result.
                    var task = new GTATask("开始打印", new Func<List<CaiNiaoPrintOrder>, CaiNiaoPrintSetting, GTATask, string[]>(CaiNiaoBLL.CreateInstance().GetPrintData), true, false, orders, frmPrint.PrintSetting);
                    TaskEngine.AddTask(task);
                    task.TaskCompleted += task_TaskCompleted;
                }
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage(e.Message);
            }
        }

        /// <summary>
        /// Splits the selected orders: only orders whose LogisticsCompany is the online-send text
        /// have their packets examined, and every other order's id goes straight into orderIds. A
        /// merged order is identified by its child ids joined with commas; for example, children 11
        /// and 12 give "11,12".
        /// </summary>
        private static List<CaiNiaoPrintOrder> getPrintOrder(AliOrder[] selectOrders, List<string> orderIds)
        {
            var orders = new List<CaiNiaoPrintOrder>();
            var onlineOrBondedOrders = new List<OrderPacketInfo>();
            foreach (var o in selectOrders)
            {
                if (o.LogisticsCompany == "线上发货")
                {
                    foreach (var info in o.OrderPacketInfoList)
                    {
                        onlineOrBondedOrders.Add(info);
                    }
                }
                else
                {
                    orderIds.Add(o.MergeFlag ? string.Join(",", o.ChildOrderIds) : o.OrderID.ToString());
                }
            }
            foreach (var orderPacketInfo in onlineOrBondedOrders)
            {
                // A packet is printable only when it has a post account id and a real tracking
                // number. A blank number or the fixed placeholder text both count as not yet
                // available.
                if (!string.IsNullOrWhiteSpace(orderPacketInfo.PostAccountId) && !string.IsNullOrWhiteSpace(orderPacketInfo.TrackingNumber) && orderPacketInfo.TrackingNumber != "两分钟后从速卖通获取")
                {
                    var products = new List<PrintOrderProduct>();
                    foreach (var product in orderPacketInfo.PacketOrderProductList)
                    {
                        StringBuilder sb = new StringBuilder();
                        // Each SKU becomes one line of "PName = value", using SelfDefineValue when
                        // it is set and PValue otherwise; for example, "Color = Red".
                        if (product.Product?.AnalyzeSku?.Length > 0)
                        {
                            foreach (var sku in product.Product.AnalyzeSku)
                            {
                                sb.AppendLine(sku.PName + " = " + (String.IsNullOrWhiteSpace(sku.SelfDefineValue) ? sku.PValue : sku.SelfDefineValue));
                            }
                        }
                        var printOrderProduct = new PrintOrderProduct(product.ProductID.ToString(), product.Product?.ProductAbsoluteImagePath, product.StoreCode, sb.ToString(), product.Quantity, product.Product?.ShowProductUnit,
                            product.Product?.Remark, product.Product?.InventoryPositions, product.Product?.InventoryName, product.Product.ProductName, product.Product?.CHDeclareName, product.Product?.ENDeclareName, product.Product?.ProductUnitPrice, product.OwnPacket?.Logistics.ToString());
                        products.Add(printOrderProduct);
                    }
                    // One print entry is made per printable packet, so an order with two printable
                    // packets appears twice under the same OrderId.
                    orders.Add(new CaiNiaoPrintOrder(orderPacketInfo.ShipOrder.MergeFlag ? string.Join(",", orderPacketInfo.ShipOrder.ChildOrderIds) : orderPacketInfo.ShipOrder.OrderID.ToString(), orderPacketInfo.ShipOrder.CurrentShop.ShopIdentity, orderPacketInfo.ShipOrder.CurrentShop.Nickname, orderPacketInfo.PostAccountId, orderPacketInfo.PackageCode, orderPacketInfo.TrackingNumber, products.ToArray(), orderPacketInfo.ShipOrder.LocalRemark));
                }
                else
                {
                    // Non-printable packets add their order id once per packet. An order can
                    // therefore repeat in orderIds, or appear both here and in the print list when
                    // only some of its packets qualify.
                    orderIds.Add(orderPacketInfo.ShipOrder.MergeFlag ? string.Join(",", orderPacketInfo.ShipOrder.ChildOrderIds) : orderPacketInfo.ShipOrder.OrderID.ToString());
                }
            }
            return orders;
        }
    }
}
