/*
 * A view model for editing one package's shipping details: tracking number, logistics channel,
 * memo, weight, freight and recipient fields. It notifies a bound UI through
 * INotifyPropertyChanged and reports per-field validation through IDataErrorInfo. Setting
 * PackageCode queues a lookup on one static background thread shared by all instances. Its
 * callback fills the fields from the OrderPacketInfo found, via GetProductData. The Logistics and
 * LogisticsID setters keep each other in step, and a channel change rewrites Memo with that
 * channel's remark. SaveSingle runs all validation, asks for confirmation when the chosen channel
 * differs from the products' channels, then writes through Order.UpdatePackageInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using System.Text.RegularExpressions;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Commands;
using System.Threading;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Logistics;
using JSON.GTA.Exceptions;
using System.Drawing.Printing;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 用于物流修改的扫描编辑器视图模型
    /// </summary>
    public class ScanningEditorLogistics : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 字符串常量

        /// <summary>
        /// These names serve both as property-change notification names and as IDataErrorInfo
        /// column keys, so each must equal its property's name.
        /// </summary>
        private const string PackageCodeName = "PackageCode";
        private const string TrackingNumberName = "TrackingNumber";
        private const string LogisticsIDName = "LogisticsID";
        private const string DataName = "Data";

        #endregion

        /// <summary>
        /// Supplies package lookups and the final save, and is handed to background lookup tasks.
        /// </summary>
        private Order _orderBLL;
        /// <summary>
        /// Per-shop logistics source; its Logisticses list and DefaultLogisitics are the only
        /// places channels are looked up from.
        /// </summary>
        private LogisticsBLL _logisticsBLL;

        #region 构造函数

        /// <summary>
        /// 用于物流修改的扫描编辑器视图模型
        /// </summary>
        /// <param name="orderBLL">业务模型</param>
        public ScanningEditorLogistics(Order orderBLL)
        {
            // Both constructors end up here, so every instance has an order object and a logistics
            // source.
            if (orderBLL == null) throw new ArgumentNullException("orderBLL");
            _orderBLL = orderBLL;
            // The logistics source is chosen by the order's current shop, so channel lookups only
            // see that shop's channels.
            _logisticsBLL = LogisticsBLL.EnsureInstance(_orderBLL.CurrentShop);
            try
            {
                // The filePath field initializer has already run when the constructor body starts,
                // so the path is available here.
                this.Setting = SerializeHelper.Deserialize<LogisticsEditorSettings>(filePath, SerializeType.Xml);
            }
            catch (Exception)
            {
                // Any failure to read or parse the settings file falls back to fresh settings that
                // use the default printer of the shared PrintDocument.
                this.Setting = new LogisticsEditorSettings() { PrinterName = fPrintDocument.PrinterSettings.PrinterName };
            }
        }

        /// <summary>
        /// 用于物流修改的扫描编辑器视图模型
        /// </summary>
        /// <param name="orderBLL">业务模型</param>
        /// <param name="packetInfo">要编辑的作业数据</param>
        public ScanningEditorLogistics(Order orderBLL, OrderPacketInfo packetInfo) : this(orderBLL)
        {
            // Starts an editor already filled from a known packet, without running the
            // asynchronous lookup.
            if (packetInfo == null) throw new ArgumentNullException("packetInfo");
            // Writing the field directly bypasses the PackageCode setter, so the code is not
            // normalized and no lookup is queued.
            _packageCode = packetInfo.PackageCode;
            this.Data = packetInfo;
            // The product channels are computed first because the channel choice below falls back
            // to them.
            BuyerLogistics = GetBuyerLogistics(this.Data);
            this.TrackingNumber = this.Data.TrackingNumber;
            this.Weight = this.Data.Weight;
            this.Freight = this.Data.Freight;
            this.PostAccountId = this.Data.PostAccountId;
            this.PostAccountName = this.Data.PostAccountName;
            this.PostAccountAddress = this.Data.PostAccountAddress;
            this.ReturnPostOffice = this.Data.ReturnPostOffice;
            // Channel precedence: the packet's own channel by ID, else matched by Service_Name;
            // with no packet channel, the first product channel by Service_Name, else the shop
            // default. A failed name match leaves Logistics null.
            if (this.Data.Logistics != null)
            {
                if (this.Data.Logistics.ID > 0)
                {
                    // The LogisticsID setter resolves and assigns the matching Logistics object
                    // itself.
                    this.LogisticsID = this.Data.Logistics.ID;
                }
                else
                    this.Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == Data.Logistics.Service_Name);
            }
            else
            {
                if (BuyerLogistics != null && BuyerLogistics.Length > 0)
                    this.Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == BuyerLogistics[0].Service_Name);
                else
                    this.Logistics = _logisticsBLL.DefaultLogisitics;
            }
            // Memo is assigned after the channel because the Logistics setter rewrites Memo with
            // the channel remark; this restores the stored memo.
            this.Memo = this.Data.Memo;
            this.TrackingWebsite = this.Data.TrackingWebsite;
            // No lookup ran, so the state goes straight to Loaded.
            this.DataLoadState = LoadState.Loaded;
        }

        #endregion

        #region 是否等待操作完成 & 等待操作提示字符串

        private bool _isWaiting;
        /// <summary>
        /// 获取是否已经处于加载数据的状态；如果正在加载数据则返回 true，否则返回 false。
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        /// <summary>
        /// 获取是或设置等待操作时的提示信息
        /// </summary>
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        #endregion

        #region 属性值变更通知

        /// <summary>
        /// 当属性值发生变更时触发此事件
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发 PropertyChanged 事件
        /// </summary>
        /// <param name="propertyName">属性的名称</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 包号

        /// <summary>
        /// The normalized code currently shown in the editor.
        /// </summary>
        private string _packageCode;
        /// <summary>
        /// The code the most recent lookup was queued for; the callback compares it with
        /// PackageCode to drop results that are no longer current.
        /// </summary>
        private string _currentPackageCode;
        /// <summary>
        /// 获取或设置包号
        /// </summary>
        public string PackageCode
        {
            get
            {
                return _packageCode;
            }
            set
            {
                // The comparison uses the raw input but the stored value is normalized. For
                // example, " ab1 " differs from "AB1", so the setter runs, stores "AB1" and raises
                // the change again.
                if (_packageCode != value)
                {
                    _packageCode = ProcessCode(value);
                    this.OnPackageCodeChanged();
                }
            }
        }

        /// <summary>
        /// 当需要跟踪的编号发生变更时调用此方法
        /// </summary>
        private void OnPackageCodeChanged()
        {
            // In tracking-only mode the code is neither validated nor looked up; only the
            // notification is raised.
            if (!this.IsOnlyTracking)
            {
                if (Order.VerifyForPackageCode(this.PackageCode))
                {
                    // No new lookup is made when the loaded packet already carries this code.
                    if (this.Data == null || this.Data.PackageCode != this.PackageCode)
                    {
                        _currentPackageCode = this.PackageCode;
                        this.DataLoadState = LoadState.Loading;
                        // AddTask only enqueues the request. The lookup runs later on the
                        // background thread, and GetValueCallback is called on that thread.
                        AddTask(_orderBLL, this._currentPackageCode, this.GetValueCallback);
                    }
                }
                else
                {
                    // An invalid code clears the packet, so the Data validation rule also fails
                    // until a valid code loads.
                    this.Data = null;
                    this.ErrorMessage = Lang.GetPackageErrorMessage;
                    this.DataLoadState = LoadState.Error;
                }
            }
            this.OnPropertyChanged(PackageCodeName);
        }

        /// <summary>
        /// Runs on the background worker thread with the result of Order.GetPacketInfoByCode.
        /// </summary>
        private void GetValueCallback(ThreadProxyCallbackResult result)
        {
            // A lookup error is reported before the staleness check below, so it is shown even if
            // the code has changed since.
            if (result.HasError)
            {
                this.ErrorMessage = result.Error.Message;
                this.DataLoadState = LoadState.Error;
                return;
            }
            // A result for a code the user has since replaced is ignored without touching state.
            if (_currentPackageCode == this.PackageCode)
            {
                var obj = result.Result as OrderPacketInfo;
                if (obj != null)
                {
                    // A scanned code may carry three extra trailing characters. For example, a
                    // scan of "PK1234001" also accepts a returned packet "PK1234", since that code
                    // is shorter and the scan is longer than 3.
                    String RealPackaegCode = ""; if (obj.PackageCode.Length < this.PackageCode.Length && this.PackageCode.Length > 3)
                    {
                        RealPackaegCode = this.PackageCode.Substring(0, this.PackageCode.Length - 3);
                    }
                    // Only a packet whose code matches the scan, exactly or with the
                    // three-character suffix removed, is loaded; anything else, including a null
                    // result, becomes the error below.
                    if (obj.PackageCode == this.PackageCode || obj.PackageCode == RealPackaegCode)
                    {
                        GetProductData(obj);
                        return;
                    }
                }
                this.ErrorMessage = Lang.GetPackageErrorMessage;
                this.DataLoadState = LoadState.Error;
            }
        }

        /// <summary>
        /// 由父视图模型调用来获取制指定包裹号的作业记录
        /// </summary>
        /// <param name="data">目标作业数据</param>
        public void GetProductData(OrderPacketInfo data)
        {
            // Values the user has already entered win. Tracking number, weight and freight are
            // filled only when empty, and the channel only when none is chosen.
            this.Data = data;
            BuyerLogistics = GetBuyerLogistics(this.Data);
            if (string.IsNullOrWhiteSpace(this.TrackingNumber))
                this.TrackingNumber = this.Data.TrackingNumber;
            if (!this.Weight.HasValue)
                this.Weight = this.Data.Weight;
            if (!this.Freight.HasValue)
                this.Freight = this.Data.Freight;
            // With a channel already chosen, the channel and tracking website are left as they
            // are.
            if (this.Logistics == null)
            {
                if (this.Data.Logistics != null)
                {
                    if (this.Data.Logistics.ID > 0)
                    {
                        this.LogisticsID = this.Data.Logistics.ID;
                    }
                    else
                    {
                        this.Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == Data.Logistics.Service_Name);
                    }
                    // A non-empty packet memo replaces the remark-prefixed memo the Logistics
                    // setter just produced.
                    if (!string.IsNullOrWhiteSpace(this.Data.Memo))
                        this.Memo = this.Data.Memo;
                }
                else
                {
                    if (BuyerLogistics != null && BuyerLogistics.Length > 0)
                        this.Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == BuyerLogistics[0].Service_Name);
                    else
                        this.Logistics = _logisticsBLL.DefaultLogisitics;
                }
                if (string.IsNullOrWhiteSpace(this.TrackingWebsite))
                    this.TrackingWebsite = this.Data.TrackingWebsite;
            }
            // Fallback for the branch where a channel was already set or the packet had no
            // channel.
            if (string.IsNullOrWhiteSpace(this.Memo))
                this.Memo = this.Data.Memo;
            // The recipient and return fields always come from the packet and overwrite any edits.
            this.PostAccountId = this.Data.PostAccountId;
            this.PostAccountName = this.Data.PostAccountName;
            this.PostAccountAddress = this.Data.PostAccountAddress;
            this.ReturnPostOffice = this.Data.ReturnPostOffice;
            this.DataLoadState = LoadState.Loaded;
        }
        /// <summary>
        /// 通过快递单号查询到包裹信息，用于解决拆件作业粘贴录入快递单号时的快递公司和包裹号问题
        /// </summary>
        /// <param name="data">目标作业数据</param>
        public void GetProductDataByTracking(OrderPacketInfo data)
        {
            // Unlike GetProductData, this version re-chooses the channel from the packet and
            // overwrites freight and memo, keeping only an existing weight and tracking website.
            Data = data;
            BuyerLogistics = GetBuyerLogistics(Data);
            // Data is assigned before PackageCode, so when data.PackageCode is already trimmed and
            // upper-case, OnPackageCodeChanged sees a match and queues no lookup.
            if (PackageCode != data.PackageCode)
                PackageCode = data.PackageCode;
            if (!Weight.HasValue)
                Weight = Data.Weight;
            // Freight is overwritten even if the user entered one.
            Freight = Data.Freight;
            // The same channel precedence as the constructor, applied whatever channel was
            // selected before.
            if (this.Data.Logistics != null)
            {
                if (Data.Logistics.ID > 0)
                {
                    this.LogisticsID = this.Data.Logistics.ID;
                }
                else
                    Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == Data.Logistics.Service_Name);
                if (!string.IsNullOrWhiteSpace(Data.Memo))
                    Memo = Data.Memo;
            }
            else
            {
                if (BuyerLogistics != null && BuyerLogistics.Length > 0)
                    Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == BuyerLogistics[0].Service_Name);
                else
                    Logistics = _logisticsBLL.DefaultLogisitics;
            }
            if (string.IsNullOrWhiteSpace(TrackingWebsite))
                TrackingWebsite = Data.TrackingWebsite;
            // Assigned unconditionally, so this replaces both the remark-prefixed memo and the
            // memo set inside the channel branch.
            Memo = Data.Memo;
            PostAccountId = Data.PostAccountId;
            PostAccountName = Data.PostAccountName;
            PostAccountAddress = Data.PostAccountAddress;
            ReturnPostOffice = Data.ReturnPostOffice;
            DataLoadState = LoadState.Loaded;
        }

        #endregion

        #region 错误信息

        private string _errorMessage;
        /// <summary>
        /// 获取视图模型中发生的错误
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                // No equality check here, so assigning the same message raises the notification
                // again.
                _errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        #endregion

        #region 加载数据状态

        private LoadState _dataLoadState;
        /// <summary>
        /// 获取当前用于跟踪的作业记录的加载数状态
        /// </summary>
        public LoadState DataLoadState
        {
            get
            {
                return _dataLoadState;
            }
            set
            {
                if (_dataLoadState != value)
                {
                    _dataLoadState = value;
                    this.OnPropertyChanged("DataLoadState");
                }
            }
        }

        #endregion

        #region 快递单号

        private string _trackingNumber;
        /// <summary>
        /// 获取或设置快递单号
        /// </summary>
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            set
            {
                // The comparison uses the raw value while the stored value is trimmed and
                // upper-cased, as with PackageCode.
                if (_trackingNumber != value)
                {
                    _trackingNumber = ProcessCode(value);
                    this.OnPropertyChanged(TrackingNumberName);
                    // In tracking-only mode, each non-blank entry raises InputTrackingNumber with
                    // null event args for whoever handles the lookup.
                    if (this.IsOnlyTracking && !string.IsNullOrWhiteSpace(value))
                    {
                        this.OnTrackingNumberChanged(null);
                    }
                }
            }
        }

        #endregion

        #region 跟踪号是否这项检验

        private bool _isOnlyTracking;
        /// <summary>
        /// 获取或设置表示是否只用来跟踪物流信息
        /// </summary>
        public bool IsOnlyTracking
        {
            get
            {
                return _isOnlyTracking;
            }
            set
            {
                if (_isOnlyTracking != value)
                {
                    _isOnlyTracking = value;
                    this.OnPropertyChanged("IsOnlyTracking");
                }
            }
        }

        #endregion

        #region 追踪网址

        private string _trackingWebsite;
        /// <summary>
        /// 获取或设置快递单追踪网址
        /// </summary>
        public string TrackingWebsite
        {
            get { return _trackingWebsite; }
            set
            {
                if (_trackingWebsite != value)
                {
                    _trackingWebsite = value;
                    this.OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        #endregion

        #region 物流

        private int _logisticsID;
        /// <summary>
        /// 获取或设置物流渠道
        /// </summary>
        public int LogisticsID
        {
            get
            {
                return _logisticsID;
            }
            set
            {
                // There is no change check: the ID is stored first, then Logistics is brought in
                // line with it, resolved from the shop's channel list.
                _logisticsID = value;
                if (value > 0)
                {
                    // The lookup is skipped when the current channel already has this ID, which
                    // stops the Logistics and LogisticsID setters from calling each other again.
                    if (this.Logistics == null || this.Logistics.ID != value)
                        this.Logistics = _logisticsBLL.Logisticses.FirstOrDefault(item => item.ID == value);
                }
                else
                    this.Logistics = null;
                // The tracking-number notification is raised too, because its validation depends
                // on the selected channel.
                this.OnPropertyChanged(LogisticsIDName);
                this.OnPropertyChanged(TrackingNumberName);
            }
        }

        private Entity.Logistics _logistics;
        /// <summary>
        /// 获取或设置物流渠道
        /// </summary>
        public Entity.Logistics Logistics
        {
            get
            {
                return _logistics;
            }
            // The setter is private; code outside changes the channel through LogisticsID.
            private set
            {
                if (_logistics != value)
                {
                    if (value != null)
                    {
                        if (this.LogisticsID != value.ID)
                            this.LogisticsID = value.ID;
                    }
                    else
                        this.LogisticsID = 0;
                    //×物流渠道改变时处理
                    string MemoVal;
                    // These lines compute the new memo. A memo equal to the old non-server
                    // channel's remark is dropped, and the new non-server channel's remark is put
                    // in front. For example, remark "A" with memo "A" becomes "B" under remark
                    // "B", and memo "note" becomes "Bnote".
                    if (_logistics != null && !_logistics.Is_Server && Memo == _logistics.Remark)
                        MemoVal = "";
                    else
                        MemoVal = Memo;
                    if (value != null && !value.Is_Server)
                        MemoVal = value.Remark + MemoVal;
                    //×

                    _logistics = value;

                    //×物流渠道改变时处理
                    Memo = MemoVal;
                    // The website is replaced only when the new channel requires one and supplies
                    // it; otherwise the current value stays.
                    if(value!=null&&value.IsTrackingWebsite&&!string.IsNullOrEmpty(value.TrackingWebsite))
                    {
                        TrackingWebsite = value.TrackingWebsite;
                    }
                    //×

                    this.OnPropertyChanged("Logistics");
                    // Raised even when unchanged, because the website validation rule depends on
                    // the channel's IsTrackingWebsite flag.
                    this.OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        #endregion

        #region 订单备注

        private string _memo;
        /// <summary>
        /// 获取或设置订单备注
        /// </summary>
        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                if (_memo != value)
                {
                    _memo = value;
                    this.OnPropertyChanged("Memo");
                }
            }
        }

        #endregion

        #region 重量

        private double? _weight;
        /// <summary>
        /// 获取或设置包重
        /// </summary>
        public double? Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        #endregion

        #region 运费

        private double? _freight;
        /// <summary>
        /// 获取或设置运费
        /// </summary>
        public double? Freight
        {
            get
            {
                return _freight;
            }
            set
            {
                if (_freight != value)
                {
                    _freight = value;
                    this.OnPropertyChanged("Freight");
                }
            }
        }

        #endregion

        /// <summary>
        /// 收件人账户
        /// </summary>
        public string PostAccountId
        {
            get
            {
                return _postAccountId;
            }
            set
            {
                if (_postAccountId != value)
                {
                    _postAccountId = value;
                    this.OnPropertyChanged("PostAccountId");
                }
            }
        }

        private string _postAccountId;

        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string PostAccountName
        {
            get
            {
                return _postAccountName;
            }
            set
            {
                if (_postAccountName != value)
                {
                    _postAccountName = value;
                    this.OnPropertyChanged("PostAccountName");
                }
            }
        }

        private string _postAccountName;

        /// <summary>
        /// 收件人地址
        /// </summary>
        public string PostAccountAddress
        {
            get
            {
                return _postAccountAddress;
            }
            set
            {
                if (_postAccountAddress != value)
                {
                    _postAccountAddress = value;
                    this.OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        private string _postAccountAddress;

        /// <summary>
        /// 退件邮局
        /// </summary>
        public string ReturnPostOffice
        {
            get
            {
                return _returnPostOffice;
            }
            set
            {
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    this.OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        private string _returnPostOffice;

        #region 用于跟踪的作业数据

        private OrderPacketInfo _data;
        /// <summary>
        /// 获取当前用于跟踪的作业数据
        /// </summary>
        public OrderPacketInfo Data
        {
            get
            {
                return _data;
            }
            // Only loading paths inside this class replace the packet.
            private set
            {
                if (_data != value)
                {
                    _data = value;
                    this.OnPropertyChanged(DataName);
                }
            }
        }

        /// <summary>
        /// 物流数组
        /// </summary>
        public Entity.Logistics[] BuyerLogistics
        {
            get { return _buyerLogistics; }
            private set
            {
                // HasMultipleLogistics is raised along with it, since that notification follows
                // the channel list.
                if (_buyerLogistics != value)
                {
                    _buyerLogistics = value;
                    OnPropertyChanged("BuyerLogistics");
                    OnPropertyChanged("HasMultipleLogistics");
                }
            }
        }
        Entity.Logistics[] _buyerLogistics;

        /// <summary>
        /// 根据包裹信息返回物流数组信息
        /// </summary>
        /// <param name="packetInfo"></param>
        /// <returns></returns>
        private Entity.Logistics[] GetBuyerLogistics(OrderPacketInfo packetInfo)
        {
            // Collects the distinct product channels by Service_Name, keeping the first instance
            // met in list order. A null packet or product list gives null; products without
            // channels give an empty array.
            if (packetInfo != null && packetInfo.PacketOrderProductList != null)
            {
                var logisticses = new List<Entity.Logistics>();
                foreach (var item in packetInfo.PacketOrderProductList)
                {
                    // Products with no product or no channel are skipped, and a channel whose
                    // Service_Name is already listed is not added twice.
                    if (item.Product != null && item.Product.Logistics != null && !logisticses.Contains(tmp => tmp.Service_Name == item.Product.Logistics.Service_Name))
                        logisticses.Add(item.Product.Logistics);
                }
                return logisticses.ToArray();
            }
            return null;
        }

        #endregion

        #region IDataErrorInfo 成员

        /// <summary>
        /// 获取错误信息
        /// </summary>
        public string Error
        {
            // Runs every column rule and joins the non-blank messages with newlines; an empty
            // string means the whole editor is valid.
            get
            {
                var resultList = new List<string>();
                resultList.Add(this[PackageCodeName]);
                resultList.Add(this[TrackingNumberName]);
                resultList.Add(this[LogisticsIDName]);
                resultList.Add(this[DataName]);
                resultList.Add(this["TrackingWebsite"]);
                resultList.Add(this["Memo"]);
                return string.Join(Environment.NewLine, resultList.Where(item => !string.IsNullOrWhiteSpace(item)));
            }
        }

        /// <summary>
        /// 获取指定列名的错误信息
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                if (columnName == TrackingNumberName)
                {
                    // An empty tracking number is accepted; a filled one is checked against the
                    // channel's format only when a channel is selected.
                    if (string.IsNullOrWhiteSpace(this.TrackingNumber))
                        return string.Empty;
                    if (this.Logistics != null && !OrderPacketInfo.VerifyTrackingNumber(this.Logistics, this.TrackingNumber))
                        return Lang.InvalidTrackingNumberMessage;
                }
                else if (columnName == PackageCodeName)
                {
                    // Emptiness is checked before format, so each case gets its own message.
                    if (string.IsNullOrWhiteSpace(this.PackageCode))
                        return Lang.ErrorMessageForPackageCodeEmptyValue;
                    if (!Order.VerifyForPackageCode(this.PackageCode))
                        return Lang.ErrorMessageForPackageCodeInvalidValue;
                }
                else if (columnName == LogisticsIDName)
                {
                    if (this.Logistics == null)
                        return Lang.ErrorMessageForShippingWayEmptyValue;
                }
                else if (columnName == DataName)
                {
                    if (this.Data == null)
                        return Lang.ErrorMessageForDataEmptyValue;
                }
                else if (columnName == "TrackingWebsite")
                {
                    // The website is required, and must look like a URL, only when the selected
                    // channel asks for a tracking website.
                    if (this.Logistics != null && this.Logistics.IsTrackingWebsite)
                    {
                        if (string.IsNullOrWhiteSpace(this.TrackingWebsite))
                            return "追踪网址不能为空，请输入！";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(this.TrackingWebsite, "(http|ftp|https):\\/\\/[\\w\\-_]+(\\.[\\w\\-_]+)+([\\w\\-\\.,@?^=%&amp;:/~\\+#]*[\\w\\-\\@?^=%&amp;/~\\+#])?"))
                            return Lang.ErrorUriMessage;
                    }
                }
                else if (columnName == "Memo")
                {
                    //订单备注
                    if (!string.IsNullOrEmpty(this.Memo))
                    {
                        // Only characters with codes 0 through 255 pass, so any CJK character in
                        // the memo fails validation.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(this.Memo, @"^[\x00-\xff]*$"))
                            return Lang.OnlyEnglishCharactersMessage;
                    }
                }
                return string.Empty;
            }
        }

        #endregion

        #region 其它（保存单次物流更改）


        public bool SaveSingle()
        {
            // Validation runs first; when it fails, the joined messages are shown and nothing is
            // saved.
            string res = this.Error;
            if (string.IsNullOrWhiteSpace(res))
            {
                // No confirmation is asked when the products have no channel, or exactly one whose
                // Service_Name equals the selection. Logistics is not null here because the
                // empty-channel rule is part of Error.
                if (BuyerLogistics == null || BuyerLogistics.Length <= 0 ||
                    (BuyerLogistics.Length == 1 && BuyerLogistics[0].Service_Name == this.Logistics.Service_Name) ||
                    MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm, null))
                {
                    // The packet's third-party logistics and declared value are passed back
                    // unchanged; everything else comes from the editor fields.
                    if (_orderBLL.UpdatePackageInfo(this.Data,
                                                     this.TrackingNumber,
                                                     this.Data.ThirdpartyLogistics,
                                                     this.Logistics,
                                                     this.Memo,
                                                     this.TrackingWebsite,
                                                     this.Weight,
                                                     this.Freight,
                                                     this.Data.DeclareValue,
                                                     this.PostAccountId,
                                                     this.PostAccountName,
                                                     this.PostAccountAddress,
                                                     this.ReturnPostOffice
                                                     ))
                        return true;
                }
            }
            else
                MessageBoxHelper.ShowMessage(res);
            return false;
        }

        /// <summary>
        /// A lazy iterator: one LogisticsInfo per packet, created only as the result is enumerated,
        /// and nothing when packets is null.
        /// </summary>
        public static IEnumerable<LogisticsInfo> CreateLogisticsInfos(Order orderBll, IEnumerable<OrderPacketInfo> packets)
        {
            if (packets != null)
            {
                foreach (var item in packets)
                {
                    yield return new LogisticsInfo(orderBll, item,false);
                }
            }
        }

        #endregion

        #region 异步方式获取包裹记录

        /// <summary>
        /// One queued lookup, holding everything the background thread needs to fetch a packet and
        /// report back.
        /// </summary>
        class TaskItem
        {
            readonly Order _orderBLL;
            readonly string _packageCode;
            readonly Action<ThreadProxyCallbackResult> _callbackMethod;

            public TaskItem(Order orderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod)
            {
                _orderBLL = orderBLL;
                _packageCode = packageCode;
                _callbackMethod = callbackMethod;
            }

            /// <summary>
            /// A lookup exception is not thrown to the worker loop; it is passed to the callback as
            /// an error result, which GetValueCallback checks first.
            /// </summary>
            public void Execute()
            {
                try
                {
                    _callbackMethod(new ThreadProxyCallbackResult(null, _orderBLL.GetPacketInfoByCode(_packageCode)));
                }
                catch (Exception ex)
                {
                    _callbackMethod(new ThreadProxyCallbackResult(null, ex));
                }
            }
        }

        /// <summary>
        /// Created signaled and used as a lock: WaitOne takes it and Set releases it, guarding the
        /// queue shared by all instances.
        /// </summary>
        private static readonly AutoResetEvent _loadDataAutoResetEvent = new AutoResetEvent(true);
        private static readonly Queue<TaskItem> _taskList = new Queue<TaskItem>();

        /// <summary>
        /// Called from the UI side; it holds the lock only while enqueuing, so it waits only for
        /// another enqueue or dequeue.
        /// </summary>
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

        /// <summary>
        /// Dequeues under the same lock and returns false when nothing is waiting.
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
        /// Starts the single lookup thread the first time the type is used; as a background thread
        /// it does not keep the process alive.
        /// </summary>
        static ScanningEditorLogistics()
        {
            new Thread(FindPackage) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs lookups one at a time in the order they were queued. Execute runs outside the lock,
        /// so new requests can be queued during a slow lookup.
        /// </summary>
        private static void FindPackage(object obj)
        {
            while (true)
            {
                TaskItem item;
                if (TryGetTask(out item))
                {
                    item.Execute();
                }
                else
                {
                    // When the queue is empty the loop polls every 300 ms, so a new request can
                    // wait up to about that long before it starts.
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// 打印设置
        /// </summary>
        public LogisticsEditorSettings Setting { get; set; }

        //获得物流设置文件的路径
        public readonly string filePath = AppUtility.GetSettingFileName("Ali.LogisticsSetting");

        //打印专门使用的内存对象
        public ReportTemplatesBLL reportTemplatesBLL;
        /// <summary>
        /// Shared by all instances; in this class it only supplies the default printer name.
        /// </summary>
        private static PrintDocument fPrintDocument = new PrintDocument();

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public OrderPacketInfo[] LoadData()
        {
            try
            {
                // The state is set to Loading but not set back to Loaded here, so the caller is
                // left to update it.
                this.DataLoadState = LoadState.Loading;
                OrderPacketInfo[] OutData2;
                // Looks up packets waiting to be sent for the current tracking number, restricted
                // to the CombineOrder local state.
                Order.TryFindWaitSendPackets(_trackingNumber, AliOrderLocalState.CombineOrder, out OutData2);
                // An empty result is turned into an exception carrying the not-found message, so
                // callers get either at least one packet or an exception.
                if (OutData2.Length <= 0)
                {
                    throw new Exception(Lang.NotFoundPackage);
                }
                return OutData2;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        /// <summary>
        /// Normalizes scanned or typed codes: null becomes "", otherwise the value is trimmed and
        /// upper-cased, e.g. " ab12 " becomes "AB12".
        /// </summary>
        public static string ProcessCode(string value)
        {
            if (value != null)
                return value.Trim().ToUpper();
            return "";
        }
        /// <summary>
        /// 更改快递单号前触发的事件
        /// </summary>
        public event EventHandler InputTrackingNumber;

        /// <summary>
        /// Raises InputTrackingNumber with the arguments given; the TrackingNumber setter passes
        /// null.
        /// </summary>
        protected virtual void OnTrackingNumberChanged(EventArgs e)
        {
            if (InputTrackingNumber != null)
            {
                InputTrackingNumber(this, e);
            }
        }
    }
}
