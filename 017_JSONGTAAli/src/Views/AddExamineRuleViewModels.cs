/*
 * Holds the state behind the examine-rule dialog: the rule being edited, its name, the shop type,
 * and a waiting flag with its message, and raises change notifications for each. Validation runs
 * through IDataErrorInfo, where only the Name column is checked. SetValue loads an existing rule
 * by copying its public settable properties onto the current rule with Clone, then taking the
 * passed rule as OrderRules. Submit writes the name and shop type into the rule's filter before
 * handing it to OrderRuleBLL for saving with FilterType.ExamineOrder.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.BLL;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Reflection;

namespace JSON.GTA.Ali.Views
{
    public class AddExamineRuleViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Marked NonSerialized so subscribed handlers are left out when the object is serialized;
        /// the explicit event accessors below route through this field.
        /// </summary>
        [NonSerializedAttribute]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 获取或设置服务器是不是要等待操作上次操作结束才能进行当前的操作
        /// </summary>
        private bool _isWaiting;
        private string _waitMessage;
        private string _name;
        private OrderRuleModel _orderRules;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="aliOrderRules"></param>
        /// <param name="shopType"></param>
        public AddExamineRuleViewModels(OrderRuleModel aliOrderRules, ShopType shopType)
        {
            ShopType = shopType;
            // A blank rule with an empty filter, so Submit can set Name and ShopType even when no
            // rule was passed.
            OrderRules = new OrderRuleModel()
            {
                OrderFilter = new OrderFilterModel()
            };
            // Null input leaves the blank rule in place.
            SetValue(aliOrderRules);
        }

        public void SetValue(OrderRuleModel aliOrderRules)
        {
            if (aliOrderRules != null)
            {
                // Copies the values onto the existing rule first; the next line then swaps the
                // reference, which raises the OrderRules notification because the objects differ.
                Clone(aliOrderRules, OrderRules);
                OrderRules = aliOrderRules;
                // Name is taken from the filter and is the value that is bound and validated; it
                // is written back to the filter only in Submit.
                Name = OrderRules.OrderFilter.Name;

            }
        }
        /// <summary>
        /// 克隆实体
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void Clone(OrderRuleModel source, OrderRuleModel target)
        {
            // Matches properties by name on the runtime types and writes only those with a public
            // setter; values are assigned as they are, so reference-typed properties end up shared
            // between source and target.
            PropertyInfo[] properties = source.GetType().GetProperties();
            Type ptype = target.GetType();
            foreach (PropertyInfo property in properties) //properties是要复制的对象的属性集  
            {
                PropertyInfo pi = ptype.GetProperty(property.Name);
                if (pi != null && pi.GetSetMethod()!=null )
                {
                    pi.SetValue(target, property.GetValue(source, null), null);
                }
            }
        }
        /// <summary>
        /// 获取店铺类型
        /// </summary>
        public ShopType ShopType { get; private set; }

        /// <summary>
        /// 获取或设置服务器是不是要等待操作上次操作结束才能进行当前的操作
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // The equality guards on these setters keep repeated assignments from raising
                // notifications.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 获取或设置服务器等待提示信息
        /// </summary>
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

        /// <summary>
        /// 获取或设置 规则名称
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

        /// <summary>
        /// 审单规则
        /// </summary>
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
        /// <summary>
        /// Creates required validation for MVVM
        /// </summary>
        public string Error
        {
            // Submit_Click treats a null or whitespace result as valid.
            get { return this.GetError(); }
        }

        /// <summary>
        /// Creates required validation for MVVM
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Example: a 121-character name returns the length message, an all-space name
                // returns the empty-name message, and any other column yields an empty string.
                if (columnName == "Name")
                    if (String.IsNullOrWhiteSpace(Name))
                        return "请输入规则名称";
                    else if (Name.Length > 120)
                        return "规则名称长度不可超过120";
                return string.Empty;
            }
        }

        /// <summary>
        /// 提交保存审单规则
        /// </summary>
        /// <returns></returns>
        public bool Submit()
        {
            // Called through ThreadProxy.Execute from the dialog; the bool returned is what
            // CallbackMethod checks for true.
            OrderRules.OrderFilter.Name = Name;
            OrderRules.OrderFilter.ShopType = ShopType;
            return OrderRuleBLL.Current.SaveOrUpdate(OrderRules, FilterType.ExamineOrder);

        }
    }
}
