/*
 * Carries the details of one shipping service as a bindable object: text fields, flags,
 * delivery-day bounds, an ID, and arrays of service-type, package and carrier codes. Most setters
 * store the value and raise PropertyChanged only on a real change, using the event plumbing at the
 * end of the class. SurchargeApplicable and ValidForSellingFlow are plain properties that never
 * notify. The class is Serializable, and its listener field is excluded from serialization.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 配送方式的详细信息类型
    /// </summary>
    [Serializable]
    public class EbayShippingServiceDetails : INotifyPropertyChanged
    {
        #region Properties

        private string _description;
        /// <summary>
        /// 配送方式的描述
        /// </summary>
        public string Description
        {
            set
            {
                // Strings are compared by content, so replacing the description with an equal
                // string raises nothing. Going from null to an empty string does count as a
                // change.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
            get { return _description; }
        }

        private bool _dimensionsRequired;
        /// <summary>
        /// 物品配送是否需要除去包裹重量外的包裹尺寸
        /// </summary>
        public bool DimensionsRequired
        {
            set
            {
                if (_dimensionsRequired != value)
                {
                    _dimensionsRequired = value;
                    OnPropertyChanged("DimensionsRequired");
                }
            }
            get { return _dimensionsRequired; }
        }

        private bool _expeditedService;
        /// <summary>
        /// 该配送方式是否加急
        /// </summary>
        public bool ExpeditedService
        {
            set
            {
                if (_expeditedService != value)
                {
                    _expeditedService = value;
                    OnPropertyChanged("ExpeditedService");
                }
            }
            get { return _expeditedService; }
        }

        private bool _internationalService;
        /// <summary>
        /// 该方式是否为国际配送
        /// </summary>
        public bool InternationalService
        {
            set
            {
                // Flags are compared as bools, so only a real switch between true and false raises
                // the event.
                if (_internationalService != value)
                {
                    _internationalService = value;
                    OnPropertyChanged("InternationalService");
                }
            }
            get { return _internationalService; }
        }

        private EbayShippingTypeCode[] _serviceType;
        /// <summary>
        /// 配送类型
        /// </summary>
        public EbayShippingTypeCode[] ServiceType
        {
            set
            {
                // Code arrays are compared by reference and stored without copying. Assigning the
                // same array after editing it raises nothing, while a new array with equal
                // contents raises the event.
                if (_serviceType != value)
                {
                    _serviceType = value;
                    OnPropertyChanged("ServiceType");
                }
            }
            get { return _serviceType; }
        }

        private string _shippingService;
        /// <summary>
        /// 配送类型映射的文本
        /// </summary>
        public string ShippingService
        {
            set
            {
                if (_shippingService != value)
                {
                    // This text is stored independently of ShippingServiceID; the class does not
                    // keep the two in step.
                    _shippingService = value;
                    OnPropertyChanged("ShippingService");
                }
            }
            get { return _shippingService; }
        }

        private int _shippingServiceID;
        /// <summary>
        /// 配送方式代码
        /// </summary>
        public int ShippingServiceID
        {
            set
            {
                if (_shippingServiceID != value)
                {
                    // Equal IDs raise nothing. Zero, the int default, cannot be told apart from an
                    // ID that was never set.
                    _shippingServiceID = value;
                    OnPropertyChanged("ShippingServiceID");
                }
            }
            get { return _shippingServiceID; }
        }

        private int _shippingTimeMax;
        /// <summary>
        /// 最长配送天数
        /// </summary>
        public int ShippingTimeMax
        {
            set
            {
                // No relation to ShippingTimeMin is checked here, so the two bounds can be set in
                // either order without an intermediate error.
                if (_shippingTimeMax != value)
                {
                    _shippingTimeMax = value;
                    OnPropertyChanged("ShippingTimeMax");
                }
            }
            get { return _shippingTimeMax; }
        }

        private int _shippingTimeMin;
        /// <summary>
        /// 最短配送天数
        /// </summary>
        public int ShippingTimeMin
        {
            set
            {
                // These are plain ints with no range check in this class; negative numbers are
                // stored as given.
                if (_shippingTimeMin != value)
                {
                    _shippingTimeMin = value;
                    OnPropertyChanged("ShippingTimeMin");
                }
            }
            get { return _shippingTimeMin; }
        }

        private EbayShippingPackageCode[] _shippingPackag;
        /// <summary>
        /// 包裹单位代码列表
        /// </summary>
        public EbayShippingPackageCode[] ShippingPackag
        {
            set
            {
                if (_shippingPackag != value)
                {
                    // The notified name is the property's own name as declared, so name-based
                    // listeners must use ShippingPackag.
                    _shippingPackag = value;
                    OnPropertyChanged("ShippingPackag");
                }
            }
            get { return _shippingPackag; }
        }

        private EbayShippingCarrierCodeType[] _shippingCarrie;
        /// <summary>
        /// 配送方式对应的快递公司
        /// </summary>
        public EbayShippingCarrierCodeType[] ShippingCarrie
        {
            set
            {
                if (_shippingCarrie != value)
                {
                    _shippingCarrie = value;
                    OnPropertyChanged("ShippingCarrie");
                }
            }
            get { return _shippingCarrie; }
        }

        private bool _weightRequired;
        /// <summary>
        /// 是否需要重量
        /// </summary>
        public bool WeightRequired
        {
            set
            {
                if (_weightRequired != value)
                {
                    _weightRequired = value;
                    OnPropertyChanged("WeightRequired");
                }
            }
            get { return _weightRequired; }
        }

        private string _shippingCategory;
        /// <summary>
        /// 该字段卖家不用存储
        /// </summary>
        public string ShippingCategory
        {
            set
            {
                if (_shippingCategory != value)
                {
                    _shippingCategory = value;
                    OnPropertyChanged("ShippingCategory");
                }
            }
            get { return _shippingCategory; }
        }

        /// <summary>
        /// Starts false explicitly, matching the default. Unlike the properties above, setting it
        /// neither compares nor notifies, so bound views are not told of a change.
        /// </summary>
        private bool _surchargeApplicable = false;
        /// <summary>
        /// 不在API data文件中，由GTA维护 
        /// </summary>
        public bool SurchargeApplicable
        {
            get { return _surchargeApplicable; }
            set { _surchargeApplicable = value; }
        }
        /// <summary>
        /// 本条数据是否在易趣上销售流程中可用
        /// </summary>
        public bool ValidForSellingFlow { get; set; }


        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Excluding the delegate from serialization means serialized copies carry no subscribers,
        /// and deserialized instances start without any.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 通知UI属性发生了变化
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // A notification is raised only when at least one handler is attached, with this
            // instance as the sender.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        } 
        #endregion
    }
}
