/*
 * Bindable model of an order rule that pairs a filter with the products, notes and tags it adds,
 * raises PropertyChanged, and reports validation through IDataErrorInfo. Setters act only when the
 * value really changes, and several of them rebuild derived text. Assigning OrderFilter rebuilds
 * DisplayData through DisplayDataConvert. Assigning Products rebuilds ProductStr and then
 * ExecuteRule, and assigning Tags or Notes rebuilds ExecuteRule. These refreshes hang on the
 * setters, so editing a list, collection or filter in place leaves the derived text stale until
 * the property is reassigned or the convert method is called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;


namespace JSON.GTA.Ali.Entity
{
   public  class AliOrderRules:INotifyPropertyChanged,IDataErrorInfo
    {
        /// <summary>
        /// 订单规则ID(Order rules ID)
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                // The new value is compared with != before anything happens, so reassigning an
                // equal value raises no event. Every setter below follows this pattern: strings
                // compare by value, and reference-typed properties compare by reference.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("ID");
                }
            }
        }
        /// <summary>
        /// 次序（执行前后顺序）
        /// </summary>
        public int Number
        {
            get { return _number; }
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged("Number");
                }
            }
        }
        /// <summary>
        /// 规则名称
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
        /// 执行内容
        /// </summary>
        public string ExecuteRule
        {
            get { return _executeRule; }
            set
            {
                if (_executeRule != value)
                {
                    _executeRule = value;
                    OnPropertyChanged("ExecuteRule");
                }
            }
        }
        /// <summary>
        /// 规则状态
        /// </summary>
        public OrderRulesState State
        {
            get { return _state; }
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
        /// 优先级（Priority）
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
        /// 筛选条件
        /// </summary>
        public OrderFilter OrderFilter
        {
            get
            {
                return _orderFilter;
            }
            set
            {
                // Reference comparison, so assigning the same filter instance again skips both the
                // event and the DisplayData rebuild. After editing a filter's members in place,
                // call DisplayDataConvert directly.
                if (this._orderFilter != value)
                {
                    _orderFilter = value;
                    OnPropertyChanged("OrderFilter");
                    // Runs after the OrderFilter notification, so OrderFilter listeners still see
                    // the old DisplayData until the DisplayData notification that
                    // DisplayDataConvert triggers.
                    DisplayDataConvert(this.OrderFilter);
                }
            }
        }

        /// <summary>
        /// 标记(Mark)
        /// </summary>
        public ObservableCollection<MemberMark> Tags
        {
            get { return _tags; }
            set
            {
                if (_tags != value)
                {
                    _tags = value;
                    OnPropertyChanged("Tags");
                    // Only reassigning the collection rebuilds ExecuteRule. Adding or removing
                    // tags in the ObservableCollection does not, because no CollectionChanged
                    // handler is attached here.
                    ExecuteRuleConvert();
                }
            }
        }
        /// <summary>
        /// 备注(Notes)
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    OnPropertyChanged("Notes");
                    // The execute text includes Notes only when it is not null or whitespace, so
                    // clearing Notes drops its line on this rebuild.
                    ExecuteRuleConvert();
                }
            }
        }
        /// <summary>
        /// 产品信息(Item information)
        /// </summary>
        public List<Product> Products
        {
            get { return _products; }
            set
            {
                if (_products != value)
                {
                    _products = value;
                    OnPropertyChanged("Products");
                    // ProductStr must be rebuilt before ExecuteRuleConvert, which reads it; in the
                    // other order ExecuteRule would describe the previous products. Products must
                    // not be null here, because Enumerable.Select in ProductStrConvert throws on a
                    // null source.
                    ProductStrConvert();
                    ExecuteRuleConvert();
                }
            }
        }
        /// <summary>
        /// 显示内容(Display content)
        /// </summary>
        public Dictionary<int, string> DisplayData
        {
            get
            {
                // Keys are 1-based line numbers that DisplayDataConvert hands out in the order
                // conditions pass their checks.
                return _displayData;
            }
            set
            {
                if (_displayData != value)
                {
                    _displayData = value;
                    OnPropertyChanged("DisplayData");
                }
            }
        }
        /// <summary>
        /// 显示字符串(Display String)
        /// </summary>
        public string ProductStr
        {
            // Derived from Products by ProductStrConvert as comma-separated Sku*Quantity pairs;
            // setting it directly does not rebuild ExecuteRule.
            get { return _productStr; }
            set
            {
                if (_productStr != value)
                {
                    _productStr = value;
                    OnPropertyChanged("ProductStr");
                }
            }
        }
        /// <summary>
        /// 创建时间(Create time)
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                if (_createTime != value)
                {
                    _createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }


        /// <summary>
        /// Priority starts at 9999. Tags is assigned before Products, so the ExecuteRuleConvert run
        /// from the Products setter reads a non-null Tags. When the Tags setter runs its own pass,
        /// ProductStr and Notes are still null and are skipped. Assigning a new
        /// OrderFilterConditions last fills DisplayData through the OrderFilter setter.
        /// </summary>
        public AliOrderRules()
        {
            Priority = 9999;
            Tags = new ObservableCollection<MemberMark>();
            Products = new List<Product>();
            this.OrderFilter = new OrderFilterConditions() ;


        }

        #region INotifyPropertyChanged Members
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Explicit add and remove accessors keep the subscribers in a plain delegate field, so the
        /// NonSerialized attribute can sit on that field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// notify that property has changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // When no handler is attached, nothing is raised.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region 字段(Field)
        private int _id;
        private int _number;
        private string _name;
        private string _executeRule;
        private OrderRulesState _state;
        private int _priority;
        private OrderFilter _orderFilter;
        private ObservableCollection<MemberMark> _tags;
        private string _notes;
        private List<Product> _products;
        private Dictionary<int, string> _displayData;
        private string _productStr;
        private DateTime _createTime;
        #endregion
        #region IDataErrorInfo Members

        /// <summary>
        /// Joins the Name and OrderFilter messages with Environment.NewLine and drops empty ones.
        /// For example, a blank Name and a null OrderFilter give two lines, while a valid rule
        /// gives an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                string[] validationProperties = 
                { 
                    this["Name"],
                    this["OrderFilter"],
                };
                return string.Join(Environment.NewLine, validationProperties.Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only Name and OrderFilter are validated; any other column name falls to default
                // and returns string.Empty.
                switch (columnName)
                {

                    case "Name":
                        // A null, empty or whitespace-only name fails; any other name passes.
                        if (string.IsNullOrWhiteSpace(this.Name))
                        {
                            return "请填写订单规则名字";
                        }
                        break;
                   
                    case "OrderFilter":
                        // The null test comes first and || short-circuits, so FileName is read
                        // only on an existing filter. A filter whose FileName is blank fails the
                        // same way as a missing filter.
                        if (this.OrderFilter==null || string.IsNullOrWhiteSpace(this.OrderFilter.FileName))
                        {
                            return "条件不能为空";
                        }
                        break;

                    default:
                        break;
                }
                return string.Empty;
            }
        }
        #endregion

        #region  数据转换
       /// <summary>
       /// Builds a fresh numbered dictionary of readable condition lines from the filter and
       /// publishes it once, through the DisplayData setter, when finished. A null filter matches
       /// neither type test and produces an empty dictionary.
       /// </summary>
       public void DisplayDataConvert(OrderFilter orderFilter)
       {
           // This local shadows the field of the same name; the field is written only at the end,
           // through the property.
           Dictionary<int, string> _displayData = new Dictionary<int, string>();
           // One counter serves every item of a multi filter, so keys continue across items. For
           // example, two lines from the first item and one from the second give keys 1, 2 and 3,
           // and Dictionary.Add never meets a duplicate key.
           int i = 1;

           if (orderFilter is OrderFilterConditionsMulti)
           {
               OrderFilterConditionsMulti multi = orderFilter as OrderFilterConditionsMulti;

               foreach (var item2 in multi.OrderFilterMulti)
               {

                   // Entries that are not OrderFilterConditions cast to null and are skipped
                   // without using a key.
                   OrderFilterConditions orderFilterConditions = item2 as OrderFilterConditions;

                   if (orderFilterConditions != null)
                   {


                       // List conditions show only when IsEmptyAndGreaterThanZero passes. The line
                       // puts the display name of the matching Select…FCKinds value after the
                       // label, then the items' display names joined by commas.
                       if (orderFilterConditions.OrderOnlineStatus.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("订单状态{0}:{1}", orderFilterConditions.SelectOrderStatusFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.OrderOnlineStatus.Select(o => o.GetDisplayName()))));
                           i++;
                       }
                       if (orderFilterConditions.SendGoodsOperators.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("发货者类型{0}:{1}", orderFilterConditions.SelectSendGoodsOperatorsFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.SendGoodsOperators.Select(o => o.GetDisplayName()))));
                           i++;
                       }
                       // Range conditions show only when the minimum is at least 0 and the maximum
                       // is above 0. For example, MinWeight 0 and MaxWeight 500 give
                       // 订单总重量:在0到500之间(g), while MaxWeight 0 omits the line whatever the minimum
                       // is.
                       if (orderFilterConditions.MinWeight >= 0 && orderFilterConditions.MaxWeight > 0)
                       {
                           _displayData.Add(i, string.Format("订单总重量:在{0}到{1}之间(g)", orderFilterConditions.MinWeight, orderFilterConditions.MaxWeight));
                           i++;
                       }
                       if (orderFilterConditions.MinCount >= 0 && orderFilterConditions.MaxCount > 0)
                       {
                           _displayData.Add(i, string.Format("订单产品总数量:在{0}到{1}之间", orderFilterConditions.MinCount, orderFilterConditions.MaxCount));
                           i++;
                       }
                       if (orderFilterConditions.MinPrice >= 0 && orderFilterConditions.MaxPrice > 0)
                       {
                           // The extra clause after the price range is appended only when
                           // IsMatchingMaxPrice is true; otherwise an empty string fills the third
                           // placeholder.
                           _displayData.Add(i, string.Format("订单总额:在{0}到{1}之间{2}", orderFilterConditions.MinPrice, orderFilterConditions.MaxPrice, orderFilterConditions.IsMatchingMaxPrice ? ",匹配订单金额最大的一笔订单" : ""));
                           i++;
                       }
                       if (orderFilterConditions.MinShippingCost >= 0 && orderFilterConditions.MaxShippingCost > 0)
                       {
                           _displayData.Add(i, string.Format("订单运费:在{0}到{1}之间", orderFilterConditions.MinShippingCost, orderFilterConditions.MaxShippingCost));
                           i++;
                       }
                       if (orderFilterConditions.MinProductPrice >= 0 && orderFilterConditions.MaxProductPrice > 0)
                       {
                           _displayData.Add(i, string.Format("订单报关产品总价:在{0}到{1}之间", orderFilterConditions.MinProductPrice, orderFilterConditions.MaxProductPrice));
                           i++;
                       }
                       if (orderFilterConditions.LogisticsStates.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("物流信息:{0}", string.Join(",", orderFilterConditions.LogisticsStates.Select(o => o.GetDisplayName()))));
                           i++;
                       }
                       // Unlike the ranges, this line shows when either count passes its own test,
                       // so a ReceiverCharCount of 0 alone is enough.
                       if ((orderFilterConditions.ReceiverCharCount >= 0 || orderFilterConditions.ReceiverWordCount > 0))
                       {
                           _displayData.Add(i, string.Format("收件人:大于{0}个字或少于{1}个字", orderFilterConditions.ReceiverCharCount, orderFilterConditions.ReceiverWordCount));
                           i++;
                       }
                       // Nullable flag: null omits the line, true renders 街道地址:包含数字, and false
                       // inserts 不 before 包含.
                       if (orderFilterConditions.IsContainsNumber != null)
                       {
                           _displayData.Add(i, string.Format("街道地址:{0}包含数字", orderFilterConditions.IsContainsNumber == true ? "" : "不"));
                           i++;
                       }
                       if (orderFilterConditions.MinOrderFinishDay >= 0 && orderFilterConditions.MaxOrderFinishDay > 0)
                       {
                           _displayData.Add(i, string.Format("订单结束天数:在{0}到{1}之间", orderFilterConditions.MinOrderFinishDay, orderFilterConditions.MaxOrderFinishDay));
                           i++;
                       }
                       if (orderFilterConditions.ProductNameList.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("产品名称{0}:{1}", orderFilterConditions.SelectProductNameFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.ProductNameList)));
                           i++;
                       }
                       if (orderFilterConditions.CountryCodes.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("收件人国家{0}:{1}", orderFilterConditions.SelectProductNameFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.CountryCodes)));
                           i++;
                       }
                       if (orderFilterConditions.ProductSkuCodeList.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("产品商家编码{0}:{1}", orderFilterConditions.SelectSkuCodeFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.ProductSkuCodeList)));
                           i++;
                       }
                       if (orderFilterConditions.MarkIdList.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("标记或异常{0}:{1}", orderFilterConditions.SelectMarkFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.MarkIdList)));
                           i++;
                       }
                       if (orderFilterConditions.ProductPropertyList.IsEmptyAndGreaterThanZero())
                       {
                           // Product properties have no display name here and are rendered through
                           // their ToString.
                           _displayData.Add(i, string.Format("产品属性:{0}", string.Join(",", orderFilterConditions.ProductPropertyList.Select(o => o.ToString()))));
                           i++;
                       }

                       if (orderFilterConditions.LogisticsList.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("买家选择物流{0}:{1}", orderFilterConditions.SelectLogistcFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.LogisticsList)));
                           i++;
                       }
                       if (orderFilterConditions.LogisticsWayList.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("实际发货物流{0}:{1}", orderFilterConditions.SelectSellerLogisticsWaysFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.LogisticsWayList)));
                           i++;
                       }
                       if (orderFilterConditions.PaymentMethodList.IsEmptyAndGreaterThanZero())
                       {
                           _displayData.Add(i, string.Format("付款方式{0}:{1}", orderFilterConditions.SelectPaymentMethodFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.PaymentMethodList)));
                           i++;
                       }
                   }



               }
           }


           // Handles a single OrderFilterConditions with its own counter j, which starts at 1. The
           // checks and texts repeat the multi branch, so a change to one branch has to be
           // mirrored in the other to keep both displays alike.
           if (orderFilter is OrderFilterConditions)
           {
               int j = 1;


               OrderFilterConditions orderFilterConditions = orderFilter as OrderFilterConditions;

               if (orderFilterConditions != null)
               {


                   if (orderFilterConditions.OrderOnlineStatus.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("订单状态{0}:{1}", orderFilterConditions.SelectOrderStatusFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.OrderOnlineStatus.Select(o => o.GetDisplayName()))));
                       j++;
                   }
                   if (orderFilterConditions.SendGoodsOperators.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("发货者类型{0}:{1}", orderFilterConditions.SelectSendGoodsOperatorsFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.SendGoodsOperators.Select(o => o.GetDisplayName()))));
                       j++;
                   }
                   if (orderFilterConditions.MinWeight >= 0 && orderFilterConditions.MaxWeight > 0)
                   {
                       _displayData.Add(j, string.Format("订单总重量:在{0}到{1}之间(g)", orderFilterConditions.MinWeight, orderFilterConditions.MaxWeight));
                       j++;
                   }
                   if (orderFilterConditions.MinCount >= 0 && orderFilterConditions.MaxCount > 0)
                   {
                       _displayData.Add(j, string.Format("订单产品总数量:在{0}到{1}之间", orderFilterConditions.MinCount, orderFilterConditions.MaxCount));
                       j++;
                   }
                   if (orderFilterConditions.MinPrice >= 0 && orderFilterConditions.MaxPrice > 0)
                   {
                       _displayData.Add(j, string.Format("订单总额:在{0}到{1}之间{2}", orderFilterConditions.MinPrice, orderFilterConditions.MaxPrice, orderFilterConditions.IsMatchingMaxPrice ? ",匹配订单金额最大的一笔订单" : ""));
                       j++;
                   }
                   if (orderFilterConditions.MinShippingCost >= 0 && orderFilterConditions.MaxShippingCost > 0)
                   {
                       _displayData.Add(j, string.Format("订单运费:在{0}到{1}之间", orderFilterConditions.MinShippingCost, orderFilterConditions.MaxShippingCost));
                       j++;
                   }
                   if (orderFilterConditions.MinProductPrice >= 0 && orderFilterConditions.MaxProductPrice > 0)
                   {
                       _displayData.Add(j, string.Format("订单报关产品总价:在{0}到{1}之间", orderFilterConditions.MinProductPrice, orderFilterConditions.MaxProductPrice));
                       j++;
                   }
                   if (orderFilterConditions.LogisticsStates.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("物流信息:{0}", string.Join(",", orderFilterConditions.LogisticsStates.Select(o => o.GetDisplayName()))));
                       j++;
                   }
                   if ((orderFilterConditions.ReceiverCharCount >= 0 || orderFilterConditions.ReceiverWordCount > 0))
                   {
                       _displayData.Add(j, string.Format("收件人:大于{0}个字或少于{1}个字", orderFilterConditions.ReceiverCharCount, orderFilterConditions.ReceiverWordCount));
                       j++;
                   }
                   if (orderFilterConditions.IsContainsNumber!=null)
                   {
                       _displayData.Add(j, string.Format("街道地址:{0}包含数字", orderFilterConditions.IsContainsNumber == true ? "" : "不"));
                       j++;
                   }
                   if (orderFilterConditions.MinOrderFinishDay >= 0 && orderFilterConditions.MaxOrderFinishDay > 0)
                   {
                       _displayData.Add(j, string.Format("订单结束天数:在{0}到{1}之间", orderFilterConditions.MinOrderFinishDay, orderFilterConditions.MaxOrderFinishDay));
                       j++;
                   }
                   if (orderFilterConditions.ProductNameList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("产品名称{0}:{1}", orderFilterConditions.SelectProductNameFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.ProductNameList)));
                       j++;
                   }
                   if (orderFilterConditions.CountryCodes.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("收件人国家{0}:{1}", orderFilterConditions.SelectProductNameFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.CountryCodes)));
                       j++;
                   }
                   if (orderFilterConditions.ProductSkuCodeList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("产品商家编码{0}:{1}", orderFilterConditions.SelectSkuCodeFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.ProductSkuCodeList)));
                       j++;
                   }
                   if (orderFilterConditions.MarkIdList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("标记或异常{0}:{1}", orderFilterConditions.SelectMarkFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.MarkIdList)));
                       j++;
                   }
                   if (orderFilterConditions.ProductPropertyList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("产品属性:{0}", string.Join(",", orderFilterConditions.ProductPropertyList.Select(o => o.ToString()))));
                       j++;
                   }

                   if (orderFilterConditions.LogisticsList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("买家选择物流{0}:{1}", orderFilterConditions.SelectLogistcFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.LogisticsList)));
                       j++;
                   }
                   if (orderFilterConditions.LogisticsWayList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("实际发货物流{0}:{1}", orderFilterConditions.SelectSellerLogisticsWaysFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.LogisticsWayList)));
                       j++;
                   }
                   if (orderFilterConditions.PaymentMethodList.IsEmptyAndGreaterThanZero())
                   {
                       _displayData.Add(j, string.Format("付款方式{0}:{1}", orderFilterConditions.SelectPaymentMethodFCKinds.GetDisplayName(), string.Join(",", orderFilterConditions.PaymentMethodList)));
                       j++;
                   }
               }

           }


           // Assigned through the property so DisplayData raises PropertyChanged. A new dictionary
           // always differs by reference, so the event fires on every call.
           this.DisplayData = _displayData;
       }
       /// <summary>
       /// 产品字符串(product string)
       /// </summary>
       public void ProductStrConvert()
       {

           // Formats each product as Sku*Quantity joined by commas; for example, A1 with quantity
           // 2 and B2 with quantity 1 give A1*2,B2*1. An empty list gives an empty string.
           string pstr = string.Join(",", Products.Select(o => o.Sku + "*" + o.Quantity));

           this.ProductStr = pstr;
       }
       /// <summary>
       /// 执行描述字符串转换(Execute string conversion)
       /// </summary>
       public void ExecuteRuleConvert()
       {

           // Collects at most three lines in a fixed order: products, then notes, then tags.
           // ProductStr or Notes that are null or whitespace are skipped, as are Tags that fail
           // IsEmptyAndGreaterThanZero.
           List<string> list = new List<string>();
           if (!string.IsNullOrWhiteSpace(this.ProductStr))
           {
               list.Add(string.Format("添加产品：{0}", this.ProductStr));
           }
           if (!string.IsNullOrWhiteSpace(this.Notes))
           {
               list.Add(string.Format("添加备注：{0}", this.Notes));
           }
           if (this.Tags.IsEmptyAndGreaterThanZero())
           {
               // string.Join writes each tag through its ToString, so the tag type decides how the
               // tag reads in the text.
               list.Add(string.Format("添加标记：{0}", string.Join(",", this.Tags.Select(o => o))));
           }


           // Lines are joined with CRLF. For example, ProductStr A1*2 and Notes gift give
           // 添加产品：A1*2 and 添加备注：gift on two lines; with nothing to show, ExecuteRule becomes an
           // empty string.
           this.ExecuteRule = string.Join("\r\n", list);

       }
       #endregion
    }
}
