/*
 * Synchronizes the shop's online orders into local storage and then post-processes them.
 * Single-order refresh (GetOnlineOrder) and bulk sync (GetOrders, GetOrders2) both query OrderApi.
 * They pass each online order through EnsureLocalForSync or a DownlaodOrderTaskInfo, then apply
 * zip-error, abnormal-name and address marks according to flags in the shop's AliShopSetting.
 * Other members fill customs declaration data from a cached product lookup and run
 * preferred-logistics selection over orders. They also keep the in-memory Items list in step by
 * order ID, collect unpaid or risk-controlled orders for confirmation, and convert base-36 strings
 * to numbers through the characters table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.BasicLibrary;
using System.Windows.Controls;
using System.Windows.Input;
using GTA.Collect.Model;
using JSON.GTA.Caching;
using JSON.GTA.API.Contract;
using HtmlAgilityPack;
using System.Windows.Threading;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Exceptions;
namespace JSON.GTA.Ali.BLL
{
    public partial class Order : BaseBll
    {
        /// <summary>
        /// 获取在线订单的订单信息
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        /// <exception cref="NotGetTheOrderException"></exception>
        public AliOrder GetOnlineOrder(AliOrder order)
        {
            #region 合单逻辑
            //合单逻辑
            if (order.MergeFlag)
            {
                // Each distinct child order ID is fetched from the online API one at a time;
                // duplicates in ChildOrders are collapsed so the same order is not queried or
                // recorded twice.
                foreach (long orderid in order.ChildOrders.Select(o => o.OrderID).Distinct().ToArray())
                {

                    // Non-positive IDs are skipped, so children without a real online ID take no
                    // part in the sync and raise no error.
                    if (orderid <= 0) continue;
                    AliOrder onlineorder = null;
                    int queryCount = 1;
                    // queryCount is needed for the out parameter but is not used here; page 1 of a
                    // single-ID query is enough to find the order.
                    var orders = OrderApi.GetOrders(CurrentShop, new long[]
                {
                    orderid
                }, null, out queryCount, 1);
                    if (orders.Any())
                    {
                        // Each attempt leaves an operating record for that child ID, marked as
                        // success or failure, before any exception is thrown, so a failed lookup
                        // is still logged.
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(CurrentShop, new OperatingRecordClass[]
                    { new OperatingRecordClass(orderid, DateTime.Now,OperatingRecordEnum.SynchronizationOrder,string.Format("同步选中-同步成功"))});
                        onlineorder = orders.First();
                    }
                    else
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(CurrentShop, new OperatingRecordClass[]
                    { new OperatingRecordClass(orderid, DateTime.Now,OperatingRecordEnum.SynchronizationOrder,string.Format("同步选中-同步失败"))});
                    }
                    // The first child not found online aborts the whole merged sync with
                    // NotGetTheOrderException; children handled earlier in the loop have already
                    // gone through EnsureLocalForSync.
                    if (onlineorder == null) // 没有找到订单
                    {
                        //指定的订单没有找到
                        throw new NotGetTheOrderException(orderid);
                    }
                    // The return value is discarded in this branch; the merged order is not
                    // rebuilt from its children here.
                    EnsureLocalForSync(onlineorder);
                }
                // Marks are applied once to the merged order itself after all its children have
                // synced, and each step is gated by its own shop setting flag.
                if (((AliShopSetting)CurrentShop.Setting).IsZipAbnormalMark)
                {
                    //炸弹
                    MarkZipError(order);
                }
                if (((AliShopSetting)CurrentShop.Setting).IsAbnormalNameMark)
                {
                    AbnormalAddressTag(order);
                }

                if (((AliShopSetting)CurrentShop.Setting).IsAddressMark)
                {
                    //打标签
                    AutoAddressMark(order);
                }
                // The merged branch returns the same object that was passed in, not the result of
                // EnsureLocalForSync, unlike the single-order branch below.
                return order;
            }
            #endregion
            {
                #region 其他单子

                AliOrder onlineorder = null;
                int queryCount = 1;

                // The single order is queried with the order's own CurrentShop, while the records
                // and settings below use this instance's CurrentShop.
                var orders = OrderApi.GetOrders(order.CurrentShop, new long[]
                {
                    order.OrderID
                }, null, out queryCount, 1);

                if (orders.Any())
                {
                    // Success or failure is recorded against the order's ID before the not-found
                    // exception can be thrown, as in the merged branch.
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(CurrentShop, new OperatingRecordClass[]
                    { new OperatingRecordClass(order.OrderID, DateTime.Now,OperatingRecordEnum.SynchronizationOrder,string.Format("同步选中-同步成功"))});
                    onlineorder = orders.First();
                }
                else
                {
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(CurrentShop, new OperatingRecordClass[]
                    { new OperatingRecordClass(order.OrderID, DateTime.Now,OperatingRecordEnum.SynchronizationOrder,string.Format("同步选中-同步失败"))});
                }
                if (onlineorder == null) // 没有找到订单
                {
                    //指定的订单没有找到
                    throw new NotGetTheOrderException(order.OrderID);
                }
                // updatedorder is what EnsureLocalForSync returns for the online copy and becomes
                // the method's result, while the marks below are still applied to the caller's
                // original order object.
                var updatedorder = EnsureLocalForSync(onlineorder);
                if (((AliShopSetting)CurrentShop.Setting).IsZipAbnormalMark)
                {
                    //炸弹
                    MarkZipError(order);
                }
                if (((AliShopSetting)CurrentShop.Setting).IsAbnormalNameMark)
                {
                    AbnormalAddressTag(order);
                }

                if (((AliShopSetting)CurrentShop.Setting).IsAddressMark)
                {
                    //打标签
                    AutoAddressMark(order);
                }
                #endregion
                return updatedorder;
            }

        }

        /// <summary>
        /// Adds the mark whose SeqId is 96 to one order when ZipHelper reports an error message for
        /// its country and ZIP; nothing is removed when the ZIP is fine.
        /// </summary>
        public void MarkZipError(AliOrder order)
        {
            //设置订单的标签
            if (!string.IsNullOrWhiteSpace(ZipHelper.GetZipErrorMessage(order.CountryCode, order.ZIP)))
            {
                // Only orders in the WaitSend, PackDelivery or None local state are marked, so
                // orders in any other state keep their marks unchanged.
                if (order.LocalState == AliOrderLocalState.WaitSend ||
                        order.LocalState == AliOrderLocalState.PackDelivery ||
                        order.LocalState == AliOrderLocalState.None)
                {
                    // If no mark with that SeqId exists, memmars is null and OrderAddOrRemoveMark
                    // does nothing.
                    var memmars = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 96);
                    List<AliOrder> orders = new List<AliOrder>();
                    orders.Add(order);

                    OrderAddOrRemoveMark(true, orders.ToList(), memmars);
                }

            }
        }

        /// <summary>
        /// 查询 订单主动到本地
        /// </summary>
        /// <param name="fromDate">开始根据【修改时间计算】</param>
        /// <param name="toDate">结束根据【修改时间计算】</param>
        /// <param name="orderStates">取的订单状态（相同 的会被覆盖）</param>
        public void GetOrders(DateTime? fromDate, DateTime? toDate, AliOrderState[] orderStates, bool isSyncMsgCount, bool isDowDeclare, bool isLogistics, bool isOrderRemark, GTATask task = null)
        {
            // Missing bounds default to now and to 179 days before now, so a call with both bounds
            // null scans roughly the last half year of modifications.
            toDate = toDate ?? DateTime.Now;
            fromDate = fromDate ?? DateTime.Now.AddDays(-179);
            try
            {
                //获取本地订单数
                var orderIds = FindOrderIds(fromDate, toDate, orderStates);
                task.Message = "正在同步" + CurrentShop.Nickname + "订单数据...";

                DownlaodOrderTaskInfo downlaodTaskInfo = new DownlaodOrderTaskInfo(orderIds, this, CurrentShop, task, isSyncMsgCount);
                downlaodTaskInfo.IsLogistics = isLogistics;
                // isDowDeclare is passed on as IsInventory.
                downlaodTaskInfo.IsInventory = isDowDeclare;
                downlaodTaskInfo.IsOrderRemark = isOrderRemark;
                foreach (var stateItem in orderStates)
                {
                    // queryCount starts at 1, so page 1 is always requested; GetOrderList then
                    // sets it through the out parameter, and the loop continues while pageNumber
                    // does not exceed it. For example, if it comes back as 3, pages 1, 2 and 3 are
                    // fetched.
                    for (int queryCount = 1, pageNumber = 1; pageNumber <= queryCount; pageNumber++)
                    {
                        var onlineorders = OrderApi.GetOrderList(CurrentShop, fromDate.Value, toDate.Value, stateItem, out queryCount, pageNumber, false);
                        // A null page is passed on as null rather than as an empty list; Start is
                        // called after each page, so the handed-over data is processed while
                        // paging continues.
                        downlaodTaskInfo.AddDatas(
                            onlineorders == null ? null : onlineorders.ToList()
                            );
                        downlaodTaskInfo.Start();
                    }
                }
                // ListDownloadCompleted is set before DownlaodCompleted is called, once all states
                // have been paged, to show that no further pages will be added.
                downlaodTaskInfo.ListDownloadCompleted = true;
                downlaodTaskInfo.DownlaodCompleted();

                // Post-sync marking runs only after every page of every state has been handed
                // over; each step is switched by a flag in AliShopSetting, while
                // AutoMarkDelievered and GetOrderRemarks run on every sync that gets this far.
                if (((AliShopSetting)CurrentShop.Setting).IsMergeableMark)
                {
                    AutoMergeOrder();
                }
                if (((AliShopSetting)CurrentShop.Setting).IsZipAbnormalMark)
                {
                    AutoMarkZipOrder();
                }
                if (((AliShopSetting)CurrentShop.Setting).IsAbnormalNameMark)
                {
                    AbnormalAddressTag();
                }
                if (((AliShopSetting)CurrentShop.Setting).IsAddressMark)
                {
                    AutoAddressMark();
                }
                AutoMarkDelievered();
                GetOrderRemarks(isOrderRemark, CurrentShop);
            }
            catch (GTA.Exceptions.UnauthorizedException)
            {
                // An unauthorized shop is reported to the user, and the method returns normally
                // without rethrowing.
                UserInterfaceFactory.Message.ShowMessage("[" + CurrentShop.Nickname + "]店铺未授权！");
            }
            catch (Exception ex)
            {
                // Other failures update the task message and are rethrown as a new Exception that
                // carries only the message text.
                task.Message = "订单同步失败，请重试！" + ex.Message;
                throw new Exception("订单同步失败，请重试！" + ex.Message);
            }
        }


        /// <summary>
        /// 查新订单
        /// </summary>
        /// <param name="fromDate">开始根据【修改时间计算】</param>
        /// <param name="toDate">结束根据【修改时间计算】</param>
        /// <param name="orderStates">取的订单状态（相同 的会被覆盖）</param>
        /// <param name="isSyncMsgCount">是否同步消息数量</param>
        /// <param name="isDowDeclare">是否同步申报信息</param>
        /// <param name="isLogistics">是否同步物流信息</param>
        /// <param name="isOrderRemark">是否同步留言</param>
        /// <param name="task"></param>
        public void GetOrders2(DateTime? fromDate, DateTime? toDate, AliOrderState[] orderStates, bool isSyncMsgCount, bool isDowDeclare, bool isLogistics, bool isOrderRemark, GTATask task = null)
        {

            try
            {
                //获取本地订单数
                var allmodifiedtime = _orderTimeBLL.AllModifiedStartTime ?? DateTime.Now.AddDays(-45);

                var finshmodifiedtime = _orderTimeBLL.FinshModifiedStartTime ?? DateTime.Now.AddDays(-30);

                //eg:按修改时间搜索，今天（4月29日）开始到未来30天结束；下次同步时才从（间隔2小时为：4-29 6点）开始，到在按勾选的状态去拉30天（4-29 6点到5-29）的订单数据。
                //这样就不会丢单。，注：即时上次订单已完成也没有关系。
                toDate = toDate ?? DateTime.Now;
                //目前只有完成和待配货是从修改时间查询，其他状态是动态数据。
                var orderIds = FindOrderIds(fromDate, toDate, orderStates);

                // isFromDate is captured before the loop reassigns fromDate, so a caller-supplied
                // start date is used for every state, and the stored times are then neither read
                // nor saved.
                var isFromDate = fromDate.HasValue;
                task.Message = "正在同步" + CurrentShop.Nickname + "订单数据...";

                DownlaodOrderTaskInfo downlaodTaskInfo = new DownlaodOrderTaskInfo(orderIds, this, CurrentShop, task, isSyncMsgCount);
                downlaodTaskInfo.IsLogistics = isLogistics;
                downlaodTaskInfo.IsInventory = isDowDeclare;
                downlaodTaskInfo.IsOrderRemark = isOrderRemark;
                foreach (var stateItem in orderStates)
                {
                    //根据状态查询订单数据，因为已完成：是最大的数据量和需要time 统计时间，所以需要用2个不同的时间查询先把allmodifiedtime代替他，根据不同的状态来查询
                    if (stateItem == AliOrderState.FINISH && !isFromDate) fromDate = allmodifiedtime;

                    if (stateItem == AliOrderState.WAIT_SELLER_SEND_GOODS && !isFromDate) fromDate = finshmodifiedtime; //使用完成的修改时间查询

                    for (int queryCount = 1, pageNumber = 1; pageNumber <= queryCount; pageNumber++)
                    {
                        // Paging works as in GetOrders, except that this call passes true as the
                        // last GetOrderList argument where GetOrders passes false.
                        var onlineorders = OrderApi.GetOrderList(CurrentShop, fromDate.Value, toDate.Value, stateItem, out queryCount, pageNumber, true);
                        downlaodTaskInfo.AddDatas(
                            onlineorders == null ? null : onlineorders.ToList()
                            );
                        downlaodTaskInfo.Start();
                    }
                    // After a state has been fully paged, toDate is recorded for that state
                    // through _orderTimeBLL.
                    if (!isFromDate)
                    {
                        //保存修改数据内存，在查询完后保存硬盘 
                        _orderTimeBLL.SaveAllStatusTime(toDate.Value, stateItem);
                    }
                }
                downlaodTaskInfo.ListDownloadCompleted = true;
                downlaodTaskInfo.DownlaodCompleted();

                if (((AliShopSetting)CurrentShop.Setting).IsMergeableMark)
                {
                    AutoMergeOrder();
                }
                if (((AliShopSetting)CurrentShop.Setting).IsZipAbnormalMark)
                {
                    AutoMarkZipOrder();
                }
                if (((AliShopSetting)CurrentShop.Setting).IsAbnormalNameMark)
                {
                    AbnormalAddressTag();
                }
                if (((AliShopSetting)CurrentShop.Setting).IsAddressMark)
                {
                    AutoAddressMark();
                }
                AutoMarkDelievered();
                GetOrderRemarks(isOrderRemark, CurrentShop);
            }
            catch (GTA.Exceptions.UnauthorizedException)
            {
                // Unlike GetOrders, this method catches only unauthorized errors; every other
                // exception propagates to the caller unchanged.
                UserInterfaceFactory.Message.ShowMessage("[" + CurrentShop.Nickname + "]店铺未授权！");
            }
        }




        /// <summary>
        /// 获取未来一天内所有需要发货的订单
        /// </summary>
        public AliOrder[] GetOrders3(OnlineShop shop, ref List<AliOrder> allOrders)
        {
            // Collects WAIT_SELLER_SEND_GOODS orders from the last 179 days whose ExpiredDate is
            // less than one whole day away, across every page of the query.
            List<AliOrder> list = new List<AliOrder>();
            int queryCount = 1;
            for (int pageNumber = 1; pageNumber <= queryCount; pageNumber++)
            {
                var onlineorders = OrderApi.GetOrderList(shop, DateTime.Now.AddDays(-179), DateTime.Now, AliOrderState.WAIT_SELLER_SEND_GOODS, out queryCount, pageNumber, false);
                if (onlineorders != null && onlineorders.Any())
                {
                    allOrders = onlineorders.ToList();

                    // TimeSpan.Days truncates toward zero, so 23 hours left gives 0 and is
                    // included, while 30 hours gives 1 and is excluded. Already expired orders
                    // give zero or a negative count and are included too. Orders without an
                    // ExpiredDate are skipped.
                    var lastorders = onlineorders.Where(t => t.ExpiredDate.HasValue && (t.ExpiredDate.Value - DateTime.Now).Days < 1).ToList();

                    if (lastorders != null && lastorders.Any())
                    {
                        list.AddRange(lastorders);
                    }
                }
            }
            return list?.ToArray();
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="orders">订单的数组</param>
        public void GetOrderDetails(AliOrder[] orders)
        {
            // The work is queued on TaskEngine rather than run inline; OrderDetail runs later with
            // the orders array and the created GTATask.
            TaskEngine.AddTask(new GTATask(Lang.DownloadOrderTaskTitle, (Action<AliOrder[], GTATask>)OrderDetail, true, false, orders));
        }
        private void OrderDetail(AliOrder[] orders, GTATask task = null)
        {
            // A null or empty array returns before task is touched.
            if (orders == null || !orders.Any()) return;
            task.Message = string.Format("正在同步店铺【{0}】订单...总共:{1}个", this.CurrentShop, orders.Length);
            int queryCount = 1;
            int page = 0;
            List<AliOrder> alllorders = new List<AliOrder>();
            // IDs are requested in batches of 10. With 23 orders, page 0 takes items 0 to 9, page
            // 1 takes 10 to 19 and page 2 takes 20 to 22; then 30 is not below 23, and the loop
            // stops.
            while (page * 10 < orders.Length)
            {
                var receiveAliOrders = OrderApi.GetOrders(CurrentShop, orders.Select(o => o.OrderID).Skip(page * 10).Take(10).ToArray(), null, out queryCount, 1);

                // A null batch result is skipped, so the progress count shows the orders actually
                // received, which can be lower than the requested total.
                if (receiveAliOrders != null)
                    alllorders.AddRange(receiveAliOrders.ToList());
                task.Message = string.Format("正在同步店铺【{0}】订单...总共:{1}个,{2}/{3}", this.CurrentShop, orders.Length, alllorders.Count, orders.Length);
                page++;
            }

            // Orders are written locally only after every batch has been fetched.
            foreach (AliOrder order in alllorders)
            {
                EnsureLocalForSync(order);
            }
            task.Message = "一天内必须发货的订单已自动同步完成...";
        }
        /// <summary>
        /// 显示打印信息
        /// </summary>
        public event ShowQuickLogisticsMessage ShowQuickLogisticsMessageEvent;
        /// <summary>
        /// 获取订单删除信息
        /// </summary>
        /// <returns></returns>
        private long[] GetRecordOrder()
        {
            return _orderDAL.GetDeleteOrderRecord(CurrentShop);
        }

        /// <summary>
        /// 设置默认申报信息
        /// </summary>
        /// <param name="isDowDeclare"></param>
        /// <param name="item"></param>
        internal void SetDeclare(bool isDowDeclare, AliOrder item)
        {
            // Each product line gets declaration data in three layers: product reference data when
            // isDowDeclare is false, then the unit price for a missing value, then category names
            // for a missing Chinese or English name.
            foreach (var itemProduct in item.OrderProducts)
            {
                if (!isDowDeclare)
                {
                    // _onlineProduct keeps product references per ProductID across calls, and the
                    // lock serializes access to it. A null result from GetRefrence is stored as
                    // well, so later lines with that product reuse the null instead of looking it
                    // up again.
                    lock (_onlineProduct)
                    {
                        AliProductDeclare productInfo;
                        if (_onlineProduct.TryGetValue(itemProduct.ProductID, out productInfo))
                            productInfo = _onlineProduct[itemProduct.ProductID];
                        else
                        {
                            productInfo = Product.GetRefrence(itemProduct.ProductID, item.CurrentShop,true);
                            _onlineProduct[itemProduct.ProductID] = productInfo;
                        }
                        if (productInfo != null)
                        {
                            // Only non-blank names and present values overwrite the line, so blank
                            // reference fields leave whatever the order already has.
                            if (!string.IsNullOrWhiteSpace(productInfo.TradeNameCN))
                            {
                                itemProduct.CHDeclareName = productInfo.TradeNameCN;
                            }
                            if (!string.IsNullOrWhiteSpace(productInfo.TradeName))
                            {
                                itemProduct.ENDeclareName = productInfo.TradeName;
                            }
                            if (productInfo.DeclarePrice.HasValue)
                                itemProduct.DeclaredValue = (double)productInfo.DeclarePrice.Value;
                            if (productInfo.DeclareWeight.HasValue)
                                itemProduct.DeclaredWeight = (double)productInfo.DeclareWeight.Value;
                        }
                    }
                }
                // A declared value of zero or below falls back to the unit price; for example, 0
                // with a unit price of 12.5 becomes 12.5. This runs whether or not reference data
                // was used.
                if (itemProduct.DeclaredValue <= 0)
                    itemProduct.DeclaredValue = itemProduct.ProductUnitPrice;
                #region 设置海关产品中英文名称
                if (string.IsNullOrWhiteSpace(itemProduct.CHDeclareName) || string.IsNullOrWhiteSpace(itemProduct.ENDeclareName))
                {
                    // Category names fill only a name that is still blank after the previous
                    // steps; if the CategoryId is not in the cached list, both names stay as they
                    // are.
                    var category = DALFactory.EnsureInstance.CreateProductCategoryDAL(CurrentShop).GetCategoryCacheList()
                        .FirstOrDefault((c) => c.ID == itemProduct.CategoryId);
                    if (category != null)
                    {
                        if (string.IsNullOrWhiteSpace(itemProduct.CHDeclareName))
                            itemProduct.CHDeclareName = category.CnName;
                        if (string.IsNullOrWhiteSpace(itemProduct.ENDeclareName))
                            itemProduct.ENDeclareName = category.EnName;
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// 更新数据库订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool UpdateOrder(AliOrder order)
        {
            bool result = _orderDAL.UpdateOrder(order.CurrentShop, order);
            return result;
        }
        /// <summary>
        /// 优选物流
        /// </summary>
        public void SelectedLogistics(IEnumerable<AliOrder> orders)
        {
            // Each order is handed to QuickOnlineSubmitBLL.SelectedLogistics by a Multitask
            // created with 5 and the order array, and the in-memory list is refreshed as each
            // order is handled.
            using (var swt = new Multitask<AliOrder, AliOrder>(5, orders.ToArray(), (order) =>
               {
                    QuickOnlineSubmitBLL.Current.SelectedLogistics(order, true);
                    UpdateOrderForMemory(order);
                    return order;
               }
                    ))
            {
                swt.Title = "优选物流";
                // The value OnSelectedLogisticsStatusChanged holds at this point is attached, so
                // handlers added to that event later are not forwarded to this run.
                swt.StatusChanged += OnSelectedLogisticsStatusChanged;
                // WaitAll blocks until the Multitask has finished, and the using block then
                // disposes it before anything is saved.
                swt.WaitAll();
            }
            // After the Multitask step, the preferred channel is saved to the database one order
            // at a time, and memory is refreshed again from the same objects.
            foreach (var order in orders)
            {
                _orderDAL.UpdateOrderPreferredChannel(order.CurrentShop, new[] { order });
                UpdateOrderForMemory(order);
            }
        }
        public event EventHandler OnSelectedLogisticsStatusChanged;


        /// <summary>
        /// 订单添加或移除标签 根据本地订单状态
        /// </summary>
        /// <param name="localState">本地订单状态</param>
        /// <param name="orders">订单集合</param>
        /// <param name="mark">标签信息</param>
        private void OrderAddOrRemoveMarkByLocalState(AliOrderLocalState localState, List<AliOrder> orders, MemberMark mark)
        {
            //设置订单的标签
            foreach (var order in orders)
            {
                // Unlike MarkZipError, the decision uses the passed localState for every order
                // rather than each order's own state. The mark is added when that state is
                // WaitSend or PackDelivery and the ZIP has an error, and removed otherwise.
                var zipingo = !string.IsNullOrWhiteSpace(ZipHelper.GetZipErrorMessage(order.CountryCode, order.ZIP)); //是否存在邮编异常
                var ismark = (localState == AliOrderLocalState.WaitSend ||
                                localState == AliOrderLocalState.PackDelivery) && zipingo;

                OrderAddOrRemoveMark(ismark, new[] { order }.ToList(), mark);
            }
        }
        /// <summary>
        /// 更新内存订单
        /// </summary>
        /// <param name="item"></param>
        private void UpdateOrderForMemory(AliOrder item)
        {
            // Nothing happens while Items is null.
            if (Items != null)
            {
                // An order that belongs to a merged order is stored through its OwnOrder, so the
                // list holds the merged parent instead of the child.
                if (item.OwnOrder == null)
                {
                    Items.InsertOrReplaceForThread(item, Compare);
                }
                else
                {
                    Items.InsertOrReplaceForThread(item.OwnOrder, Compare);
                }

            }
        }
        /// <summary>
        /// Two orders match only when both are non-null and their IDs are equal; a null on either
        /// side never matches.
        /// </summary>
        private static bool Compare(AliOrder order1, AliOrder order2)
        {
            if (order1 == null || order2 == null) return false;

            return order1.ID == order2.ID;
        }

        /// <summary>
        /// 订单过滤进行警告没有付款的订单和没有货款的订单
        /// </summary>
        /// <param name="_orderList">订单列表</param>
        /// <param name="confirmMethod">传回参数的方法</param>
        private void OrdersFilterWarning(IList<AliOrder> _orderList,
            Func<Dictionary<AliOrder, string>, AliOrder[]> confirmMethod)
        {
            // Orders flagged by VerifyOrders are taken out of the list, and the callback receives
            // them with their reasons. Whatever the callback returns is appended back, so
            // confirmed orders end up at the end of the list.
            var warning = VerifyOrders(_orderList);

            // With no warnings, or with no callback, the list is left untouched.
            if (warning.Count > 0 && confirmMethod != null)
            {
                foreach (var item in warning)
                {
                    _orderList.Remove(item.Key);
                }
                var order = confirmMethod(warning);
                if (order != null)
                {
                    foreach (var item in order)
                    {
                        _orderList.Add(item);
                    }

                }
            }

        }

        /// <summary>
        /// 订单添加或移除标签
        /// </summary>
        /// <param name="isMark">是否标记</param>
        /// <param name="orders">订单集合</param>
        /// <param name="mark">标签信息</param>
        private void OrderAddOrRemoveMark(bool isMark, List<AliOrder> orders, MemberMark mark)
        {
            // Both branches need a non-null mark and at least one order; otherwise the call does
            // nothing.
            if (isMark)
            {
                if (mark != null && orders.Count() > 0)
                {
                    AddMark(orders.ToArray(), new[] { mark });
                }
            }
            else
            {
                if (mark != null && orders.Count() > 0)
                    RemoveMark(orders.ToArray(), mark);
            }
        }

        /// <summary>
        /// 校对没有付款和没有妥投的订单
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        private Dictionary<AliOrder, string> VerifyOrders(IEnumerable<AliOrder> orders)
        {
            var warning = new Dictionary<AliOrder, string>();
            foreach (var itemone in orders)
            {
                //按照货到付款的订单过滤
                if (!itemone.IsCod)
                {
                    AliOrder[] childorders = new AliOrder[1];


                    // A non-merged order is checked as a one-element array; a merged order uses
                    // ChildOrders, which is skipped when null, and each child is checked for IsCod
                    // on its own.
                    if (itemone.MergeFlag)
                    {
                        childorders = itemone.ChildOrders;
                    }
                    else
                    {
                        childorders[0] = itemone;
                    }

                    if (childorders != null)
                    {
                        foreach (var item in childorders)
                        {
                            if (!item.IsCod)
                            {
                                //没有支付的订单
                                if (!item.OrderPayTime.HasValue)
                                {
                                    // Keys are the child orders themselves, so a merged order's
                                    // warnings name its children, not the merged parent.
                                    warning.Add(item, RSBll.OrderNotPay);
                                }
                                if (item.OrderState == AliOrderState.RISK_CONTROL)
                                {
                                    warning.Add(item, RSBll.OrderFundNotInto);
                                }
                            }
                        }
                    }
                }
            }
            return warning;
        }
        /// <summary>
        /// 获取字符在字符表中的位置
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        private int GetThePoint(string character)
        {
            // Returns the zero-based position of the upper-cased character in characters; a
            // character found at the third position gives 2.
            int result = 0;
            foreach (var item in characters)
            {
                if (item.ToString() == character.ToUpper())
                {
                    return result;
                }
                else
                {
                    result++;
                }
            }
            // A character that is not in the table raises a plain Exception with no message.
            throw new Exception();
        }
        /// <summary>
        /// 36进制字符串转换为十进制数
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private long XToD(string d)
        {
            // Digits are read right to left with weight 36 to the power j. If the two characters
            // of a string sit at positions 1 and 2 in the table, the result is 1*36 + 2 = 38.
            // Math.Pow returns a double, so each term is computed in floating point before the
            // cast to long.
            long c = 0;
            char[] b = d.ToCharArray();
            int j = 0;
            for (int i = b.Length - 1; i >= 0; i--)
            {
                int k = GetThePoint(b[i].ToString());
                double num = 0;
                num = Math.Pow(36, j);
                c += (long)(k * num);
                j += 1;
            }
            return c;
        }
    }
}
