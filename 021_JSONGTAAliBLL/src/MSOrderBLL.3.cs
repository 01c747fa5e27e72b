/*
 * Order business logic that works on AliExpress orders held in memory and in the order store. It
 * rewrites the SKU property names and values of order products into English, using each category's
 * SKU attributes. It starts a single background task that matches preferred logistics, and it
 * clears or sets the preferred channel on order packets. It builds delivery models for each packet
 * and writes online states back after a submission. It also queries online logistics details per
 * shop and binds them to packets. The GetLogisticsInfoForOnlie pass then hands the resulting
 * delivery records to PackageInfoRecord on another thread.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System.ComponentModel;
using System.Web;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.CaptureData;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单业务类
    /// </summary>
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        #region 批量修改SKU

        /// <summary>
        ///  将订单产品 SKU 的属性名和属性值批量改为英文
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="onlineProducts"></param>
        public void BatchProductPropertyEN(AliOrder[] datas, Dictionary<long, AliProduct> onlineProducts)
        {
            // A null or empty array does nothing. onlineProducts must not be null, because it is
            // read and written as a shared product cache that outlives this call.
            if (datas != null && datas.Length > 0)
            {
                // Builds one pair of product API and category API per shop, so that orders from
                // several shops each query their own shop.
                var onlineApis = datas.GroupBy(d => d.CurrentShop).ToDictionary(x => x.Key, x => new Tuple<IProductAPI, IProductCategory2API>(ProductQmApi.EnsureInstance(x.Key), ProductCategoryQmApi.CreaceInstance(x.Key)));
                // Caches SKU attributes per category for this call only, so each category is
                // fetched at most once while the lookup returns data.
                Dictionary<long, AliProductAttribute2ForSku[]> attributes = new Dictionary<long, AliProductAttribute2ForSku[]>();
                for (int i = 0; i < datas.Length; i++)
                {
                    // Progress is shown 1-based. The third of five orders shows "3/5".
                    this.setMessage(string.Format("批量翻译中 {0}/{1}.....", i + 1, datas.Length));
                    foreach (var product in datas[i].OrderProducts)
                    {
                        // Products without a positive ProductID or without parsed SKU entries
                        // cannot be translated.
                        if (product.ProductID <= 0 || product.AnalyzeSku == null || product.AnalyzeSku.Length <= 0)
                            continue;
                        AliProduct aliProductInfo = null;
                        // A product missing from the cache is fetched online. Any exception is
                        // swallowed and null is cached, so a failing product is not queried again
                        // for later orders.
                        if (!onlineProducts.TryGetValue(product.ProductID, out aliProductInfo))
                        {
                            try
                            {
                                aliProductInfo = ProductQmApi.EnsureInstance(datas[i].CurrentShop).GetProductInfo(product.ProductID, false);
                            }
                            catch { }

                            onlineProducts[product.ProductID] = aliProductInfo;
                        }
                        if (aliProductInfo == null)
                            continue;
                        long categoryID = aliProductInfo.CategoryId;
                        if (categoryID <= 0)
                            continue;
                        AliProductAttribute2ForSku[] temp;
                        // TryGetValue sets temp to null on a miss. When the online query also
                        // returns null, nothing is cached, so the same category is queried again
                        // for the next product.
                        if (!attributes.TryGetValue(categoryID, out temp))
                        {
                            AliProductAttribute2[] onlineResult = onlineApis[datas[i].CurrentShop].Item2.GetChildAttributesResultByPostCateIdAndPath(categoryID, null, false, true);
                            if (onlineResult != null)
                            {
                                // Keeps only the attributes that are SKU attributes. Other
                                // attribute kinds in the result are dropped by OfType.
                                temp = onlineResult.OfType<AliProductAttribute2ForSku>().ToArray();
                                attributes[categoryID] = temp;
                            }
                        }
                        if (temp == null)
                            continue;
                        bool isNeedChanged = false;
                        var skuEntitys = new SkuEntity[product.AnalyzeSku.Length];
                        // Each SKU entry is cloned, so the product's own AnalyzeSku stays
                        // unchanged until the store accepts the new string.
                        for (int j = 0; j < product.AnalyzeSku.Length; j++)
                        {
                            // The attribute is matched by property id (Pid). Entries without a
                            // match keep their original name and value.
                            var temp11 = temp.FirstOrDefault(s => s.Id == product.AnalyzeSku[j].Pid);
                            if (temp11 != null)
                            {
                                skuEntitys[j] = product.AnalyzeSku[j].Clone();
                                // The property name is always replaced once the attribute matches.
                                // This alone is enough to mark the product for saving.
                                skuEntitys[j].PName = temp11.Names.NameEn;
                                isNeedChanged = true;

                                var temp22 = temp11.Values.FirstOrDefault(v => v.Id == product.AnalyzeSku[j].PValueId);
                                // The value is replaced only when the value id matches and the
                                // attribute's Chinese name equals the current value, ignoring
                                // case. Otherwise a value edited by the seller is kept.
                                if (temp22 != null && string.Compare(temp22.Names.NameCn, product.AnalyzeSku[j].PValue, true) == 0)
                                {
                                    skuEntitys[j].PValue = temp22.Names.NameEn;
                                }
                            }
                            else
                            {
                                skuEntitys[j] = product.AnalyzeSku[j].Clone();
                            }
                        }
                        // Only products with at least one matched property are written, so
                        // unmatched products cause no store writes.
                        if (isNeedChanged)
                        {
                            string sku = AliOrderProduct.SkuSerialize(skuEntitys);
                            // The in-memory SKU string is updated only after the store reports
                            // success, which keeps memory and store in step.
                            if (_orderDAL.UpdateOrderProductForSku(datas[i].CurrentShop, product.ID, sku))
                            {
                                product.SKU = sku;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取订单优选物流信息对话框
        /// </summary>
        public void SelectedLogistics(List<AliOrder> orders)
        {
            // IsSelectedLogistics allows only one matching task at a time. A second call while one
            // runs only shows a wait message.
            if (this.IsSelectedLogistics == false)
            {
                // The orders are copied to an array and passed as the task argument, so later
                // changes to the caller's list do not reach the running task.
                this.selectedLogisticsTask = new GTATask("匹配优选物流", new Action<AliOrder[], GTATask>(this.SelectedLogisticsTask), true, false, new object[] { orders.ToArray() });
                TaskEngine.AddTask(this.selectedLogisticsTask);
                // The completion handler clears the flag, which allows a new matching run.
                this.selectedLogisticsTask.TaskCompleted += new RunWorkerCompletedEventHandler(selectedLogisticsTask_TaskCompleted);
                this.IsSelectedLogistics = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("正在优选物流中,请耐心等待");
            }
        }

        void selectedLogisticsTask_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsSelectedLogistics = false;
        }

        /// <summary>
        /// 获取订单优选物流信息任务
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="task"></param>
        private void SelectedLogisticsTask(AliOrder[] orders, GTATask task = null)
        {

            // Progress events from the shared QuickOnlineSubmitBLL instance are routed to this
            // task's message.
            QuickOnlineSubmitBLL.Current.OnSelectedLogisticsStatusChanged += new EventHandler(SelectedLogisticsTask_StatusChanged);

            // The matching itself is done by QuickOnlineSubmitBLL. Afterwards each order is
            // refreshed in memory with UpdateOrderForMemory.
            QuickOnlineSubmitBLL.Current.SelectedLogistics(orders.ToList(), true);

            foreach (AliOrder order in orders)
            {
                UpdateOrderForMemory(order);
            }
        }

        void SelectedLogisticsTask_StatusChanged(object sender, EventArgs e)
        {
            // The sender is expected to be an IMultitask. A sender of another type makes this cast
            // throw.
            IMultitask task = (IMultitask)sender;
            // With FinishCount 3 and Count 10 the message shows 3/10 after the task title. When
            // FinishCount equals Count, it shows the title with "完成".
            if (task.FinishCount == task.Count)
            {
                this.selectedLogisticsTask.Message = string.Format("{0}完成", task.Title);
            }
            else
            {
                this.selectedLogisticsTask.Message = string.Format("正在{2}……({0}/{1})", task.FinishCount, task.Count, task.Title);
            }
        }


        #region 清除优选物流信息
        /// <summary>
        /// 清除优选物流信息
        /// </summary>
        /// <param name="orders"></param>
        public void ClearProferredChannelInfo(AliOrder[] orders)
        {
            // Sets the waiting state. The message numbers orders from 1 as each order's preferred
            // information is cleared through QuickOnlineSubmitBLL.
            this.IsWaiting = true;
            int i = 0;
            foreach (var order in orders)
            {
                i++;
                this.WaitMessage = string.Format("正在清除第{0}个优选信息...", i);
                QuickOnlineSubmitBLL.Current.ClearProferredChannelInfo(order);
            }
        }
        #endregion

        #region 批量设置物流信息
        /// <summary>
        /// 批量设置物流信息
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="logistics"></param>
        public void SetChannelInfo(AliOrder[] orders, LogisticsManager logistics)
        {
            // Every packet of every order gets the same channel name and SeqId. Each order is then
            // saved on its own, and the wait message counts from 1.
            this.IsWaiting = true;
            int i = 0;
            foreach (var order in orders)
            {
                i++;
                this.WaitMessage = string.Format("正在保存第{0}个...", i);
                foreach (var packet in order.OrderPacketInfoList)
                {
                    packet.PreferredChannel = logistics.Name;
                    packet.PreferredChannelId = logistics.SeqId;
                }
                this.SavePreferredChannel(order);
            }
        }

        /// <summary>
        /// 保存订单对应的优选物流
        /// </summary>
        /// <param name="order"></param>
        public void SavePreferredChannel(AliOrder order)
        {
            // Writes the preferred channel of one order to the store of the order's own shop.
            this._orderDAL.UpdateOrderPreferredChannel(order.CurrentShop, new[] { order });
        }
        #endregion
        /// <summary>
        /// 申请发货
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        public List<SellerDeliveryModel> SubmitSendOut(AliOrder[] orders)
        {
            // Builds one SellerDeliveryModel for each packet of each order, so an order with three
            // packets yields three models.
            List<SellerDeliveryModel> list = new List<SellerDeliveryModel>();
            foreach (AliOrder order in orders)
            {
                foreach (OrderPacketInfo item in order.OrderPacketInfoList)
                {
                    list.Add(new SellerDeliveryModel(order, item));
                }
            }
            return list;
        }

        public List<SellerDeliveryModel> SubmitSendOut(params OrderPacketInfo[] orderPackets)
        {
            List<SellerDeliveryModel> list = new List<SellerDeliveryModel>();
            foreach (OrderPacketInfo packet in orderPackets)
            {
                // The owning order is taken from each packet's ShipOrder rather than passed in.
                list.Add(new SellerDeliveryModel(packet.ShipOrder, packet));
            }
            return list;
        }

        /// <summary>
        /// 正在发布运单
        /// </summary>
        private bool IsSendOff { get; set; }

        /// <summary>
        /// 反写申请发货的订单
        /// </summary>
        /// <param name="list"></param>
        public void UpdateOrderForSubmitSendOut(IList<AliOrder> list)
        {
            // An order is refreshed from online through GetOnlineOrder only when no packet matches
            // the predicate, that is, no packet has a contained order whose flag is false.
            foreach (AliOrder order in list)
            {
                if (!order.OrderPacketInfoList.Contains(p => p.ContainOrders.Contains(o => o.Value == false)))
                    GetOnlineOrder(order);
            }
        }

        public void SetOrderLocalStatus(List<AliOrder> submitAliOrders)
        {
            // Splits the submitted orders into two lists. Each non-empty list is then passed to
            // UpdateOrderOnlineState with its own online state.
            var succList = new List<AliOrder>();
            var failList = new List<AliOrder>();
            foreach (var order in submitAliOrders)
            {
                if (order.OrderPacketInfoList.Any(x => !x.IsSubmit || x.PacketOrderProductList.Any(p => !p.IsSubmitSuccess)))
                {
                    succList.Add(order);
                }
                else
                {
                    failList.Add(order);
                }
            }
            if (succList.Any())
            {
                UpdateOrderOnlineState(AliOrderState.WAIT_BUYER_ACCEPT_GOODS, succList.ToArray());
            }
            if (failList.Any())
            {
                UpdateOrderOnlineState(AliOrderState.SELLER_PART_SEND_GOODS, failList.ToArray());
            }
        }

        private void UpdateOrderOnlineState(AliOrderState aliOrderState, params AliOrder[] orders)
        {
            // The in-memory state is set on all orders before any store write, so it changes even
            // if a later write fails.
            foreach (var order in orders)
            {
                order.OrderState = aliOrderState;
            }
            // Groups the orders by shop, because the store is updated per shop with the order IDs.
            foreach (var item in orders.GroupBy(s => s.CurrentShop).ToDictionary(s => s.Key, s => s.ToArray()))
            {
                // The local state becomes WaitSend only for SELLER_PART_SEND_GOODS, and only when
                // that shop's store update succeeds.
                if (_orderDAL.UpdateOrderOnlineState(item.Key, aliOrderState, item.Value.Select(s => s.ID).ToArray()) && aliOrderState == AliOrderState.SELLER_PART_SEND_GOODS)
                {
                    SetLocalState(item.Value, AliOrderLocalState.WaitSend);
                }
            }
        }

        #region 获取物流包裹信息
        /// <summary>
        /// 获取物流包裹信息 线上
        /// </summary>
        /// <param name="orderList"></param>
        /// <returns>返回订单包裹及对应的物流信息集合</returns>
        public Dictionary<OrderPacketInfo, LogisticsInfo[]> GetLogisticsInfoForOnlie(AliOrder[] orderList, bool isRetrunAll, ref int successCount)
        {
            // successCount counts orders that got at least one logistics record and have a packet
            // list.
            successCount = 0;
            // Declared outside the try, so the finally block can pass along the delivery records
            // gathered so far, even when an exception stops the loop.
            Dictionary<OnlineShop, List<AliOnlineDelivery>> logisticsinfoTemp = new Dictionary<OnlineShop, List<AliOnlineDelivery>>();
            try
            {
                var results = new Dictionary<OrderPacketInfo, LogisticsInfo[]>();

                // Each shop is handled on its own: one batch query, then one store update of its
                // packets.
                foreach (var group in orderList.GroupBy(x => x.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray()))
                {
                    List<AliOnlineDelivery> deliveries = new List<AliOnlineDelivery>();

                    AliOrder[] orders = group.Value;

                    List<long> orderIds = new List<long>();
                    foreach (AliOrder order in orders)
                    {
                        // A merged order is looked up by its child order IDs, because the
                        // logistics records refer to the child orders.
                        if (order.MergeFlag)
                        {
                            orderIds.AddRange(order.ChildOrderIds);
                        }
                        else
                        {
                            orderIds.Add(order.OrderID);
                        }
                    }

                    List<LogisticsInfo> logisticInfoMemory = new List<LogisticsInfo>();
                    // The batch query runs only when IsEmptyAndGreaterThanZero returns true for
                    // the collected IDs.
                    if (LinqExtension.IsEmptyAndGreaterThanZero(orderIds))
                    {
                        logisticInfoMemory.AddRange(this._logisticsApi.BatchQuerylogisticsorderdetail(group.Key, orderIds));
                    }
                    var newPackets = new List<OrderPacketInfo>();
                    foreach (var order in orders)
                    {
                        List<LogisticsInfo> logisticList = new List<LogisticsInfo>();
                        // For a merged order, the records of all its child orders are gathered
                        // into one list.
                        if (order.MergeFlag)
                        {
                            foreach (AliOrder cOrder in order.ChildOrders)
                            {
                                IEnumerable<LogisticsInfo> logistics = logisticInfoMemory.Where(s => s != null && s.OrderId == cOrder.OrderID);
                                if (logistics != null && logistics.Count() > 0)
                                {
                                    logisticList.AddRange(logistics);
                                }

                            }
                        }
                        else
                        {
                            IEnumerable<LogisticsInfo> logistics = logisticInfoMemory.Where(s => s != null && s.OrderId == order.OrderID);
                            if (logistics != null && logistics.Count() > 0)
                            {
                                logisticList.AddRange(logistics);
                            }
                        }

                        if (logisticList.Count > 0 && order.OrderPacketInfoList != null)
                        {

                            successCount++;
                            // ids holds the tracking numbers already given to a packet of this
                            // order, so one record is never bound to two packets.
                            List<string> ids = new List<string>();
                            List<OrderPacketInfo> proPackets = GetPackets(order);

                            foreach (var packet in proPackets)
                            {
                                // Candidates are records whose order is contained in the packet or
                                // whose tracking number equals the packet's. Closed,
                                // warehouse-rejected and unknown records are excluded, as are
                                // numbers already used.
                                LogisticsInfo[] arry = logisticList.Where(l =>
                              (packet.ContainOrders.Keys.Contains(l.OrderId) || packet.TrackingNumber == l.TrackingNumber) && l.Status != LogisticsInfoStatus.order_closed && l.Status != LogisticsInfoStatus.warehouse_reject_goods && l.Status != LogisticsInfoStatus.unknown && !ids.Contains(l.TrackingNumber)).ToArray();
                                if (arry.Length > 0)
                                {

                                    LogisticsInfo logistics = null;

                                    // A saved online delivery for the package picks the exact
                                    // record by WarehouseOrderId. This is what decides among
                                    // several candidates.
                                    AliOnlineDelivery onlineDelivery = this.onlindDeliveryBLL.Read(order.CurrentShop, packet.PackageID);

                                    if (onlineDelivery != null)
                                    {
                                        //查看有没物流号跟已保存的匹配
                                        //#982 海外仓 之前发货时提交 顺丰快递的物流 后来改成顺丰挂号 然后本地已改 如果这时候在操作收货拦截 把物流号改回顺丰快递的单号了
                                        logistics = arry.FirstOrDefault(o => o.Id == onlineDelivery.WarehouseOrderId);

                                        // When the packet has a tracking number that matches the
                                        // Noline pattern and differs from the chosen record's
                                        // number, the old number is kept in OldTrackingNumber
                                        // before the packet is updated.
                                        if (logistics != null && !string.IsNullOrWhiteSpace(packet.TrackingNumber) && RegexHelper.IsMatch(RegexKinds.Noline, packet.TrackingNumber) && (logistics.TrackingNumber != packet.TrackingNumber))
                                        {
                                            packet.OldTrackingNumber = packet.TrackingNumber;
                                        }

                                    }
                                    else if (!string.IsNullOrWhiteSpace(packet.ThirdpartyLogistics) && packet.ThirdpartyLogistics != "线上发货" && packet.ThirdpartyLogistics != "速卖通-线上发货")
                                    {
                                        // Packets shipped through third-party logistics, rather
                                        // than the two online-shipping labels, are skipped. They
                                        // get no result entry.
                                        continue;
                                    }

                                    // Without a saved delivery, a record is chosen only if it is
                                    // the single candidate and the order has a single packet.
                                    if (onlineDelivery == null && arry.Length == 1 && proPackets.Count == 1)
                                    {
                                        logistics = arry[0];
                                    }
                                    bool flag = true;
                                    if (logistics != null)
                                    {
                                        ids.Add(logistics.TrackingNumber);
                                        // UpdatePackage applies the record to the packet and
                                        // returns the delivery record to save. The packet is then
                                        // queued for the store update.
                                        deliveries.Add(this.UpdatePackage(packet, logistics));
                                        newPackets.Add(packet);
                                    }
                                    else
                                    {
                                        // An unresolved packet is returned with all its
                                        // candidates. With one packet and two candidates, for
                                        // example, both records come back for the caller to choose
                                        // from.
                                        results.Add(packet, arry);
                                        flag = false;
                                    }

                                    // With isRetrunAll set, resolved packets are returned as well.
                                    // The flag stops a packet from being added twice, which would
                                    // make Dictionary.Add throw.
                                    if (isRetrunAll && flag)
                                    {
                                        results.Add(packet, arry);
                                    }
                                }
                            }
                        }
                    }

                    // Only packets that got a record are written, once per shop.
                    this._orderDAL.UpdatePackageInfos(group.Key, newPackets.ToArray(), false);
                    logisticsinfoTemp.Add(group.Key, deliveries);
                }

                return results;
            }
            catch (Exception ex)
            {
                // The error is shown to the user and then rethrown, so the caller still sees the
                // failure.
                UserInterfaceFactory.Message.ShowMessage(ex);
                throw;
            }
            finally
            {
                // Hands the delivery records gathered per shop to PackageInfoRecord through
                // ThreadProxy. This runs on success and on failure.
                JSON.GTA.Utilities.ThreadProxy.Execute(PackageInfoRecord, logisticsinfoTemp);
            }
        }
        #endregion
    }
}
