/*
 * Holds one marketplace order line as a bindable entity. Every settable field sits behind a
 * property whose setter compares the new value with the stored one and raises PropertyChanged only
 * on a real change, so bound views refresh without extra updates. Read-only properties build text
 * from stored fields: the SKU label, the order and product links, and the default trade name.
 * GetDeclareJson packs the declaration and inventory fields into one JSON string and SetDeclare
 * reads them back; DeclarePrice falls back to Price and DeclareWeight to 0.1 when unset or zero.
 * Copy and Clone move public settable properties by reflection, sharing references rather than
 * duplicating nested objects.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using System.ComponentModel.DataAnnotations;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// Entity for one order. The Display and Required attributes only attach metadata for whatever
    /// code reads them; nothing in this class enforces them, so a Required string can still hold
    /// null.
    /// </summary>
    [DisplayName("Wish订单")]
    public class WishOrder : INotifyPropertyChanged
    {
        /// <summary>
        /// Format template for the merchant-side order page; OrderUrl fills its {0} placeholder
        /// with OrderID.
        /// </summary>
        private string OrderDefaultUrl = "https://merchant.wish.com/transaction/{0}";
        /// <summary>
        /// Format template for the public product page; ProductUrl fills its {0} placeholder with
        /// ProductID.
        /// </summary>
        private string DefaultUrl = "https://wish.com/c/{0}";

        /// <summary>
        /// Starts every order with an empty receiver so Receiver is non-null on a fresh instance;
        /// Copy then replaces it with the source's Receiver reference, which may be null.
        /// </summary>
        public WishOrder()
        {
            this.Receiver = new WishReceiver();
        }

        #region NotifyProperty

        /// <summary>
        /// Backing delegate for PropertyChanged, kept as a field so the attribute can exclude it
        /// from serializers that honour it; the explicit add and remove accessors below combine
        /// handlers into it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged for one property name, and does nothing when no handler is
        /// attached. Every setter passes its own name as a string literal, so renaming a property
        /// means changing that string as well.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Display and Required here are metadata only; the setter below accepts null like any
        /// other string property.
        /// </summary>
        private string _orderID;
        [Display(Name = "OrderID")]
        [Required]
        public string OrderID
        {
            get { return this._orderID; }
            set
            {
                // Each setter in this class follows this pattern: assign and notify only when the
                // value differs, so assigning the same value again raises nothing.
                if (this._orderID != value)
                {
                    this._orderID = value;
                    this.OnPropertyChanged("OrderID");
                }
            }
        }

        private string _transactionID;
        [Display(Name = "TransactionID")]
        [Required]
        public string TransactionID
        {
            get { return this._transactionID; }
            set
            {
                if (this._transactionID != value)
                {
                    this._transactionID = value;
                    this.OnPropertyChanged("TransactionID");
                }
            }
        }

        private long _referencenNo;
        public long ReferencenNo
        {
            get { return this._referencenNo; }
            set
            {
                if (this._referencenNo != value)
                {
                    this._referencenNo = value;
                    this.OnPropertyChanged("ReferencenNo");
                }
            }
        }

        private bool is_wish_express = false;
        public bool IsWishExpress
        {
            get { return this.is_wish_express; }
            set
            {
                if (this.is_wish_express != value)
                {
                    this.is_wish_express = value;
                    this.OnPropertyChanged("IsWishExpress");
                }
            }
        }

        private bool _isCombinedOrder;
        public bool IsCombinedOrder
        {
            get { return this._isCombinedOrder; }
            set
            {
                if (this._isCombinedOrder != value)
                {
                    this._isCombinedOrder = value;
                    this.OnPropertyChanged("IsCombinedOrder");
                }
            }
        }

        private string _productID;
        [Display(Name = "ProductID")]
        [Required]
        public string ProductID
        {
            get { return this._productID; }
            set
            {
                if (this._productID != value)
                {
                    this._productID = value;
                    this.OnPropertyChanged("ProductID");
                }
            }
        }

        private string _variantID;
        [Display(Name = "VariantID")]
        [Required]
        public string VariantID
        {
            get { return this._variantID; }
            set
            {
                if (this._variantID != value)
                {
                    this._variantID = value;
                    this.OnPropertyChanged("VariantID");
                }
            }
        }

        private int _quantity;
        [Display(Name = "Quantity")]
        [Required]
        public int Quantity
        {
            get { return this._quantity; }
            set
            {
                if (this._quantity != value)
                {
                    this._quantity = value;
                    this.OnPropertyChanged("Quantity");
                }
            }
        }

        /// <summary>
        /// Exact floating-point comparison: 1.0 replaced by 1.0000001 counts as a change and
        /// notifies.
        /// </summary>
        private double weight;
        public double Weight
        {
            get { return weight; }
            set
            {
                if (this.weight != value)
                {
                    this.weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        private string _sKU;
        [Display(Name = "SKU")]
        [Required]
        public string SKU
        {
            get { return this._sKU; }
            set
            {
                if (this._sKU != value)
                {
                    this._sKU = value;
                    this.OnPropertyChanged("SKU");
                }
            }
        }

        private string _size;
        [Display(Name = "Size")]
        public string Size
        {
            get { return this._size; }
            set
            {
                if (this._size != value)
                {
                    this._size = value;
                    this.OnPropertyChanged("Size");
                }
            }
        }

        private string _color;
        [Display(Name = "Color")]
        public string Color
        {
            get { return this._color; }
            set
            {
                if (this._color != value)
                {
                    this._color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// Joins the Size and Color parts, each with its own label prefix. string.Join treats the
        /// null entry for a blank part as empty, so the separating space stays: Size "M" with a
        /// blank Color gives the size text plus a trailing space, and both blank give a single
        /// space. Because it is computed, it raises no PropertyChanged of its own when Size or
        /// Color changes.
        /// </summary>
        public string SkuDisplayText
        {
            get
            {
                return string.Join(" ", new string[]
                {
                    string.IsNullOrWhiteSpace(this.Size)?null:"尺寸 "+this.Size,
                    string.IsNullOrWhiteSpace(this.Color)?null:"颜色 "+this.Color
                });
            }
        }

        private WishOrderOnlineState _onlineState;
        [Display(Name = "在线状态")]
        [Required]
        public WishOrderOnlineState OnlineState
        {
            get { return this._onlineState; }
            set
            {
                if (this._onlineState != value)
                {
                    this._onlineState = value;
                    this.OnPropertyChanged("OnlineState");
                }
            }
        }

        private string _shippingProvider;
        [Display(Name = "物流服务商")]
        public string ShippingProvider
        {
            get { return this._shippingProvider; }
            set
            {
                if (this._shippingProvider != value)
                {
                    this._shippingProvider = value;
                    this.OnPropertyChanged("ShippingProvider");
                }
            }
        }

        private string _trackingNumber;
        [Display(Name = "追踪号")]
        public string TrackingNumber
        {
            get { return this._trackingNumber; }
            set
            {
                if (this._trackingNumber != value)
                {
                    this._trackingNumber = value;
                    this.OnPropertyChanged("TrackingNumber");
                }
            }
        }

        /// <summary>
        /// Null means no shipping date is recorded. The != comparison is lifted, so going from null
        /// to a date, or from a date back to null, counts as a change.
        /// </summary>
        private DateTime? _shippingDate;
        [Display(Name = "发货时间")]
        public DateTime? ShippingDate
        {
            get { return this._shippingDate; }
            set
            {
                if (this._shippingDate != value)
                {
                    this._shippingDate = value;
                    this.OnPropertyChanged("ShippingDate");
                }
            }
        }

        private string _shipNote;
        [Display(Name = "发货备注")]
        public string ShipNote
        {
            get { return this._shipNote; }
            set
            {
                if (this._shipNote != value)
                {
                    this._shipNote = value;
                    this.OnPropertyChanged("ShipNote");
                }
            }
        }

        private DateTime _lastUpdate;
        [Display(Name = "订单最后更新时间")]
        public DateTime LastUpdate
        {
            get { return this._lastUpdate; }
            set
            {
                if (this._lastUpdate != value)
                {
                    this._lastUpdate = value;
                    this.OnPropertyChanged("LastUpdate");
                }
            }
        }

        private double _orderTotal;
        [Display(Name = "订单价格（客户支付）")]
        public double OrderTotal
        {
            get { return this._orderTotal; }
            set
            {
                if (this._orderTotal != value)
                {
                    this._orderTotal = value;
                    this.OnPropertyChanged("OrderTotal");
                }
            }
        }

        private int _daysToFulfill;
        public int DaysToFulfill
        {
            get { return this._daysToFulfill; }
            set
            {
                if (this._daysToFulfill != value)
                {
                    this._daysToFulfill = value;
                    this.OnPropertyChanged("DaysToFulfill");
                }
            }
        }

        private double _price;
        [Display(Name = "订单价格（Wish结算）")]
        public double Price
        {
            get { return this._price; }
            set
            {
                if (this._price != value)
                {
                    this._price = value;
                    this.OnPropertyChanged("Price");
                }
            }
        }

        private double _cost;
        [Display(Name = "商品折扣")]
        public double Cost
        {
            get { return this._cost; }
            set
            {
                if (this._cost != value)
                {
                    this._cost = value;
                    this.OnPropertyChanged("Cost");
                }
            }
        }

        /// <summary>
        /// Null and 0 are distinct here: setting 0 over a null value notifies, and so does clearing
        /// 0 back to null.
        /// </summary>
        private double? _shipping;
        [Display(Name = "运费")]
        public double? Shipping
        {
            get { return this._shipping; }
            set
            {
                if (this._shipping != value)
                {
                    this._shipping = value;
                    this.OnPropertyChanged("Shipping");
                }
            }
        }

        private double? _shippingCost;
        [Display(Name = "运费折扣")]
        public double? ShippingCost
        {
            get { return this._shippingCost; }
            set
            {
                if (this._shippingCost != value)
                {
                    this._shippingCost = value;
                    this.OnPropertyChanged("ShippingCost");
                }
            }
        }

        private string _productName;
        [Display(Name = "产品名称")]
        public string ProductName
        {
            get { return this._productName; }
            set
            {
                if (this._productName != value)
                {
                    this._productName = value;
                    this.OnPropertyChanged("ProductName");
                }
            }
        }

        private string _productImageUrl;
        [Display(Name = "ProductImageUrl")]
        public string ProductImageUrl
        {
            get { return this._productImageUrl; }
            set
            {
                if (this._productImageUrl != value)
                {
                    this._productImageUrl = value;
                    this.OnPropertyChanged("ProductImageUrl");
                }
            }
        }

        private DateTime _orderTime;
        [Display(Name = "下单时间")]
        public DateTime OrderTime
        {
            get { return this._orderTime; }
            set
            {
                if (this._orderTime != value)
                {
                    this._orderTime = value;
                    this.OnPropertyChanged("OrderTime");
                }
            }
        }

        private string _shippingDetails;
        [Display(Name = "ShippingDetails")]
        public string ShippingDetails
        {
            get { return this._shippingDetails; }
            set
            {
                if (this._shippingDetails != value)
                {
                    this._shippingDetails = value;
                    this.OnPropertyChanged("ShippingDetails");
                }
            }
        }

        private string _refundedBy;
        [Display(Name = "RefundedBy")]
        public string RefundedBy
        {
            get { return this._refundedBy; }
            set
            {
                if (this._refundedBy != value)
                {
                    this._refundedBy = value;
                    this.OnPropertyChanged("RefundedBy");
                }
            }
        }

        private DateTime? _refundedTime;
        [Display(Name = "退款时间")]
        public DateTime? RefundedTime
        {
            get { return this._refundedTime; }
            set
            {
                if (this._refundedTime != value)
                {
                    this._refundedTime = value;
                    this.OnPropertyChanged("RefundedTime");
                }
            }
        }

        private bool _isFbw;
        [Display(Name = "IsFbw ")]
        public bool IsFbw
        {
            get { return this._isFbw; }
            set
            {
                if (this._isFbw != value)
                {
                    this._isFbw = value;
                    this.OnPropertyChanged("IsFbw");
                }
            }
        }

        private string _refundedReason;
        [Display(Name = "RefundedReason")]
        public string RefundedReason
        {
            get { return this._refundedReason; }
            set
            {
                if (this._refundedReason != value)
                {
                    this._refundedReason = value;
                    this.OnPropertyChanged("RefundedReason");
                }
            }
        }

        private WishOrderType _orderType;
        [Display(Name = "订单类型")]
        public WishOrderType OrderType
        {
            get { return this._orderType; }
            set
            {
                if (this._orderType != value)
                {
                    this._orderType = value;
                    this.OnPropertyChanged("OrderType");
                }
            }
        }

        /// <summary>
        /// Compared by reference: a new collection instance notifies even if it holds the same
        /// items, while the same instance assigned again never does.
        /// </summary>
        private ReadOnlyCollection<OrderFulfillmentRecord> _fulfillmentRecords;
        [Display(Name = "物流异常记录")]
        public ReadOnlyCollection<OrderFulfillmentRecord> FulfillmentRecords
        {
            get { return this._fulfillmentRecords; }
            set
            {
                if (this._fulfillmentRecords != value)
                {
                    this._fulfillmentRecords = value;
                    this.OnPropertyChanged("FulfillmentRecords");
                }
            }
        }

        /// <summary>
        /// Plain auto-properties: unlike the fields above, changes to these two raise no
        /// PropertyChanged.
        /// </summary>
        [Display(Name = "期望发货时间")]
        public DateTime? ExpectedShipTime { get; set; }

        [Display(Name = "期望签收时间")]
        public DateTime? ExpectedDeliveryTime { get; set; }

        /// <summary>
        /// Built on every read from OrderID; a null OrderID formats as an empty string, so the
        /// template is returned with nothing in place of {0}.
        /// </summary>
        public string OrderUrl
        {
            get
            {
                return string.Format(this.OrderDefaultUrl, this.OrderID);
            }
        }

        /// <summary>
        /// Built like OrderUrl but from ProductID; neither link raises PropertyChanged when its
        /// source ID changes.
        /// </summary>
        public string ProductUrl
        {
            get
            {
                return string.Format(this.DefaultUrl, this.ProductID);
            }
        }


        private bool _advancedLogistics;
        [Display(Name = "AdvancedLogistics")]
        public bool AdvancedLogistics
        {
            get { return this._advancedLogistics; }
            set
            {
                if (this._advancedLogistics != value)
                {
                    this._advancedLogistics = value;
                    this.OnPropertyChanged("AdvancedLogistics");
                }
            }
        }

        private bool _isFbs;
        [Display(Name = "是否使用自发货")]
        public bool IsFbs
        {
            get { return this._isFbs; }
            set
            {
                if (this._isFbs != value)
                {
                    this._isFbs = value;
                    this.OnPropertyChanged("IsFbs");
                }
            }
        }

        private bool _premiumcarrierupgraded;
        [Display(Name = "PremiumcarrierUpgraded")]
        public bool PremiumcarrierUpgraded
        {
            get { return this._premiumcarrierupgraded; }
            set
            {
                if (this._premiumcarrierupgraded != value)
                {
                    this._premiumcarrierupgraded = value;
                    this.OnPropertyChanged("PremiumcarrierUpgraded");
                }
            }
        }

        private bool _trackingConfirmed;
        [Display(Name = "标记单号是否验证正确")]
        public bool TrackingConfirmed
        {
            get { return this._trackingConfirmed; }
            set
            {
                if (this._trackingConfirmed != value)
                {
                    this._trackingConfirmed = value;
                    this.OnPropertyChanged("TrackingConfirmed");
                }
            }
        }

        private DateTime? _trackingConfirmedDate;
        [Display(Name = "单号验证的时间")]
        public DateTime? TrackingConfirmedDate
        {
            get { return this._trackingConfirmedDate; }
            set
            {
                if (this._trackingConfirmedDate != value)
                {
                    this._trackingConfirmedDate = value;
                    this.OnPropertyChanged("TrackingConfirmedDate");
                }
            }
        }

        private bool _confirmedDelivery;
        [Display(Name = "标记物流服务商是否提供签收数据")]
        public bool ConfirmedDelivery
        {
            get { return this._confirmedDelivery; }
            set
            {
                if (this._confirmedDelivery != value)
                {
                    this._confirmedDelivery = value;
                    this.OnPropertyChanged("ConfirmedDelivery");
                }
            }
        }

        private DateTime? _dateShippingCarrierConfirmedDelivery;
        [Display(Name = "是物流服务商确认到签收货的时间")]
        public DateTime? DateShippingCarrierConfirmedDelivery
        {
            get { return this._dateShippingCarrierConfirmedDelivery; }
            set
            {
                if (this._dateShippingCarrierConfirmedDelivery != value)
                {
                    this._dateShippingCarrierConfirmedDelivery = value;
                    this.OnPropertyChanged("DateShippingCarrierConfirmedDelivery");
                }
            }
        }

        private WishReceiver _receiver;
        [Display(Name = "收件人信息")]
        public WishReceiver Receiver
        {
            get { return this._receiver; }
            set
            {
                // Casting both sides to object forces a reference comparison, bypassing any ==
                // overload on WishReceiver. A different receiver with equal contents still
                // notifies.
                if ((object)this._receiver != (object)value)
                {
                    this._receiver = value;
                    this.OnPropertyChanged("Receiver");
                }
            }
        }

        private string _shippingError;
        [Display(Name = "物流方式操作失败信息")]
        public string ShippingError
        {
            get { return this._shippingError; }
            set
            {
                if (this._shippingError != value)
                {
                    this._shippingError = value;
                    this.OnPropertyChanged("ShippingError");
                }
            }
        }

        private WishShippingStatus _shippingStatus;
        [Display(Name = "物流状态")]
        public WishShippingStatus ShippingStatus
        {
            get { return this._shippingStatus; }
            set
            {
                if (this._shippingStatus != value)
                {
                    this._shippingStatus = value;
                    this.OnPropertyChanged("ShippingStatus");
                }
            }
        }

        private string _buyerID;
        [Display(Name = "BuyerID")]
        public string BuyerID
        {
            get { return this._buyerID; }
            set
            {
                if (this._buyerID != value)
                {
                    this._buyerID = value;
                    this.OnPropertyChanged("BuyerID");
                }
            }
        }
        #region Declare

        private string _declareTradeName;
        [Display(Name = "声明品名")]
        public string DeclareTradeName
        {
            get { return this._declareTradeName; }
            set
            {
                if (this._declareTradeName != value)
                {
                    this._declareTradeName = value;
                    this.OnPropertyChanged("DeclareTradeName");
                }
            }
        }

        private string _declareTradeNameCN;
        [Display(Name = "声明名称(中文)")]
        public string DeclareTradeNameCN
        {
            get { return this._declareTradeNameCN; }
            set
            {
                if (this._declareTradeNameCN != value)
                {
                    this._declareTradeNameCN = value;
                    this.OnPropertyChanged("DeclareTradeNameCN");
                }
            }
        }

        private string _declareRemark;
        [Display(Name = "声明备注")]
        public string DeclareRemark
        {
            get { return this._declareRemark; }
            set
            {
                if (this._declareRemark != value)
                {
                    this._declareRemark = value;
                    this.OnPropertyChanged("DeclareRemark");
                }
            }
        }

        /// <summary>
        /// Falls back to Price: while no declared price is stored, the getter returns the current
        /// Price, so reads never give null. Setting null clears the stored value, and reads follow
        /// Price again.
        /// </summary>
        private double? _declarePrice;
        [Display(Name = "产品申报价")]
        public double? DeclarePrice
        {
            get
            {
                return this._declarePrice ?? this.Price;
            }
            set
            {
                // The check is against the stored field, not the getter. While nothing is stored,
                // setting a value equal to Price still counts as a change and notifies.
                if (this._declarePrice != value)
                {
                    this._declarePrice = value;
                    // Zero is replaced by the Price held at the moment of the call. With Price
                    // 12.5, setting 0 stores 12.5, and a later change to Price does not update it.
                    if (value == 0) this._declarePrice = this.Price;
                    this.OnPropertyChanged("DeclarePrice");
                }
            }
        }

        /// <summary>
        /// No fallback, unlike DeclarePrice and DeclareWeight: an unset cost reads as null.
        /// </summary>
        private double? _declareCost;
        [Display(Name = "成本")]
        public double? DeclareCost
        {
            get
            {
                return this._declareCost;
            }
            set
            {
                if (this._declareCost != value)
                {
                    this._declareCost = value;
                    this.OnPropertyChanged("DeclareCost");
                }
            }
        }

        /// <summary>
        /// Reads 0.1 when nothing is stored, so callers always get a weight.
        /// </summary>
        private double? _declareWeight;
        [Display(Name = "声明重量（千克）")]
        public double? DeclareWeight
        {
            get
            {
                return this._declareWeight ?? 0.1;
            }
            set
            {
                if (this._declareWeight != value)
                {
                    this._declareWeight = value;
                    // Zero becomes 0.1, the same as the getter's null default. The comparison
                    // above uses the raw argument, so setting 0 while 0.1 is already stored still
                    // raises PropertyChanged even though the stored value ends the same.
                    if (value == 0) this._declareWeight = 0.1;
                    this.OnPropertyChanged("DeclareWeight");
                }
            }
        }
        private string _currencyCode;
        [Display(Name = "币种代码")]
        public string CurrencyCode
        {
            get { return this._currencyCode; }
            set
            {
                if (this._currencyCode != value)
                {
                    this._currencyCode = value;
                    this.OnPropertyChanged("CurrencyCode");
                }
            }
        }
        #endregion

        #region Inventory2
        /// <summary>
        /// Inventory fields are plain auto-properties with no change notification; they travel with
        /// the declaration fields through GetDeclareJson and SetDeclare.
        /// </summary>
        public int DeclareNumber { get; set; }
        public string InventoryName { get; set; }
        public string InventoryRemark { get; set; }
        public string InventoryPositions { get; set; }
        public string InventoryProperties { get; set; }
        /// <summary>
        /// Serializes the declaration and inventory fields as one JSON object keyed by property
        /// name, the same keys SetDeclare reads. Values pass through the getters, so an unset
        /// DeclarePrice is written as the current Price and an unset DeclareWeight as 0.1. For
        /// example, Price 8 with nothing declared writes DeclarePrice 8 and DeclareWeight 0.1.
        /// </summary>
        public string GetDeclareJson()
        {
            var v = new
            {
                DeclareCost,
                DeclarePrice,
                DeclareTradeName,
                DeclareTradeNameCN,
                DeclareRemark,
                DeclareWeight,
                DeclareNumber,
                InventoryName,
                InventoryRemark,
                InventoryPositions,
                InventoryProperties,
            };
            return JsonConvert.SerializeObject(v);
        }
        public void SetDeclare(string str)
        {
            // Blank input returns early and leaves every field as it was, instead of clearing
            // them.
            if (string.IsNullOrWhiteSpace(str)) return;
            var jo = JsonConvert.DeserializeObject<JObject>(str);

            // A key absent from the object yields the type's default. Missing fields are therefore
            // cleared rather than kept: a missing DeclareWeight stores null and then reads as 0.1.
            this.DeclareWeight = jo.Value<double?>("DeclareWeight");
            this.DeclareTradeNameCN = jo.Value<string>("DeclareTradeNameCN");
            this.DeclareTradeName = jo.Value<string>("DeclareTradeName");
            // Goes through the setter, so a stored 0 becomes the current Price. Price has to be
            // filled before this call for that mapping to use the right value.
            this.DeclarePrice = jo.Value<double?>("DeclarePrice");
            this.DeclareCost = jo.Value<double?>("DeclareCost");
            this.DeclareRemark = jo.Value<string>("DeclareRemark");

            // Read as int, so an absent DeclareNumber resets it to 0.
            this.DeclareNumber = jo.Value<int>("DeclareNumber");
            this.InventoryName = jo.Value<string>("InventoryName");
            this.InventoryRemark = jo.Value<string>("InventoryRemark");
            this.InventoryPositions = jo.Value<string>("InventoryPositions");
            this.InventoryProperties = jo.Value<string>("InventoryProperties");
        }
        #endregion

        /// <summary>
        /// 浅克隆
        /// </summary>
        /// <returns></returns>
        public WishOrder Copy()
        {
            // Copies by reflection every public property with a public setter; the setter check
            // skips read-only ones such as OrderUrl and SkuDisplayText. References are assigned as
            // they are, so Receiver and FulfillmentRecords end up shared by both orders. Values
            // pass through the getters and setters, so an unset DeclarePrice arrives as the
            // source's Price and an unset DeclareWeight as 0.1. PropertyChanged handlers are not
            // carried over because the event is not a property.
            WishOrder newObj = new WishOrder();
            Type oldType = this.GetType();
            Type newType = newObj.GetType();
            foreach (PropertyInfo oldProperty in oldType.GetProperties())
            {
                // The source's runtime type can be a subclass while the new object is a plain
                // WishOrder. A property found on the source may then be missing on the target, and
                // the null check skips it.
                PropertyInfo newProperty = newType.GetProperty(oldProperty.Name);
                if (newProperty != null && newProperty.GetSetMethod() != null)
                {
                    newProperty.SetValue(newObj, oldProperty.GetValue(this, null), null);
                }
            }
            return newObj;
        }

        /// <summary>
        /// Same reflection copy as Copy, but into an existing target. The target keeps its own
        /// PropertyChanged handlers, and each property that actually changes raises a notification
        /// on it. Both arguments must be non-null, since GetType is called on each directly.
        /// </summary>
        public static void Clone(WishOrder source, WishOrder target)
        {
            PropertyInfo[] sourcePropertys = source.GetType().GetProperties();
            Type targetType = target.GetType();
            foreach (PropertyInfo sourceProperty in sourcePropertys)
            {
                PropertyInfo targetProperty = targetType.GetProperty(sourceProperty.Name);
                if (targetProperty != null && targetProperty.GetSetMethod() != null)
                {
                    targetProperty.SetValue(target, sourceProperty.GetValue(source, null), null);
                }
            }
        }

        /// <summary>
        /// 获取默认货品名（截取到第一个空格处的字符）
        /// </summary>
        /// <returns></returns>
        public string GetDefaultTradeName()
        {
            // Returns the text before the first space of ProductName. "Summer Dress Red" gives
            // "Summer", a name without spaces is returned whole, and a blank name gives an empty
            // string. A name that starts with a space gives an empty string, because the index
            // found is 0.
            if (string.IsNullOrWhiteSpace(this.ProductName))
                return string.Empty;
            var index = this.ProductName.IndexOf(' ');
            if (index != -1)
            {
                return this.ProductName.Substring(0, index);
            }
            return this.ProductName;
        }
    }
}
