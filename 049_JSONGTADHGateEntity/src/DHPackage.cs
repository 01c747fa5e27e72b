/*
 * Models a shipment package belonging to a `DHInvoice`, as a change-notifying object. A package
 * can be created bare, from an id and owner, or converted from a `DHOrder` whose products become
 * `DHPackageProduct` entries. Assigning `ContainProducts` drives the derived state: the total
 * quantity, a shipping type chosen when none is set, and a shipping status summarised from the
 * products. That status change is then pushed up to the owning invoice through its
 * `RefreshShippingStatus`.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHGate包裹
    /// </summary>
    public class DHPackage : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private long _packageId;
        private int _deliveryCount;
        private string _errorMessage;
        private string _shippingType;
        private string _trackingNumber;
        private string _logisticsCompany;
        private string _shippingRemark;
        private double? _grossWeight;
        private string _localRemark;
        /// <summary>
        /// Replaced only as a whole through the `ContainProducts` setter, which recomputes the
        /// count, shipping type and status each time.
        /// </summary>
        private ReadOnlyCollection<DHPackageProduct> _containProducts;
        private int _containProductNumber;
        private DHShippingStatus _shippingStatus;
        private string _postAccountId;
        private string _postAccountName;
        private string _postAccountAddress;
        private string _returnPostOffice;

        /// <summary>
        /// 获取包裹所有者
        /// </summary>
        public DHInvoice OwnerInvoice { get; private set; }

        /// <summary>
        /// 构造包裹实例
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="ownerInvoice"></param>
        public DHPackage(long packageId, DHInvoice ownerInvoice)
        {
            // Zero and negative ids are rejected. The owner is required because `ShippingStatus`
            // changes call back into it.
            if (packageId <= 0)
            {
                throw new ArgumentOutOfRangeException("packageId");
            }
            if (ownerInvoice == null)
            {
                throw new ArgumentNullException("ownerInvoice");
            }

            PackageId = packageId;
            OwnerInvoice = ownerInvoice;
        }

        /// <summary>
        /// 将订单转换为包裹的构造函数
        /// </summary>
        /// <param name="ownerInvoice">包裹所有者</param>
        /// <param name="order">订单数据来源</param>
        public DHPackage(DHInvoice ownerInvoice, DHOrder order)
            : this(order.OrderId, ownerInvoice)
        {
            // The order's shipping type is copied before the products are assigned, so the
            // automatic choice in the `ContainProducts` setter runs only when the order's value is
            // null, empty or whitespace.
            this.ShippingType = order.ShippingType;
            this.TrackingNumber = order.TrackingNumber;

            // The order's `ContainProducts` must be non-null here, or reading `Count` throws. An
            // order with no products yields an empty package whose status is left unchanged.
            DHPackageProduct[] newProducts = new DHPackageProduct[order.ContainProducts.Count];
            for (int i = 0; i < newProducts.Length; i++)
            {
                newProducts[i] = new DHPackageProduct(this, order.ContainProducts[i]);
            }
            // A single assignment makes the setter compute the count, shipping type and status
            // once for the full product list.
            ContainProducts = new ReadOnlyCollection<DHPackageProduct>(newProducts);
        }

        /// <summary>
        /// Leaves `PackageId` at 0 and `OwnerInvoice` null, skipping both checks in the validating
        /// constructor.
        /// </summary>
        public DHPackage()
        {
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
            var propertyChanged = _propertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取或设置包裹ID
        /// </summary>
        public long PackageId
        {
            get
            {
                return _packageId;
            }
            set
            {
                if (_packageId != value)
                {
                    _packageId = value;
                    OnPropertyChanged("PackageId");
                }
            }
        }
        /// <summary>
        /// 获取或设置包裹的配货次数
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
        /// <summary>
        /// 获取或设置错误消息
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }
        /// <summary>
        /// 获取或设置包裹预计使用的物流渠道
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
        /// 获取或设置物流公司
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
        /// <summary>
        /// 获取或设置物流备注
        /// </summary>
        public string ShippingRemark
        {
            get
            {
                return _shippingRemark;
            }
            set
            {
                if (_shippingRemark != value)
                {
                    _shippingRemark = value;
                    OnPropertyChanged("ShippingRemark");
                }
            }
        }
        /// <summary>
        /// 获取或设置毛重
        /// </summary>
        public double? GrossWeight
        {
            get
            {
                return _grossWeight;
            }
            set
            {
                if (_grossWeight != value)
                {
                    _grossWeight = value;
                    OnPropertyChanged("GrossWeight");
                }
            }
        }
        /// <summary>
        /// 获取或设置本地备注
        /// </summary>
        public string LocalRemark
        {
            get
            {
                return _localRemark;
            }
            set
            {
                if (_localRemark != value)
                {
                    _localRemark = value;
                    OnPropertyChanged("LocalRemark");
                }
            }
        }
        /// <summary>
        /// 获取或设置包裹中包含的产品
        /// </summary>
        public ReadOnlyCollection<DHPackageProduct> ContainProducts
        {
            get
            {
                return _containProducts;
            }
            set
            {
                if (_containProducts != value)
                {
                    _containProducts = value;
                    // This event fires before `ContainProductNumber` and `ShippingStatus` are
                    // updated, so handlers see the old count and status at that point.
                    OnPropertyChanged("ContainProducts");
                    if (_containProducts != null)
                    {
                        // The sum of quantities across products, so two lines with quantities 1
                        // and 4 give 5.
                        ContainProductNumber = _containProducts.Sum((p) => p.Quantity);
                        
                        if (string.IsNullOrWhiteSpace(ShippingType) && _containProducts.Count > 0) // 如果没有物流方式则自动生成一个
                        {
                            // Groups products by their order product's shipping type and takes the
                            // key of the smallest group. For types A, A, B, the result is B. When
                            // counts tie, the group met first in product order wins, because
                            // `OrderBy` keeps the original order of equal elements. The chosen key
                            // can be null if the order products carry none.
                            ShippingType = _containProducts.GroupBy((p) => p.OrderProduct.ShippingType)
                                .OrderBy((i) => i.Count()).First().Key;
                        }
                    }
                    else
                    {
                        ContainProductNumber = 0;
                    }
                    // Runs on every real change, including null. With a null or empty list it
                    // changes nothing, so the previous status stays.
                    RefreshShippingStatus();
                }
            }
        }
        /// <summary>
        /// 获取或设置包裹中包含的产品的数量
        /// </summary>
        public int ContainProductNumber
        {
            get
            {
                return _containProductNumber;
            }
            // This setter is public, unlike the computed count on `DHOrder`, so a caller can set a
            // value that no longer matches the products until the next `ContainProducts`
            // assignment.
            set
            {
                if (_containProductNumber != value)
                {
                    _containProductNumber = value;
                    OnPropertyChanged("ContainProductNumber");
                }
            }
        }
        /// <summary>
        /// 获取或设置发货状态
        /// </summary>
        public DHShippingStatus ShippingStatus
        {
            get
            {
                return _shippingStatus;
            }
            private set
            {
                if (_shippingStatus != value)
                {
                    _shippingStatus = value;
                    OnPropertyChanged("ShippingStatus");
                    // Runs only on a real change and after this package's own event, so the
                    // invoice recomputes from the package's new status.
                    OwnerInvoice.RefreshShippingStatus();
                }
            }
        }

        /// <summary>
        /// 使用汇总的包裹商品来刷新包裹状态
        /// </summary>
        internal void RefreshShippingStatus()
        {
            // Empty or null product lists return early, leaving `ShippingStatus` and
            // `ErrorMessage` as they were.
            if (ContainProducts != null && ContainProducts.Count > 0)
            {
                bool hasUnshipped = false;
                bool hasShipped = false;
                bool hasError = false;
                foreach (var item in ContainProducts)
                {
                    // Product statuses other than these three set no flag.
                    switch (item.ShippingStatus)
                    {
                        case DHShippingStatus.Unshipped:
                            hasUnshipped = true;
                            break;
                        case DHShippingStatus.Shipped:
                            hasShipped = true;
                            break;
                        case DHShippingStatus.Error:
                            hasError = true;
                            break;
                    }
                }

                // Any single error outranks everything else: with statuses Shipped, Error and
                // Unshipped the package is Error.
                if (hasError)
                {
                    ShippingStatus = DHShippingStatus.Error;
                    // Joins the distinct non-empty product messages, one per line. Two products
                    // reporting the same message produce it once. `ErrorMessage` is written only
                    // on this path.
                    ErrorMessage = string.Join(Environment.NewLine, ContainProducts.Where(s => !string.IsNullOrEmpty(s.Message)).Select(s => s.Message).Distinct());
                }
                else
                {
                    if (hasUnshipped)
                    {
                        if (hasShipped)
                        {
                            // Statuses Shipped and Unshipped together give `PartShipped`.
                            ShippingStatus = DHShippingStatus.PartShipped;
                        }
                        else
                        {
                            ShippingStatus = DHShippingStatus.Unshipped;
                        }
                    }
                    else
                    {
                        // Reached when no product is Unshipped or Error, including when every
                        // product has a status that matched no case above.
                        ShippingStatus = DHShippingStatus.Shipped;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置馈赠账号ID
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

        /// <summary>
        /// 获取或设置馈赠账号姓名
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

        /// <summary>
        /// 获取或设置馈赠账户地址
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

        /// <summary>
        /// 获取或设置只有国内查找物流时报错时，返回的国内物流地点的值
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
    }
}
