using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// The order page's work on the orders of all its shops (the first commit's page calls these
    /// and no piece holds them): loading, search and filter, tab counts, downloading, stock
    /// delivery and buyer levels. Per-shop work hands on to the shop's Order.
    /// </summary>
    public partial class MSOrderBLL
    {
        private SearchInfo _searchValue;
        private AliOrder _selectedItem;
        private List<AliOrder> _initializedOrders;

        /// <summary>
        /// The search box (keyword, option, state, dates, product type).
        /// </summary>
        public SearchInfo SearchValue
        {
            get { return _searchValue ?? (_searchValue = new SearchInfo()); }
        }

        /// <summary>
        /// The order selected in the list.
        /// </summary>
        public AliOrder SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public void SetMessage(string message)
        {
            WaitMessage = message;
        }

        /// <summary>
        /// The order by id from the order store (null when the id is empty or not found).
        /// </summary>
        public AliOrder GetOrderForLocal(long? orderId)
        {
            return orderId.HasValue ? GetOrderForLocal(orderId.Value) : null;
        }

        private ReadOnlyCollection<OrderBatchSubmitInfo> _batchSubmitTimes = new ReadOnlyCollection<OrderBatchSubmitInfo>(new List<OrderBatchSubmitInfo>());

        /// <summary>
        /// The times packages were submitted to the online logistics in one batch, newest first,
        /// with the number of packages of each (the search's batch choice).
        /// </summary>
        public ReadOnlyCollection<OrderBatchSubmitInfo> BatchSubmitTimes
        {
            get { return _batchSubmitTimes; }
            private set
            {
                _batchSubmitTimes = value;
                OnPropertyChanged("BatchSubmitTimes");
            }
        }

        /// <summary>
        /// Gathers the batch submit times again from the orders' packages.
        /// </summary>
        public void SetBatchSubmitTime()
        {
            var times = Datas.ToArray()
                .SelectMany(o => o.OrderPacketInfoList ?? new OrderPacketInfo[0])
                .Where(p => p != null && p.LogisticsOnlineDeliveryTime.HasValue)
                .GroupBy(p => p.LogisticsOnlineDeliveryTime.Value)
                .OrderByDescending(g => g.Key)
                .Select(g => new OrderBatchSubmitInfo { SubmitTime = g.Key, Count = g.Count() })
                .ToList();
            BatchSubmitTimes = new ReadOnlyCollection<OrderBatchSubmitInfo>(times);
        }

        #region Filter and counts

        /// <summary>
        /// The list's filter: an order shows when the selected tab, the applied search and the
        /// selected custom filter all accept it.
        /// </summary>
        public bool Filter(object item)
        {
            var order = item as AliOrder;
            if (order == null)
                return false;
            return InTab(SelectedCategory, order) && SearchValue.Filter(order) && FilterCustom(order);
        }

        private bool FilterCustom(AliOrder order)
        {
            return SelectFilterItem == null || order.IsMeetConditions(SelectFilterItem);
        }

        private static bool InTab(Category category, AliOrder order)
        {
            if (category == null)
                return true;
            var setting = (order.CurrentShop == null ? null : order.CurrentShop.Setting as AliShopSetting) ?? new AliShopSetting();
            return category.Filter(order, setting.IsVisibilityVirtualDeliver, setting.IsVisibilitySalesReturnForWaitSend, setting.IsVisibilityFreezeForWaitSend);
        }

        /// <summary>
        /// Recounts each tab over the orders that pass the search and the custom filter, and
        /// returns the ids of the orders that pass the search.
        /// </summary>
        public List<long> ReCount()
        {
            var found = new List<long>();
            var passed = new List<AliOrder>();
            foreach (var order in Datas.ToArray())
            {
                if (order == null || !SearchValue.Filter(order))
                    continue;
                found.Add(order.OrderID);
                if (FilterCustom(order))
                    passed.Add(order);
            }
            foreach (var category in Categories)
            {
                category.Count = passed.Count(o => InTab(category, o));
            }
            return found;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Reads each shop's orders of its default load range from the order store (on a worker
        /// thread); EndInitialize shows them.
        /// </summary>
        public void BeginInitialize()
        {
            IsWaiting = true;
            WaitMessage = "正在加载订单...";
            var orders = new List<AliOrder>();
            foreach (var shop in Shops)
            {
                orders.AddRange(LoadShopOrders(shop));
            }
            _initializedOrders = orders;
        }

        /// <summary>
        /// Shows the orders read by BeginInitialize (on the page's thread) and recounts the tabs.
        /// </summary>
        public void EndInitialize()
        {
            if (_initializedOrders != null)
            {
                Datas = new ObservableCollection<AliOrder>(_initializedOrders);
                _initializedOrders = null;
            }
            ReCount();
            IsWaiting = false;
            LoadingDataFinish?.Invoke(this, EventArgs.Empty);
        }

        private IList<AliOrder> LoadShopOrders(OnlineShop shop)
        {
            var setting = shop.Setting as AliShopSetting ?? ShopSetting;
            var span = DateTimeSpan.OrderItems.FirstOrDefault(i => i.Value == setting.OrderDefaultLoadValue && i.Unit == setting.OrderDefaultLoadUnit)
                ?? DateTimeSpan.OrderItems.FirstOrDefault();
            var orders = _orderDAL.GetOrderList(shop, MarkBLL.Instance.Items.ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), span.GetDatetime);
            return DALFactory.EnsureInstance.CreateOnlineDeliveryDAL().SetPackageDeclareValue(shop, orders.ToList());
        }

        /// <summary>
        /// Loads the sent-off and finished orders created from span's start up to endTime (the
        /// range already loaded starts there) and adds them to the list.
        /// </summary>
        public void LoadSendOffAndFinishOrderAll(DateTimeSpan span, DateTime? endTime, GTATask task)
        {
            DateTime from = span.GetDatetime;
            var marks = MarkBLL.Instance.Items.ToArray();
            var ways = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
            foreach (var shop in Shops)
            {
                if (task != null)
                    task.Message = string.Format("正在加载店铺【{0}】{1}的已发货和已完成订单...", shop.Nickname, span.Title);
                var orders = _orderDAL.GetOrderList(shop, marks, ways, endTime, false).Where(o => o.OrderBeginDate >= from).ToList();
                orders = DALFactory.EnsureInstance.CreateOnlineDeliveryDAL().SetPackageDeclareValue(shop, orders);
                foreach (var order in orders)
                {
                    Datas.InsertOrReplaceForThread(order, Compare);
                }
            }
        }

        #endregion

        #region Download

        /// <summary>
        /// Downloads the shops' orders in the given states (created between the dates; none: the
        /// last 180 days) as one task per shop, then shows each shop's orders again.
        /// </summary>
        public void DownloadShopOrder(OnlineShop[] shops, DateTime? startCreateDate, DateTime? endCreateDate, AliOrderState[] states,
            bool isSyncMsgCount, bool isLogistics, bool isInventory, bool isOrderRemark, bool isAuto = false)
        {
            if (shops == null || shops.Length == 0)
                return;
            var pending = shops.Length;
            IsDownloading = true;
            foreach (var shop in shops)
            {
                var task = new GTATask(string.Format("{0}【{1}】", Lang.DownloadOrderTaskTitle, shop.Nickname),
                    new Action<OnlineShop, GTATask>((s, t) => DownloadShop(s, startCreateDate, endCreateDate, states, isSyncMsgCount, isLogistics, isInventory, isOrderRemark, t)),
                    true, false, shop, null);
                task.TaskCompleted += (sender, e) =>
                {
                    if (System.Threading.Interlocked.Decrement(ref pending) == 0)
                    {
                        IsDownloading = false;
                        DownloadFinishEvent?.Invoke();
                    }
                };
                TaskEngine.AddTask(task);
            }
        }

        private void DownloadShop(OnlineShop shop, DateTime? startCreateDate, DateTime? endCreateDate, AliOrderState[] states,
            bool isSyncMsgCount, bool isLogistics, bool isInventory, bool isOrderRemark, GTATask task)
        {
            Order.EnsureInstance(shop).GetOrders(startCreateDate, endCreateDate, states, isSyncMsgCount, isInventory, isLogistics, isOrderRemark, task);
            foreach (var order in LoadShopOrders(shop))
            {
                Datas.InsertOrReplaceForThread(order, Compare);
            }
        }

        /// <summary>
        /// Downloads one order again from its shop.
        /// </summary>
        public void DownloadSingle(AliOrder order)
        {
            if (order == null)
                return;
            DownloadSelect(new[] { order });
        }

        /// <summary>
        /// Orders by id (the order-id search): those not in the list are read from the order store
        /// or downloaded from the shops; archived ones are only named. Returns the message for the
        /// page (empty when every order was found).
        /// </summary>
        public string LoadOrDownloadTheOrders(long[] orderIds)
        {
            var messages = new List<string>();
            var archived = new List<long>();
            var failed = new List<long>();
            var marks = MarkBLL.Instance.Items.ToArray();
            var ways = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
            foreach (long orderId in orderIds.Distinct())
            {
                if (Datas.Any(o => o.OrderID == orderId || (o.MergeFlag && o.ChildOrders != null && o.ChildOrders.Any(c => c.OrderID == orderId))))
                    continue;
                int total;
                if (orderArchiveBLL.QueryArchiveOrders(new AliOrderArchiveSeach { Year = 0, OrderIds = new[] { orderId } }, 0, 10, out total).Count > 0)
                {
                    archived.Add(orderId);
                    continue;
                }
                AliOrder order = null;
                foreach (var shop in Shops)
                {
                    if (_orderDAL.Exist(shop, orderId))
                    {
                        order = _orderDAL.GetOrder(shop, marks, ways, orderId);
                        break;
                    }
                }
                try
                {
                    order = order ?? GetOrderForOnline(orderId, true);
                    Datas.InsertOrReplaceForThread(order.OwnOrder ?? order, Compare);
                }
                catch (Exception)
                {
                    failed.Add(orderId);
                }
            }
            if (archived.Count > 0)
                messages.Add(string.Format("订单{0}已归档", string.Join(",", archived)));
            if (failed.Count > 0)
                messages.Add(string.Format("订单{0}未找到", string.Join(",", failed)));
            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>
        /// The shop's online orders waiting to be sent whose time to ship ends within warnningFate
        /// days (at least one); allOrders gets every waiting order of the shop.
        /// </summary>
        public AliOrder[] GetOrders3(OnlineShop shop, ref List<AliOrder> allOrders, int warnningFate)
        {
            var waiting = new List<AliOrder>();
            var orders = Order.EnsureInstance(shop).GetOrders3(shop, ref waiting);
            if (allOrders == null)
                allOrders = new List<AliOrder>();
            allOrders.AddRange(waiting);
            int days = Math.Max(warnningFate, 1);
            return waiting.Where(o => o.ExpiredDate.HasValue && (o.ExpiredDate.Value - DateTime.Now).TotalDays < days)
                .Union(orders).Distinct().ToArray();
        }

        /// <summary>
        /// Downloads the orders' details, one task per shop.
        /// </summary>
        public void GetOrderDetails(AliOrder[] orders)
        {
            if (orders == null)
                return;
            foreach (var group in orders.Where(o => o != null && o.CurrentShop != null).GroupBy(o => o.CurrentShop))
            {
                Order.EnsureInstance(group.Key).GetOrderDetails(group.ToArray());
            }
        }

        /// <summary>
        /// Creates the carrier's orders for the orders, per shop.
        /// </summary>
        public void CreateOrdersForSmt(LogisticsCompany company, AliOrder[] orders)
        {
            foreach (var group in orders.GroupBy(o => o.CurrentShop))
            {
                Order.EnsureInstance(group.Key).CreateOrdersForSmt(company, group.ToArray());
            }
        }

        #endregion

        #region Stock delivery

        /// <summary>
        /// Stock delivery (deducting the stock) of the orders' packages, per shop.
        /// </summary>
        public OperateResult Delivery(AliOrder[] orders, string message, bool isPre, Action<string> setMessage)
        {
            int success = 0, fail = 0;
            foreach (var group in orders.GroupBy(o => o.CurrentShop))
            {
                var result = Order.EnsureInstance(group.Key).Delivery(group.ToArray(), message, setMessage, isPre);
                success += result.Success;
                fail += result.Fail;
            }
            return new OperateResult(success, fail);
        }

        /// <summary>
        /// 出库（扣库存）
        /// </summary>
        public OperateResult Delivery(AliOrder[] orders)
        {
            IsWaiting = true;
            return Delivery(orders, "出库(扣库存)", false, SetMessage);
        }

        /// <summary>
        /// 预报采购
        /// </summary>
        public OperateResult ForecastDeliverty(AliOrder[] orders)
        {
            IsWaiting = true;
            return Delivery(orders, "采购预报", true, SetMessage);
        }

        public void DeliveryCallback(ThreadProxyCallbackResult result)
        {
            ShowDeliveryResult(result, "选中项已全部出库（扣库存）成功。", "批量出库（扣库存）操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息");
        }

        public void ForecastDeliveryCallback(ThreadProxyCallbackResult result)
        {
            ShowDeliveryResult(result, "选中项已全部预报采购成功。", "批量预报采购操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息");
        }

        private void ShowDeliveryResult(ThreadProxyCallbackResult result, string allDone, string someFailed)
        {
            IsWaiting = false;
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                return;
            }
            var operate = result.Result as OperateResult;
            if (operate == null || operate.Fail == 0)
                UserInterfaceFactory.Message.ShowMessage(allDone);
            else
                UserInterfaceFactory.Message.ShowMessage(string.Format(someFailed, operate.Success, operate.Fail));
        }

        #endregion

        #region Buyer level

        /// <summary>
        /// Queries the buyers' levels from their shops again and keeps them (level store and order
        /// store).
        /// </summary>
        public void BatchQueryBuyerLevel(BuyerPersonInfo[] buyers)
        {
            foreach (var buyer in buyers)
            {
                BatchQueryBuyerLevel(buyer);
            }
        }

        /// <summary>
        /// Queries one buyer's level from the buyer's shop again and keeps it.
        /// </summary>
        public static void BatchQueryBuyerLevel(BuyerPersonInfo buyer)
        {
            if (buyer == null || string.IsNullOrWhiteSpace(buyer.LoginId) || buyer.CurrentShop == null)
                return;
            var level = OrderQmApi.Current.QueryAccountLevel(buyer.CurrentShop, new[] { buyer.LoginId })?.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(level))
                return;
            DALFactory.EnsureInstance.CreateBuyerLevelDAL().SaveOrReplate(buyer.LoginId, level);
            if (buyer.AccountLevel != level)
            {
                buyer.AccountLevel = level;
                DALFactory.EnsureInstance.CreateMSOrderDAL().UpdateBuyer(buyer.CurrentShop, buyer);
            }
        }

        #endregion
    }
}
