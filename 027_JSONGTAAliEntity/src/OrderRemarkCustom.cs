/*
 * Models an editable order note: a list of goods lines plus shipping, cost and exchange-rate
 * fields, stored as a compact JSON string with short property keys. Create parses such a string,
 * falling back to an empty note, and ToString writes it back. The note subscribes to every goods
 * line's PropertyChanged through its collection and relays Quantity and Price changes as
 * TotalQuantity and TotalAmount notifications. Cost, rate and amount setters notify Profits and
 * ProfitMargin, which are computed on each read. AddItem caps the list at ten lines and RemoveItem
 * never leaves it empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单备注Ext
    /// </summary>
    [JsonObject(Id = "c")]
    public class OrderRemarkCustom : INotifyPropertyChanged
    {
        /// <summary>
        /// 是否支持该功能
        /// </summary>
        public static bool IsSupport
        {
            get
            {
                // Checked on every read, so adding or removing the spreadsheet in the settings
                // folder takes effect without a restart.
                return System.IO.File.Exists(System.IO.Path.Combine(AppUtility.SettingsPath, "快递发票.xls"));
            }
        }

        public OrderRemarkCustom()
        {
            // Goes through the Items setter so the new collection is subscribed to from the start.
            Items = new ObservableCollection<OrderRemarkCustomGoods>();
        }

        /// <summary>
        /// Backing field; the setter keeps handler bindings in step with whichever collection it
        /// holds.
        /// </summary>
        private ObservableCollection<OrderRemarkCustomGoods> _items;
        /// <summary>
        /// 列表
        /// </summary>
        [JsonProperty("d")]
        public ObservableCollection<OrderRemarkCustomGoods> Items
        {
            get { return _items; }
            set
            {
                // Null is rejected so Items, TotalQuantity and TotalAmount can rely on a non-null
                // list.
                if (value == null)
                {
                    throw new ArgumentNullException("Items");
                }

                if (_items != value)
                {
                    // The old collection and its goods are unsubscribed before the swap, so a
                    // replaced list stops raising totals on this note.
                    BindPropertyChangedForItems(_items, false);
                    _items = value;
                    BindPropertyChangedForItems(_items, true);
                    OnPropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Adds or removes both the collection-level handler and each existing line's
        /// PropertyChanged handler; a null list is ignored.
        /// </summary>
        private void BindPropertyChangedForItems(ObservableCollection<OrderRemarkCustomGoods> items, bool isBind)
        {
            if (items != null)
            {
                if (isBind)
                {
                    items.CollectionChanged += Items_CollectionChanged;
                }
                else
                {
                    items.CollectionChanged -= Items_CollectionChanged;
                }

                foreach (var item in items)
                {
                    BindPropertyChangedForGoods(item, isBind);
                }
            }
        }

        /// <summary>
        /// Null lines are skipped here.
        /// </summary>
        private void BindPropertyChangedForGoods(OrderRemarkCustomGoods item, bool isBind)
        {
            if (item != null)
            {
                if (isBind)
                {
                    item.PropertyChanged += Goods_PropertyChanged;
                }
                else
                {
                    item.PropertyChanged -= Goods_PropertyChanged;
                }
            }
        }

        void Goods_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Quantity change affects both the count and the amount; a Price change affects only
            // the amount. Other properties, such as Goods, are not relayed.
            if (e.PropertyName == "TotalAmount")
            {
                OnPropertyChanged("TotalAmount");
            }
            else if (e.PropertyName == "Quantity")
            {
                OnPropertyChanged("TotalQuantity");
                OnPropertyChanged("TotalAmount");
            }
            else if (e.PropertyName == "Price")
            {
                OnPropertyChanged("TotalAmount");
            }
        }

        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Lines leaving the collection are unsubscribed and new ones are subscribed, so only
            // current lines feed the totals.
            if (e.OldItems != null && e.OldItems.Count > 0)//移除事件
            {
                foreach (OrderRemarkCustomGoods item in e.OldItems)
                {
                    BindPropertyChangedForGoods(item, false);
                }
            }
            if (e.NewItems != null && e.NewItems.Count > 0)//绑定事件
            {
                foreach (OrderRemarkCustomGoods item in e.NewItems)
                {
                    BindPropertyChangedForGoods(item, true);
                }
            }
        }

        private string _taskNo = null;
        /// <summary>
        /// 任务编号
        /// </summary>
        [JsonProperty("t")]
        public string TaskNo
        {
            get
            {
                return _taskNo;
            }
            set
            {
                // Like every setter here, a change is announced only when the new value differs.
                if (_taskNo != value)
                {
                    _taskNo = value;
                    OnPropertyChanged("TaskNo");
                }
            }
        }

        private string _internalNo = null;
        /// <summary>
        /// 内单号
        /// </summary>
        [JsonProperty("i")]
        public string InternalNo
        {
            get
            {
                return _internalNo;
            }
            set
            {
                if (_internalNo != value)
                {
                    _internalNo = value;
                    OnPropertyChanged("InternalNo");
                }
            }
        }


        private string _companyName = null;
        /// <summary>
        /// 发件公司
        /// </summary>
        [JsonProperty("n")]
        public string CompanyName
        {
            get
            {
                return _companyName;
            }
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }

        private string _additional1 = null;
        /// <summary>
        /// 附加条件1
        /// </summary>
        [JsonProperty("a1")]
        public string Additional1
        {
            get
            {
                return _additional1;
            }
            set
            {
                if (_additional1 != value)
                {
                    _additional1 = value;
                    OnPropertyChanged("Additional1");
                }
            }
        }

        private string _additional2 = null;
        /// <summary>
        /// 附加条件2
        /// </summary>
        [JsonProperty("a2")]
        public string Additional2
        {
            get
            {
                return _additional2;
            }
            set
            {
                if (_additional2 != value)
                {
                    _additional2 = value;
                    OnPropertyChanged("Additional2");
                }
            }
        }

        private string _additional3 = null;
        /// <summary>
        /// 附加条件3
        /// </summary>
        [JsonProperty("a3")]
        public string Additional3
        {
            get
            {
                return _additional3;
            }
            set
            {
                if (_additional3 != value)
                {
                    _additional3 = value;
                    OnPropertyChanged("Additional3");
                }
            }
        }

        /// <summary>
        /// The setters of Customcost, ShippingCost, OrderAmount and Parities also notify Profits
        /// and ProfitMargin, since both are recomputed from these values on each read.
        /// </summary>
        private decimal? _customcost = null;
        /// <summary>
        /// 打印成本($)
        /// </summary>
        [JsonProperty("c")]
        public decimal? Customcost
        {
            get
            {
                return _customcost;
            }
            set
            {
                if (_customcost != value)
                {
                    _customcost = value;
                    OnPropertyChanged("Customcost");
                    OnPropertyChanged("Profits");
                    OnPropertyChanged("ProfitMargin");
                }
            }
        }


        /// <summary>
        /// Serialized under s; like Customcost, it is divided by Parities when profits are
        /// computed.
        /// </summary>
        private decimal? _shippingCost = null;
        /// <summary>
        /// 国际运费（RMB）
        /// </summary>
        [JsonProperty("s")]
        public decimal? ShippingCost
        {
            get
            {
                return _shippingCost;
            }
            set
            {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    OnPropertyChanged("ShippingCost");
                    OnPropertyChanged("Profits");
                    OnPropertyChanged("ProfitMargin");
                }
            }
        }

        private decimal? _customsShippingCost = null;
        /// <summary>
        /// 报关运费(￥)
        /// </summary>
        [JsonProperty("f")]
        public decimal? CustomsShippingCost
        {
            get
            {
                // Truncates, not rounds, to two decimals and writes the result back without
                // notifying: 12.345 becomes "12.34", then 12.34. A null value gives an empty
                // string and one part, so it stays null. The split looks for '.' in the current
                // culture's text form of the value.
                string[] o = _customsShippingCost.ToString().Split(new char[] { '.' });
                if (o.Length == 2 && o[1].Length > 2)
                {
                    _customsShippingCost = decimal.Parse(o[0] + "." + o[1].Substring(0, 2));
                }
                return _customsShippingCost;
            }
            set
            {
                if (_customsShippingCost != value)
                {
                    _customsShippingCost = value;
                    OnPropertyChanged("CustomsShippingCost");
                    // CustomsShippingCost is added into TotalAmount, so that total is notified
                    // too.
                    OnPropertyChanged("TotalAmount");
                }
            }
        }

        private string _logisticsWay = null;
        /// <summary>
        /// 快递方式
        /// </summary>
        [JsonProperty("l")]
        public string LogisticsWay
        {
            get
            {
                return _logisticsWay;
            }
            set
            {
                if (_logisticsWay != value)
                {
                    _logisticsWay = value;
                    OnPropertyChanged("LogisticsWay");
                }
            }
        }

        /// <summary>
        /// Kept as free text, not as a number.
        /// </summary>
        private string _weight = null;
        /// <summary>
        /// 重量
        /// </summary>
        [JsonProperty("w")]
        public string Weight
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
                    OnPropertyChanged("Weight");
                }
            }
        }

        private string _localRemark = null;
        /// <summary>
        /// 本地备注
        /// </summary>
        [JsonProperty("r")]
        public string LocalRemark
        {
            get
            {
                return _localRemark;
            }
            set
            {
                if (_localRemark != value)
                {
                    _localRemark = value;
                    OnPropertyChanged("LocalRemark");
                }
            }
        }

        private string _goodsCN = null;
        /// <summary>
        /// 商品型号
        /// </summary>
        [JsonProperty("o")]
        public string GoodsCN
        {
            get
            {
                return _goodsCN;
            }
            set
            {
                if (_goodsCN != value)
                {
                    _goodsCN = value;
                    OnPropertyChanged("GoodsCN");
                }
            }
        }

        private string _battery = null;
        /// <summary>
        /// 电池
        /// </summary>
        [JsonProperty("e")]
        public string Battery
        {
            get
            {
                return _battery;
            }
            set
            {
                if (_battery != value)
                {
                    _battery = value;
                    OnPropertyChanged("Battery");
                }
            }
        }
        /// <summary>
        /// Starts at 1; the value is only stored, serialized and notified here.
        /// </summary>
        private int _packageCount = 1;
        /// <summary>
        /// 包装数量（同样的商品可能要分不同的包装打印）
        /// </summary>
        [JsonProperty("p")]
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
        /// 商品总数
        /// </summary>
        [JsonIgnore]
        public int? TotalQuantity
        {
            get
            {
                // Sum skips null quantities, so 2, null and 3 give 5. A total of 0, including an
                // empty list or one of only nulls, is shown as null.
                int? i = Items.Sum(g => g.Quantity);
                if (i == 0)
                {
                    return default(int?);
                }
                // The sum is taken again for the returned value and equals i.
                return Items.Sum(g => g.Quantity);
            }
        }
        
        /// <summary>
        /// 商品总金额
        /// </summary>
        [JsonIgnore]
        public decimal? TotalAmount
        {
            get
            {
                decimal? i;
                // Line amounts are summed with nulls skipped. Without a customs cost, a zero sum
                // reads as null. With one, a zero sum returns the cost alone; otherwise the result
                // is the sum plus the cost.
                if (CustomsShippingCost == null)
                {
                    i = Items.Sum(g => g.TotalAmount);
                    if (i == 0)
                    {
                        return default(decimal?);
                    }
                    return Items.Sum(g => g.TotalAmount);
                }
                i = Items.Sum(g => g.TotalAmount);
                if (i == 0)
                {
                    return CustomsShippingCost;
                }
                else
                {
                    // Example: lines of 2 × 10.50 and 1 × 5.00 with a customs cost of 3.00 give
                    // 21.00 + 5.00 + 3.00 = 29.00.
                    return Items.Sum(g => g.TotalAmount) + CustomsShippingCost;
                }
            }

        }

        /// <summary>
        /// Profit and margin are measured against this amount, with both costs converted by
        /// Parities before they are subtracted.
        /// </summary>
        private decimal? _orderAmount = null;
        /// <summary>
        /// 订单金额($)
        /// </summary>
        [JsonProperty("am")]
        public decimal? OrderAmount
        {
            get
            {
                return _orderAmount;
            }
            set
            {
                if (_orderAmount != value)
                {
                    _orderAmount = value;
                    OnPropertyChanged("OrderAmount");
                    OnPropertyChanged("Profits");
                    OnPropertyChanged("ProfitMargin");
                }
            }
        }

        /// <summary>
        /// Used as the divisor for both costs, so a null rate makes Profits and ProfitMargin null.
        /// </summary>
        private decimal? _parities = null;
        /// <summary>
        /// 汇率
        /// </summary>
        [JsonProperty("hl")]
        public decimal? Parities
        {
            get
            {
                return _parities;
            }
            set
            {
                if (_parities != value)
                {
                    _parities = value;
                    OnPropertyChanged("Parities");
                    OnPropertyChanged("Profits");
                    OnPropertyChanged("ProfitMargin");
                }
            }
        }
        /// <summary>
        /// 利润
        /// </summary>
        [JsonProperty("lr")]
        public decimal? Profits
        {
            // Has a JsonProperty key but no setter, so the computed value is written into the JSON
            // string.
            get
            {
                // The locals Customcost and ShippingCost shadow the properties; the code uses
                // this. to reach the stored values.
                decimal? i,Customcost, ShippingCost;
                i = 0;
                // Both costs are divided by Parities. A null cost counts as 0 below, but a null
                // Parities makes every quotient null, and so the result too.
                Customcost = this.Customcost == null ? this.Customcost / this.Parities : this.Customcost / this.Parities;//打印成本转换
                ShippingCost = this.ShippingCost == null ? this.ShippingCost / this.Parities : this.ShippingCost / this.Parities;//国际快递费转换
                if (this.Customcost == null)
                {
                    // 0 / Parities gives 0 when a rate is set and null when it is not.
                    Customcost = 0 / this.Parities;//打印成本赋默认值
                }
                if (this.ShippingCost == null)
                {
                    ShippingCost = 0 / this.Parities;// 国际快递费赋默认值
                }
                // Example: OrderAmount 100, Customcost 70, ShippingCost 140 and Parities 7 give
                // 100 − 10 − 20 = 70. A null OrderAmount gives null, and an exact zero profit is
                // also returned as null.
                i = this.OrderAmount - Customcost - ShippingCost;//利润额
                if (i == 0)
                {
                    return default(decimal?);
                }
                return i;
            }
        }

        /// <summary>
        ///  利润率
        /// </summary>
        [JsonProperty("lrl")]
        public decimal? ProfitMargin
        {
            get
            {
                decimal? i, Customcost, ShippingCost;
                i = 0;
                Customcost = this.Customcost == null ? this.Customcost / this.Parities : this.Customcost / this.Parities;
                ShippingCost = this.ShippingCost == null ? this.ShippingCost / this.Parities : this.ShippingCost / this.Parities;
                if (this.Customcost == null)
                {
                    Customcost = 0 / this.Parities;
                }
                if (this.ShippingCost == null)
                {
                    ShippingCost = 0 / this.Parities;
                }
               
                    // Uses the same cost conversion as Profits, then divides by OrderAmount. With
                    // 100, 70, 140 and 7 the margin is 70 / 100 = 0.7, a fraction rather than a
                    // percentage.
                    i = (this.OrderAmount - Customcost - ShippingCost) / this.OrderAmount;
                
                // A zero margin is returned as null, like a zero profit.
                if (i == 0)
                {
                    return default(decimal?);
                }
                return i;
            }
        }



        /// <summary>
        /// The three lock flags default to true and are only stored, serialized under lo1 to lo3,
        /// and notified here.
        /// </summary>
        private bool _lock3 = true;
        /// <summary>
        /// Lock3
        /// </summary>
        [JsonProperty("lo3")]
        public bool Lock3
        {
            get
            {
                return _lock3;
            }
            set
            {
                if (_lock3 != value)
                {
                    _lock3 = value;
                    OnPropertyChanged("Lock3");
                }
            }
        }

        private bool _lock2 = true;
        /// <summary>
        /// Lock2
        /// </summary>
        [JsonProperty("lo2")]
        public bool Lock2
        {
            get
            {
                return _lock2;
            }
            set
            {
                if (_lock2 != value)
                {
                    _lock2 = value;
                    OnPropertyChanged("Lock2");
                }
            }
        }

        private bool _lock1 = true;
        /// <summary>
        /// Lock1
        /// </summary>
        [JsonProperty("lo1")]
        public bool Lock1
        {
            get
            {
                return _lock1;
            }
            set
            {
                if (_lock1 != value)
                {
                    _lock1 = value;
                    OnPropertyChanged("Lock1");
                }
            }
        }

        /// <summary>
        /// The attribute goes on the event's backing field, so subscribers stay out of binary
        /// serialization.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only when a handler is attached. Several setters call it more than once to cover
        /// derived properties.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds a note from a stored string and never returns null.
        /// </summary>
        public static OrderRemarkCustom Create(string jsonString)
        {
            OrderRemarkCustom o = null;
            // Blank input and any parse exception both leave o null, so bad JSON silently yields a
            // default note rather than an error.
            if (!string.IsNullOrWhiteSpace(jsonString))
            {
                try
                {
                    o = JsonConvert.DeserializeObject<OrderRemarkCustom>(jsonString);
                }
                catch
                {
                }
            }
            if (o == null)
            {
                o = new OrderRemarkCustom();
            }
            // Guarantees at least one goods line for editing, also after a parse that produced an
            // empty list.
            if (o.Items.Count == 0)
            {
                o.AddItem();
            }
            return o;
        }

        /// <summary>
        /// 返回JSON串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Serializes the whole note, including the computed Profits and ProfitMargin;
            // TotalQuantity and TotalAmount are left out by JsonIgnore.
            return JsonConvert.SerializeObject(this);
        }

        public void AddItem()
        {
            // Adds at most ten lines through this method; a call at ten does nothing and reports
            // nothing.
            if (Items.Count < 10)
            {
                Items.Add(new OrderRemarkCustomGoods());
            }
        }

        public void RemoveItem(OrderRemarkCustomGoods item)
        {
            // Removing the last line immediately adds a blank one, so the list is not left empty
            // after this call.
            Items.Remove(item);
            if (Items.Count == 0)
            {
                AddItem();
            }
        }
    }

    /// <summary>
    /// 商品信息备注
    /// </summary>
    [JsonObject("cg")]
    public class OrderRemarkCustomGoods : INotifyPropertyChanged
    {
        /// <summary>
        /// One goods line. Its Quantity and Price setters also announce TotalAmount, which the
        /// parent note relays.
        /// </summary>
        private string _goods = null;
        /// <summary>
        /// 商品名称（中文）
        /// </summary>
        [JsonProperty("g")]
        public string Goods
        {
            get
            {
                return _goods;
            }
            set
            {
                if (_goods != value)
                {
                    _goods = value;
                    OnPropertyChanged("Goods");
                }
            }
        }

        private int? _quantity = null;
        /// <summary>
        /// 商品数量
        /// </summary>
        [JsonProperty("q")]
        public int? Quantity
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
                    // TotalAmount has no setter, so its change is raised by both of its inputs.
                    OnPropertyChanged("TotalAmount");
                }
            }
        }

        private decimal? _price = null;
        /// <summary>
        /// 商品单价
        /// </summary>
        [JsonProperty("p")]
        public decimal? Price
        {
            get
            {
                // Uses the same two-decimal truncation as CustomsShippingCost: 9.999 is stored
                // back and returned as 9.99, with no notification.
                string[] o = _price.ToString().Split(new char[] { '.' });
                if (o.Length == 2 && o[1].Length > 2)
                {
                    _price = decimal.Parse(o[0] + "." + o[1].Substring(0, 2));
                }
                return _price;
            }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                    OnPropertyChanged("TotalAmount");
                }
            }
        }

        /// <summary>
        /// 总金额
        /// </summary>
        [JsonIgnore]
        public decimal? TotalAmount
        {
            get
            {
                if (Price != null && Quantity != null)
                {
                    // The int quantity is converted to decimal, so 3 × 9.99 gives 29.97. If either
                    // value is missing the result is null, which the note's Sum skips.
                    return Price * Quantity;
                }
                return default(decimal?);
            }
        }

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


}
