/*
 * Holds one product line of a logistics order for customs declaration: names, SKU, quantity, unit
 * price, declared value and weight, HS code and battery type. Each settable property except
 * ProductId raises PropertyChanged, and only when the value actually changes, so a bound view
 * refreshes only on real edits. The string indexer and Error report validation messages through
 * IDataErrorInfo, and Error gathers the indexer's per-property results. Clone builds a fresh
 * instance through the same constructor and setters, so the copy starts with no event subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 需申报的类
    /// </summary>
    public partial class LogisticsOrderProduct : INotifyPropertyChanged, ICloneable, IDataErrorInfo
    {
        /// <summary>
        /// The event uses explicit accessors over this field so that [NonSerialized] can be put on
        /// the delegate. Serializing a product then does not try to carry its subscribers along.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Each backing field below is read and written only through its property, which compares
        /// old and new values before raising PropertyChanged.
        /// </summary>
        private string _subject;
        private string _imageUri;
        private string _tradeNameEn;
        private string _tradeNameCn;
        private string _skuCode;
        private string _skuProperties;
        private int _quantity;
        private string _taxationId;
        private string _unit;
        private decimal _unitPrice;
        private decimal _declareValue;
        private decimal _declareWeight;
        private string _hsCode;
        private string _remark;
        private BatteryIncludeType _batteryIncludeType;

        /// <summary>
        /// 初始化 JSON.GTA.Logistics.LogisticsOrderProduct 类新实例
        /// </summary>
        public LogisticsOrderProduct(string productId, string orderId)
        {
            // A null, empty or non-numeric productId gives ProductId 0 rather than an exception;
            // for example "12a" becomes 0 and "1024" becomes 1024.
            long id;
            ProductId = long.TryParse(productId, out id) ? id : 0;
            OrderId = orderId;
            // Setting this through the property raises PropertyChanged, but no handler can be
            // attached yet inside the constructor, so nobody receives it.
            BatteryIncludeType = BatteryIncludeType.Exclusive;
        }

        /// <summary>
        /// 在更改属性值时发生
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adding and removing go straight to the private delegate, which OnPropertyChanged
            // reads when it raises the event.
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// 当属性值更改时发生
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            var handle = this._propertyChanged;
            if (handle != null)
            {
                handle(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取产品Id
        /// </summary>
        public long ProductId { get; set; }

        /// <summary>
        /// 获取或设置订单Id
        /// </summary>
        public string OrderId { get; private set; }

        /// <summary>
        /// 获取或设置描述
        /// </summary>
        public string Subject
        {
            get { return this._subject; }
            set
            {
                // String != compares by value, so assigning an equal string raises no event; the
                // same guard is used by every setter below.
                if (this._subject != value)
                {
                    this._subject = value;
                    this.OnPropertyChanged("Subject");
                }
            }
        }

        /// <summary>
        /// 获取或设置图片Uri
        /// </summary>
        public string ImageUri
        {
            get { return this._imageUri; }
            set
            {
                if (this._imageUri != value)
                {
                    this._imageUri = value;
                    this.OnPropertyChanged("ImageUri");
                }
            }
        }

        /// <summary>
        /// 获取或设置英文品名
        /// </summary>
        public string TradeNameEn
        {
            get { return this._tradeNameEn; }
            set
            {
                if (this._tradeNameEn != value)
                {
                    this._tradeNameEn = value;
                    this.OnPropertyChanged("TradeNameEn");
                }
            }
        }

        /// <summary>
        /// 获取或设置中文品名
        /// </summary>
        public string TradeNameCn
        {
            get { return this._tradeNameCn; }
            set
            {
                if (this._tradeNameCn != value)
                {
                    this._tradeNameCn = value;
                    this.OnPropertyChanged("TradeNameCn");
                }
            }
        }

        /// <summary>
        /// 获取或设置SKU编码
        /// </summary>
        public string SkuCode
        {
            get { return this._skuCode; }
            set
            {
                if (this._skuCode != value)
                {
                    this._skuCode = value;
                    this.OnPropertyChanged("SkuCode");
                }
            }
        }

        /// <summary>
        /// 获取或设置SKU属性
        /// </summary>
        public string SkuProperties
        {
            get { return this._skuProperties; }
            set
            {
                if (this._skuProperties != value)
                {
                    this._skuProperties = value;
                    this.OnPropertyChanged("SkuProperties");
                }
            }
        }

        /// <summary>
        /// 获取或设置数量
        /// </summary>
        public int Quantity
        {
            get { return this._quantity; }
            set
            {
                // Quantity is a plain int and is not range-checked, so zero or negative counts are
                // stored and reported like any other value.
                if (this._quantity != value)
                {
                    this._quantity = value;
                    this.OnPropertyChanged("Quantity");
                }
            }
        }

        /// <summary>
        /// 获取或设置类型Id
        /// </summary>
        public string TaxationId
        {
            get { return this._taxationId; }
            set
            {
                if (this._taxationId != value)
                {
                    this._taxationId = value;
                    this.OnPropertyChanged("TaxationId");
                }
            }
        }

        /// <summary>
        /// 计价单位
        /// </summary>
        public string Unit
        {
            get { return this._unit; }
            set
            {
                if (this._unit != value)
                {
                    this._unit = value;
                    this.OnPropertyChanged("Unit");
                }
            }
        }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice
        {
            get { return this._unitPrice; }
            set
            {
                if (this._unitPrice != value)
                {
                    this._unitPrice = value;
                    this.OnPropertyChanged("UnitPrice");
                }
            }
        }

        /// <summary>
        /// 货物的报关价值
        /// </summary>
        public decimal DeclareValue
        {
            get { return this._declareValue; }
            set
            {
                if (this._declareValue != value)
                {
                    this._declareValue = value;
                    this.OnPropertyChanged("DeclareValue");
                }
            }
        }

        /// <summary>
        /// 申报重量
        /// </summary>
        public decimal DeclareWeight
        {
            get { return this._declareWeight; }
            set
            {
                if (this._declareWeight != value)
                {
                    this._declareWeight = value;
                    this.OnPropertyChanged("DeclareWeight");
                }
            }
        }

        /// <summary>
        /// 海关编码
        /// </summary>
        public string HSCode
        {
            get { return this._hsCode; }
            set
            {
                if (this._hsCode != value)
                {
                    this._hsCode = value;
                    this.OnPropertyChanged("HSCode");
                }
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return this._remark; }
            set
            {
                if (this._remark != value)
                {
                    this._remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// 是否带电搭配
        /// </summary>
        public BatteryIncludeType BatteryIncludeType
        {
            get { return this._batteryIncludeType; }
            set
            {
                if (this._batteryIncludeType != value)
                {
                    this._batteryIncludeType = value;
                    this.OnPropertyChanged("BatteryIncludeType");
                }
            }
        }

        /// <summary>
        /// 获取此对象的错误消息
        /// </summary>
        public string Error
        {
            get
            {
                // Asks the indexer for four names and joins the non-blank messages with ";". With
                // both names blank the result is "英文品名不能为空;中文品名不能为空", and with none failing it is
                // an empty string. Only TradeNameEn and TradeNameCn have rules in the indexer, so
                // "Distribution" and "HSCode" contribute nothing.
                var errors = new[] { this["TradeNameEn"], this["TradeNameCn"], this["Distribution"], this["HSCode"] };
                return string.Join(";", errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 返回指定属性的错误消息
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // The column name is matched case-sensitively against property names; a name with
                // no case here falls through to the empty string, which IDataErrorInfo treats as
                // valid.
                switch (columnName)
                {
                    case "TradeNameEn":
                        // IsNullOrWhiteSpace makes null, "" and "   " all count as a missing name.
                        if (string.IsNullOrWhiteSpace(TradeNameEn)) return "英文品名不能为空";
                        break;
                    case "TradeNameCn":
                        if (string.IsNullOrWhiteSpace(TradeNameCn)) return "中文品名不能为空";
                        break;
                }

                // An empty string, not null, is the "no error" result, and Error's Where filter
                // relies on that.
                return string.Empty;
            }
        }

        /// <summary>
        /// 创建此类的拷贝
        /// </summary>
        public object Clone()
        {
            // ProductId and OrderId are passed to the constructor because OrderId has a private
            // setter; the other values are copied through their public setters. String values are
            // shared references, which is harmless because strings are immutable.
            return new LogisticsOrderProduct(ProductId, OrderId)
            {
                DeclareValue = DeclareValue,
                DeclareWeight = DeclareWeight,
                ImageUri = ImageUri,
                Quantity = Quantity,
                Remark = Remark,
                SkuCode = SkuCode,
                SkuProperties = SkuProperties,
                Subject = Subject,
                TradeNameCn = TradeNameCn,
                TradeNameEn = TradeNameEn,
                Unit = Unit,
                UnitPrice = UnitPrice,
                HSCode = HSCode,
                BatteryIncludeType = BatteryIncludeType
            };
        }
    }
}
