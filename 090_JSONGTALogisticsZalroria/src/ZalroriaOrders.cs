/*
 * Editable, bindable view of one LogisticsOrder2 for this carrier's order form. The constructor
 * keeps the order as Source and calls reset. reset copies receiver, quantity, weight, declared
 * values and names from Source, picks the first entry of each static option list, and wraps every
 * product in a new ZalroriaOrderProduct collection. Every setter raises PropertyChanged only when
 * the value changes. IDataErrorInfo requires the English and Chinese content names, a recipient
 * country and a ZxType. reset fills none of the last two, so a fresh object reports them until
 * they are chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Zalroria
{
    /// <summary>
    /// 键值选项
    /// </summary>
    public class MyTypes
    {
        /// <summary>
        /// Key holds the short code and Value the text, as in the static lists below. MyTypes has
        /// no Equals override, so two instances with the same Key are still different objects to
        /// the setters.
        /// </summary>
        public MyTypes(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
        public string Key { get; set; }
        public string Value { get; set; }
    }
    public class ZalroriaOrders : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 类别

        /// <summary>
        /// 邮寄方式：平邮、挂号
        /// </summary>
        public static readonly List<MyTypes> OTypes = new List<MyTypes>()
        {
            new MyTypes("0","平邮"),
            new MyTypes("1","挂号"),
        };
        /// <summary>
        /// 物品类型
        /// </summary>
        public static readonly List<MyTypes> TypeNos = new List<MyTypes>()
        {
            new MyTypes("1","礼品"),
            new MyTypes("2","文件"),
            new MyTypes("3","商品货样"),
            new MyTypes("4","其它"),
        };

        #endregion

        /// <summary>
        /// Handler storage behind the explicit PropertyChanged accessors; the attribute asks
        /// formatter-based serialization to skip the delegate. The static option lists above are
        /// shared by every instance.
        /// </summary>
        [NonSerialized()]
        PropertyChangedEventHandler _propertyChanged;

        public ZalroriaOrders(LogisticsOrder2 order)
        {
            // This check runs before Source is set because reset dereferences Source,
            // Source.Receiver and Source.Products at once; the latter two must also be non-null.
            if (order == null)
            {
                throw new ArgumentNullException("data");
            }
            this.Source = order;
            reset();
        }

        /// <summary>
        /// Overwrites every edited field with values from Source, so calling it again discards the
        /// user's changes; it also leaves IsSubmitted and ErrorMessage as they were.
        /// </summary>
        public void reset()
        {
            // Guid here holds Source.Number, not a generated identifier.
            this.Guid = this.Source.Number;
            this.RecippientAddres = this.Source.Receiver.Street;
            this.RecipientProvince = this.Source.Receiver.Province;
            this.RecipientCity = this.Source.Receiver.City;
            this.RecipientPostCode = this.Source.Receiver.Postcode;
            this.To = this.Source.Receiver.Name;
            // Mobile is preferred; Tel is used whenever Mobile is blank, even if Tel is blank too.
            if (!string.IsNullOrWhiteSpace(this.Source.Receiver.Mobile))
            {
                this.RecipientPhone = this.Source.Receiver.Mobile;
            }
            else
            {
                this.RecipientPhone = this.Source.Receiver.Tel;
            }
            this.TypeNo = TypeNos.FirstOrDefault();
            this.Num = this.Source.Quantity;
            this.Weight = this.Source.DeclareWeight;
            // Zeroing first matters because the loop below adds onto the current value; without
            // it, a second reset would double the total.
            this.SinglePrice = 0;
            // Sums declared value times quantity over all products, with null declared values
            // counting as 0. For example, products (2.5, qty 2) and (null, qty 3) give 5. Each +=
            // goes through the setter, raising PropertyChanged whenever the running total changes.
            this.Source.Products.ToList().ForEach(t => SinglePrice += (t.DeclareValue ?? 0) * t.Quantity);
            // TradeAmount comes from the order-level DeclareValue, independently of the
            // per-product sum above.
            this.TradeAmount = this.Source.DeclareValue;
            this.Content = this.Source.TradeName;
            this.Content_cn = this.Source.TradeNameCN;
            // Always set to the fixed text "China", whatever Source holds.
            this.FromCountry = "China";
            this.OType = OTypes.FirstOrDefault();//平邮
            this.UserDese = this.Source.Remark;

            // Products are enumerated a second time to build wrappers. A new collection replaces
            // the old one, so edits to earlier wrappers are dropped and a ProductList change is
            // raised.
            var list = new List<ZalroriaOrderProduct>();

            foreach (var item in this.Source.Products)
            {
                list.Add(new ZalroriaOrderProduct(item));
            }
            this.ProductList = new ObservableCollection<ZalroriaOrderProduct>(list);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the thread that assigns the property.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 订单属性

        /// <summary>
        /// Only the constructor assigns Source, so reset always reloads from the same order.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        #region 物品属性

        private ObservableCollection<ZalroriaOrderProduct> _productList;
        /// <summary>
        /// 申报品名信息
        /// </summary>
        public ObservableCollection<ZalroriaOrderProduct> ProductList
        {
            get { return _productList; }
            set
            {
                // Replacing the collection notifies here; adding or removing items inside it is
                // reported by the ObservableCollection itself, not by this property.
                if (this._productList != value)
                {
                    this._productList = value;
                    this.OnPropertyChanged("ProductList");
                }
            }
        }

        private MyTypes _zxType;
        public MyTypes ZxType
        {
            get { return _zxType; }
            set
            {
                // MyTypes compares by reference here, so assigning a new MyTypes with the same Key
                // counts as a change.
                if (this._zxType != value)
                {
                    this._zxType = value;
                    this.OnPropertyChanged("ZxType");
                }
            }
        }
        private MyTypes _oType;
        /// <summary>
        /// 邮寄方式
        /// </summary>
        public MyTypes OType
        {
            get { return _oType; }
            set
            {
                if (this._oType != value)
                {
                    this._oType = value;
                    this.OnPropertyChanged("OType");
                }
            }
        }

        /// <summary>
        /// 客户单号
        /// </summary>
        private string _guid;
        /// <summary>
        /// 客户单号
        /// </summary>
        public string Guid
        {
            get { return _guid; }
            set
            {
                if (_guid != value)
                {
                    _guid = value;
                    OnPropertyChanged("Guid");
                }
            }
        }
        private string _to;
        /// <summary>
        /// 收件方姓名
        /// </summary>
        public string To
        {
            get { return _to; }
            set
            {
                if (_to != value)
                {
                    _to = value;
                    OnPropertyChanged("To");
                }
            }
        }



        /// <summary>
        /// RecipientCountry is never set by reset. It stays null until assigned, and the indexer
        /// reports it as missing while it is null.
        /// </summary>
        private Country _recipientCountry;
        /// <summary>
        /// 收件方国家
        /// </summary>
        public Country RecipientCountry
        {
            get { return _recipientCountry; }
            set
            {
                if (_recipientCountry != value)
                {
                    _recipientCountry = value;
                    OnPropertyChanged("RecipientCountry");
                }
            }
        }
        private string _recipientProvince;
        /// <summary>
        /// 收件方省州
        /// </summary>
        public string RecipientProvince
        {
            get { return _recipientProvince; }
            set
            {
                if (_recipientProvince != value)
                {
                    _recipientProvince = value;
                    OnPropertyChanged("RecipientProvince");
                }
            }
        }
        private string _recipientCity;
        /// <summary>
        /// 收件方城市
        /// </summary>
        public string RecipientCity
        {
            get { return _recipientCity; }
            set
            {
                if (_recipientCity != value)
                {
                    _recipientCity = value;
                    OnPropertyChanged("RecipientCity");
                }
            }
        }
        /// <summary>
        /// RecippientAddres keeps its spelling in both the property name and the notification
        /// string; the two must stay identical for bindings to refresh.
        /// </summary>
        private string _recipientAddres;
        /// <summary>
        /// 收件方地址
        /// </summary>
        public string RecippientAddres
        {
            get { return _recipientAddres; }
            set
            {
                if (_recipientAddres != value)
                {
                    _recipientAddres = value;
                    OnPropertyChanged("RecippientAddres");
                }
            }
        }
        private string _recipientPostCode;
        /// <summary>
        /// 收件方邮政编码
        /// </summary>
        public string RecipientPostCode
        {
            get { return _recipientPostCode; }
            set
            {
                if (_recipientPostCode != value)
                {
                    _recipientPostCode = value;
                    OnPropertyChanged("RecipientPostCode");
                }
            }
        }
        private string _recipientPhone;
        /// <summary>
        /// 收件方电话
        /// </summary>
        public string RecipientPhone
        {
            get { return _recipientPhone; }
            set
            {
                if (_recipientPhone != value)
                {
                    _recipientPhone = value;
                    OnPropertyChanged("RecipientPhone");
                }
            }
        }
        /// <summary>
        /// reset assigns the first TypeNos entry, the one with key "1".
        /// </summary>
        private MyTypes _typeNo;
        /// <summary>
        /// 物品类型
        /// </summary>
        public MyTypes TypeNo
        {
            get { return _typeNo; }
            set
            {
                if (_typeNo != value)
                {
                    _typeNo = value;
                    OnPropertyChanged("TypeNo");
                }
            }
        }
        private string _fromCountry;
        /// <summary>
        /// 发件国国家
        /// </summary>
        public string FromCountry
        {
            get { return _fromCountry; }
            set
            {
                if (_fromCountry != value)
                {
                    _fromCountry = value;
                    OnPropertyChanged("FromCountry");
                }
            }
        }

        private string _content;
        /// <summary>
        /// 物品名称（英文）
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        private string _content_cn;
        /// <summary>
        /// 物品名称（中文）
        /// </summary>
        public string Content_cn
        {
            get { return _content_cn; }
            set
            {
                if (_content_cn != value)
                {
                    _content_cn = value;
                    OnPropertyChanged("Content_cn");
                }
            }
        }

        /// <summary>
        /// Copied from Source.Quantity, separately from the per-product quantities used for
        /// SinglePrice.
        /// </summary>
        private long _num;
        /// <summary>
        /// 物品数量
        /// </summary>
        public long Num
        {
            get { return _num; }
            set
            {
                if (_num != value)
                {
                    _num = value;
                    OnPropertyChanged("Num");
                }
            }
        }
        private double _weight;
        /// <summary>
        /// 物品重量
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set
            {
                // For doubles, NaN never equals itself, so assigning NaN raises PropertyChanged
                // every time.
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
        /// <summary>
        /// Filled by reset with the product sum; nothing here recomputes it when ProductList later
        /// changes.
        /// </summary>
        private double _singlePrice;
        /// <summary>
        /// 物品单价
        /// </summary>
        public double SinglePrice
        {
            get { return _singlePrice; }
            set
            {
                if (_singlePrice != value)
                {
                    _singlePrice = value;
                    OnPropertyChanged("SinglePrice");
                }
            }
        }
        private string _userDese;
        /// <summary>
        /// 备注
        /// </summary>
        public string UserDese
        {
            get { return _userDese; }
            set
            {
                if (_userDese != value)
                {
                    _userDese = value;
                    OnPropertyChanged("UserDese");
                }
            }
        }

        /// <summary>
        /// 交易金额
        /// </summary>
        private double _tradeAmount;
        /// <summary>
        /// 交易金额
        /// </summary>
        public double TradeAmount
        {
            get { return _tradeAmount; }
            set
            {
                if (_tradeAmount != value)
                {
                    _tradeAmount = value;
                    OnPropertyChanged("TradeAmount");
                }
            }
        }



        #endregion

        private bool _isSubmitted;
        /// <summary>
        /// No member of this class changes it other than its own setter.
        /// </summary>
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    // HasErrorMessage has no setter and is computed from ErrorMessage, so its
                    // change is raised here for bindings to re-read it.
                    OnPropertyChanged("ErrorMessage");
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }
        public bool HasErrorMessage
        {
            // Whitespace-only messages count as no error.
            get { return !string.IsNullOrWhiteSpace(this.ErrorMessage); }
        }
        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                // Each entry is the indexer's message for one required field, so the resulting
                // text lists the failing ones.
                string[] properties = 
                {
                    this["Content"],
                    this["Content_cn"],
                    this["RecipientCountry"],
                    this["ZxType"],
                };
                // For example, a blank Content and a null ZxType give two NotNull messages joined
                // by a newline; with all four set, the result is empty.
                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Column names other than the four cases, including every other property, fall
                // through to an empty string, which means valid.
                switch (columnName)
                {
                    case "Content":
                        // Whitespace-only names count as missing, the same as null.
                        if (string.IsNullOrWhiteSpace(this.Content))
                        {
                            return Properties.Resources.NotNull;
                        }
                        break;
                    case "Content_cn":
                        if (string.IsNullOrWhiteSpace(this.Content_cn))
                        {
                            return Properties.Resources.NotNull;
                        }
                        break;
                    case "RecipientCountry":
                        // Null is the only failing case for the two object-valued fields; any
                        // assigned instance passes.
                        if (this.RecipientCountry == null)
                        {
                            return Properties.Resources.NotNull;
                        }
                        break;
                    case "ZxType":
                        if (this.ZxType == null)
                        {
                            return Properties.Resources.NotNull;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion

    }
}
