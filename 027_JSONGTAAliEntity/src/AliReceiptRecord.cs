/*
 * Holds one warehouse handover list as a bindable object: the CaiNiaoHandoverData ids, tracking
 * numbers, weights, prices, times, state, addresses and the PackageRecord entries it covers. Each
 * setter writes its backing field only when the new value differs, then raises PropertyChanged
 * through OnPropertyChanged with the property's name, so bound views get no redundant events.
 * Assigning PackageRecords also recomputes EstimateWeight and PackageCount from the records, and
 * those setters raise their own notifications. TopUserKey is not stored; it is worked out from the
 * records' shops on every read.
 */
using JSON.GTA.Entity.Warehouse;
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 交接单信息 仓库交接信息
    /// </summary>
    public class AliReceiptRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Delegate list behind the explicit PropertyChanged event; keeping subscribers in a field
        /// lets the NonSerialized mark apply to them directly.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Every field starts at its default: numbers 0, strings, arrays and references null,
        /// DateTime values at DateTime.MinValue. PackageRecords must be assigned before TopUserKey
        /// is read, because that getter enumerates it.
        /// </summary>
        public AliReceiptRecord()
        {

        }
        /// <summary>
        /// Explicit accessors send subscriptions to _propertyChanged, the only field
        /// OnPropertyChanged reads; removing the last handler with -= leaves it null again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }

        }
        /// <summary>
        /// Every setter below calls this only after its backing field already holds the new value,
        /// so handlers that read the property back see the update; with no subscribers it does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first means a handler removed on another thread between the null
            // check and the call cannot turn the call into a null invocation.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 本地数据库自增Id
        /// </summary>
        private int _id;
        /// <summary>
        /// 本地数据库自增Id
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                // The guard keeps assignment and notification together, so setting Id to its
                // current value raises no event; every other setter here follows the same pattern.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        private int _myVar;
        /// <summary>
        /// 序号
        /// </summary>
        public int Number
        {
            get { return _myVar; }
            set
            {
                if (_myVar != value)
                {
                    _myVar = value;
                    OnPropertyChanged("Number");
                }
            }
        }
        /// <summary>
        /// 菜鸟交接清单
        /// </summary>
        private CaiNiaoHandoverData _handoverData;
        /// <summary>
        /// 菜鸟交接清单
        /// </summary>
        public CaiNiaoHandoverData HandoverData
        {
            get { return _handoverData; }
            set
            {
                // CaiNiaoHandoverData defines no equality of its own, so this compares references:
                // a new instance carrying the same ids still counts as a change and raises
                // HandoverData.
                if (_handoverData != value)
                {
                    _handoverData = value;
                    OnPropertyChanged("HandoverData");
                }
            }
        }
        /// <summary>
        /// 交接清单跟踪号
        /// </summary>
        private string _trackingNumber;
        /// <summary>
        /// 交接清单跟踪号
        /// </summary>
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                // String != compares content, so assigning an equal string built elsewhere raises
                // nothing.
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        /// <summary>
        /// 包裹数量
        /// </summary>
        private int _packageCount;
        /// <summary>
        /// 包裹数量
        /// </summary>
        public int PackageCount
        {
            get { return _packageCount; }
            set
            {
                if (_packageCount != value)
                {
                    _packageCount = value;
                    OnPropertyChanged("PackageCount");
                }
            }
        }

        /// <summary>
        /// 预估重量
        /// </summary>
        private double _estimateWeight;
        /// <summary>
        /// 预估重量
        /// </summary>
        public double EstimateWeight
        {
            get { return _estimateWeight; }
            set
            {
                // Double comparison is exact: 1.0 and 1.0000001 differ and notify, while NaN never
                // equals itself, so assigning NaN raises EstimateWeight on every set.
                if (_estimateWeight != value)
                {
                    _estimateWeight = value;
                    OnPropertyChanged("EstimateWeight");
                }
            }
        }

        /// <summary>
        /// 实际重量
        /// </summary>
        private double _practicalWeight;
        /// <summary>
        /// 实际重量
        /// </summary>
        public double PracticalWeight
        {

            get { return _practicalWeight; }
            set
            {
                if (_practicalWeight != value)
                {
                    _practicalWeight = value;
                    OnPropertyChanged("PracticalWeight");
                }
            }
        }
        /// <summary>
        /// 预估价格
        /// </summary>
        private double _estimatePrice;
        /// <summary>
        /// 预估价格
        /// </summary>
        public double EstimatePrice
        {
            get { return _estimatePrice; }
            set
            {
                if (_estimatePrice != value)
                {
                    _estimatePrice = value;
                    OnPropertyChanged("EstimatePrice");
                }
            }
        }

        /// <summary>
        /// 实际价格
        /// </summary>
        private double _practicalPrice;
        /// <summary>
        /// 实际价格
        /// </summary>
        public double PracticalPrice
        {
            get { return _practicalPrice; }
            set
            {
                if (_practicalPrice != value)
                {
                    _practicalPrice = value;
                    OnPropertyChanged("PracticalPrice");
                }
            }
        }

        /// <summary>
        /// 交接清单创建时间
        /// </summary>
        private DateTime _createTime;
        /// <summary>
        /// 交接清单创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                // DateTime != compares ticks only, so two values with the same ticks but a
                // different Kind count as equal and raise nothing.
                if (_createTime != value)
                {
                    _createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }
        /// <summary>
        /// 揽收时间
        /// </summary>
        private DateTime _lanShouTime;
        /// <summary>
        /// 揽收时间
        /// </summary>
        public DateTime LanShouTime
        {
            get { return _lanShouTime; }
            set
            {
                if (_lanShouTime != value)
                {
                    _lanShouTime = value;
                    OnPropertyChanged("LanShouTime");
                }
            }
        }
        /// <summary>
        /// 交接清单状态
        /// </summary>
        private CaiNiaoHandoverBigPackState _state;
        /// <summary>
        /// 交接清单
        /// </summary>
        public CaiNiaoHandoverBigPackState State
        {
            get
            {
                return _state;
            }

            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// 正常的包裹
        /// </summary>
        private PackageRecord[] _packageRecord;
        /// <summary>
        /// 正常的包裹
        /// </summary>
        public PackageRecord[] PackageRecords
        {
            get { return _packageRecord; }
            set
            {
                // Arrays compare by reference: assigning a new array with the same records still
                // recomputes the totals, while changing elements inside the current array updates
                // neither EstimateWeight nor PackageCount.
                if (_packageRecord != value)
                {
                    _packageRecord = value;
                    OnPropertyChanged("PackageRecords");
                    // The totals are refreshed only when IsEmptyAndGreaterThanZero returns true
                    // for the new array; otherwise EstimateWeight and PackageCount keep the values
                    // they held before.
                    if (_packageRecord.IsEmptyAndGreaterThanZero())
                    {

                        // Sums each record's Weight, e.g. records of 0.5 and 1.2 give
                        // EstimateWeight of about 1.7 after double rounding; the EstimateWeight
                        // setter then raises its own change.
                        EstimateWeight = _packageRecord.Sum(o => o.Weight);
                        PackageCount = value.Count();
                    }
                }
            }
        }

        private Address _pickupAddress;
        public Address PickupAddress
        {
            get
            {
                return _pickupAddress;
            }
            set
            {
                if (_pickupAddress != value)
                {
                    _pickupAddress = value;
                    OnPropertyChanged("PickupAddress");
                }
            }
        }

        private Address _returnAddress;
        public Address ReturnAddress
        {
            get
            {
                return _returnAddress;
            }
            set
            {
                if (_returnAddress != value)
                {
                    _returnAddress = value;
                    OnPropertyChanged("ReturnAddress");
                }
            }
        }

        private string _message;
        /// <summary>
        /// 信息
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// UI显示
        /// </summary>
        public string TopUserKey
        {
            get
            {
                // Counts the distinct CurrentShop values across the records, using OnlineShop's
                // equality. Zero or one distinct shop, which includes an empty array, yields null.
                // Example: two records from the same shop give a count of 1 and return null;
                // records from two shops give 2 and fall through.
                if (PackageRecords.Select(o => o.CurrentShop).Distinct().Count() <= 1)
                {
                    return null;
                }
                // Reached only when the records span more than one shop. It returns
                // AppContext.AccountId as text, computed again on each read.
                return AppContext.AccountId.ToString();
            }
        }

        private AppointmentType _appointmentType;
        /// <summary>
        /// 类型
        /// </summary>
        public AppointmentType AppointmentType
        {
            get { return _appointmentType; }
            set
            {
                if (_appointmentType != value)
                {
                    _appointmentType = value;
                    OnPropertyChanged("AppointmentType");
                }
            }
        }

        private string _domesticTrackingNo;
        /// <summary>
        /// 快递单号
        /// </summary>
        public string DomesticTrackingNo
        {
            get
            {
                return _domesticTrackingNo;
            }
            set
            {
                if (_domesticTrackingNo != value)
                {
                    _domesticTrackingNo = value;
                    OnPropertyChanged("DomesticTrackingNo");
                }
            }
        }
        private JSON.GTA.Entity.Warehouse.WlbDomesticLogistics _wlbDomesticLogistic;
        /// <summary>
        /// 运输物流
        /// </summary>
        public JSON.GTA.Entity.Warehouse.WlbDomesticLogistics WlbDomesticLogistic
        {
            get { return _wlbDomesticLogistic; }
            set
            {
                if (_wlbDomesticLogistic != value)
                {
                    _wlbDomesticLogistic = value;
                    OnPropertyChanged("WlbDomesticLogistic");
                }
            }
        }

        /// <summary>
        /// Kept apart from PackageCount: assigning PackageRecords updates PackageCount but leaves
        /// Quantity as last set.
        /// </summary>
        private int _quantity;
        /// <summary>
        /// 包裹数
        /// </summary>
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }
    }
}
