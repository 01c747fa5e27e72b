using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
namespace JSON.GTA.Ali.ViewModels
{
    using API = JSON.GTA.API;

    /// <summary>多功能物流</summary>
    public class MultifuncTrackLogisticsViewModel : INotifyPropertyChanged
    {
        Dictionary<OrderPacketInfo, Entity.LogisticsInfo[]> _datas;

        public BLL.MSOrderBLL MsOrderBLL { get; private set; }

        public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }

        public BLL.Order OrderBLL { get; private set; }

        #region 构造函数
        public MultifuncTrackLogisticsViewModel(Dictionary<OrderPacketInfo, Entity.LogisticsInfo[]> datasDic, BLL.MSOrderBLL msOrderBLL)
        {
            _datas = datasDic;
            this.MsOrderBLL = msOrderBLL;
            ObservableCollection<MultifuncTrackLogisticsViewModelInfo> items = new ObservableCollection<MultifuncTrackLogisticsViewModelInfo>();
            foreach (var pack in datasDic)
            {
                foreach (var track in pack.Value)
                {
                    items.AddForThread(new MultifuncTrackLogisticsViewModelInfo(pack.Key, track, pack.Value, OnCategoryKeysChanged));
                }
            }
            Init(items);
            ItemsLoaded();
        }
        public MultifuncTrackLogisticsViewModel(Dictionary<OrderPacketInfo, Entity.LogisticsInfo[]> datasDic, JSON.GTA.Entity.OnlineShop currentShop)
        {
            _datas = datasDic;
            this.CurrentShop = currentShop;
            this.OrderBLL = BLL.Order.EnsureInstance(CurrentShop);
            ObservableCollection<MultifuncTrackLogisticsViewModelInfo> items = new ObservableCollection<MultifuncTrackLogisticsViewModelInfo>();
            foreach (var pack in datasDic)
            {
                foreach (var track in pack.Value)
                {
                    items.AddForThread(new MultifuncTrackLogisticsViewModelInfo(pack.Key, track, pack.Value, OnCategoryKeysChanged));
                }
            }
            Init(items);
            ItemsLoaded();
        }
        /// <summary>同一跟踪单发生变化时，更新显示</summary>
        protected void OnCategoryKeysChanged(MultifuncTrackLogisticsViewModelInfo data, LogisticsCategoryKey oldValue)
        {
            // Counts may be adjusted from several threads at once; the array itself is the lock
            // object.
            lock (Categories)
            {
                // Index 0 is the All category, whose count is the total item count and does not
                // change when one record moves between categories, so it is skipped.
                for (int i = 1; i < Categories.Length; i++)
                {
                    // Categories are matched by bit test, so a record whose keys span several
                    // flags leaves or joins each of those categories.
                    if ((oldValue & Categories[i].Key) > 0)
                    {//旧状态
                        Categories[i].Count--;
                    }
                    if ((data.CategoryKeys & Categories[i].Key) > 0)
                    {//新状态
                        Categories[i].Count++;
                    }
                }
            }
            // The category change may arrive on a worker thread; the list update is posted to the
            // UI context and runs later, after the counts are already adjusted.
            AppContext.asyncOperation.SynchronizationContext.Post(UpdateData, data);
        }
        private void UpdateData(object value)
        {
            if (value is MultifuncTrackLogisticsViewModelInfo)
            {
                MultifuncTrackLogisticsViewModelInfo data = (MultifuncTrackLogisticsViewModelInfo)value;
                int index = Items.IndexOf(data);
                if (index >= 0)
                {
                    // Removing and re-inserting the same object at the same index makes bound
                    // views re-read and re-filter the row. This raises a Remove and then an Add
                    // event, each carrying only one side.
                    this.Items.RemoveAtForThread(index);
                    this.Items.InsertForThread(index, data);
                }
            }
        }

        private void Init(ObservableCollection<MultifuncTrackLogisticsViewModelInfo> items)
        {
            Items = new ObservableCollection<MultifuncTrackLogisticsViewModelInfo>(items);
            // All starts at the full item count and is never adjusted afterwards.
            SelectedCategory = new MultifubTrackLogisticsCategory(LogisticsCategoryKey.All) { Count = Items.Count };
            // SelectedCategory must stay at index 0, which OnCategoryKeysChanged skips.
            Categories = new MultifubTrackLogisticsCategory[] {
                SelectedCategory,
                new MultifubTrackLogisticsCategory(LogisticsCategoryKey.Normal),
                new MultifubTrackLogisticsCategory(LogisticsCategoryKey.Exceptional),
                new MultifubTrackLogisticsCategory(LogisticsCategoryKey.PickupFail),
                new MultifubTrackLogisticsCategory(LogisticsCategoryKey.SigninFail),
                new MultifubTrackLogisticsCategory(LogisticsCategoryKey.WaitNotice),
                new MultifubTrackLogisticsCategory(LogisticsCategoryKey.WaitPayment)
            };
            foreach (var track in items)
            {
                foreach (var category in Categories)
                {
                    // Counts here use exact equality of keys. The change handler and Filter use
                    // bit tests instead.
                    if (category.Key == track.CategoryKeys)
                    {
                        category.Count++;
                    }
                }
            }
        }
        private void ItemsLoaded()
        {
            // Subscribed after Init, so building the list raises nothing. The handler is bound to
            // this collection instance only.
            Items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // While busy, selection is not carried over to re-added items.
            if (IsWaiting)
            {//当时物流跟踪单正在处理中时，不更新列表；【已经更新部分物流跟踪单经常会发生此问题】
                return;
            }
            RefreshSelectedItem(e.OldItems, e.NewItems);
        }

        /// <summary>如果选中项被移除重写添加时，应当保留它的选中状态</summary>
        private void RefreshSelectedItem(System.Collections.IList oldItems, System.Collections.IList newItems)
        {
            // Acts only when one event carries both old and new items and the old ones include the
            // selection.
            if (oldItems != null && newItems != null && SelectedItem != null
                && oldItems.Contains(SelectedItem))
            {
                foreach (MultifuncTrackLogisticsViewModelInfo item in newItems)
                {
                    // Matched by tracking number because the re-added item may be a different
                    // instance from the one removed.
                    if (item.TrackNum == SelectedItem.TrackNum)
                    {
                        SelectedItem = item;
                        break;
                    }
                }
            }
        }
        #endregion

        #region DownloadSingle

        /// <summary>下载订单</summary>
        public void DownloadSingle(AliOrder order)
        {
            IsWaiting = true;
            WaitMessage = Lang.DownloadOrderMessage;
            // Runs GetOnlineOrder on a worker thread. Only the MSOrderBLL constructor sets
            // MsOrderBLL; with the shop constructor it is null here.
            Utilities.ThreadProxy.Execute<AliOrder, AliOrder>(this.MsOrderBLL.GetOnlineOrder, order, DownloadSingleCallback, null);
        }

        private void DownloadSingleCallback(Utilities.ThreadProxyCallbackResult result)
        {
            // Cleared on both success and error; the downloaded order is not used here.
            IsWaiting = false;
            if (result.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        #endregion

        #region INotifyPropertyChanged
        event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region DataProperty

        public ObservableCollection<MultifuncTrackLogisticsViewModelInfo> Items { get; set; }

        /// <summary>当前在忙</summary>
        bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }
        /// <summary>忙提示</summary>
        string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        MultifuncTrackLogisticsViewModelInfo _selectedItem;
        /// <summary>查看的订单</summary>
        public MultifuncTrackLogisticsViewModelInfo SelectedItem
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

        MultifubTrackLogisticsCategory[] _categories;
        /// <summary>分类</summary>
        public MultifubTrackLogisticsCategory[] Categories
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
        MultifubTrackLogisticsCategory _selectedCategory;
        /// <summary>分类</summary>
        public MultifubTrackLogisticsCategory SelectedCategory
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

        #region 订单【延长买家收货时间】
        /// <summary>延保买家收货时间</summary>
        public AliOrder[] ExtendsBuyerAcceptGoodsTime(AliOrder[] orders, int day)
        {
            // Blocks the calling thread for every remote call plus the wait below.
            IsWaiting = true;
            try
            {
                var nowtime = DateTime.Now;
                // Each result keeps the index of its order.
                var rlist = new bool[orders.Length];
                for (int i = 0; i < orders.Length; i++)
                {
                    WaitMessage = string.Format("正在延长第{0}/{1}个订单的买家收货时间……", i + 1, orders.Length);
                    // Exactly one of MsOrderBLL and OrderBLL is set, depending on which
                    // constructor built this instance.
                    if (MsOrderBLL != null)
                    {
                        rlist[i] = MsOrderBLL.ExtendsBuyerAcceptGoodsTime(orders[i], day);
                    }
                    else
                    {
                        rlist[i] = OrderBLL.ExtendsBuyerAcceptGoodsTime(orders[i], day);
                    }
                }
                // True when at least one extension succeeded. Only then are orders re-fetched.
                if (rlist.Contains(o => o))
                {
                    TimeSpan spsn = DateTime.Now - nowtime;
                    int spseconds = (int)spsn.TotalSeconds;
                    // Waits in whole seconds until at least two have counted. For example, 0.7 s
                    // elapsed truncates to 0 and sleeps twice (about 2.7 s in total); 1.4 s sleeps
                    // once; 2 s or more does not sleep.
                    while (spseconds < 2)
                    {//延长买家收货时间操作频率为1次/秒
                        spseconds++;
                        Thread.Sleep(1000);
                    }
                    // Same length and order as the input. Orders whose extension failed keep their
                    // original object.
                    AliOrder[] newOrders = new AliOrder[rlist.Length];
                    for (int i = 0; i < newOrders.Length; i++)
                    {
                        WaitMessage = string.Format("延长买家收货时间完成，正在同步第{0}/{1}个订单的……", i + 1, newOrders.Length);
                        if (rlist[i])
                        {
                            if (MsOrderBLL != null)
                            {

                                newOrders[i] = MsOrderBLL.GetOnlineOrder(orders[i]);
                            }
                            else
                            {
                                newOrders[i] = OrderBLL.GetOnlineOrder(orders[i]);
                            }
                        }
                        else
                        {
                            newOrders[i] = orders[i];
                        }
                    }

                    return newOrders;
                }
                // When no extension succeeded the result is empty, not the input array.
                return new AliOrder[0];
            }
            finally
            {
                // Runs even if a call throws. WaitMessage keeps its last progress text.
                IsWaiting = false;
            }
        }
        #endregion
    }

    /// <summary>多功能物流视图类信息</summary>
    public class MultifuncTrackLogisticsViewModelInfo : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        Action<MultifuncTrackLogisticsViewModelInfo, LogisticsCategoryKey> _onCategoryKeysChanged;
        public MultifuncTrackLogisticsViewModelInfo(OrderPacketInfo packetInfo, Entity.LogisticsInfo logisticsInfo, Entity.LogisticsInfo[] logistisInfos,
            Action<MultifuncTrackLogisticsViewModelInfo, LogisticsCategoryKey> onCategoryKeysChanged)
        {
            this.PacketInfo = packetInfo;
            this.LogisticsInfo = logisticsInfo;
            this.TrackNum = logisticsInfo.TrackingNumber;
            this._onCategoryKeysChanged = onCategoryKeysChanged;

            #region LogisticsInfoPackets
            // Holds only this record, while PacketLogistics holds one entry for every record in
            // the package, this one included.
            this.LogisticsInfoPackets = new ObservableCollection<OrderPacketInfo>(new List<OrderPacketInfo>() { CreateOrderPacketInfo(logisticsInfo, packetInfo) });
            #region 分类
            // Writes the field, not the property, so no change callback fires during construction.
            // The view model builds its items before Init creates Categories, so the callback
            // would find Categories null.
            SetCategoryKeys(logisticsInfo);
            #endregion
            #endregion

            #region PacketLogistics
            List<OrderPacketInfo> list = new List<OrderPacketInfo>();
            foreach (var tinfo in logistisInfos)
            {
                list.Add(CreateOrderPacketInfo(tinfo, packetInfo));
            }
            this.PacketLogistics = new ObservableCollection<OrderPacketInfo>(list);
            #endregion

        }

        #region 分类
        private void SetCategoryKeys(Entity.LogisticsInfo logisticsInfo)
        {
            // Statuses not listed keep the enum's default value. WaitNotice and WaitPayment are
            // never assigned here.
            switch (logisticsInfo.Status)
            {
                case LogisticsInfoStatus.AssemblyShips:
                case LogisticsInfoStatus.Delivered:
                case LogisticsInfoStatus.Ships:
                case LogisticsInfoStatus.Signin:
                case LogisticsInfoStatus.TakeDelivery:
                    _categoryKeys = LogisticsCategoryKey.Normal;
                    break;
                case LogisticsInfoStatus.PickupFail:
                    _categoryKeys = LogisticsCategoryKey.PickupFail;
                    break;

                case LogisticsInfoStatus.NotFound:
                case LogisticsInfoStatus.SigninFailure:
                case LogisticsInfoStatus.TransportationProblem:
                case LogisticsInfoStatus.Protest:
                case LogisticsInfoStatus.Return:
                case LogisticsInfoStatus.Expired:
                    _categoryKeys = LogisticsCategoryKey.Exceptional;
                    break;
            }
        }

        /// <summary>
        /// Reads this.PacketInfo and this.LogisticsInfo, so it must run after both are assigned.
        /// Every entry gets its logistics way from this item's record, while the tracking number
        /// comes from the argument.
        /// </summary>
        private OrderPacketInfo CreateOrderPacketInfo(Entity.LogisticsInfo logisticsInfo, OrderPacketInfo pack)
        {
            return new OrderPacketInfo(this.PacketInfo.ShipOrder)
            {
                TrackingNumber = logisticsInfo.TrackingNumber,
                PackageCode = pack.PackageCode,
                PackageID = this.PacketInfo.PackageID,
                Logistics = GetLogisitcsWay(this.LogisticsInfo.LogisticsType, pack.ShipOrder.CountryCode),
            };
        }

        /// <summary>
        /// Returns null when no service name resolves.
        /// </summary>
        internal static API.Contract.MemberAliLogisticsWay GetLogisitcsWay(string logisticsService, string countryCode)
        {
            var serviceName = JSON.GTA.BLL.BasicDataBLL.GetServiceName(logisticsService, countryCode);
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                return null;
            }
            // Only system entries are matched by service name.
            var logisticsWay = BLL.LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(o => o.IsSystem && o.ServiceName == serviceName);
            if (logisticsWay == null)
            {//不存在物流公司，创建临时对象
                // A new unsaved instance is built on each call, so two calls do not return the
                // same object.
                return new API.Contract.MemberAliLogisticsWay()
                {
                    ServiceName = serviceName,
                    IsSystem = true,
                    DisplayName = serviceName
                };
            }
            return logisticsWay;
        }
        #endregion

        string _trackNum;
        #region 跟踪单号
        public string TrackNum
        {
            get { return _trackNum; }
            set
            {
                if (_trackNum != value)
                {
                    _trackNum = value;
                    OnPropertyChanged("TrackNum");
                }
            }
        }
        #endregion

        private OrderPacketInfo _packetInfo;
        #region 物流跟踪订单包
        public OrderPacketInfo PacketInfo
        {
            get { return _packetInfo; }
            private set
            {
                _packetInfo = value;
            }
        }
        #endregion

        private Entity.LogisticsInfo _logisticsInfo;
        #region 物流跟踪单号
        public Entity.LogisticsInfo LogisticsInfo
        {
            get { return _logisticsInfo; }
            private set
            {
                _logisticsInfo = value;
            }
        }
        #endregion

        ObservableCollection<OrderPacketInfo> _logisticsInfoPackets;
        #region 物流跟踪对象
        public ObservableCollection<OrderPacketInfo> LogisticsInfoPackets
        {
            get { return _logisticsInfoPackets; }
            set
            {
                if (_logisticsInfoPackets != value)
                {
                    _logisticsInfoPackets = value;
                    OnPropertyChanged("LogisticsInfoPackets");
                }
            }
        }
        #endregion

        ObservableCollection<OrderPacketInfo> _packetLogistics;
        #region 订单包&物流
        public ObservableCollection<OrderPacketInfo> PacketLogistics
        {
            get { return _packetLogistics; }
            set
            {
                if (_packetLogistics != value)
                {
                    _packetLogistics = value;
                    OnPropertyChanged("PacketLogistics");
                }
            }
        }
        #endregion

        /// <summary>
        /// Lets callers refresh bindings after changing the contents of LogisticsInfoPackets
        /// without replacing it.
        /// </summary>
        public void OnPropertyChanged()
        {
            OnPropertyChanged("LogisticsInfoPackets");
        }

        #region 分类
        private LogisticsCategoryKey _categoryKeys;
        public LogisticsCategoryKey CategoryKeys
        {
            get { return _categoryKeys; }
            set
            {
                if (_categoryKeys != value)
                {
                    var oldValue = _categoryKeys;
                    _categoryKeys = value;
                    OnPropertyChanged("CategoryKeys");
                    // Called after the field is updated, so the handler reads the new value from
                    // the item and the old one from the argument. The callback passed to the
                    // constructor must not be null.
                    _onCategoryKeysChanged(this, oldValue);
                }
            }
        }
        #endregion
    }

    public class MultifubTrackLogisticsCategory : INotifyPropertyChanged
    {
        public MultifubTrackLogisticsCategory(LogisticsCategoryKey key)
        {
            this.Key = key;
            this.Title = DisplayHelper.GetDisplayName(Key);
        }

        public LogisticsCategoryKey Key { get; private set; }

        public string Title { get; private set; }

        int _count;

        public bool Filter(MultifuncTrackLogisticsViewModelInfo data)
        {
            // Key 0 matches every item. Any other key matches when at least one flag is shared.
            return Key == 0 || (data.CategoryKeys & Key) > 0;
        }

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

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
