/*
 * Holds the editable state of one order rule for an editor window: the rule model, its name, the
 * shop type, and a busy flag with a message. Each setter raises PropertyChanged when its value
 * changes. A caller builds it with an existing rule or with null, may later call SetValue with a
 * freshly loaded rule, and validates through Error and the Name indexer. Submit then writes Name
 * and ShopType into the rule's filter and saves through OrderRuleBLL.
 */
using System;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.ControlLibrary
{
    public class EditorOrderRulesViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Marked NonSerialized so subscriber delegates are left out if the object is serialized;
        /// the custom event accessors below route through this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public EditorOrderRulesViewModels(OrderRuleModel aliOrderRules, ShopType shopType)
        {
            ShopType = shopType;
            // Starts with an empty rule and filter so OrderFilter is not null even when the
            // constructor gets null and SetValue does nothing, which Submit relies on.
            OrderRules = new OrderRuleModel
            {
                OrderFilter = new OrderFilterModel(),
            };
            SetValue(aliOrderRules);
        }
        public void SetValue(OrderRuleModel aliOrderRules)
        {
            if (aliOrderRules != null)
            {
                // Copies every settable property of the incoming rule into the current instance,
                // then points OrderRules at the incoming instance itself, raising a change
                // notification if it is a different object; Name is then refreshed from that
                // rule's filter.
                Clone(aliOrderRules, OrderRules);
                OrderRules = aliOrderRules;
                Name = OrderRules.OrderFilter.Name;
            }
        }
        public static void Clone(OrderRuleModel source, OrderRuleModel target)
        {
            // Shallow copy by reflection: each public source property is matched by name on the
            // target and copied only if the target has a public setter, so read-only properties
            // are skipped and reference values end up shared.
            var properties = source.GetType().GetProperties();
            var ruleType = target.GetType();

            foreach (var sourceProperty in properties)
            {
                var ruleProperty = ruleType.GetProperty(sourceProperty.Name);
                if (ruleProperty != null && ruleProperty.GetSetMethod() != null)
                    ruleProperty.SetValue(target, sourceProperty.GetValue(source, null), null);
            }
        }
        public ShopType ShopType { get; private set; }

        private bool _isWaiting;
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

        private string _waitMessage;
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

        private string _name;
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
        private OrderRuleModel _orderRules;
        public OrderRuleModel OrderRules
        {
            get { return _orderRules; }
            set
            {
                if (_orderRules != value)
                {
                    _orderRules = value;
                    OnPropertyChanged("OrderRules");
                }
            }
        }

        public string Error { get { return (this as IDataErrorInfo).GetError(); } }

        public string this[string columnName]
        {
            get
            {
                // Only Name is validated, and any other column returns an empty string. A blank or
                // all-space name yields the entry prompt, a 121-character name yields the length
                // message, and exactly 120 characters passes.
                if (columnName == "Name")
                {
                    if (string.IsNullOrWhiteSpace(Name))
                        return "请输入规则名称";
                    if (Name.Length > 120)
                        return "规则名称长度不可超过120";
                }
                return string.Empty;
            }
        }

        public bool Submit()
        {
            OrderRules.OrderFilter.Name = Name;
            OrderRules.OrderFilter.ShopType = ShopType;
            // The filter type passed is ALIEXPRESS whatever ShopType holds; the BLL's bool becomes
            // the result the caller's callback checks.
            return OrderRuleBLL.Current.SaveOrUpdate(OrderRules, API.Contract.Entity.Filter.FilterType.ALIEXPRESS);
        }
    }
}
