/*
 * Handles the page's logistics toolbar: a click hands the button's LogisticsConfigItem to
 * LogisticsForThirdParty, which tries to read item.Value as a LogisticsCompany (plain, or as a
 * "company-join" pair) and otherwise as a LogisticsCompanyEnum, then branches on item.Event. Each
 * branch checks the current order selection, filters the orders and runs the slow work through
 * ThreadProxy.Execute with a callback. The callbacks clear the shared _msOrderBLL.IsWaiting and
 * WaitMessage flags set before the work starts, show any error, and then mark, update or reload
 * orders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using Willv.Logistics.Sdk.Enums;
using AliLogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using LogisticsImpl = JSON.GTA.LogisticsNew.BLL;
using LogisticsConfig = JSON.GTA.LogisticsNew.Model.LogisticsConfig;
using LogisticsConfigItem = JSON.GTA.Logistics.LogisticsConfigItem;
using Formats = JSON.GTA.Logistics.Formats;
using GtaFunctions = JSON.GTA.Entity.GtaFunctions;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSOrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class MSOrderManage : Page
    {
        /// <summary>
        /// 物流相关部分
        /// </summary>
        #region 物流相关部分

        /// <summary>
        /// 第三方物流处理
        /// </summary>
        /// <param name="item"></param>
        private void LogisticsForThirdParty(LogisticsConfigItem item)
        {
            // Assigned only by the Enum.TryParse in the second branch, where the background
            // lambdas capture it.
            LogisticsCompanyEnum logisticsCompanyEnum;

            LogisticsCompany logisticsCompany;
            // Stays empty when the plain CompanyTryParse succeeds, because the || short-circuits
            // and the pair parser runs only if the first parse fails; the value then goes to
            // CreateOrdersForLogistics.
            var cdekJoin = "";
            if (CompanyTryParse(item.Value, out logisticsCompany) ||
                CompanyTryParseCDEKSystem(item.Value, out logisticsCompany, out cdekJoin))
            {
                // Events other than the three handled below fall to the default case, which
                // forwards them to the carrier object.
                switch (item.Event)
                {
                    case LogisticsOperateEvents.SubmitLogistics:
                        // The selection check runs before the archive check, and failing either
                        // one stops the submission.
                        if (!CheckIsSelectOrders() || !CheckOrderIsNotArchive())
                        {
                            return;
                        }

                        // A lazy query: it is evaluated by the emptiness test and again by Count()
                        // in the prompt, matching orders that carry a system mark with that SeqId.
                        var mergeOrders = this.NotArchiveOrder.Where(s => s.SystemMarks!=null
                            && s.SystemMarks.Contains(i => i.SeqId == 283817));
                        // Only asks when such merged orders exist; answering No cancels the whole
                        // submission, not just those orders.
                        if (mergeOrders.IsEmptyAndGreaterThanZero() && !MessageBoxHelper.ConfirmYesNo("提示", string.Format("您有 {0} 笔合并订单已被买家部分取消，是否继续提交物流？", mergeOrders.Count()), null))
                        {
                            return;
                        }

                        // Orders still in PLACE_ORDER_SUCCESS are dropped below whichever button
                        // is pressed; the dialog only reports them.
                        var unpaidOrders = this.NotArchiveOrder.Where(s => s.OrderState == AliOrderState.PLACE_ORDER_SUCCESS).ToArray();
                        if (unpaidOrders.IsEmptyAndGreaterThanZero())
                        {
                            var unpaidOrderIds = string.Join(",", unpaidOrders.Select(s => s.OrderID));
                            // The dialog returns the text of the clicked button, so only the copy
                            // button reaches the clipboard.
                            if (MessageBoxHelper.ShowDialogWindow("提示", "未付款订单不能提交物流，已自动过滤，订单号：" + unpaidOrderIds, new[] { "确定", "复制订单号" }, "确定", "复制订单号") == "复制订单号")
                            {
                                if (ClipboardUtility.SetText(unpaidOrderIds))
                                {
                                    MessageBoxHelper.ShowMessage("复制成功");
                                }
                            }
                        }
                        // The complement of the unpaid filter: with 5 selected and 2 unpaid, 3
                        // orders go on to submission; if none remain, nothing happens.
                        var orders = this.NotArchiveOrder.Where(s => s.OrderState != AliOrderState.PLACE_ORDER_SUCCESS)?.ToArray();
                        if (!orders.IsEmptyAndGreaterThanZero())
                        {
                            return;
                        }
                        
                        // ThreadProxy receives the BLL method, then its arguments (company, the
                        // resubmit dialog as a delegate the background work can call, the orders,
                        // cdekJoin), and finally DefaultCallback and a null tag.
                        ThreadProxy.Execute(_msOrderBLL.CreateOrdersForLogistics, logisticsCompany, new Func<List<SelectResubmitClass>, ReadOnlyCollection<LogisticsOrder2>, ReadOnlyCollection<LogisticsOrder2>>(this.SelectResubmitShowDialog), orders, cdekJoin, new Action<ThreadProxyCallbackResult>(DefaultCallback), null);
                        break;

                    case LogisticsOperateEvents.SyncLogisticsResource:
                        if (!CheckIsSelectOrders())
                        {
                            return;
                        }
                        // Works on GetSelectedItems rather than NotArchiveOrder, and no archive
                        // check runs here, unlike submission.
                        ThreadProxy.Execute(_msOrderBLL.GetLogisticsInfo, logisticsCompany,
                            GetSelectedItems(), DefaultCallback, null);
                        break;

                    case LogisticsOperateEvents.GetLablesHaveSendStatus:
                        if (!CheckIsSelectOrders())
                        {
                            return;
                        }
                        var selectedAli = GetSelectedItems();
                        // A null result from IsPrint ends the action with no extra message; an
                        // empty result shows the no-selection message.
                        var aliOrders = IsPrint(selectedAli);
                        if (aliOrders == null)
                        {
                            return;
                        }
                        if (!aliOrders.IsEmptyAndGreaterThanZero())
                        {
                            MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                            return;
                        }
                        // aliOrders is passed by ref, so the checks below see whatever collection
                        // the BLL leaves in it; a null status means no order was usable for this
                        // company.
                        var sendStatus = _msOrderBLL.GetPrintLabelsForLogistics(logisticsCompany, ref aliOrders);
                        if (sendStatus.HasValue)
                        {
                            // Auto-marking happens only when the status is true and the first
                            // order's shop setting has AutoPrintMarkForm, so that one shop decides
                            // for every order in the batch.
                            if (aliOrders!=null && aliOrders.Count() > 0 && aliOrders[0].CurrentShop.Setting != null && sendStatus.Value && ((AliShopSetting)aliOrders[0].CurrentShop.Setting).AutoPrintMarkForm)
                            {
                                SeslectMarksForPrinted(aliOrders, null);
                            }
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels,
                                logisticsCompany.GetDisplayName()));
                        }
                        break;

                    case LogisticsOperateEvents.GetLablesHaveSendStatus44:
                        if (!CheckIsSelectOrders())
                        {
                            return;
                        }

                        // LabelType.noChoose means no label type was picked, so the action stops.
                        if (item.Parameter == LabelType.noChoose)
                        {
                            return;
                        }
                        var selectedAli2 = GetSelectedItems();
                       var lp = new List<LogisticsPacket>();
                       var ao = new List<AliOrder>();
                        foreach (var order in selectedAli2)
                        {
                            // By default only packets sent by the seller or by the cainiao
                            // international warehouse count; shops with IsOpenWarehouse instead
                            // take every packet except WAREHOUSE_SEND_GOODS ones.
                            var orderPacketInfoList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS ||
                                                                                           t.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
                            if (order.CurrentShop.Setting != null)
                            {
                                var cs = order.CurrentShop.Setting as AliShopSetting;
                                if (cs != null && cs.IsOpenWarehouse)
                                {
                                    orderPacketInfoList = order.OrderPacketInfoList
                                        .Where(t => t.SendGoodsOperator != SendGoodsOperator.WAREHOUSE_SEND_GOODS)
                                        .ToList();
                                }
                            }
                            foreach (var packet in orderPacketInfoList)
                            {
                                // Packets are matched to the carrier by comparing the stored
                                // ThirdpartyLogistics text with the company's display name.
                                if (packet.ThirdpartyLogistics == logisticsCompany.GetDisplayName()) 
                                {
                                    // One LogisticsPacket per matching packet; missing product
                                    // data passes through as null, and the unit price is converted
                                    // with the order's currency, using 0 when the product is
                                    // absent.
                                    lp.Add(
                                        new LogisticsPacket(packet.PackageCode, packet.ShipOrder.OrderID.ToString() ,
                                            packet.TrackingNumber,
                                            packet.PostAccountId, order.CurrentShop.Nickname,
                                            packet.PacketOrderProductList.Select(
                                                s => new PickingList(s.StoreCode,s.ProductID.ToString(),
                                                    s.Product?.ProductImageUrlFor200, s.Product?.CHDeclareName,
                                                    s.Product?.ENDeclareName,
                                                    RateHelper.Current.GetRateConverPrice(s.Product?.ProductUnitPrice ?? 0d, order.CurrencyCode),
                                                    s.Product?.DeclaredWeight, s.Product?.SkuDisplayText,
                                                    s.Product?.ProductName, s.Quantity, s.Product?.ShowProductUnit,
                                                    s.Product?.LotNum, s.Product?.Remark, s.Product?.InventoryPositions
                                                )
                                            ).ToArray()));
                                    // An order with several matching packets is added once; this
                                    // list is the callback tag that GetLablesCallBack marks as
                                    // printed.
                                    if (!ao.Contains(order))
                                    {
                                        ao.Add(order);
                                    }
                                }
                            }
                        }
                        if (lp.Any())
                        {
                            // The wait state is set on the UI thread before the background call
                            // and is cleared in GetLablesCallBack.
                            _msOrderBLL.IsWaiting = true;
                            _msOrderBLL.WaitMessage = "正在生成" + logisticsCompany.GetDisplayName() + "标签";
                            var logistics = LogisticsFactory.Factory.CreateLogistics5(logisticsCompany);
                            ThreadProxy.Execute(LogisticsFactory.Factory.GetLables, logistics, item.Parameter,
                                lp.ToArray(), ShopType.Ali,
                                GetLablesCallBack, ao);
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels,
                                logisticsCompany.GetDisplayName()));
                        }
                        break;
                    default:
                        // The carrier object is disposed at the end of the using block; only
                        // objects implementing ILogistics3 run the event, and for others the click
                        // does nothing.
                        using (var l = JSON.GTA.LogisticsFactory.Factory.CreateLogistics2(logisticsCompany, ""))
                        {
                            if (l is ILogistics3)
                            {
                                ((ILogistics3) l).ExecOtherOperate(item.Event);
                            }
                        }

                        break;
                }
            }
            else if (Enum.TryParse(item.Value, out logisticsCompanyEnum))
            {
                // The LogisticsCompanyEnum carriers handle only these three events; any other
                // event is ignored.
                switch (item.Event) 
                {
                    case LogisticsOperateEvents.SubmitLogistics:
                        if (!CheckIsSelectOrders() || !CheckOrderIsNotArchive())
                        {
                            return;
                        }
                        #region 物流5（新）

                        // The callback clears these flags whether or not the submission failed.
                        _msOrderBLL.IsWaiting = true;
                        _msOrderBLL.WaitMessage = "正在准备需要提交的数据，请稍后...";
                        var aliOrders = NotArchiveOrder;
                        ThreadProxy.Execute(() =>
                        {
                            return _msOrderBLL.SubmitLogistics(aliOrders, true);
                        }, (result) =>
                        {
                            _msOrderBLL.IsWaiting = false;
                            _msOrderBLL.WaitMessage = string.Empty;
                            if (result.HasError)
                            {
                                MessageBoxHelper.ShowMessage(result.Error.Message);
                            }
                            else
                            {
                                // The as-cast yields null for any other result type, and then
                                // nothing further happens.
                                var tresult = result.Result as List<LogisticsOrderInfo>;
                                if (tresult.IsEmptyAndGreaterThanZero())
                                {
                                    //此处打开所有的订单准备提交提交物流单
                                    NewLogisticsManager temp = new NewLogisticsManager(
                                        tresult, ShopType.Ali, logisticsCompanyEnum, this.RefreshLogistics);
                                    // ShowDialog blocks until the manager closes; afterwards,
                                    // entries with a non-null Result are taken as submitted.
                                    temp.ShowDialog();
                                    //取提交成功的
                                    LogisticsOrderInfo[] tempSuccessdInfo =
                                        tresult.Where(d => d.Result != null).ToArray();
                                    if (tempSuccessdInfo.Length != 0)
                                    {
                                        // Distinct channel names are mapped once each: three
                                        // successes on two channels need two lookups, and each
                                        // success then gets the SeqId of its channel's mapped Ali
                                        // logistics as AliShippingWayId.
                                        var allNewChannels = tempSuccessdInfo.Select(o => o.Result.ChannelName).Distinct()
                                            .ToArray();
                                        //新增的物流
                                        if (allNewChannels.Length != 0)
                                        {
                                            var allNewlyDic = LogisticsHelper.MappingLogisitcs(allNewChannels,
                                                AliLogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), false);
                                            foreach (var NewInfo in tempSuccessdInfo)
                                            {
                                                NewInfo.Result.AliShippingWayId =
                                                    allNewlyDic[NewInfo.Result.ChannelName].SeqId;
                                            }
                                        }

                                        // Only the successful infos, now carrying shipping-way
                                        // ids, are written back.
                                        UpdateLogisticsInfos(tempSuccessdInfo);
                                    }
                                }
                            }
                        }, null);
                        #endregion
                        break;

                    case LogisticsOperateEvents.SyncLogisticsResource:
                        if (!CheckIsSelectOrders() || !CheckOrderIsNotArchive())
                        {
                            return;
                        }
                        _msOrderBLL.IsWaiting = true;
                        _msOrderBLL.WaitMessage = "正在获取选中订单运单号，请稍后...";
                        var temporders = NotArchiveOrder;
                        // Keeps orders that have at least one packet whose ThirdpartyLogistics
                        // equals the enum's description, meaning orders already submitted to this
                        // carrier.
                        temporders = temporders.Where(o =>
                         {
                             return o.OrderPacketInfoList.FirstOrDefault(i => i.ThirdpartyLogistics == DisplayHelper.GetDescription(logisticsCompanyEnum)) != null;
                         }).ToArray();
                        if (!temporders.IsEmptyAndGreaterThanZero())
                        {
                            MessageBoxHelper.ShowMessage(string.Format("请选择提交 {0} 过的打印", DisplayHelper.GetDescription(logisticsCompanyEnum)));
                            return;
                        }
                        // RefreshCollection runs after an error too, so the list is reloaded
                        // either way.
                        ThreadProxy.Execute(() =>
                        {
                            _msOrderBLL.NewRefreshLogistics(temporders, logisticsCompanyEnum);
                        }, (result) =>
                        {
                            _msOrderBLL.IsWaiting = false;
                            _msOrderBLL.WaitMessage = string.Empty;
                            if (result.HasError)
                            {
                                MessageBoxHelper.ShowMessage(result.Error.Message);
                            }
                            //重新加载订单数据，查看最新的物流单号
                            RefreshCollection();
                        }, null);
                        break;

                    case LogisticsOperateEvents.GetLablesHaveSendStatus:
                        if (!CheckIsSelectOrders() || !CheckOrderIsNotArchive())
                        {
                            return;
                        }
                        // IsPrint returning null ends the action; its result is then narrowed to
                        // orders that have a packet for this carrier.
                        var allSelectOrders = IsPrint(NotArchiveOrder);
                        if (allSelectOrders == null)
                        {
                            return;
                        }
                        allSelectOrders = allSelectOrders.Where(o =>
                            o.OrderPacketInfoList.FirstOrDefault(i => i.ThirdpartyLogistics ==
                                                                      DisplayHelper.GetDescription(logisticsCompanyEnum)) != null).ToArray();
                        if (!allSelectOrders.IsEmptyAndGreaterThanZero())
                        {
                            MessageBoxHelper.ShowMessage(string.Format("请选择提交 {0} 过的打印", DisplayHelper.GetDescription(logisticsCompanyEnum)));
                            return;
                        }
                        // Printing runs only when the dialog returns true; its PrintConfig and
                        // viewModel are read later inside the background lambda.
                        var printManagerView = new NewPrintManagerView(ShopType.Ali, logisticsCompanyEnum);
                        if (printManagerView.ShowDialog() == true)
                        {
                            _msOrderBLL.IsWaiting = true;
                            _msOrderBLL.WaitMessage = "正在生成打印，请稍后...";
                            // The handler is assigned only when none is set yet, so repeated
                            // prints do not replace an existing one.
                            if(LogisticsImpl.LogisticsBLL.CreateInstance().PrintWaitMessage == null)
                            {
                                LogisticsImpl.LogisticsBLL.CreateInstance().PrintWaitMessage = OnWaitMessage;
                            }
                            ThreadProxy.Execute(() =>
                            {
                                var printModels = _msOrderBLL.NewPrint(allSelectOrders);
                                // The properties of all chosen configs are flattened into one
                                // list, and that same list instance is assigned to every print
                                // model.
                                var printConfiguration = new List<LogisticsConfig>();
                                if (printManagerView.PrintConfig.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var config in printManagerView.PrintConfig)
                                    {
                                        printConfiguration.AddRange(config.GetProperties());
                                    }
                                }
                                foreach (var model in printModels)
                                {
                                    model.PrintConfiguration = printConfiguration;
                                }
                                Dictionary<string, string> printResult;
                                // When no label or shipping label is selected, 0 is passed as its
                                // id.
                                LogisticsImpl.LogisticsBLL.CreateInstance().NewPrint(printModels, logisticsCompanyEnum, out printResult,
                                    printManagerView.viewModel.SelectLabel?.SeqId ?? 0,
                                    printManagerView.viewModel.SelectShippingLabel?.SeqId ?? 0);
                                // The value of NewMethod becomes the callback result that
                                // NewMethod1 handles on completion.
                                return NewMethod(allSelectOrders, printResult);
                            }, (result) =>
                            {
                                NewMethod1(result);
                            }, null);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Splits value on "-" and drops empty pieces; with exactly two pieces and a non-blank
        /// first, cdekJoin gets the second, e.g. "X-Y" gives "Y". The company is always parsed from
        /// the first piece, so "A-B-C" can still parse "A" while leaving cdekJoin empty.
        /// </summary>
        private bool CompanyTryParseCDEKSystem(string value, out LogisticsCompany company, out string cdekJoin)
        {
            var strings = value.Split(new[] {"-"}, StringSplitOptions.RemoveEmptyEntries);
            var cdekValue = string.Empty;
            cdekJoin = string.Empty;
            if (strings != null && strings.Length == 2)
            {
                if (!string.IsNullOrWhiteSpace(strings[0]))
                {
                    cdekJoin = strings[1];
                    cdekValue = strings[0];
                }
            }
            return Enum.TryParse<LogisticsCompany>(strings[0], out company);
        }

        /// <summary>
        /// Always clears the wait state first; orders are marked as printed only when the result is
        /// a boolean true, using the AliOrder list passed as the tag.
        /// </summary>
        private void GetLablesCallBack(ThreadProxyCallbackResult result)
        {
            _msOrderBLL.IsWaiting = false;
            _msOrderBLL.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else if (result.Result is bool && ((bool?)result.Result) == true)
            {
                var orders = result.Tag as List<AliOrder>;
                SeslectMarksForPrinted(orders?.ToArray(), null);
            }
        }
        
        /// <summary>
        /// 各物流渠道操作
        /// </summary>
        private void LogisticsForThirdParty_Click(object sender, RoutedEventArgs e)
        {
            // The use of the third-party logistics function is recorded before the event is
            // dispatched.
            FunctionRecord.Current.Record(GtaFunctions.第三方物流操作, null);
            // The config item travels in the Tag of the ToolButton that raised the click.
            var item = (LogisticsConfigItem)(e.OriginalSource as ToolButton).Tag;
            LogisticsForThirdParty(item);
        }

        #endregion 物流相关部分
    }
}
