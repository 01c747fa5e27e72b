/*
 * Builds order-reminder totals for online shops and exposes them through change-notifying
 * properties. Orders waiting to ship are grouped by pay time and expiry, and logistics records are
 * grouped by status. Results come either from a JSON cache file named OrderRemind.dat or from
 * paged order and logistics API calls run on a worker thread through ThreadProxy. Each fetched or
 * cached collection is merged into the Items array by ItemsAdd, and Data is then rebuilt from
 * Items so listeners see a new value. SaveDatas writes results back to the cache. _filePath is
 * shared state: the constructor points it at the settings folder, LoadData and GetOrderData move
 * it to each shop's folder, and later reads and saves use whatever path was set last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// Items must already hold the result of InitItems before any merge, because ItemsAdd walks it
    /// without a null check. Background fetches change Items, Data and Message from the worker
    /// thread.
    /// </summary>
    public class OrderRemindBLL : INotifyPropertyChanged
    {
        private string _filePath;
        /// <summary>
        /// Names the settings file whose lines list the selected shop ids. Reader and GetChoiceShop
        /// both read it.
        /// </summary>
        private readonly string Key = "StoreListSelectShop";
        /// <summary>
        /// InitItems reads indexes 0 to 5 of this array, so it must keep at least six entries. The
        /// bucket indexes in the fetch code come from OrderRemindCollection.Types, not from this
        /// array.
        /// </summary>
        private static readonly OrderRemindType[] Types = new OrderRemindType[]{ OrderRemindType.Abnormal, OrderRemindType.WaitSendForOneDays, OrderRemindType.SalesReturn, OrderRemindType.WaitSendForThreeDays, OrderRemindType.WaitSendFor24Hours, OrderRemindType.AllWaitSend };
        /// <summary>
        /// The orders argument is never read. It only chooses between the cache-only path and the
        /// fetch path, and on the fetch path the shops argument is replaced by GetChoiceShop.
        /// </summary>
        public OrderRemindBLL(OnlineShop[] shops = null, List<AliOrder> orders = null)
        {
            this._shops = shops;
            this._filePath = Path.Combine(AppUtility.SettingsPath, "OrderRemind.dat");
            if (orders == null)
            {
                // Cache-only path: Items is not set here, so methods that merge through ItemsAdd,
                // such as LoadData, need InitItems to have been called first.
                this.Data = ReadDatas();
            }
            else
            {
                this.IsWaiting = true;
                this.Message = "加载店铺数据...";
                this._shops = GetChoiceShop().ToArray();
                // For a missing file, FileInfo reports a LastWriteTime far in the past, so the age
                // test below fails and a fetch starts.
                FileInfo fi = new FileInfo(this._filePath);
                bool isRead = false;
                if (fi != null)
                {
                    // A cache younger than one hour is reused instead of calling the APIs. For
                    // example, a file written 40 minutes ago gives 0.67 hours, so it is read.
                    if ((DateTime.Now - fi.LastWriteTime).TotalHours < 1)
                    {
                        isRead = true;
                    }
                }
                if (this._shops != null)
                {
                    // Zeroed items give listeners an empty result while the fetch runs. Later
                    // merges add into these same item objects.
                    this.Items = this.InitItems();
                    this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                    if (!isRead)
                    {
                        // With an array argument, the OnlineShop[] overload of UpdateData runs on
                        // the worker thread. IsWaiting stays true until DefaultCallback clears it.
                        ThreadProxy.Execute(UpdateData, this._shops, DefaultCallback);
                    }
                    else
                    {
                        // No callback runs on the cache path, so the waiting flag and the status
                        // message are cleared here.
                        this.Data = ReadDatas();
                        this.IsWaiting = false;
                        this.Message = string.Empty;
                    }
                }

                else
                {
                    this.Items = this.InitItems();
                    this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                    if (!isRead)
                    {
                        // This branch fetches only AppContext.CurrentShop, through the single-shop
                        // overload that returns an OrderRemindCollection.
                        ThreadProxy.Execute<OnlineShop, OrderRemindCollection>(UpdateData, AppContext.CurrentShop, DefaultCallback);

                    }
                    else
                    {
                        this.Data = ReadDatas();
                        this.IsWaiting = false;
                        this.Message = string.Empty;
                    }
                }

            }
        }

        /// <summary>
        /// First tries each authorized shop's own cache and merges every cache younger than six
        /// hours into Items. Only if Data is still null does it bucket the passed orders itself.
        /// Any exception is swallowed, leaving Data as last set.
        /// </summary>
        private void GetOrderData(List<AliOrder> orders)
        {
            try
            {

                if ((this._shops != null) && this._shops.Any())
                {
                    List<DateTime> updateList = new List<DateTime>();
                    foreach (var shop in this._shops)
                    {
                        if (shop.Authrized)
                        {
                            // Moves the shared _filePath to this shop's folder. It stays there
                            // after the loop, so later saves go to the last authorized shop's
                            // file.
                            this._filePath = System.IO.Path.Combine(shop.GetShopDBPath(true), "OrderRemind.dat");
                            OrderRemindCollection orderReminds = this.ReadDatas();
                            if (orderReminds != null)
                            {
                                TimeSpan span = DateTime.Now - orderReminds.UpdateTime;
                                if (span.TotalHours < 6)
                                {
                                    updateList.Add(orderReminds.UpdateTime);
                                    ItemsAdd(orderReminds);
                                    // Data takes the newest update time among the merged caches.
                                    // For example, caches stamped 09:00 and 10:30 give 10:30.
                                    this.Data = new OrderRemindCollection(this.Items, updateList.Max());
                                }
                            }
                        }
                    }
                }

                // A non-null Data, including one set by the constructor, skips the bucketing below
                // entirely.
                if (this.Data == null)
                {
                    // Parallel arrays with one list or total per position of
                    // OrderRemindCollection.Types.
                    var orderInfomations = new List<OnlineLogisticsInfo>[OrderRemindCollection.Types.Length];
                    var aliOrders = new List<AliOrder>[OrderRemindCollection.Types.Length];
                    var totalPrices = new double[OrderRemindCollection.Types.Length];
                    for (int i = 0; i < OrderRemindCollection.Types.Length; i++)
                    {
                        totalPrices[i] = 0;
                        orderInfomations[i] = new List<OnlineLogisticsInfo>();
                        aliOrders[i] = new List<AliOrder>();
                    }
                    var nowTime = DateTime.Now;
                    // Pay times are compared against the current UTC time moved back seven hours.
                    // An order paid 10 hours before that shifted instant gives 10 < 24 and enters
                    // the 24-hour bucket. A pay time after it gives negative hours and is counted
                    // as well.
                    var toDayUniversalTime = nowTime.ToUniversalTime().AddHours(-7);
                    // Array.IndexOf returns -1 for a type missing from
                    // OrderRemindCollection.Types. Indexing with -1 throws, which lands in the
                    // catch at the end.
                    int waitSendGoodsIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.AllWaitSend);
                    int closeScheduledIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.WaitSendFor24Hours);
                    int threeDayAfterIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.WaitSendForThreeDays);
                    int oneDayAfterIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.WaitSendForOneDays);
                    if (orders != null && orders.Any())
                    {
                        for (int i = 0; i < orders.Count; i++)
                        {
                            var shopId = orders[i].OrderID;
                            var amount = (double)orders[i].PayAmount;
                            var currencyCode = orders[i].CurrencyCode;
                            // Non-USD amounts are multiplied by the ratio of the currency's rate
                            // to the USD rate. For example, 100 with rates 8 and 2 becomes 400. If
                            // either rate is not found, the unconverted amount is added.
                            if (currencyCode != "USD")
                            {
                                var currentRatio = RateHelper.Current.AllRates.FirstOrDefault(o => { return o.EnName == currencyCode; })?.Rate;
                                var usdRatio = RateHelper.Current.AllRates.FirstOrDefault(o => { return o.EnName == "USD"; })?.Rate;
                                if (currentRatio.HasValue && usdRatio.HasValue)
                                {
                                    amount = amount * (double)((double)currentRatio.Value / (double)usdRatio.Value);
                                }
                            }
                            // Every passed order counts in the AllWaitSend bucket, whatever its
                            // dates.
                            orderInfomations[waitSendGoodsIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = orders[i].CurrentShop });
                            aliOrders[waitSendGoodsIndex].Add(orders[i]);
                            totalPrices[waitSendGoodsIndex] += amount;
                            if (orders[i].OrderPayTime.HasValue)
                            {
                                if ((toDayUniversalTime - orders[i].OrderPayTime.Value).TotalHours < 24)
                                {
                                    orderInfomations[closeScheduledIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = orders[i].CurrentShop });
                                    aliOrders[closeScheduledIndex].Add(orders[i]);
                                    totalPrices[closeScheduledIndex] += amount;
                                }
                            }

                            var isAfterData = orders[i].ExpiredDate;
                            if (isAfterData.HasValue)
                            {
                                // TimeSpan.Days truncates toward zero. An expiry 2 days 20 hours
                                // away gives 2 and enters the three-day bucket. An expiry 23 hours
                                // away gives 0 and also enters the one-day bucket. An already
                                // expired order gives a negative value and lands in both.
                                var days = (isAfterData.Value - nowTime).Days;
                                if (days < 3)
                                {
                                    orderInfomations[threeDayAfterIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = orders[i].CurrentShop });
                                    aliOrders[threeDayAfterIndex].Add(orders[i]);
                                    totalPrices[threeDayAfterIndex] += amount;
                                    if (days < 1)
                                    {
                                        orderInfomations[oneDayAfterIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = orders[i].CurrentShop });
                                        aliOrders[oneDayAfterIndex].Add(orders[i]);
                                        totalPrices[oneDayAfterIndex] += amount;
                                    }
                                }

                            }
                        }
                    }
                    // CreateData needs all three arrays sized to OrderRemindCollection.Types.
                    var orderReminds = CreateData(totalPrices, orderInfomations, aliOrders);
                    if (orderReminds != null)
                    {
                        ItemsAdd(orderReminds);
                    }
                    // Data is built from the merged Items, not from orderReminds, which only feeds
                    // the merge.
                    this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Produces one item per OrderRemindCollection.Types entry, in the same order, turning each
        /// list into an array and stamping the collection with the current time. Any input array
        /// shorter than Types throws IndexOutOfRangeException.
        /// </summary>
        private static OrderRemindCollection CreateData(double[] totalPrices, List<OnlineLogisticsInfo>[] orderIds, List<AliOrder>[] orders)
        {
            var items = new OrderRemindItem[OrderRemindCollection.Types.Length];
            for (int i = 0; i < items.Length; i++)
            {

                items[i] = new OrderRemindItem(OrderRemindCollection.Types[i], totalPrices[i], orderIds[i].ToArray(), orders[i].ToArray());
            }

            return new OrderRemindCollection(items, DateTime.Now);
        }

        /// <summary>
        /// 本地获取
        /// </summary>
        private OrderRemindCollection ReadDatas()
        {
            // Parses the JSON that SaveDatas writes: a top-level OrderRemindItem array whose
            // entries hold ContainOrderIds and OrderInfoCopy arrays. A missing field or malformed
            // text falls to the catch and returns the empty collection. The result is stamped with
            // the file's last write time rather than any stored UpdateTime.
            try
            {
                if (File.Exists(_filePath))
                {
                    var fi = new FileInfo(_filePath);
                    dynamic datas = File.ReadAllText(_filePath, Encoding.UTF8).ToJsonData<dynamic>();
                    JToken[] dataDic = ((JArray)datas.OrderRemindItem).ToArray();
                    var reminds = new List<OrderRemindItem>();
                    foreach (var t in dataDic)
                    {
                        OrderRemindItem model = new OrderRemindItem();
                        // The stored number is narrowed to byte before the enum cast. The shop
                        // type and order state below are read the same way.
                        OrderRemindType type = (OrderRemindType)((byte)t["Type"].Value<long>());
                        model.Type = type;
                        model.TotalPrice = t["TotalPrice"].Value<double>();
                        model.LogisticsService = t["LogisticsService"].ToString();
                        model.LogisticsTrackNumber = t["LogisticsTrackNumber"].ToString();
                        var packages = t["ContainOrderIds"].ToArray();
                        model.ContainOrderIds = new OnlineLogisticsInfo[packages.Length];
                        for (int i = 0; i < packages.Count(); i++)
                        {
                            OnlineLogisticsInfo model1 = new OnlineLogisticsInfo();
                            model1.OrderId = packages[i]["OrderId"].Value<long>();
                            model1.ChannelCode = packages[i]["ChannelCode"].ToString();
                            var shop = packages[i]["Shop"];
                            int shopId = shop["ShopId"].Value<int>();
                            long shopType = shop["ShopType"].Value<long>();
                            string shopIdentity = shop["ShopIdentity"].ToString();
                            // The shop is rebuilt from id, type and identity. Nickname is assigned
                            // separately because this constructor call does not take it.
                            model1.Shop = new OnlineShop(shopId, (JSON.GTA.API.Contract.ShopType)((int)((byte)shopType)), shopIdentity);
                            model1.Shop.Nickname = shop["Nickname"].ToString();
                            model1.LogisticsStatus = (OnlineLogisticsInfoStatus)((int)packages[i]["LogisticsStatus"].Value<long>());
                            model.ContainOrderIds[i] = model1;
                        }
                        // Cached orders are rebuilt from the OrderInfoCopy entries SaveDatas
                        // writes. Only id, expiry, contact name, state and shop are restored, so
                        // PayAmount and OrderPayTime are not available on orders read from cache.
                        var orders = t["OrderInfoCopy"].ToArray();
                        model.Orders = new AliOrder[orders.Length];
                        for (int i = 0; i < orders.Count(); i++)
                        {
                            var id = orders[i]["ShopId"].Value<int>();
                            var ty = orders[i]["ShopType"].Value<long>();
                            var idy = orders[i]["ShopIdentity"].ToString();


                            AliOrder model1 = new AliOrder(new OnlineShop(id, (JSON.GTA.API.Contract.ShopType)((int)((byte)ty)), idy));
                            model1.OrderID = orders[i]["OrderID"].Value<long>();
                            model1.ExpiredDate = ((DateTime)orders[i]["ExpiredDate"].Value<DateTime>());
                            model1.ContactName = orders[i]["ContactName"].ToString();
                            model1.OrderState = (AliOrderState)((byte)orders[i]["OrderState"].Value<int>());
                            model1.CurrentShop.Nickname = orders[i]["Nickname"].ToString();
                            model.Orders[i] = (model1);
                        }
                        reminds.Add(model);
                    }
                    return new OrderRemindCollection(reminds, fi.LastWriteTime);
                }
            }
            catch
            {

            }
            return OrderRemindCollection.Enpty;
        }

        /// <summary>
        /// 本地保存
        /// </summary>
        private void SaveDatas(OrderRemindCollection data)
        {
            // Copies Currency, Currencys, UpdateTime and the items into an
            // OrderRemindCollectionCopy and writes it as JSON. Any error is swallowed. Each item
            // is changed along the way: OrderInfoCopy is filled and Orders is set to null, so the
            // collection passed in loses its orders once saved.
            try
            {
                OrderRemindCollectionCopy model = new OrderRemindCollectionCopy();
                model.Currency = data.Currency;
                model.Currencys = data.Currencys;
                model.UpdateTime = data.UpdateTime;
                model.OrderRemindItem = new List<OrderRemindItem>();
                foreach (var v in data)
                {
                    if (v.Orders != null)
                    {
                        // Flattens each order's shop into id, type, identity and nickname fields.
                        // ReadDatas rebuilds an OnlineShop from exactly these fields.
                        v.OrderInfoCopy = v.Orders.Select(e => { return new OrderInfoCopy { OrderID = e.OrderID, MergeFlag = e.MergeFlag, OrderState = e.OrderState, ExpiredDate = e.ExpiredDate, ContactName = e.ContactName, ShopId = e.CurrentShop.ShopId, ShopType = e.CurrentShop.ShopType, ShopIdentity = e.CurrentShop.ShopIdentity, Nickname = e.CurrentShop.Nickname }; }).ToArray();
                    }
                    v.Orders = null;
                    model.OrderRemindItem.Add(v);
                }
                string jsonData = model.ToJsonData();
                // Writes to whichever path _filePath holds at this moment, which may be a shop
                // folder set by LoadData or GetOrderData.
                File.WriteAllText(_filePath, jsonData, Encoding.UTF8);

            }
            catch
            {

            }
        }

        #region OnlineLogisticsInfo

        /// <summary>
        /// totalPage starts at 1, so the first page is always requested. Each call overwrites
        /// totalPage through out, and the loop runs until i passes the latest page count. Progress
        /// goes from 0 to 80 percent; for example, page 2 of 4 gives 40.
        /// </summary>
        private List<OnlineLogisticsInfo> GetLogisticsInfo(OnlineShop shop)
        {
            ILogisticsApi api = LogisticsQmApi.Current;
            List<OnlineLogisticsInfo> logisticsInformation = new List<OnlineLogisticsInfo>();
            int totalPage = 1;
            SetProgress(shop.Nickname, 0);
            for (int i = 1; i <= totalPage; i++)
            {
                var list = api.Getonlinelogisticsinfo(shop, new OnlineLogisticsInfoStatus[] {
                OnlineLogisticsInfoStatus.Logistics_cancel,
                OnlineLogisticsInfoStatus.Logistics_Selleraccept,
                OnlineLogisticsInfoStatus.Logistics_WaitingPickup,
                OnlineLogisticsInfoStatus.Waiting_UploadShipmentInformation,
                OnlineLogisticsInfoStatus.Logistics_PickupCancled,
                OnlineLogisticsInfoStatus.Logistics_UploadshipmentinformationFailed,
                OnlineLogisticsInfoStatus.Logistics_ConfigQingguFailure,
                OnlineLogisticsInfoStatus.Logistics_FreightIntercept,
                OnlineLogisticsInfoStatus.Logistics_FreightFrozen, 
                OnlineLogisticsInfoStatus.Logistics_OthersIntercept,
                OnlineLogisticsInfoStatus.Logistics_FeignsRecepit,
                OnlineLogisticsInfoStatus.ReceivablesReview,
                OnlineLogisticsInfoStatus.RetentionPeriodPickup,
                OnlineLogisticsInfoStatus.AbnormityCannotDeliverGoods,
                OnlineLogisticsInfoStatus.SpecialLabelNotPrinted,
                OnlineLogisticsInfoStatus.ReiectInTransit,
                OnlineLogisticsInfoStatus.TheGoodsAreInTransit,
                OnlineLogisticsInfoStatus.BeingReviewed},i, out totalPage);
                // A page for which IsEmptyAndGreaterThanZero returns false adds nothing to the
                // result.
                if (list.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in list)
                    {
                        logisticsInformation.Add(item);
                    }
                }
                SetProgress(shop.Nickname, (i * 80d) / totalPage);
            }
            return logisticsInformation;
        }
        #endregion

        #region AliOrder
        /// <summary>
        /// Gathers orders from the last 45 days in state WAIT_SELLER_SEND_GOODS, then RISK_CONTROL,
        /// skipping repeated OrderIDs. It then re-fetches all of them in batches of five through
        /// BatchGetOrderByIds. Paging errors propagate to the caller, while batch errors return
        /// null.
        /// </summary>
        private IList<AliOrder> GetAllSendOrders(OnlineShop shop)
        {
            List<AliOrder> orders = new List<AliOrder>();
            int totalPage = 1;
            DateTime dtStart = DateTime.Now.AddDays(-45);
            DateTime dtEnd = DateTime.Now;
            SetProgress(shop.Nickname, 0);
            IOrderApi api = OrderQmApi.Current;
            for (int i = 1; i <= totalPage; i++)
            {
                AliOrder[] ordersInPage = api.GetOrderList(shop, dtStart, dtEnd, AliOrderState.WAIT_SELLER_SEND_GOODS, out totalPage, i);
                foreach (var item in ordersInPage)
                {
                    // The predicate overload of Contains keeps only the first copy of an order
                    // that appears on more than one page.
                    if (!orders.Contains(o => { return o.OrderID == item.OrderID; }))
                    {
                        orders.Add(item);
                    }
                }
                SetProgress(shop.Nickname, (i * 80d) / totalPage);
            }
            // This loop starts with the page count left by the last WAIT_SELLER_SEND_GOODS query,
            // and its first call resets totalPage for RISK_CONTROL. If that earlier query reported
            // zero pages, this loop does not run.
            for (int i = 1; i <= totalPage; i++)
            {
                AliOrder[] ordersInPage = api.GetOrderList(shop, dtStart, dtEnd, AliOrderState.RISK_CONTROL, out totalPage, i);
                foreach (var item in ordersInPage)
                {
                    if (!orders.Contains(o => { return o.OrderID == item.OrderID; }))
                    {
                        orders.Add(item);
                    }
                }
                // Skips the progress update when the page count is zero. Otherwise progress moves
                // from 80 to 90 percent.
                if (totalPage != 0)
                {
                    SetProgress(shop.Nickname, 80 + (i * 10d) / totalPage);
                }
            }
            try
            {



                List<AliOrder> aliorders = new List<AliOrder>();
                var pageCount = 5;
                var curIndex = 0;
                var orderCount = orders.Count();
                var allSkip = 0;
                IEnumerable<AliOrder> enumer;
                List<AliOrder> aliOrderss = new List<AliOrder>();
                // Example with 12 orders: distNum is 3, and the batches take 5, 5 and 2 orders
                // while curIndex goes 0, 5, 10, 12. With zero orders, no batch call is made and an
                // empty list is returned.
                var distNum = Math.Ceiling((double)orders.Count / (double)pageCount);
                for (var num = 0; num < distNum; num++)
                {
                    allSkip = curIndex;
                    if (curIndex + pageCount > orders.Count)
                    {
                        orderCount = (orders.Count - curIndex);
                    }
                    else
                    {
                        orderCount = pageCount;
                    }
                    curIndex += orderCount;
                    enumer = orders.Skip(allSkip).Take(orderCount);

                    // Only orders returned by the batch call reach the result; orders found by
                    // paging but absent from a batch answer drop out.
                    aliOrderss.AddRange(api.BatchGetOrderByIds(shop, enumer.Select(o => o.OrderID).ToArray()).ToList());
                }

                // Removes repeated OrderIDs across batch answers, keeping the first copy.
                foreach (var item in aliOrderss)
                {
                    if (!aliorders.Contains(o => { return o.OrderID == item.OrderID; }))
                    {
                        aliorders.Add(item);
                    }
                }
                return aliorders;
            }
            catch
            {
                // One failed batch discards every order. UpdateData then throws at its first read
                // of aliOrders.Count and returns null for that shop.
                return null;
            }
        }
        #endregion
        /// <summary>
        /// For each incoming item, every Items entry of the same Type gets its Count and TotalPrice
        /// added. Its ContainOrderIds and Orders are replaced with new arrays: existing entries
        /// first, then incoming ones. Nothing is deduplicated, so merging the same collection twice
        /// doubles its totals. Incoming types not present in Items are ignored.
        /// </summary>
        private void ItemsAdd(OrderRemindCollection orderRemind)
        {
            foreach (var r in orderRemind)
            {
                foreach (var v in this.Items)
                {
                    if (v.Type == r.Type)
                    {
                        v.Count += r.Count;
                        v.TotalPrice += r.TotalPrice;
                        var orders1 = new List<OnlineLogisticsInfo>();
                        if (v.ContainOrderIds != null && v.ContainOrderIds.Count() > 0)
                        {
                            orders1.AddRange(v.ContainOrderIds);
                        }
                        if (r.ContainOrderIds != null && r.ContainOrderIds.Count() > 0)
                        {
                            orders1.AddRange(r.ContainOrderIds);
                        }
                        v.ContainOrderIds = orders1.ToArray();
                        var orders2 = new List<AliOrder>();
                        if (v.Orders != null && v.Orders.Count() > 0)
                        {
                            orders2.AddRange(v.Orders);
                        }
                        if (r.Orders != null && r.Orders.Count() > 0)
                        {
                            orders2.AddRange(r.Orders);
                        }
                        v.Orders = orders2.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Fetches authorized shops one at a time and skips the rest. Data is rebuilt after each
        /// successful shop so listeners see partial totals. A shop whose fetch returns null adds
        /// nothing. At the end the accumulated Data is saved to the current _filePath.
        /// </summary>
        public void UpdateData(OnlineShop[] shops)
        {
            foreach (var shop in shops)
            {
                if (shop.Authrized)
                {
                    this.Message = "正在获取 " + shop.Nickname + " 店铺数据...";
                    var orderReminds = UpdateData(shop);
                    if (orderReminds != null)
                    {
                        ItemsAdd(orderReminds);
                        this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                    }
                }
            }
            this.SaveDatas(this.Data);
        }

        /// <summary>
        /// Returns one collection for the shop. The logistics buckets carry ids only; the order
        /// buckets carry ids, orders and USD totals. Any exception returns null.
        /// </summary>
        public OrderRemindCollection UpdateData(OnlineShop shop)
        {
            try
            {
                var totalPrices = new double[OrderRemindCollection.Types.Length];
                var orderIds = new List<OnlineLogisticsInfo>[OrderRemindCollection.Types.Length];
                var orders = new List<AliOrder>[OrderRemindCollection.Types.Length];
                for (int i = 0; i < OrderRemindCollection.Types.Length; i++)
                {
                    totalPrices[i] = 0;
                    orderIds[i] = new List<OnlineLogisticsInfo>();
                    orders[i] = new List<AliOrder>();
                }
                // Uses the same shifted UTC reference as GetOrderData: current UTC minus seven
                // hours.
                var toDayUniversalTime = DateTime.Now.ToUniversalTime().AddHours(-7);
                int waitSendGoodsIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.AllWaitSend);
                int closeScheduledIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.WaitSendFor24Hours);
                int threeDayAfterIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.WaitSendForThreeDays);
                int oneDayAfterIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.WaitSendForOneDays);
                // alreadyPayIndex points at the Abnormal bucket and orderedIndex at SalesReturn.
                int alreadyPayIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.Abnormal);
                int orderedIndex = Array.IndexOf(OrderRemindCollection.Types, OrderRemindType.SalesReturn);

                var aliOrders = GetAllSendOrders(shop);
                // Each logistics record is given this shop, which the cache later stores and
                // ReadDatas reads back.
                var logisticsInformation = GetLogisticsInfo(shop);
                foreach (var order in logisticsInformation)
                { order.Shop = shop; }
                for (int i = 0; i < logisticsInformation.Count; i++)
                {
                    // This progress value is scaled by the order count, not by the logistics
                    // count.
                    SetProgress(shop.Nickname, (i * 85d) / aliOrders.Count);
                    // The first eight statuses go to the Abnormal bucket and the next ten to
                    // SalesReturn. These buckets receive ids only, so their totals stay 0 and
                    // their order lists stay empty. Statuses not listed are ignored.
                    switch (logisticsInformation[i].LogisticsStatus)
                    {
                        case OnlineLogisticsInfoStatus.Logistics_cancel:
                        case OnlineLogisticsInfoStatus.Logistics_Selleraccept:
                        case OnlineLogisticsInfoStatus.Logistics_WaitingPickup:
                        case OnlineLogisticsInfoStatus.Waiting_UploadShipmentInformation:
                        case OnlineLogisticsInfoStatus.Logistics_PickupCancled:
                        case OnlineLogisticsInfoStatus.Logistics_UploadshipmentinformationFailed:
                        case OnlineLogisticsInfoStatus.Logistics_ConfigQingguFailure:
                        case OnlineLogisticsInfoStatus.Logistics_FreightIntercept:
                            orderIds[alreadyPayIndex].Add(logisticsInformation[i]);
                            break;
                        case OnlineLogisticsInfoStatus.Logistics_FreightFrozen:
                        case OnlineLogisticsInfoStatus.Logistics_OthersIntercept:
                        case OnlineLogisticsInfoStatus.Logistics_FeignsRecepit:
                        case OnlineLogisticsInfoStatus.ReceivablesReview:
                        case OnlineLogisticsInfoStatus.RetentionPeriodPickup:
                        case OnlineLogisticsInfoStatus.AbnormityCannotDeliverGoods:
                        case OnlineLogisticsInfoStatus.SpecialLabelNotPrinted:
                        case OnlineLogisticsInfoStatus.ReiectInTransit:
                        case OnlineLogisticsInfoStatus.TheGoodsAreInTransit:
                        case OnlineLogisticsInfoStatus.BeingReviewed:
                            orderIds[orderedIndex].Add(logisticsInformation[i]);
                            break;

                    }
                }
                for (int i = 0; i < aliOrders.Count; i++)
                {
                    // Progress for the order loop runs from 90 to 100 percent.
                    SetProgress(shop.Nickname, 90 + i * 10d / aliOrders.Count);
                    var shopId = aliOrders[i].OrderID;
                    var amount = (double)aliOrders[i].PayAmount;
                    var currencyCode = aliOrders[i].CurrencyCode;
                    if (currencyCode != "USD")
                    {
                        var currentRatio = RateHelper.Current.AllRates.FirstOrDefault(o => { return o.EnName == currencyCode; })?.Rate;
                        var usdRatio = RateHelper.Current.AllRates.FirstOrDefault(o => { return o.EnName == "USD"; })?.Rate;
                        if (currentRatio.HasValue && usdRatio.HasValue)
                        {
                            amount = amount * (double)((double)currentRatio.Value / (double)usdRatio.Value);
                        }
                    }
                    orders[waitSendGoodsIndex].Add(aliOrders[i]);
                    orderIds[waitSendGoodsIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = aliOrders[i].CurrentShop });
                    totalPrices[waitSendGoodsIndex] += amount;
                    if (aliOrders[i].OrderPayTime.HasValue)
                    {
                        if ((toDayUniversalTime - aliOrders[i].OrderPayTime.Value).TotalHours < 24)
                        {
                            orderIds[closeScheduledIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = aliOrders[i].CurrentShop });
                            orders[closeScheduledIndex].Add(aliOrders[i]);
                            totalPrices[closeScheduledIndex] += amount;
                        }
                    }

                    var isAfterData = aliOrders[i].ExpiredDate;
                    if (isAfterData.HasValue)
                    {
                        // Days truncates toward zero here too, so an expiry 23 hours away gives 0
                        // and enters both the three-day and one-day buckets.
                        var day = (isAfterData.Value - DateTime.Now).Days;
                        if (day < 3)
                        {
                            orderIds[threeDayAfterIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = aliOrders[i].CurrentShop });
                            orders[threeDayAfterIndex].Add(aliOrders[i]);
                            totalPrices[threeDayAfterIndex] += amount;
                            if (day < 1)
                            {
                                orderIds[oneDayAfterIndex].Add(new OnlineLogisticsInfo() { OrderId = shopId, Shop = aliOrders[i].CurrentShop });
                                orders[oneDayAfterIndex].Add(aliOrders[i]);
                                totalPrices[oneDayAfterIndex] += amount;
                            }
                        }

                    }
                }


                // A USD rate of 0 makes the conversion ratio infinite, so any positive amount
                // becomes infinity. Such totals are reset to 0.
                for (int i = 0; i < totalPrices.Length; i++)
                {
                    if (totalPrices[i] == double.PositiveInfinity)
                    {
                        totalPrices[i] = 0;
                    }
                }
                return CreateData(totalPrices, orderIds, orders);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// For each authorized shop, reads the cache in that shop's folder. A cache older than six
        /// hours is replaced by a live fetch stamped with the current time, and the fetch is not
        /// saved. A fresher cache is merged as it is. Data takes the newest stamp. _shops and Items
        /// must be set beforehand.
        /// </summary>
        public void LoadData()
        {
            List<DateTime> updateList = new List<DateTime>();
            foreach (var shop in this._shops)
            {
                if (shop.Authrized)
                {
                    this._filePath = System.IO.Path.Combine(shop.GetShopDBPath(true), "OrderRemind.dat");
                    OrderRemindCollection orderReminds = this.ReadDatas();
                    if (orderReminds != null)
                    {
                        TimeSpan span = DateTime.Now - orderReminds.UpdateTime;
                        // A cache exactly six hours old still counts as fresh here.
                        if (span.TotalHours > 6)
                        {
                            var remind = this.UpdateData(shop);
                            // The current time is recorded even when the fetch returned null.
                            updateList.Add(DateTime.Now);
                            if (remind != null)
                            {
                                ItemsAdd(remind);
                            }

                        }
                        else
                        {
                            updateList.Add(orderReminds.UpdateTime);
                            ItemsAdd(orderReminds);
                        }
                        this.Data = new OrderRemindCollection(this.Items, updateList.Max());
                    }

                }
            }
        }
        /// <summary>
        /// Returns the selected-shop lines, or null on any read error.
        /// </summary>
        public string[] Reader()
        {
            try
            {
                return File.ReadAllLines(AppUtility.GetSettingFileName(Key));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Starts from associated shops that are TaoBao, displayed and authorized. If the selection
        /// file exists, only shops whose ids it lists are kept, in file order.
        /// </summary>
        public List<OnlineShop> GetChoiceShop()
        {
            List<OnlineShop> filterShops = new List<OnlineShop>();
            List<OnlineShop> allShops = new List<OnlineShop>();
            allShops = AppContext.AssociatedShops.Where(t => t.ShopType == JSON.GTA.API.Contract.ShopType.TaoBao && t.IsDisplay && t.Authrized)?.ToList();
            if (File.Exists(AppUtility.GetSettingFileName(Key)))
            {
                var fileData = Reader();
                if (fileData != null && fileData.Any())
                {
                    foreach (var item in fileData)
                    {
                        // Each line is passed to ToInt32 and matched against ShopId. Lines
                        // matching no shop are skipped, and a repeated id adds the same shop
                        // again.
                        var shop = allShops.FirstOrDefault(i => i.ShopId == item.ToInt32());
                        if (shop != null)
                        {
                            filterShops.Add(shop);
                        }
                    }
                }
            }
            else
            {
                // With no selection file every eligible shop is used. An existing file that is
                // empty or unreadable yields an empty list instead.
                filterShops.AddRange(allShops);
            }
            return filterShops;
        }

        /// <summary>
        /// Does nothing while a fetch is running. Otherwise it restarts from zeroed items so
        /// earlier totals are not added twice.
        /// </summary>
        public void Refresh()
        {
            if (!this.IsWaiting)
            {
                this.IsWaiting = true;
                this._shops = GetChoiceShop().ToArray();
                if (this._shops != null)
                {
                    this.Items = this.InitItems();
                    this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                    ThreadProxy.Execute(UpdateData, this._shops, DefaultCallback);
                }

                else
                {
                    this.Items = this.InitItems();
                    this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                    ThreadProxy.Execute<OnlineShop, OrderRemindCollection>(UpdateData, AppContext.CurrentShop, DefaultCallback);
                }

            }

        }

        /// <summary>
        /// Shows any error in a dialog, then merges an OrderRemindCollection result into Items and
        /// rebuilds Data. Only that result, not the merged Data, is saved to _filePath. SaveDatas
        /// nulls the result's Orders after the merge, while Items keep theirs in the new arrays
        /// ItemsAdd built. IsWaiting is cleared in every case, so Refresh can run again.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowDialogMessage(result.Error.Message);
            }
            if (result.Result != null)
            {
                var reminds = result.Result as OrderRemindCollection;
                if (reminds != null)
                {
                    ItemsAdd(reminds);
                    this.Data = new OrderRemindCollection(this.Items, DateTime.Now);
                    SaveDatas(reminds);
                }
            }
            this.IsWaiting = false;

        }

        private void SetProgress(string shopName, double progress)
        {
            // Formats the localized progress text with the shop name and percentage. This is
            // called from the worker thread during fetches.
            this.Message = string.Format(Lang.UpdateOrderRemindProgress, shopName, progress);
        }

        /// <summary>
        /// Shops to process. Set by the constructor and Refresh; read by GetOrderData and LoadData.
        /// </summary>
        private OnlineShop[] _shops;

        /// <summary>
        /// Returns new zeroed items, one per Types entry, with null arrays. ItemsAdd accepts null
        /// arrays when merging.
        /// </summary>
        public OrderRemindItem[] InitItems()
        {
            return new OrderRemindItem[] {
                    new OrderRemindItem(Types[0], 0, null,null),
                    new OrderRemindItem(Types[1], 0, null,null),
                    new OrderRemindItem(Types[2], 0, null,null),
                    new OrderRemindItem(Types[3], 0, null,null),
                    new OrderRemindItem(Types[4], 0, null,null),
                    new OrderRemindItem(Types[5], 0, null,null)
                };
        }

        private OrderRemindItem[] _items;
        /// <summary>
        /// A change is raised only when the array reference is replaced. ItemsAdd changes entries
        /// in place without notifying, so merges become visible through the Data rebuild that
        /// follows each ItemsAdd call.
        /// </summary>
        public OrderRemindItem[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                if (this._items != value)
                {
                    this._items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        private OrderRemindCollection _data;
        /// <summary>
        /// Raises a change only when the new value differs by != from the current one. Callers
        /// rebuild Data after each merge so listeners are notified.
        /// </summary>
        public OrderRemindCollection Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (this._data != value)
                {
                    this._data = value;
                    OnPropertyChanged("Data");
                }
            }
        }


        /// <summary>
        /// NonSerialized keeps subscribed handlers out of binary serialization of this object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isWaiting;
        /// <summary>
        /// True while a fetch is pending. Refresh checks it; DefaultCallback and the constructor's
        /// cache path clear it.
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _message;
        /// <summary>
        /// Status and progress text for the view. Only this class sets it, from the constructor,
        /// UpdateData and SetProgress.
        /// </summary>
        public string Message
        {
            get
            {
                return this._message;
            }
            private set
            {
                if (this._message != value)
                {
                    this._message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
    }
}
