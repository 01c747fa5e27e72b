/*
 * Models one DHGate order as a change-notifying object for bindings. The id and key are fixed and
 * validated at construction, and a `DHReceiver` is created there. Every settable property raises
 * `PropertyChanged` only when the new value differs from the stored one. Assigning
 * `ContainProducts` checks that each product points back to this order and recomputes the
 * read-only `ContainProductNumber` from their quantities. `Clone` copies the scalar fields and the
 * receiver from one instance onto another through the same notifying setters.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHGate订单
    /// </summary>
    public class DHOrder: INotifyPropertyChanged
    {
        /// <summary>
        /// The handler chain lives in this explicit field behind custom add/remove accessors.
        /// `[NonSerialized]` keeps subscribers out of formatter-based serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private DHOrderStatus _status;
        private bool _hasMerge;
        private DateTime? _startedDate;
        private DateTime? _processingTime;
        private DateTime? _buyerCoDate;
        private DateTime? _payConfirmDate;
        private DateTime? _payDate;
        private DateTime? _deliverTime;
        private string _shippingType;
        private string _trackingNumber;
        private double _shipcost;
        private double _totalPrice;
        private double _save;
        private ReadOnlyCollection<DHOrderProduct> _containProducts;
        private string _buyerId;
        private string _remark;
        private int _containProductNumber;

        /// <summary>
        /// Format template for `Uri`; its single `{0}` placeholder is filled with `OrderKey`.
        /// </summary>
        private const string DefaultUri = "http://seller.dhgate.com/mydhgate/order/rfxdetailinfocn.do?act=pageload&rfxId={0}";

        /// <summary>
        /// 使用订单ID和密钥构造订单实例
        /// </summary>
        /// <param name="orderId">兑换单ID，构造后只读</param>
        /// <param name="orderKey">兑换单密钥，构造后只读</param>
        public DHOrder(long orderId, string orderKey)
        {
            // Rejects zero and negative ids. A null, empty or whitespace-only key throws
            // `ArgumentNullException`, even when the key is not null.
            if (orderId <= 0)
            {
                throw new ArgumentOutOfRangeException("orderId");
            }
            if (string.IsNullOrWhiteSpace(orderKey))
            {
                throw new ArgumentNullException("orderKey");
            }

            OrderId = orderId;
            OrderKey = orderKey;
            // Created here so `Receiver` is never null after construction. It has a private
            // setter, and `Clone` writes into it rather than replacing it.
            Receiver = new DHReceiver();
        }

        /// <summary>
        /// 当属性值更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 引发 <see cref="PropertyChanged"/> 事件。
        /// </summary>
        /// <param name="propertyName">已更改的属性的名称。</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var propertyChanged = _propertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 获取或设置订单状态
        /// </summary>
        public DHOrderStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // All the notifying setters in this class follow this pattern: store and raise
                // only on a real change, so assigning the same value again is silent.
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        /// <summary>
        /// 获取或设置一个值，该值指示本订单是否参与合并
        /// </summary>
        public bool HasMerge
        {
            get
            {
                return _hasMerge;
            }
            set
            {
                if (_hasMerge != value)
                {
                    _hasMerge = value;
                    OnPropertyChanged("HasMerge");
                }
            }
        }
        /// <summary>
        /// 获取订单密钥
        /// </summary>
        public string OrderKey { get; private set; }
        /// <summary>
        /// 获取订单ID
        /// </summary>
        public long OrderId { get; private set; }
        /// <summary>
        /// 获取或设置订单开始时间
        /// </summary>
        public DateTime? StartedDate
        {
            get
            {
                return _startedDate;
            }
            set
            {
                if (_startedDate != value)
                {
                    _startedDate = value;
                    OnPropertyChanged("StartedDate");
                }
            }
        }
        /// <summary>
        /// 获取或设置订单处理结束时间
        /// </summary>
        public DateTime? ProcessingTime
        {
            get
            {
                return _processingTime;
            }
            set
            {
                if (_processingTime != value)
                {
                    _processingTime = value;
                    OnPropertyChanged("ProcessingTime");
                }
            }
        }
        /// <summary>
        /// 获取或设置买家取消订单时间
        /// </summary>
        public DateTime? BuyerCoDate
        {
            get
            {
                return _buyerCoDate;
            }
            set
            {
                if (_buyerCoDate != value)
                {
                    _buyerCoDate = value;
                    OnPropertyChanged("BuyerCoDate");
                }
            }
        }
        /// <summary>
        /// 获取或设置商家确认已收款时间
        /// </summary>
        public DateTime? PayConfirmDate
        {
            get
            {
                return _payConfirmDate;
            }
            set
            {
                if (_payConfirmDate != value)
                {
                    _payConfirmDate = value;
                    OnPropertyChanged("PayConfirmDate");
                }
            }
        }
        /// <summary>
        /// 获取或设置买家付款时间
        /// </summary>
        public DateTime? PayDate
        {
            get
            {
                return _payDate;
            }
            set
            {
                if (_payDate != value)
                {
                    _payDate = value;
                    OnPropertyChanged("PayDate");
                }
            }
        }
        /// <summary>
        /// 获取或设置买家确认收货时间
        /// </summary>
        public DateTime? DeliverTime
        {
            get
            {
                return _deliverTime;
            }
            set
            {
                if (_deliverTime != value)
                {
                    _deliverTime = value;
                    OnPropertyChanged("DeliverTime");
                }
            }
        }
        /// <summary>
        /// 获取或设置物流渠道
        /// </summary>
        public string ShippingType
        {
            get
            {
                return _shippingType;
            }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }
        /// <summary>
        /// 获取或设置物流单号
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
                }
            }
        }
        /// <summary>
        /// 获取或设置运费
        /// </summary>
        public double Shipcost
        {
            get
            {
                return _shipcost;
            }
            set
            {
                // The `double` comparison is exact, so any difference in the value, however small,
                // counts as a change and raises the event.
                if (_shipcost != value)
                {
                    _shipcost = value;
                    OnPropertyChanged("Shipcost");
                }
            }
        }
        /// <summary>
        /// 获取或设置总价
        /// </summary>
        public double TotalPrice
        {
            get
            {
                return _totalPrice;
            }
            set
            {
                if (_totalPrice != value)
                {
                    _totalPrice = value;
                    OnPropertyChanged("TotalPrice");
                }
            }
        }
        /// <summary>
        /// 获取或设置节省的费用
        /// </summary>
        public double Save
        {
            get
            {
                return _save;
            }
            set
            {
                if (_save != value)
                {
                    _save = value;
                    OnPropertyChanged("Save");
                }
            }
        }
        /// <summary>
        /// 获取或设置所含商品
        /// </summary>
        public ReadOnlyCollection<DHOrderProduct> ContainProducts
        {
            get
            {
                return _containProducts;
            }
            set
            {
                if (_containProducts != value)
                {
                    // The `!=` test above compares collection references, not contents. Assigning
                    // null resets the count to 0 and skips validation.
                    if (value == null)
                    {
                        ContainProductNumber = 0;
                    }
                    else
                    {
                        foreach (var item in value)
                        {
                            // Each product must already have this instance as its owner. The check
                            // runs before anything is assigned, so a rejected collection leaves
                            // the old products and count unchanged.
                            if (item.OwnerOrder != this)
                            {
                                throw new ArgumentException(JSON.GTA.DHGate.Entity.Lang.ProductDoesNotBelongToOrder);
                            }
                        }
                        // The count is the sum of quantities, not the number of lines: products
                        // with quantities 2 and 3 give 5. This updates, and raises the event for,
                        // `ContainProductNumber` before the collection itself changes.
                        ContainProductNumber = value.Sum((p) => p.Quantity);
                    }

                    // Stored only after validation and the count update, so `ContainProducts` is
                    // the last event raised for this assignment.
                    _containProducts = value;

                    OnPropertyChanged("ContainProducts");
                }
            }
        }
        /// <summary>
        /// 获取或设置买家ID
        /// </summary>
        public string BuyerId
        {
            get
            {
                return _buyerId;
            }
            set
            {
                if (_buyerId != value)
                {
                    _buyerId = value;
                    OnPropertyChanged("BuyerId");
                }
            }
        }
        /// <summary>
        /// 获取收货人信息
        /// </summary>
        public DHReceiver Receiver { get; private set; }
        /// <summary>
        /// 获取或设置备注
        /// </summary>
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }
        /// <summary>
        /// 获取包裹中包含的商品的数量
        /// </summary>
        public int ContainProductNumber
        {
            get
            {
                return _containProductNumber;
            }
            // Private, so the count can only move through the `ContainProducts` setter and always
            // matches the quantities of the current products.
            private set
            {
                if (_containProductNumber != value)
                {
                    _containProductNumber = value;
                    OnPropertyChanged("ContainProductNumber");
                }
            }
        }
        /// <summary>
        /// 获取该订单所在页面的地址
        /// </summary>
        public string Uri
        {
            // Built on each read from `OrderKey`, not `OrderId`, so two orders with the same key
            // yield the same address.
            get { return string.Format(DefaultUri, OrderKey); }
        }

        /// <summary>
        /// 克隆属性
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void Clone(DHOrder source, DHOrder target)
        {
            // Copies field by field through the setters, so the target raises `PropertyChanged`
            // for each value that actually differs. `ContainProducts`, `TrackingNumber` and
            // `HasMerge` are not among the copied values. A null source or target throws on the
            // first access.
            target.BuyerCoDate = source.BuyerCoDate;
            target.BuyerId = source.BuyerId;
            target.DeliverTime = source.DeliverTime;
            // The private setters are reachable here because `Clone` is a member of the same
            // class. The constructor's id and key checks are not repeated, which is harmless since
            // the source already passed them.
            target.OrderId = source.OrderId;
            target.OrderKey = source.OrderKey;
            target.PayConfirmDate = source.PayConfirmDate;
            target.PayDate = source.PayDate;
            target.ProcessingTime = source.ProcessingTime;
            target.Remark = source.Remark;
            target.Save = source.Save;
            target.Shipcost = source.Shipcost;
            target.ShippingType = source.ShippingType;
            target.StartedDate = source.StartedDate;
            target.Status = source.Status;
            target.TotalPrice = source.TotalPrice;

            // The receiver is filled in place through `DHReceiver.Clone`, so any binding held on
            // `target.Receiver` keeps its object.
            DHReceiver.Clone(source.Receiver, target.Receiver);
        }
    }
}
