/*
 * Models one shipping package of an invoice: tracking and carrier data, sender details, weight and
 * cost, upload state, and a read-only list of product records with their quantities. Properties
 * raise PropertyChanged on real changes, and several also push the change outward. Setting the
 * product list recomputes ItemNumber. Changing the tracking number or carrier calls the owning
 * invoice's HandLogisticsState, and changing ShippingStatus calls the owning invoice's
 * RefreshShippingStatus. RefreshShippingStatus derives the package status from its products, and
 * each product calls it when its own status changes, so a product status change can cascade up to
 * the invoice. Clone copies a subset of the properties into a new package.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 包裹
    /// </summary>
    public class EbayPackage : INotifyPropertyChanged
    {
        #region 字段

        private string _packageId;
        private string _logisticsCompany;
        private string _trackingNumber;
        private string _shippingType;
        private string _shippingCarrierUsed;
        private double _tradePrice;
        private string _tradeName;
        private string _tradeNameCN;
        private string _shippingRemark;
        private string _localShippingRemark;
        private double? _grossWeight;
        /// <summary>
        /// Holds the product records. The collection is replaced as a whole through the property
        /// and never edited here, and the setter compares references, so only a different
        /// collection object triggers the recount.
        /// </summary>
        private ReadOnlyCollection<EbayPackageProduct> _packageProduct;
        private int _itemNumber;
        private double _shippingServiceCost;
        /// <summary>
        /// Back-reference to the owning invoice. While it is null, the setters that notify the
        /// invoice skip that step.
        /// </summary>
        private EbayInvoice _ownerInvoice;
        private int _deliveryCount;
        private bool _isAlreadyUpload;
        private string _uploadErrorMessage;
        private DateTime? _goodsSendTime;
        private EbayPackageUploadStatus _shippingStatus;
        private string _accountID;
        private string _accountName;
        private string _accountAddress;
        private string _returnPostOffice;

        #endregion

        #region 属性通知

        /// <summary>
        /// Handlers are kept in this field so NonSerialized can keep them out of formatters that
        /// honour the attribute.
        /// </summary>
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
            // No handlers means a null delegate, and no event is raised.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #region 属性

        /// <summary>
        /// 获取或设置包裹标示
        /// </summary>
        public string PackageId
        {
            get { return _packageId; }
            set
            {
                // As with every setter here, the event fires only after the field is stored and
                // only when the value changed.
                if (_packageId != value)
                {
                    _packageId = value;
                    OnPropertyChanged("PackageId");
                }
            }
        }

        /// <summary>
        /// 物流公司
        /// </summary>
        public string LogisticsCompany
        {
            get { return _logisticsCompany; }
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
        /// 获取或设置物流单号
        /// </summary>
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                    // The invoice is told only after this package's own event, and only when an
                    // owner is attached. A package not yet linked to an invoice changes without
                    // notifying any invoice.
                    if (OwnerInvoice != null)
                    {
                        OwnerInvoice.HandLogisticsState();
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置配送方式
        /// </summary>
        public string ShippingType
        {
            get { return _shippingType; }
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
        /// 获取或设置港货承运商代码
        /// </summary>
        public string ShippingCarrierUsed
        {
            get { return _shippingCarrierUsed; }
            set
            {
                if (_shippingCarrierUsed != value)
                {
                    _shippingCarrierUsed = value;
                    OnPropertyChanged("ShippingCarrierUsed");
                    // As with TrackingNumber, a carrier change calls HandLogisticsState on the
                    // owner when one is attached.
                    if (OwnerInvoice != null)
                    {
                        OwnerInvoice.HandLogisticsState();
                    }
                }
            }
        }


        /// <summary>
        /// 订单金额
        /// </summary>
        public double TradePrice
        {
            get { return _tradePrice; }
            set
            {
                // Exact double comparison: any difference, however small, counts as a change.
                if (_tradePrice != value)
                {
                    _tradePrice = value;
                    OnPropertyChanged("TradePrice");
                }
            }
        }

        /// <summary>
        /// 订单货物名称
        /// </summary>
        public string TradeName
        {
            get { return _tradeName; }
            set
            {
                if (_tradeName != value)
                {
                    _tradeName = value;
                    OnPropertyChanged("TradeName");
                }
            }
        }

        /// <summary>
        /// 订单货物中文名称
        /// </summary>
        public string TradeNameCN
        {
            get { return _tradeNameCN; }
            set
            {
                if (_tradeNameCN != value)
                {
                    _tradeNameCN = value;
                    OnPropertyChanged("TradeNameCN");
                }
            }
        }

        /// <summary>
        /// 获取或设置发件备注
        /// </summary>
        public string ShippingRemark
        {
            get { return _shippingRemark; }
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
        /// 获取或设置本地发件备注
        /// </summary>
        public string LocalShippingRemark
        {
            get { return _localShippingRemark; }
            set
            {
                if (_localShippingRemark != value)
                {
                    _localShippingRemark = value;
                    OnPropertyChanged("LocalShippingRemark");
                }
            }
        }

        /// <summary>
        /// 获取或设置毛重
        /// </summary>
        public double? GrossWeight
        {
            get { return _grossWeight; }
            set
            {
                // Lifted comparison on double?: null to null raises nothing. A NaN stored here
                // compares unequal to itself, so assigning NaN again raises the event each time.
                if (_grossWeight != value)
                {
                    _grossWeight = value;
                    OnPropertyChanged("GrossWeight");
                }
            }
        }

        /// <summary>
        /// 获取或设置包裹包含的物品
        /// </summary>
        public ReadOnlyCollection<EbayPackageProduct> PackageProduct
        {
            get { return _packageProduct; }
            set
            {
                // Compares collection references, not contents, so reassigning the same collection
                // after its items changed does not recount ItemNumber.
                if (_packageProduct != value)
                {
                    _packageProduct = value;
                    OnPropertyChanged("PackageProduct");
                    if (value != null)
                    {
                        // ItemNumber is the sum of the product quantities; for example, records
                        // with quantities 2 and 3 give 5, and a null list gives 0. Product
                        // statuses are not re-read here, so ShippingStatus keeps its old value
                        // until RefreshShippingStatus runs.
                        ItemNumber = value.Sum(p => p.Quantity);
                    }
                    else
                    {
                        ItemNumber = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置商品数量
        /// </summary>
        public int ItemNumber
        {
            // ItemNumber can also be set publicly, so a value assigned here can differ from the
            // sum over PackageProduct until the list is next replaced.
            get { return _itemNumber; }
            set
            {
                if (_itemNumber != value)
                {
                    _itemNumber = value;
                    OnPropertyChanged("ItemNumber");
                }
            }
        }

        /// <summary>
        /// 获取或设置运费金额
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
        /// 获取或设置本包漫所属的物品单
        /// </summary>
        public EbayInvoice OwnerInvoice
        {
            get { return _ownerInvoice; }
            set
            {
                // Setting the owner does not itself call HandLogisticsState or
                // RefreshShippingStatus. The invoice is contacted only by later tracking, carrier
                // or status changes.
                if (_ownerInvoice != value)
                {
                    _ownerInvoice = value;
                    OnPropertyChanged("OwnerInvoice");
                }
            }
        }

        /// <summary>
        /// 获取或设置配货次数
        /// </summary>
        public int DeliveryCount
        {
            // DeliveryCount is stored as given; nothing in this class increments it.
            get { return _deliveryCount; }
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
        /// 获取或设置指示本包裹是否已经上传
        /// </summary>
        public bool IsAlreadyUpload
        {
            get { return _isAlreadyUpload; }
            set
            {
                if (_isAlreadyUpload != value)
                {
                    _isAlreadyUpload = value;
                    OnPropertyChanged("IsAlreadyUpload");
                }
            }
        }

        /// <summary>
        /// 获取或设置上传错误原因
        /// </summary>
        public string UploadErrorMessage
        {
            get { return _uploadErrorMessage; }
            set
            {
                if (_uploadErrorMessage != value)
                {
                    _uploadErrorMessage = value;
                    OnPropertyChanged("UploadErrorMessage");
                }
            }
        }

        /// <summary>
        /// 获取或设置发货时间
        /// </summary>
        public DateTime? GoodsSendTime
        {
            get { return _goodsSendTime; }
            set
            {
                // null for a package not yet sent; null to null raises nothing.
                if (_goodsSendTime != value)
                {
                    _goodsSendTime = value;
                    OnPropertyChanged("GoodsSendTime");
                }
            }
        }

        /// <summary>
        /// 获取或设置包裹发货状态属性
        /// </summary>
        public EbayPackageUploadStatus ShippingStatus
        {
            get { return _shippingStatus; }
            set
            {
                if (_shippingStatus != value)
                {
                    _shippingStatus = value;
                    OnPropertyChanged("ShippingStatus");
                    // The package's event is raised before the invoice refresh. The refresh
                    // happens only on a real change, so a product update that leaves the derived
                    // status the same does not reach the invoice.
                    if (OwnerInvoice != null)
                    {
                        OwnerInvoice.RefreshShippingStatus();
                    }
                }
            }
        }

        #region 发件人信息

        /// <summary>
        /// 发件用户ID标识
        /// </summary>
        public string AccountID
        {
            // Sender identity fields are plain values with no link to the invoice or the products.
            get { return _accountID; }
            set
            {
                if (_accountID != value)
                {
                    _accountID = value;
                    OnPropertyChanged("AccountID");
                }
            }
        }

        /// <summary>
        /// 获取或设置发件人姓名
        /// </summary>
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                if (_accountName != value)
                {
                    _accountName = value;
                    OnPropertyChanged("AccountName");
                }
            }
        }

        /// <summary>
        /// 获取或设置发件人地址
        /// </summary>
        public string AccountAddress
        {
            get { return _accountAddress; }
            set
            {
                if (_accountAddress != value)
                {
                    _accountAddress = value;
                    OnPropertyChanged("AccountAddress");
                }
            }
        }
        #endregion 


        /// <summary>
        /// 获取或设置退货邮局名称
        /// </summary>
        public string ReturnPostOffice
        {
            get { return _returnPostOffice; }
            set
            {
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        #endregion 

        #region 方法

        /// <summary>
        /// 刷新本包裹的货物状态信息
        /// </summary>
        public void RefreshShippingStatus()
        {
            // The flags record which product statuses occur. Any other status, such as PartShipped
            // on a product, sets no flag.
            var unshippedExist = false;
            var shippedExist = false;
            var errorExist = false;
            // With no product list, the method returns without touching ShippingStatus.
            if (PackageProduct != null)
            {
                // Each product record counts once whatever its Quantity, so one shipped record of
                // quantity 1 and one unshipped record of quantity 10 still give PartShipped.
                foreach (EbayPackageProduct packageItem in PackageProduct)
                {
                    switch (packageItem.ShippingStatus)
                    {
                        case EbayPackageUploadStatus.Shipped:
                            shippedExist = true;
                            break;
                        case EbayPackageUploadStatus.Error:
                            errorExist = true;
                            break;
                        case EbayPackageUploadStatus.Unshipped:
                            unshippedExist = true;
                            break;
                    }
                }

                // Error outranks Unshipped: any errored product gives Error, or PartShipped when
                // at least one product is also Shipped. For example, Shipped and Error give
                // PartShipped, while Error and Unshipped give Error.
                if (errorExist)
                {
                    if (shippedExist)
                    {
                        ShippingStatus = EbayPackageUploadStatus.PartShipped;
                    }
                    else
                    {
                        ShippingStatus = EbayPackageUploadStatus.Error;
                    }
                }
                else
                {
                    // Without errors, Unshipped plus Shipped gives PartShipped, and Unshipped
                    // alone gives Unshipped.
                    if (unshippedExist)
                    {
                        if (shippedExist)
                        {
                            ShippingStatus = EbayPackageUploadStatus.PartShipped;
                        }
                        else
                        {
                            ShippingStatus =  EbayPackageUploadStatus.Unshipped;
                        }
                    }
                    else
                    {
                        // Reached when no product is Unshipped or Error, including an empty list,
                        // which is therefore reported as Shipped.
                        ShippingStatus = EbayPackageUploadStatus.Shipped;
                    }
                }
            }
        }

        /// <summary>
        /// 克隆包裹
        /// </summary>
        /// <returns></returns>
        public EbayPackage Clone()
        {
            // Initializer assignments run in the order listed. OwnerInvoice is set after
            // TrackingNumber and ShippingCarrierUsed, so those two do not call the invoice while
            // cloning. ShippingStatus comes after OwnerInvoice, so it does call
            // RefreshShippingStatus on the invoice when it differs from the default.
            // PackageProduct is the same collection object, whose records keep whatever
            // OwnerPackage they were created with, and ItemNumber is recomputed from it.
            // Properties not listed, such as the sender fields, LogisticsCompany, the trade data,
            // DeliveryCount, the upload state and GoodsSendTime, stay at their defaults.
            return new EbayPackage
            {
                PackageId = PackageId,
                TrackingNumber = TrackingNumber,
                ShippingType = ShippingType,
                ShippingCarrierUsed = ShippingCarrierUsed,
                ShippingRemark= ShippingRemark,
                LocalShippingRemark = LocalShippingRemark,
                GrossWeight = GrossWeight,
                PackageProduct = PackageProduct,
                ShippingServiceCost = ShippingServiceCost,
                OwnerInvoice = OwnerInvoice,
                ShippingStatus = ShippingStatus
            };
        }
        #endregion 
    }
}
