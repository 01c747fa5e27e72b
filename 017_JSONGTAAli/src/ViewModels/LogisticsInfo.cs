/*
 * View model for one package's logistics details during order checking. It holds the package code,
 * one or more tracking numbers, the chosen shipping way, memo, weight, freight and post-account
 * fields, and raises change notifications and validation messages for binding. Setting PackageCode
 * to a valid new code queues a lookup on one background thread shared by all instances, and the
 * callback fills only fields that are still empty. The constructor that takes an OrderPacketInfo
 * does the same shipping-way selection straight away. LogisticsID and Logistics keep each other in
 * step, and changing Logistics rewrites Memo with the way's remark before SaveSingle validates and
 * writes everything through the order BLL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using Order = JSON.GTA.Ali.BLL.Order;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Threading;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo, so bindings read per-property messages from the string indexer
    /// and the whole-object message from Error.
    /// </summary>
    public class LogisticsInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Order _orderBLL;
        private readonly LogisticsBLL _logisticsBLL;

        /// <summary>
        /// When true, Error checks only the package code, so a save can pass with no shipping way,
        /// tracking number or loaded data.
        /// </summary>
        private bool _isPartVerify;



        /// <summary>
        /// Creates an instance with no order BLL, logistics BLL or tracking-number collection;
        /// members that read those fields need one of the other constructors.
        /// </summary>
        public LogisticsInfo() 
        {
        }

        /// <summary>
        /// Throws ArgumentNullException for a null orderBLL. Subscribes to TrackingNumberCollection
        /// so that each scanned number refreshes IsMultiTrackingNumber and can fill an empty
        /// TrackingNumber.
        /// </summary>
        public LogisticsInfo(Order orderBLL, bool isPartVerify = false)
        {
            if (orderBLL == null)
            {
                throw new ArgumentNullException("orderBLL");
            }
            HasLocalRemark = false;
            this._orderBLL = orderBLL;
            // The logistics BLL supplies AllLogisticses and DefaultLogisitics, which every
            // shipping-way match in this class reads.
            this._logisticsBLL = LogisticsBLL.EnsureInstance();
            IsPartVerify = isPartVerify;


            this.TrackingNumberCollection = new ObservableCollection<string>();
            this.TrackingNumberCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(TrackingNumberCollection_CollectionChanged);            
        }
        /// <summary>
        /// Builds an item that is already loaded from a packet. Fields are copied unconditionally,
        /// unlike the asynchronous callback, which fills only empty ones. Throws
        /// ArgumentNullException for a null packetInfo.
        /// </summary>
        public LogisticsInfo(Order orderBLL, OrderPacketInfo packetInfo, bool isPartVerify = false)
            : this(orderBLL, isPartVerify)
        {
            if (packetInfo == null)
            {
                throw new ArgumentNullException("packetInfo");
            }

            // Writes the backing field rather than PackageCode, so the setter does not queue a
            // lookup for data that is already here.
            this._packageCode = packetInfo.PackageCode;
            this.Data = packetInfo;
            // Must run before the selection below, because the fallback branch matches on
            // BuyerLogistics[0].
            this.BuyerLogistics = GetBuyerLogistics(this.Data);
            
            
            this.TrackingNumber = this.Data.TrackingNumber;
            this.Weight = this.Data.Weight;
            this.Freight = this.Data.Freight;

            this.PostAccountId = this.Data.PostAccountId;
            this.PostAccountName = this.Data.PostAccountName;
            this.PostAccountAddress = this.Data.PostAccountAddress;
            this.ReturnPostOffice = this.Data.ReturnPostOffice;

            //如果获取包裹信息时已获取物流信息则选中当前物流
            if (this.Data.Logistics != null)
            {
                if (this.Data.Logistics.SeqId > 0)
                {
                    // The LogisticsID setter looks the way up by SeqId; if no way has that SeqId,
                    // Logistics stays null and the service-name fallback below runs.
                    this.LogisticsID = this.Data.Logistics.SeqId;
                }
                else
                {
                    //获取所有物流的物流方式在获取的物流方式中FirstOrDefault
                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName && tmp.DisplayName == Data.Logistics.DisplayName);
                }
                
                //根据物流方式服务名称自动匹配物流方式
                if (this.Logistics == null)
                {
                    // Looser match on ServiceName alone; when several ways share the name, the
                    // first one in AllLogisticses wins.
                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName);
                }
            }
            //如果包裹信息时不包含物流信息则获取买家物流方式
            else if (this.BuyerLogistics != null && this.BuyerLogistics.Length > 0)
            {
                // Only the first buyer way is matched, even when the packet's products carry
                // several different ways.
                this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName && tmp.DisplayName == BuyerLogistics[0].DisplayName);

                //根据物流方式服务名称自动匹配物流方式
                if (this.Logistics == null)
                {
                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName);
                }
            }
            else
            {
                // Neither the packet nor any product names a way, so the BLL's default is
                // selected.
                this.Logistics = this._logisticsBLL.DefaultLogisitics;
            }

            // Runs after Logistics is chosen because the Logistics setter rewrites Memo with the
            // way's remark; this line replaces that result with the packet's own memo.
            this.Memo = this.Data.Memo;
            this.TrackingWebsite = this.Data.TrackingWebsite;
            // Marks the item loaded at once; no background lookup is queued for an instance built
            // this way.
            this.DataLoadState = LoadState.Loaded;
        }

        /// <summary>
        /// Runs on every add or remove. When TrackingNumber is empty, the first entry becomes the
        /// tracking number: scanning "ab1" into an empty item sets TrackingNumber to "AB1", and
        /// IsMultiTrackingNumber stays false because the single entry equals it.
        /// </summary>
        void TrackingNumberCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("IsMultiTrackingNumber");

            if (string.IsNullOrWhiteSpace(this.TrackingNumber))
            {
                this.TrackingNumber = this.TrackingNumberCollection.First();
            }
        }

        public bool IsPartVerify
        {
            get { return this._isPartVerify; }
            set
            {
                if (this._isPartVerify != value)
                {
                    this._isPartVerify = value;
                    this.OnPropertyChanged("IsPartVerify");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _packageCode;
        /// <summary>
        /// Used both as the notification name and as the indexer key for this property.
        /// </summary>
        private const string PackageCodeName = "PackageCode"; 
        /// <summary>
        /// 海外仓包裹拣货号
        /// </summary>
        public string PackageCode
        {
            get { return this._packageCode; }
            set
            {
                // The comparison uses the raw value but the stored value is trimmed and
                // upper-cased, so setting " ab " while "AB" is stored still re-runs
                // OnPackageCodeChanged.
                if (this._packageCode != value)
                {
                    this._packageCode = ProcessCode(value);
                    this.OnPackageCodeChanged();
                }
            }
        }

        /// <summary>
        /// Queues a lookup only when the code passes Order.VerifyForPackageCode and differs from
        /// the loaded packet's code. An invalid code clears Data and sets the error state. The
        /// PackageCode notification is raised in both cases, after the state has changed.
        /// </summary>
        private void OnPackageCodeChanged()
        {
            if (Order.VerifyForPackageCode(this.PackageCode))
            {
                if (this.Data == null || this.Data.PackageCode != this.PackageCode)
                {
                    // Records which request is pending, so GetValueCallback can drop results for
                    // codes the user has since replaced.
                    this._currentPackageCode = this.PackageCode;
                    this.DataLoadState = LoadState.Loading;
                    // AddTask waits on the shared event, so this call can block briefly while the
                    // worker thread holds it.
                    LogisticsInfo.AddTask(this._orderBLL, this._currentPackageCode, this.GetValueCallback);
                }
            }
            else
            {
                this.Data = null;
                this.ErrorMessage = Lang.GetPackageErrorMessage;
                this.DataLoadState = LoadState.Error;
            }

            this.OnPropertyChanged(PackageCodeName);
        }

        private string _currentPackageCode;
        /// <summary>
        /// Called on the background worker thread, so every property change made here is raised
        /// from that thread. Errors are applied even for a code that has since been replaced, but a
        /// successful result is applied only while the code still matches.
        /// </summary>
        private void GetValueCallback(ThreadProxyCallbackResult result) 
        {
            if (result.HasError)
            {
                this.ErrorMessage = result.Error.Message;
                this.DataLoadState = LoadState.Error;

                return;
            }


            // A result for an older code is ignored and leaves the current state untouched.
            if (this._currentPackageCode == this.PackageCode)
            {
                var data = result.Result as OrderPacketInfo;

                if (data != null)
                {
                    //精确到型号时无法获取，只能模糊查询，并且根据号码匹配
                    string _markcode = "";
                    // When the returned code is shorter, the last three characters of the typed
                    // code are dropped before comparing: typed "P12345ABC" with returned "P12345"
                    // gives _markcode "P12345", which matches. Typed codes of three characters or
                    // fewer are never trimmed.
                    if (data.PackageCode.Length < PackageCode.Length && PackageCode.Length > 3)
                    {
                        _markcode = PackageCode.Substring(0, PackageCode.Length - 3);
                    }
                    if (data.PackageCode == PackageCode || data.PackageCode == _markcode)
                    {
                        this.Data = data;

                        this.BuyerLogistics = GetBuyerLogistics(this.Data);

                        // From here on, values the user has already entered win; only empty or
                        // null fields take the packet's values.
                        if (string.IsNullOrWhiteSpace(this.TrackingNumber))
                        {
                            this.TrackingNumber = this.Data.TrackingNumber;
                        }
                        if (!this.Weight.HasValue)
                        {
                            this.Weight = this.Data.Weight;
                        }
                        if (!this.Freight.HasValue)
                        {
                            this.Freight = this.Data.Freight;
                        }

                        // The shipping way and tracking website are chosen only when no way is
                        // selected yet, using the same three-step order as the packet constructor.
                        if (this.Logistics == null)
                        {
                            //如果获取包裹信息时已获取物流信息则选中当前物流
                            if (this.Data.Logistics != null)
                            {
                                if (this.Data.Logistics.SeqId > 0)
                                {
                                    this.LogisticsID = this.Data.Logistics.SeqId;
                                }
                                else
                                {
                                    //获取所有物流的物流方式在获取的物流方式中FirstOrDefault
                                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName && tmp.DisplayName == data.Logistics.DisplayName);
                                }

                                //根据物流方式服务名称自动匹配物流方式有点不合理
                                //有些情况下第三方物流和实际物流是不对应的
                                //例如3情况下匹配到
                                //1.ESB->Wish速卖通挂号
                                //2.ESB->E邮宝挂号
                                //3.电邮->E邮宝挂号
                                //这种情况下会自动获取到ESB->Wish速卖通挂号，就会有订单连续检查时物流方式不一致报错
                                if (this.Logistics == null)
                                {
                                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName);
                                }

                                // Runs after Logistics so that a non-empty packet memo replaces
                                // the remark the Logistics setter wrote; an empty packet memo
                                // leaves that remark in place.
                                if (!string.IsNullOrWhiteSpace(Data.Memo))
                                {
                                    Memo = Data.Memo;
                                }
                            }
                            //如果包裹信息时不包含物流信息则获取买家物流方式
                            else if (this.BuyerLogistics != null && this.BuyerLogistics.Length > 0)
                            {
                                this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName && tmp.DisplayName == BuyerLogistics[0].DisplayName);

                                //根据物流方式服务名称自动匹配物流方式
                                if (this.Logistics == null)
                                {
                                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName);
                                }
                            }
                            else
                            {
                                this.Logistics = this._logisticsBLL.DefaultLogisitics;
                            }

                            if (string.IsNullOrWhiteSpace(this.TrackingWebsite))
                            {
                                this.TrackingWebsite = this.Data.TrackingWebsite;
                            }
                        }

                        // Runs even when a way was already selected, filling a memo the user left
                        // empty.
                        if (string.IsNullOrWhiteSpace(this.Memo))
                        {
                            this.Memo = this.Data.Memo;
                        }

                        if (string.IsNullOrWhiteSpace(this.PostAccountId))
                        {
                            this.PostAccountId = this.Data.PostAccountId;
                        }
                        if (string.IsNullOrWhiteSpace(this.PostAccountName))
                        {
                            this.PostAccountName = this.Data.PostAccountName;
                        }
                        if (string.IsNullOrWhiteSpace(this.PostAccountAddress))
                        {
                            this.PostAccountAddress = this.Data.PostAccountAddress;
                        }
                        if (string.IsNullOrWhiteSpace(this.ReturnPostOffice))
                        {
                            this.ReturnPostOffice = this.Data.ReturnPostOffice;
                        }
                        this.DataLoadState = LoadState.Loaded;

                        return;
                    }
                }
                // Reached when the result is not an OrderPacketInfo, or when its code matches
                // neither the typed code nor its trimmed form.
                this.ErrorMessage = Lang.GetPackageErrorMessage;
                this.DataLoadState = LoadState.Error;
            }
        }

        private string _errorMessage;

        /// <summary>
        /// Unlike the other setters, this one raises a notification even when the value is
        /// unchanged.
        /// </summary>
        public string ErrorMessage
        {
            get { return this._errorMessage; }
            set 
            {
                this._errorMessage = value;
                this.OnPropertyChanged("ErrorMessage"); 
            }
        }

        public Order OrderBLL
        {
            get { return this._orderBLL; }
        }
        private LoadState _dataLoadState;

        /// <summary>
        /// Moves between Loading, Loaded and Error as lookups are queued and answered.
        /// </summary>
        public LoadState DataLoadState
        {
            get { return this._dataLoadState; }
            set
            {
                if (this._dataLoadState != value)
                {
                    this._dataLoadState = value;
                    this.OnPropertyChanged("DataLoadState");
                }
            }
        }

        private string _trackingNumber;
        private const string TrackingNumberName = "TrackingNumber";
        /// <summary>
        /// Stored normalized through ProcessCode. IsMultiTrackingNumber is also notified, because
        /// it compares the collection against this value.
        /// </summary>
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set 
            {
                if (this._trackingNumber != value)
                {
                    this._trackingNumber = LogisticsInfo.ProcessCode(value);
                    this.OnPropertyChanged(TrackingNumberName);
                    this.OnPropertyChanged("IsMultiTrackingNumber");
                }
            }
        }

        /// <summary>
        /// Null becomes empty, and " ab12 " becomes "AB12". ToUpper follows the current culture.
        /// </summary>
        public static string ProcessCode(string value)
        {
            return (value ?? "").Trim().ToUpper();
        }
        
        private string _trackingWebsite;
        public string TrackingWebsite
        {
            get { return this._trackingWebsite; }
            set
            {
                if (this._trackingWebsite != value)
                {
                    this._trackingWebsite = value;
                    this.OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        /// <summary>
        /// Holds the normalized numbers added through AddTrackingNumber.
        /// </summary>
        public ObservableCollection<string> TrackingNumberCollection { get; private set; }

        /// <summary>
        /// True with two or more scanned numbers, or with one that differs from TrackingNumber; for
        /// example, collection {"A1"} with TrackingNumber "B2" gives true.
        /// </summary>
        public bool IsMultiTrackingNumber 
        {
            get 
            {
                return this.TrackingNumberCollection.Count > 1
                    || (this.TrackingNumberCollection.Count == 1 && this.TrackingNumberCollection[0] != this.TrackingNumber);
            }
        }

        private int _logisticsID;
        private const string LogisticsIDName = "LogisticsID";

        /// <summary>
        /// Always stores the value and notifies, even when it is unchanged. A positive ID selects
        /// the way with that SeqId, or null if there is none; zero or a negative ID clears
        /// Logistics. TrackingNumber is re-notified because its validation depends on the selected
        /// way.
        /// </summary>
        public int LogisticsID
        {
            get { return this._logisticsID; }
            set
            {
                this._logisticsID = value;
                if (value > 0)
                {
                    // Together with the matching check in the Logistics setter, this stops the two
                    // setters from calling each other without end.
                    if (this.Logistics == null || this.Logistics.SeqId != value)
                    {
                        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(item => item.SeqId == value);
                    }
                }
                else
                {
                    this.Logistics = null;
                }
                this.OnPropertyChanged(LogisticsIDName);
                this.OnPropertyChanged(TrackingNumberName);
            }
        }

        private MemberAliLogisticsWay _logistics;

        public MemberAliLogisticsWay Logistics
        {
            get { return this._logistics; }
            // Private, so callers select a way through LogisticsID.
            private set
            {
                if (this._logistics != value)
                {
                    if (value != null)
                    {
                        // This nested set can re-enter this setter before _logistics is assigned,
                        // because the LogisticsID setter looks the way up again in AllLogisticses.
                        if (this.LogisticsID != value.SeqId)
                        {
                            this.LogisticsID = value.SeqId;
                        }
                    }
                    else
                    {
                        this.LogisticsID = 0;
                    }
                    string oldMemo;
                    // A memo equal to the outgoing way's remark counts as auto-filled and is
                    // dropped; any other memo is kept. Ways whose ServiceName starts with "other",
                    // in any case, add no remark. For example, with old remark "R1", memo "R1" and
                    // new remark "R2", the memo becomes "R2"; with memo "R1 note" it becomes "R2R1
                    // note".
                    if (this._logistics != null && this._logistics.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) != 0 && this.Memo == this._logistics.Remark)
                    {
                        oldMemo = "";
                    }
                    else
                    {
                        oldMemo = this.Memo;
                    }
                    if (value != null && value.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        oldMemo = value.Remark + oldMemo;
                    }
                    // Assigned before Memo, so the new way is already in place when Memo raises
                    // its notification.
                    this._logistics = value;
                    this.Memo=oldMemo;
                    
                    
                    
                    //如果选择TrackingWebsite网站则获取TrackingWebsite
                    //查询地址固定的物流方式不需要TrackingWebsite，例如EMS
                    if (value != null && value.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0 && !string.IsNullOrEmpty(value.TrackingWebSite))
                    {
                        this.TrackingWebsite = value.TrackingWebSite;
                    }


                    // TrackingWebsite is notified even when unchanged, so its validation re-runs
                    // against the new way's IsTrackingWebsite.
                    this.OnPropertyChanged("Logistics");
                    this.OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        private string _memo;

        public string Memo
        {
            get { return this._memo; }
            set 
            {
                if (this._memo != value)
                {
                    this._memo = value;
                    this.OnPropertyChanged("Memo");
                }
            }
        }

        private double? _weight;

        /// <summary>
        /// Null means not yet entered, and GetValueCallback fills a null weight from the packet; a
        /// zero weight is kept.
        /// </summary>
        public double? Weight
        {
            get { return this._weight; }
            set 
            {
                if (this._weight != value)
                {
                    this._weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        private double? _freight;

        /// <summary>
        /// Null means not yet entered, and GetValueCallback fills a null freight from the packet; a
        /// zero freight is kept.
        /// </summary>
        public double? Freight
        {
            get { return this._freight; }
            set 
            {
                if (this._freight != value)
                {
                    this._freight = value;
                    this.OnPropertyChanged("Freight");
                }
            }
        }

        /// <summary>
        /// This field and the three below are copied from the packet when empty and passed as they
        /// are to UpdatePackageInfo.
        /// </summary>
        private string _postAccountId;

        public string PostAccountId
        {
            get { return this._postAccountId; }
            set
            {
                if (this._postAccountId != value)
                {
                    this._postAccountId = value;
                    this.OnPropertyChanged("PostAccountId");
                }
            }
        }

        private string _postAccountName;

        public string PostAccountName
        {
            get { return this._postAccountName; }
            set 
            {
                if (this._postAccountName != value)
                {
                    this._postAccountName = value;
                    this.OnPropertyChanged("PostAccountName");
                }
            }
        }

        private string _postAccountAddress;

        public string PostAccountAddress
        {
            get { return this._postAccountAddress; }
            set 
            {
                if (this._postAccountAddress != value)
                {
                    this._postAccountAddress = value;
                    this.OnPropertyChanged("PostAccountAddress");
                }
            }
        }


        private string _returnPostOffice;

        public string ReturnPostOffice
        {
            get { return this._returnPostOffice; }
            set
            {
                if (this._returnPostOffice != value)
                {
                    this._returnPostOffice = value;
                    this.OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        private OrderPacketInfo _data;
        private const string DataName = "Data";

        /// <summary>
        /// Null until a packet is loaded. Full validation reports that through the Data error, and
        /// SaveSingle reads ShipOrder, ThirdpartyLogistics and DeclareValue from it.
        /// </summary>
        public OrderPacketInfo Data
        {
            get { return this._data; }
            private set 
            {
                if (this._data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged(DataName);
                }
            }
        }

        private MemberAliLogisticsWay[] _buyerLogistics;

        public MemberAliLogisticsWay[] BuyerLogistics
        {
            get { return this._buyerLogistics; }
            private set 
            {
                if (this._buyerLogistics != value)
                {
                    this._buyerLogistics = value;
                    this.OnPropertyChanged("BuyerLogistics");
                    this.OnPropertyChanged("HasMultipleLogistics");
                }
            }
        }

        /// <summary>
        /// Collects product ways that are distinct by ServiceName, keeping the first of each in
        /// list order: products with ways EMS, EMS and DHL give [EMS, DHL]. Returns null when the
        /// packet or its product list is null, and an empty array when no product has a way.
        /// </summary>
        private MemberAliLogisticsWay[] GetBuyerLogistics(OrderPacketInfo packetInfo)
        {
            if (packetInfo != null && packetInfo.PacketOrderProductList != null)
            {
                var result = new List<MemberAliLogisticsWay>();
                foreach (var item in packetInfo.PacketOrderProductList)
                {
                    if (item.Product != null && item.Product.Logistics != null && !result.Contains(tmp => tmp.ServiceName == item.Product.Logistics.ServiceName))
                    {
                        result.Add(item.Product.Logistics);
                    }
                }
                return result.ToArray();
            }

            return null;
        }

        private string _localRemark;

        private bool _isCoverLocalRemark;

        public bool HasLocalRemark { get; private set; }

        /// <summary>
        /// Marks that a local remark should be saved. isCoverLocalRemark chooses whether it
        /// replaces the ship order's existing remark or is appended to it.
        /// </summary>
        public void SetLocalRemark(string localRemark, bool isCoverLocalRemark)
        {
            HasLocalRemark = true;
            _localRemark = localRemark;
            _isCoverLocalRemark = isCoverLocalRemark;
        }

        /// <summary>
        /// With existing remark "X" and stored remark "Y", not covering gives "XY" and covering
        /// gives "Y". Without a loaded ship order, only the stored remark is returned.
        /// </summary>
        public string GetLocalRemark()
        {
            if (this.Data != null && this.Data.ShipOrder != null)
            {
                if (!_isCoverLocalRemark)
                {
                    return this.Data.ShipOrder.LocalRemark + this._localRemark;
                }
                else
                {
                    return this._localRemark;
                }
            }
            else
            {
                return this._localRemark;
            }
        }

        /// <summary>
        /// Joins the non-empty indexer messages with newlines, and an empty result means valid. In
        /// part-verify mode only the package code is checked.
        /// </summary>
        public string Error
        {
            get
            {
                var errorMessages = new List<string>();
                errorMessages.Add(this[PackageCodeName]);

                if(!IsPartVerify)
                {
                    errorMessages.Add(this[TrackingNumberName]);
                    errorMessages.Add(this[LogisticsIDName]);
                    errorMessages.Add(this[DataName]);
                    errorMessages.Add(this["TrackingWebsite"]);
                    errorMessages.Add(this["Memo"]);
                }
                
                return string.Join(Environment.NewLine, errorMessages.Where(item => !string.IsNullOrWhiteSpace(item)));
            }
        }

        /// <summary>
        /// Returns an empty string both when there is no error and for column names it does not
        /// handle.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == TrackingNumberName)
                {
                    // An empty tracking number passes. A non-empty one is checked against the
                    // selected way, and is not checked at all while no way is selected.
                    if (string.IsNullOrWhiteSpace(this.TrackingNumber))
                    {
                        return string.Empty;
                    }
                    else if (this.Logistics != null && !OrderPacketInfo.VerifyTrackingNumber(this.Logistics, this.TrackingNumber))
                    {
                        return Lang.InvalidTrackingNumberMessage;
                    }
                }
                else if (columnName == PackageCodeName)
                {
                    if (string.IsNullOrWhiteSpace(this.PackageCode))
                    {
                        return Lang.ErrorMessageForPackageCodeEmptyValue;
                    }
                    else if (!Order.VerifyForPackageCode(this.PackageCode))
                    {
                        return Lang.ErrorMessageForPackageCodeInvalidValue;
                    }
                }
                else if (columnName == LogisticsIDName)
                {
                    if (this.Logistics == null)
                    {
                        return Lang.ErrorMessageForShippingWayEmptyValue;
                    }
                }
                else if (columnName == DataName)
                {
                    if (this.Data == null)
                    {
                        return Lang.ErrorMessageForDataEmptyValue;
                    }
                }
                else if (columnName == "TrackingWebsite")
                {
                    // A website is required only when the selected way reports IsTrackingWebsite.
                    if (this.Logistics != null && this.Logistics.IsTrackingWebsite)
                    {
                        if (string.IsNullOrWhiteSpace(this.TrackingWebsite))
                        {
                            return Lang.EmptyValueErrorMessage;
                        }
                        else if (!Regex.IsMatch(this.TrackingWebsite, @"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?"))
                        {
                            return Lang.ErrorUriMessage;
                        }
                    }
                }
                else if (columnName == "Memo")
                {
                    // Allows only characters from 0x00 to 0xFF: "abc" passes, while any CJK
                    // character fails.
                    if (!string.IsNullOrEmpty(this.Memo) && !Regex.IsMatch(this.Memo, "^[\x00-\xff]*$"))
                    {
                        return Lang.OnlyEnglishCharactersMessage;
                    }
                }
                return string.Empty;
            }
        }        

        /// <summary>
        /// Normalizes the input and ignores it if empty. A number already in the collection shows a
        /// message instead of being added; comparing after normalization means "ab1" counts as a
        /// duplicate of "AB1".
        /// </summary>
        public void AddTrackingNumber(string val)
        {
            val = ProcessCode(val);
            if (val != "")
            {
                if (this.TrackingNumberCollection.Contains(val))
                {
                    MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);

                    return;
                }
                this.TrackingNumberCollection.Add(val);
            }
        }

        /// <summary>
        /// Returns false without saving when validation fails (after showing the messages), when
        /// the user declines the mismatch prompt, or when UpdatePackageInfo returns false.
        /// </summary>
        public bool SaveSingle() 
        {
            var val = this.Error;
            if (string.IsNullOrWhiteSpace(val))
            {
                // No prompt when there are no buyer ways, or when there is exactly one with the
                // same ServiceName as the selected way. Two or more buyer ways always prompt.
                if (this.BuyerLogistics == null
                    || this.BuyerLogistics.Length == 0
                    || (this.BuyerLogistics.Length == 1 && this.BuyerLogistics[0].ServiceName == this.Logistics.ServiceName)
                    || MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm))
                {
                    // ThirdpartyLogistics and DeclareValue come from the loaded packet, not from
                    // fields of this view model.
                    if (this._orderBLL.UpdatePackageInfo(this.Data, this.TrackingNumber, this.Data.ThirdpartyLogistics,
                        this.Logistics, this.Memo, this.TrackingWebsite, this.Weight, this.Freight, this.Data.DeclareValue,
                                this.PostAccountId, this.PostAccountName, this.PostAccountAddress, this.ReturnPostOffice))
                    {
                        // The local remark is written only after the package update succeeds and
                        // only if SetLocalRemark was called; its result does not change the return
                        // value.
                        if (this.HasLocalRemark && this.Data.ShipOrder != null)
                        {
                            _orderBLL.UpdateLocalRemark(this.Data.ShipOrder, this.GetLocalRemark());
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            MessageBoxHelper.ShowMessage(val);
            
            return false;
        }

        /// <summary>
        /// Lazy: each item is built as the sequence is enumerated, so constructor exceptions
        /// surface during enumeration. A null packets sequence yields nothing.
        /// </summary>
        public static IEnumerable<LogisticsInfo> CreateLogisticsInfos(Order orderBll, IEnumerable<OrderPacketInfo> packets)
        {
            if (packets != null)
            {
                foreach (var packet in packets)
                {
                    yield return new LogisticsInfo(orderBll, packet);
                }
            }
        }

        /// <summary>
        /// Created signaled and used as a lock: WaitOne takes it and Set in a finally block
        /// releases it, so only one thread touches _taskList at a time.
        /// </summary>
        private static AutoResetEvent _loadDataAutoResetEvent;
        private static readonly Queue<TaskItem> _taskList;
        /// <summary>
        /// One queued lookup. Execute calls GetPacketInfoByCode and passes either the result or the
        /// caught exception to the callback, all on the worker thread.
        /// </summary>
        private class TaskItem
        {
            readonly Order _orderBLL;
            readonly string _packageCode;
            readonly Action<ThreadProxyCallbackResult> _callbackMethod;
            public TaskItem(Order orderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod)
            {
                this._orderBLL = orderBLL;
                this._packageCode = packageCode;
                this._callbackMethod = callbackMethod;
            }

            public void Execute()
            {
                try
                {
                    this._callbackMethod(new ThreadProxyCallbackResult(null, this._orderBLL.GetPacketInfoByCode(this._packageCode)));
                }
                catch (Exception ex)
                {
                    this._callbackMethod(new ThreadProxyCallbackResult(null, ex));
                }
            }
        }

        /// <summary>
        /// Enqueues under the event lock; the worker picks tasks up in the order they were added.
        /// </summary>
        private static void AddTask(Order orderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod)
        {
            LogisticsInfo._loadDataAutoResetEvent.WaitOne();
            try
            {
                _taskList.Enqueue(new TaskItem(orderBLL, packageCode, callbackMethod));
            }
            finally
            {
                LogisticsInfo._loadDataAutoResetEvent.Set();
            }
        }

        /// <summary>
        /// Dequeues under the same lock and returns false when the queue is empty, without waiting
        /// for new work.
        /// </summary>
        private static bool TryGetTask(out TaskItem item)
        {
            _loadDataAutoResetEvent.WaitOne();
            try
            {
                if (_taskList.Count > 0)
                {
                    item = _taskList.Dequeue();
                    return true;
                }
                else
                {
                    item = null;
                    return false;
                }
            }
            finally
            {
                _loadDataAutoResetEvent.Set();
            }
        }
        /// <summary>
        /// Runs once, before LogisticsInfo is first used. It creates the lock and the queue, then
        /// starts one worker thread shared by every instance; as a background thread it does not
        /// keep the process alive.
        /// </summary>
        static LogisticsInfo() 
        {
            _loadDataAutoResetEvent = new AutoResetEvent(true);
            _taskList = new Queue<TaskItem>();

            var _thread = new Thread(FindPackage);
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// Runs for the life of the process, executing tasks one at a time; when the queue is empty
        /// it sleeps 300 ms before polling again.
        /// </summary>
        static void FindPackage(object obj)
        {
            while (true)
            {
                TaskItem item;

                if (LogisticsInfo.TryGetTask(out item))
                {
                    item.Execute();
                }
                else 
                {
                    Thread.Sleep(300);
                }
            }
        }
    }
}
