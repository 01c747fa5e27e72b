/*
 * Holds the settings of one quick-shipping template together with, per shop, the sender, pickup
 * and return address choices that go with it. QuickTemplateInfo is a plain serializable settings
 * object; its members marked XmlIgnore (Id, IsEmpty, OrderFilter, UseShopsName) are neither
 * written nor read by XmlSerializer, so after loading from XML they hold their defaults. Its
 * ShopAddressInfo array carries ShopAddress entries, which raise PropertyChanged on each real
 * change of selection, load state, address data or address ids so a bound view can refresh.
 * QuickShopAddress adds return, reship and pickup flags and, through IDataErrorInfo, reports which
 * required address ids are still missing.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 快捷发货模板设置
    /// </summary>
    [Serializable]
    public class QuickTemplateInfo
    {
        /// <summary>
        /// 快捷发货模板的ID
        /// </summary>
        [XmlIgnore]
        public Guid Id { get; set; }

        /// <summary>
        /// Starts at 9999, so a template made with the parameterless constructor, or read from XML
        /// that has no Weights value, reports 9999 until a weight is assigned.
        /// </summary>
        private int _weights = 9999;
        /// <summary>
        /// 包裹重量（g）
        /// </summary>
        public int Weights
        {
            get { return _weights; }
            set
            {
                // The guard only skips writing an equal value; QuickTemplateInfo does not
                // implement INotifyPropertyChanged, so no binding is told when this or the other
                // guarded properties change.
                if (_weights != value)
                {
                    _weights = value;
                }
            }
        }
        /// <summary>
        /// 模板文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 是否为空
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty { get; private set; }

        /// <summary>
        /// 订单生成条件
        /// </summary>
        [XmlIgnore]
        public OrderFilter OrderFilter { get; set; }

        /// <summary>
        /// 使用店铺的名字
        /// </summary>
        [XmlIgnore]
        public string UseShopsName { get; set; }

        /// <summary>
        /// 空设置
        /// </summary>
        public static QuickTemplateInfo Empty
        {
            // Returns one shared instance, so every caller gets the same object and any change
            // made through one reference is seen through all of them.
            get { return _empty; }
        }

        public static string EmptyName = "快捷发货设置";

        /// <summary>
        /// Built by a static field initializer, so it exists before any member of the class is
        /// first used; the object initializer can set IsEmpty because it runs inside the class,
        /// where the private setter is reachable. In the code shown this is the only place IsEmpty
        /// becomes true, and since IsEmpty is XmlIgnore a template loaded from XML has it false, so
        /// testing IsEmpty tells the shared Empty object apart from real templates.
        /// </summary>
        private static QuickTemplateInfo _empty = new QuickTemplateInfo
        {
            IsEmpty = true
        };

        /// <summary>
        /// 物流服务的Id
        /// </summary>
        public string LogisticsServiceId { get; set; }

        /// <summary>
        /// 物流服务的名称
        /// </summary>
        public string LogisticsServiceName { get; set; }

        /// <summary>
        /// 是否支持揽件
        /// </summary>
        private bool _isPickup;
        /// <summary>
        /// Same pattern as Weights: the value is stored as given and no change event is raised.
        /// </summary>
        public bool IsPickup
        {
            get { return _isPickup; }
            set
            {
                if (_isPickup != value)
                {
                    _isPickup = value;
                }
            }
        }

        /// <summary>
        /// 是否不走中国邮政
        /// </summary>
        private bool _isChinaPost;
        /// <summary>
        /// The getter and setter pass the value straight to _isChinaPost without inverting it, so
        /// the stored field holds exactly the NoChinaPost value.
        /// </summary>
        public bool NoChinaPost
        {
            get { return _isChinaPost; }
            set
            {
                if (_isChinaPost != value)
                {
                    _isChinaPost = value;
                }
            }
        }

        /// <summary>
        /// 退件设置
        /// </summary>
        private UndeliverableDecision _isRefund = UndeliverableDecision.Return;
        /// <summary>
        /// Holds an UndeliverableDecision rather than a bool; it starts at
        /// UndeliverableDecision.Return, so a template read from XML without this value keeps
        /// Return.
        /// </summary>
        public UndeliverableDecision IsRefund
        {
            get { return _isRefund; }
            set
            {
                if (_isRefund != value)
                {
                    _isRefund = value;
                }
            }
        }

        /// <summary>
        /// 订单过滤器的ID
        /// </summary>
        public Guid OrderFilterId { get; set; }

        /// <summary>
        /// 国内物流单号
        /// </summary>
        public string DomesticTrackingNo { get; set; }

        /// <summary>
        /// 国内物流公司ID
        /// </summary>
        public Int64 DomesticLogisticsCompanyId { get; set; }

        /// <summary>
        /// 国内物流公司名称
        /// </summary>
        public string DomesticLogisticsCompany { get; set; }

        /// <summary>
        /// 物流公司所在物流方式的的ID
        /// </summary>
        public int LogisticsWayServiceId { get; set; }


        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDateTime { get; set; }

        /// <summary>
        /// 更新日期
        /// </summary>
        public DateTime UpdateDateTime { get; set; }

        /// <summary>
        /// 订单生成条件（店铺Id，寄件地址Id，揽件模板Id 退件模板的Id）
        /// </summary>
        public ShopAddress[] ShopAddressInfo { get; set; }

        /// <summary>
        /// 是否包含电池  
        /// </summary>
        public Boolean IsContainsBattery { get; set; }

        /// <summary>
        /// 是否无偏气压表
        /// </summary>
        public Boolean IsAneroidMarkup { get; set; }

        /// <summary>
        /// 是否只装电池或者纽扣电池
        /// </summary>
        public Boolean IsOnlyBattery { get; set; }

        /// <summary>
        /// 是否启用此模板
        /// </summary>
        public Boolean IsEnable { get; set; }

        /// <summary>
        /// 是否易碎品
        /// </summary>
        public Boolean IsBreakable { get; set; }

        /// <summary>
        /// 是否是特货
        /// </summary>
        public Boolean ContainsSpecialGoods { get; set; }

        /// <summary>
        /// 是否自定义运费计算
        /// </summary>
        public Boolean IsCustomFreight { get; set; }

        /// <summary>
        /// 自定义运费计算包裹重量
        /// </summary>
        public Int32 CustomPackageWeight { get; set; }


        /// <summary>
        /// 物流数据json
        /// </summary>
        public string FreightData { get; set; }
    }
    /// <summary>
    /// 店铺地址
    /// </summary>
    [Serializable]
    public class ShopAddress : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization of this [Serializable]
        /// class, so after deserialization the field is null and views must subscribe again;
        /// XmlSerializer never writes private fields anyway.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit accessors store subscribers in _propertyChanged, the same field that
        /// OnPropertyChanged invokes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null test covers an object with no subscribers, such as one just constructed or
            // just deserialized, where raising would otherwise throw.
            if (_propertyChanged != null) _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create entries of ShopAddressInfo;
        /// objects made this way have Shop null and get only ShopId back from XML.
        /// </summary>
        public ShopAddress()
        {

        }

        /// <summary>
        /// Reads shop.ShopId at once, so a null shop throws NullReferenceException; this
        /// constructor is the only way Shop gets a value, because its setter is private.
        /// </summary>
        public ShopAddress(OnlineShop shop)
        {
            Shop = shop;
            ShopId = shop.ShopId;
        }

        private bool _isSelected;
        /// <summary>
        /// XmlIgnore, so the selection is not saved with the template and comes back false after
        /// loading.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Starts false and is XmlIgnore, so every loaded entry begins as not loaded until code
        /// sets it and raises IsLoaded.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// 是否已加载地址信息
        /// </summary>
        [XmlIgnore]
        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                if (_isLoaded != value)
                {
                    _isLoaded = value;
                    OnPropertyChanged("IsLoaded");
                }
            }
        }

        /// <summary>
        /// 店铺的Id
        /// </summary>
        public int ShopId { get; set; }

        /// <summary>
        /// Excluded from both Newtonsoft JSON and XML output, so serialized forms carry only ShopId
        /// and Shop is null after loading.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        public OnlineShop Shop { get; private set; }

        private WarehouseAddressInfo _addressInfoData;
        /// <summary>
        /// 地址信息数据
        /// </summary>
        [XmlIgnore]
        public WarehouseAddressInfo AddressInfoData
        {
            get { return _addressInfoData; }
            set
            {
                if (this._addressInfoData != value)
                {
                    this._addressInfoData = value;
                    OnPropertyChanged("AddressInfoData");
                }
            }
        }
        /// <summary>
        /// Null means no sender address is chosen; QuickShopAddress reports that as an error. The
        /// nullable != compares values, so setting 5 over 5, or null over null, raises no event.
        /// </summary>
        private long? _senderAddressId;
        /// <summary>
        /// 寄件地址的Id
        /// </summary>
        public long? SenderAddressId
        {
            get { return _senderAddressId; }
            set
            {
                if (_senderAddressId != value)
                {
                    _senderAddressId = value;
                    OnPropertyChanged("SenderAddressId");
                }
            }
        }

        /// <summary>
        /// Null means no pickup address; QuickShopAddress treats it as an error only while its
        /// IsPickup is true.
        /// </summary>
        private long? _pickUpAddressId;
        /// <summary>
        /// 揽件地址的ID
        /// </summary>
        public long? PickUpAddressId
        {
            get { return _pickUpAddressId; }
            set
            {
                if (_pickUpAddressId != value)
                {
                    _pickUpAddressId = value;
                    OnPropertyChanged("PickUpAddressId");

                }
            }
        }

        /// <summary>
        /// Null means no return address; QuickShopAddress treats it as an error only while IsReturn
        /// is true.
        /// </summary>
        private long? _refundAddressId;
        /// <summary>
        /// 退件地址的ID
        /// </summary>
        public long? RefundAddressId
        {
            get { return _refundAddressId; }
            set
            {
                if (_refundAddressId != value)
                {
                    _refundAddressId = value;
                    OnPropertyChanged("RefundAddressId");
                }
            }
        }
    }
    /// <summary>
    /// 给快捷设置使用的ShopAddress类
    /// </summary>
    public class QuickShopAddress : ShopAddress, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Passes the shop to ShopAddress, which copies ShopId and keeps the shop reference; there
        /// is no parameterless constructor here.
        /// </summary>
        public QuickShopAddress(OnlineShop shop)
            : base(shop)
        {

        }

        /// <summary>
        /// While true, the indexer requires RefundAddressId to have a value.
        /// </summary>
        private bool _isReturn;
        public bool IsReturn
        {
            get { return _isReturn; }
            set
            {
                if (_isReturn != value)
                {
                    _isReturn = value;
                    OnPropertyChanged("IsReturn");
                }
            }
        }

        /// <summary>
        /// 重新派送的地址可以选（只开地址窗口、不带订单时）
        /// </summary>
        private bool _isReShip;
        /// <summary>
        /// Raises IsReShip on change but plays no part in the validation below.
        /// </summary>
        public bool IsReShip
        {
            get { return _isReShip; }
            set
            {
                if (_isReShip != value)
                {
                    _isReShip = value;
                    OnPropertyChanged("IsReShip");
                }
            }
        }

        /// <summary>
        /// This IsPickup belongs to QuickShopAddress and is separate from
        /// QuickTemplateInfo.IsPickup; while true, the indexer requires PickUpAddressId.
        /// </summary>
        private bool _isPickup;
        public bool IsPickup
        {
            get { return _isPickup; }
            set
            {
                if (_isPickup != value)
                {
                    _isPickup = value;
                    OnPropertyChanged("IsPickup");
                }
            }
        }

        public string Error
        {
            get
            {
                // Asks the indexer for the three address ids in fixed order sender, pickup,
                // refund, keeps the non-blank messages and joins them with line breaks. Example:
                // SenderAddressId 12, IsPickup true with PickUpAddressId null, IsReturn false
                // gives only "揽件地址不能为空"; with all required ids set the result is an empty string.
                string[] propertys = { this["SenderAddressId"], this["PickUpAddressId"], this["RefundAddressId"] };
                var errors = propertys.Where(e => !string.IsNullOrWhiteSpace(e));
                return string.Join(Environment.NewLine, errors);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Sender is always required, pickup only while IsPickup and refund only while
                // IsReturn; any other column name returns an empty string, so no other property
                // ever reports an error.
                switch (columnName)
                {
                    case "SenderAddressId":
                        if (!SenderAddressId.HasValue)
                        {
                            return "寄件地址不能为空";
                        }
                        break;
                    case "PickUpAddressId":
                        if (IsPickup)
                        {
                            if (!PickUpAddressId.HasValue)
                            {
                                return "揽件地址不能为空";
                            }
                        }
                        break;
                    case "RefundAddressId":
                        if (IsReturn)
                        {
                            if (!RefundAddressId.HasValue)
                            {
                                return "退件地址不能为空";
                            }
                        }
                        break;
                    default:
                        return string.Empty;
                }
                // Reached when a required id has a value or when its flag is off, meaning the
                // column is valid.
                return string.Empty;
            }
        }
    }
}
