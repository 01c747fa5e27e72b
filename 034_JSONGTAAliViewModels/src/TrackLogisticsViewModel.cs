/*
 * Builds one tracking row per order packet and queries each row's tracking result on a
 * BackgroundWorker. It also keeps a counter per category in step with each row's flags. Setting
 * Data.Result derives the row's Status and CategoryKeys, and the CategoryKeys setter calls back
 * into OnCategoryKeysChanged. That handler moves the row's count from its old categories to its
 * new ones under a lock, then posts the row to the UI synchronization context, where UpdateData
 * replaces it in place in Items. The constructor loads every row; Refresh reloads a chosen subset
 * only when no load is running, and a missing licence closes the owner window instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// “跟踪物流”窗口的视图模型。
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class TrackLogisticsViewModel : INotifyPropertyChanged, IDisposable
    {
        #region （类）枚举

        /// <summary>
        /// 分类关键子。
        /// </summary>
        [Flags]
        public enum CategoryKey
        {
            /// <summary>
            /// These are flags, so a row can carry several keys at once, for example Transit
            /// together with NondeliveryFor37. All is zero and has no bit, so Category.Filter
            /// treats it as matching every row instead of using a bit test.
            /// </summary>
            All = 0,
            NondeliveryFor37 = 0x1,//超过37天未妥投，2013-08-04 增加
            NondeliveryForWillExpireSoon = 0x2,//未妥投且即将过期
            NotQuery = 0x4,
            NotQueryFor5 = 0x8,
            Transit = 0x10,
            Delivered = 0x40,
            WaitQuery = 0x80,
        }

        /// <summary>
        /// 数据的状态。
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// 没有查到。
            /// </summary>
            [Display(Name = "没有查到")]
            NotQuery,

            /// <summary>
            /// 物流在运输过程中。
            /// </summary>
            [Display(Name = "运输途中")]
            Transit,

            /// <summary>
            /// 已签收。
            /// </summary>
            [Display(Name = "已签收")]
            Delivered,

            /// <summary>
            /// 等待查询。
            /// </summary>
            [Display(Name = "等待查询")]
            WaitQuery,

            /// <summary>
            /// 查询中。
            /// </summary>
            [Display(Name = "查询中")]
            Querying,

            /// <summary>
            /// 查询出错。
            /// </summary>
            [Display(Name = "查询出错")]
            Error
        }

        #endregion

        #region （类）分类
        /// <summary>
        /// 物流跟踪页面的分类。
        /// </summary>
        public class Category : INotifyPropertyChanged
        {
            /// <summary>
            /// Maps each single key to its localized title. A value not listed in the switch, such
            /// as a combination of flags, leaves Title null.
            /// </summary>
            public Category(CategoryKey key)
            {
                Key = key;
                switch (Key)
                {
                    case CategoryKey.All:
                        Title = Lang.TrackCategoryKeyAll;
                        break;
                    case CategoryKey.NondeliveryFor37:
                        Title = Lang.TrackCategoryKeyNondeliveryFor37;
                        break;
                    case CategoryKey.NondeliveryForWillExpireSoon:
                        Title = Lang.TrackCategoryKeyNondeliveryForWillExpireSoon;
                        break;
                    case CategoryKey.NotQuery:
                        Title = Lang.TrackCategoryKeyNotQuery;
                        break;
                    case CategoryKey.NotQueryFor5:
                        Title = Lang.TrackCategoryKeyNotQueryFor5;
                        break;
                    case CategoryKey.Transit:
                        Title = Lang.TrackCategoryKeyTransit;
                        break;
                    case CategoryKey.Delivered:
                        Title = Lang.TrackCategoryKeyDelivered;
                        break;
                    case CategoryKey.WaitQuery:
                        Title = Lang.TrackCategoryKeyWaitQuery;
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// 获取分类的键。
            /// </summary>
            /// <value>
            /// The key.
            /// </value>
            public CategoryKey Key { get; private set; }

            /// <summary>
            /// 分类的名称。
            /// </summary>
            public string Title { get; private set; }

            /// <summary>
            /// 检查指定的数据是否符合条件。
            /// </summary>
            /// <param name="data">要检查的数据。</param>
            /// <returns>符合返回true，否则返回false。</returns>
            public bool Filter(Data data)
            {
                //data不会是null
                return Key == CategoryKey.All || (data.CategoryKeys & Key) > 0;
            }

            #region Count
            /// <summary>
            /// Number of rows whose CategoryKeys share a bit with this key. The view model seeds it
            /// in its constructor and then adjusts it in OnCategoryKeysChanged.
            /// </summary>
            private int _count;
            /// <summary>
            /// 获取分类的项数。
            /// </summary>
            /// <value>
            /// The count.
            /// </value>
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
            #endregion



            #region INotifyPropertyChanged 成员
            /// <summary>
            /// 属性值已更改事件。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                var p = PropertyChanged;

                if (p != null) p(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
        #endregion
        #region （类）数据
        /// <summary>
        /// 物流跟踪页面的数据。
        /// </summary>
        public class Data : INotifyPropertyChanged
        {

            /// <summary>
            /// Callback from the owning view model. It receives the row and its previous keys each
            /// time CategoryKeys actually changes.
            /// </summary>
            private Action<Data, CategoryKey> _onCategoryKeysChanged;

            /// <summary>
            /// Every row starts as WaitQuery, with the backing fields written directly so the
            /// category callback is not raised here; the view model seeds the wait-query counter
            /// with the item count to match. The day counts stay null when ShipOrder or the
            /// relevant date is missing.
            /// </summary>
            public Data(OrderPacketInfo packet, Action<Data, CategoryKey> onCategoryKeysChanged)
            {
                if (packet == null) throw new ArgumentNullException("packet");
                if (onCategoryKeysChanged == null) throw new ArgumentNullException("onCategoryKeysChanged");

                Packet = packet;
                _onCategoryKeysChanged = onCategoryKeysChanged;
                _categoryKeys = CategoryKey.WaitQuery;
                _status = Status.WaitQuery;
                if (Packet.ShipOrder != null)
                {
                   double daterFromShipping;
                   if (Packet.ShipOrder.SendGoodsTime.HasValue)
                    {//如果没有设置发货时间，就不计算从发货后已时了
                        // Rounds to whole days with Math.Round's default midpoint-to-even rule.
                        // For example, 40.6 days since shipping becomes 41, while 36.5 becomes 36
                        // and so does not yet reach the 37-day threshold.
                        daterFromShipping = Math.Round((DateTime.Now - Packet.ShipOrder.SendGoodsTime.Value).TotalDays, 0);
                        // A negative result (send time in the future) or one above 255 would not
                        // fit a byte, so ShippedDays stays null and no day-based flag can be set
                        // from it.
                        if (daterFromShipping >= 0 && daterFromShipping <= 255)
                            ShippedDays = (byte)daterFromShipping;
                
                    }
                   if (Packet.ShipOrder.ExpiredDate.HasValue)
                   {  //计算快过期的定义：订单的有效期距现在<=3天  由2013-08-04增加
                       // Days left until expiry, rounded the same way. For example, 2.4 becomes 2
                       // and later sets NondeliveryForWillExpireSoon, while 3.2 becomes 3 and does
                       // not. An order expired by more than half a day gives a negative value and
                       // leaves ExpiredDays null.
                       double dd =Math.Round((Packet.ShipOrder.ExpiredDate.Value - DateTime.Now).TotalDays, 0);
                       if (dd >= 0 && dd <= 255)
                           ExpiredDays = (byte)dd;
                   }
                }
            }

            /// <summary>
            /// 属性值已更改事件。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                var p = PropertyChanged;

                if (p != null) p(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// 获取订单的信息。
            /// </summary>
            /// <value>
            /// The packet.
            /// </value>
            public OrderPacketInfo Packet { get; private set; }
           
            /// <summary>
            /// Whole days since the goods were sent, or null when unknown or outside 0 to 255.
            /// </summary>
            public byte? ShippedDays { get; private set; }
           
            /// <summary>
            /// Whole days left until expiry, or null when unknown or outside 0 to 255.
            /// </summary>
            public byte? ExpiredDays { get; private set; }

            private LogisticsTrackingResult[] _result;
            /// <summary>
            /// 获取或设置物流追踪报告。
            /// </summary>
            /// <value>
            /// The result.
            /// </value>
            public LogisticsTrackingResult[] Result
            {
                get { return _result; }
                set
                {
                    _result = value;
                    OnPropertyChanged("Result");

                    // Starts with no bits set. Only the first report element decides between
                    // Delivered and Transit.
                    CategoryKey categoryKeys = CategoryKey.All;
                    //计算分类
                    if (value != null && value.Length > 0)
                    {
                        // Only element 0 is inspected: a signed status there marks the row
                        // delivered whatever the later elements say.
                        if (value[0].Status == LogisticsTrackingStatus.DS_SIGNED)
                        {
                            Status = Status.Delivered;
                            categoryKeys |= CategoryKey.Delivered;
                        }
                        else
                        {
                            Status = Status.Transit;
                            categoryKeys |= CategoryKey.Transit;
                            // A lifted comparison on a null byte is false, so rows with unknown
                            // shipping days never get this flag. For example, 41 days in transit
                            // gives Transit plus NondeliveryFor37.
                            if (this.ShippedDays >= 37 && this.ShippedDays.HasValue)  //2013-08-04:增加条件：大于37天包裹【在运输中状态】要提示“过期”这个提示要放在待提醒中 过滤之后再计算
                                categoryKeys |= CategoryKey.NondeliveryFor37;
                            // The comparison is strictly less than 3, so an ExpiredDays of 2 sets
                            // the flag and 3 does not.
                            if (this.ExpiredDays < 3 && this.ExpiredDays.HasValue)  //未妥投且即将过期 <3天不含3天 2013-08-04增加
                                categoryKeys |= CategoryKey.NondeliveryForWillExpireSoon;
                        }
                    }
                    else
                    {
                        // A null or empty report lands here, including the null assigned after a
                        // failed query. The assignment replaces the keys rather than OR-ing them,
                        // giving NotQuery alone before the 5-day check.
                        Status = Status.NotQuery;
                        categoryKeys = CategoryKey.NotQuery;
                        // For example, ShippedDays 6 with no report gives NotQuery plus
                        // NotQueryFor5.
                        if (this.ShippedDays >= 5 && this.ShippedDays.HasValue)
                            categoryKeys |= CategoryKey.NotQueryFor5;
                    }

                    // Assigning through the property, after Status is set, fires the count
                    // callback once with the whole new flag set rather than once per flag.
                    CategoryKeys = categoryKeys;
                }
            }

            #region CategoryKeys

            private CategoryKey _categoryKeys;
            /// <summary>
            /// 获取分类的键。
            /// </summary>
            /// <value>
            /// The category keys.
            /// </value>
            public CategoryKey CategoryKeys
            {
                get { return _categoryKeys; }
                set
                {
                    // Equal values return early, so reassigning the same keys neither notifies nor
                    // changes any category count.
                    if (_categoryKeys != value)
                    {
                        var oldValue = _categoryKeys;
                        _categoryKeys = value;
                        OnPropertyChanged("CategoryKeys");

                        // Runs on whichever thread set the value, which during a load is the
                        // worker thread. The old value lets the view model decrement the
                        // categories the row left.
                        _onCategoryKeysChanged(this, oldValue);
                    }
                }
            }
            #endregion

            #region Status

            private Status _status;
            /// <summary>
            /// 获取或设置数据的状态。
            /// </summary>
            /// <value>
            /// The status.
            /// </value>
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

            #endregion
            #region Message

            private string _message;
            /// <summary>
            /// 获取或设置错误信息。
            /// </summary>
            /// <value>
            /// The message.
            /// </value>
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
        }
        #endregion


        /// <summary>
        /// Held separately so the constructor can select it as the initial category and seed its
        /// count.
        /// </summary>
        private Category _allCategory;
        /// <summary>
        /// Seeded to Items.Count because every row starts as WaitQuery without raising the
        /// callback.
        /// </summary>
        private Category _waitQueryCategory;
        /// <summary>
        /// Runs _worker_DoWork off the UI thread. Refresh checks IsLoading so only one load runs at
        /// a time.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Rows handed to the current load. DoWork reads them in both the reset pass and the query
        /// pass.
        /// </summary>
        private Data[] _waitDatas;
        /// <summary>
        /// The completion handler closes this window when the licence check fails.
        /// </summary>
        private Window _owner;

        public TrackLogisticsViewModel(Window owner, Order orderBLL, IEnumerable<AliOrder> orders)
        {
            OrderBLL = orderBLL;
            _owner = owner;
            Items = new ObservableCollection<Data>();

            // Null orders or packet lists are skipped, so Items may be empty. Each packet becomes
            // one row that uses OnCategoryKeysChanged as its callback.
            if (orders != null)
                foreach (var order in orders)
                    if (order.OrderPacketInfoList != null)
                        foreach (var orderPacket in order.OrderPacketInfoList)
                            Items.Add(new Data(orderPacket, OnCategoryKeysChanged));


            // OnCategoryKeysChanged never touches the All counter, so it keeps this initial total.
            // The six other counters apart from wait-query start at zero.
            SelectedCategory = _allCategory = new Category(CategoryKey.All) { Count = Items.Count };
            _waitQueryCategory = new Category(CategoryKey.WaitQuery) { Count = Items.Count };

            // Order matters: index 0 must be the All category, because OnCategoryKeysChanged
            // starts counting at index 1.
            Categories = new[]
            {
                _allCategory, //“全部”分类。
                _waitQueryCategory, //等待查询。
                new Category(CategoryKey.NondeliveryFor37),//超过{0}天未妥投
                new Category(CategoryKey.NondeliveryForWillExpireSoon),//未妥投且即将过期
                new Category(CategoryKey.NotQuery), //其它没有查到分类。
                new Category(CategoryKey.NotQueryFor5), //超过{0}天未查到分类。
                new Category(CategoryKey.Transit), //运输中分类。
                new Category(CategoryKey.Delivered)//已签收分类。
            };


            // The handlers are attached before Load starts the worker. Load comes last because the
            // work it starts depends on both Categories and _worker already being set.
            _worker = new BackgroundWorker();
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;

            Load(Items.ToArray(), false);//加载数据，这一部分代码不允许重构。
        }

        public Order OrderBLL { get; private set; }

        /// <summary>
        /// Sets the loading flag, resets progress and stores the pending rows before starting the
        /// worker, which receives isRefresh as its argument.
        /// </summary>
        private void Load(Data[] datas, bool isRefresh)
        {
            IsLoading = true;
            LoadProgress = 0;

            _waitDatas = datas;
            _worker.RunWorkerAsync(isRefresh);
        }

        /// <summary>
        /// Resets every pending row to WaitQuery, then queries each row in order and updates
        /// progress after each one. It returns false without querying when OrderBLL reports no
        /// licence.
        /// </summary>
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            //为了避免sdk版本不匹配导致崩溃，所以如果没有许可证，直接返回
            if (OrderBLL.IsLicense)
            {
                //等待查询
                foreach (var data in _waitDatas)
                {
                    data.Status = Status.WaitQuery;
                    // On the first load the rows already hold WaitQuery, so nothing changes. On a
                    // refresh this moves each row's counts back into the wait-query category
                    // before its new result arrives.
                    data.CategoryKeys = CategoryKey.WaitQuery;
                }

                //获取物流信息。
                var count = 0.0f;
                foreach (var data in _waitDatas)
                {
                    // A row without a tracking number is not queried and ends as Error.
                    if (data.Packet != null && !string.IsNullOrEmpty(data.Packet.TrackingNumber))
                    {
                        try
                        {
                            // The query takes the packet's logistics service name, tracking
                            // number, destination country code and ship-order id. Assigning Result
                            // derives Status and CategoryKeys and fires the count callback from
                            // this thread.
                            data.Result = OrderBLL.QueryTrackingResult(data.Packet.Logistics.Service_Name, data.Packet.TrackingNumber, data.Packet.ShipOrder.CountryCode, data.Packet.ShipOrderId);
                        }
                        catch (Exception ex)
                        {
                            // Assigning null first puts the row into the not-found categories.
                            // Status is then overwritten with Error, but CategoryKeys stays
                            // NotQuery, so failed rows are counted under the not-found categories.
                            data.Result = null;
                            data.Status = Status.Error;
                            data.Message = ex.Message;
                        }
                    }
                    else
                    {
                        // Same outcome as a failed query, except that Message is left unchanged.
                        data.Result = null;
                        data.Status = Status.Error;
                    }

                    count++;
                    // Progress is the fraction of rows processed, from 0 to 1: after 3 of 12 rows
                    // it is 0.25. An empty list skips the loop, so no division occurs.
                    LoadProgress = count / _waitDatas.Length;
                }

                // True means the licence allowed querying. The completion handler reads this
                // value.
                e.Result = true;
            }
            else
            {
                e.Result = false;
            }
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context captured when the
        /// worker was started.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //为了避免sdk版本不匹配导致崩溃，所以如果没有许可证，直接返回
            if ((bool)e.Result)
            {
                IsLoading = false;
                LoadProgress = 100;
            }
            else
            {
                // Without a licence, IsLoading stays true and the owner window is closed.
                _owner.Close();
            }
        }

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// 属性值已更改事件。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var p = PropertyChanged;

            if (p != null) p(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IsLoading

        private bool _isLoading;
        /// <summary>
        /// 获取或设置一个值指示是否正在加载物流信息。
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoading
        {
            get { return _isLoading; }
            // The setter is private, so only Load and the completion handler change it.
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }
        #endregion

        #region LoadProgress

        private float _loadProgress;
        /// <summary>
        /// 获取或设置一个值指示加载进度。
        /// </summary>
        /// <value>
        /// The load progress.
        /// </value>
        public float LoadProgress
        {
            get { return _loadProgress; }
            // The worker thread also writes this during a load, so its change notifications can be
            // raised off the UI thread.
            set
            {
                if (_loadProgress != value)
                {
                    _loadProgress = value;
                    OnPropertyChanged("LoadProgress");
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取物流追踪报告集合。
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public ObservableCollection<Data> Items { get; private set; }

        /// <summary>
        /// 获取分类集合。
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        public Category[] Categories { get; private set; }


        #region SelectedCategory

        private Category _selectedCategory;
        /// <summary>
        /// 获取或设置当前的分类。
        /// </summary>
        /// <value>
        /// The selected category.
        /// </value>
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
        #endregion

        /// <summary>
        /// 刷新数据。
        /// </summary>
        /// <param name="datas">要刷新的数据。</param>
        public void Refresh(Data[] datas)
        {
            // A call made while a load is running is dropped rather than queued.
            // BackgroundWorker.RunWorkerAsync would throw if the worker were still busy.
            if (IsLoading == false)
                Load(datas, true);
        }

        /// <summary>
        /// 处理Data.CategoryKeys改变。
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="oldValue">The old value.</param>
        protected void OnCategoryKeysChanged(Data data, CategoryKey oldValue)
        {
            // Rows change on the worker thread, so the counter updates are serialized on the
            // Categories array.
            lock (Categories) //锁Categories
            {
                // Index 0 (All) is skipped so its count stays at the total. Each counter loses one
                // if the old keys share a bit with its key and gains one if the new keys do. For
                // example, moving from WaitQuery to Transit plus NondeliveryFor37 decrements
                // wait-query and increments both the transit and 37-day counters.
                for (int i = 1; i < Categories.Length; i++)
                {
                    //减
                    if ((oldValue & Categories[i].Key) > 0)
                        Categories[i].Count -= 1;

                    //加
                    if ((data.CategoryKeys & Categories[i].Key) > 0)
                        Categories[i].Count += 1;
                }
            }

            // UpdateData runs later on the UI context with the same row instance, after the lock
            // has been released.
            AppContext.asyncOperation.SynchronizationContext.Post(UpdateData, data);//回调更新UI线程
        }


        /// <summary>
        /// 更新数据。
        /// </summary>
        /// <param name="value">要更新的数据，类型为Data。</param>
        private void UpdateData(object value)
        {
            // Anything that is not a Data is ignored.
            if (value is Data)
            {
                Data data = (Data)value;
                // Data does not override equality, so this finds the same instance. A row that is
                // no longer in Items is skipped.
                var index = Items.IndexOf(data);
                if (index >= 0)
                {
                    // Removing and reinserting the same instance at its index raises collection
                    // change notifications, so bound views refresh that entry.
                    Items.RemoveAt(index);
                    Items.Insert(index, data);
                }
            }
        }

        /// <summary>
        /// Disposes the worker and clears the field so later calls do nothing. Any exception from
        /// Dispose is swallowed.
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
