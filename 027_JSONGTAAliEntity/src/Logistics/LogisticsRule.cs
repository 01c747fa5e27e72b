/*
 * A logistics-assignment rule bound to an editing view. An order filter selects orders, and the
 * rule supplies the shipping channel (LogisticsServiceId), freight matching, per-shop addresses,
 * the domestic carrier or pickup choice, goods flags and risk insurance amounts. Most properties
 * raise PropertyChanged only when the value actually changes. Several setters notify or change
 * related properties so the IDataErrorInfo indexer re-checks dependent fields. IsPickup and
 * DomesticLogisticsCompanyId keep each other consistent, which makes the order of assignments
 * matter. SeqId, MemberId and UseShopsName are plain auto-properties and raise no notification.
 */
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Entity.Warehouse;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity.Logistics
{
    using OrderFilter = JSON.GTA.Ali.Entity.Filter.OrderFilter;
    public class LogisticsRule : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized keeps subscribed handlers out of serialized copies of the rule.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// Every notifying setter calls this after writing its backing field, so handlers read the
        /// new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int SeqId { get; set; }
        public int MemberId { get; set; }

        private string _name;
        /// <summary>
        /// Name is required and limited to 100 characters. The indexer enforces this, not the
        /// setter, so an invalid name is still stored.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private int _priority;
        /// <summary>
        /// 优先级(从大到小)
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    OnPropertyChanged("Priority");
                }
            }
        }
        /// <summary>
        /// New rules start disabled.
        /// </summary>
        private bool _isEnable = false;
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged("IsEnable");
                }
            }
        }

        private OrderFilter _orderFilter;
        public OrderFilter OrderFilter
        {
            get { return _orderFilter; }
            set
            {
                // This is a reference comparison, so assigning an equal but different filter
                // instance still notifies.
                if (_orderFilter != value)
                {
                    _orderFilter = value;
                    OnPropertyChanged("OrderFilter");
                }
            }
        }
        /// <summary>
        /// 物流匹配
        /// </summary>
        private LogisticsFreight _freight;
        /// <summary>
        /// Notifies only when a different LogisticsFreight instance is assigned.
        /// </summary>
        public LogisticsFreight Freight
        {
            get { return _freight; }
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
        /// Replacing the array notifies. Edits to one element raise that LogisticsRuleAddress's own
        /// event instead.
        /// </summary>
        private LogisticsRuleAddress[] _shopAddress;
        /// <summary>
        /// 店铺地址
        /// </summary>
        public LogisticsRuleAddress[] ShopAddress
        {
            get { return _shopAddress; }
            set
            {
                if (_shopAddress != value)
                {
                    _shopAddress = value;
                    OnPropertyChanged("ShopAddress");
                }
            }
        }
        /// <summary>
        /// Starts at "-1" rather than empty, which the LogisticsServiceId rule accepts because it
        /// only rejects null or whitespace.
        /// </summary>
        private string _logisticsServiceId = "-1";
        /// <summary>
        /// 物流服务Id
        /// (渠道增加同名服务可实现不同价格）
        /// </summary>
        public string LogisticsServiceId
        {
            get { return _logisticsServiceId; }
            set
            {
                if (_logisticsServiceId != value)
                {
                    _logisticsServiceId = value;
                    OnPropertyChanged("LogisticsServiceId");
                }
            }
        }
        private UndeliverableDecision _isRefund;
        /// <summary>
        /// 是否退货（删单）
        /// </summary>
        public UndeliverableDecision IsRefund
        {
            get { return _isRefund; }
            set
            {
                if (_isRefund != value)
                {
                    _isRefund = value;
                    OnPropertyChanged("IsRefund");
                }
            }
        }

        private bool _isPickup;
        public bool IsPickup
        {
            get { return _isPickup; }
            set
            {
                if (_isPickup != value)
                {
                    _isPickup = value;
                    OnPropertyChanged("IsPickup");

                    // Turning pickup on sets the id to -1 first. That setter does nothing more for
                    // -1, so it does not turn pickup back off, and then the company name is set.
                    // Turning pickup off changes neither field.
                    if (value)
                    {
                        this.DomesticLogisticsCompanyId = -1;
                        this.DomesticLogisticsCompany = "上门揽收";
                    }
                }
            }
        }

        /// <summary>
        /// -1 is the id written when pickup is chosen; any other value is treated as a concrete
        /// carrier.
        /// </summary>
        private long _domesticLogisticsCompanyId;
        public long DomesticLogisticsCompanyId
        {
            get { return _domesticLogisticsCompanyId; }
            set
            {
                if (_domesticLogisticsCompanyId != value)
                {
                    _domesticLogisticsCompanyId = value;
                    OnPropertyChanged("DomesticLogisticsCompanyId");

                    // Any id other than -1 clears the name and turns pickup off. The IsPickup
                    // setter receiving false does nothing further, so there is no loop. Because
                    // the name is cleared here, set the id before the company name: id 12 then the
                    // name keeps the name, but the name then id 12 loses it.
                    if (value != -1)
                    {
                        DomesticLogisticsCompany = string.Empty;
                        IsPickup = false;
                    }
                }
            }
        }

        public string UseShopsName { get; set; }

        private string _domesticLogisticsCompany;
        /// <summary>
        /// 物流快递公司
        /// </summary>
        public string DomesticLogisticsCompany
        {
            get { return _domesticLogisticsCompany; }
            set
            {
                if (_domesticLogisticsCompany != value)
                {
                    _domesticLogisticsCompany = value;
                    OnPropertyChanged("DomesticLogisticsCompany");
                }
            }
        }

        /// <summary>
        /// The goods flags from IsContainsBattery through ContainsSpecialGoods all default to false
        /// and have no validation rule here.
        /// </summary>
        private bool _isContainsBattery = false;
        /// <summary>
        /// 是否含电池
        /// </summary>
        public bool IsContainsBattery
        {
            get { return _isContainsBattery; }
            set
            {
                if (_isContainsBattery != value)
                {
                    _isContainsBattery = value;
                    OnPropertyChanged("IsContainsBattery");
                }
            }
        }
        private bool _isAneroidMarkup = false;
        /// <summary>
        /// 是否安卓加贴
        /// </summary>
        public bool IsAneroidMarkup
        {
            get { return _isAneroidMarkup; }
            set
            {
                if (_isAneroidMarkup != value)
                {
                    _isAneroidMarkup = value;
                    OnPropertyChanged("IsAneroidMarkup");
                }
            }
        }
        private bool _isOnlyBattery;
        /// <summary>
        /// 是否纯电
        /// </summary>
        public bool IsOnlyBattery
        {
            get { return _isOnlyBattery; }
            set
            {
                if (_isOnlyBattery != value)
                {
                    _isOnlyBattery = value;
                    OnPropertyChanged("IsOnlyBattery");
                }
            }
        }
        private bool _isBreakable;
        /// <summary>
        /// 是否易碎品（玻璃）
        /// </summary>
        public bool IsBreakable
        {
            get { return _isBreakable; }
            set
            {
                if (_isBreakable != value)
                {
                    _isBreakable = value;
                    OnPropertyChanged("IsBreakable");
                }
            }
        }
        private bool _containsSpecialGoods;
        /// <summary>
        /// 是否含特货
        /// </summary>
        public bool ContainsSpecialGoods
        {
            get { return _containsSpecialGoods; }
            set
            {
                if (_containsSpecialGoods != value)
                {
                    _containsSpecialGoods = value;
                    OnPropertyChanged("ContainsSpecialGoods");
                }
            }
        }
        /// <summary>
        /// Has no rule in the indexer, so any int, including a negative one, is accepted.
        /// </summary>
        private int _customPackageWeight;
        /// <summary>
        /// 自定义包装重量
        /// </summary>
        public int CustomPackageWeight
        {
            get { return _customPackageWeight; }
            set
            {
                if (_customPackageWeight != value)
                {
                    _customPackageWeight = value;
                    OnPropertyChanged("CustomPackageWeight");
                }
            }
        }

        /// <summary>
        /// IsHighRisk, IsMiddleRisk and IsLowRisk start false, so MinRiskPrice may be left null
        /// until one of them is turned on.
        /// </summary>
        private bool _isHighRisk;
        /// <summary>
        /// 高风险区
        /// </summary>
        public bool IsHighRisk
        {
            get { return _isHighRisk; }
            set
            {
                if (_isHighRisk != value)
                {
                    _isHighRisk = value;
                    OnPropertyChanged("IsHighRisk");
                    // The risk flags also notify MinRiskPrice because its validation depends on
                    // whether any flag is set.
                    OnPropertyChanged("MinRiskPrice");
                }
            }
        }

        private bool _isMiddleRisk;
        /// <summary>
        /// 中风险区
        /// </summary>
        public bool IsMiddleRisk
        {
            get { return _isMiddleRisk; }
            set
            {
                if (_isMiddleRisk != value)
                {
                    _isMiddleRisk = value;
                    OnPropertyChanged("IsMiddleRisk");
                    // Notifies MinRiskPrice for the same reason as IsHighRisk.
                    OnPropertyChanged("MinRiskPrice");
                }
            }
        }

        private bool _isLowRisk = false;
        /// <summary>
        /// 低风险区
        /// </summary>
        public bool IsLowRisk
        {
            get { return _isLowRisk; }
            set
            {
                if (_isLowRisk != value)
                {
                    _isLowRisk = value;
                    OnPropertyChanged("IsLowRisk");
                    OnPropertyChanged("MinRiskPrice");
                }
            }
        }

        /// <summary>
        /// 最低投保金额
        /// </summary>
        private decimal? _minRiskPrice;
        /// <summary>
        /// Null means no minimum has been entered; whether that is an error depends on the risk
        /// flags, as the indexer shows.
        /// </summary>
        public decimal? MinRiskPrice
        {
            get { return _minRiskPrice; }
            set
            {
                if (_minRiskPrice != value)
                {
                    _minRiskPrice = value;
                    // Each bound notifies the other so the min and max comparison in the indexer
                    // is re-run for both fields.
                    OnPropertyChanged("MinRiskPrice");
                    OnPropertyChanged("MaxRiskPrice");
                }
            }
        }

        /// <summary>
        /// 最高投保金额
        /// </summary>
        private decimal? _maxRiskPrice;
        public decimal? MaxRiskPrice
        {
            get { return _maxRiskPrice; }
            set
            {
                if (_maxRiskPrice != value)
                {
                    _maxRiskPrice = value;
                    OnPropertyChanged("MaxRiskPrice");
                    OnPropertyChanged("MinRiskPrice");
                }
            }
        }


        /// <summary>
        /// 投保限额
        /// </summary>
        private decimal? _insurancelimit;
        /// <summary>
        /// Validated on its own, independent of the min and max amounts.
        /// </summary>
        public decimal? Insurancelimit
        {
            get { return _insurancelimit; }
            set
            {
                if (_insurancelimit != value)
                {
                    _insurancelimit = value;
                    OnPropertyChanged("Insurancelimit");
                }
            }
        }

        private DateTime? _createDateTime;
        public DateTime? CreateDateTime
        {
            get { return _createDateTime; }
            set
            {
                if (_createDateTime != value)
                {
                    _createDateTime = value;
                    OnPropertyChanged("CreateDateTime");
                }
            }
        }
        private DateTime? _updateDateTime;
        public DateTime? UpdateDateTime
        {
            get { return _updateDateTime; }
            set
            {
                if (_updateDateTime != value)
                {
                    _updateDateTime = value;
                    OnPropertyChanged("UpdateDateTime");
                }
            }
        }

        #region IDataErrorInfo

        public string Error => this.GetError();

        /// <summary>
        /// The IDataErrorInfo lookup used by binding validation. It returns error text for the
        /// named property, or an empty string when the property is valid or has no rule.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // The lower limit for every insurance amount, applied to MinRiskPrice,
                // MaxRiskPrice and Insurancelimit.
                var MINPRICE = 45;
                switch (columnName)
                {
                    case "Name":
                        // Whitespace-only names count as missing.
                        if (string.IsNullOrWhiteSpace(Name))
                        {
                            return "请输入名称！";
                        }
                        // Length counts UTF-16 chars, so 100 Chinese characters pass and 101 fail.
                        if (Name.Length > 100)
                        {
                            return "名称长度不可超过100";
                        }
                        break;
                    case "OrderFilter":
                        // This is a lifted comparison, so only a filter with a non-null,
                        // zero-length item array fails. A null OrderFilter or null
                        // OrderFilterItems gives null <= 0, which is false, so no error is
                        // reported.
                        if (OrderFilter?.OrderFilterItems?.Length <= 0)
                        {
                            return "请至少选择一个筛选条件";
                        }
                        break;
                    case "LogisticsServiceId":
                        if (string.IsNullOrWhiteSpace(LogisticsServiceId))
                        {
                            return "请选择要执行分配的渠道";
                        }
                        break;
                    case "MinRiskPrice":
                        // A set minimum must be at least 45, and an unset one is an error only
                        // when a risk flag is on. For example, IsHighRisk with null gives the
                        // required message, 40 gives the too-low message, and 45 passes.
                        if (MinRiskPrice != null)
                        {
                            if (MinRiskPrice < MINPRICE) return "最低投保金额不能低于" + MINPRICE + "！";
                        }
                        else
                        {
                            if (IsHighRisk || IsMiddleRisk || IsLowRisk)
                                return "最低投保金额必填，且不可低于" + MINPRICE + "美金！";
                        }
                        break;
                    case "MaxRiskPrice":
                        if (MaxRiskPrice != null)
                        {
                            // Checks the floor first, then the minimum. With MinRiskPrice null the
                            // second comparison is false, so only the floor applies. For example,
                            // min 60 with max 50 passes the floor but fails against the minimum.
                            if (MaxRiskPrice < MINPRICE) return "最高投保金额不能低于" + MINPRICE + "！";
                            if (MaxRiskPrice < MinRiskPrice) return "最高投保金额不能低于最低投保金额！";
                        }
                        break;
                    case "Insurancelimit":
                        // Optional: null passes, and a set limit must be 45 or more.
                        if (Insurancelimit != null)
                        {
                            if (Insurancelimit < MINPRICE) return "投保限额不能低于" + MINPRICE + "！";
                        }
                        break;
                }
                // Fields with no rule, and fields that pass their rule, report no error.
                return string.Empty;
            }
        }

        #endregion
    }
}
