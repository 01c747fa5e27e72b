/*
 * Shows and tracks the logistics of order packets: each packet is wrapped in a Data item whose
 * query result sets its status and its bit-flag categories, and the view model keeps a
 * per-category count for the view to show. On construction every packet starts as WaitQuery, and a
 * BackgroundWorker queries all of them once through OrderBLL; Refresh reruns the query for chosen
 * items with the same worker. When an item's categories change, it calls back into
 * OnCategoryKeysChanged, which moves the counts and posts UpdateData so the bound list redraws
 * that row. Search and Reset rebuild Items and Categories from the unfiltered ItemsInit through
 * Init. The view model also exports track data through ThreadProxy and extends buyer accept-goods
 * time order by order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using System.Collections.ObjectModel;
using JSON.GTA.Utilities;
using System.Threading;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 物流追踪 ViewModel
    /// </summary>
    public class TrackLogisticsViewModel : INotifyPropertyChanged, IDisposable
    {
        #region 集合
        /// <summary>
        /// 所有分类。
        /// </summary>
        [Flags]
        public enum CategoryKey
        {
            /// <summary>
            /// Values are single bits so that one Data can hold several categories at once through
            /// bitwise OR, for example Transit | NondeliveryFor37 = 0x11; All is zero, so a bitwise
            /// test against it is never true and Category.Filter treats it separately.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Name = "所有订单")]
            All = 0x00,
            [System.ComponentModel.DataAnnotations.Display(Name = "37天未到达")]
            NondeliveryFor37 = 0x01,
            [System.ComponentModel.DataAnnotations.Display(Name = "即将过期且未到达")]
            NondeliveryForWillExpireSoon = 0x02,
            [System.ComponentModel.DataAnnotations.Display(Name = "未查询到")]
            NotQuery = 0x04,
            [System.ComponentModel.DataAnnotations.Display(Name = "5天未查询到")]
            NotQueryFor5 = 0x08,
            [System.ComponentModel.DataAnnotations.Display(Name = "运输中")]
            Transit = 0x10,
            [System.ComponentModel.DataAnnotations.Display(Name = "已签收")]
            Delivered = 0x40,
            [System.ComponentModel.DataAnnotations.Display(Name = "等待查询")]
            WaitQuery = 0x80,
            [System.ComponentModel.DataAnnotations.Display(Name = "已完成且未收货")]
            AchieveNotReceiving = 0x100
        }

        /// <summary>
        /// 状态
        /// </summary>
        public enum Status
        {
            [System.ComponentModel.DataAnnotations.Display(Name = "没有查到")]
            NotQuery = 0,
            [System.ComponentModel.DataAnnotations.Display(Name = "运输途中")]
            Transit = 1,
            [System.ComponentModel.DataAnnotations.Display(Name = "已签收")]
            Delivered = 2,
            [System.ComponentModel.DataAnnotations.Display(Name = "等待查询")]
            WaitQuery = 3,
            [System.ComponentModel.DataAnnotations.Display(Name = "查询中")]
            Querying = 4,
            [System.ComponentModel.DataAnnotations.Display(Name = "查询出错")]
            Error = 5
        }

        /// <summary>
        /// 数据
        /// </summary>
        public class Data : INotifyPropertyChanged
        {
            /// <summary>
            /// 初始化
            /// </summary>
            public Data(OrderPacketInfo packet, Action<Data, CategoryKey> onCategoryKeysChanged)
            {
                // Both arguments are required: the packet supplies the day counts and query
                // inputs, and the callback is invoked on every change of CategoryKeys so the owner
                // can keep its category counts in step.
                if (packet == null)
                    throw new ArgumentNullException("packet");

                if (onCategoryKeysChanged == null)
                    throw new ArgumentNullException("onCategoryKeysChanged");

                Packet = packet;
                _onCategoryKeysChanged = onCategoryKeysChanged;
                // Every new item starts as WaitQuery, which is why the first Init can set the
                // WaitQuery count to the full item count without scanning.
                _categoryKeys = CategoryKey.WaitQuery;
                _status = Status.WaitQuery;

                if (Packet.ShipOrder != null)
                {
                    if (Packet.ShipOrder.SendGoodsTime != null)
                    {
                        // Whole days are rounded, so a packet sent 10.6 days ago gives 11;
                        // ShippedDays stays null when the send time is missing or the rounded
                        // value falls outside 0 to 255 and so cannot fit in a byte.
                        var shippedDays = Math.Round((DateTime.Now - Packet.ShipOrder.SendGoodsTime.Value).TotalDays, 0);
                        if (shippedDays >= 0 && shippedDays <= byte.MaxValue)
                            ShippedDays = (byte)shippedDays;
                    }

                    if (Packet.ShipOrder.ExpiredDate != null)
                    {
                        // Counts the days left until the expiry date in the same way, so an
                        // already expired order (negative days) or one more than 255 days away
                        // leaves ExpiredDays null.
                        var expirdDays = Math.Round((Packet.ShipOrder.ExpiredDate.Value - DateTime.Now).TotalDays, 0);
                        if (expirdDays >= 0 && expirdDays <= byte.MaxValue)
                            ExpiredDays = (byte)expirdDays;
                    }
                }
            }

            private Action<Data, CategoryKey> _onCategoryKeysChanged;

            private LogisticsTrackingResult[] _result;
            private CategoryKey _categoryKeys;
            private Status _status;
            private string _message;

            #region 公共属性

            /// <summary>
            /// 包裹
            /// </summary>
            public OrderPacketInfo Packet { get; private set; }

            /// <summary>
            /// 已发货天数
            /// </summary>
            public byte? ShippedDays { get; private set; }

            /// <summary>
            /// 距离订单失效剩余天数
            /// </summary>
            public byte? ExpiredDays { get; private set; }

            /// <summary>
            /// 物流结果
            /// </summary>
            public LogisticsTrackingResult[] Result
            {
                get { return _result; }
                set
                {
                    _result = value;
                    OnPropertyChanged("Result");

                    // Setting a result recomputes the categories from scratch; assigning
                    // CategoryKeys at the end fires the owner callback only when the combined
                    // value actually differs.
                    var ck = CategoryKey.All;
                    if (value != null && value.Length > 0)
                    {
                        // A non-empty result counts as in transit; the extra flags are then added
                        // in turn, for example ShippedDays 40, ExpiredDays 1 and state
                        // WAIT_BUYER_ACCEPT_GOODS give 0x10 | 0x100 | 0x01 | 0x02 = 0x113.
                        Status = Status.Transit;
                        ck |= CategoryKey.Transit;

                        if (Packet.ShipOrder.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                            ck |= CategoryKey.AchieveNotReceiving;
                        // ShippedDays and ExpiredDays are nullable, so when either is null its
                        // lifted comparison is false and that flag is not added.
                        if (ShippedDays >= 37)
                            ck |= CategoryKey.NondeliveryFor37;
                        if (ExpiredDays < 3)
                            ck |= CategoryKey.NondeliveryForWillExpireSoon;
                    }
                    else
                    {
                        Status = Status.NotQuery;
                        // A null or empty result replaces the flags instead of adding to them, so
                        // Transit and the other flags from an earlier result are dropped.
                        ck = CategoryKey.NotQuery;

                        if (ShippedDays >= 5)
                            ck |= CategoryKey.NotQueryFor5;
                    }

                    CategoryKeys = ck;
                }
            }

            /// <summary>
            /// 分类
            /// </summary>
            public CategoryKey CategoryKeys
            {
                get { return _categoryKeys; }
                set
                {
                    // The old value is passed to the callback so the owner can decrement the
                    // categories the item leaves and increment the ones it enters.
                    if (_categoryKeys != value)
                    {
                        var oldValue = _categoryKeys;
                        _categoryKeys = value;
                        OnPropertyChanged("CategoryKeys");

                        _onCategoryKeysChanged(this, oldValue);
                    }
                }
            }

            /// <summary>
            /// 状态
            /// </summary>
            public Status Status
            {
                get { return _status; }
                set
                {
                    if (_status != value)
                    {
                        _status = value;
                        OnPropertyChanged("Status");
                    }
                }
            }

            /// <summary>
            /// 消息
            /// </summary>
            public string Message
            {
                get { return _message; }
                set
                {
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }
            #endregion

            #region 实现 INotifyPropertyChanged
            /// <summary>
            /// 实现 INotifyPropertyChanged
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 属性值改变引发事件
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }

        /// <summary>
        /// Stands for one filter tab: its Key is a single CategoryKey bit, and Count holds how many
        /// items currently carry that bit.
        /// </summary>
        public class Category : INotifyPropertyChanged
        {
            public Category(CategoryKey key)
            {
                Key = key;
                // Titles come from the language resources, except AchieveNotReceiving, which uses
                // the enum's Display name.
                switch (Key)
                {
                    case CategoryKey.All: Title = GTA.Lang.TrackCategoryKeyAll; break;
                    case CategoryKey.NondeliveryFor37: Title = GTA.Lang.TrackCategoryKeyNondeliveryFor37; break;
                    case CategoryKey.NotQuery: Title = GTA.Lang.TrackCategoryKeyNotQuery; break;
                    case CategoryKey.NotQueryFor5: Title = GTA.Lang.TrackCategoryKeyNotQueryFor5; break;
                    case CategoryKey.Transit: Title = GTA.Lang.TrackCategoryKeyTransit; break;
                    case CategoryKey.NondeliveryForWillExpireSoon: Title = GTA.Lang.TrackCategoryKeyNondeliveryForWillExpireSoon; break;
                    case CategoryKey.Delivered: Title = GTA.Lang.TrackCategoryKeyDelivered; break;
                    case CategoryKey.WaitQuery: Title = GTA.Lang.TrackCategoryKeyWaitQuery; break;
                    case CategoryKey.AchieveNotReceiving: Title = ((CategoryKey.AchieveNotReceiving)).GetDisplayName(); break;
                }
            }

            public CategoryKey Key { get; private set; }
            public string Title { get; private set; }

            public bool Filter(Data data)
            {
                // Key 0 (All) accepts every item; any other key accepts an item whose flags share
                // at least one bit with it.
                return Key == 0 || (data.CategoryKeys & Key) > 0;
            }

            private int _count;
            public int Count
            {
                get { return _count; }
                set
                {
                    if (_count != value)
                    {
                        _count = value;
                        OnPropertyChanged("Count");
                    }
                }
            }

            #region 实现 INotifyPropertyChanged
            /// <summary>
            /// 实现 INotifyPropertyChanged
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 属性值改变引发事件
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
        #endregion

        #region 成员变量
        /// <summary>
        /// Kept as fields so that Init can fix the All and WaitQuery counts directly; _allCategory
        /// is always placed first in Categories, which OnCategoryKeysChanged depends on when it
        /// skips index 0.
        /// </summary>
        private Category _allCategory;
        private Category _waitQueryCategory;
        private BackgroundWorker _worker;
        /// <summary>
        /// Batch handed from Load to the worker thread, which reads it in _worker_DoWork.
        /// </summary>
        private Data[] _waitDatas;
        private Window _owner;
        /// <summary>
        /// Full, unfiltered set of items built once in the constructor; Search, Reset and the text
        /// match all read from it, while Items holds only the current view.
        /// </summary>
        private ObservableCollection<Data> ItemsInit;

        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="orders">订单</param>
        public TrackLogisticsViewModel(Window owner, Order orderBLL, IEnumerable<AliOrder> orders)
        {
            // A null orders sequence, or an order with a null packet list, adds no items, and Init
            // then runs with an empty list.
            OrderBLL = orderBLL;
            _owner = owner;
            ItemsInit = new ObservableCollection<Data>();

            if (orders != null)
            {
                foreach (var order in orders)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (var packet in order.OrderPacketInfoList)
                        {
                            ItemsInit.AddForThread(new Data(packet, OnCategoryKeysChanged));
                        }
                    }
                }
            }
            // The first Init creates the worker and starts the initial query for every item.
            Init(ItemsInit.ToList(), true);
        }

        /// <summary>
        /// Replaces the visible Items and the whole Categories array, and selects All; counts are
        /// either set up for the first load or recomputed from each item's current flags.
        /// </summary>
        private void Init(List<Data> items, bool isFristInit = false)
        {
            Items = new ObservableCollection<Data>(items);
            _allCategory = new Category(CategoryKey.All) { Count = Items.Count };
            SelectedCategory = _allCategory;

            // On the first load each item is still WaitQuery from its constructor, so WaitQuery
            // starts at the full count and the others at zero; the worker's callbacks then move
            // the counts as results arrive.
            if (isFristInit)
            {
                _waitQueryCategory = new Category(CategoryKey.WaitQuery) { Count = Items.Count };
            }
            else
            {
                // Starts at zero because the loop below counts WaitQuery items like any other
                // category; seeding it with the item count would count them twice.
                _waitQueryCategory = new Category(CategoryKey.WaitQuery) { Count = 0 };
            }

            Categories = new Category[]
            {
                _allCategory,
                _waitQueryCategory,
                new Category(CategoryKey.AchieveNotReceiving),
                new Category(CategoryKey.NondeliveryFor37),
                new Category(CategoryKey.NondeliveryForWillExpireSoon),
                new Category(CategoryKey.NotQuery),
                new Category(CategoryKey.NotQueryFor5),
                new Category(CategoryKey.Transit),
                new Category(CategoryKey.Delivered)
            };
            // The worker and its handlers are created only on the first call, so later calls from
            // Search and Reset reuse the same worker.
            if (isFristInit)
            {
                _worker = new BackgroundWorker();
                _worker.DoWork += _worker_DoWork;
                _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;

                //加载数据
                Load(Items.ToArray(), false);
            }
            else
            {
                // The All category is left at Items.Count because its zero key never matches the
                // bitwise test; for example, an item with Transit | NondeliveryFor37 adds one to
                // both of those tabs.
                foreach (var t in items)
                {
                    foreach (var category in Categories)
                    {
                        if ((t.CategoryKeys & category.Key) > 0)
                            category.Count++;
                    }
                }
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 订单业务逻辑
        /// </summary>
        public Order OrderBLL { get; private set; }
        #endregion

        #region 加载数据

        /// <summary>
        /// IsLoading is raised before starting so that Refresh will not start the worker a second
        /// time while it is busy.
        /// </summary>
        private void Load(Data[] datas, bool isRefresh)
        {
            IsLoading = true;
            LoadProgress = 0;
            _waitDatas = datas;

            // Runs _worker_DoWork on a background thread with the isRefresh flag as its argument.
            _worker.RunWorkerAsync(isRefresh);
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Without a license no item is queried, and a false result makes the completion
            // handler close the owner window.
            if (OrderBLL.IsLicense)
            {
                var progressValue = 0f;

                foreach (var item in _waitDatas)
                {
                    // Each item is first put back to WaitQuery, which fires the category callback
                    // and moves its count back into the WaitQuery tab before the query runs.
                    item.Status = Status.WaitQuery;
                    item.CategoryKeys = CategoryKey.WaitQuery;

                    if (item.Packet != null && !string.IsNullOrEmpty(item.Packet.TrackingNumber))
                    {
                        try
                        {
                            // Runs on the worker thread, so the Result setter, and through it the
                            // category callback, also run there; the list update is posted to the
                            // synchronization context from the callback.
                            item.Result = OrderBLL.QueryTrackingResult(
                                item.Packet.Logistics.ServiceName,
                                item.Packet.TrackingNumber,
                                item.Packet.ShipOrder.CountryCode,
                                item.Packet.ShipOrder.OrderID);
                        }
                        catch (Exception exception)
                        {
                            // Clearing Result first sets the NotQuery status and categories, and
                            // the Error status set after it overwrites the status only, so a
                            // failed item stays counted under NotQuery.
                            item.Result = null;
                            item.Status = Status.Error;
                            item.Message = exception.Message;
                        }
                    }
                    else
                    {
                        // A packet without a tracking number is treated like a failed query but
                        // gets no message.
                        item.Result = null;
                        item.Status = Status.Error;
                    }

                    progressValue++;
                    // Progress is a fraction from 0 to 1 computed in float, for example 3 of 4
                    // items done gives 0.75.
                    LoadProgress = progressValue / _waitDatas.Length;
                }
                e.Result = true;
            }
            else
            {
                e.Result = false;
            }
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork; IsLoading is cleared only for a licensed run.
            if ((bool)e.Result)
            {
                IsLoading = false;
                LoadProgress = 100;
            }
            else
            {
                // Closes the owner window when the license check failed.
                _owner.Close();
            }
        }
        #endregion

        #region 属性
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// The worker sets this from 0 to 1 as items finish, and completion then sets it to 100.
        /// </summary>
        private float _loadProgress;
        public float LoadProgress
        {
            get { return _loadProgress; }
            set
            {
                if (_loadProgress != value)
                {
                    _loadProgress = value;
                    OnPropertyChanged("LoadProgress");
                }
            }
        }

        private Category _selectedCategory;
        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (_selectedCategory != value)
                {
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                }
            }
        }

        private ObservableCollection<Data> _items;
        public ObservableCollection<Data> Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }
        #endregion

        #region 实现 INotifyPropertyChanged
        /// <summary>
        /// 实现 INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性值改变引发事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 搜索
        private string _searchValue;
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                if (_searchValue != value)
                {
                    _searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }

        public void Search()
        {
            // Text match: keeps items whose first tracking result, turned to lowercase text,
            // contains the lowercased search value; items with no result never match.
            var result = ItemsInit
                 .Where(t => t.Result != null && t.Result.Length > 0 && t.Result[0].ToString().ToLower().Contains(SearchValue.ToLower()))
                 .ToList();

            //订单号/跟踪号搜索
            string[] nums = SearchValue.Split(new char[] { ',', '\r', '\n', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Tokens are split on commas, whitespace and line breaks, so several order or tracking
            // numbers can be pasted at once.
            if (nums != null && nums.Length > 0)
            {
                try
                {
                    // When nothing matches, the helper returns null and AddRange throws, which the
                    // empty catch absorbs, leaving only the text matches.
                    result.AddRange(SearchOrderOrTrackNums(nums));
                }
                catch
                {
                }
            }

            //搜索运单号
            if (!string.IsNullOrWhiteSpace(SearchValue))
            {
                // Distinct removes items found by both the text match and the number search; Init
                // then rebuilds Categories and recounts them from each item's flags.
                Init(result.Distinct().ToList());
            }
            else
            {
                // A blank search shows every item again.
                Init(ItemsInit.Distinct().ToList());
            }
        }

        /// <summary>
        ///根据输入的订单号/跟踪号查找
        /// </summary>
        private IEnumerable<Data> SearchOrderOrTrackNums(string[] nums)
        {
            // Each item is compared with every token, and an item is added once for each token it
            // matches; Search removes these repeats.
            var searchResult = new List<Data>();
            foreach (var item in ItemsInit)
            {
                foreach (var num in nums)
                {
                    try
                    {
                        // Matches either an exact tracking number or an order id held in
                        // ContainOrders; a token that is not a number makes long.Parse throw, and
                        // the catch skips it for that item.
                        if (item.Packet.TrackingNumber.CompareTo(num) == 0 || item.Packet.ContainOrders.ContainsKey(long.Parse(num)))
                        {
                            searchResult.Add(item);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Returns null rather than an empty list when nothing matched.
            if (searchResult.Count < 1)
                return null;
            else
                return searchResult;
        }
        #endregion

        #region 重置
        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Shows all items again and recounts every category from the current flags without
            // querying again.
            Init(ItemsInit.ToList());
        }
        #endregion

        #region 分类
        private Category[] _categories;
        public Category[] Categories
        {
            get { return _categories; }
            set
            {
                if (_categories != value)
                {
                    _categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }
        #endregion

        #region 数据加载
        private bool _isWaitting;
        public bool IsWaitting
        {
            get { return _isWaitting; }
            set
            {
                if (_isWaitting != value)
                {
                    _isWaitting = value;
                    OnPropertyChanged("IsWaitting");
                }
            }
        }

        private string _waittingMessage;
        public string WaittingMessage
        {
            get { return _waittingMessage; }
            set
            {
                if (_waittingMessage != value)
                {
                    _waittingMessage = value;
                    OnPropertyChanged("WaittingMessage");
                }
            }
        }

        #region 刷新物流结果
        /// <summary>
        /// 刷新物流结果
        /// </summary>
        public void Refresh(Data[] datas)
        {
            // The IsLoading check keeps the shared worker from being started again while it is
            // still running.
            if (!IsLoading)
                Load(datas, true);
        }
        #endregion

        /// <summary>
        /// Called from Data.CategoryKeys, on the worker thread during a load, so the counts are
        /// changed under a lock on the Categories array.
        /// </summary>
        protected void OnCategoryKeysChanged(Data data, CategoryKey oldValue)
        {
            lock (Categories)
            {
                // Starts at 1 because Categories[0] is the All tab, whose count is the item total
                // and does not depend on flags.
                for (var i = 1; i < Categories.Length; i++)
                {
                    if ((oldValue & Categories[i].Key) > 0)
                        Categories[i].Count--;

                    if ((data.CategoryKeys & Categories[i].Key) > 0)
                        Categories[i].Count++;
                }
            }

            // Posts the row update to the captured synchronization context, so the Items
            // collection is changed there rather than on the worker thread.
            AppContext.asyncOperation.SynchronizationContext.Post(UpdateData, data);
        }
        #endregion

        #region 导出
        public void ExportDatas(TemplateInfo templateInfo, string destFile, IEnumerable<Data> datas)
        {
            IsWaitting = true;
            WaittingMessage = GTA.Lang.OrderExporttingWaitMessage;

            // The items are copied into TrackData entries, with the status as its display name,
            // before the export starts.
            var trackDatas = new List<TrackData>();
            foreach (var item in datas)
                trackDatas.Add(new TrackData(item.Packet, item.Result, item.ShippedDays, item.ExpiredDays, item.Status.GetDisplayName()));

            // ThreadProxy runs OrderBLL.ExportTrackData with these arguments and then calls
            // ExportDatasCallback with the result.
            ThreadProxy.Execute(
                OrderBLL.ExportTrackData,
                templateInfo,
                destFile,
                trackDatas,
                ExportDatasCallback);
        }

        /// <summary>
        /// Clears the waiting state whether or not the export failed, and shows the error message
        /// on failure.
        /// </summary>
        private void ExportDatasCallback(ThreadProxyCallbackResult result)
        {
            IsWaitting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        #endregion

        #region 更改数据状态
        private void UpdateData(object value)
        {
            if (value is Data)
            {
                var data = (Data)value;
                // Only items in the current, possibly filtered, Items view are refreshed; others
                // are skipped.
                var index = Items.IndexOf(data);
                if (index >= 0)
                {
                    // Removing and inserting the same item at the same index makes the bound list
                    // draw that row again with its new status and flags.
                    Items.RemoveAtForThread(index);
                    Items.InsertForThread(index, data);
                }
            }
        }
        #endregion

        #region 延长买家收货时间

        public AliOrder[] ExtendsBuyerAcceptGoodsTime(AliOrder[] orders, int day)
        {
            // Without a license the orders are returned as they came, and nothing is changed.
            if (OrderBLL.IsLicense)
            {
                IsWaitting = true;

                try
                {
                    var DT = DateTime.Now;
                    // Records the success of each order by its index, so later steps can tell
                    // which orders to fetch again.
                    var tbools = new bool[orders.Length];

                    for (var i = 0; i < orders.Length; i++)
                    {
                        WaittingMessage = string.Format("正在延长第{0}/{1}个订单的买家收货时间……", i + 1, orders.Length);

                        // Orders are extended one after another on the calling thread, which stays
                        // blocked until all are done.
                        tbools[i] = OrderBLL.ExtendsBuyerAcceptGoodsTime(orders[i], day);
                    }

                    // Only when at least one order succeeded is there anything to fetch again;
                    // otherwise the input array is returned.
                    if (tbools.Contains(o => o))
                    {
                        var useTime = DateTime.Now - DT;
                        var seconds = (int)useTime.TotalSeconds;
                        // Makes sure about two whole seconds have passed before fetching again:
                        // after 0.4 s the truncated value is 0, so it sleeps twice; after 1.7 s it
                        // is 1, so it sleeps once.
                        while (seconds < 2)
                        {
                            seconds++;
                            Thread.Sleep(1000);
                        }

                        // The result has the same length and order as the input, with a fresh
                        // online copy for each extended order and the original object for each
                        // failed one.
                        var newOrders = new AliOrder[tbools.Length];
                        for (var i = 0; i < newOrders.Length; i++)
                        {
                            WaittingMessage = string.Format("延长买家收货时间完成，正在同步第{0}/{1}个订单的……", i + 1, newOrders.Length);
                            if (tbools[i])
                                newOrders[i] = OrderBLL.GetOnlineOrder(orders[i]);
                            else
                                newOrders[i] = orders[i];
                        }

                        return newOrders;
                    }

                    // No order was extended, so the originals are returned; the finally block
                    // still clears IsWaitting.
                    return orders;
                }
                finally
                {
                    IsWaitting = false;
                }
            }
            else
            {
                return orders;
            }
        }

        #endregion

        /// <summary>
        /// Disposes the worker once and clears the field so a second call does nothing; any
        /// exception from Dispose is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_worker != null)
                {
                    _worker.Dispose();
                    _worker = null;
                }
            }
            catch
            {
            }
        }
    }
}
