/*
 * Wraps one order product as a line in a package, with a shipped quantity that may be only part of
 * the order quantity, and with its own shipping status. The constructor derives the initial status
 * from the owning order's status. Every later change of that status asks the owning package to
 * recompute its own status, which keeps package and product in step.
 */
using System;
using JSON.GTA.Entity;
using System.ComponentModel;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// 包裹产品（可选择订单的部分产品）
    /// </summary>
    public class DHPackageProduct : INotifyPropertyChanged, IQuantity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ownerPackage">所属包裹</param>
        /// <param name="orderProduct">订单产品</param>
        public DHPackageProduct(DHPackage ownerPackage, DHOrderProduct orderProduct)
            : this(ownerPackage, orderProduct, orderProduct.Quantity)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ownerPackage">所属包裹</param>
        /// <param name="orderProduct">订单产品</param>
        /// <param name="quantity">产品数量</param>
        public DHPackageProduct(DHPackage ownerPackage, DHOrderProduct orderProduct, int quantity)
        {
            // Only the order product is checked for null. The owner package is stored as given,
            // although the ShippingStatus setter calls into it whenever the status changes.
            if (orderProduct == null)
                throw new ArgumentNullException("orderProduct");

            this.OwnerPackage = ownerPackage;
            this.OrderProduct = orderProduct;
            // This must come after OrderProduct is assigned, because the Quantity setter reads
            // OrderProduct.Quantity as its upper bound. A quantity of 0 equals the field's initial
            // value, so it skips the range check and leaves Quantity at 0.
            this.Quantity = quantity;

            // The order's status is read through OrderProduct.OwnerOrder, so that owner must be
            // set. Four order statuses count as shipped, and every other one starts the product as
            // unshipped. The value is assigned through the property, so the package refresh runs
            // here if it differs from the field's default.
            switch (orderProduct.OwnerOrder.Status)
            {
                case DHOrderStatus.TheSellerHasShippedWaitingForConfirmation:
                case DHOrderStatus.TradingWaitingForAppraisal:
                case DHOrderStatus.RefusedToSend:
                case DHOrderStatus.TradingSuccess:
                    this.ShippingStatus = DHShippingStatus.Shipped;
                    break;
                default:
                    this.ShippingStatus = DHShippingStatus.Unshipped;//默认情况下都是未发货
                    break;
            }
        }

        /// <summary>
        /// 所属包裹
        /// </summary>
        public DHPackage OwnerPackage { get; private set; }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性更改事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 激活属性更改事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 订单产品
        /// </summary>
        public DHOrderProduct OrderProduct { get; private set; }

        private int _quantity;
        /// <summary>
        /// 装运数量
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
                    // For example, with an order quantity of 5, values 1 through 5 are accepted
                    // and 6 throws. The bound is read only at each assignment, so a later change
                    // to the order quantity is not re-checked against existing package lines.
                    if (value < 1 || value > this.OrderProduct.Quantity)
                        throw new ArgumentOutOfRangeException("Quantity");

                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        private DHShippingStatus _shippingStatus;
        /// <summary>
        /// 发货状态（注意：此项配置改变后将导致包裹的状态从 未发货 到 部分发货/已发货）
        /// </summary>
        public DHShippingStatus ShippingStatus
        {
            get
            {
                return _shippingStatus;
            }
            set
            {
                if (_shippingStatus != value)
                {
                    _shippingStatus = value;
                    // This product's own notification fires before the package refresh, and the
                    // refresh runs only on a real change.
                    OnPropertyChanged("ShippingStatus");

                    //发货状态改变时，应当刷新其关联包裹的状态
                    this.OwnerPackage.RefreshShippingStatus();
                }
            }
        }

        private string _message;
        /// <summary>
        /// 附加信息
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
    }
}
