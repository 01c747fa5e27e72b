/*
 * Holds one product row of a shipping form as change-notifying properties that a view can bind to.
 * The constructor copies a LogisticsProduct2 into these properties and uses 0 where the declared
 * weight or value is missing. HaikwanCode is left unset. Validation goes through the
 * IDataErrorInfo indexer, and Error joins the messages for the English name, Chinese name,
 * quantity, unit price and item code with newlines.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics.WishMail
{
    public class WishMailOrderProduct:   INotifyPropertyChanged,IDataErrorInfo
    {
        /// <summary>
        /// Every property is set through its setter, but no handler can be subscribed yet, so these
        /// assignments notify no one.
        /// </summary>
        public WishMailOrderProduct(LogisticsProduct2 logisticsProduct)
        {
            this.OrderId = logisticsProduct.OrderId;
            this.ProductID = logisticsProduct.ProductId;
            this.ProductName = logisticsProduct.Title;
            this.PkgCnName = logisticsProduct.TradeNameCn;
            this.PkgEnName = logisticsProduct.TradeNameEn;
            this.Num = logisticsProduct.Quantity;
            this.ItemCode = logisticsProduct.SkuCode;
            this.Distribution = logisticsProduct.SkuProperties;
            // Weight is never left null from here: a missing declared weight becomes 0, and no
            // rule checks it afterwards.
            this.Weight = logisticsProduct.DeclareWeight.HasValue ? logisticsProduct.DeclareWeight : 0;
            this.ProductUrl = logisticsProduct.ProductUrl;
            this.ProductImage = logisticsProduct.ImageUri;
            // A missing declared value gives a UnitPrice of 0, which the UnitPrice rule then
            // rejects, so such a row fails validation until a price is entered.
            if (logisticsProduct.DeclareValue.HasValue)
            {
                this.UnitPrice = logisticsProduct.DeclareValue.Value;
            }
            else
            {
                this.UnitPrice = 0;
            }
        }

        /// <summary>
        /// A private auto-property, not a plain field, serves as the backing store for OrderId.
        /// </summary>
        private string _orderId {get;set;}
        public string   OrderId
        {
            get
            {
                return _orderId;
            }
            set
            {
                if (_orderId != value)
                {
                    _orderId = value;
                    OnPropertyChanged("OrderId");
                }
            }
        }
        private string  _distribution;
        public string Distribution//分销属性
        {
            get
            {
                return _distribution;
            }
            set
            {
                if (_distribution != value)
                {
                    _distribution = value;
                    OnPropertyChanged("Distribution");
                }
            }
        }
        private double? _weight;
        public double? Weight//重量
        {
            get
            {
                return _weight;
            }
            set
            {
                // The lifted != on double? treats null and any number as different, so a change
                // from null to 0 still raises a notification.
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
        private string _productID;
        public string ProductID//产品编号
        {
            get
            {
                return _productID;
            }
            set
            {
                if (_productID != value)
                {
                    _productID = value;
                    OnPropertyChanged("ProductID");
                }
            }
        }
        private string _productName;
        public string ProductName//产品名
        {
            get
            {
                return _productName;
            }
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    OnPropertyChanged("ProductName");
                }
            }
        }
        
        private string _productUrl;
        public string ProductUrl//产品网页地址
        {
            get
            {
                return _productUrl;
            }
            set
            {
                if (_productUrl != value)
                {
                    _productUrl = value;
                    OnPropertyChanged("ProductUrl");
                }
            }
        }
        private string _productImage;
        public string ProductImage//产品图片地址
        {
            get
            {
                return _productImage;
            }
            set
            {
                if (_productImage != value)
                {
                    _productImage = value;
                    OnPropertyChanged("ProductImage");
                }
            }
        }
        private string _itemCode;
        public string ItemCode //商户商品编码
        {
            get
            {
                return _itemCode;
            }
            set
            {
                if (_itemCode != value)
                {
                    _itemCode = value;
                    OnPropertyChanged("ItemCode");
                }
            }
        }
        /// <summary>
        /// Kept out of binary serialization. The event accessors below add handlers to this field
        /// and remove them from it.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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
        /// Reads the delegate into a local before the null check, so a handler removed in between
        /// cannot cause a call on null.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = _propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _pkgEnName;
        public string PkgEnName
        {
            get
            {
                return _pkgEnName;
            }
            set
            {
                if (_pkgEnName != value)
                {
                    _pkgEnName = value;
                    OnPropertyChanged("PkgEnName");
                }
            }
        }
        private string _pkgCnName;
        public string PkgCnName
        {
            get
            {
                return _pkgCnName;
            }
            set
            {
                if (_pkgCnName != value)
                {
                    _pkgCnName = value;
                    OnPropertyChanged("PkgCnName");
                }
            }
        }
        private int _num;
        public int Num
        {
            get
            {
                return _num;
            }
            set
            {
                if (_num != value)
                {
                    _num = value;
                    OnPropertyChanged("Num");
                }
            }
        }
        private double  unitPrice;
        public double UnitPrice
        {
            get
            {
                return unitPrice;
            }
            set
            {
                if (unitPrice != value)
                {
                    unitPrice = value;
                    OnPropertyChanged("UnitPrice");
                }
            }
        }
        private string _haikwanCode;
        public string HaikwanCode                             //海关编码
        {
            get
            {
                return _haikwanCode;
            }
            set
            {
                if (_haikwanCode != value)
                {
                    _haikwanCode = value;
                    OnPropertyChanged("HaikwanCode");
                }
            }
        }
        public string Error
        {
            get
            {
                // Runs five checks in a fixed order and joins only the non-blank messages. For
                // example, a blank ItemCode with a zero Num gives two lines. Weight, HaikwanCode,
                // the URLs and the IDs have no rule.
                string[] error = new string[] { this["PkgEnName"], this["PkgCnName"], this["Num"], this["UnitPrice"], this["ItemCode"] };

                return String.Join(Environment.NewLine, error.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                // Returns the first failed check's message for a column. It returns an empty
                // string when the column passes or has no case.
                switch (columnName)
                {

                    case "PkgEnName":
                        if (string.IsNullOrWhiteSpace(PkgEnName)) return "英文品名不能为空";
                        break;

                    case "PkgCnName":
                        if (string.IsNullOrWhiteSpace(PkgCnName)) return "中文品名不能为空";
                        break;

                    case "Num":
                        // Accepts 1 through 999999; for example, both 0 and 1000000 fail.
                        if (Num <= 0 || Num >= 1000000) return "数量必须大于0并且小于1000000";
                        break;

                    case "UnitPrice":
                        // Any price of zero or below fails, including the 0 that the constructor
                        // sets when there is no declared value.
                        if (UnitPrice <= 0) return "单价必须大于零";
                        break;

                    case "ItemCode":
                        // Whitespace-only codes count as blank, the same as null.
                        if (string.IsNullOrWhiteSpace(ItemCode)) return "商家编码不能为空!";
                        break;
                }
                return string.Empty;
            }
        }
    }
}
