/*
 * Submits shipment notices for packaged orders to the AliExpress logistics API and then runs a
 * fixed chain of follow-up handlers. Delivery passes the incoming models through FilterManager,
 * groups them by ShipOrder into DeliveryModel units and hands these to a Multitask, whose
 * StatusChanged callback writes a progress percentage into the shared MSOrderBLL. For each model,
 * GetOrderSendType2 builds the request packets with getSubmitPack, getSubOrder and getIoss, and
 * each shipment call's outcome is written back onto the model's Message, DeliveryResult and packet
 * fields. When all work is done, InvokeAfterEvent fires the static handler chain set up in the
 * static constructor, and a success/failure count is shown to the user. The constructor is
 * private, so instances come only from CreateInstance, which caches one per MSOrderBLL.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL.Filters;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    /// <summary>
    /// SellerDeliver主要实现类
    /// 1、过滤出符合发货的数据List后交由Multitask按订单并发执行
    /// 2、调用API接口执行SellerDeliver实际逻辑
    /// </summary>
    public class DeliveryManager
    {
        /// <summary>
        /// Taken from LogisticsQmApi.Current in the constructor. All shipment and logistics-detail
        /// calls go through it.
        /// </summary>
        private readonly ILogisticsApi _logisticsApi;
        /// <summary>
        /// The MSOrderBLL this manager was created for. It is used for filtering, progress text,
        /// IOSS tax lookup and mark updates, and it is passed to every follow-up handler.
        /// </summary>
        private readonly MSOrderBLL _orderBLL;
        static DeliveryManager()
        {
            // Handlers of a multicast event run in the order they were added, so this sequence is
            // the run order after each Delivery. If one handler throws, the ones after it are
            // skipped, because InvokeAfterEvent catches the exception outside the whole
            // invocation.
            _excuteAfterEvent += new TagEvent().Invoke;
            _excuteAfterEvent += new SendMessageEvent().Invoke;
            _excuteAfterEvent += new SavePackEvent().Invoke;
            _excuteAfterEvent += new SaveOperationEvent().Invoke;
            _excuteAfterEvent += new SaveDeliveryInfoEvent().Invoke;
            _excuteAfterEvent += new UploadRecordEvent().Invoke;
            _excuteAfterEvent += new AsynAutoOrderInfoEvent().Invoke;
            _excuteAfterEvent += new RevocationDeliveryEvent().Invoke;
            _excuteAfterEvent += new UpdateOrderLocalStatusEvent().Invoke;
        }
        private DeliveryManager(MSOrderBLL orderBLL)
        {
            this._orderBLL = orderBLL;
            // Every instance shares the same current logistics API object.
            _logisticsApi = LogisticsQmApi.Current;
        }
        /// <summary>
        /// Cache of managers keyed by MSOrderBLL instance. Entries are added but never removed, so
        /// each cached manager lives as long as the type.
        /// </summary>
        private static readonly Dictionary<MSOrderBLL, DeliveryManager> keyValues = new Dictionary<MSOrderBLL, DeliveryManager>();
        /// <summary>
        /// 创建实例
        /// </summary>
        /// <param name="mSOrderBLL"></param>
        /// <returns></returns>
        public static DeliveryManager CreateInstance(MSOrderBLL mSOrderBLL)
        {
            // The lock makes lookup and insert one step, so concurrent callers with the same
            // MSOrderBLL get the same manager and never create two.
            lock (keyValues)
            {
                if (!keyValues.TryGetValue(mSOrderBLL, out DeliveryManager result))
                {
                    result = new DeliveryManager(mSOrderBLL);
                    keyValues[mSOrderBLL] = result;
                }
                return result;
            }
        }

        //执行后继事件
        private static event Action<List<SellerDeliveryModel>, DeliveryConfig, MSOrderBLL> _excuteAfterEvent;
        /// <summary>
        /// 执行步骤：
        /// 1、过滤Datas
        /// 2、按订单并发处理任务
        /// 3、调用API Delivery方法进行发货
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="config"></param>
        /// <param name="isSubmit"></param>
        public void Delivery(List<SellerDeliveryModel> orders, DeliveryConfig config, bool isSubmit = true)
        {
            //1）过滤
            var datas = FilterManager.FilterDatas(orders, config, _orderBLL);
            // Filtering always runs, but submission, the follow-up events and the summary message
            // happen only when auto-submit is configured or the caller passes isSubmit. Otherwise
            // the method ends with nothing sent.
            if (config.IsAutoSubmit || isSubmit)
            {
                //2、合单任务，根据速卖通发货规则，同一订单只允许同时发一个线程，避免重复发货问题。
                var orderModels = datas.GroupBy(s => s.ShipOrder).ToDictionary(d => d.Key, d => d.ToList());
                // One DeliveryModel per distinct ShipOrder, so every packet of the same order goes
                // through a single delegate call. This keeps one order from being submitted twice
                // at the same time.
                List<DeliveryModel> deliveryModels = new List<DeliveryModel>();
                foreach (var keyValuePair in orderModels)
                {
                    deliveryModels.Add(new DeliveryModel(keyValuePair.Key, keyValuePair.Value));
                }
                // The delegate's return value is always an empty list. Results are recorded by
                // changing the SellerDeliveryModel objects themselves, and the summary below reads
                // those same objects from datas.
                using (Multitask<DeliveryModel, List<SellerDeliveryModel>> messageTask
                    = new Multitask<DeliveryModel, List< SellerDeliveryModel>>(5, deliveryModels.ToArray(), data =>
                    {
                        //3-1)调用API 发货
                        foreach (var deliveryModel in data.DeliveryModels)
                        {
                            // A model that already has a Message, for example one set by
                            // filtering, is skipped and gets no API call.
                            if (string.IsNullOrWhiteSpace(deliveryModel.Message))
                            {
                                // GetOrderSendType2 may itself set Message and DeliveryResult to
                                // failure, yet still return packets for other child orders. Every
                                // returned packet is submitted.
                                foreach (var item in GetOrderSendType2(deliveryModel))
                                {
                                    try
                                    {
                                        // Counts retries after a tracking-number error. Because
                                        // the retry branch checks for zero and then increments,
                                        // the re-lookup happens at most once per packet item.
                                        int repeatCount = 0;
                                        bool retry;
                                        do
                                        {
                                            retry = false;
                                            // One API call per OrderPacketSendInfo, with at most
                                            // 20 sub-orders each, because getSubOrder splits them
                                            // at that size.
                                            SellershipmentResponse shipResult = _logisticsApi.AliexpressLogisticsOrderShipment(data.AliOrder.CurrentShop, item);
                                            // A call counts as accepted only when Success is true
                                            // and ErrorMessage is blank. Anything else goes to the
                                            // failure branch.
                                            if (shipResult.Success && string.IsNullOrWhiteSpace(shipResult.ErrorMessage))
                                            {
                                                bool tureSubmit = true;
                                                //产品赋值成功
                                                foreach (var product in deliveryModel.OrderPacket.PacketOrderProductList)
                                                {
                                                    // Marks as submitted the packet's products that
                                                    // belong to this item's order and whose OrderSortId
                                                    // matches one of the sub-order indexes that were
                                                    // sent.
                                                    if (product.OrderID == item.OrderId && item.OrderSubs.Contains(s => s.OrderSubIndex == product.Product.OrderSortId))
                                                    {
                                                        product.IsSubmitSuccess = true;
                                                    }
                                                }
                                                // A packet's old error text is cleared on success
                                                // only for a non-merged order that has not already
                                                // failed in this run. Merged orders keep the texts
                                                // gathered from other children.
                                                if (!deliveryModel.OrderPacket.ShipOrder.MergeFlag && deliveryModel.DeliveryResult != DelivertyStatus.DelivertyFail)
                                                {
                                                    deliveryModel.OrderPacket.ErrorMessage = string.Empty; //提交成功，发货错误原因置空
                                                }

                                                //1 获取订单中具体的产品信息
                                                if (shipResult.SubOrders != null && shipResult.SubOrders.Any())
                                                {
                                                    foreach (var subItem in shipResult.SubOrders)
                                                    {
                                                        var product = deliveryModel.OrderPacket.PacketOrderProductList.FirstOrDefault(s => s.OrderID == shipResult.OrderId && s.Product.OrderSortId == subItem.SubTradeOrderIndex);
                                                        if (product != null)
                                                        {
                                                            if (string.IsNullOrWhiteSpace(subItem.ErrorMsg))
                                                            {
                                                                product.IsSubmitSuccess = true;
                                                            }
                                                            else
                                                            {
                                                                tureSubmit = false;
                                                                deliveryModel.OrderPacket.ErrorMessage += subItem.ErrorMsg;
                                                            }
                                                        }
                                                    }
                                                }

                                                // 修改操作结果状态
                                                if (tureSubmit == true)
                                                {
                                                    //包裹的订单号
                                                    deliveryModel.OrderPacket.SubmitSuccessOrders += OrderPacketInfo.GetFormatedSuccessOrder(shipResult.OrderId);
                                                    // Success never overwrites an earlier failure. If
                                                    // one packet of a ShipOrder failed, the model stays
                                                    // DelivertyFail even after later packets succeed.
                                                    deliveryModel.OrderPacket.IsSubmit = true;
                                                    if (deliveryModel.DeliveryResult != DelivertyStatus.DelivertyFail)
                                                    {
                                                        deliveryModel.DeliveryResult = DelivertyStatus.DelivertySuccess;
                                                    }

                                                    // 如果存在失败的则要标记失败
                                                }
                                                else
                                                {
                                                    // At least one sub-order was rejected. Products
                                                    // already marked submitted above stay marked.
                                                    deliveryModel.DeliveryResult = DelivertyStatus.DelivertyFail;
                                                }
                                            }
                                            else
                                            {
                                                // Only this exact error text, and only on the first
                                                // attempt, leads to a check of whether the tracking
                                                // number was changed on the platform side.
                                                if (shipResult.ErrorMessage == "物流运单号不存在" && repeatCount ==0)
                                                {
                                                    repeatCount++;
                                                    // Reads the stored online delivery record for this
                                                    // shop and package. The retry goes ahead only if its
                                                    // tracking number equals the one just sent.
                                                    var onlineDelivery = new OnlineDeliveryBLL().Read(data.AliOrder.CurrentShop, item.PackageId);
                                                    if (onlineDelivery != null && onlineDelivery.IntlTrackingNumber == item.LogisticsTracking)
                                                    {
                                                        //运单号是被Erp修改的
                                                        var orderDeleviery = _logisticsApi.BatchQuerylogisticsorderdetail(data.AliOrder.CurrentShop, new List<long> { item.OrderId });
                                                        // Finds, among the platform's logistics orders for
                                                        // this order, the warehouse order recorded in the
                                                        // online delivery record, and takes its tracking
                                                        // number.
                                                        var delivery = orderDeleviery.FirstOrDefault(s => s.Id == onlineDelivery.WarehouseOrderId);
                                                        if (delivery != null && item.LogisticsTracking != delivery.TrackingNumber)
                                                        {
                                                            // Both the request item and the packet take the
                                                            // platform's tracking number, so the retry sends it
                                                            // and later steps store it.
                                                            item.LogisticsTracking = delivery.TrackingNumber;
                                                            deliveryModel.OrderPacket.TrackingNumber = delivery.TrackingNumber;
                                                            retry = true;
                                                            // continue in a do-while jumps to the while (retry)
                                                            // test. Since retry is now true, the shipment call
                                                            // repeats with the new number.
                                                            continue;
                                                        }
                                                    }
                                                }

                                                string errorMessage = shipResult.ErrorMessage;
                                                // For merged orders the message is prefixed with the
                                                // child order id, so the user can tell which child
                                                // failed. The text replaces, and does not append to,
                                                // any earlier packet error.
                                                if (deliveryModel.ShipOrder.MergeFlag)
                                                {
                                                    errorMessage = string.Format("订单号：{0} 失败原因：{1}；", shipResult.OrderId, errorMessage);
                                                }
                                                deliveryModel.OrderPacket.ErrorMessage = errorMessage;
                                                deliveryModel.Message = errorMessage;
                                                deliveryModel.DeliveryResult = DelivertyStatus.DelivertyFail;
                                            }
                                        } while (retry);
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception on one item records the failure and moves
                                        // on to the next item of the same model. Other models are
                                        // not affected.
                                        deliveryModel.OrderPacket.ErrorMessage = ex.Message;
                                        deliveryModel.Message = ex.Message;
                                        deliveryModel.DeliveryResult = DelivertyStatus.DelivertyFail;
                                    }
                                }
                            }
                        }
                        return new List<SellerDeliveryModel>();
                    }))
                {
                    messageTask.StatusChanged += MessagTask_StatusChanged;
                    // Blocks until every DeliveryModel has been processed, so the follow-up events
                    // below see the final state of all models.
                    messageTask.WaitAll();
                }

                //6、判断并执行后续事件
                InvokeAfterEvent(config, datas, _orderBLL);
                // Any entry with a Message counts as failed. Example: 10 filtered entries, 3 with
                // messages, gives success 7, fail 3, shown through ShowErrorMessage. With no
                // failures, ShowMessage is used instead.
                if (datas?.Where(s => !string.IsNullOrWhiteSpace(s.Message)).Count() > 0)
                {
                    UserInterfaceFactory.Message.ShowErrorMessage(string.Format("包裹提交完成，成功{0}个，失败{1}个", datas?.Where(s => string.IsNullOrWhiteSpace(s.Message)).Count(), datas?.Where(s => !string.IsNullOrWhiteSpace(s.Message)).Count()));
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(string.Format("包裹提交完成，成功{0}个，失败{1}个", datas?.Where(s => string.IsNullOrWhiteSpace(s.Message)).Count(), datas?.Where(s => !string.IsNullOrWhiteSpace(s.Message)).Count()));
                }
            }                         
        }

        /// <summary>
        /// Called on each Multitask status change. It writes the finished percentage into the
        /// shared WaitMessage.
        /// </summary>
        private void MessagTask_StatusChanged(object sender, EventArgs e)
        {
            var task = sender as Multitask<DeliveryModel, List<SellerDeliveryModel>>;
            // Multiplies before dividing as a double and rounds to two places. Example:
            // FinishCount 3 of Count 7 gives 300 / 7.0 = 42.857…, shown as 42.86%.
            this._orderBLL.WaitMessage = string.Format("填写发货 {0}%....", Math.Round((task.FinishCount * 100) / (double)task.Count, 2));
        }

        /// <summary>
        /// 获取待提交的包裹
        /// </summary>
        /// <param name="deliveryModel"></param>
        /// <returns></returns>
        private List<OrderPacketSendInfo> GetOrderSendType2(SellerDeliveryModel deliveryModel)
        {
            // 1 识别是否是单个订单，0、过滤下已发货的产品
            OrderPacketInfo pkinfo = deliveryModel.OrderPacket;

            // Collects the packets to submit. getSubOrder adds every full packet with 20
            // sub-orders, and the callers below add the last partly filled one.
            List<OrderPacketSendInfo> orderPacketSends = new List<OrderPacketSendInfo>();
            //2）拿到所有的产品，过滤orderids > 0 (表示合单的产品)
            IList<PacketOrderProduct> products = new List<PacketOrderProduct>();
            // Only products with OrderSortId above zero are considered. The rest are never
            // submitted and do not count toward the "all submitted" check.
            foreach (var item in pkinfo.PacketOrderProductList)
            {
                if (item.Product.OrderSortId > 0)
                {
                    products.Add(item);
                }
            }

            // Holds the ship order only in the branch where nothing is left to submit. It is the
            // list handed to OrderAddOrRemoveMark at the end.
            List<AliOrder> hasExist = new List<AliOrder>();

            //物流追踪网址
            var trackSite = string.IsNullOrWhiteSpace(pkinfo.TrackingWebsite) ? pkinfo.Logistics.TrackingWebSite : pkinfo.TrackingWebsite;

            // The filtered model's ship order. It is used for the non-merged state check and as
            // the order in each request packet.
            var theorder = deliveryModel.ShipOrder;
            //2、获取包裹中没有提交的产品数
            if (products.Where(s => !s.IsSubmitSuccess).Count() <= 0)
            {
                //A）全部提交成功
                //将前面过滤出来的加入
                hasExist.Add(theorder);

                AliOrder currentOrder = hasExist.First();

                // An order carrying the mark with SeqId 7 counts as delivered. Without that mark,
                // the order is treated as already submitted and reported as a failure.
                if (currentOrder?.Marks?.Contains(m => m.SeqId == 7) == true)
                {
                    deliveryModel.DeliveryResult = DelivertyStatus.DelivertySuccess;
                }
                else
                {
                    deliveryModel.Message = "温馨提示：已经提交发货的订单不可以再次提交，请检查是否已经提交过，若需要修改发货信息，请用修改发货通知提交！";
                    deliveryModel.DeliveryResult = DelivertyStatus.DelivertyFail;
                }
            }
            else
            {
                //B）只提交已经支付订单的成功的产品，且是未提交成功信息
                //2、acb)标记具体提交成功的产品
                if (pkinfo.ShipOrder.MergeFlag)
                {
                    #region 合单处理
                    //合单处理
                    foreach (var order in pkinfo.ShipOrder.ChildOrders)
                    {
                        // Because && binds tighter than ||, a child order in
                        // SELLER_PART_SEND_GOODS passes by its state alone. A child in
                        // WAIT_BUYER_ACCEPT_GOODS passes only when NewOrderOnlineState is null,
                        // WAIT_SELLER_SEND_GOODS or SELLER_PART_SEND_GOODS.
                        if (order.OrderState == AliOrderState.SELLER_PART_SEND_GOODS || order.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS
                            && (order.NewOrderOnlineState == null || order.NewOrderOnlineState == AliOrderState.WAIT_SELLER_SEND_GOODS || order.NewOrderOnlineState == AliOrderState.SELLER_PART_SEND_GOODS))
                        {
                            #region 如果未提交的产品数大于0
                            // Only this child's unsubmitted products go into its packets, so each
                            // child order gets its own request packets.
                            var orderProducts = products.Where(s => !s.IsSubmitSuccess && s.OrderID == order.OrderID);

                            if (orderProducts.IsEmptyAndGreaterThanZero())
                            {
                                OrderPacketSendInfo submitPacket = getSubmitPack(pkinfo, trackSite, order);

                                foreach (var item in orderProducts)
                                {
                                    // Merged children always send each product as SendType.All,
                                    // unlike the non-merged branch, which checks other packets
                                    // first.
                                    OrderSubList sub = new OrderSubList { OrderSubIndex = item.Product.OrderSortId, SendType = SendType.All, Shipments = new List<ShipmentResultList> { new ShipmentResultList { LogisticsNo = pkinfo.TrackingNumber, ServiceName = pkinfo.Logistics.ServiceName, TrackingWebSite = pkinfo.TrackingWebsite } } };
                                    ApiHelper.Logger.Info(string.Format("合并订单发货；订单号：{0};包裹号：{1};产品序号：{2},发货状态：全部发货；", order.OrderID, pkinfo.PackageCode, item.Product.OrderSortId));
                                    submitPacket = this.getSubOrder(pkinfo, orderPacketSends, trackSite, order, submitPacket, sub);
                                }
                                orderPacketSends.Add(submitPacket);
                            }
                            // Skips the failure block below. That block runs only for children
                            // that fail the state test. Later children are still processed, and
                            // the last failing child's message is the one kept.
                            continue;
                            #endregion
                        }
                        // For these two states the online state is shown instead, since that is
                        // what made the test fail.
                        string errorMsg = DisplayHelper.GetDisplayName(order.OrderState);
                        if (order.OrderState == AliOrderState.SELLER_PART_SEND_GOODS || order.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                        {
                            errorMsg = DisplayHelper.GetDisplayName(order.NewOrderOnlineState);
                        }
                        deliveryModel.Message = string.Format(RSBll.TheStateCannotSellShipment, order.OrderID, errorMsg);
                        deliveryModel.DeliveryResult = DelivertyStatus.DelivertyFail;
                    }
                    #endregion
                }
                else
                {
                    //非合单处理
                    if (theorder.OrderState == AliOrderState.SELLER_PART_SEND_GOODS || theorder.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS && (theorder.NewOrderOnlineState == null || theorder.NewOrderOnlineState == AliOrderState.WAIT_SELLER_SEND_GOODS || theorder.NewOrderOnlineState == AliOrderState.SELLER_PART_SEND_GOODS))
                    {
                        // Every eligible product not yet submitted goes into this order's packets.
                        var otherOrders = products.Where(s => !s.IsSubmitSuccess);

                        OrderPacketSendInfo submitPacket = getSubmitPack(pkinfo, trackSite, theorder);

                        // The other packets of the same ship order. They decide whether a product
                        // is sent in full or in part.
                        var otherPackets = pkinfo.ShipOrder.OrderPacketInfoList.Where(p => p.PackageCode != pkinfo.PackageCode);

                        foreach (var item in otherOrders)
                        {
                            OrderSubList sub = new OrderSubList
                            {
                                OrderSubIndex = item.Product.OrderSortId,

                                Shipments = new List<ShipmentResultList> { new ShipmentResultList { LogisticsNo = pkinfo.TrackingNumber, ServiceName = pkinfo.Logistics.ServiceName, TrackingWebSite = pkinfo.TrackingWebsite } },
                            };
                            IEnumerable<OrderPacketInfo> notSubmitOrders = null;
                            if (otherPackets.IsEmptyAndGreaterThanZero())
                            {
                                // Looks for other packets that still hold an unsubmitted product
                                // with the same OrderSortId. Example: product 2 split across
                                // packets A and B. Submitting A while B's share is unsubmitted
                                // sends product 2 as Part.
                                notSubmitOrders = otherPackets.Where(s => s.PacketOrderProductList.Contains(p => !p.IsSubmitSuccess && p.Product.OrderSortId == item.Product.OrderSortId));
                            }

                            if (notSubmitOrders.IsEmptyAndGreaterThanZero() && notSubmitOrders.Count() > 0)
                            {
                                sub.SendType = SendType.Part;
                                ApiHelper.Logger.Info(string.Format("订单号：{0};包裹号：{1};产品序号：{2},发货状态：部分发货；原因：包裹({3})中有未提交的产品",
                                    theorder.OrderID, pkinfo.PackageCode, item.Product.OrderSortId, string.Join("、", notSubmitOrders.Select(s => s.PackageCode))));
                            }
                            else
                            {
                                // No other packet still holds this product, so it goes as
                                // SendType.All.
                                sub.SendType = SendType.All;
                                ApiHelper.Logger.Info(string.Format("订单号：{0};包裹号：{1};产品序号：{2},发货状态：全部发货；",
                                    theorder.OrderID, pkinfo.PackageCode, item.Product.OrderSortId));
                            }
                            submitPacket = this.getSubOrder(pkinfo, orderPacketSends, trackSite, theorder, submitPacket, sub);
                        }
                        orderPacketSends.Add(submitPacket);
                    }
                    else
                    {
                        // The order is in a state that cannot be shipped. No packet is built, and
                        // the model is marked failed with the state shown in the message.
                        string errorMsg = DisplayHelper.GetDisplayName(theorder.OrderState);
                        if (theorder.OrderState == AliOrderState.SELLER_PART_SEND_GOODS || theorder.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                        {
                            errorMsg = DisplayHelper.GetDisplayName(theorder.NewOrderOnlineState);
                        }
                        deliveryModel.Message = string.Format(RSBll.TheStateCannotSellShipment, theorder.OrderID, errorMsg);
                        deliveryModel.DeliveryResult = DelivertyStatus.DelivertyFail;
                    }
                }
            }

            // Applies the mark with SeqId 7 to the contents of hasExist. The list is non-empty
            // only in the all-submitted branch, so every other path passes an empty list.
            var memberMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 7);
            _orderBLL.OrderAddOrRemoveMark(false, hasExist, memberMark);
            return orderPacketSends;
        }
        /// <summary>
        /// 填充subOrders订单具体信息
        /// </summary>
        /// <param name="pkinfo"></param>
        /// <param name="orderPacketSends"></param>
        /// <param name="trackSite"></param>
        /// <param name="theorder"></param>
        /// <param name="submitPacket"></param>
        /// <param name="sub"></param>
        /// <returns></returns>
        private OrderPacketSendInfo getSubOrder(OrderPacketInfo pkinfo, List<OrderPacketSendInfo> orderPacketSends, string trackSite, AliOrder theorder, OrderPacketSendInfo submitPacket, OrderSubList sub)
        {
            //aliexpress 每20个子订单为一个包裹提交
            if (submitPacket.OrderSubs.Count == 20)
            {
                orderPacketSends.Add(submitPacket);
                submitPacket = getSubmitPack(pkinfo, trackSite, theorder);
            }
            submitPacket.OrderSubs.Add(sub);
            return submitPacket;
        }
        /// <summary>
        /// 创建包裹发货子订单
        /// </summary>
        /// <param name="pkinfo"></param>
        /// <param name="trackSite"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        private OrderPacketSendInfo getSubmitPack(OrderPacketInfo pkinfo, string trackSite, AliOrder order)
        {
            // Copies the packet's logistics data into a new request with an empty sub-order list.
            // ActualCarrier falls back to LogisticsCarrier when blank, and trackSite already has
            // the packet site or the logistics site.
            return new OrderPacketSendInfo(order, pkinfo.PackageID, pkinfo.PackageCode)
            {
                LogisticsServiceName = pkinfo.Logistics.ServiceName,
                TrackSite = trackSite,
                LogisticsTracking = pkinfo.TrackingNumber,
                Memo = pkinfo.Memo,
                ActualCarrier = string.IsNullOrWhiteSpace(pkinfo.ActualCarrier) ? pkinfo.LogisticsCarrier : pkinfo.ActualCarrier,
                Ioss = getIoss(order),
                OrderSubs = new List<OrderSubList>(),
            };
        }

        /// <summary>
        /// Returns an IOSS tax value only for orders with the mark SeqId 268362 whose shop has an
        /// entry in IossTaxs. A blank entry is replaced by GetTax. Without the mark, the result is
        /// an empty string.
        /// </summary>
        private string getIoss(AliOrder theorder)
        {
            string iossTax = string.Empty;
            if (theorder.Marks.IsEmptyAndGreaterThanZero())
            {                
                // When the mark is present but the shop has no entry, TryGetValue sets iossTax to
                // null, so null is returned in that case, not an empty string.
                if (theorder.Marks.Contains(o => o.SeqId == 268362) && _orderBLL.IossTaxs.TryGetValue(theorder.CurrentShop, out iossTax))
                {                
                    if (string.IsNullOrWhiteSpace(iossTax))
                    {
                        iossTax = _orderBLL.GetTax(theorder.CurrentShop);
                    }
                }
            }
            return iossTax;
        }

        #region 执行后继事件

        /// <summary>
        /// 异步执行后继事件并等待完成
        /// </summary>
        /// <param name="config"></param>
        /// <param name="datas"></param>
        /// <param name="orderBLL"></param>
        /// <returns></returns>
        private static bool InvokeAfterEvent( DeliveryConfig config, List<SellerDeliveryModel> datas, MSOrderBLL orderBLL)
        {
            // Runs the whole handler chain on one task. An exception from any handler is caught
            // and discarded, so Delivery goes on to show its summary either way.
            var task = Task.Factory.StartNew(() =>
            {
                try
                {
                    _excuteAfterEvent?.Invoke(datas, config, orderBLL);
                }
                catch (Exception)
                {
                }
                return true;
            });
            // Reading task.Result blocks until the handlers finish. The task always returns true,
            // so the loop body never runs and the method returns only after the chain completes.
            while (!task.Result)
            {
            }
            return true;
        }
        #endregion
    }
}
