/*
 * Holds the editable settings of one logistics channel matching rule and of the freight template
 * it points to, as bindable models. Most setters store a value only when it differs from the
 * current one and then raise PropertyChanged with the property's name, so a bound view refreshes
 * only on real changes. SeqId, LogisticsServiceCustomName, UseShopsName and the template's
 * MemberId are plain auto-properties and raise nothing. The rule also reports input errors through
 * IDataErrorInfo: its indexer checks Name, OrderFilter and LogisticsId and returns an empty string
 * when a column is valid or not checked.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.Entity.Logistics
{
    using OrderFilter = JSON.GTA.Ali.Entity.Filter.OrderFilter;
    /// <summary>
    /// 物流渠道匹配规则
    /// </summary>
    public class LogisticsChannelRule : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Add and remove only combine or drop handlers on the private delegate field; in this
        /// class OnPropertyChanged is the one place that invokes it.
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
        /// Marked NonSerialized so the subscriber list is left out when a serializer that honors
        /// the attribute saves the rule.
        /// </summary>
        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 序号 
        /// </summary>
        public int SeqId
        {
            // Auto-property: assigning it raises no PropertyChanged, unlike the rule's other
            // editable values.
            get; set;
        }

        private string _name;
        /// <summary>
        /// 规则名称
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // event, while assigning null over a value, or a value over null, does.
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Per the summary lower numbers come first; a rule whose priority is never assigned keeps
        /// 9999 and so ranks after any smaller value.
        /// </summary>
        private int _priority = 9999;
        /// <summary>
        /// 优先级 越低越前
        /// </summary>
        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    OnPropertyChanged(nameof(Priority));
                }
            }
        }

        /// <summary>
        /// New rules start enabled.
        /// </summary>
        private bool _isEnable = true;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged(nameof(IsEnable));
                }
            }
        }

        private OrderFilter _orderFilter;
        /// <summary>
        /// 订单过滤规则
        /// </summary>
        public OrderFilter OrderFilter
        {
            get
            {
                return this._orderFilter;
            }
            set
            {
                if (this._orderFilter != value)
                {
                    this._orderFilter = value;
                    this.OnPropertyChanged("OrderFilter");
                }
            }
        }

        private LogisticsFreight _freight;
        /// <summary>
        /// 运费模板
        /// </summary>
        public LogisticsFreight Freight
        {
            get
            {
                return this._freight;
            }
            set
            {
                // LogisticsFreight defines no equality operator, so this compares references:
                // assigning a different template object with identical contents still raises
                // Freight, while changing fields of the current template raises only that
                // template's own events.
                if (this._freight != value)
                {
                    this._freight = value;
                    OnPropertyChanged("Freight");
                }
            }
        }

        /// <summary>
        /// Stored in grams per the summary; the default 0 and negative values pass through with no
        /// range check in this class.
        /// </summary>
        private int _customPackageWeight;
        /// <summary>
        /// 包裹自定义重量 单位克
        /// </summary>
        public int CustomPackageWeight
        {
            get
            {
                return this._customPackageWeight;
            }
            set
            {
                if (this._customPackageWeight != value)
                {
                    this._customPackageWeight = value;
                    this.OnPropertyChanged(nameof(CustomPackageWeight));
                }
            }
        }

        /// <summary>
        /// Auto-property without change notification.
        /// </summary>
        public string LogisticsServiceCustomName { get; set; }

        /// <summary>
        /// Defaults to 0, which the indexer rejects as no channel chosen until a positive id is
        /// set.
        /// </summary>
        private int _logisticsId;
        /// <summary>
        /// 指定分配的物流id
        /// </summary>
        public int LogisticsId
        {
            get
            {
                return _logisticsId;
            }
            set
            {
                if (_logisticsId != value)
                {
                    _logisticsId = value;
                    OnPropertyChanged(nameof(LogisticsId));
                }
            }
        }

        private bool _isContainsBattery;
        /// <summary>
        /// 订单中包含商品含电 
        /// </summary>
        public bool IsContainsBattery
        {
            get
            {
                return this._isContainsBattery;
            }
            set
            {
                if (this._isContainsBattery != value)
                {
                    this._isContainsBattery = value;
                    OnPropertyChanged("IsContainsBattery");
                }
            }
        }

        private bool _isAneroidMarkup;
        /// <summary>
        /// 订单中包含的商品是否含有增压阀气球 
        /// </summary> 
        public bool IsAneroidMarkup
        {
            get
            {
                return this._isAneroidMarkup;
            }
            set
            {
                if (this._isAneroidMarkup != value)
                {
                    this._isAneroidMarkup = value;
                    OnPropertyChanged("IsAneroidMarkup");
                }
            }
        }

        private bool _isOnlyBattery;
        /// <summary>
        /// 订单商品是否纯带电池
        /// </summary>
        public bool IsOnlyBattery
        {
            get
            {
                return _isOnlyBattery;
            }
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
        /// 订单里面包含易碎
        /// </summary>
        public bool IsBreakable
        {
            get
            {
                return this._isBreakable;
            }
            set
            {
                if (this._isBreakable != value)
                {
                    this._isBreakable = value;
                    OnPropertyChanged("IsBreakable");
                }
            }
        }

        private bool _containsSpecialGoods;
        /// <summary>
        /// 订单包含特殊商品
        /// </summary>
        public bool ContainsSpecialGoods
        {
            get
            {
                return _containsSpecialGoods;
            }
            set
            {
                if (_containsSpecialGoods != value)
                {
                    _containsSpecialGoods = value;
                    OnPropertyChanged("ContainsSpecialGoods");
                }
            }
        }

        private DateTime? _createDateTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDateTime
        {
            get
            {
                return _createDateTime;
            }
            set
            {
                // Nullable comparison is lifted: two nulls count as equal and raise nothing, while
                // null against a date, or two different dates, notify.
                if (_createDateTime != value)
                {
                    _createDateTime = value;
                    OnPropertyChanged(nameof(CreateDateTime));
                }
            }
        }

        private DateTime? _updateDateTime;
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? UpdateDateTime
        {
            get
            {
                return _updateDateTime;
            }
            set
            {
                if (_updateDateTime != value)
                {
                    _updateDateTime = value;
                    OnPropertyChanged(nameof(UpdateDateTime));
                }
            }
        }

        /// <summary>
        /// 使用了该规则的店铺名称
        /// </summary>
        public string UseShopsName
        {
            get; set;
        }

        #region INotifyPropertyChanged Members event 
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and the change is simply not announced.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error
        {
            get
            {
                return this.GetError();
            }
        }

        /// <summary>
        /// 数据验证
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Each checked column returns its first failing message, or falls out of the
                // switch to the empty string that IDataErrorInfo treats as valid; columns other
                // than Name, OrderFilter and LogisticsId are never reported as invalid.
                switch (columnName)
                {
                    case nameof(Name):
                        {
                            // Whitespace-only names fail first; the length test then counts the
                            // untrimmed string, so 101 characters fail and exactly 100 pass.
                            if (string.IsNullOrWhiteSpace(Name))
                                return "请输入名称！";
                            else if (Name.Length > 100)
                                return "名称长度不可超过100";
                            break;
                        }
                    case nameof(OrderFilter):
                        {
                            // The null-conditional chain yields null when the filter or its item
                            // array is null, and a lifted comparison with null is false, so only
                            // an existing but empty item array produces this message.
                            if (OrderFilter?.OrderFilterItems?.Length <= 0)
                                return "请至少选择一个筛选条件";
                            break;
                        }
                    case nameof(LogisticsId):
                        {
                            // Catches the default 0 and any negative id.
                            if (LogisticsId <= 0)
                                return "请选择要执行分配的渠道";
                            break;
                        }
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 物流运费模板信息
    /// </summary>
    public class LogisticsFreight : INotifyPropertyChanged
    {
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

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Template id; unlike MemberId below, it raises PropertyChanged when changed.
        /// </summary>
        private int _seqId;
        /// <summary>
        /// 模板id
        /// </summary>
        public int SeqId
        {
            get
            {
                return _seqId;
            }
            set
            {
                if (_seqId != value)
                {
                    _seqId = value;
                    OnPropertyChanged("SeqId");
                }
            }
        }

        public int MemberId { get; set; }

        private string _name;
        /// <summary>
        /// 模板名
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private LogisticsFreightItem[] _logisticsFreightItems;
        /// <summary>
        /// 运费模块项目
        /// </summary>
        public LogisticsFreightItem[] LogisticsFreightItems
        {
            get
            {
                return this._logisticsFreightItems;
            }
            set
            {
                // Array inequality is by reference: assigning a new array notifies, but replacing
                // elements inside the current array raises nothing.
                if (this._logisticsFreightItems != value)
                {
                    this._logisticsFreightItems = value;
                    OnPropertyChanged("LogisticsFreightItems");
                }
            }
        }
        /// <summary>
        /// Same pattern as the rule's notifier: silent when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
