/*
 * Models a merged shipment: one or more orders for the same recipient and the packages they ship
 * in, exposed to data binding through INotifyPropertyChanged. Constructors chain from an empty
 * invoice, to one with a copied recipient and local status, to one wrapping a single order in a
 * single package, with the local status taken from the order's status. Sums, dates, shipping types
 * and platform statuses are computed from ContainOrders on each read. ShippingStatus is stored,
 * and it is recomputed from the packages whenever ContainPackages is replaced or
 * RefreshShippingStatus is called.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHGate合单：一个或多个订单（同一收货人）及其包裹
    /// </summary>
    public class DHInvoice : INotifyPropertyChanged
    {
        /// <summary>
        /// [NonSerialized] keeps the event's subscribers out of serialization by formatters that
        /// honour it. The explicit add and remove below route the event to this field so the
        /// attribute applies to it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private int _seqId;
        private DHOrderLocalStatus _localStatus;
        private DateTime _updateTime;
        private MarkCollection _marks;
        private string _remark;
        private string _errorMessage;
        private ReadOnlyCollection<DHOrder> _containOrders;
        private ReadOnlyCollection<DHPackage> _containPackages;
        private DHShippingStatus _shippingStatus;

        /// <summary>
        /// 构造空合单（由数据层填充）
        /// </summary>
        public DHInvoice()
        {
            // Starting with a receiver and empty, non-null collections lets the aggregate
            // properties and Clone work before any data is loaded.
            Receiver = new DHReceiver();
            _containOrders = new ReadOnlyCollection<DHOrder>(new DHOrder[0]);
            _containPackages = new ReadOnlyCollection<DHPackage>(new DHPackage[0]);
        }

        /// <summary>
        /// 构造指定收货人和本地状态的合单
        /// </summary>
        public DHInvoice(DHReceiver receiver, DHOrderLocalStatus localStatus)
            : this()
        {
            // Copies field values into this invoice's own receiver, so later edits to either
            // object do not affect the other; a null receiver throws.
            DHReceiver.Clone(receiver, Receiver);
            LocalStatus = localStatus;
        }

        /// <summary>
        /// 由订单构造合单：一个订单，一个包裹
        /// </summary>
        public DHInvoice(DHOrder order, DHReceiver receiver, DHOrderLocalStatus localStatus)
            : this(receiver, localStatus)
        {
            ContainOrders = new ReadOnlyCollection<DHOrder>(new DHOrder[] { order });
            // The package gets this invoice before ContainPackages is set; the setter then raises
            // its events and recomputes ShippingStatus from the new package.
            ContainPackages = new ReadOnlyCollection<DHPackage>(new DHPackage[] { new DHPackage(this, order) });
        }

        /// <summary>
        /// 由下载的订单构造合单，本地状态取自订单状态
        /// </summary>
        public DHInvoice(DHOrder order)
            : this(order, order.Receiver, GetLoaclStatus(order.Status))
        {
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means an unsubscribe on another thread between the
            // check and the call cannot leave a null to invoke.
            var propertyChanged = _propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取或设置合单的本地ID
        /// </summary>
        public int SeqId
        {
            get { return _seqId; }
            // Setters raise PropertyChanged only when the value differs, so assigning the same
            // value again stays silent.
            set { if (_seqId != value) { _seqId = value; OnPropertyChanged("SeqId"); } }
        }

        /// <summary>
        /// 获取或设置本地状态
        /// </summary>
        public DHOrderLocalStatus LocalStatus
        {
            get { return _localStatus; }
            set { if (_localStatus != value) { _localStatus = value; OnPropertyChanged("LocalStatus"); } }
        }

        /// <summary>
        /// 获取收货人信息
        /// </summary>
        public DHReceiver Receiver { get; private set; }

        /// <summary>
        /// 获取或设置更新时间
        /// </summary>
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { if (_updateTime != value) { _updateTime = value; OnPropertyChanged("UpdateTime"); } }
        }

        /// <summary>
        /// 获取或设置标记
        /// </summary>
        public MarkCollection Marks
        {
            get { return _marks; }
            set { if (_marks != value) { _marks = value; OnPropertyChanged("Marks"); } }
        }

        /// <summary>
        /// 获取或设置本地备注
        /// </summary>
        public string Remark
        {
            get { return _remark; }
            set { if (_remark != value) { _remark = value; OnPropertyChanged("Remark"); } }
        }

        /// <summary>
        /// 获取包裹汇总的错误消息
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { if (_errorMessage != value) { _errorMessage = value; OnPropertyChanged("ErrorMessage"); } }
        }

        /// <summary>
        /// 获取或设置包含的订单
        /// </summary>
        public ReadOnlyCollection<DHOrder> ContainOrders
        {
            get { return _containOrders; }
            // ReadOnlyCollection has no == overload, so != compares references, and a new wrapper
            // over the same orders still notifies. Properties computed from the orders, such as
            // TotalPrice, raise no event of their own.
            set { if (_containOrders != value) { _containOrders = value; OnPropertyChanged("ContainOrders"); } }
        }

        /// <summary>
        /// 获取或设置包含的包裹
        /// </summary>
        public ReadOnlyCollection<DHPackage> ContainPackages
        {
            get { return _containPackages; }
            set
            {
                if (_containPackages != value)
                {
                    _containPackages = value;
                    OnPropertyChanged("ContainPackages");
                    // ContainPackateNumber is read from the package list, so it is announced here
                    // as well.
                    OnPropertyChanged("ContainPackateNumber");
                    // This runs after the field is set, so the refresh reads the new packages.
                    RefreshShippingStatus();
                }
            }
        }

        /// <summary>
        /// 获取所有订单的商品
        /// </summary>
        public ReadOnlyCollection<DHOrderProduct> ContainProducts
        {
            // Builds a new list on each read; an order whose ContainProducts is null adds nothing.
            // Example: orders with 2 and 3 products give 5.
            get { return new ReadOnlyCollection<DHOrderProduct>(ContainOrders.SelectMany(o => o.ContainProducts ?? Enumerable.Empty<DHOrderProduct>()).ToList()); }
        }

        /// <summary>
        /// 获取最早的下单时间
        /// </summary>
        public DateTime? StartedDate
        {
            // The LINQ Min over nullable dates skips nulls and gives null when there are no orders
            // or no dates, instead of throwing.
            get { return ContainOrders.Min(o => o.StartedDate); }
        }

        /// <summary>
        /// 获取最早的付款时间
        /// </summary>
        public DateTime? PayDate
        {
            get { return ContainOrders.Min(o => o.PayDate); }
        }

        /// <summary>
        /// 获取最早的发货期限
        /// </summary>
        public DateTime? DeliverTime
        {
            get { return ContainOrders.Min(o => o.DeliverTime); }
        }

        /// <summary>
        /// 获取订单总金额
        /// </summary>
        public double TotalPrice
        {
            // The sum over no orders is 0.
            get { return ContainOrders.Sum(o => o.TotalPrice); }
        }

        /// <summary>
        /// 获取买家选择的运输方式（各订单不同时以逗号分隔）
        /// </summary>
        public string ShippingType
        {
            // Distinct runs before joining, so orders with EMS, EMS and DHL give "EMS,DHL".
            get { return string.Join(",", ContainOrders.Select(o => o.ShippingType).Distinct()); }
        }

        /// <summary>
        /// 获取各订单的平台状态（显示名，不同时以逗号分隔）
        /// </summary>
        public string DisplayTotalStatus
        {
            get { return string.Join(",", ContainOrders.Select(o => DisplayHelper.GetDisplayName(o.Status)).Distinct()); }
        }

        /// <summary>
        /// 获取包裹数量
        /// </summary>
        public int ContainPackateNumber
        {
            get { return _containPackages == null ? 0 : _containPackages.Count; }
        }

        /// <summary>
        /// 获取发货状态（由包裹汇总）
        /// </summary>
        public DHShippingStatus ShippingStatus
        {
            get { return _shippingStatus; }
            private set
            {
                if (_shippingStatus != value)
                {
                    _shippingStatus = value;
                    OnPropertyChanged("ShippingStatus");
                    // IsException is computed from ShippingStatus, so it is announced along with
                    // it.
                    OnPropertyChanged("IsException");
                }
            }
        }

        /// <summary>
        /// 获取是否为异常订单（包裹提交出错）
        /// </summary>
        public bool IsException
        {
            get { return ShippingStatus == DHShippingStatus.Error; }
        }

        /// <summary>
        /// 使用包裹状态刷新合单的发货状态
        /// </summary>
        internal void RefreshShippingStatus()
        {
            // With no packages the stored status is left as it was.
            if (ContainPackages == null || ContainPackages.Count == 0)
            {
                return;
            }
            // Error outranks every other status: one failed package marks the whole invoice, and
            // ErrorMessage joins the distinct non-empty package messages, one per line.
            if (ContainPackages.Any(p => p.ShippingStatus == DHShippingStatus.Error))
            {
                ShippingStatus = DHShippingStatus.Error;
                ErrorMessage = string.Join(Environment.NewLine, ContainPackages.Where(p => !string.IsNullOrEmpty(p.ErrorMessage)).Select(p => p.ErrorMessage).Distinct());
            }
            else if (ContainPackages.All(p => p.ShippingStatus == DHShippingStatus.Unshipped))
            {
                ShippingStatus = DHShippingStatus.Unshipped;
            }
            else if (ContainPackages.All(p => p.ShippingStatus == DHShippingStatus.Shipped))
            {
                ShippingStatus = DHShippingStatus.Shipped;
            }
            else
            {
                // Any other mix lands here; for example, one Shipped and one Unshipped package
                // give PartShipped.
                ShippingStatus = DHShippingStatus.PartShipped;
            }
        }

        /// <summary>
        /// 由平台订单状态得到本地状态
        /// </summary>
        public static DHOrderLocalStatus GetLoaclStatus(DHOrderStatus status)
        {
            // Several platform statuses map to WaitSend and to Finish. Only the
            // seller-shipped-awaiting-confirmation status maps to SendOff, and any other status,
            // including unlisted ones, gives Other.
            switch (status)
            {
                case DHOrderStatus.TheSellerShippedReady:
                case DHOrderStatus.AfterAPartialRefundTheSellerShippedPreparation:
                case DHOrderStatus.BuyersCancelYourRefundRequest:
                case DHOrderStatus.SellerShippedPartially:
                    return DHOrderLocalStatus.WaitSend;
                case DHOrderStatus.TheSellerHasShippedWaitingForConfirmation:
                    return DHOrderLocalStatus.SendOff;
                case DHOrderStatus.BuyerToConfirmReceiptOfTheGoods:
                case DHOrderStatus.ExceedsAPredeterminedDeadlineAutomaticPayments:
                case DHOrderStatus.TradingSuccess:
                    return DHOrderLocalStatus.Finish;
                default:
                    return DHOrderLocalStatus.Other;
            }
        }
    }
}
