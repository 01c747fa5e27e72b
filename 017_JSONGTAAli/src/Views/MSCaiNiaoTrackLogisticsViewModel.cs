/*
 * Builds the view model for a parcel-tracking window. Each packet of each order becomes a Data
 * row, and a BackgroundWorker queries tracking events for the rows one by one, writing status,
 * result and progress back onto them. Category counters follow changes to each row's flag set.
 * ItemsInit keeps every row created at construction, while Items holds the rows currently shown,
 * which Search and Reset rebuild through Init. Init must run once with isFristInit true before
 * Load or Refresh, because only that call creates and wires the worker. Changes made on the worker
 * thread are posted back through a synchronization context before Items is edited.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.LogisticsTracking;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using JSON.Trackers;
using JSON.Trackers.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// 表示一个物流追踪查询结果窗体的视图模型。
    internal class MSCaiNiaoTrackLogisticsViewModel : INotifyPropertyChanged,IDisposable
    {
        /// <summary>
        /// One row of the tracking grid: wraps a packet, its computed day counts and destination
        /// country, and the latest tracking result, and reports flag changes to the owning view
        /// model through the callback supplied at construction.
        /// </summary>
        public class Data : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Marks come from the owning order, so every packet of the same order shares one
            /// collection instance.
            /// </summary>
            private MarkCollection marks;
            /// <summary> 获取或设置标记集合。 </summary>
            public MarkCollection Marks
            {
                get { return marks; }
                set
                {
                    if (marks != value)
                    {
                        marks = value;
                        OnPropertyChanged("Marks");
                    }
                }
            }

            /// <summary>
            /// 初始化 MSCaiNiaoTrackLogisticsViewModel.Data 类的新实例。
            /// </summary>
            /// <param name="packet">包裹信息。</param>
            /// <param name="onCategoryKeysChanged">当类别类发生变化时引发。</param>
            /// <param name="marks">标记集合。</param>
            /// <param name="result">物流跟踪结果。</param>
            public Data(OrderPacketInfo packet, Action<Data, CategoryKey> onCategoryKeysChanged, MarkCollection marks, LogisticsResults result)
                : this(packet, onCategoryKeysChanged, marks)
            {
                // The result's destination overrides the country looked up from the ship order by
                // the chained constructor.
                this.DestCountry = result.To;
                // The field is assigned directly, bypassing the Result setter, so ApartDay is not
                // computed and no change notifications fire here.
                this._result = result;
            }

            /// <summary>
            /// 初始化 MSCaiNiaoTrackLogisticsViewModel.Data 类的新实例。
            /// </summary>
            /// <param name="packet">包裹信息。</param>
            /// <param name="onCategoryKeysChanged">当类别类发生变化时引发。</param>
            /// <param name="marks">标记集合。</param>
            public Data(OrderPacketInfo packet, Action<Data, CategoryKey> onCategoryKeysChanged, MarkCollection marks)
            {
                // Marks is assigned before the null checks, so it is set even when the constructor
                // then throws.
                Marks = marks;
                if (packet == null) throw new ArgumentNullException("packet");
                if (onCategoryKeysChanged == null) throw new ArgumentNullException("onCategoryKeysChanged");
                this.Packet = packet;
                this.LogisticsWay = packet.Logistics?.ToString();
                this._onCategoryKeysChanged = onCategoryKeysChanged;
                // Both fields are written directly rather than through their setters, so the
                // category callback is not invoked while the view model's Categories array may not
                // exist yet.
                this._categoryKeys = CategoryKey.WaitQuery;
                this._status = Status.WaitQuery;

                // Without a ship order, ShippedDays, ExpiredDays and the country names all stay
                // null.
                if (Packet.ShipOrder != null)
                {

                    if (Packet.ShipOrder.SendGoodsTime.HasValue)
                    {
                        // Days since shipping are rounded with Math.Round's default to-even rule;
                        // 2.6 elapsed days gives 3 and 2.5 gives 2.
                        var shippedDays = Math.Round((DateTime.Now - Packet.ShipOrder.SendGoodsTime.Value).TotalDays, 0);
                        // Only values that fit a byte are kept; a future send time (negative) or
                        // more than 255 days leaves ShippedDays null.
                        if (shippedDays >= 0 && shippedDays <= byte.MaxValue)
                            ShippedDays = (byte)shippedDays;
                    }

                    if (Packet.ShipOrder.ExpiredDate.HasValue)
                    {
                        // Days remaining until expiry; an already expired date gives a negative
                        // number and leaves ExpiredDays null.
                        var expiredDays = Math.Round((Packet.ShipOrder.ExpiredDate.Value - DateTime.Now).TotalDays, 0);
                        if (expiredDays >= 0 && expiredDays <= byte.MaxValue)
                            ExpiredDays = (byte)expiredDays;
                    }

                    // The country registry is indexed by the ship order's code; an unknown code
                    // yields null names through the null-conditional access.
                    this.DestCountry = CountryCodeBll.EnsureInstance()[Packet.ShipOrder.CountryCode]?.CnName;
                    this.DestCountryEn = CountryCodeBll.EnsureInstance()[Packet.ShipOrder.CountryCode]?.EnName;
                }
            }

            /// <summary> 当属性值发生变化时引发。 </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary> 引发 PropertyChanged 事件。 </summary>
            /// <param name="propertyName">发生更改的属性名称。</param>
            protected void OnPropertyChanged(string propertyName)
            {
                // Handlers run on whatever thread sets the property, including the worker thread
                // during loading.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary> 获取包裹信息。 </summary>
            public OrderPacketInfo Packet { get; private set; }

            /// <summary> 获取物流方式。 </summary>
            public string LogisticsWay { get; set; }

            /// <summary> 获取运输国家。 </summary>
            public string DestCountry { get; private set; }
            /// <summary>
            /// English destination name, compared alongside the Chinese one by CompareCountry.
            /// </summary>
            public string DestCountryEn { get; private set; }
            private System.Nullable<byte> _apartDay;
            /// <summary> 获取或设置距离上次收货物流信息的间隔时间的整天数。 </summary>
            public System.Nullable<byte> ApartDay
            {
                get { return _apartDay; }
                set
                {
                    // Compares through int? casts so that null equals null and a change between
                    // null and a value is detected.
                    if ((int?)_apartDay != (int?)value)
                    {
                        _apartDay = value;
                        OnPropertyChanged("ApartDay");
                    }
                }
            }

            /// <summary> 获取或设置物流信息持续的时间。 </summary>
            private int _duration;
            public int Duration
            {
                get { return _duration; }
                set
                {
                    if (_duration != value)
                    {
                        _duration = value;
                        OnPropertyChanged("Duration");
                    }
                }
            }

            /// <summary> 获取或设置已运输的整天数。 </summary>
            public System.Nullable<byte> ShippedDays { get; private set; }

            /// <summary> 获取或设置距离有效期的整天数。 </summary>
            public System.Nullable<byte> ExpiredDays { get; private set; }

            /// <summary>
            /// Set from the worker thread during loading, or by the constructor that receives a
            /// result.
            /// </summary>
            private LogisticsResults _result;
            /// <summary> 获取或设置物流跟踪结果。 </summary>
            public LogisticsResults Result
            {
                get { return _result; }
                set
                {

                    // The setter always raises notifications, even when the same reference is
                    // assigned again.
                    this._result = value;
                    // ApartDay is only updated when there is a latest event; otherwise it keeps
                    // any earlier value.
                    if (value != null && value.ToEventList.Any() && value.LatestEvent != null)
                    {
                        // Whole days since the latest event, rounded; an event 3.4 days ago gives
                        // 3, and event dates in the future are ignored by the range check below.
                        var num = Math.Round((DateTime.Now - value.LatestEvent.EventDate).TotalDays, 0);
                        if (num >= 0 && num <= byte.MaxValue)
                            this.ApartDay = (byte)num;
                    }
                    // StatusDesc depends on Result, so it is announced together with Result and
                    // ApartDay.
                    OnPropertyChanged("Result");
                    OnPropertyChanged("StatusDesc");
                    OnPropertyChanged("ApartDay");
                }
            }
            /// <summary>
            /// Takes precedence in StatusDesc whenever it is non-blank; it starts as null.
            /// </summary>
            string _unkownStatus = null;
            private CategoryKey _categoryKeys;
            /// <summary> 获取或设置信息的分类值。 </summary>
            public CategoryKey CategoryKeys
            {
                // Holds a combination of CategoryKey flags.
                get { return _categoryKeys; }
                set
                {
                    if (_categoryKeys != value)
                    {
                        // The previous value is captured so the view model can decrement the
                        // counts of the flags that were removed.
                        CategoryKey originalValues = _categoryKeys;
                        _categoryKeys = value;
                        OnPropertyChanged("CategoryKeys");
                        // Called after the field is updated, so the callback reads the new value
                        // from data.CategoryKeys and gets the old one as an argument.
                        _onCategoryKeysChanged(this, originalValues);
                    }
                }
            }

            private Status _status;
            /// <summary> 获取或设置信息的整理状态。 </summary>
            public Status Status
            {
                get { return _status; }
                set
                {
                    // The setter runs on the worker thread while tracking is queried, moving
                    // through WaitQuery, Querying and Error.
                    if (_status != value)
                    {
                        _status = value;
                        OnPropertyChanged("Status");
                        OnPropertyChanged("StatusDesc");
                    }
                }
            }

            /// <summary> 获取或设置信息的整理状态的描述。 </summary>
            public string StatusDesc
            {
                get
                {
                    // When the result passes the IsEmptyAndGreaterThanZero check, the description
                    // comes from the result rather than from the local Status.
                    if (Result != null && Result.ToEventList.IsEmptyAndGreaterThanZero())
                    {
                        if (!string.IsNullOrWhiteSpace(_unkownStatus))
                            return _unkownStatus;
                        // Returns null when the result carries no status value.
                        return Result.StatusDesc.HasValue ? DisplayHelper.GetDisplayName(Result.StatusDesc.Value) : null;
                    }
                    else
                        return DisplayHelper.GetDisplayName(this.Status);
                }
            }

            bool CompareCountry(string country)
            {
                // Matches either the Chinese or the English destination name.
                return country == this.DestCountry || country == DestCountryEn;
            }

            /// <summary>
            /// Set once by the constructor, which rejects null, so the CategoryKeys setter can call
            /// it without a check.
            /// </summary>
            private Action<Data, CategoryKey> _onCategoryKeysChanged;

            private string _message;
            /// <summary> 获取或设置一条消息。 </summary>
            public string Message
            {
                get { return _message; }
                set
                {
                    // Set on the worker thread when a query throws, telling the user to refresh.
                    if (_message != value)
                    {
                        _message = value;
                        this.OnPropertyChanged("Message");
                    }
                }
            }
        }
        /// <summary>
        /// Always the first entry of Categories; OnCategoryKeysChanged skips index 0 so this count
        /// is never adjusted by flag changes.
        /// </summary>
        private Category _allCategory;
        /// <summary>
        /// Rebuilt by every Init call.
        /// </summary>
        private Category _waitQueryCategory;
        /// <summary> 表示执行物流追踪查询的后台操作。 </summary>
        private BackgroundWorker _worker;
        /// <summary> 获取或设置需要刷新的数据集合。 </summary>
        private Data[] _waitDatas;
        /// <summary> 获取拥有者。 </summary>
        private Window _owner;
        /// <summary>
        /// The full set of rows built by the constructors; Items is a separate collection rebuilt
        /// from this list or from a subset of it.
        /// </summary>
        ObservableCollection<Data> ItemsInit;
        /// <summary>
        /// Turns every packet of every order into a row and starts loading at once. Orders without
        /// packet lists add nothing, and a null orders sequence gives an empty grid that still
        /// starts the worker.
        /// </summary>
        public MSCaiNiaoTrackLogisticsViewModel(Window owner, MSOrderBLL orderBLL, IEnumerable<AliOrder> orders)
        {
            this.OrderBLL = orderBLL;
            _owner = owner;

            ItemsInit = new ObservableCollection<Data>();

            if (orders != null)
            {
                foreach (AliOrder order in orders)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (var packetInfo in order.OrderPacketInfoList)
                        {
                            ItemsInit.AddForThread(new Data(packetInfo, this.OnCategoryKeysChanged, order.Marks));
                        }
                    }
                }
            }

            // First initialization creates the worker and queries every row.
            this.Init(ItemsInit.ToList(), true);
        }

        /// <summary>
        /// 初始化 MSCaiNiaoTrackLogisticsViewModel 类的新实例。
        /// </summary>
        /// <param name="owner">拥有者。</param>
        /// <param name="orderBLL">订单业务逻辑层。</param>
        /// <param name="orders">要查询的订单列表。</param>
        public MSCaiNiaoTrackLogisticsViewModel(Window owner, MSOrderBLL orderBLL, IEnumerable<AliOrder> orders, string[] trackNums, LogisticsType shippingWay)
        {
            // Rows from the orders are built synchronously. When tracking numbers are given,
            // CreateDatasByTrackNums runs through ThreadProxy first, and the first Init, which
            // creates the worker, only happens in its callback.
            this.OrderBLL = orderBLL;
            _owner = owner;
            ItemsInit = new ObservableCollection<Data>();

            if (orders != null)
            {
                foreach (AliOrder order in orders)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (var packetInfo in order.OrderPacketInfoList)
                        {
                            ItemsInit.AddForThread(new Data(packetInfo, this.OnCategoryKeysChanged, order.Marks));
                        }
                    }
                }
            }

            if (trackNums != null)
            {
                // IsWaitting stays true until the proxy callback runs, and Items is not yet
                // assigned during that time.
                this.IsWaitting = true;
                ThreadProxy.Execute(CreateDatasByTrackNums, trackNums, shippingWay, new Action<ThreadProxyCallbackResult>(result =>
                {
                    // The callback clears the waiting flag before Init starts the tracking
                    // queries.
                    this.IsWaitting = false;
                    this.Init(ItemsInit.ToList(), true);
                }), null);
            }
            else
                this.Init(ItemsInit.ToList(), true);
        }

        private void CreateDatasByTrackNums(string[] trackNums, LogisticsType shippingWay)
        {
            // Reports loading progress as a percentage before each number; with 4 numbers, index 1
            // shows "25.00%".
            for (int i = 0; i < trackNums.Length; i++)
            {
                // Any exception for one tracking number is swallowed and the loop moves on to the
                // next.
                try
                {
                    string trackNum = trackNums[i];
                    this.WaittingMessage = "正在加载数据（" + (((double)i / (double)trackNums.Length) * 100).ToString("0.00") + "%）";
                    var query = new JSON.GTA.Ali.Entity.OrderPacketInfo();
                    query.TrackingNumber = trackNum;
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Runs synchronously on the caller's thread and then rebuilds the displayed list from
        /// ItemsInit without starting a new query.
        /// </summary>
        public void AddAutoDefine(string[] trackNums, LogisticsType shippingWay)
        {
            CreateDatasByTrackNums(trackNums, shippingWay);
            this.Init(ItemsInit.ToList());
        }
        /// <summary>
        /// Rebuilds Items, the category array and their counts from the given rows. Only the first
        /// call wires up and starts the worker; later calls leave the worker alone and recount
        /// categories.
        /// </summary>
        private void Init(List<Data> items, bool isFristInit = false)
        {
            this.Items = new ObservableCollection<Data>(items);

            // The All category is recreated each time, counting every displayed row, and becomes
            // the selection.
            this.SelectedCategory = this._allCategory = new Category(CategoryKey.All) { Count = Items.Count };

            if (isFristInit)
            {
                // On the first call every row starts in WaitQuery, so the wait count equals the
                // row count.
                _waitQueryCategory = new Category(CategoryKey.WaitQuery) { Count = Items.Count };
            }
            else
            {
                _waitQueryCategory = new Category(CategoryKey.WaitQuery) { Count = 0 };
            }

            // The array holds only the All category, which is the one OnCategoryKeysChanged skips.
            this.Categories = new Category[] { this._allCategory };

            if (isFristInit)
            {
                // Handlers are attached once here; a second first-time Init on the same instance
                // would create another worker.
                this._worker = new BackgroundWorker();
                this._worker.DoWork += this._worker_DoWork;
                this._worker.RunWorkerCompleted += this._worker_RunWorkerCompleted;
                // The worker queries a snapshot array of the rows, not the live Items collection.
                this.Load(Items.ToArray(), false);
            }
            else
            {

                // Each row's flag set is turned into names and split on commas; a category counts
                // the row when its key name appears among them. For example,
                // Transit|NondeliveryFor37 becomes "NondeliveryFor37, Transit".
                foreach (Data data in items)
                {
                    var keys = data.CategoryKeys.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (MSCaiNiaoTrackLogisticsViewModel.Category catrgory in this.Categories)
                    {
                        var query = keys.Where(k => k.Trim() == catrgory.Key.ToString());

                        if (query.Count() > 0)
                            catrgory.Count++;
                    }
                }
            }
        }

        /// <summary> 获取订单业务逻辑层对象。 </summary>
        public MSOrderBLL OrderBLL { get; private set; }

        /// <summary>
        /// 加载指定的数据。
        /// </summary>
        /// <param name="datas">待加载的数据。</param>
        /// <param name="isRefresh">是否为刷新。</param>
        private void Load(Data[] datas, bool isRefresh)
        {
            // _waitDatas must be set before RunWorkerAsync, because DoWork reads the rows from
            // this field rather than from the argument.
            this.IsLoading = true;
            this.LoadProgress = 0;
            _waitDatas = datas;
            // RunWorkerAsync throws if the worker is already busy; Refresh guards against that
            // through IsLoading.
            this._worker.RunWorkerAsync(isRefresh);
        }

        /// <summary>
        /// Runs on a pool thread. Without a license, e.Result stays unset, and the completion
        /// handler then closes the owner window.
        /// </summary>
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (OrderBLL.IsLicense)
            {
                bool isRefresh = e.Argument is bool && (bool)e.Argument;

                // All rows are set back to waiting before any query, so the grid shows the whole
                // batch as pending. Each flag change here triggers OnCategoryKeysChanged.
                foreach (var data in _waitDatas)
                {
                    data.Status = Status.WaitQuery;
                    data.CategoryKeys = CategoryKey.WaitQuery;
                }

                float itemIndex = 0.0f;
                LogisticsType shippingWay;
                // Rows are queried one at a time, in array order.
                foreach (var data in _waitDatas)
                {
                    // A row is only queried when it has a tracking number and its logistics maps
                    // to a known type; the mapped type itself is not used afterwards.
                    if (!string.IsNullOrEmpty(data.Packet.TrackingNumber) && BLL.LogisticsBLL.TryGetLogisticsType(data.Packet.Logistics, out shippingWay))
                    {
                        data.Status = Status.Querying;
                        try
                        {
                            // Any exception from the query, including one from a null result
                            // array, lands in the catch below and marks only this row as failed.
                            data.Result = GetTrackingResult(data);
                        }
                        catch (Exception)
                        {
                            data.Result = null;
                            data.Status = Status.Error;
                            data.Message = "物流追踪查询失败,请重新刷新";
                        }
                    }
                    else
                    {
                        // Rows without a tracking number or with an unmapped logistics type are
                        // marked Error without a message.
                        data.Result = null;
                        data.Status = Status.Error;
                    }
                    itemIndex++;
                    // Progress runs as a fraction of the batch; after 3 of 4 rows it is 0.75.
                    this.LoadProgress = itemIndex / _waitDatas.Length;
                }

                // Signals a completed licensed run to the completion handler.
                e.Result = true;
            }
        }

        /// <summary>
        /// 获取包裹追踪结果。
        /// </summary>
        private LogisticsResults GetTrackingResult(Data data)
        {
            // Starts from an empty result, so callers get an empty result instead of null when
            // nothing is found.
            var result = new LogisticsResults();
            if (data.Packet?.Logistics != null)
            {
                // Requires Packet.ShipOrder to be present whenever Logistics is, because its shop,
                // country code and order ID are dereferenced without checks.
                LogisticsTrackingResult[] resultEvents = this.OrderBLL.QueryTrackingResult(data.Packet.ShipOrder.CurrentShop, data.Packet.Logistics.ServiceName, data.Packet.TrackingNumber, data.Packet.ShipOrder.CountryCode, data.Packet.ShipOrder.OrderID);

                // The first event is treated as the latest one, so the order returned by
                // QueryTrackingResult determines the status shown.
                if (resultEvents.Any())
                {
                    result = new LogisticsResults()
                    {
                        ToEventList = resultEvents,
                        To = data.DestCountry,
                        StatusDesc = resultEvents[0]?.Status,
                        LatestEvent = resultEvents[0],
                        IsEnabled = true
                    };
                }
            }
            return result;
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a licensed run that finished without error and returned true counts as success.
            if (e.Error == null && e.Result is bool && (bool)e.Result)
            {
                this.IsLoading = false;
                this.LoadProgress = 100;
            }
            else
                _owner.Close();
        }

        /// <summary> 当属性值发生变化时引发。 </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary> 引发 PropertyChanged 事件。 </summary>
        /// <param name="propertyName">发生更改的属性名称。</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Shared by all view-model properties; handlers run on the thread that changed the
            // value.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary> 包含物流查询状态的分类项。 </summary>
        [Flags]
        public enum CategoryKey
        {
            /// <summary>
            /// A flags enum: each member except All is a distinct power of two, so a row can carry
            /// several keys at once. All is 0 and cannot be detected with a bitwise test.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Name = "所有订单")]
            All = 0,
            [System.ComponentModel.DataAnnotations.Display(Name = "37天未到达")]
            NondeliveryFor37 = 1,
            [System.ComponentModel.DataAnnotations.Display(Name = "即将过期且未到达")]
            NondeliveryForWillExpireSoon = 2,
            [System.ComponentModel.DataAnnotations.Display(Name = "未查询到")]
            NotQuery = 4,//没有查到
            [System.ComponentModel.DataAnnotations.Display(Name = "7天未查询到")]
            NotQueryFor7 = 8,
            [System.ComponentModel.DataAnnotations.Display(Name = "运输中")]
            Transit = 16,//运输中
            [System.ComponentModel.DataAnnotations.Display(Name = "离开发件国")]
            DepartFromOriginalCountry = 32,//离开发件国
            [System.ComponentModel.DataAnnotations.Display(Name = "到达目的国")]
            ArrivedAtDestCountry = 64,//到达目的国
            [System.ComponentModel.DataAnnotations.Display(Name = "到达待取")]
            ArrivalWaiting = 128,//到达待取
            [System.ComponentModel.DataAnnotations.Display(Name = "妥投")]
            Delivered = 256,//已签收
            [System.ComponentModel.DataAnnotations.Display(Name = "异常")]
            Returned = 512,//异常
            [System.ComponentModel.DataAnnotations.Display(Name = "等待查询")]
            WaitQuery = 1024,//等待查询
            [System.ComponentModel.DataAnnotations.Display(Name = "已完成且未收货")]
            AchieveNotReceiving = 2048,//完成但未收货
        }

        /// <summary> 物流状态。 </summary>
        public enum Status
        {
            /// <summary>
            /// Plain sequential values. A row holds exactly one Status, unlike the combinable
            /// CategoryKey.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Name = "没有查到")]
            NotQuery,
            [System.ComponentModel.DataAnnotations.Display(Name = "运输中")]
            Transit,
            [System.ComponentModel.DataAnnotations.Display(Name = "离开发件国")]
            DepartFromOriginalCountry,
            [System.ComponentModel.DataAnnotations.Display(Name = "到达目的国")]
            ArrivedAtDestCountry,
            [System.ComponentModel.DataAnnotations.Display(Name = "到达待取")]
            ArrivalWaiting,
            [System.ComponentModel.DataAnnotations.Display(Name = "已签收")]
            Delivered,
            [System.ComponentModel.DataAnnotations.Display(Name = "等待查询")]
            WaitQuery,
            [System.ComponentModel.DataAnnotations.Display(Name = "查询中")]
            Querying,
            [System.ComponentModel.DataAnnotations.Display(Name = "查询出错")]
            Error,
            [System.ComponentModel.DataAnnotations.Display(Name = "异常")]
            Returned,
        }

        /// <summary> 获取或设置数据明细集合对象。 </summary>
        private ObservableCollection<Data> _items;

        /// <summary> 获取或设置一个值，该值表示当前视图模型是否正在加载数据。 </summary>
        private bool _isLoading;

        /// <summary> 获取或设置一个值，该值表示何时当前视图模型正在加载数据。 </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            // Only the view model changes it: Load sets it true, and the completion handler sets
            // it false.
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    this.OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary> 获取或设置一个值，表示加载数据的进度。 </summary>
        private float _loadProgress;

        /// <summary> 获取或设置当载入数据时的进度值。 </summary>
        public float LoadProgress
        {
            get { return _loadProgress; }
            // Written from the worker thread while loading.
            set
            {
                if (_loadProgress != value)
                {
                    _loadProgress = value;
                    this.OnPropertyChanged("LoadProgress");
                }
            }
        }

        /// <summary> 获取或设置数据明细集合对象。 </summary>
        public ObservableCollection<Data> Items
        {
            // Replaced as a whole by Init; UpdateData edits this collection in place.
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }

        /// <summary> 获取或设置一个值，该值表示是否正在等待用户完成特定任务。 </summary>
        private bool _isWaitting;
        /// <summary>
        /// Raised while long tasks run (loading by tracking numbers, extending acceptance time,
        /// exporting) so the view can show WaittingMessage.
        /// </summary>
        public bool IsWaitting
        {
            get { return _isWaitting; }
            set
            {
                if (_isWaitting != value)
                {
                    _isWaitting = value;
                    this.OnPropertyChanged("IsWaitting");
                }
            }
        }

        /// <summary> 获取或设置等待用户完成特定任务的消息内容。 </summary>
        private string _waittingMessage;
        public string WaittingMessage
        {
            get { return _waittingMessage; }
            set
            {
                if (_waittingMessage != value)
                {
                    _waittingMessage = value;
                    this.OnPropertyChanged("WaittingMessage");
                }
            }
        }

        /// <summary> 获取或设置查询的内容。 </summary>
        private string _searchValue;
        /// <summary>
        /// Free text, read by Search for both event text and a list of order or tracking numbers.
        /// </summary>
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                if (_searchValue != value)
                {
                    _searchValue = value;
                    this.OnPropertyChanged("SearchValue");
                }
            }
        }
        /// <summary>
        /// Filters the displayed rows by the search text; blank text leaves the current display
        /// unchanged.
        /// </summary>
        public void Search()
        {
            if (string.IsNullOrWhiteSpace(this.SearchValue)) return;

            // Matches the text case-insensitively against the latest event formatted as date-time,
            // comma, description; searching "customs" finds an event described as "Customs
            // clearance". Rows without a result or latest event never match here.
            var searchResult = ItemsInit.Where(t => t.Result != null && t.Result.LatestEvent != null && string.Format("{0:yyyy-MM-dd HH:mm}, {1}", t.Result.LatestEvent.EventDate, t.Result.LatestEvent.EventDesc.ToLower()).Contains(SearchValue.ToLower())).ToList();

            // The same text is also split on commas and whitespace into tokens, each tried as a
            // tracking or order number.
            string[] orders = SearchValue.Split(new[] { ',', '\r', '\n', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (orders != null && orders.Length > 0)
            {
                try
                {
                    // When no row matches a token, SearchOrderOrTrackNums returns null and
                    // AddRange throws; the empty catch then leaves only the event-text matches.
                    searchResult.AddRange(this.SearchOrderOrTrackNums(orders));
                }
                catch
                {
                }
            }
            if (!string.IsNullOrWhiteSpace(this.SearchValue))
                this.Init(searchResult.Distinct().ToList());
            else
                this.Init(ItemsInit.Distinct().ToList());
        }

        /// <summary>
        /// 判断指定的值是否与订单号对应。
        /// </summary>
        private IEnumerable<Data> SearchOrderOrTrackNums(string[] nums)
        {
            // Returns matching rows, or null when none match.
            List<Data> results = new List<Data>();
            foreach (var item in ItemsInit)
            {
                foreach (var num in nums)
                {
                    try
                    {
                        // The tracking number must match exactly. A token that is not a number
                        // makes long.Parse throw after the tracking comparison has already failed,
                        // so that token is skipped for this row; a null tracking number skips the
                        // row the same way.
                        if (item.Packet.TrackingNumber.CompareTo(num) == 0 || item.Packet.ContainOrders.ContainsKey(long.Parse(num)))
                        {
                            results.Add(item);
                        }
                    }
                    catch (Exception)
                    {

                        // A row matched by several tokens is added several times, and Search
                        // removes the duplicates.
                        continue;
                    }
                }
            }
            if (results.Count < 1)
                return null;
            return results;
        }

        /// <summary>
        /// 撤消对数据进行的搜索。
        /// </summary>
        public void Reset()
        {
            // Rebuilds the display from every row created at construction, without re-querying.
            this.Init(ItemsInit.ToList());
        }

        /// <summary>
        /// 向服务端发送指令，用以请求“延长买家收货时间”
        /// </summary>
        public AliOrder[] ExtendsBuyerAcceptGoodsTime(AliOrder[] orders, int day)
        {
            // Without a license the orders come back untouched and nothing is sent.
            if (OrderBLL.IsLicense)
            {
                this.IsWaitting = true;
                try
                {
                    var start = DateTime.Now;
                    // Holds the outcome of each order's request, in the same order as the input
                    // array.
                    var results = new bool[orders.Length];
                    for (var i = 0; i < orders.Length; i++)
                    {
                        this.WaittingMessage = string.Format("正在延长第{0}/{1}个订单的买家收货时间……", i + 1, orders.Length);
                        // Runs synchronously on the caller's thread, one order at a time.
                        results[i] = OrderBLL.ExtendsBuyerAcceptGoodsTime(orders[i], day);
                    }

                    // Only when at least one request succeeded are the orders synchronized;
                    // otherwise the input array is returned as is.
                    if (results.Contains(o => o))
                    {
                        // Waits until about two seconds have passed since the first request before
                        // re-reading orders. With 0.4 s elapsed, diff starts at 0 and two
                        // one-second sleeps follow; with 1.7 s elapsed, one sleep follows.
                        var diff = (int)(DateTime.Now - start).TotalSeconds;
                        while (diff < 2)
                        {
                            diff += 1;
                            Thread.Sleep(1000);
                        }

                        var newOrders = new AliOrder[results.Length];
                        for (var i = 0; i < newOrders.Length; i++)
                        {
                            this.WaittingMessage = string.Format("延长买家收货时间完成，正在同步第{0}/{1}个订单的……", i + 1, newOrders.Length);
                            // Only orders whose request succeeded are fetched again; the others
                            // keep their original object at the same index.
                            if (results[i])
                                newOrders[i] = OrderBLL.GetOnlineOrder(orders[i]);
                            else
                                newOrders[i] = orders[i];
                        }

                        return newOrders;
                    }

                    return orders;
                }
                finally
                {
                    // Cleared even when a request throws, so the waiting overlay does not stay up.
                    this.IsWaitting = false;
                }
            }
            else
            {
                return orders;
            }
        }

        /// <summary> 获取类别集合。 </summary>
        private Category[] _categories;

        /// <summary> 获取类别集合。 </summary>
        public Category[] Categories
        {
            // Replaced by each Init call; OnCategoryKeysChanged locks on the array instance
            // current at the time of the call.
            get { return _categories; }
            set
            {
                if (_categories != value)
                {
                    _categories = value;
                    this.OnPropertyChanged("Categories");
                }
            }
        }

        /// <summary> 获取类别集合。 </summary>
        public class Category : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary> 初始化 MSCaiNiaoTrackLogisticsViewModel.Category 类的新实例。 </summary>
            /// <param name="key">信息的分类值。</param>
            public Category(CategoryKey key)
            {
                // Count starts at zero and is filled in by Init or OnCategoryKeysChanged.
                this.Key = key;
            }

            /// <summary> 获取信息的分类值。 </summary>
            public CategoryKey Key { get; private set; }

            /// <summary> 判断一个信息是否属于本类。 </summary>
            public bool Filter(Data data)
            {
                // All matches every row; any other key matches when its bit is set. For flags 17
                // (NondeliveryFor37|Transit) and key Transit (16), 17 & 16 = 16, which is greater
                // than 0, so the row matches.
                return this.Key == CategoryKey.All || (data.CategoryKeys & this.Key) > 0;
            }

            /// <summary> 当属性值发生变化时引发。 </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary> 引发 PropertyChanged 事件。 </summary>
            /// <param name="propertyName">发生更改的属性名称。</param>
            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary> 获取或设置分类项下的数量。 </summary>
            private int _count;

            /// <summary> 获取或设置分类项下的数量。 </summary>
            public int Count
            {
                get { return _count; }
                set
                {
                    // Changed from the worker thread through OnCategoryKeysChanged as well as by
                    // Init.
                    if (_count != value)
                    {
                        _count = value;
                        this.OnPropertyChanged("Count");
                    }
                }
            }
        }

        /// <summary> 获取或设置当前选择的分类项。 </summary>
        private Category _selectedCategory;

        /// <summary> 获取或设置当前选择的分类项。 </summary>
        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // Init resets the selection to the new All category on every call.
                if (_selectedCategory != value)
                {
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                }
            }
        }

        /// <summary>
        /// 导出指定的数据。
        /// </summary>
        /// <param name="templateInfo">导出的模板。</param>
        /// <param name="destFile">目标文件。</param>
        /// <param name="datas">要导出的数据。</param>
        public void ExportDatas(TemplateInfo templateInfo, string destFile, IEnumerable<Data> datas)
        {
            // The row snapshot is built on the caller's thread; only the file writing runs through
            // ThreadProxy.
            this.IsWaitting = true;
            this.WaittingMessage = Lang.OrderExporttingWaitMessage;
            var msDatas = new List<JSON.GTA.Ali.Entity.MsTrackData>();
            foreach (var item in datas)
            {
                // Each row is flattened with its packet, result, day counts and the display name
                // of its current Status.
                msDatas.Add(new MsTrackData(item.Packet, item.Result, item.ShippedDays, item.ExpiredDays, DisplayHelper.GetDisplayName(item.Status)));
            }
            ThreadProxy.Execute(OrderBLL.ExportMsTrackData, templateInfo, destFile, msDatas, new Action<ThreadProxyCallbackResult>(this.ExportDatasCallback), null);
        }

        /// <summary>
        /// 导出指定的数据的回调方法。
        /// </summary>
        /// <param name="result">线程代理结果。</param>
        private void ExportDatasCallback(ThreadProxyCallbackResult result)
        {
            // Runs when the export ends; any error is reported only as its message text.
            this.IsWaitting = false;
            if (result.HasError)
                MessageBoxHelper.ShowMessage(result.Error.Message);
        }

        /// <summary>
        /// Re-queries the given rows. A call made while a load is running is ignored, not queued.
        /// </summary>
        public void Refresh(Data[] datas)
        {
            if (!this.IsLoading)
            {
                this.Load(datas, true);
            }
        }

        /// <summary>
        /// 当分类项列表发生变化时引发。
        /// </summary>
        /// <param name="data">发生变化的数据。</param>
        /// <param name="oldValue">原始值。</param>
        protected void OnCategoryKeysChanged(Data data, CategoryKey oldValue)
        {
            // Called on the worker thread when a row's flags change. Counts move from the old
            // flags to the new ones; for example, going from WaitQuery to Transit decrements the
            // WaitQuery entry and increments the Transit entry, if those categories are present.
            lock (this.Categories)
            {
                // Starts at index 1 so the All category's count stays equal to the number of rows.
                for (int i = 1; i < this.Categories.Length; i++)
                {
                    if ((oldValue & this.Categories[i].Key) > 0)
                        this.Categories[i].Count--;

                    if ((data.CategoryKeys & this.Categories[i].Key) > 0)
                        this.Categories[i].Count++;
                }
            }

            // The row update is posted to the synchronization context rather than done here, so
            // Items is edited on the thread that owns it.
            AppContext.asyncOperation.SynchronizationContext.Post(this.UpdateData, data);
        }

        /// <summary>
        /// 更新指定的数据。
        /// </summary>
        /// <param name="value">需要变更的数据。</param>
        private void UpdateData(object value)
        {
            if (value is Data)
            {
                Data data = (Data)value;
                // Rows not in the current Items, for example filtered out by Search, are ignored.
                int index = this.Items.IndexOf(data);
                if (index >= 0)
                {
                    // Removing and reinserting at the same index makes the collection raise change
                    // events, so bound views redraw the row.
                    this.Items.RemoveAt(index);
                    this.Items.Insert(index, data);
                }
            }
        }

        /// <summary>
        /// Disposes the worker and drops the reference; a later Load would then fail on the null
        /// worker. Exceptions during disposal are swallowed.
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
