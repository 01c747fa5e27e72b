/*
 * Decides whether an order packet passes a saved filter built from numeric ranges and string
 * selection lists, and whether the filter's text lists mention a search string. The
 * AliOrderFilterRule constructor creates one rule object per criterion, so Filter can call each of
 * them without null checks. Filter casts the target to OrderPacketInfo, collects its mark titles,
 * and requires all six criteria to pass. NumberFilterRule checks optional inclusive bounds, and
 * StringFilterRule checks membership in its Items when Kind is Include. Both rule classes raise
 * PropertyChanged only when a setter receives a different value, and keep their handlers in a
 * field marked NonSerialized.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通订单过滤规则
    /// </summary>
    [DataContract]
    public class AliOrderFilterRule : IFilter
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public AliOrderFilterRule()
        {
            // Filter dereferences all six rules directly, so they are created here. Because the
            // setters are private, callers adjust bounds and items inside these objects rather
            // than replacing them.
            TotalAmount = new NumberFilterRule() ;
            Country = new StringFilterRule();
            ShippingCosts = new NumberFilterRule();
            StoreCode = new StringFilterRule();
            OrderMark = new StringFilterRule();
            AppointedLogistics = new StringFilterRule();
        }

        /// <summary>
        /// 订单金额
        /// </summary>
        [DataMember]
        public NumberFilterRule TotalAmount { get; private set; }

        /// <summary>
        /// 订单运费
        /// </summary>
        [DataMember]
        public NumberFilterRule ShippingCosts { get; private set; }

        /// <summary>
        /// 国家代码
        /// </summary>
        [DataMember]
        public StringFilterRule Country { get; private set; }

        /// <summary>
        /// 仓库代码
        /// </summary>
        [DataMember]
        public StringFilterRule StoreCode { get; private set; }

        /// <summary>
        /// 订单标记
        /// </summary>
        [DataMember]
        public StringFilterRule OrderMark { get; private set; }
        
        /// <summary>
        /// 指定物流
        /// </summary>
        [DataMember]
        public StringFilterRule AppointedLogistics { get; private set; }
        /// <summary>
        /// 规则的国家、仓库、标记或物流中是否有包含搜索文字的项（搜索文字为空时总是）
        /// </summary>
        public bool IsMatch(string searchText)
        {
            // Null, empty or whitespace-only search text counts as a match.
            if (string.IsNullOrWhiteSpace(searchText))
                return true;
            // The four string rules are flattened into their Items, skipping null rules, null
            // arrays and null items. Matching is a case-insensitive substring test on the trimmed
            // text, so " cn " matches an item "CN".
            return new[] { Country, StoreCode, OrderMark, AppointedLogistics }
                .Where(r => r != null && r.Items != null)
                .SelectMany(r => r.Items)
                .Any(i => i != null && i.IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// 返回订单是否符合目标
        /// </summary>
        /// <param name="obj">目标</param>
        /// <returns></returns>
        public bool Filter(object obj)
        {
            // A null target or any object that is not an OrderPacketInfo falls through to the
            // final return false.
            OrderPacketInfo item = obj as OrderPacketInfo;

            if (item != null)
            {
                // The list starts empty so that an order without marks passes OrderMark, because
                // the array overload loops zero times and returns true.
                List<string> markNames = new List<string>();
                if (item.ShipOrder.Marks != null)
                {
                    
                    markNames = item.ShipOrder.Marks.Select(p => p.Title).ToList() ;
                }

                // The && chain stops at the first failing criterion. For the array-valued fields
                // (logistics names, mark titles, store codes), every value on the order must be
                // selected. For example, store codes {"A","B"} fail an Include rule whose Items
                // hold only "A".
                if (Country.Filter(item.ShipOrder.CountryCode) &&       //筛选国家
                    TotalAmount.Filter(item.ShipOrder.OrderAmount) &&         //筛选订单金额
                    AppointedLogistics.Filter(item.ShipOrder.LogisticsNames) && //筛选物流
                    OrderMark.Filter(markNames.ToArray()) && //筛选订单标记
                    ShippingCosts.Filter(item.ShipOrder.ShippingCost) && //筛选运费
                    StoreCode.Filter(item.ShipOrder.StoreCodes)) //筛选订单仓库
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 数字过滤规则
    /// </summary>
    [DataContract]
    public class NumberFilterRule : INotifyPropertyChanged
    {
        /// <summary>
        /// 最大值
        /// </summary>
        [DataMember]
        public double? MaxValue
        {
            get { return _maxValue; }
            set
            {
                // Nullable comparison, so changing from null to a number, or back to null, also
                // raises the event.
                if (_maxValue != value)
                {
                    _maxValue = value;
                    OnPropertyChanged("MaxValue");
                }
            }
        }
        private double? _maxValue;

        /// <summary>
        /// 最小值
        /// </summary>
        [DataMember]
        public double? MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    OnPropertyChanged("MinValue");
                }
            }
        }
        private double? _minValue;
        /// <summary>
        /// 返回是否符合规则
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Filter(double value)
        {
            // Each bound is optional and inclusive. With MinValue 10 and MaxValue 50, both 10 and
            // 50 pass and 50.01 fails. With only MinValue 10, 9.99 fails and any larger value
            // passes.
            if (MaxValue == null && MinValue == null)
            {
                return true;
            }
            else if (MaxValue == null)
            {
                return value >= MinValue;
            }
            else if (MinValue == null)
            {
                return value <= MaxValue;
            }
            else
            {
                return value >= MinValue && value <= MaxValue;
            }
        }
        /// <summary>
        /// 事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions are stored in _propertyChanged, the field that carries the
            // NonSerialized attribute.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 属性变动
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is subscribed.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        [field: NonSerializedAttribute()]
        private PropertyChangedEventHandler _propertyChanged;
    }

    /// <summary>
    /// 字符串过滤规则
    /// </summary>
    [DataContract]
    public class StringFilterRule : INotifyPropertyChanged
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public StringFilterRule()
        {
            // New rules default to Include, the only kind under which Filter can reject a value.
            Kind = StringFilterRuleKinds.Include;
        }

        /// <summary>
        /// 选中项
        /// </summary>
        [DataMember]
        public string[] Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }
        private string[] _items;

        /// <summary>
        /// 规则类别
        /// </summary>
        [DataMember]
        public StringFilterRuleKinds Kind
        {
            get { return _kind; }
            set
            {
                if (_kind != value)
                {
                    _kind = value;
                    OnPropertyChanged("Kind");
                }
            }
        }
        private StringFilterRuleKinds _kind;

        /// <summary>
        /// 转换数组用
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public bool Filter(string[] values)
        {
            // Every element must pass the single-value check, and an empty array passes.
            for (int i = 0; i < values.Length; i++)
            {
                if (!Filter(values[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 返回是否符合规则
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Filter(string value)
        {
            // With no selected items, the rule is inactive and every value passes.
            if (Items == null || Items.Count() == 0)
            {
                return true;
            }

            //规则包含选中项但不包含value
            if (!Items.Contains(value) && Kind == StringFilterRuleKinds.Include)
            {
                // Contains uses default string equality, which is exact and case-sensitive, so
                // "cn" is rejected when Items holds "CN". For any Kind other than Include, the
                // method returns true even for unlisted values.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 属性变动
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        [field: NonSerializedAttribute()]
        private PropertyChangedEventHandler _propertyChanged;
    }
}
