/*
 * Looks up orders and packets in the shop's in-memory Items collection and syncs each order's
 * custom data (local state, marks and local remark) with a cloud server through the ApiClient
 * order client. Merged orders (MergeFlag set, with ChildOrders) are flattened to their children
 * wherever single orders are needed. Every lookup that reads Items first re-runs itself on the WPF
 * UI thread through Application.Current.Dispatcher.Invoke. Downloads fetch OrderCustom records,
 * either by selected ids in batches of 10 or as every page of 50, and ProcessFormServerData
 * rebuilds each record's merge grouping by splitting and merging local orders before applying
 * state, marks and remark. Uploads turn orders into OrderCustom records with CreateToServerData
 * and send them in packs of 10, and can first delete all of the shop's server records.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Caching;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using System.Windows;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 表示订单数据。
    /// </summary>
    public partial class Order : BaseBll
    {
        /// <summary>
        /// 通过订单编号查找只属于当前用户自己的订单，如果订单是多件订单时，返回最后匹配到的订单。
        /// </summary>
        /// <param name="orderId">要查找的订单编号。</param>
        /// <returns>函数返回订单的数据记录。</returns>
        public AliOrder FindNotMergeOrder(long orderId)
        {
            // Called from a worker thread, the method invokes itself synchronously on the UI
            // dispatcher with the same argument and casts the boxed result back, so the loop below
            // only runs on the UI thread.
            if (!Application.Current.IsUIThread())
            {
                return (AliOrder)Application.Current.Dispatcher.Invoke(new Func<long, AliOrder>(FindNotMergeOrder), orderId);
            }

            // When Items is null the search is skipped and null is returned.
            if (Items != null)
            {
                foreach (var order in Items)
                {
                    // For a merged order only its children are compared, so the merged parent's
                    // own OrderID can never match; a plain order is compared by its own id. The
                    // first match in Items order wins.
                    if (order.MergeFlag)
                    {
                        foreach (var childOrder in order.ChildOrders)
                        {
                            if (childOrder.OrderID == orderId)
                            {
                                // The child itself is returned, not its merged parent; FindOrder
                                // does the opposite.
                                return childOrder;
                            }
                        }
                    }
                    else if (order.OrderID == orderId)
                    {
                        return order;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 通过订单编号查找订单，如果订单是拆分订单时，返回父订单。
        /// </summary>
        /// <param name="orderId">要查找的订单编号。</param>
        /// <returns>函数返回订单的数据记录。</returns>
        public AliOrder FindOrder(long orderId)
        {
            if (!Application.Current.IsUIThread())
            {
                return (AliOrder)Application.Current.Dispatcher.Invoke(new Func<long, AliOrder>(FindOrder), orderId);
            }

            // Items is not null-checked here, unlike in FindNotMergeOrder.
            foreach (var m in this.Items)
            {
                if (m.MergeFlag)
                {
                    foreach (var c in m.ChildOrders)
                    {
                        if (c.OrderID == orderId)
                        {
                            // A child match returns the merged parent m. With parent P holding
                            // children 101 and 102, FindOrder(102) returns P, while
                            // FindNotMergeOrder(102) returns child 102.
                            return m;
                        }
                    }
                }
                else if (m.OrderID == orderId)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the ids of non-archived plain orders and of the children of non-archived merged
        /// orders that pass the state filter and whose OrderBeginDate lies in the given range.
        /// </summary>
        private List<long> FindOrderIds(DateTime? fromDate, DateTime? toDate, AliOrderState[] orderStates)
        {
            if (!Application.Current.IsUIThread())
            {
                return (List<long>)Application.Current.Dispatcher.Invoke(new Func<DateTime?, DateTime?, AliOrderState[], List<long>>(FindOrderIds), fromDate, toDate, orderStates);
            }

            var orderIds = new List<long>();
            foreach (var o in this.Items)
            {
                // An archived entry is skipped as a whole, including all of its children.
                if (!o.IsArchive)
                {
                    if (o.MergeFlag)
                    {
                        if (o.ChildOrders != null)
                        {
                            foreach (var c in o.ChildOrders)
                            {
                                // Because && binds tighter than ||, a child passes if its own
                                // state is in orderStates, or if PLACE_ORDER_SUCCESS is requested
                                // and it is not the case that the parent's LocalState is Finish
                                // and the child's state is PLACE_ORDER_SUCCESS. Example:
                                // orderStates {PLACE_ORDER_SUCCESS}, parent LocalState not Finish,
                                // child in some other state: the first part is true, so the child
                                // is included. The local state tested is the parent's, not the
                                // child's.
                                if (orderStates.Contains(AliOrderState.PLACE_ORDER_SUCCESS) && (o.LocalState != AliOrderLocalState.Finish || c.OrderState != AliOrderState.PLACE_ORDER_SUCCESS) || orderStates.Contains(c.OrderState))
                                {
                                    // A null bound leaves that side open, and both bounds are
                                    // inclusive.
                                    if ((!fromDate.HasValue || c.OrderBeginDate >= fromDate.Value) &&
                                    (!toDate.HasValue || c.OrderBeginDate <= toDate.Value))
                                    {
                                        orderIds.Add(c.OrderID);
                                    }
                                }
                            }
                        }
                    }
                    else if (orderStates.Contains(AliOrderState.PLACE_ORDER_SUCCESS) && (o.LocalState != AliOrderLocalState.Finish || o.OrderState != AliOrderState.PLACE_ORDER_SUCCESS) || orderStates.Contains(o.OrderState))
                    {
                        // The same state test as for children is applied to the plain order's own
                        // LocalState and OrderState before this date check.
                        if ((!fromDate.HasValue || o.OrderBeginDate >= fromDate.Value) &&
                        (!toDate.HasValue || o.OrderBeginDate <= toDate.Value))
                        {
                            orderIds.Add(o.OrderID);
                        }
                    }
                }
            }
            return orderIds;
        }

        /// <summary>
        /// Searches the packets of every order, whatever its state, by PackageCode and returns the
        /// first match or null.
        /// </summary>
        private OrderPacketInfo FindPacket(string packageCode)
        {
            if (!Application.Current.IsUIThread())
            {
                return (OrderPacketInfo)Application.Current.Dispatcher.Invoke(new Func<string, OrderPacketInfo>(FindPacket), packageCode);
            }

            if (this.Items != null)
            {
                foreach (var order in this.Items)
                {
                    if (order != null && order.OrderPacketInfoList != null)
                    {
                        foreach (var package in order.OrderPacketInfoList)
                        {
                            // string.Compare with ignoreCase true returns 0 for codes that differ
                            // only in letter case.
                            if (package != null && string.Compare(package.PackageCode, packageCode, true) == 0)
                            {
                                return package;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works like FindPacket by package code, but only searches orders that pass the isUse
        /// filter.
        /// </summary>
        private OrderPacketInfo FindPacketByPackageCode(string packageCode, AliOrderLocalState localStatus, bool UseLocalState = true)
        {
            if (!Application.Current.IsUIThread())
            {
                return (OrderPacketInfo)Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState, bool, OrderPacketInfo>(FindPacketByPackageCode), packageCode, localStatus, UseLocalState);
            }

            if (this.Items != null)
            {
                foreach (var order in this.Items)
                {
                    bool isUse = false;
                    if (UseLocalState)
                    {
                        // With UseLocalState, an order qualifies when its LocalState equals
                        // localStatus, or when it carries a mark whose SeqId is 7 even if its
                        // state differs.
                        isUse = (order != null && order.LocalState == localStatus || order.Marks != null && order.Marks.Contains(m => m.SeqId == 7));
                    }
                    else
                    {
                        // Without UseLocalState, any non-null order qualifies, so the mark test
                        // does not change the result for non-null orders.
                        isUse = (order != null || order.Marks != null && order.Marks.Contains(m => m.SeqId == 7));
                    }
                    if (isUse)
                    {
                        if (order != null && order.OrderPacketInfoList != null)
                        {
                            foreach (var package in order.OrderPacketInfoList)
                            {
                                if (package != null && string.Compare(package.PackageCode, packageCode, true) == 0)
                                {
                                    return package;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same order filter as FindPacketByPackageCode but matches TrackingNumber
        /// case-insensitively and returns the first packet found.
        /// </summary>
        private OrderPacketInfo FindPacket(string trackingNumber, AliOrderLocalState localStatus, bool UseLocalState = true)
        {
            if (!Application.Current.IsUIThread())
            {
                return (OrderPacketInfo)Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState, bool, OrderPacketInfo>(FindPacket), trackingNumber, localStatus, UseLocalState);
            }

            if (this.Items != null)
            {
                foreach (var order in this.Items)
                {
                    bool isUse = false;
                    if (UseLocalState)
                    {
                        isUse = (order != null && order.LocalState == localStatus || order.Marks != null && order.Marks.Contains(m => m.SeqId == 7));
                    }
                    else
                    {
                        isUse = (order != null || order.Marks != null && order.Marks.Contains(m => m.SeqId == 7));
                    }
                    if (isUse)
                    {
                        if (order.OrderPacketInfoList != null)
                        {
                            foreach (var package in order.OrderPacketInfoList)
                            {
                                if (package != null && string.Compare(package.TrackingNumber, trackingNumber, true) == 0)
                                {
                                    return package;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gathers every matching packet rather than the first, and only from orders whose
        /// LocalState equals localStatus; there is no mark alternative here. Returns an empty array
        /// when nothing matches and null only when Items is null.
        /// </summary>
        private OrderPacketInfo[] FindPackets(string trackingNumber, AliOrderLocalState localStatus)
        {
            if (!Application.Current.IsUIThread())
            {
                return (OrderPacketInfo[])Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState, OrderPacketInfo[]>(FindPackets), trackingNumber, localStatus);
            }

            if (this.Items != null)
            {
                var packetList = new List<OrderPacketInfo>();
                foreach (var order in this.Items)
                {
                    if (order != null && order.LocalState == localStatus)
                    {
                        if (order.OrderPacketInfoList != null)
                        {
                            foreach (var package in order.OrderPacketInfoList)
                            {
                                if (package != null && string.Compare(package.TrackingNumber, trackingNumber, true) == 0)
                                {
                                    packetList.Add(package);
                                }
                            }
                        }
                    }
                }
                return packetList.ToArray();
            }
            return null;
        }

        /// <summary>
        /// 获取没有合并的订单。
        /// </summary>
        /// <param name="items">要处理的订单集合。</param>
        /// <returns>函数返回没有合并的订单。</returns>
        public static AliOrder[] GetNotMergeOrders(params AliOrder[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            var orders = new List<AliOrder>();
            foreach (var order in items)
            {
                // A merged order contributes its children in its place and a plain order
                // contributes itself, keeping input order. A merged order with null ChildOrders
                // contributes nothing. Example: [P(101,102), 103] gives [101, 102, 103].
                if (order.MergeFlag)
                {
                    if (order.ChildOrders != null)
                    {
                        foreach (var o in order.ChildOrders)
                        {
                            orders.Add(o);
                        }
                    }
                }
                else
                {
                    orders.Add(order);
                }
            }
            return orders.ToArray();
        }

        /// <summary>
        /// 从指定的订单中筛选出可以上传到服务器上的订单数据记录。
        /// </summary>
        /// <param name="orders">要处理的订单数据记录。</param>
        /// <returns>函数返回筛选后的订单数据记录。</returns>
        public AliOrder[] FindCanUploadToServer(IEnumerable<AliOrder> orders)
        {
            // Keeps input order. A merged order is kept or dropped as a whole, according to
            // CanUploadToServer's verdict on its children.
            return orders.Where((o) => CanUploadToServer(o)).ToArray();
        }

        private static bool CanUploadToServer(AliOrder order)
        {
            if (order.MergeFlag)
            {
                // A merged order is judged recursively through the predicate overload of Contains
                // over its children. A plain order qualifies when its LocalState is Finish or
                // SendOff.
                return order.ChildOrders.Contains(o => CanUploadToServer(o));
            }
            else
            {
                return order.LocalState == AliOrderLocalState.Finish || order.LocalState == AliOrderLocalState.SendOff;
            }
        }

        /// <summary>
        /// 从指定的订单中筛选出可以上传到服务器上的订单数据记录。
        /// </summary>
        /// <param name="orders">要处理的订单数据记录。</param>
        /// <returns>函数返回筛选后的订单数据记录。</returns>
        public AliOrder[] FindCanDisputesToServer(IEnumerable<AliOrder> orders)
        {
            // Same shape as FindCanUploadToServer, but selects orders by CanDisputesToServer.
            return orders.Where((o) => CanDisputesToServer(o)).ToArray();
        }

        private static bool CanDisputesToServer(AliOrder order)
        {
            if (order.MergeFlag)
            {
                return order.ChildOrders.Contains(o => CanDisputesToServer(o));
            }
            else
            {
                // A plain order qualifies only while its LocalState is still None.
                return order.LocalState == AliOrderLocalState.None;
            }
        }

        /// <summary>
        /// Builds one OrderCustom per input order at the same index. A merged order becomes one
        /// record holding all of its child ids, which is the grouping ProcessFormServerData
        /// restores on download. Example: P(101,102) gives OrderIds {101,102}, and 103 gives {103}.
        /// </summary>
        private OrderCustom[] CreateToServerData(AliOrder[] orders)
        {
            var customs = new OrderCustom[orders.Length];
            for (int i = 0; i < orders.Length; ++i)
            {
                if (orders[i].MergeFlag)
                {
                    customs[i] = new OrderCustom(orders[i].ChildOrders.Select(tmp => tmp.OrderID).ToArray());
                }
                else
                {
                    customs[i] = new OrderCustom(new long[] { orders[i].OrderID });
                }
                // The local state is sent as a byte, and ProcessFromServerDataByLocalStatus casts
                // it back to AliOrderLocalState.
                customs[i].LocalStatus = (byte)orders[i].LocalState;
                customs[i].LocalRemark = orders[i].LocalRemark;

                // MarkList stays unset when the order has no marks. Only ShortTitle and
                // MarkDateTime are sent, which are the fields ProcessFromServerDataByMark matches
                // and updates.
                if (orders[i].Marks != null)
                {
                    var marks = new List<OrderCustomMark>();
                    foreach (var m in orders[i].Marks)
                    {
                        marks.Add(new OrderCustomMark(m.ShortTitle, m.MarkDateTime));
                    }
                    customs[i].MarkList = marks.ToArray();
                }
            }
            return customs;
        }

        /// <summary>
        /// Applies one server record. It first makes the local merge grouping match
        /// custom.OrderIds, then applies local status, marks and local remark in that order.
        /// Records that are null or have no ids are ignored.
        /// </summary>
        private void ProcessFormServerData(OrderCustom custom)
        {
            if (custom != null && custom.OrderIds != null && custom.OrderIds.Length > 0)
            {
                AliOrder newOrder = null;
                // A single id means the order stands alone, so if it currently sits in a merged
                // parent (OwnOrder set), that parent is split.
                if (custom.OrderIds.Length == 1)
                {
                    newOrder = FindChildOrderForAnyplace(custom.OrderIds[0]);
                    if (newOrder != null && newOrder.OwnOrder != null)
                    {
                        this.Split(newOrder.OwnOrder);
                    }
                }
                else
                {
                    var source = new List<AliOrder>();
                    var ids = new List<long>(custom.OrderIds);
                    // Each id resolves to a local order. If the order's parent has all of its
                    // children listed in the record, that group already fits and the order is
                    // added for it; otherwise the parent is split and the order is added. Listed
                    // sibling ids are removed so each group is visited once. Example: ids
                    // {101,102,103} with local P(101,102) and a plain 103: 101 covers P, so it is
                    // added and 101 and 102 are removed; then 103 is added, and both are merged
                    // below.
                    while (ids.Count > 0)
                    {
                        var id = ids.First();
                        var tmpOrder = FindChildOrderForAnyplace(id);
                        if (tmpOrder != null)
                        {
                            if (tmpOrder.OwnOrder != null && tmpOrder.OwnOrder.ChildOrders != null && tmpOrder.OwnOrder.ChildOrders.Length > 0)
                            {
                                // Only children with a positive OrderID that also appear in the
                                // record count toward the full-group test.
                                var ids1 = tmpOrder.OwnOrder.ChildOrders.Where(tmp => tmp.OrderID > 0 && custom.OrderIds.Contains(tmp.OrderID)).ToArray();
                                if (ids1.Length == tmpOrder.OwnOrder.ChildOrders.Length)
                                {
                                    source.Add(tmpOrder);
                                }
                                else
                                {
                                    this.Split(tmpOrder.OwnOrder);
                                }
                                foreach (var o in ids1)
                                {
                                    ids.Remove(o.OrderID);
                                }
                            }
                            else
                            {
                                source.Add(tmpOrder);
                            }
                        }
                        // The current id is removed even when no local order was found for it, so
                        // the loop always shrinks and ends.
                        ids.Remove(id);
                    }
                    // One resolved order is used directly, two or more are merged into one, and
                    // none leaves nothing to apply.
                    if (source.Count == 1)
                    {
                        newOrder = source[0];
                    }
                    else if (source.Count > 1)
                    {
                        // A member of the first order is captured before Merger, and its OwnOrder
                        // after merging is taken as the newly merged order.
                        AliOrder tmp;
                        if (source[0].MergeFlag)
                        {
                            tmp = source[0].ChildOrders.First();
                        }
                        else
                        {
                            tmp = source[0];
                        }
                        this.Merger(source.ToArray());
                        newOrder = tmp.OwnOrder;
                    }
                    else
                    {
                        newOrder = null;
                    }
                }
                if (newOrder != null)
                {
                    // The order is removed from Items before it is changed, and it is handed to
                    // UpdateOrderForMemory after all three updates.
                    this.Items.RemoveForThread(newOrder);

                    this.ProcessFromServerDataByLocalStatus(custom, ref newOrder);
                    this.ProcessFromServerDataByMark(custom, ref newOrder);
                    this.ProcessFromServerDataByLocalRemark(custom, ref newOrder);

                    this.UpdateOrderForMemory(newOrder);
                }
            }
        }

        /// <summary>
        /// Prefers the orders already loaded in Items. Otherwise it asks GetOrderForLocalOrOnline,
        /// and if that returns a merged order, it picks the child with this id, or null if there is
        /// none.
        /// </summary>
        private AliOrder FindChildOrderForAnyplace(long orderId)
        {
            var tmpOrder = FindNotMergeOrder(orderId);
            if (tmpOrder == null)
            {
                tmpOrder = this.GetOrderForLocalOrOnline(orderId);
                if (tmpOrder != null && tmpOrder.MergeFlag)
                {
                    return tmpOrder.ChildOrders.FirstOrDefault(c => c.OrderID == orderId);
                }
                return tmpOrder;
            }
            else
            {
                return tmpOrder;
            }
        }

        private void ProcessFromServerDataByLocalRemark(OrderCustom custom, ref AliOrder newOrder)
        {
            // A null or empty server remark never clears the local one; only a different non-empty
            // remark is written.
            if (!String.IsNullOrEmpty(custom.LocalRemark) && custom.LocalRemark != newOrder.LocalRemark)
            {
                UpdateLocalRemark(newOrder, custom.LocalRemark);
            }
        }

        private void ProcessFromServerDataByLocalStatus(OrderCustom custom, ref AliOrder newOrder)
        {
            // The in-memory state changes only when the DAL's SetLocalState returns true, so a
            // failed write leaves the order unchanged.
            var state = (AliOrderLocalState)custom.LocalStatus;
            if (newOrder.LocalState != state && _orderDAL.SetLocalState(CurrentShop, newOrder, state))
            {
                newOrder.LocalState = state;
            }
        }

        /// <summary>
        /// Merges the server's marks into the order's marks by exact, case-sensitive ShortTitle
        /// match. Local marks missing on the server are kept, and nothing is saved unless at least
        /// one new mark is added.
        /// </summary>
        private void ProcessFromServerDataByMark(OrderCustom custom, ref AliOrder source)
        {
            if (custom.MarkList != null)
            {
                List<MemberMark> list = null;
                if (source.Marks != null)
                {
                    list = new List<MemberMark>(source.Marks);
                }
                else
                {
                    list = new List<MemberMark>();
                }
                bool saveFlag = false;
                foreach (var item in custom.MarkList)
                {
                    if (!String.IsNullOrWhiteSpace(item.ShortName))
                    {
                        var mark = list.FirstOrDefault((o) => { return String.Compare(item.ShortName, o.ShortTitle) == 0; });
                        if (mark == null)
                        {
                            // An unknown name is resolved with MarkBLL.Instance.FindOrAdd, run
                            // synchronously through the SynchronizationContext of
                            // AppContext.asyncOperation, and gets the server's mark time.
                            mark = AppContext.asyncOperation.SynchronizationContext.Send<string, MemberMark>(MarkBLL.Instance.FindOrAdd, item.ShortName);
                            if (mark != null)
                            {
                                mark.MarkDateTime = item.MarkTime;
                            }
                            list.Add(mark);
                            saveFlag = true;
                        }
                        else if (mark.MarkDateTime != item.MarkTime)
                        {
                            // A time change alone does not set saveFlag, so on its own it only
                            // changes the mark object in memory and is not passed to SetMark.
                            mark.MarkDateTime = item.MarkTime;
                        }
                    }
                }
                if (saveFlag)
                {
                    // SetMark takes mark lists keyed by order ID; here it gets one entry. After
                    // it, the order's Marks is replaced by a new MarkCollection built from the
                    // merged list.
                    var marks = new Dictionary<long, IList<MemberMark>>();
                    marks.Add(source.ID, list);

                    _orderDAL.SetMark(CurrentShop, marks);
                    source.Marks = new MarkCollection(list);
                }
            }
        }

        /// <summary>
        /// 从服务器下载指定<paramref name="orders"/>的数据。
        /// </summary>
        /// <param name="orders">要处理的订单数据。</param>
        /// <param name="setMessage">进度的信息。</param>
        public void DownloadSelectFromServer(AliOrder[] orders, Action<string> setMessage)
        {
            // Both arguments are required, and an empty orders array also throws
            // ArgumentNullException.
            if (setMessage == null)
            {
                throw new ArgumentNullException("setMessage");
            }

            if (orders == null || orders.Length == 0)
            {
                throw new ArgumentNullException("orders");
            }

            // Ids are flattened, so each merged order contributes the ids of its children.
            var allOrderIds = new List<long>(GetNotMergeOrders(orders).Select(tmp => tmp.OrderID));
            // Number of ids sent in each server request.
            var downCount = 10;

            int count = allOrderIds.Count;
            while (allOrderIds.Count > 0)
            {
                setMessage.Invoke(string.Format("正在获取第{0}/{1}个订单…", count - allOrderIds.Count - 1, count));

                // The first 10 remaining ids form a batch. Each returned record then removes all
                // of its ids, even ones outside the batch, and the batch ids are removed anyway,
                // so the loop moves on even when the server returns nothing. Example: 25 ids need
                // at most three requests, of 10, 10 and 5.
                var ids = allOrderIds.Take(downCount).ToArray();

                var customList = ApiClient.GetOrderClient().GetCustomListByOrderIds(this.CurrentShop.ShopId, ids);
                foreach (var custom in customList)
                {
                    setMessage.Invoke(string.Format("正在获取第{0}/{1}个订单…", count - allOrderIds.Count - 1, count));
                    this.ProcessFormServerData(custom); // 设置订单状态、标记和备注

                    foreach (var id in custom.OrderIds)
                    {
                        allOrderIds.Remove(id);
                    }
                }

                foreach (var id in ids)
                {
                    allOrderIds.Remove(id);
                }
            }
        }

        /// <summary>
        /// 从服务器上获取数据订单自定义信息，并将这些信息内容更新到数据库中。
        /// </summary>
        /// <param name="setMessage">要显示的消息。</param>
        public void DownloadAllFromServer(Action<string> setMessage)
        {
            // Works in two phases: first pages through every server record, 50 per page, then
            // processes each record in turn.
            var client = ApiClient.GetOrderClient();

            var orders = new List<OrderCustom>();
            var pageNo = 1;
            var pageCount = 50;
            // totalPageCount starts at 1 so the first page is always requested, and each response
            // then replaces it with res.PageCount. A PageCount of 0 stops the loop after page 1.
            for (var totalPageCount = 1; pageNo <= totalPageCount; ++pageNo)
            {
                setMessage.Invoke(string.Format("第1/2步，正在获取第{0}/{1}页数据…", pageNo, totalPageCount));
                var res = client.GetCustomList(this.CurrentShop.ShopId, pageNo, pageCount);

                totalPageCount = res.PageCount;

                if (res.Items != null)
                {
                    orders.AddRange(res.Items);
                }
            }

            for (var i = 0; i < orders.Count; i++)
            {
                setMessage.Invoke(string.Format("第2/2步，正在处理第{0}/{1}个订单…", i + 1, orders.Count));
                this.ProcessFormServerData(orders[i]);
            }
        }

        /// <summary>
        /// 获取物流公司列表。
        /// </summary>
        /// <returns>函数返回物流公司列表。如果查询失败将返回null。</returns>
        public List<WlbDomesticLogistics> GetWlbDomesticLogisticses()
        {
            // Delegates to the logistics API for the current shop; per the summary, a failed query
            // yields null.
            return this._logisticsApi.QureyWlbDomesticLogisticsCompany(this.CurrentShop);
        }

        /// <summary>
        /// 上传订单数据到服务器。
        /// </summary>
        /// <param name="orders">要上传的订单。</param>
        /// <param name="isCompleteCoverage">完全覆盖当前店铺的备注信息。</param>
        /// <param name="setMessage">要显示的上传处理信息。</param>
        public void UploadToServer(AliOrder[] orders, bool isCompleteCoverage, Action<string> setMessage)
        {
            if (setMessage == null)
            {
                throw new ArgumentNullException("setMessage");
            }

            if (orders == null || orders.Length == 0)
            {
                throw new ArgumentNullException("orders");
            }

            var client = ApiClient.GetOrderClient();

            // 全量上传就先删除
            if (isCompleteCoverage)
            {
                // Runs before any record is built or any pack is sent.
                client.DeleteAllCustoms(this.CurrentShop.ShopId);
            }

            setMessage.Invoke(string.Format(Lang.AliOrderUploadForServer, 0));

            var toServerDatas = this.CreateToServerData(orders);
            var packSize = 10;
            // Ceiling division: 25 records with packSize 10 gives (25 + 9) / 10 = 3 packs, of 10,
            // 10 and 5.
            var packCount = (toServerDatas.Length + packSize - 1) / packSize;
            for (var i = 0; i < packCount; i++)
            {
                // The percentage counts the packs sent before this one, so with 3 packs the
                // messages show 0.00, 33.33 and 66.67.
                setMessage.Invoke(string.Format("正在将{1}本地订单信息上传到云服务器({0:0.00}%)……", i * 100d / packCount, this.CurrentShop.Nickname));
                // Skip and Take cut pack i out of the converted records, so every record is sent
                // exactly once.
                ApiClient.GetOrderClient().UploadCustoms(this.CurrentShop.ShopId, toServerDatas.Skip(i * packSize).Take(packSize).ToArray());
            }
        }
    }
}
