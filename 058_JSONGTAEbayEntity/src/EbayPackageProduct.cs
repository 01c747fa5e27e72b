/*
 * Records how many units of one item go into one package, with a per-record shipping status and a
 * note. Changing the status makes the owning package recompute its own status, which can in turn
 * refresh the package's invoice. The constructors seed the status from the item's order: Shipped
 * when the order has a shipped time, otherwise Unshipped.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 包裹的商品记录
    /// </summary>
    public class EbayPackageProduct : INotifyPropertyChanged, IQuantity
    {
        #region 字段

        private int _quantity;
        private EbayPackageUploadStatus _packageStatus;
        private string _message;
        #endregion 

        #region 属性通知

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性修改通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 通知属性修改
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #region 属性

        /// <summary>
        /// 这个包裹的实体
        /// </summary>
        public EbayPackage OwnerPackage { get; private set; }

        /// <summary>
        ///  与这个记录有关的交易货物的实体
        /// </summary>
        public EbayItem EbayItem{ get; private set; }

        /// <summary>
        /// 包裹中的该货物的数量
        /// </summary>
        public int Quantity
        {
            get { return _quantity; }
            set
            {
                // A quantity change raises only this record's event. The package's ItemNumber is
                // recomputed only when its PackageProduct collection is replaced.
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        /// <summary>
        /// 包裹发货状态
        /// </summary>
        public EbayPackageUploadStatus ShippingStatus
        {
            get { return _packageStatus; }
            set
            {
                if (_packageStatus != value)
                {
                    _packageStatus = value;
                    OnPropertyChanged("ShippingStatus");
                    // OwnerPackage must be non-null here, including during construction, because
                    // every real status change calls into it.
                    OwnerPackage.RefreshShippingStatus();
                }
            }
        }

        /// <summary>
        /// 发货记录备注
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        #endregion 

        #region 构造
        /// <summary>
        /// 构造一个包裹物品记录实体
        /// </summary>
        /// <param name="ownerPackage">继承类构造参数</param>
        /// <param name="itemType">询价物的实体</param>
        public EbayPackageProduct(EbayPackage ownerPackage, EbayItem itemType)
            : this(ownerPackage, itemType, itemType.QuantityPurchased)
        {
        }

        /// <summary>
        /// ownerPackage is stored before the null check on itemType and is needed by the status
        /// assignment below. itemType must also have an OwnerOrder, which is read to pick the
        /// initial status.
        /// </summary>
        public EbayPackageProduct(EbayPackage ownerPackage, EbayItem itemType, int quantity)
        {
            OwnerPackage = ownerPackage;
            // The two-argument constructor reads itemType.QuantityPurchased before this check is
            // reached, so that overload also needs a non-null item.
            if (itemType == null)
                throw new ArgumentNullException("transactionItemtype");
            EbayItem = itemType;
            // No handlers can be attached yet, so these assignments raise no events to outside
            // listeners. Only the package refresh in the ShippingStatus setter has an effect.
            Quantity = quantity;

            // 由于是新创建，设置初始状态时需要考察原始订单情况，
            // 如果原始订单已经发货，则发货状态为已经发货
            if (EbayItem.OwnerOrder.ShippedTime.HasValue)
            {
                ShippingStatus = EbayPackageUploadStatus.Shipped;
            }
            else
            {
                ShippingStatus = EbayPackageUploadStatus.Unshipped;
            }
        }
        #endregion 
    }
}
