/*
 * Holds one line of an eBay order: listing, price, payment, refund, shipping and
 * customs-declaration data, plus the order that owns it. Most settable properties write a private
 * field and raise PropertyChanged only when the new value differs, so a bound view refreshes only
 * on real changes. TotalPrice is derived from CurrentPrice and QuantityPurchased, and the setters
 * of both inputs also announce TotalPrice. The declaration values can be saved to and restored
 * from a JSON string with GetDeclareJson and SetDeclare. Clone copies a small subset of pricing
 * fields from one item to another.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayItem : INotifyPropertyChanged
    {
        private double _buyerGuaranteePrice;
        private string loadRemark;
        private string _buyerEmail;
        private EbayPaidStatusCodeType _buyerPaidStatus;
        private double _finalValueFee;
        private DateTime? _invoiceSentTime;
        private string _orderLineItemID;
        private string _payPalEmailAddress;
        private int _quantityPurchased;
        private double _refundAmount;
        private EbayPaymentTransactionStatusCodeType _refundStatus;
        private EbayPaidStatusCodeType _sellerPaidStatus;
        private string _shippingServiceSelected;
        private EbayBuyerPaymentMethodCodeType _paymentMethodUsed;
        private double _taxes;
        private double _totalPrice;
        private double _transactionPrice;
        private DateTime? _paidTime;
        private EbayTransactionPlatformCodeType _platform;
        private string _campaignDisplayName;
        private double _itemDiscountAmount;
        private double _chippingDiscountAmount;
        private EbaySiteCodeType _transactionSiteID;
        private string _itemID;
        private string _title;
        private string _iSBN;
        private string _pictureURL;
        private double _currentPrice;
        private double _buyItNowPrice;
        private double _startPrice;
        private bool _autoPay;
        private EbayCurrencyCodeType _currency;
        /// <summary>
        /// Backing field for AvailableQuantity; the property uses it under this name.
        /// </summary>
        private Int32 _qvailableQuantity;
        private EbayItemAttr[] _variation;
        private String _sKU;
        private double _weight;
        private string _weightUnit;
        private double _shippingServiceCost;
        private EbayPackage _package;
        private string _specification;
        private EbayCountryCodeType _country;
        private Int32 _sellingManagerSalesRecordNumber;
        private string _transactionID;
        private Int32 _lotSize;
        private string _categoryName;
        private string _categoryNameCN;
        private EbaySiteCodeType _site;
        /// <summary>
        /// Template for Uri; the {0} slot is filled with ItemID when Uri is read.
        /// </summary>
        private const string DefaultUri = @"http://www.ebay.com/itm/{0}";
        private String _viewItemURL;
        /// <summary>
        /// 创建订单明细。
        /// </summary>
        public EbayItem(EbayOrder order)
        {
            // This is the only constructor, so every item is created with an owning order.
            // OwnerOrder has a private setter, so that reference cannot change after construction.
            // A null order is stored as given, because nothing here checks it.
            OwnerOrder = order;
        }
        /// <summary>
        /// This is a plain auto-property that raises no change notification. No code here keeps it
        /// in step with OwnerOrder.
        /// </summary>
        public string OrderID { get; set; }



        /// <summary>
        /// 买家担保价格
        /// </summary>
        public double BuyerGuaranteePrice
        {
            get { return _buyerGuaranteePrice; }
            set
            {
                // The value is compared before it is assigned, so setting the same value again
                // raises no event. Every notifying setter in this class follows this pattern.
                if (_buyerGuaranteePrice != value)
                {
                    _buyerGuaranteePrice = value;
                    OnPropertyChanged("BuyerGuaranteePrice");
                }
            }
        }

        public string LoadRemark
        {
            get { return loadRemark; }
            // Unlike most properties here, this setter raises no PropertyChanged, so a bound view
            // is not told when the remark changes.
            set { loadRemark = value; }
        }

        /// <summary>
        /// 买家邮箱
        /// </summary>
        public string BuyerEmail
        {
            get { return _buyerEmail; }
            set
            {
                if (_buyerEmail != value)
                {
                    _buyerEmail = value;
                    OnPropertyChanged("BuyerEmail");
                }
            }
        }

        /// <summary>
        /// 买家付款状态
        /// </summary>
        public EbayPaidStatusCodeType BuyerPaidStatus
        {
            get { return _buyerPaidStatus; }
            set
            {
                if (_buyerPaidStatus != value)
                {
                    _buyerPaidStatus = value;
                    OnPropertyChanged("BuyerPaidStatus");
                }
            }
        }




        /// <summary>
        /// ebay 收取的费用
        /// </summary>
        public double FinalValueFee
        {
            get { return _finalValueFee; }
            set
            {
                if (_finalValueFee != value)
                {
                    _finalValueFee = value;
                    OnPropertyChanged("FinalValueFee");
                }
            }
        }


        public DateTime? InvoiceSentTime
        {
            get { return _invoiceSentTime; }
            set
            {
                // Nullable DateTime comparison is lifted: null against null counts as equal and
                // stays silent, while null against a value counts as a change.
                if (_invoiceSentTime != value)
                {
                    _invoiceSentTime = value;
                    OnPropertyChanged("InvoiceSentTime");
                }
            }
        }


        /// <summary>
        /// 订单明细编号
        /// </summary>
        public string OrderLineItemID
        {
            get { return _orderLineItemID; }
            set
            {
                if (_orderLineItemID != value)
                {
                    _orderLineItemID = value;
                    OnPropertyChanged("OrderLineItemID");
                }
            }
        }



        /// <summary>
        /// PayPal 帐号
        /// </summary>
        public string PayPalEmailAddress
        {
            get { return _payPalEmailAddress; }
            set
            {
                if (_payPalEmailAddress != value)
                {
                    _payPalEmailAddress = value;
                    OnPropertyChanged("PayPalEmailAddress");
                }
            }
        }

        /// <summary>
        /// 购买数量
        /// </summary>
        public Int32 QuantityPurchased
        {
            get { return _quantityPurchased; }
            set
            {
                if (_quantityPurchased != value)
                {
                    _quantityPurchased = value;
                    OnPropertyChanged("QuantityPurchased");
                    // TotalPrice is computed from this quantity, so listeners bound to the total
                    // are told to re-read it as well.
                    OnPropertyChanged("TotalPrice");
                }
            }
        }

        /// <summary>
        /// 退款金额
        /// </summary>
        public double RefundAmount
        {
            get { return _refundAmount; }
            set
            {
                if (_refundAmount != value)
                {
                    _refundAmount = value;
                    OnPropertyChanged("RefundAmount");
                }
            }
        }

        /// <summary>
        /// 退款状态
        /// </summary>
        public EbayPaymentTransactionStatusCodeType RefundStatus
        {
            get { return _refundStatus; }
            set
            {
                if (_refundStatus != value)
                {
                    _refundStatus = value;
                    OnPropertyChanged("RefundStatus");
                }
            }
        }

        /// <summary>
        /// 卖家付款状态
        /// </summary>
        public EbayPaidStatusCodeType SellerPaidStatus
        {
            get { return _sellerPaidStatus; }
            set
            {
                if (_sellerPaidStatus != value)
                {
                    _sellerPaidStatus = value;
                    OnPropertyChanged("SellerPaidStatus");
                }
            }
        }


        /// <summary>
        /// 配送服务
        /// </summary>
        public string ShippingServiceSelected
        {
            get { return _shippingServiceSelected; }
            set
            {
                if (_shippingServiceSelected != value)
                {
                    _shippingServiceSelected = value;
                    OnPropertyChanged("ShippingServiceSelected");
                }
            }
        }


        /// <summary>
        /// 付款方式
        /// </summary>
        public EbayBuyerPaymentMethodCodeType PaymentMethodUsed
        {
            get { return _paymentMethodUsed; }
            set
            {
                if (_paymentMethodUsed != value)
                {
                    _paymentMethodUsed = value;
                    OnPropertyChanged("PaymentMethodUsed");
                }
            }
        }


        /// <summary>
        /// 税费
        /// </summary>
        public double Taxes
        {
            get { return _taxes; }
            set
            {
                if (_taxes != value)
                {
                    _taxes = value;
                    OnPropertyChanged("Taxes");
                }
            }
        }


        /// <summary>
        /// 总价
        /// </summary>
        public double TotalPrice
        {
            // The getter ignores what was last set. It recomputes CurrentPrice ×
            // QuantityPurchased, stores the result and returns it, so 4.5 × 3 gives 13.5 even if
            // 20 was assigned before. Taxes, shipping cost and discounts are not part of this
            // figure.
            get { return _totalPrice = this.CurrentPrice * this.QuantityPurchased; }
            set
            {
                // This compares against the value the last get stored. A value assigned here is
                // replaced on the next read.
                if (_totalPrice != value)
                {
                    _totalPrice = value;
                    OnPropertyChanged("TotalPrice");
                }
            }
        }


        /// <summary>
        /// 购买价（运费、税费不在此内）
        /// </summary>
        public double TransactionPrice
        {
            get { return _transactionPrice; }
            set
            {
                if (_transactionPrice != value)
                {
                    _transactionPrice = value;
                    OnPropertyChanged("TransactionPrice");
                }
            }
        }


        public DateTime? PaidTime
        {
            get { return _paidTime; }
            set
            {
                if (_paidTime != value)
                {
                    _paidTime = value;
                    OnPropertyChanged("PaidTime");
                }
            }
        }

        public EbayTransactionPlatformCodeType Platform
        {
            get { return _platform; }
            set
            {
                if (_platform != value)
                {
                    _platform = value;
                    OnPropertyChanged("Platform");
                }
            }
        }


        /// <summary>
        /// 折扣参于名称
        /// </summary>
        public string CampaignDisplayName
        {
            get { return _campaignDisplayName; }
            set
            {
                if (_campaignDisplayName != value)
                {
                    _campaignDisplayName = value;
                    OnPropertyChanged("CampaignDisplayName");
                }
            }
        }


        /// <summary>
        /// 折扣详情
        /// </summary>
        public double ItemDiscountAmount
        {
            get { return _itemDiscountAmount; }
            set
            {
                if (_itemDiscountAmount != value)
                {
                    _itemDiscountAmount = value;
                    OnPropertyChanged("ItemDiscountAmount");
                }
            }
        }


        /// <summary>
        /// 运费折扣合计
        /// </summary>
        public double ChippingDiscountAmount
        {
            get { return _chippingDiscountAmount; }
            set
            {
                if (_chippingDiscountAmount != value)
                {
                    _chippingDiscountAmount = value;
                    OnPropertyChanged("ChippingDiscountAmount");
                }
            }
        }


        /// <summary>
        /// 交易网站目录
        /// </summary>
        public EbaySiteCodeType TransactionSiteID
        {
            get { return _transactionSiteID; }
            set
            {
                if (_transactionSiteID != value)
                {
                    _transactionSiteID = value;
                    OnPropertyChanged("TransactionSiteID");
                }
            }
        }



        /// <summary>
        /// Item编号
        /// </summary>
        public string ItemID
        {
            get { return _itemID; }
            set
            {
                if (_itemID != value)
                {
                    _itemID = value;
                    OnPropertyChanged("ItemID");
                }
            }
        }

        /// <summary>
        /// Item标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }



        /// <summary>
        /// 国际标准图书编号（SN），是图书的专用标识代码。
        /// </summary>
        public string ISBN
        {
            get { return _iSBN; }
            set
            {
                if (_iSBN != value)
                {
                    _iSBN = value;
                    OnPropertyChanged("ISBN");
                }
            }
        }

        /// <summary>
        /// Item 图片URL
        /// </summary>
        public String PictureURL
        {
            get { return _pictureURL; }
            set
            {
                if (_pictureURL != value)
                {
                    _pictureURL = value;
                    OnPropertyChanged("PictureURL");
                }
            }
        }

        /// <summary>
        /// 当前价格
        /// </summary>
        public double CurrentPrice
        {
            get { return _currentPrice; }
            set
            {
                if (_currentPrice != value)
                {
                    _currentPrice = value;
                    OnPropertyChanged("CurrentPrice");
                    // TotalPrice depends on this price, so the total is announced too. Going from
                    // 10 to 12 with quantity 2 moves the total from 20 to 24.
                    OnPropertyChanged("TotalPrice");
                }
            }
        }


        /// <summary>
        /// 一口价
        /// </summary>
        public double BuyItNowPrice
        {
            get { return _buyItNowPrice; }
            set
            {
                if (_buyItNowPrice != value)
                {
                    _buyItNowPrice = value;
                    OnPropertyChanged("BuyItNowPrice");
                }
            }
        }


        /// <summary>
        /// 起拍价
        /// </summary>
        public double StartPrice
        {
            get { return _startPrice; }
            set
            {
                if (_startPrice != value)
                {
                    _startPrice = value;
                    OnPropertyChanged("StartPrice");
                }
            }
        }


        /// <summary>
        /// 是否自动付款
        /// </summary>
        public bool AutoPay
        {
            get { return _autoPay; }
            set
            {
                if (_autoPay != value)
                {
                    _autoPay = value;
                    OnPropertyChanged("AutoPay");
                }
            }
        }

        /// <summary>
        /// 货币
        /// </summary>
        public EbayCurrencyCodeType Currency  
        {
            get { return _currency; }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged("Currency");
                }
            }
        }


        /// <summary>
        /// 可售数量
        /// </summary>
        public Int32 AvailableQuantity
        {
            get { return _qvailableQuantity; }
            set
            {
                if (_qvailableQuantity != value)
                {
                    _qvailableQuantity = value;
                    OnPropertyChanged("AvailableQuantity");
                }
            }
        }


        /// <summary>
        /// 变体详情
        /// </summary>
        public EbayItemAttr[] Variation
        {
            get { return _variation; }
            set
            {
                // Arrays are compared by reference. Assigning a new array with the same elements
                // still notifies, while editing elements in place raises nothing.
                if (_variation != value)
                {
                    try
                    {
                        _variation = value;
                        OnPropertyChanged("Variation");
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Builds a readable summary of the variation specifics, joining each entry as Name:values
        /// and separating entries with "、". For example, Color with Red and Blue followed by Size
        /// with L gives "Color:Red,Blue、Size:L".
        /// </summary>
        public string SkuDisplayText { 
            get 
            {
                string sku = string.Empty;
                // With no Variation array the result is an empty string, not null.
                if (Variation != null)
                {
                    for (int i = 0; i < Variation.Length; i++)
                    { 
                        // An entry whose Name or Value is null adds no text. The separator below
                        // is still appended, so a skipped first entry yields "、Size:L".
                        if (Variation[i].Name != null&&Variation[i].Value!=null)
                        {
                            sku += Variation[i].Name + ":" + string.Join(",",Variation[i].Value);
                        }
                        // A separator is added after every entry except the last, so no trailing
                        // "、" is left.
                        if (i != Variation.Length - 1)
                        {
                            sku += "、";
                        }
                    }
                }
                return sku;
            }
        }

        /// <summary>
        /// 货品SKU
        /// </summary>
        public String SKU
        {
            get { return _sKU; }
            set
            {
                if (_sKU != value)
                {
                    _sKU = value;
                    OnPropertyChanged("SKU");
                }
            }
        }

        /// <summary>
        /// 交易中的重量
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// 重量单位
        /// </summary>
        public string WeightUnit
        {
            get { return _weightUnit; }
            set
            {
                if (_weightUnit != value)
                {
                    _weightUnit = value;
                    OnPropertyChanged("WeightUnit");
                }
            }
        }





        /// <summary>
        /// 配送服务费
        /// </summary>
        public double ShippingServiceCost
        {
            get { return _shippingServiceCost; }
            set
            {
                if (_shippingServiceCost != value)
                {
                    _shippingServiceCost = value;
                    OnPropertyChanged("ShippingServiceCost");
                }
            }
        }

        /// <summary>
        /// 包裹详情
        /// </summary>
        public EbayPackage Package
        {
            get { return _package; }
            set
            {
                // Identity rather than equality decides here. Re-assigning the same instance is
                // silent, but a different instance with the same contents still raises
                // PropertyChanged.
                if (!object.ReferenceEquals(_package, value))
                {
                    _package = value;
                    OnPropertyChanged("Package");
                }
            }
        }

        /// <summary>
        /// 物品规格
        /// </summary>
        public String Specification
        {
            get { return _specification; }
            set
            {
                if (_specification != value)
                {
                    _specification = value;
                    OnPropertyChanged("Specification");
                }
            }
        }


        /// <summary>
        /// 国家
        /// </summary>
        public EbayCountryCodeType Country
        {
            get { return _country; }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }


        public Int32 SellingManagerSalesRecordNumber
        {
            get { return _sellingManagerSalesRecordNumber; }
            set
            {
                if (_sellingManagerSalesRecordNumber != value)
                {
                    _sellingManagerSalesRecordNumber = value;
                    OnPropertyChanged("SellingManagerSalesRecordNumber");
                }
            }
        }


        /// <summary>
        /// 交易ID
        /// </summary>
        public String TransactionID
        {
            get { return _transactionID; }
            set
            {
                if (_transactionID != value)
                {
                    _transactionID = value;
                    OnPropertyChanged("TransactionID");
                }
            }
        }


        public Int32 LotSize
        {
            get { return _lotSize; }
            set
            {
                if (_lotSize != value)
                {
                    _lotSize = value;
                    OnPropertyChanged("LotSize");
                }
            }
        }


        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged("CategoryName");
                }
            }
        }


        public string CategoryNameCN
        {
            get { return _categoryNameCN; }
            set
            {
                if (_categoryNameCN != value)
                {
                    _categoryNameCN = value;
                    OnPropertyChanged("CategoryNameCN");
                }
            }
        }


        public EbaySiteCodeType Site
        {
            get { return _site; }
            set
            {
                if (_site != value)
                {
                    _site = value;
                    OnPropertyChanged("Site");
                }
            }
        }

        public string Uri
        {
            get
            {
                // This is built from ItemID on every read and does not depend on ViewItemURL. For
                // ItemID "123" the "{0}" slot becomes "123". A null ItemID leaves the slot empty.
                return string.Format(DefaultUri, ItemID);
            }
        }

        public string ViewItemURL
        {
            get { return _viewItemURL; }
            set {
                if (_viewItemURL != value)
                {
                    _viewItemURL = value;
                    OnPropertyChanged("ViewItemURL");
                }
            }
        }




        /// <summary>
        /// 用标题第一个空格前面的部分，做为默认报关名称使用
        /// </summary>
        public string GetDefaultTradeName()
        {
            // A null, empty or all-whitespace title gives an empty name.
            if (string.IsNullOrWhiteSpace(Title))
                return string.Empty;
            // Only the first space counts, so "Wireless Mouse Black" gives "Wireless". A title
            // with a leading space, such as " Mouse", finds index 0 and returns an empty string.
            var index = Title.IndexOf(' ');
            if (index != -1)
            {
                return Title.Substring(0, index);
            }
            else
                return Title;
        }

        public EbayOrder OwnerOrder { get; private set; }

        /// <summary>
        /// Keeps the subscriber list out of field-based serialization, so handlers attached by
        /// views are not written out with the item.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// The handler is null when no one has subscribed, and in that case nothing is raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }




        #region 申报信息

        /// <summary>
        /// Only the two declared amounts raise notifications. The auto-properties that follow
        /// change silently.
        /// </summary>
        public double DeclaredValue { get { return _declaredValue; } set { if (_declaredValue != value) { _declaredValue = value; OnPropertyChanged("DeclaredValue"); } } }
        public double DeclaredWeight { get { return _declaredWeight; } set { if (_declaredWeight != value) { _declaredWeight = value; OnPropertyChanged("DeclaredWeight"); } } }
        public int DeclareNumber { get; set; }
        public string InventoryName { get; set; }
        public string InventoryRemark { get; set; }
        public string InventoryPositions { get; set; }
        public string InventoryProperties { get; set; }

        private double _declaredValue;
        private double _declaredWeight;
        /// <summary>
        /// Packs the seven declaration values into a JSON object whose keys match the property
        /// names.
        /// </summary>
        public string GetDeclareJson()
        {
            var defaultItem = new
            {
                DeclareNumber = this.DeclareNumber,
                InventoryName = this.InventoryName,
                InventoryRemark = this.InventoryRemark,
                InventoryPositions = this.InventoryPositions,
                InventoryProperties = this.InventoryProperties,
                DeclaredValue = this.DeclaredValue,
                DeclaredWeight = this.DeclaredWeight
            };

            // SetDeclare reads these same key names, so passing this string to SetDeclare on
            // another item copies the declaration values across.
            return Newtonsoft.Json.JsonConvert.SerializeObject(defaultItem);
        }
        public void SetDeclare(string str)
        {
            // A blank string returns early and leaves all current declaration values unchanged.
            if (string.IsNullOrWhiteSpace(str))
                return;

            // Malformed JSON makes the deserializer throw before any field is assigned. Each value
            // below goes through its property, so DeclaredValue and DeclaredWeight raise
            // PropertyChanged when they change.
            var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(str);
            DeclareNumber = obj.Value<int>("DeclareNumber");
            InventoryName = obj.Value<string>("InventoryName");
            InventoryRemark = obj.Value<string>("InventoryRemark");
            InventoryPositions = obj.Value<string>("InventoryPositions");
            InventoryProperties = obj.Value<string>("InventoryProperties");
            DeclaredValue = obj.Value<double>("DeclaredValue");
            DeclaredWeight = obj.Value<double>("DeclaredWeight");
        }



        #endregion



        /// <summary>
        /// Copies only SKU, TotalPrice, BuyerGuaranteePrice, BuyerPaidStatus, CurrentPrice,
        /// FinalValueFee and ISBN from source to target. Every other property of target, including
        /// OwnerOrder and QuantityPurchased, keeps its own value.
        /// </summary>
        public static void Clone(EbayItem source, EbayItem target)
        {
            target.SKU = source.SKU;
            // The TotalPrice written here does not last, because the target's getter recomputes
            // from its own CurrentPrice (copied next) and its own QuantityPurchased. For example,
            // source 10 × 2 with target quantity 1 leaves target.TotalPrice reading 10.
            target.TotalPrice = source.TotalPrice;
            target.BuyerGuaranteePrice = source.BuyerGuaranteePrice;
            target.BuyerPaidStatus = source.BuyerPaidStatus;
            target.CurrentPrice = source.CurrentPrice;
            target.FinalValueFee = source.FinalValueFee;
            target.ISBN = source.ISBN;
        }
    }
}
