/*
 * A view model for editing the shipping details of one package during scanning: shipping method,
 * tracking number, weight, freight, memo, tracking website and sender fields. Entering a package
 * code validates it and, outside tracking-only mode, queues a lookup on a static queue shared by
 * every instance; a single background thread drains that queue through Order and hands the packet
 * to GetValueCallback, which fills the fields through GetProductData. In tracking-only mode,
 * entering a tracking number raises InputTrackingNumber instead, and the packets come from
 * LoadData and are applied with GetProductDataByTracking. IDataErrorInfo drives field validation,
 * and SaveSingle writes the edited values back through Order only when Error is blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.BLL;
using Order = JSON.GTA.Ali.BLL.Order;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.CaptureData;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.API;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 物流信息编辑器
    /// </summary>
    public class ScanningEditorLogistics : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Business object used to check package codes, look up packets and save package info; it
        /// is required and never replaced after construction.
        /// </summary>
        readonly Order _orderBLL;
        /// <summary>
        /// Shared logistics catalogue from LogisticsBLL.EnsureInstance, searched by SeqId,
        /// ServiceName and DisplayName when choosing a shipping method.
        /// </summary>
        readonly LogisticsBLL _logisticsBLL;
        public ReportTemplatesBLL reportTemplatesBLL;

        public Order Order
        {
            get { return _orderBLL; }
        }

        public LogisticsEditorSettings Setting { get; set; }
        /// <summary>
        /// Settings file location resolved by AppUtility for the key passed here; the constructor
        /// reads LogisticsEditorSettings from it as XML.
        /// </summary>
        public readonly string filePath = AppUtility.GetSettingFileName("Ali.LogisticsSetting");

        /// <summary>
        /// Loads editor settings from the XML file. On any failure, including a missing or
        /// unreadable file, it falls back to new settings whose printer is the default printer
        /// reported by a fresh PrintDocument.
        /// </summary>
        public ScanningEditorLogistics(Order orderBLL)
        {
            if (orderBLL == null)
            {
                throw new ArgumentNullException("orderBLL");
            }

            _orderBLL = orderBLL;
            _logisticsBLL = LogisticsBLL.EnsureInstance();

            try
            {
                Setting = SerializeHelper.Deserialize<LogisticsEditorSettings>(filePath, SerializeType.Xml);
            }
            catch (Exception)
            {
                Setting = new LogisticsEditorSettings();
                Setting.PrinterName = fPrintDocument.PrinterSettings.PrinterName;
            }
        }

        /// <summary>
        /// Builds an editor already filled from a known packet, so no background lookup is needed.
        /// The package code is written to the backing field, not through PackageCode, so
        /// OnPackageCodeChanged does not run and no task is queued.
        /// </summary>
        public ScanningEditorLogistics(Order orderBLL, OrderPacketInfo packetInfo)
            : this(orderBLL)
        {
            if (packetInfo == null)
            {
                throw new ArgumentNullException("packetInfo");
            }

            _packageCode = packetInfo.PackageCode;

            Data = packetInfo;

            BuyerLogistics = GetBuyerLogistics(Data);
            TrackingNumber = Data.TrackingNumber;
            Weight = Data.Weight;
            Freight = Data.Freight;
            PostAccountId = Data.PostAccountId;
            PostAccountName = Data.PostAccountName;
            PostAccountAddress = Data.PostAccountAddress;
            ReturnPostOffice = Data.ReturnPostOffice;
            if (Data.Logistics != null)
            {
                // Shipping method choice, in order: the packet's own logistics by SeqId (through
                // LogisticsID), else by ServiceName and DisplayName together; if still unmatched,
                // by ServiceName alone; otherwise the first buyer-chosen method; otherwise the
                // catalogue default.
                if (Data.Logistics.SeqId > 0) LogisticsID = Data.Logistics.SeqId;
                else
                    Logistics = _logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName
                        && tmp.DisplayName == Data.Logistics.DisplayName);
                if (Logistics == null)
                    Logistics = _logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName);
            }
            else if (BuyerLogistics != null && BuyerLogistics.Length > 0)
            {
                Logistics = _logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName
                    && tmp.DisplayName == BuyerLogistics[0].DisplayName);
                if (Logistics == null)
                    Logistics = _logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName);
            }
            else
            {
                //默认物流方式
                Logistics = _logisticsBLL.DefaultLogisitics;
            }
            // Memo is assigned after Logistics because the Logistics setter rewrites Memo from the
            // method's remark; this line makes the packet's memo the final value.
            Memo = Data.Memo;
            TrackingWebsite = Data.TrackingWebsite;
            DataLoadState = LoadState.Loaded;
        }

        #region 属性及变更通知

        /// <summary>
        /// Static and created once; the constructor reads its PrinterSettings only to find the
        /// default printer name.
        /// </summary>
        private static PrintDocument fPrintDocument = new PrintDocument();

        private bool _isWaiting;
        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } }
        }

        private string _waitMessage;
        /// <summary>
        /// 加载中标题
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set { if (_waitMessage != value) { _waitMessage = value; OnPropertyChanged("WaitMessage"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已经改变
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Always stored in trimmed upper-case form through ProcessCode.
        /// </summary>
        private string _packageCode;
        /// <summary>
        /// 包裹号码
        /// </summary>
        public string PackageCode
        {
            get
            {
                return _packageCode;
            }
            set
            {
                // The comparison uses the raw value, while the stored value is normalised, so
                // re-entering " abc " after "ABC" still runs the change handling once more.
                if (_packageCode != value)
                {
                    _packageCode = ProcessCode(value);

                    this.OnPackageCodeChanged();
                }
            }
        }
        /// <summary>
        /// These name constants are used both for change notifications and as indexer column names,
        /// so each must match its property name for binding validation to work.
        /// </summary>
        private const string PackageCodeName = "PackageCode";

        /// <summary>
        /// The code the latest queued lookup was made for; GetValueCallback compares it with
        /// PackageCode to drop answers that arrive after the user has typed another code.
        /// </summary>
        private string _currentPackageCode;

        /// <summary>
        /// 包裹号码改变后
        /// </summary>
        private void OnPackageCodeChanged()
        {

            // In tracking-only mode no lookup is made by package code; only the change
            // notification is raised.
            if (!IsOnlyTracking)
            {
                if (Order.VerifyForPackageCode(this.PackageCode))
                {
                    // A lookup is queued only when no packet is loaded or the loaded packet has a
                    // different code, so re-setting the current code does not reload it.
                    if (this.Data == null || this.Data.PackageCode != this.PackageCode)
                    {
                        _currentPackageCode = this.PackageCode;

                        this.DataLoadState = LoadState.Loading;
                        AddTask(_orderBLL, _currentPackageCode, this.GetValueCallback);
                    }
                }
                else
                {
                    this.Data = null;
                    this.ErrorMessage = Lang.GetPackageErrorMessage;
                    this.DataLoadState = LoadState.Error;
                }
            }
            OnPropertyChanged(PackageCodeName);
        }

        /// <summary>
        /// Runs on the static background thread that executes TaskItem, not on the thread that set
        /// PackageCode, so its property changes are raised from that thread. Errors from the lookup
        /// are shown without comparing package codes.
        /// </summary>
        private void GetValueCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                this.ErrorMessage = result.Error.Message;
                this.DataLoadState = LoadState.Error;
                return;
            }
            if (_currentPackageCode == this.PackageCode)
            {
                OrderPacketInfo product = result.Result as OrderPacketInfo;
                if (product != null)
                {
                    // Accepts a packet whose code equals the entered code with its last three
                    // characters removed; for example, entered "ABCDE123" (8 characters) gives
                    // "ABCDE", which matches a packet stored as "ABCDE". Codes of three characters
                    // or fewer never get this second form.
                    string compatiblePackageCode = "";
                    if (product.PackageCode.Length < PackageCode.Length && PackageCode.Length > 3)
                        compatiblePackageCode = PackageCode.Substring(0, PackageCode.Length - 3);
                    if (product.PackageCode == this.PackageCode || product.PackageCode == compatiblePackageCode)
                    {
                        this.GetProductData(product);
                        return;
                    }
                }
                // Reached when the packet is null or neither code form matches; a stale answer for
                // an older code skips this and changes nothing.
                this.ErrorMessage = Lang.GetPackageErrorMessage;
                this.DataLoadState = LoadState.Error;
            }
        }

        /// <summary>
        /// Applies a looked-up packet without overwriting what the user has already typed: tracking
        /// number, weight, freight and shipping method are filled only when empty. Sender fields
        /// and return notice are always replaced, and the state ends as Loaded.
        /// </summary>
        public void GetProductData(OrderPacketInfo data)
        {
            this.Data = data;
            this.BuyerLogistics = this.GetBuyerLogistics(this.Data);

            if (string.IsNullOrWhiteSpace(this.TrackingNumber)) this.TrackingNumber = this.Data.TrackingNumber;
            if (!this.Weight.HasValue) this.Weight = this.Data.Weight;
            if (!this.Freight.HasValue) this.Freight = this.Data.Freight;
            // The tracking website is copied from the packet only inside this branch, that is,
            // only when no shipping method was chosen before the packet arrived.
            if (this.Logistics == null)
            {
                if (this.Data.Logistics != null)
                {
                    if (this.Data.Logistics.SeqId > 0) this.LogisticsID = this.Data.Logistics.SeqId;
                    else
                        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName
                            && tmp.DisplayName == Data.Logistics.DisplayName);
                    if (this.Logistics == null)
                        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName);
                    if (!string.IsNullOrWhiteSpace(Data.Memo))
                    {
                        this.Memo = Data.Memo;
                    }
                }
                else if (this.BuyerLogistics != null && this.BuyerLogistics.Length > 0)
                {
                    this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName
                        && tmp.DisplayName == BuyerLogistics[0].DisplayName);
                    if (this.Logistics == null)
                        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName);
                }
                else
                {
                    //默认物流方式
                    this.Logistics = this._logisticsBLL.DefaultLogisitics;
                }
                if (string.IsNullOrWhiteSpace(this.TrackingWebsite)) this.TrackingWebsite = this.Data.TrackingWebsite;
            }
            // An empty memo takes the packet's memo; a non-empty one is kept, including one just
            // produced by the Logistics setter above.
            if (string.IsNullOrWhiteSpace(this.Memo))
            {
                this.Memo = this.Data.Memo;
            }
            this.PostAccountId = this.Data.PostAccountId;
            this.PostAccountName = this.Data.PostAccountName;
            this.PostAccountAddress = this.Data.PostAccountAddress;
            this.ReturnPostOffice = this.Data.ReturnPostOffice;
            this.DataLoadState = LoadState.Loaded;
        }

        /// <summary>
        /// 按物流单号查询的数据项
        /// </summary>
        /// <param name="data"></param>
        public void GetProductDataByTracking(OrderPacketInfo data)
        {
            this.Data = data;
            this.BuyerLogistics = this.GetBuyerLogistics(this.Data);

            // 查询出的包裹号和当前文本框的包裹号不相同则赋值
            if (PackageCode != data.PackageCode)
            {
                // Data is assigned before this, so when tracking-only mode is off the PackageCode
                // setter sees a packet with the same code and queues no reload, provided the
                // packet's code is already trimmed and upper-case.
                PackageCode = data.PackageCode;
            }
            // 重量不变，还原/手动输入不变

            if (!Weight.HasValue) Weight = this.Data.Weight;
            Freight = this.Data.Freight;
            if (this.Data.Logistics != null)
            {
                if (this.Data.Logistics.SeqId > 0) this.LogisticsID = this.Data.Logistics.SeqId;
                else
                    Logistics = _logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName
                        && tmp.DisplayName == Data.Logistics.DisplayName);
                if (Logistics == null)
                    Logistics = _logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == Data.Logistics.ServiceName);
                if (!string.IsNullOrWhiteSpace(Data.Memo))
                {
                    Memo = Data.Memo;
                }                
            }
            else if (BuyerLogistics != null && BuyerLogistics.Length > 0)
            {
                this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName
                    && tmp.DisplayName == BuyerLogistics[0].DisplayName);
                if (Logistics == null)
                    Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(tmp => tmp.ServiceName == BuyerLogistics[0].ServiceName);
            }
            else
            {
                //默认物流方式
                this.Logistics = this._logisticsBLL.DefaultLogisitics;
            }
            if (string.IsNullOrWhiteSpace(this.TrackingWebsite)) this.TrackingWebsite = Data.TrackingWebsite;
            // Overwrites whatever memo the Logistics setter or the block above produced, so the
            // packet's memo always wins here.
            Memo = Data.Memo;
            PostAccountId = this.Data.PostAccountId;
            PostAccountName = this.Data.PostAccountName;
            PostAccountAddress = this.Data.PostAccountAddress;
            ReturnPostOffice = this.Data.ReturnPostOffice;

            DataLoadState = LoadState.Loaded;
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        private LoadState _dataLoadState;
        /// <summary>
        /// 数据加载状态
        /// </summary>
        public LoadState DataLoadState
        {
            get { return _dataLoadState; }
            set { if (_dataLoadState != value) { _dataLoadState = value; OnPropertyChanged("DataLoadState"); } }
        }

        private string _trackingNumber;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            set
            {
                if (_trackingNumber != value)
                {
                    // The stored value is trimmed and upper-cased, while the tracking-only check
                    // below tests the raw value for blankness.
                    _trackingNumber = ProcessCode(value);
                    OnPropertyChanged(TrackingNumberName);

                    if (IsOnlyTracking && !string.IsNullOrWhiteSpace(value))
                    {
                        // Only in tracking-only mode and for a non-blank value;
                        // InputTrackingNumber listeners receive null event arguments.
                        this.OnTrackingNumberChanged(null);
                    }
                }
            }
        }
        private const string TrackingNumberName = "TrackingNumber";

        /// <summary>
        /// 处理编码
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ProcessCode(string value)
        {
            return value == null ? "" : value.Trim().ToUpper();
        }

        private bool _isOnlyTracking;
        /// <summary>
        /// 仅查询
        /// </summary>
        public bool IsOnlyTracking
        {
            get { return _isOnlyTracking; }
            set { if (_isOnlyTracking != value) { _isOnlyTracking = value; OnPropertyChanged("IsOnlyTracking"); } }
        }

        private string _trackingWebsite;
        /// <summary>
        /// 追踪网站
        /// </summary>
        public string TrackingWebsite
        {
            get { return _trackingWebsite; }
            set { if (_trackingWebsite != value) { _trackingWebsite = value; OnPropertyChanged("TrackingWebsite"); } }
        }

        /// <summary>
        /// 触发InputTrackingNumber事件
        /// </summary>
        protected virtual void OnTrackingNumberChanged(EventArgs e)
        {
            if (InputTrackingNumber != null) InputTrackingNumber(this, e);
        }

        /// <summary>
        /// 仅查询时输入物流单号后
        /// </summary>
        public event EventHandler InputTrackingNumber;

        /// <summary>
        /// Synchronous lookup of packets waiting to be sent in the PackDelivery local state whose
        /// tracking number matches the current one. An empty result is turned into an exception
        /// carrying Lang.NotFoundPackage. It sets DataLoadState to Loading and does not set Loaded
        /// itself; GetProductData and GetProductDataByTracking do.
        /// </summary>
        public OrderPacketInfo[] LoadData()
        {
            OrderPacketInfo[] packets;
            try
            {
                DataLoadState = LoadState.Loading;
                Order.TryFindWaitSendPackets(_trackingNumber, AliOrderLocalState.PackDelivery, out packets);

                if (packets.Length == 0) throw new Exception(Lang.NotFoundPackage);

                return packets;
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        private int _logisticsID;
        /// <summary>
        /// 物流单ID
        /// </summary>
        public int LogisticsID
        {
            get { return _logisticsID; }
            // Keeps Logistics in step with the id: a positive id selects the catalogue entry with
            // that SeqId, possibly null if none has it, and zero or less clears Logistics. Setting
            // Logistics also writes this property, so each setter can re-enter the other.
            set
            {
                _logisticsID = value;
                if (value > 0)
                {
                    if (this.Logistics == null || this.Logistics.SeqId != value)
                    {
                        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault(item => item.SeqId == value);
                    }
                }
                else this.Logistics = null;
                OnPropertyChanged(LogisticsIDName);
                // TrackingNumber is re-announced because its validation depends on the selected
                // shipping method through VerifyTrackingNumber.
                OnPropertyChanged(TrackingNumberName);
            }
        }
        private const string LogisticsIDName = "LogisticsID";


        private MemberAliLogisticsWay _logistics;
        /// <summary>
        /// 物流单
        /// </summary>
        public MemberAliLogisticsWay Logistics
        {
            get { return _logistics; }
            // Besides storing the method, this updates LogisticsID, rewrites Memo from the method
            // remarks and may fill TrackingWebsite. It is private, so outside code picks a method
            // only through LogisticsID.
            private set
            {
                if (_logistics != value)
                {
                    if (value != null)
                    {
                        if (this.LogisticsID != value.SeqId)
                        {
                            this.LogisticsID = value.SeqId;
                        }
                    }
                    else
                    {
                        this.LogisticsID = 0;
                    }
                    // 情况一：原物流不存在并且原备注不为空，不变
                    // 情况二：原物流存在且不是系统的，原备注与原物流备注相等，清空
                    // 默认情况：原备注不变
                    string memo;
                    // The old memo is kept when there was no previous method, the previous method
                    // is a system one, or the memo was edited away from its remark. It is dropped
                    // only when it still equals the previous non-system method's remark.
                    if (_logistics == null || _logistics.IsSystem || Memo != _logistics.Remark)
                    {
                        memo = Memo;
                    }
                    else
                    {
                        memo = "";
                    }

                    // A non-system method puts its remark in front of the memo kept above; for
                    // example, with a previous non-system remark "R1", Memo "R1" and a new
                    // non-system remark "R2", this step computes "R2".
                    if (value != null && !value.IsSystem)
                    {
                        memo = value.Remark + memo;
                    }
                    _logistics = value;
                    Memo = memo;

                    // Methods whose ServiceName starts with "other", ignoring case, carry their
                    // own tracking site, which replaces the current one when it is not empty.
                    if (value != null && value.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                             !string.IsNullOrEmpty(value.TrackingWebSite))
                    {
                        TrackingWebsite = value.TrackingWebSite;
                    }
                    OnPropertyChanged("Logistics");
                    // TrackingWebsite is announced even when unchanged, because its validation
                    // depends on the selected method.
                    OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set { if (_memo != value) { _memo = value; OnPropertyChanged("Memo"); } }
        }

        private double? _weight;
        /// <summary>
        /// 重量
        /// </summary>
        public double? Weight
        {
            get { return _weight; }
            set { if (_weight != value) { _weight = value; OnPropertyChanged("Weight"); } }
        }

        private double? _freight;
        /// <summary>
        /// 运费
        /// </summary>
        public double? Freight
        {
            get { return _freight; }
            set { if (_freight != value) { _freight = value; OnPropertyChanged("Freight"); } }
        }

        private string _postAccountId = null;
        /// <summary>
        /// 寄件号码
        /// </summary>
        public string PostAccountId
        {
            get { return _postAccountId; }
            set
            {
                if (_postAccountId != value)
                {
                    _postAccountId = value;
                    OnPropertyChanged("PostAccountId");
                }
            }
        }

        private string _postAccountName = null;
        /// <summary>
        /// 寄件人
        /// </summary>
        public string PostAccountName
        {
            get { return _postAccountName; }
            set
            {
                if (_postAccountName != value)
                {
                    _postAccountName = value;
                    OnPropertyChanged("PostAccountName");
                }
            }
        }

        private string _postAccountAddress = null;
        /// <summary>
        /// 寄件地址
        /// </summary>
        public string PostAccountAddress
        {
            get { return _postAccountAddress; }
            set
            {
                if (_postAccountAddress != value)
                {
                    _postAccountAddress = value;
                    OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        private string _returnPostOffice = null;
        /// <summary>
        /// 邮局寄回通知
        /// </summary>
        public string ReturnPostOffice
        {
            get { return _returnPostOffice; }
            set
            {
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        private OrderPacketInfo _data;
        private const string DataName = "Data";
        /// <summary>
        /// 包裹数据
        /// </summary>
        public OrderPacketInfo Data
        {
            get
            {
                return _data;
            }
            // Set only inside this class, by the lookup paths or by clearing it when a package
            // code fails validation.
            private set
            {
                if (_data != value)
                {
                    _data = value;

                    OnPropertyChanged(DataName);
                }
            }
        }

        private MemberAliLogisticsWay[] _buyerLogistics;

        /// <summary>
        /// 买家物流
        /// </summary>
        public MemberAliLogisticsWay[] BuyerLogistics
        {
            get { return _buyerLogistics; }
            // Also notifies HasMultipleLogistics, a name that depends on this array.
            private set
            {
                if (_buyerLogistics != value)
                {
                    _buyerLogistics = value;
                    OnPropertyChanged("BuyerLogistics");
                    OnPropertyChanged("HasMultipleLogistics");
                }
            }
        }

        /// <summary>
        /// Gathers the shipping methods the buyer chose for the packet's products, keeping the
        /// first one per ServiceName according to the Contains predicate. It returns null when the
        /// packet or its product list is null, and an empty array when no product has logistics.
        /// </summary>
        private MemberAliLogisticsWay[] GetBuyerLogistics(OrderPacketInfo packetInfo)
        {
            if (packetInfo != null && packetInfo.PacketOrderProductList != null)
            {
                List<MemberAliLogisticsWay> lst = new List<MemberAliLogisticsWay>();

                foreach (PacketOrderProduct item in packetInfo.PacketOrderProductList)
                {
                    if (item.Product != null && item.Product.Logistics != null
                        && !lst.Contains(tmp => tmp.ServiceName == item.Product.Logistics.ServiceName))
                    {
                        lst.Add(item.Product.Logistics);
                    }
                }
                return lst.ToArray();
            }
            else return null;
        }

        /// <summary>
        /// Runs every indexer rule listed here and joins the non-blank messages with newlines; an
        /// empty result means the editor is valid, which SaveSingle requires before saving.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>();
                errors.Add(this[PackageCodeName]);
                errors.Add(this[TrackingNumberName]);
                errors.Add(this[LogisticsIDName]);
                errors.Add(this[DataName]);
                errors.Add(this["TrackingWebsite"]);
                errors.Add(this["Memo"]);
                return string.Join(Environment.NewLine, errors.Where(item => !string.IsNullOrWhiteSpace(item)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // A blank tracking number is allowed; a non-blank one is checked against the
                // selected method only when one is selected.
                if (columnName == TrackingNumberName)
                {
                    if (string.IsNullOrWhiteSpace(this.TrackingNumber))
                    {
                        return string.Empty;
                    }
                    else if (this.Logistics != null && OrderPacketInfo.VerifyTrackingNumber(Logistics, this.TrackingNumber) == false)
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
                    else if (Order.VerifyForPackageCode(PackageCode) == false)
                    {
                        return Lang.ErrorMessageForPackageCodeInvalidValue;
                    }
                }
                else if (columnName == LogisticsIDName)
                {
                    // Validation under the LogisticsID name checks the selected method object, not
                    // the id value.
                    if (this.Logistics == null)
                    {
                        return Lang.ErrorMessageForShippingWayEmptyValue;
                    }
                }
                else if (columnName == DataName)
                {
                    if (Data == null)
                    {
                        return Lang.ErrorMessageForDataEmptyValue;
                    }
                }
                else if (columnName == "TrackingWebsite")
                {
                    // A tracking website is required and must look like an http, https or ftp
                    // address only when the method's ServiceName starts with "other", ignoring
                    // case.
                    if (Logistics != null && Logistics.ServiceName.IndexOf("other",0,StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        if (string.IsNullOrWhiteSpace(this.TrackingWebsite))
                        {
                            return "追踪网址不能为空，请输入！";
                        }
                        if (!Regex.IsMatch(this.TrackingWebsite, @"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?"))
                        {
                            return Lang.ErrorUriMessage;
                        }     
                    }
                }
                else if (columnName == "Memo")
                {
                    // Every memo character must be in the range 0x00 to 0xFF; text with any
                    // character above that fails.
                    if (!string.IsNullOrEmpty(this.Memo) && !Regex.IsMatch(this.Memo, @"^[\x00-\xff]*$"))
                    {
                        return Lang.OnlyEnglishCharactersMessage;
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// 保存单个包裹的物流信息
        /// </summary>
        /// <returns></returns>
        public bool SaveSingle()
        {
            string error = this.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // Reaching this condition means Error was blank, so Logistics is not null here and
                // reading its ServiceName is safe.
                if (BuyerLogistics == null || BuyerLogistics.Length == 0 || (BuyerLogistics.Length == 1 && BuyerLogistics[0].ServiceName == this.Logistics.ServiceName) ||
                    MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm, null))
                {
                    // Third-party logistics and declared value are passed through unchanged from
                    // the loaded packet; every other value comes from the editor fields.
                    if (_orderBLL.UpdatePackageInfo(Data, this.TrackingNumber, this.Data.ThirdpartyLogistics, Logistics,
                     this.Memo, this.TrackingWebsite, this.Weight, this.Freight, this.Data.DeclareValue, this.PostAccountId,
                     this.PostAccountName, this.PostAccountAddress, this.ReturnPostOffice))
                    {
                        return true;
                    }
                    return false;
                }
                else return false;
            }
            else
            {
                // All validation messages are shown together in one box, one per line.
                MessageBoxHelper.ShowMessage(error);
                return false;
            }
        }

        /// <summary>
        /// 创建集合
        /// </summary>
        /// <param name="orderBll"></param>
        /// <param name="packets"></param>
        /// <returns></returns>
        public static IEnumerable<LogisticsInfo> CreateLogisticsInfos(Order orderBll, IEnumerable<OrderPacketInfo> packets)
        {
            if (packets != null)
            {
                foreach (var packet in packets)
                {
                    yield return new LogisticsInfo(orderBll, packet, false);
                }
            }
        }

        /// <summary>
        /// Starts signalled and is used as a lock: WaitOne takes it and Set in finally hands it
        /// back, so only one thread touches _taskList at a time.
        /// </summary>
        static readonly AutoResetEvent _loadDataAutoResetEvent = new AutoResetEvent(true);
        /// <summary>
        /// Static, so lookups from every editor instance share one queue and run one after another,
        /// first in first out.
        /// </summary>
        static readonly Queue<TaskItem> _taskList = new Queue<TaskItem>();

        private static void AddTask(Order orderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod)
        {
            _loadDataAutoResetEvent.WaitOne();
            try
            {
                _taskList.Enqueue(new TaskItem(orderBLL, packageCode, callbackMethod));
            }
            finally
            {
                _loadDataAutoResetEvent.Set();
            }
        }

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
        /// One queued package lookup: the business object to use, the code and the callback that
        /// receives the outcome.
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

            /// <summary>
            /// Runs on the background worker; the result or any thrown exception is wrapped in
            /// ThreadProxyCallbackResult and always passed to the callback, so exceptions do not
            /// reach the worker loop.
            /// </summary>
            public void Execute()
            {
                try
                {
                    this._callbackMethod(new ThreadProxyCallbackResult(null, this._orderBLL.GetPacketInfoByCode(this._packageCode)));
                }
                catch (Exception error)
                {
                    this._callbackMethod(new ThreadProxyCallbackResult(null, error));
                }
            }
        }

        /// <summary>
        /// Runs once before the class is first used and starts the single worker thread that serves
        /// the shared queue. As a background thread, it does not keep the process alive on exit.
        /// </summary>
        static ScanningEditorLogistics()
        {
            Thread getProductThread = new Thread(FindPackage);
            getProductThread.IsBackground = true;
            getProductThread.Start();
        }

        /// <summary>
        /// Endless polling loop that executes one task at a time and sleeps 300 milliseconds
        /// whenever the queue is empty, so a new lookup can wait up to that long to start.
        /// </summary>
        private static void FindPackage(object obj)
        {
            for (; ; )
            {
                TaskItem task;
                if (TryGetTask(out task))
                {
                    task.Execute();
                }
                else
                {
                    Thread.Sleep(300);
                }
            }
        }
    }
}
