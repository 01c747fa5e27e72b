/*
 * Looks up orders locally or through the order API, applies order data that comes back from the
 * server to the in-memory order, and changes or removes products on an order while keeping its
 * packet records in step. ProcessFormServerData resolves each requested ID through
 * FindChildOrderForAnyplace, which falls back to GetOrderForLocalOrOnline and then
 * GetOrderForOnline. It then splits or merges orders so the in-memory grouping matches the
 * requested ID set, and applies local state, marks and local remark in that order.
 * CreateToServerData builds the outgoing OrderCustom records. RemoveOrderProduct and
 * UpdateOrderProduct edit the in-memory arrays first and then persist them through _orderDAL; when
 * the DAL reports failure or an exception is thrown, they write the whole order back with
 * SetOrderInfo.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Exceptions;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Queries only the given shop when one is passed; otherwise tries each authorized shop and
        /// stops at the first one that returns the order. Throws NotGetTheOrderException when
        /// nothing is found. Orders waiting for the buyer to accept goods get their rules loaded
        /// first. The result is passed through EnsureLocalForSync with isMemory.
        /// </summary>
        public AliOrder GetOrderForOnline(long orderId, bool isMemory, OnlineShop shop = null)
        {
            AliOrder order = null;

            if (shop != null)
            {
                int totalRecord = 1;
                // Only the first element of the returned sequence is used; totalRecord is
                // overwritten by the out parameter.
                var orders = _orderApi.GetOrders(shop, new long[] { orderId }, null, out totalRecord, 1, null, null, false, false, false);
                if (orders.Any())
                {
                    order = orders.First();
                }
            }
            else
            {
                // Exceptions from one shop are swallowed, so a failing or unreachable shop does
                // not stop the search of the remaining ones. In the single-shop branch above, by
                // contrast, an API exception propagates to the caller.
                foreach (var aliShop in Shops.Where(s=>s.Authrized))
                {
                    try
                    {
                        int totalRecord = 1;
                        var orders = _orderApi.GetOrders(aliShop, new long[] { orderId }, null, out totalRecord, 1, null, null, false, false, false);
                        if (orders.Any())
                        {
                            order = orders.First();
                        }
                        if (order != null) { break; }
                    }
                    catch { }
                }
            }

            // Reached with null when no shop returned the order or every query failed.
            if (order == null)
                throw new NotGetTheOrderException(orderId);

            if (order.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
            {
                GetAliOrderRules(new AliOrder[] { order });
            }



            return EnsureLocalForSync(order, isMemory);
        }

        /// <summary>
        /// Prefers the local copy and refreshes it in memory. Otherwise it fetches online with
        /// isMemory set to true and runs SelectedLogistics for orders waiting for the buyer to
        /// accept goods. A NotGetTheOrderException from the online lookup propagates.
        /// </summary>
        public AliOrder GetOrderForLocalOrOnline(long orderId)
        {
            var order = GetOrderForLocal(orderId);

            if (order == null)
            {
                order = GetOrderForOnline(orderId, true);
                if (order.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                {
                    SelectedLogistics(new List<AliOrder>() { order });
                }
                return order;
            }
            else
            {
                UpdateOrderForMemory(order);
                return order;
            }
        }


        /// <summary>
        /// Returns the unmerged order for the ID, or null. If the fallback lookup yields a merged
        /// order, the child with the matching ID is returned instead, and that is null when no
        /// child matches. Any exception during the fallback is turned into null, so callers treat
        /// an unreachable order as absent.
        /// </summary>
        AliOrder FindChildOrderForAnyplace(long orderId)
        {
            var order = FindNotMergeOrder(orderId);
            if (order == null)
            {
                try
                {
                    order = GetOrderForLocalOrOnline(orderId);

                    if (order != null && order.MergeFlag)
                    {
                        return order.ChildOrders.FirstOrDefault(c => c.OrderID == orderId);
                    }

                    return order;
                }
                catch { return null; }

            }
            return order;
        }

        /// <summary>
        /// Does nothing unless custom carries at least one order ID.
        /// </summary>
        void ProcessFormServerData(OrderCustom custom)
        {
            if (custom != null && custom.OrderIds != null && custom.OrderIds.Length > 0)
            {
                AliOrder newOrder;
                if (custom.OrderIds.Length == 1)
                {
                    // A single ID that sits inside a merged order is split out of its parent, so
                    // the order stands alone before server data is applied.
                    newOrder = FindChildOrderForAnyplace(custom.OrderIds[0]);

                    if (newOrder != null && newOrder.OwnOrder != null)
                    {
                        Split(newOrder.CurrentShop, newOrder.OwnOrder);
                    }
                }
                else
                {
                    List<AliOrder> orders = new List<AliOrder>();
                    // Pending IDs are worked off a copy, so custom.OrderIds stays intact for the
                    // subset test below.
                    List<long> cloneOrderIds = new List<long>(custom.OrderIds);

                    // Each pass resolves the first pending ID and removes it and its related IDs
                    // from the list.
                    while (cloneOrderIds.Count > 0)
                    {
                        var orderId = cloneOrderIds.First();
                        var tmpOrder = FindChildOrderForAnyplace(orderId);

                        if (tmpOrder != null)
                        {
                            if (tmpOrder.OwnOrder != null && tmpOrder.OwnOrder.ChildOrders != null && tmpOrder.OwnOrder.ChildOrders.Length > 0)
                            {
                                // Finds which children of the current parent are also in the
                                // request. If they cover every child, the existing merge already
                                // matches and the child is collected. Otherwise the parent is
                                // split. Either way those IDs need no further lookup.
                                var orderSubSet = tmpOrder.OwnOrder.ChildOrders.Where(tmp => tmp.OrderID > 0 && custom.OrderIds.Contains(tmp.OrderID)).ToArray();

                                if (orderSubSet.Length == tmpOrder.OwnOrder.ChildOrders.Length)
                                {
                                    orders.Add(tmpOrder);
                                }
                                else
                                {
                                    Split(tmpOrder.CurrentShop, tmpOrder.OwnOrder);
                                }

                                foreach (var subOrder in orderSubSet)
                                {
                                    cloneOrderIds.Remove(subOrder.OrderID);
                                }
                            }
                            else
                            {
                                orders.Add(tmpOrder);
                            }
                        }

                        // Also removes the child IDs of the first collected order, so merged
                        // members already handled are not resolved again.
                        foreach (var childOrderId in orders.First().ChildOrderIds)
                        {
                            cloneOrderIds.Remove(childOrderId);
                        }

                        // Removes the ID itself even when it could not be resolved, so the loop
                        // always makes progress.
                        cloneOrderIds.Remove(orderId);
                    }

                    // One collected order is used as is. Several are merged into one, and none
                    // leaves nothing to update.
                    if (orders.Count == 1)
                    {
                        newOrder = orders[0];
                    }
                    else if (orders.Count > 1)
                    {
                        // The reference order is chosen before merging: the first child if
                        // orders[0] is merged, otherwise orders[0]. newOrder is then read from its
                        // OwnOrder after Merger runs. For example, IDs {A,B,C} with A and B
                        // forming merged M and C standalone give orders [A, C], and the result is
                        // A's new parent.
                        AliOrder tmpOrder;

                        if (orders[0].MergeFlag)
                        {
                            tmpOrder = orders[0].ChildOrders.First();
                        }
                        else
                        {
                            tmpOrder = orders[0];
                        }

                        Merger(orders.FirstOrDefault().CurrentShop, orders.ToArray());
                        newOrder = tmpOrder.OwnOrder;
                    }
                    else
                    {
                        newOrder = null;
                    }
                }

                if (newOrder != null)
                {
                    //因为订单详情的服务器数据是批量获取回来的，可能根本就不属于当前请求，但属于另一个请求，所以在这里先将内存中订单都移除，主要因为明细单位老问题，这样做
                    RemoveOrderForMemory(newOrder);
                    // Server values are applied in a fixed order: local state, then marks, then
                    // local remark. The order is then put back into memory.
                    ProcessFromServerDataByLocalStatus(custom, ref newOrder);
                    ProcessFromServerDataByMark(custom, ref newOrder);
                    ProcessFromServerDataByLocalRemark(custom, ref newOrder);
                    UpdateOrderForMemory(newOrder);
                }
            }
        }

        /// <summary>
        /// Writes the server remark only when it is non-empty and differs from the order's remark,
        /// so an empty server remark never clears a local one. Only the DAL is updated here.
        /// </summary>
        void ProcessFromServerDataByLocalRemark(OrderCustom custom, ref AliOrder newOrder)
        {
            if (!string.IsNullOrEmpty(custom.LocalRemark) && custom.LocalRemark != newOrder.LocalRemark)
            {
                _orderDAL.UpdateLocalRemark(newOrder.CurrentShop, newOrder, custom.LocalRemark);
            }
        }

        /// <summary>
        /// Merges server marks into a copy of the order's marks. Existing marks that are absent
        /// from the server list are kept. A null MarkList leaves the marks untouched.
        /// </summary>
        void ProcessFromServerDataByMark(OrderCustom custom, ref AliOrder source)
        {
            if (custom.MarkList != null)
            {
                List<MemberMark> marks;
                if (source.Marks != null)
                {
                    marks = new List<MemberMark>(source.Marks);
                }
                else
                {
                    marks = new List<MemberMark>();
                }

                bool isCustomHadMark = false;
                foreach (var item in custom.MarkList)
                {
                    if (!string.IsNullOrWhiteSpace(item.ShortName))
                    {
                        // Matches by short name using string.Compare, which is culture-sensitive
                        // and case-sensitive.
                        var newMark = marks.FirstOrDefault(o => string.Compare(item.ShortName, o.ShortTitle) == 0);
                        if (newMark == null)
                        {
                            // Unknown marks are looked up or created through MarkBLL by sending
                            // the call to the application's synchronization context. The mark time
                            // comes from the server.
                            newMark = AppContext.asyncOperation.SynchronizationContext.Send(MarkBLL.Instance.FindOrAdd, item.ShortName);

                            if (newMark != null)
                                newMark.MarkDateTime = item.MarkTime;

                            marks.Add(newMark);
                            isCustomHadMark = true;
                        }
                        else
                        {
                            // A mark that is already present only has its time updated in place.
                            // That alone does not set isCustomHadMark, so it is not persisted
                            // here.
                            if (newMark.MarkDateTime != item.MarkTime)
                            {
                                newMark.MarkDateTime = item.MarkTime;
                            }
                        }
                    }
                }

                // Marks are saved and the collection is replaced only when at least one new mark
                // was appended. SetMark is keyed by the order's ID.
                if (isCustomHadMark)
                {
                    var pars = new Dictionary<long, IList<MemberMark>>();
                    pars.Add(source.ID, marks);

                    _orderDAL.SetMark(source.CurrentShop, pars);
                    source.Marks = new MarkCollection(marks);
                }
            }
        }

        /// <summary>
        /// Server LocalStatus is a byte cast to AliOrderLocalState, the reverse of the cast in
        /// CreateToServerData. Memory is updated only if SetLocalState reports success.
        /// </summary>
        void ProcessFromServerDataByLocalStatus(OrderCustom custom, ref AliOrder newOrder)
        {
            var localState = (AliOrderLocalState)custom.LocalStatus;

            if (newOrder.LocalState != localState)
            {
                if (_orderDAL.SetLocalState(newOrder.CurrentShop, newOrder, localState))
                {
                    newOrder.LocalState = localState;
                }
            }
        }

        /// <summary>
        /// Builds one OrderCustom per order at the same index. Merged orders carry all their child
        /// IDs and others carry their own ID, together with local state, remark and marks as short
        /// title plus time. ProcessFormServerData applies this same shape when it comes back.
        /// </summary>
        OrderCustom[] CreateToServerData(AliOrder[] orders)
        {
            OrderCustom[] cystoms = new OrderCustom[orders.Length];
            for (int i = 0; i < orders.Length; i++)
            {
                if (orders[i].MergeFlag)
                {
                    cystoms[i] = new OrderCustom(orders[i].ChildOrders.Select(tmp => tmp.OrderID).ToArray());
                }
                else
                {
                    cystoms[i] = new OrderCustom(new long[] { orders[i].OrderID });
                }

                cystoms[i].LocalStatus = (byte)orders[i].LocalState;
                cystoms[i].LocalRemark = orders[i].LocalRemark;

                // When an order has no marks, MarkList is left as the constructor sets it.
                if (orders[i].Marks != null)
                {
                    var list = new List<OrderCustomMark>();
                    foreach (var mark in orders[i].Marks)
                    {
                        list.Add(new OrderCustomMark(mark.ShortTitle, mark.MarkDateTime));
                    }

                    cystoms[i].MarkList = list.ToArray();
                }
            }

            return cystoms;
        }

        /// <summary>
        /// 删除订单商品
        /// </summary>
        /// <param name="order">订单信息</param>
        /// <param name="orderProduct">要删除的商品</param>
        /// <returns></returns>
        public bool RemoveOrderProduct(AliOrder order, AliOrderProduct orderProduct)
        {
            // Any exception causes the whole order to be written back through SetOrderInfo before
            // rethrowing.
            try
            {
                // For a merged order, the product's owning child is located by OrderID. If no
                // child matches, the merged order itself is used.
                AliOrder tmpOwn = order;
                if (order.MergeFlag) //如果是合并订单
                {
                    foreach (var o in order.ChildOrders)
                    {
                        if (o.OrderID == orderProduct.OrderID)
                        {
                            tmpOwn = o;
                        }
                    }
                }
                //如果已经发货了
                if (tmpOwn.SendType == SendType.All
                    || tmpOwn.SendType == SendType.Part
                    || tmpOwn.LocalState == AliOrderLocalState.SendOff)
                {
                    // Products cannot be removed once the owning order has been fully or partly
                    // sent or is locally marked as sent.
                    throw new OrderHadSendException(tmpOwn);
                }
                //如果只有一种产品
                else if (tmpOwn.OrderProducts.Length <= 1)
                {
                    // The last remaining product of an order cannot be removed.
                    throw new OrderProductNumLimitException(tmpOwn);
                }
                else
                {
                    // The operation record is saved before any in-memory change.
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.UpdateOrderProduct, string.Format("删除产品ID:{0}的产品", orderProduct.ProductID)));
                    //更新订单上的产品

                    if (tmpOwn.OrderProducts.Length > 1)
                    {
                        // Copies every product except the one with the removed ID into an array
                        // one shorter. For example, IDs [5,7,9] with 7 removed become [5,9].
                        AliOrderProduct[] orderProducts = new AliOrderProduct[tmpOwn.OrderProducts.Length - 1];
                        int i = 0;
                        for (int j = 0; j < tmpOwn.OrderProducts.Length; j++)
                        {
                            if (tmpOwn.OrderProducts[j].ID != orderProduct.ID)
                            {
                                orderProducts[i] = tmpOwn.OrderProducts[j];
                                ++i;
                            }
                        }
                        tmpOwn.OrderProducts = orderProducts;
                    }
                    else
                    {
                        tmpOwn.OrderProducts = new AliOrderProduct[] { };
                    }

                    // A merged parent keeps its own combined product array, so it is pruned the
                    // same way.
                    if (order.MergeFlag)
                    {
                        AliOrderProduct[] orderProducts = new AliOrderProduct[order.OrderProducts.Length - 1];
                        int i = 0;
                        for (int j = 0; j < order.OrderProducts.Length; j++)
                        {
                            if (order.OrderProducts[j].ID != orderProduct.ID)
                            {
                                orderProducts[i] = order.OrderProducts[j];
                                ++i;
                            }
                        }
                        order.OrderProducts = orderProducts;
                    }
                    // Packets of the order are sorted into two lists. infoDuo holds packets left
                    // empty by the removal, which are dropped. infoUpd holds packets that still
                    // hold other products, which get the shortened product list.
                    List<OrderPacketInfo> infoDuo = new List<OrderPacketInfo>();
                    List<OrderPacketInfo> infoUpd = new List<OrderPacketInfo>();
                    foreach (var p in order.OrderPacketInfoList)
                    {
                        var ps = p.PacketOrderProductList.Where(o => orderProduct.ID != o.Product.ID).ToArray();
                        if (ps == null || ps.Length <= 0)
                        {
                            infoDuo.Add(p);
                        }
                        else
                        {
                            p.PacketOrderProductList = ps;
                            infoUpd.Add(p);
                        }
                    }

                    // Rebuilds the order's packet array without the emptied packets.
                    List<OrderPacketInfo> newOrderPackets = new List<OrderPacketInfo>(order.OrderPacketInfoList);
                    foreach (var p in infoDuo)
                    {
                        newOrderPackets.Remove(p);
                    }

                    order.OrderPacketInfoList = newOrderPackets.ToArray();

                    // Persists the removal. If the DAL reports failure, the current in-memory
                    // order is written back with all known mark items and false is returned.
                    if (_orderDAL.RemoveProduct(order.CurrentShop, tmpOwn, orderProduct, infoDuo, infoUpd))
                    {
                        return true;
                    }
                    else
                    {
                        _orderDAL.SetOrderInfo(order.CurrentShop, order, MarkBLL.Instance.Items.ToArray());

                        return false;
                    }
                }
            }
            catch
            {
                _orderDAL.SetOrderInfo(order.CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                throw;
            }
        }

        /// <summary>
        /// 更新订单商品
        /// </summary>
        /// <param name="order">订单信息</param>
        /// <param name="orderProduct">要更新的商品</param>
        /// <returns></returns>
        public bool UpdateOrderProduct(AliOrder order, AliOrderProduct orderProduct)
        {
            try
            {
                // Looks up the unmerged order that owns the product in the same shop.
                AliOrder rao = FindNotMergeOrder(orderProduct.OrderID, order.CurrentShop, false);

                OrderPacketProductCompare opCompare = new OrderPacketProductCompare();
                OrderProductCompare orderProductCompare = new OrderProductCompare();
                // Rejects the change when another product with a different ID already compares
                // equal under OrderProductCompare.
                AliOrderProduct op = rao.OrderProducts.FirstOrDefault(o => orderProduct.Equals(o, orderProductCompare) && orderProduct.ID != o.ID);
                if (op != null)
                {
                    UserInterfaceFactory.Message.ShowMessage("列表中已有相同规格产品，不允许再次添加！");
                    return false;
                }
                else
                {
                    // Packets are held by the merged parent when there is one, so all packet work
                    // uses o.
                    var o = (order.OwnOrder != null) ? order.OwnOrder : order;
                    try
                    {
                        // productCount sums the matching product's quantity over every packet that
                        // lists this order ID. duo collects only those packets whose ContainOrders
                        // entry for the order is false and that hold the product.
                        int productCount = 0;
                        Dictionary<OrderPacketInfo, PacketOrderProduct> duo = new Dictionary<OrderPacketInfo, PacketOrderProduct>();

                        foreach (var pack in o.OrderPacketInfoList)
                        {
                            if (pack.ContainOrders.ContainsKey(orderProduct.OrderID))
                            {
                                var packProduct = pack.PacketOrderProductList.FirstOrDefault(oo => orderProduct.Equals(oo, opCompare));

                                if (packProduct != null)
                                {
                                    productCount += packProduct.Quantity;
                                }

                                if (!pack.ContainOrders[orderProduct.OrderID] && packProduct != null)
                                {
                                    duo.Add(pack, packProduct);
                                }
                            }
                        }

                        Dictionary<OrderPacketInfo, PacketOrderProduct> duoRm = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                        Dictionary<OrderPacketInfo, PacketOrderProduct> duoUpd = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                        List<OrderPacketInfo> addInfo = new List<OrderPacketInfo>();

                        // When the quantity grows, dis is the positive gap. A new packet with its
                        // own package code is added when o has several packets or no duo candidate
                        // exists; otherwise the last duo entry absorbs the gap. For example, a new
                        // quantity of 5 against a count of 3 adds 2.
                        if (orderProduct.Quantity > productCount)
                        {
                            var dis = orderProduct.Quantity - productCount;

                            if (o.OrderPacketInfoList.Length > 1 || duo.Count <= 0)
                            {
                                OrderPacketInfo info = new OrderPacketInfo(o);
                                PacketOrderProduct pop = new PacketOrderProduct(order.CurrentShop, info, orderProduct, dis);
                                info.PacketOrderProductList = new PacketOrderProduct[] { pop };
                                info.PackageCode = CreateNewPackageCode(o);
                                o.OrderPacketInfoList = ArrayHelper.Add(o.OrderPacketInfoList, info);

                                addInfo.Add(info);
                            }
                            else
                            {
                                var dop = duo.Last();
                                PacketOrderProduct nop = dop.Value;
                                nop.Quantity += dis;

                                duoUpd.Add(dop.Key, nop);
                            }
                        }
                        else if (orderProduct.Quantity < productCount)
                        {
                            // When the quantity shrinks, dis is negative and is applied to duo
                            // entries in turn. An entry that would drop to zero or below loses the
                            // product, or is removed entirely if that was its only product. Any
                            // shortfall carries to the next entry, and the first entry that stays
                            // positive is updated before the walk stops.
                            var dis = orderProduct.Quantity - productCount;
                            List<OrderPacketInfo> package = new List<OrderPacketInfo>(o.OrderPacketInfoList);
                            foreach (var d in duo)
                            {
                                // Example: entries with 2 and 4 against a new quantity of 3 give
                                // dis = 3 - 6 = -3. The first entry gives -1 and is removed, with
                                // dis set to -1. The second becomes 3 and is updated.
                                int newP = d.Value.Quantity + dis;
                                if (newP <= 0)
                                {
                                    if (d.Key.PacketOrderProductList.Length == 1)
                                    {
                                        // A null value in duoRm means the whole packet is removed.
                                        // A non-null value means only that product is removed from
                                        // the packet.
                                        duoRm.Add(d.Key, null);
                                        package.Remove(d.Key);
                                    }
                                    else
                                    {
                                        duoRm.Add(d.Key, d.Value);
                                        IList<PacketOrderProduct> ops = new List<PacketOrderProduct>();
                                        for (int i = 0; i < d.Key.PacketOrderProductList.Length; i++)
                                        {
                                            if (d.Key.PacketOrderProductList[i] != d.Value)
                                            {
                                                ops.Add(d.Key.PacketOrderProductList[i]);
                                            }
                                        }
                                        d.Key.PacketOrderProductList = ops.ToArray();
                                    }

                                    if (newP == 0)
                                    { break; }
                                    else
                                    {
                                        dis = newP;
                                    }
                                }
                                else
                                {
                                    d.Value.Quantity = newP;
                                    duoUpd.Add(d.Key, d.Value);
                                    break;
                                }
                            }

                            // Packets removed in the loop are dropped from o's packet array.
                            o.OrderPacketInfoList = package.ToArray();
                        }

                        // Every saved packet (PackageID > 0) that holds the product and is not yet
                        // in duoUpd is also passed as an update, so the DAL sees all affected
                        // packets.
                        foreach (var pack in o.OrderPacketInfoList)
                        {
                            if (pack.PackageID > 0 && !duoUpd.ContainsKey(pack))
                            {
                                var packProduct = pack.PacketOrderProductList.FirstOrDefault(oo => orderProduct.Equals(oo, opCompare));

                                if (packProduct != null)
                                {
                                    duoUpd.Add(pack, packProduct);
                                }
                            }
                        }
                        // On success, o's total product quantity is recomputed from its products.
                        if (_orderDAL.UpdateOrderProduct(order.CurrentShop, o, orderProduct, addInfo, duoRm, duoUpd))
                        {
                            o.OrderProductQuantity = o.OrderProducts.Sum(s => s.Quantity);
                            return true;
                        }
                        else
                        {
                            // On failure, the parent and then the order are written back, so
                            // stored data matches the in-memory state.
                            if (o != order)
                            {
                                _orderDAL.SetOrderInfo(order.CurrentShop, o, MarkBLL.Instance.Items.ToArray());
                            }
                            _orderDAL.SetOrderInfo(order.CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                            return false;
                        }
                    }
                    catch (Exception bll)
                    {
                        // On an exception, the same write-back runs before the exception is
                        // rethrown.
                        if (o != order)
                        {
                            _orderDAL.SetOrderInfo(order.CurrentShop, o, MarkBLL.Instance.Items.ToArray());
                        }
                        _orderDAL.SetOrderInfo(order.CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                        throw bll;
                    }
                }
            }
            catch { throw; }
        }
    }
}
