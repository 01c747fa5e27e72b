/*
 * A WPF view model for one shipping package: it holds the editable logistics fields (tracking
 * number, shipping method, memo, weight, freight, sender details), validates them through
 * IDataErrorInfo, and saves them through the order business object. Setting PackageCode normalizes
 * and checks the code, then queues a lookup on a single background thread shared by every
 * instance. The lookup's callback fills only the fields still empty and drops results for a code
 * that has changed since. The second constructor fills everything at once from an already-loaded
 * packet instead. The Logistics and LogisticsID setters keep each other in step and rewrite Memo
 * with the method's remark. SaveSingle validates through Error, may ask for confirmation, then
 * writes the package and, if one was set, the local remark.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 物流信息。
    /// </summary>
    public class LogisticsInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// These names serve both as PropertyChanged names and as keys for the validation indexer,
        /// so a rename must keep both in step.
        /// </summary>
        private const string PackageCodeName = "PackageCode";
        private const string TrackingNumberName = "TrackingNumber";
        private const string LogisticsIDName = "LogisticsID";
        private const string DataName = "Data";

        /// <summary>
        /// Used to look up packets by code, to save package info and to save the local remark.
        /// </summary>
        private Order _orderBLL;
        /// <summary>
        /// Holds the shop's list of shipping methods and its default method; Logistics values are
        /// picked from here.
        /// </summary>
        private LogisticsBLL _logisticsBLL;

        private bool _isPartVerify;
        private string _packageCode;
        /// <summary>
        /// The code of the most recently queued lookup. GetValueCallback compares it with
        /// PackageCode to discard results that arrive after the user has typed another code.
        /// </summary>
        private string _currentPackageCode;
        private string _errorMessage;
        private LoadState _dataLoadState;
        private string _trackingNumber;
        private string _trackingWebsite;
        private int _logisticsID;
        private Logistics _logistics;
        private string _memo;
        private double? _weight;
        private double? _freight;
        private string _postAccountId;
        private string _postAccountName;
        private string _postAccountAddress;
        private string _returnPostOffice;
        private OrderPacketInfo _data;
        private Logistics[] _buyerLogistics;

        /// <summary>
        /// Set only by SetLocalRemark and read by GetLocalRemark when SaveSingle runs.
        /// </summary>
        private string _localRemark;
        private bool _isCoverLocalRemark;

        /// <summary>
        /// 构造一个物流信息。
        /// </summary>
        /// <param name="orderBLL">订单商业逻辑。</param>
        /// <param name="isPartVerify">是否验收全部字段。</param>
        public LogisticsInfo(Order orderBLL, bool isPartVerify = false)
        {
            // The business object is required; later calls such as UpdatePackageInfo and the shop
            // lookup have no null checks.
            if (orderBLL == null)
            {
                throw new ArgumentNullException("orderBLL");
            }

            // Stays false until SetLocalRemark is called, so SaveSingle skips the local remark
            // update by default.
            HasLocalRemark = false;

            _orderBLL = orderBLL;
            // The shipping method list depends on the order's current shop, so it is fetched once
            // here for this instance.
            _logisticsBLL = LogisticsBLL.EnsureInstance(_orderBLL.CurrentShop);
            IsPartVerify = isPartVerify;

            // Created before any TrackingNumber assignment, because IsMultiTrackingNumber reads it
            // whenever TrackingNumber changes.
            TrackingNumberCollection = new ObservableCollection<string>();
            TrackingNumberCollection.CollectionChanged += TrackingNumberCollection_CollectionChanged;
        }

        // 构造一个物流信息。
        /// <param name="orderBLL">订单商业逻辑。</param>
        /// <param name="isPartVerify">是否验收全部字段。</param>
        /// <param name="packetInfo">包裹信息。</param>
        public LogisticsInfo(Order orderBLL, OrderPacketInfo packetInfo, bool isPartVerify = false)
            : this(orderBLL, isPartVerify)
        {
            // A packet is required; every field below is read from it.
            if (packetInfo == null)
            {
                throw new ArgumentNullException("packetInfo");
            }

            //Data
            _packageCode = packetInfo.PackageCode;
            // The package code was written to the field directly above, which skips normalization
            // and the background lookup that the PackageCode setter would start; the given packet
            // becomes Data.
            Data = packetInfo;

            //BuyerLogistics
            BuyerLogistics = GetBuyerLogistics(Data);

            //TrackingNumber
            TrackingNumber = Data.TrackingNumber;

            //Weight
            Weight = Data.Weight;

            //Freight
            Freight = Data.Freight;

            //邮寄人Id
            PostAccountId = Data.PostAccountId;

            //邮寄人姓名
            PostAccountName = Data.PostAccountName;

            //邮寄人地址
            PostAccountAddress = Data.PostAccountAddress;

            //退回邮局
            ReturnPostOffice = Data.ReturnPostOffice;

            //Logistics
            if (Data.Logistics != null)
            {
                // A positive ID resolves the method from the shop list through the LogisticsID
                // setter; otherwise the method is matched by Service_Name. Any remark the
                // Logistics setter writes into Memo here is replaced afterwards, because Memo is
                // assigned from Data.Memo later.
                if (Data.Logistics.ID > 0)
                {
                    LogisticsID = Data.Logistics.ID;
                }
                else
                {
                    // FirstOrDefault leaves Logistics unchanged (null) when no shop method has
                    // this Service_Name.
                    Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == Data.Logistics.Service_Name);
                }
            }
            else if (BuyerLogistics != null && BuyerLogistics.Length > 0)
            {
                // With no method on the packet, the first method the buyer chose is matched by
                // Service_Name in the shop list.
                Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == BuyerLogistics[0].Service_Name);
            }
            else
            {
                // Fallback when neither the packet nor the buyer names a method.
                Logistics = _logisticsBLL.DefaultLogisitics;
            }

            //Memo
            Memo = Data.Memo;

            //TrackingWebsite
            TrackingWebsite = Data.TrackingWebsite;

            //DataLoadState
            DataLoadState = LoadState.Loaded;
        }

        /// <summary>
        /// 处理快递编号集合中，允许用户删除，为空的情况。
        /// </summary>
        private void TrackingNumberCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // IsMultiTrackingNumber is computed from the collection, so every add or remove must
            // re-raise it.
            OnPropertyChanged("IsMultiTrackingNumber");

            // Refills a cleared tracking number from the collection. Example: collection ["A1"]
            // and TrackingNumber "" gives TrackingNumber "A1", and IsMultiTrackingNumber is then
            // false because the one entry equals it.
            if (string.IsNullOrWhiteSpace(TrackingNumber) && TrackingNumberCollection.Count > 0)
            {
                TrackingNumber = TrackingNumberCollection.First();
            }
        }

        /// <summary>
        /// 是否验收全部字段。
        /// </summary>
        public bool IsPartVerify
        {
            get
            {
                return _isPartVerify;
            }
            set
            {
                // Notification only on a real change.
                if (_isPartVerify != value)
                {
                    _isPartVerify = value;

                    // 通知绑定器，IsPartVerify属性已更改
                    OnPropertyChanged("IsPartVerify");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 以指定属性名称触发PropertyChangedEvent事件。
        /// </summary>
        /// <param name="propertyName">更改的属性的名称</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取或设置包裹上的单号。
        /// </summary>
        public string PackageCode
        {
            get
            {
                return _packageCode;
            }

            set
            {
                // The comparison uses the raw value, so " ab " while the field holds "AB" still
                // runs OnPackageCodeChanged; the Data check there then avoids a second lookup for
                // the same code.
                if (_packageCode != value)
                {
                    _packageCode = ProcessCode(value);

                    OnPackageCodeChanged();
                }
            }
        }

        /// <summary>
        /// 当包裹单号更改后，重新加载数据。
        /// </summary>
        private void OnPackageCodeChanged()
        {
            // A code that fails the order check never reaches the background queue.
            if (Order.VerifyForPackageCode(PackageCode))
            {
                // A lookup is queued only when nothing is loaded yet or the loaded packet belongs
                // to a different code.
                if (Data == null || Data.PackageCode != PackageCode)
                {
                    // Recorded before queuing so the callback can tell whether its result is still
                    // for the current code.
                    _currentPackageCode = PackageCode;
                    DataLoadState = LoadState.Loading;
                    // Returns after queuing; GetValueCallback runs later on the background worker
                    // thread, not the caller's thread.
                    AddTask(_orderBLL, _currentPackageCode, GetValueCallback);
                }
            }
            else
            {
                // An invalid code clears any previously loaded packet so stale data cannot be
                // saved.
                Data = null;
                ErrorMessage = Lang.GetPackageErrorMessage;
                DataLoadState = LoadState.Error;
            }

            // Raised in both branches, after DataLoadState has been updated.
            OnPropertyChanged(PackageCodeName);
        }

        /// <summary>
        /// 查询包裹的信息成功后的回调方法。
        /// </summary>
        private void GetValueCallback(ThreadProxyCallbackResult result)
        {
            // An exception thrown by the lookup is shown as the error message and the load is
            // marked failed.
            if (result.HasError)
            {
                ErrorMessage = result.Error.Message;
                DataLoadState = LoadState.Error;

                return;
            }

            // A result for an older code is ignored silently, leaving the state as set by the
            // newer request.
            if (_currentPackageCode == PackageCode)
            {
                var data = result.Result as OrderPacketInfo;
                if (data != null)
                {
                    var tmpPackageCode = "";
                    // Also accepts a packet whose code equals the entered code minus its last
                    // three characters. Example: entered "P12345XYZ" (9 characters) and returned
                    // "P12345" gives tmpPackageCode "P12345", which matches.
                    if (data.PackageCode.Length < PackageCode.Length && PackageCode.Length > 3)
                    {
                        tmpPackageCode = PackageCode.Substring(0, PackageCode.Length - 3);
                    }
                    if (data.PackageCode == PackageCode || data.PackageCode == tmpPackageCode)
                    {
                        // From here on, values the user already entered are kept and only empty
                        // fields take the packet's values.
                        Data = data;

                        //BuyerLogistics
                        BuyerLogistics = GetBuyerLogistics(Data);

                        //TrackingNumber
                        if (string.IsNullOrWhiteSpace(TrackingNumber))
                        {
                            TrackingNumber = Data.TrackingNumber;
                        }

                        //Weight
                        if (!Weight.HasValue)
                        {
                            Weight = Data.Weight;
                        }

                        //Freight
                        if (!Freight.HasValue)
                        {
                            Freight = Data.Freight;
                        }

                        // The method is resolved only when none is chosen yet, in the same order
                        // as the second constructor.
                        if (Logistics == null)
                        {
                            //Logistics
                            if (Data.Logistics != null)
                            {
                                if (Data.Logistics.ID > 0)
                                {
                                    LogisticsID = Data.Logistics.ID;
                                }
                                else
                                {
                                    // Leaves Logistics null when no shop method matches the name.
                                    Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == Data.Logistics.Service_Name);
                                }

                                //Memo
                                if (!string.IsNullOrWhiteSpace(Data.Memo))
                                {
                                    // Replaces whatever remark the Logistics setter has just put
                                    // into Memo, but only when the packet has a non-blank memo.
                                    Memo = Data.Memo;
                                }
                            }
                            else if (BuyerLogistics != null && BuyerLogistics.Length > 0)
                            {
                                Logistics = _logisticsBLL.Logisticses.FirstOrDefault(tmp => tmp.Service_Name == BuyerLogistics[0].Service_Name);
                            }
                            else
                            {
                                // Fallback when neither the packet nor the buyer names a method.
                                Logistics = _logisticsBLL.DefaultLogisitics;
                            }

                            //TrackingWebsite
                            if (string.IsNullOrWhiteSpace(TrackingWebsite))
                            {
                                // Only reached when no method was chosen before the result
                                // arrived.
                                TrackingWebsite = Data.TrackingWebsite;
                            }
                        }

                        //Memo
                        if (string.IsNullOrWhiteSpace(Memo))
                        {
                            // Fills Memo when it is still blank after the method was applied.
                            Memo = Data.Memo;
                        }

                        //邮寄人Id
                        PostAccountId = Data.PostAccountId;

                        //邮寄人姓名
                        PostAccountName = Data.PostAccountName;

                        //邮寄人地址
                        PostAccountAddress = Data.PostAccountAddress;

                        //退回邮局
                        ReturnPostOffice = Data.ReturnPostOffice;

                        //DataLoadState
                        DataLoadState = LoadState.Loaded;

                        // Leaves before the error assignment below; the sender fields above are
                        // always overwritten from the packet.
                        return;
                    }
                }

                // Reached when the result is not an OrderPacketInfo or its code matches neither
                // form of the entered code.
                ErrorMessage = Lang.GetPackageErrorMessage;
                DataLoadState = LoadState.Error;
            }
        }

        /// <summary>
        /// 包裹单号验证的错误信息。
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                // No equality check, so each assignment raises a notification.
                _errorMessage = value;

                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// 查询订单的状态。
        /// </summary>
        public LoadState DataLoadState
        {
            get
            {
                return _dataLoadState;
            }

            set
            {
                // Notification only on a real change.
                if (_dataLoadState != value)
                {
                    _dataLoadState = value;

                    OnPropertyChanged("DataLoadState");
                }
            }
        }

        /// <summary>
        /// 获取或设置订单的运单号。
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
                    // Stored normalized, so the field never holds null or surrounding spaces.
                    _trackingNumber = ProcessCode(value);

                    // TrackingNumber validity and IsMultiTrackingNumber both depend on this value.
                    OnPropertyChanged(TrackingNumberName);
                    OnPropertyChanged("IsMultiTrackingNumber");
                }
            }
        }

        /// <summary>
        /// 单号编码前的规范化（剥除前后空格，转换为大写）。
        /// </summary>
        public static string ProcessCode(string value)
        {
            // Null becomes "", so callers can compare against "" without null checks. Example: "
            // ab12 " becomes "AB12".
            return value == null ? "" : value.Trim().ToUpper();
        }

        /// <summary>
        /// 获取或设置查询运单配送信息的网址。
        /// </summary>
        public string TrackingWebsite
        {
            get
            {
                return _trackingWebsite;
            }

            set
            {
                if (_trackingWebsite != value)
                {
                    // Notification only on a real change.
                    _trackingWebsite = value;

                    OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        /// <summary>
        /// 获取订单的运单号的集合。
        /// </summary>
        public ObservableCollection<string> TrackingNumberCollection
        {
            // Created once in the constructor; its change handler keeps TrackingNumber and
            // IsMultiTrackingNumber in step.
            get;
            private set;
        }

        /// <summary>
        /// 获取是否多快递单号。
        /// </summary>
        public bool IsMultiTrackingNumber
        {
            get
            {
                // True when there are two or more entries, or one entry that differs from the
                // current TrackingNumber. Example: ["A1"] with TrackingNumber "B2" gives true.
                return TrackingNumberCollection.Count > 1
                    || (TrackingNumberCollection.Count == 1 && TrackingNumberCollection[0] != TrackingNumber);
            }
        }

        /// <summary>
        /// 获取或设置物流方式的Id。
        /// </summary>
        public int LogisticsID
        {
            get
            {
                return _logisticsID;
            }

            set
            {
                // The field is set before Logistics is looked up, so the Logistics setter finds
                // LogisticsID already equal to the new method's ID and does not assign it again.
                // Example: LogisticsID = 5 stores 5, finds the shop method with ID 5 and assigns
                // it as Logistics.
                _logisticsID = value;

                if (value > 0)
                {
                    if (Logistics == null || Logistics.ID != value)
                    {
                        // Looked up only when the current method is missing or has another ID.
                        Logistics = _logisticsBLL.Logisticses.FirstOrDefault(item => item.ID == value);
                    }
                }
                else
                {
                    Logistics = null;
                }

                OnPropertyChanged(LogisticsIDName);
                // The TrackingNumber check depends on the selected method, so its validation is
                // re-raised.
                OnPropertyChanged(TrackingNumberName);
            }
        }

        /// <summary>
        /// 获取或设置物流方式。
        /// </summary>
        public Logistics Logistics
        {
            get
            {
                return _logistics;
            }

            // When the new method's ID differs from LogisticsID, the LogisticsID setter runs first
            // and may itself assign Logistics from the shop list before this call continues.
            private set
            {
                if (_logistics != value)
                {
                    if (value != null)
                    {
                        if (LogisticsID != value.ID)
                        {
                            LogisticsID = value.ID;
                        }
                    }
                    else
                    {
                        LogisticsID = 0;
                    }

                    //Memo
                    string memo;

                    // 如果 旧_logistics 非OMS模式 并且 Memo 等于备注为私有的当做没写
                    if (_logistics != null && !_logistics.Is_Server && Memo == _logistics.Remark)
                    {
                        memo = "";
                    }
                    else
                    {
                        memo = Memo;
                    }

                    // 如果 value 是私有的 
                    if (value != null && !value.Is_Server)
                    {
                        // Private (non-Is_Server) methods prepend their remark to the memo.
                        memo = value.Remark + memo;
                    }

                    // Assigned only after the memo was computed, because the step above needs the
                    // old method.
                    _logistics = value;

                    // 走到此处,memo 肯定是 value.Remark + "" 或者 Memo  所以  旧_logistics如果是私有的  Memo肯定为空
                    Memo = memo;

                    // The website is replaced only when the new method requires one and supplies
                    // it; otherwise the current value stays.
                    if (value != null && value.IsTrackingWebsite && !string.IsNullOrEmpty(value.TrackingWebsite))
                    {
                        TrackingWebsite = value.TrackingWebsite;
                    }

                    OnPropertyChanged("Logistics");
                    // Raised even when the website did not change, since its validation depends on
                    // the method.
                    OnPropertyChanged("TrackingWebsite");
                }
            }
        }

        /// <summary>
        /// 获取或设置配货备注。
        /// </summary>
        public string Memo
        {
            get
            {
                return _memo;
            }

            set
            {
                // Notification only on a real change.
                if (_memo != value)
                {
                    _memo = value;

                    OnPropertyChanged("Memo");
                }
            }
        }

        /// <summary>
        /// 包裹重量
        /// </summary>
        public double? Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                // Notification only on a real change; two nulls count as equal.
                if (_weight != value)
                {
                    _weight = value;

                    OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// 包裹运费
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

                    OnPropertyChanged("Freight");
                }
            }
        }

        /// <summary>
        /// 邮寄人ID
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

                    OnPropertyChanged("PostAccountId");
                }
            }
        }

        /// <summary>
        /// 邮寄人姓名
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

                    OnPropertyChanged("PostAccountName");
                }
            }
        }

        /// <summary>
        /// 邮寄人地址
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

                    OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        /// <summary>
        /// 退回邮局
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

                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        /// <summary>
        /// 获取或设置订单信息。
        /// </summary>
        public OrderPacketInfo Data
        {
            get
            {
                return _data;
            }

            private set
            {
                // Private setter: only the constructor and the lookup callback change the loaded
                // packet.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged(DataName);
                }
            }
        }

        /// <summary>
        /// 获取或设置物流方式，这是买家选择的所有的物流方式。
        /// </summary>
        public Logistics[] BuyerLogistics
        {
            get
            {
                return _buyerLogistics;
            }

            private set
            {
                if (_buyerLogistics != value)
                {
                    // HasMultipleLogistics is raised too, since it follows from this array.
                    _buyerLogistics = value;

                    OnPropertyChanged("BuyerLogistics");
                    OnPropertyChanged("HasMultipleLogistics");
                }
            }
        }

        /// <summary>
        /// 获取指定包裹的物流方式。
        /// </summary>
        /// <param name="packetInfo">包裹。</param>
        private Logistics[] GetBuyerLogistics(OrderPacketInfo packetInfo)
        {
            // A null packet or product list gives null, while a list with no usable methods gives
            // an empty array.
            if (packetInfo != null && packetInfo.PacketOrderProductList != null)
            {
                List<Logistics> logisticsList = new List<Logistics>();

                foreach (PacketOrderProduct item in packetInfo.PacketOrderProductList)
                {
                    // Keeps one entry per Service_Name, taking the first product's method object
                    // for each name.
                    if (item.Product != null && item.Product.Logistics != null
                        && !logisticsList.Contains(tmp => tmp.Service_Name == item.Product.Logistics.Service_Name))
                    {
                        logisticsList.Add(item.Product.Logistics);
                    }
                }

                return logisticsList.ToArray();
            }

            return null;
        }

        /// <summary>
        /// 获取是否有本地备注。
        /// </summary>
        public bool HasLocalRemark
        {
            get;
            private set;
        }

        /// <summary>
        /// 设置备注。
        /// </summary>
        /// <param name="localRemark">本地备注。</param>
        /// <param name="isCoverLocalRemark">是否覆盖原本地备注。</param>
        public void SetLocalRemark(string localRemark, bool isCoverLocalRemark)
        {
            // Marks that SaveSingle must also write the local remark.
            HasLocalRemark = true;

            _localRemark = localRemark;
            _isCoverLocalRemark = isCoverLocalRemark;
        }

        /// <summary>
        /// 获取本地修改过的备注。
        /// </summary>
        /// <returns>备注。</returns>
        public string GetLocalRemark()
        {
            // Without a ship order the stored local remark is returned as it is.
            if (Data != null && Data.ShipOrder != null)
            {
                if (!_isCoverLocalRemark)
                {
                    // Appends to the existing remark. Example: existing "A" and local "B" give
                    // "AB".
                    return Data.ShipOrder.LocalRemark + _localRemark;
                }
                else
                {
                    return _localRemark;
                }
            }
            else
            {
                return _localRemark;
            }
        }

        /// <summary>
        /// 验证的错误信息。
        /// </summary>
        public string Error
        {
            get
            {
                // PackageCode is always checked; the other checks run only when IsPartVerify is
                // false.
                List<string> errors = new List<string>();
                errors.Add(this[PackageCodeName]);

                if (!IsPartVerify)
                {
                    errors.Add(this[TrackingNumberName]);
                    errors.Add(this[LogisticsIDName]);
                    errors.Add(this[DataName]);
                    errors.Add(this["TrackingWebsite"]);
                    errors.Add(this["Memo"]);
                }

                // Blank results are dropped and the remaining messages are joined one per line, so
                // an empty string means valid.
                return string.Join(Environment.NewLine, errors.Where(item => !string.IsNullOrWhiteSpace(item)));
            }
        }

        /// <summary>
        /// 获取验证指定属性的错误信息。
        /// </summary>
        /// <param name="columnName">属性名。</param>
        public string this[string columnName]
        {
            get
            {
                // A blank tracking number passes; a non-blank one is checked against the selected
                // method only when one is set.
                if (columnName == TrackingNumberName)
                {
                    if (string.IsNullOrWhiteSpace(TrackingNumber))
                    {
                        return string.Empty;
                    }

                    if (Logistics != null && !OrderPacketInfo.VerifyTrackingNumber(Logistics, TrackingNumber))
                    {
                        return Lang.InvalidTrackingNumberMessage;
                    }
                }
                else if (columnName == PackageCodeName)
                {
                    // Empty and invalid package codes get different messages.
                    if (string.IsNullOrWhiteSpace(PackageCode))
                    {
                        return Lang.ErrorMessageForPackageCodeEmptyValue;
                    }

                    if (!Order.VerifyForPackageCode(PackageCode))
                    {
                        return Lang.ErrorMessageForPackageCodeInvalidValue;
                    }
                }
                else if (columnName == LogisticsIDName)
                {
                    // The LogisticsID key validates the resolved Logistics object, not the number.
                    if (Logistics == null)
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
                    // A website is required and checked only for methods whose IsTrackingWebsite
                    // flag is set.
                    if (Logistics != null && Logistics.IsTrackingWebsite)
                    {
                        if (string.IsNullOrWhiteSpace(TrackingWebsite))
                        {
                            return Lang.EmptyValueErrorMessage;
                        }

                        // Needs an http, ftp or https scheme, "://" and a host with at least one
                        // dot; the pattern is not anchored, so a match anywhere in the text
                        // passes.
                        if (!Regex.IsMatch(TrackingWebsite, @"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?"))
                        {
                            return Lang.ErrorUriMessage;
                        }
                    }
                }
                else if (columnName == "Memo")
                {
                    // Every character must lie in the range U+0000 to U+00FF; Chinese characters,
                    // for example, fail.
                    if (!string.IsNullOrEmpty(Memo) && !(Regex.IsMatch(Memo, @"^[\x00-\xff]*$")))
                    {
                        return Lang.OnlyEnglishCharactersMessage;
                    }
                }

                // Unknown property names and passing checks return an empty string.
                return string.Empty;
            }
        }

        /// <summary>
        /// 添加快递单号。
        /// </summary>
        /// <param name="val">单号。</param>
        public void AddTrackingNumber(string val)
        {
            // Values are normalized before the duplicate check, so " a1" and "A1" count as the
            // same number.
            val = ProcessCode(val);

            if (val != "")
            {
                // A duplicate is reported to the user and not added; an empty value is ignored
                // without a message.
                if (TrackingNumberCollection.Contains(val))
                {
                    MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                    return;
                }

                TrackingNumberCollection.Add(val);
            }
        }

        /// <summary>
        /// 保存单个包裹的配货信息。
        /// </summary>
        /// <returns>是否成功保存了配货信息。</returns>
        public bool SaveSingle()
        {
            // Full validation unless IsPartVerify is set; any message blocks the save and is
            // shown.
            string message = Error;

            if (string.IsNullOrWhiteSpace(message))
            {
                // Confirmation is skipped when the buyer chose no method, or exactly one whose
                // Service_Name equals the selected method's.
                if (BuyerLogistics == null || BuyerLogistics.Length == 0
                       || (BuyerLogistics.Length == 1 && BuyerLogistics[0].Service_Name == Logistics.Service_Name)
                       || MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm))
                {
                    // ThirdpartyLogistics and DeclareValue come straight from the loaded packet;
                    // the rest come from the edited properties. A false return leads to the false
                    // result below.
                    if (_orderBLL.UpdatePackageInfo(Data,
                                                    TrackingNumber,
                                                    Data.ThirdpartyLogistics,
                                                    Logistics,
                                                    Memo,
                                                    TrackingWebsite,
                                                    Weight,
                                                    Freight,
                                                    Data.DeclareValue,
                                                    PostAccountId,
                                                    PostAccountName,
                                                    PostAccountAddress,
                                                    ReturnPostOffice))
                    {
                        // 保存出库里的备注信息
                        if (HasLocalRemark && Data.ShipOrder != null)
                        {
                            // Runs only after the package update succeeded.
                            _orderBLL.UpdateLocalRemark(Data.ShipOrder, GetLocalRemark());
                        }

                        return true;
                    }
                }
            }
            else
            {
                // The combined validation messages are shown and nothing is saved.
                MessageBoxHelper.ShowMessage(message);
            }

            return false;
        }

        /// <summary>
        /// 根据包裹创建物流信息。
        /// </summary>
        public static IEnumerable<LogisticsInfo> CreateLogisticsInfos(Order orderBll, IEnumerable<OrderPacketInfo> packets)
        {
            // An iterator: each LogisticsInfo is created as it is enumerated, and enumerating
            // twice creates new instances. Null packets give an empty sequence.
            if (packets != null)
            {
                foreach (var packet in packets)
                {
                    yield return new LogisticsInfo(orderBll, packet);
                }
            }
        }

        #region 后台线程获取订单信息

        /// <summary>
        /// Shared by all instances. Created signaled, it works as a lock: WaitOne takes it and Set
        /// releases it.
        /// </summary>
        private static AutoResetEvent _loadDataAutoResetEvent;
        private static readonly Queue<TaskItem> _taskList;

        /// <summary>
        /// One queued lookup, holding the business object, code and callback captured at queue
        /// time.
        /// </summary>
        private class TaskItem
        {
            private readonly Order _orderBLL;
            private readonly string _packageCode;
            private readonly Action<ThreadProxyCallbackResult> _callbackMethod;

            public TaskItem(Order orderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod)
            {
                _orderBLL = orderBLL;
                _packageCode = packageCode;
                _callbackMethod = callbackMethod;
            }

            public void Execute()
            {
                try
                {
                    // Runs on the worker thread, so the callback and the property notifications it
                    // raises happen on that thread. A result or exception is handed to the
                    // callback.
                    _callbackMethod(new ThreadProxyCallbackResult(null, _orderBLL.GetPacketInfoByCode(_packageCode)));
                }
                catch (Exception exception)
                {
                    _callbackMethod(new ThreadProxyCallbackResult(null, exception));
                }
            }
        }

        /// <summary>
        /// 添加一个查询任务。
        /// </summary>
        /// <param name="orderBLL">订单商业逻辑。</param>
        /// <param name="packageCode">要查询的订单号。</param>
        /// <param name="callbackMethod">完成后的回调方法。</param>
        private static void AddTask(Order orderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod)
        {
            // Blocks until no other thread is using the queue.
            _loadDataAutoResetEvent.WaitOne();
            try
            {
                _taskList.Enqueue(new TaskItem(orderBLL, packageCode, callbackMethod));
            }
            finally
            {
                // Released in finally so a failed enqueue cannot leave the queue locked.
                _loadDataAutoResetEvent.Set();
            }
        }

        /// <summary>
        /// 获取第一个查询任务。
        /// </summary>
        /// <param name="item">返回的查询任务信息。</param>
        /// <returns>是否有第一个查询任务。</returns>
        private static bool TryGetTask(out TaskItem item)
        {
            // Same lock as AddTask; the lock is released before the task runs, so callers can
            // queue while a lookup executes.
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

        static LogisticsInfo()
        {
            // Signaled at start so the first WaitOne passes.
            _loadDataAutoResetEvent = new AutoResetEvent(true);
            _taskList = new Queue<TaskItem>();

            // One worker for the whole process, started on first use of the type; as a background
            // thread it does not keep the process alive.
            Thread thread = new Thread(FindPackage);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 查找包裹。
        /// </summary>
        /// <param name="obj">无。</param>
        private static void FindPackage(object obj)
        {
            // Tasks run one at a time in FIFO order, so a slow lookup delays all later ones; an
            // empty queue is polled every 300 ms.
            while (true)
            {
                TaskItem item;
                if (TryGetTask(out item))
                {
                    item.Execute();
                }
                else
                {
                    Thread.Sleep(300);
                }
            }
        }

        #endregion
    }
}
