/*
 * Models one Wish shipping package (invoice) built from one or more Wish orders, for data binding.
 * Most properties share one setter pattern: write the backing field only when the value differs,
 * then raise PropertyChanged. Several setters update other members. Setting OrderList recomputes
 * the quantity, cost, delivery-days and SKU totals, and it also announces the computed properties
 * derived from the orders. Setting TrackingNumber or ShippingProvider re-derives LogisticsState,
 * and setting Marks re-derives IsException. The main constructor maps an order's online state to a
 * local status, fills in defaults for missing data, and assigns OrderList last so that the totals
 * are computed from the finished order.
 */
using System;
using System.Linq;
using JSON.GTA.API.Contract;
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    public class WishInvoice : INotifyPropertyChanged, IComparable<WishInvoice>, IDataErrorInfo
    {

        #region 通知逻辑

        /// <summary>
        /// The handler is held in an explicit field because NonSerialized applies to fields and not
        /// to field-like events. Subscribers, such as bound views, are then left out by serializers
        /// that honor this attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Nothing is raised when there are no subscribers. Each property setter calls this only
        /// after its backing field has actually changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        /// <summary>
        /// Starting with an empty WishReceiver means Receiver is non-null even when the object is
        /// filled property by property, as Copy does.
        /// </summary>
        public WishInvoice()
        {
            this.Receiver = new WishReceiver();
        }

        /// <summary>
        /// Passes the status mapped from the order's own online state. With this input, the
        /// PackDelivery branch of the full constructor can never be taken, because GetLocalStatus
        /// never returns PackDelivery.
        /// </summary>
        public WishInvoice(WishOrder order, WishShop shop)
            : this(order, order.Receiver, GetLocalStatus(order.OnlineState), shop)
        {
        }

        /// <summary>
        /// The this() call runs first, so the default receiver it creates is replaced right away by
        /// the receiver argument, which may be null.
        /// </summary>
        public WishInvoice(WishOrder order, WishReceiver receiver, WishOrderLocalStatus localStatus, WishShop shop)
            : this()
        {
            this.Receiver = receiver;//收件人

            this.LocalUpdateTime = DateTime.Now;

            this.AddressIsConsistent = AddressIsConsistentEunm.consistent;//收件人地址是否一致

            // PackDelivery is kept only when the order is still APPROVED online. For example,
            // (PackDelivery, APPROVED) stays PackDelivery, while (PackDelivery, SHIPPED) becomes
            // SendOff and (Finish, APPROVED) becomes WaitSend.
            if (localStatus == WishOrderLocalStatus.PackDelivery && order.OnlineState == WishOrderOnlineState.APPROVED)
            {
                this.LocalStatus = localStatus;
            }
            else
            {
                this.LocalStatus = GetLocalStatus(order.OnlineState);
            }

            // ShippingStatus is chosen from the localStatus argument, not from the resolved
            // LocalStatus above. So (SendOff, APPROVED) gives LocalStatus WaitSend but
            // ShippingStatus Shipped.
            if (localStatus == WishOrderLocalStatus.SendOff || localStatus == WishOrderLocalStatus.Finish)
            {
                this.ShippingStatus = WishShippingStatus.Shipped;
            }
            else
            {
                this.ShippingStatus = WishShippingStatus.Unshipped;//未发运
            }
            this.ShopSeqID = shop.ShopSeqID;
            this.ShopName = shop.ShopName;
            this.ShippingIsConsistent = AddressIsConsistentEunm.consistent;

            // A positive reference number is used as the package ID, so 12345 becomes "12345".
            // Zero or a negative number falls back to the order's OrderID.
            if (order.ReferencenNo > 0)
            {
                this.PackageID = order.ReferencenNo.ToString();//包裹ID
            }
            else
            {
                this.PackageID = order.OrderID;
            }

            this.ShipNote = order.ShipNote;
            this.Shipping = order.Shipping;
            this.ShippingCost = order.ShippingCost;
            this.ShippingDate = order.ShippingDate;

            // ShippingProvider is assigned before TrackingNumber. Both setters call
            // HandLogisticsState, so the state is final only after the second of the two
            // assignments.
            if (!string.IsNullOrWhiteSpace(order.ShippingProvider))
            {
                this.ShippingProvider = order.ShippingProvider;//运输方式
            }
            else
            {
                // A null, empty or whitespace-only provider from the order is replaced by this
                // default.
                this.ShippingProvider = "ChinaAirPost";//运输方式
            }
            this.TrackingNumber = order.TrackingNumber;

            this.TemporaryCountry = "CN";//临时数据

            // This assignment is done last. The OrderList setter derives Quantity, TotalCost,
            // DaysToFulfill and Skus from the order, and raises change notifications for the
            // order-based computed properties.
            this.OrderList = new WishOrder[] { order };

        }

        /// <summary>
        /// 订单状态转换
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static WishOrderLocalStatus GetLocalStatus(WishOrderOnlineState state)
        {
            // Maps Wish online states onto local statuses. Any state not listed here, including
            // states added to the enum later, becomes Other.
            switch (state)
            {
                case WishOrderOnlineState.APPROVED:
                    return WishOrderLocalStatus.WaitSend;
                case WishOrderOnlineState.REFUNDED:
                    return WishOrderLocalStatus.Finish;
                case WishOrderOnlineState.REQUIRE_REVIEW:
                    return WishOrderLocalStatus.Active;
                case WishOrderOnlineState.SHIPPED:
                    return WishOrderLocalStatus.SendOff;
                default:
                    return WishOrderLocalStatus.Other;
            }
        }

        private int _shopSeqID;

        /// <summary>
        /// 店铺账号 对应平台的SID
        /// </summary>
        public int ShopSeqID
        {
            get
            {
                return _shopSeqID;
            }
            set
            {
                // Every setter in this class compares before assigning, so bindings get a
                // notification only on a real change. Assigning the same value again raises
                // nothing.
                if (_shopSeqID != value)
                {
                    _shopSeqID = value;
                    OnPropertyChanged("ShopSeqID");
                }
            }
        }

        private string _shopName;

        public string ShopName
        {
            get
            {
                return _shopName;
            }
            set
            {
                if (_shopName != value)
                {
                    _shopName = value;
                    OnPropertyChanged("ShopName");
                }
            }
        }

        private int _deliveryCount;

        /// <summary>
        /// 发件次数
        /// </summary>
        public int DeliveryCount
        {
            get
            {
                return _deliveryCount;
            }
            set
            {
                if (_deliveryCount != value)
                {
                    _deliveryCount = value;
                    OnPropertyChanged("DeliveryCount");
                }
            }
        }

        private long _invoiceSeqID;

        public long InvoiceSeqID
        {
            get
            {
                return _invoiceSeqID;
            }
            set
            {
                if (_invoiceSeqID != value)
                {
                    _invoiceSeqID = value;
                    OnPropertyChanged("InvoiceSeqID");
                }
            }
        }

        private AddressIsConsistentEunm _addressIsConsistent;

        /// <summary>
        /// 地址是否一致
        /// </summary>
        public AddressIsConsistentEunm AddressIsConsistent
        {
            get
            {
                return _addressIsConsistent;
            }
            set
            {
                if (_addressIsConsistent != value)
                {
                    _addressIsConsistent = value;
                    OnPropertyChanged("AddressIsConsistent");
                }
            }
        }

        private AddressIsConsistentEunm _shippingIsConsistent;

        public AddressIsConsistentEunm ShippingIsConsistent
        {
            get
            {
                return _shippingIsConsistent;
            }
            set
            {
                if (_shippingIsConsistent != value)
                {
                    _shippingIsConsistent = value;
                    OnPropertyChanged("ShippingIsConsistent");
                }
            }
        }

        private WishOrderLocalStatus _localStatus;

        /// <summary>
        /// 在线订单本地状态
        /// </summary>
        public WishOrderLocalStatus LocalStatus
        {
            get
            {
                return _localStatus;
            }
            set
            {
                if (_localStatus != value)
                {
                    _localStatus = value;
                    OnPropertyChanged("LocalStatus");
                }
            }
        }

        /// <summary>
        /// 在线订单推送状态
        /// </summary>
        public WishOrderOnlineState OnlineState
        {
            get
            {
                // This reads only the first order, so OrderList must be non-null and non-empty.
                // For a combined package, the online states of the other orders are not reflected
                // here.
                return OrderList[0].OnlineState;
            }
        }

        private MarkCollection _marks;

        /// <summary>
        /// 关注标记
        /// </summary>
        public MarkCollection Marks
        {
            get
            {
                return _marks;
            }
            set
            {
                // The comparison is by reference, so assigning the same collection instance again
                // will not recompute IsException after that collection's contents change.
                if (this._marks != value)
                {
                    _marks = value;
                    OnPropertyChanged("Marks");
                    // IsException is true when the Contains call with this predicate finds a mark
                    // of type Exception. A null collection gives false. It has no change
                    // notification of its own.
                    IsException = _marks == null ? false : (_marks.Contains(m => { return m.MType == MarkType.Exception; }));
                }
            }
        }

        /// <summary>
        /// 是否有阿拉丁标记
        /// </summary>
        public bool IsException { get; private set; }

        private DateTime _localUpdateTime;

        /// <summary>
        /// 最后本地更新时间
        /// </summary>
        public DateTime LocalUpdateTime
        {
            get
            {
                return _localUpdateTime;
            }
            set
            {
                if (_localUpdateTime != value)
                {
                    _localUpdateTime = value;
                    OnPropertyChanged("LocalUpdateTime");
                }
            }
        }

        private string _localRemark;

        /// <summary>
        /// 最后本地备忘
        /// </summary>
        public string LocalRemark
        {
            get { return _localRemark; }
            set
            {
                if (_localRemark != value)
                {
                    _localRemark = value;
                    OnPropertyChanged("LocalRemark");
                }
            }
        }

        private WishOrder[] _orderList;

        /// <summary>
        /// 包裹下的子订单
        /// </summary>
        public WishOrder[] OrderList
        {
            get
            {
                return _orderList;
            }
            // The value must be a non-null array with at least one order. Sum works on an empty
            // array, but Min throws on an empty sequence.
            set
            {
                if (_orderList != value)
                {
                    _orderList = value;
                    OnPropertyChanged("OrderList");

                    // Example: orders with Quantity 2 and 3, Price 10.5 and 4, DaysToFulfill 7 and
                    // 5, and SKUs "A" and "B". These give Quantity 5, TotalCost 14.5,
                    // DaysToFulfill 5 and Skus "A,B".
                    this.Quantity = _orderList.Sum(o => o.Quantity);

                    this.TotalCost = _orderList.Sum(o => o.Price);

                    this.DaysToFulfill = _orderList.Min(o => o.DaysToFulfill);

                    this.Skus = string.Join(",", _orderList.Select(o => o.SKU));

                    // These three properties have no setters and are computed from OrderList on
                    // each read. They are announced here so that bound views refresh them.
                    OnPropertyChanged("IsWishExpress");
                    OnPropertyChanged("IsCombinedOrder");
                    OnPropertyChanged("TotalAmount");
                }
            }
        }

        /// <summary>
        /// 是否是急速物流
        /// </summary>
        public bool IsWishExpress
        {
            get
            {
                // True if at least one order in the package is marked as Wish Express. This reads
                // OrderList, so it needs a non-null list.
                return OrderList.Contains(x => x.IsWishExpress);
            }
        }

        /// <summary>
        /// 是否合并订单
        /// </summary>
        public bool IsCombinedOrder
        {
            get
            {
                return OrderList.Contains(x => x.IsCombinedOrder);
            }
        }

        private string _skus;

        /// <summary>
        /// 包裹SKU
        /// </summary>
        public string Skus
        {
            get
            {
                return _skus;
            }
            set
            {
                if (_skus != value)
                {
                    _skus = value;
                    OnPropertyChanged("Skus");
                }
            }
        }

        private double _totalCost;

        /// <summary>
        /// 总售价
        /// </summary>
        public double TotalCost
        {
            get
            {
                return _totalCost;
            }
            set
            {
                if (_totalCost != value)
                {
                    _totalCost = value;
                    OnPropertyChanged("TotalCost");
                }
            }
        }

        /// <summary>
        /// ParentNode-Child 排序
        /// </summary>
        public string OrderIDOrderBy
        {
            // Yields the single order's OrderID when the package has exactly one order. It yields
            // null for a missing list or for a package of several orders, which separates
            // single-order packages from combined ones when sorting.
            get
            {
                if (OrderList == null)
                {
                    return null;
                }
                else
                {
                    if (OrderList.Length != 1)
                    {
                        return null;
                    }
                    else
                    {
                        return OrderList[0].OrderID;
                    }
                }
            }
        }

        private int _daysToFulfill;

        /// <summary>
        /// 预计配送时间
        /// </summary>
        public int DaysToFulfill
        {
            get
            {
                return _daysToFulfill;
            }
            set
            {
                if (_daysToFulfill != value)
                {
                    _daysToFulfill = value;
                    OnPropertyChanged("DaysToFulfill");
                }
            }
        }

        private int _quantity;

        /// <summary>
        /// 产品数量
        /// </summary>
        public int Quantity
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
                }
            }
        }

        private string _packageID;

        /// <summary>
        /// 包裹ID 首子单递单号
        /// </summary>
        public string PackageID
        {
            get
            {
                return _packageID;
            }
            set
            {
                if (_packageID != value)
                {
                    _packageID = value;
                    OnPropertyChanged("PackageID");
                }
            }
        }

        private string _shipNote;

        /// <summary>
        /// 递单备注
        /// </summary>
        public string ShipNote
        {
            get
            {
                return _shipNote;
            }
            set
            {
                if (_shipNote != value)
                {
                    _shipNote = value;
                    OnPropertyChanged("ShipNote");
                }
            }
        }

        private DateTime? _shippingDate;

        /// <summary>
        /// 发送日期
        /// </summary>
        public DateTime? ShippingDate
        {
            get
            {
                return _shippingDate;
            }
            set
            {
                if (_shippingDate != value)
                {
                    _shippingDate = value;
                    OnPropertyChanged("ShippingDate");
                }
            }
        }

        /// <summary>
        /// The package-level total freight is held separately, in ShippingCost.
        /// </summary>
        private double? _shipping;//分类运费

        /// <summary>
        /// 运费
        /// </summary>
        public double? Shipping
        {
            get
            {
                return _shipping;
            }
            set
            {
                if (_shipping != value)
                {
                    _shipping = value;
                    OnPropertyChanged("Shipping");
                }
            }
        }

        private string _trackingNumber;

        /// <summary>
        /// 包裹号
        /// </summary>
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                    // Each change of the tracking number re-derives LogisticsState from the
                    // current TrackingNumber and ShippingProvider.
                    this.HandLogisticsState();
                }
            }
        }

        private string _shippingProvider;

        /// <summary>
        /// 运输方式
        /// </summary>
        public string ShippingProvider
        {
            get
            {
                return _shippingProvider;
            }
            set
            {
                if (_shippingProvider != value)
                {
                    _shippingProvider = value;
                    OnPropertyChanged("ShippingProvider");
                    this.HandLogisticsState();
                }
            }
        }

        private string _temporaryCountry;

        /// <summary>
        /// 临时转运 国家
        /// </summary>
        public string TemporaryCountry
        {
            get { return _temporaryCountry; }
            set
            {
                if (_temporaryCountry != value)
                {
                    _temporaryCountry = value;
                    OnPropertyChanged("TemporaryCountry");
                }
            }
        }

        private double? _shippingCost;

        /// <summary>
        /// 总包裹运费
        /// </summary>
        public double? ShippingCost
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
                }
            }
        }

        private double _weight;

        /// <summary>
        /// 重量
        /// </summary>
        public double Weight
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

        private string _shippingError;

        /// <summary>
        /// 运输错误
        /// </summary>
        public string ShippingError
        {
            get
            {
                return _shippingError;
            }
            set
            {
                if (_shippingError != value)
                {
                    _shippingError = value;
                    OnPropertyChanged("ShippingError");
                }
            }
        }

        private WishShippingStatus _shippingStatus;

        /// <summary>
        /// 运输状态
        /// </summary>
        public WishShippingStatus ShippingStatus
        {
            get { return _shippingStatus; }
            set
            {
                if (_shippingStatus != value)
                {
                    _shippingStatus = value;
                    OnPropertyChanged("ShippingStatus");
                }
            }
        }

        private string _logisticsCompany;

        /// <summary>
        /// 物流公司
        /// </summary>
        public string LogisticsCompany
        {
            get
            {
                return _logisticsCompany;
            }
            set
            {
                if (_logisticsCompany != value)
                {
                    _logisticsCompany = value;
                    OnPropertyChanged("LogisticsCompany");
                }
            }
        }

        private string _postAccountId;

        /// <summary>
        /// 邮局账号Id
        /// </summary>
        public string PostAccountId
        {
            get
            {
                return _postAccountId;
            }
            set
            {
                if (_postAccountId != value)
                {
                    _postAccountId = value;
                    OnPropertyChanged("PostAccountId");
                }
            }
        }

        private string _postAccountName;

        /// <summary>
        /// 邮局账号名称
        /// </summary>
        public string PostAccountName
        {
            get
            {
                return _postAccountName;
            }
            set
            {
                if (_postAccountName != value)
                {
                    _postAccountName = value;
                    OnPropertyChanged("PostAccountName");
                }
            }
        }

        private string _postAccountAddress;

        /// <summary>
        /// 退件回复地址
        /// </summary>
        public string PostAccountAddress
        {
            get
            {
                return _postAccountAddress;
            }
            set
            {
                if (_postAccountAddress != value)
                {
                    _postAccountAddress = value;
                    OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        private string _returnPostOffice;

        /// <summary>
        /// 退件邮局
        /// </summary>
        public string ReturnPostOffice
        {
            get
            {
                return _returnPostOffice;
            }
            set
            {
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        private WishReceiver _receiver;

        /// <summary>
        /// 收件人信息
        /// </summary>
        public WishReceiver Receiver
        {
            get
            {
                return _receiver;
            }
            set
            {
                if (_receiver != value)
                {
                    _receiver = value;
                    OnPropertyChanged("Receiver");
                }
            }
        }

        private LogisticsState _logisticsState;

        /// <summary>
        /// 填写物流状态
        /// </summary>
        public LogisticsState LogisticsState
        {
            get { return _logisticsState; }
            set
            {
                if (_logisticsState != value)
                {
                    _logisticsState = value;
                    OnPropertyChanged("LogisticsState");
                }
            }
        }

        /// <summary>
        /// 下单总额
        /// </summary>
        public double TotalAmount
        {
            get
            {
                // Recomputed on every read from the orders' OrderTotal values. It needs a non-null
                // OrderList, and a change is announced only when OrderList itself is replaced.
                return OrderList.Sum(o => o.OrderTotal);
            }
        }

        public void HandLogisticsState()
        {
            // Only one check runs, so the counters end as either (1, 0) or (0, 1). Example:
            // provider "ChinaAirPost" with a blank tracking number gives NoInput, and both values
            // filled give All. The PartInput branch needs both counters to be positive, which this
            // single check never produces.
            int notCount = 0, people = 0;
            if (string.IsNullOrWhiteSpace(TrackingNumber) || string.IsNullOrWhiteSpace(ShippingProvider))
            {
                notCount++;
            }
            else
            {
                people++;
            }
            if (notCount > 0 && people == 0)
            {
                LogisticsState = LogisticsState.NoInput;
            }
            else if (notCount > 0 && people > 0)
            {
                LogisticsState = LogisticsState.PartInput;
            }
            else if (notCount == 0 && people > 0)
            {
                LogisticsState = LogisticsState.All;
            }
        }

        /// <summary>
        /// Orders packages by ShippingProvider and then by TrackingNumber, using culture-sensitive
        /// string comparison. A null string sorts before any non-null one.
        /// </summary>
        public int CompareTo(WishInvoice other)
        {
            int result = 0;
            result = String.Compare(this.ShippingProvider, other.ShippingProvider);
            if (result == 0)
            {
                result = String.Compare(this.TrackingNumber, other.TrackingNumber);
            }
            return result;
        }

        /// <summary>
        /// 把当前包裹 复制一份 重要字段 用新数据覆盖
        /// </summary>
        /// <returns></returns>
        public WishInvoice Copy()
        {
            // Copies the value of every public property with a public setter by using reflection,
            // so reference values such as Receiver, Marks and OrderList are shared with the
            // original and not duplicated. Computed and private-set properties such as IsException
            // and TotalAmount are skipped, and they are then re-derived by the setters that the
            // copy runs.
            WishInvoice result = new WishInvoice();
            var sorPropertys = this.GetType().GetProperties();
            var tarPropertys = result.GetType();
            foreach (var po in sorPropertys)
            {
                var tarPropertis = tarPropertys.GetProperty(po.Name);
                if (tarPropertis != null && tarPropertis.GetSetMethod() != null)
                {
                    // Each SetValue goes through the normal setter. As a result, the copy raises
                    // change notifications and runs the dependent logic of OrderList, Marks,
                    // TrackingNumber and ShippingProvider in whatever order GetProperties returns.
                    tarPropertis.SetValue(result, po.GetValue(this, null), null);
                }
            }
            return result;
        }

        #region IDataInfo 成员

        /// <summary>
        /// Implements the whole-object error text of IDataErrorInfo, which binding validation
        /// reads. It joins the non-blank messages of the checked columns with line breaks. Because
        /// the indexer always returns an empty string, this also yields an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                var str = new string[] { this["Shipping"] };
                return string.Join(Environment.NewLine, str.Where((string e) => { return !string.IsNullOrWhiteSpace(e); }));
            }
        }

        /// <summary>
        /// The per-column validation of IDataErrorInfo. It returns an empty string for any column
        /// name, which means no error is ever reported.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
