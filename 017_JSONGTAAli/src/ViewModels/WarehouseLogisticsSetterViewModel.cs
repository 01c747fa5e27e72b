/*
 * Backs a WPF settings view for online warehouse logistics. It exposes bindable options (goods
 * flags, pickup, undeliverable decision, domestic courier and tracking number, shop addresses) and
 * stores them as JSON in a file under AppUtility.SettingsPath. The constructor narrows the online
 * logistics services to the requested ids. LoadDatasCallback restores saved values, and SaveSetter
 * writes them back, merging stored shop addresses with the current ones. Channel-name mappings
 * live in a separate file that GetMaps reads and SaveMaps writes, combining MapsRecord with the
 * MappingItem rows edited in the view. Several setters change other properties, so the order in
 * which values are restored matters.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Warehouse;
using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// Derived classes supply LoadShopAddress, RefreshLogisticsServices and Save. This base holds
    /// the bindable state, the config-file persistence and the shared shop-address lookup that
    /// those overrides build on.
    /// </summary>
    public abstract class WarehouseLogisticsSetterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribed handler delegates out of binary serialization of the view
        /// model; the explicit event accessors below add and remove handlers on this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private ObservableCollection<OnlineLogisticsService> _logisiticsServices;
        private string _serachText;
        private Boolean _isWaiting;
        private string _waitMessage;
        private WlbDomesticLogistics _wlbDomesticLogisticsItem;
        private ReadOnlyCollection<WlbDomesticLogistics> _wlbDomesticLogisticses;
        private ShopAddress[] _shopAddressDatas;

        /// <summary>
        /// Filters the full BasicDataBLL.OnlineLogistics list by id. For example, showLogistics
        /// ["A","C"] over services A, B, C leaves ShowLogisticsService = [A, C]. A null or empty
        /// showLogistics shows every service.
        /// </summary>
        public WarehouseLogisticsSetterViewModel(string[] showLogistics)
        {
            this.LogisiticsServices = new ObservableCollection<OnlineLogisticsService>(BasicDataBLL.OnlineLogistics);
            var sls = new List<OnlineLogisticsService>();
            if (LogisiticsServices != null && showLogistics != null && showLogistics.Length > 0)
            {
                foreach (var logistic in LogisiticsServices) {
                    // Matching is exact on LogisticsServiceId, so an id in showLogistics with no
                    // matching service is simply dropped, and the result keeps the order of
                    // LogisiticsServices.
                    if (showLogistics.Contains(logistic.LogisticsServiceId)) {
                        sls.Add(logistic);
                    }
                }
                ShowLogisticsService = sls.ToArray();
            }
            else
            {
                ShowLogisticsService = LogisiticsServices.ToArray();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Virtual so derived classes can react to property changes; with no subscribers it does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<OnlineLogisticsService> LogisiticsServices
        {
            get { return _logisiticsServices; }
            set
            {
                if (_logisiticsServices != value)
                {
                    _logisiticsServices = value;
                    OnPropertyChanged("LogisiticsServices"); ;
                }
            }
        }

        public string SerachText
        {
            get
            {
                return this._serachText;
            }
            set
            {
                if (this._serachText != value)
                {
                    this._serachText = value;
                    OnPropertyChanged("SerachText");
                }
            }
        }

        public Boolean IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// Starts at -1, and the side effects in the setter run only when the value actually
        /// changes. Restoring a saved id of -1 therefore leaves DomesticLogisticsCompany untouched.
        /// </summary>
        private Int64 _domesticLogisticsCompanyId = -1;
        public Int64 DomesticLogisticsCompanyId
        {
            get
            {
                return this._domesticLogisticsCompanyId;
            }
            set
            {
                if (this._domesticLogisticsCompanyId != value)
                {
                    this._domesticLogisticsCompanyId = value;
                    OnPropertyChanged("DomesticLogisticsCompanyId");
                    // Id -10000 (marked as self-delivery) fills in the self-delivery company name
                    // and sets the tracking number to "None". Any other new id blanks the company
                    // name, so a caller that wants a specific name must assign it after the id.
                    if (this._domesticLogisticsCompanyId == -10000)//自送
                    {
                        this.DomesticLogisticsCompany = "自送";
                        this.DomesticTrackingNo = "None";
                    }
                    else
                    {
                        this.DomesticLogisticsCompany = "";
                    }
                }
            }
        }

        public WlbDomesticLogistics WlbDomesticLogisticsItem
        {
            get
            {
                return _wlbDomesticLogisticsItem;
            }
            set
            {
                if (_wlbDomesticLogisticsItem != value)
                {
                    _wlbDomesticLogisticsItem = value;
                    this.OnPropertyChanged("WlbDomesticLogisticsItem");
                    // IsOtherWlbDomesticLogistics is computed from this item, so it is raised here
                    // to make bindings re-read it.
                    this.OnPropertyChanged("IsOtherWlbDomesticLogistics");
                }
            }
        }

        public bool IsOtherWlbDomesticLogistics
        {
            get
            {
                // True only when the selected item's Id is -1 or -10000. A null selection makes
                // both comparisons false, so it yields false.
                return WlbDomesticLogisticsItem?.Id == -1 || WlbDomesticLogisticsItem?.Id == -10000;
            }
        }

        public ReadOnlyCollection<WlbDomesticLogistics> WlbDomesticLogisticses
        {
            get
            {
                return _wlbDomesticLogisticses;
            }
            // Protected, so only derived classes replace the list; the setter compares references,
            // so assigning the same instance raises nothing.
            protected set
            {
                if (_wlbDomesticLogisticses != value)
                {
                    _wlbDomesticLogisticses = value;
                    this.OnPropertyChanged("WlbDomesticLogisticses");
                }
            }
        }

        public ShopAddress[] ShopAddressDatas
        {
            get
            {
                return _shopAddressDatas;
            }
            set
            {
                if (_shopAddressDatas != value)
                {
                    _shopAddressDatas = value;
                    this.OnPropertyChanged("ShopAddressDatas");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; it is filled once by the constructor,
        /// and later assignments are not pushed to bindings.
        /// </summary>
        public OnlineLogisticsService[] ShowLogisticsService { get; set; }

        public abstract void LoadShopAddress(params ShopAddress[] shopAddress);

        public abstract void RefreshLogisticsServices();
        public abstract void Save();

        private Boolean _isPickup = false;//是否上门揽收
        public Boolean IsPickup
        {
            get
            {
                return _isPickup;
            }
            set
            {
                if (_isPickup != value)
                {
                    _isPickup = value;
                    this.OnPropertyChanged("IsPickup");
                    // Runs only on a real change, so setting IsPickup to its current value does
                    // not re-apply the pickup defaults.
                    this.RefreshDomesticInfo();
                }
            }
        }
        private const string PickupDomesticLogisticsCompany = "上门揽收";//上门揽收国内快递公司名称
        /// <summary>
        /// 刷新上门揽收设置
        /// </summary>
        private void RefreshDomesticInfo()
        {
            if (this.IsPickup)
            {
                // Selects the entry with Id -1. If the list is null or holds no such entry, this
                // sets the selection to null.
                this.WlbDomesticLogisticsItem = this.WlbDomesticLogisticses?.FirstOrDefault(m => m.Id == -1);
                // A company name the user already entered is kept; only a blank one is replaced by
                // the pickup placeholder. The tracking number is forced to "None" in both cases.
                if (string.IsNullOrWhiteSpace(this.DomesticLogisticsCompany))
                {
                    this.DomesticLogisticsCompany = PickupDomesticLogisticsCompany;
                }
                this.DomesticTrackingNo = "None";
            }
            else
            {
                // Clears the name only if it is still the pickup placeholder, so a name typed by
                // the user survives switching pickup off.
                if (this.DomesticLogisticsCompany == PickupDomesticLogisticsCompany)
                {
                    this.DomesticLogisticsCompany = string.Empty;
                }
            }
        }

        private UndeliverableDecision _isRefund = UndeliverableDecision.ContinueDeliver;//是否退件
        public UndeliverableDecision IsRefund
        {
            get
            {
                return _isRefund;
            }
            set
            {
                if (_isRefund != value)
                {
                    _isRefund = value;
                    this.OnPropertyChanged("IsRefund");
                    // IsEnableRefund is raised together with IsRefund so bindings re-evaluate it;
                    // its getter returns true in every case.
                    this.OnPropertyChanged("IsEnableRefund");
                }
            }
        }

        public Boolean IsEnableRefund
        {
            get
            {
                return true;
            }
        }

        private Boolean _isContainsBattery = false;//是否带电
        public Boolean IsContainsBattery
        {
            get
            {
                return _isContainsBattery;
            }
            set
            {
                if (_isContainsBattery != value)
                {
                    _isContainsBattery = value;
                    this.OnPropertyChanged("IsContainsBattery");
                }
            }
        }

        private Boolean _isAneroidMarkup =false ;//是否普货
        public Boolean IsAneroidMarkup
        {
            get
            {
                return _isAneroidMarkup;
            }
            set
            {
                if (_isAneroidMarkup != value)
                {
                    _isAneroidMarkup = value;
                    this.OnPropertyChanged("IsAneroidMarkup");
                }
            }
        }

        private Boolean _isOnlyBattery = false;//是否纯电
        public Boolean IsOnlyBattery
        {
            get
            {
                return _isOnlyBattery;
            }
            set
            {
                if (_isOnlyBattery != value)
                {
                    _isOnlyBattery = value;
                    this.OnPropertyChanged("IsOnlyBattery");
                }
            }
        }

        private Boolean _isBreakable = false;//是否易碎
        public Boolean IsBreakable
        {
            get
            {
                return _isBreakable;
            }
            set
            {
                if (_isBreakable != value)
                {
                    _isBreakable = value;
                    this.OnPropertyChanged("IsBreakable");
                }
            }
        }

        private Boolean _containsSpecialGoods = false;//包含特货
        public Boolean ContainsSpecialGoods
        {
            get
            {
                return _containsSpecialGoods;
            }
            set
            {
                if (_containsSpecialGoods != value)
                {
                    _containsSpecialGoods = value;
                    this.OnPropertyChanged("ContainsSpecialGoods");
                }
            }
        }

        private String _domesticLogisticsCompany = null;//国内快递公司
        public String DomesticLogisticsCompany
        {
            get
            {
                return _domesticLogisticsCompany;
            }
            set
            {
                if (_domesticLogisticsCompany != value)
                {
                    _domesticLogisticsCompany = value;
                    this.OnPropertyChanged("DomesticLogisticsCompany");
                }
            }
        }

        private String _domesticTrackingNo = null;//国内快递单号
        public String DomesticTrackingNo
        {
            get
            {
                return _domesticTrackingNo;
            }
            set
            {
                if (_domesticTrackingNo != value)
                {
                    _domesticTrackingNo = value;
                    this.OnPropertyChanged("DomesticTrackingNo");
                }
            }
        }

        private Boolean _IsEnabledGroup = true;

        public Boolean IsEnabledGroup
        {
            get
            {
                return this._IsEnabledGroup;
            }
            set
            {
                if (this._IsEnabledGroup != value)
                {
                    this._IsEnabledGroup = value;
                    this.OnPropertyChanged("IsEnabledGroup");
                }
            }
        }

        private Boolean _isEnabledProductGroup = false;
        public Boolean IsEnabledProductGroup
        {
            get
            {
                return this._isEnabledProductGroup;
            }
            set
            {
                if (this._isEnabledProductGroup != value)
                {
                    this._isEnabledProductGroup = value;
                    this.OnPropertyChanged("IsEnabledProductGroup");
                }
            }
        }

        /// <summary>
        /// Like IsEnabledGroup, this starts enabled, while IsEnabledProductGroup starts disabled;
        /// LoadDatasCallback overwrites all three from the saved config.
        /// </summary>
        private Boolean _isEnabledWlbDomesticLogistics = true;
        public Boolean IsEnabledWlbDomesticLogistics
        {
            get
            {
                return this._isEnabledWlbDomesticLogistics;
            }
            set
            {
                if (this._isEnabledWlbDomesticLogistics != value)
                {
                    this._isEnabledWlbDomesticLogistics = value;
                    this.OnPropertyChanged("IsEnabledWlbDomesticLogistics");
                }
            }
        }

        //线上店铺物流渠道映射关系
        private MappingItem[] _maps = null;//本地物流和线上物流渠道映射
        public MappingItem[] Maps
        {
            get
            {
                return _maps;
            }
            set
            {
                if (_maps != value)
                {
                    _maps = value;
                    this.OnPropertyChanged("Maps");
                }
            }
        }

        /// <summary>
        /// Entries whose value is null are skipped by SaveMaps, so a key with no service does not
        /// reach the mapping file.
        /// </summary>
        private Dictionary<String, OnlineLogisticsService> _mpasRecord = null;//原来匹配记录，当前不存在时，将这个添加到本地配置文件中
        /// <summary>
        /// 本地映射记录，追加进本地配置
        /// </summary>
        public Dictionary<String, OnlineLogisticsService> MapsRecord
        {
            get
            {
                return _mpasRecord;
            }
            set
            {
                if (_mpasRecord != value)
                {
                    _mpasRecord = value;
                    this.OnPropertyChanged("MapsRecord");
                }
            }
        }

        /// <summary>
        /// Plain auto-property without change notification, set by whoever builds the view model.
        /// </summary>
        public Visibility IsAliOrder { get; set; }

        /// <summary>
        /// Holds the JSON written by SaveSetter and read by LoadDatasCallback; GetConfig and
        /// DeleteConfig work on this same path.
        /// </summary>
        private string _configFileName = Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDeliveryLigisticsSetter.txt");
        #region 数据处理

        /// <summary>
        /// Runs as the completion of an operation reported through ThreadProxyCallbackResult. On
        /// error it only shows the message and skips loading the saved settings.
        /// </summary>
        public void LoadDatasCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(e.Error.ToString());
                return;
            }
            var json = GetConfig();
            // A missing file (GetConfig returns null) and the empty file that DeleteConfig leaves
            // behind both fail this test, so nothing is restored and the defaults stay.
            if (!String.IsNullOrWhiteSpace(json) && json != "{}")
            {
                try
                {
                    var setter = JsonConvert.DeserializeObject<JObject>(json);
                    if (setter != null)
                    {
                        this.IsEnabledGroup = setter.Value<Boolean>("IsEnabledGroup");
                        this.IsEnabledProductGroup = setter.Value<Boolean>("IsEnabledProductGroup");
                        this.IsEnabledWlbDomesticLogistics = setter.Value<Boolean>("IsEnabledWlbDomesticLogistics");
                        this.IsBreakable = setter.Value<Boolean>("IsBreakable");
                        this.ContainsSpecialGoods = setter.Value<Boolean>("ContainsSpecialGoods");
                        this.IsContainsBattery = setter.Value<Boolean>("IsContainsBattery");
                        this.IsAneroidMarkup = setter.Value<Boolean>("IsAneroidMarkup");
                        this.IsOnlyBattery = setter.Value<Boolean>("IsOnlyBattery");
                        // Setting IsPickup runs RefreshDomesticInfo, which may change the selected
                        // domestic logistics item, the company name and the tracking number; the
                        // lines after it then overwrite the company name with the saved one.
                        this.IsPickup = setter.Value<Boolean>("IsPickup");
                        // Enum.Parse accepts either the member name or its numeric text. The value
                        // SaveSetter writes through JsonConvert therefore parses back, and a
                        // missing key throws and lands in the catch below.
                        this.IsRefund = (UndeliverableDecision)Enum.Parse(typeof(UndeliverableDecision), setter.Value<string>("IsRefund"));
                        // Order matters. The id setter blanks or replaces
                        // DomesticLogisticsCompany, so the saved company name is applied on the
                        // next line. Example: saved id -10000 and name "X" give company "X" and
                        // tracking "None".
                        this.DomesticLogisticsCompanyId = setter.Value<Int64>("DomesticLogisticsCompanyId");
                        this.DomesticLogisticsCompany = setter.Value<string>("DomesticLogisticsCompany");

                        var array = setter.Value<JArray>("addressList");
                        if (array != null && array.Count > 0)
                        {
                            foreach (JToken item in array)
                            {
                                // Only shops already present in ShopAddressDatas get their three
                                // address ids updated; saved entries for other shops are ignored
                                // here but kept by SaveSetter.
                                var address = this.ShopAddressDatas.FirstOrDefault(s => s.ShopId == item.Value<int>("ShopId"));
                                if (address != null)
                                {
                                    address.RefundAddressId = item.Value<long?>("RefundAddressId");
                                    address.SenderAddressId = item.Value<long?>("SenderAddressId");
                                    address.PickUpAddressId = item.Value<long?>("PickUpAddressId");
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while applying the file, such as bad JSON or an unparsable
                    // IsRefund, replaces it with an empty file so the next load starts from
                    // defaults.
                    DeleteConfig();
                }
            }

        }

        /// <summary>
        /// 获取线上物流渠道与本地物流渠道映射文件
        /// { "菜鸟s特快专线US专线-标准", "菜鸟e邮宝" }
        /// </summary>
        protected Dictionary<String, OnlineLogisticsService> GetMaps()
        {
            try
            {
                // Reads a name-to-id dictionary from a file separate from the settings file; any
                // exception during reading or rebuilding makes the method return null.
                var maps = SerializeHelper.Deserialize<Dictionary<String, String>>(Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDelivery.txt"));
                Dictionary<String, OnlineLogisticsService> maps2 = new Dictionary<string, OnlineLogisticsService> ();
                foreach (var item in maps)
                {
                    var key = item.Key;
                    var value = item.Value;
                    if (!String.IsNullOrWhiteSpace(key))
                    {
                        // Rewrites three older channel names inside the key to their current forms
                        // before the key is used, so mappings saved under the old names still
                        // match.
                        key = key.Replace("AliExpress无忧物流", "菜鸟无忧物流").Replace("菜鸟超级经济Global-经济", "菜鸟超级经济Global").Replace("菜鸟大包专线-标准", "菜鸟大包专线");//将原来的取值理解过来
                    }
                    // An empty key maps to null; every other key gets an OnlineLogisticsService
                    // built from the stored string, with every other constructor argument empty or
                    // false.
                    if (String.IsNullOrEmpty(key)) {
                        maps2.Add(key, null);
                    }
                    else
                    {
                        maps2.Add(key, new OnlineLogisticsService(value, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,false));
                    }
                }
                return maps2;
            }
            catch {
                return null;
            }
        }

        public void SaveMaps()
        {
            Dictionary<String, String> maps = new Dictionary<String, String>();

            // Starts from the stored records, keeping only those with a service, then overlays the
            // rows edited in the view.
            if (this.MapsRecord != null)
            {
                foreach (var kv in this.MapsRecord)
                {
                    if (kv.Value != null)
                    {
                        maps.Add(kv.Key, kv.Value.LogisticsServiceId);
                    }
                }
            }
            // A view row with a non-blank Value overrides a stored record with the same key.
            // Example: record {"A": service X} plus row A="Y" saves A="Y"; a row with a blank
            // Value leaves the record as it was.
            foreach (var m in this.Maps)//记录界面设置的
            {
                if (!string.IsNullOrWhiteSpace(m.Value))
                {
                    if (maps.ContainsKey(m.Key))
                    {
                        maps[m.Key] = m.Value;
                    }
                    else
                    {
                        maps.Add(m.Key, m.Value);
                    }
                }
            }


            // The whole mapping file is rewritten, so keys absent from both MapsRecord and Maps
            // are dropped.
            SerializeHelper.Serialize(maps, Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDelivery.txt"));
        }


        public void SaveSetter()
        {
            // Reads the previous config first, so shop addresses saved for shops not loaded in
            // this session are carried over instead of lost.
            var json = GetConfig();
            var addressList = new List<ShopAddress> ();
            if (json.IsEmptyAndGreaterThanZero())
            {
                try {
                    var setter = JsonConvert.DeserializeObject<JObject>(json);
                    var array = setter.Value<JArray>("addressList");
                    if (array != null && array.Count > 0)
                    {
                        foreach (JToken item in array)
                        {
                            var address = new ShopAddress();
                            address.ShopId = item.Value<int>("ShopId");
                            // For a shop that is currently loaded, the in-memory address ids win;
                            // for any other shop, the ids already in the file are kept.
                            var has = this.ShopAddressDatas.FirstOrDefault(s => s.ShopId == address.ShopId);
                            if (has != null)
                            {
                                address.RefundAddressId = has.RefundAddressId;
                                address.SenderAddressId = has.SenderAddressId;
                                address.PickUpAddressId = has.PickUpAddressId;
                            }
                            else {
                                address.RefundAddressId = item.Value<long?>("RefundAddressId");
                                address.SenderAddressId = item.Value<long?>("SenderAddressId");
                                address.PickUpAddressId = item.Value<long?>("PickUpAddressId");
                            }
                           
                            addressList.Add(address);
                        }
                    }
                }
                catch
                {
                    // A config that cannot be parsed is reset. addressList then holds only the
                    // entries added before the failure, and the current shops are added below.
                    DeleteConfig();
                }
            }
            // Adds every current shop that the old file did not mention, so the written list is
            // the union of stored and current shops, with no ShopId repeated.
            foreach (var item in this.ShopAddressDatas) {
                var has = addressList.FirstOrDefault(a => a.ShopId == item.ShopId);
                if (has == null) {
                    addressList.Add(item);
                }
            }

            // The anonymous object's property names are the keys that LoadDatasCallback reads
            // back, so renaming a property here breaks restoring that value. New shops are written
            // as whole ShopAddress objects, but only ShopId and the three address ids are read
            // back.
            File.WriteAllText(_configFileName, 
                JsonConvert.SerializeObject(
                    new
                    {
                        IsEnabledGroup,
                        IsEnabledProductGroup,
                        IsEnabledWlbDomesticLogistics,
                        IsBreakable,
                        ContainsSpecialGoods,
                        IsContainsBattery,
                        IsAneroidMarkup,
                        IsOnlyBattery,//IsPickup,IsRefund为旧版本保留
                        IsPickup=IsPickup,IsRefund,
                        DomesticLogisticsCompanyId,
                        DomesticLogisticsCompany,
                        addressList = addressList,
                    }
               ));
        }

        #endregion 数据处理

        #region 共公功能

        /// <summary>
        /// Returns null on any read failure, including a missing file; callers treat null and blank
        /// text as "no saved settings".
        /// </summary>
        protected string GetConfig()
        {
            try
            {
                return File.ReadAllText(_configFileName);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Leaves an empty file at the config path rather than no file. Any I/O error is swallowed,
        /// so callers cannot tell whether the reset happened.
        /// </summary>
        protected void DeleteConfig()
        {
            try
            {
                if (File.Exists(_configFileName))
                {
                    File.Delete(_configFileName);
                }
                using (File.Create(_configFileName)) { }

            }
            catch
            { }
        }
        #endregion 共公功能

        /// <summary>
        /// 加载收货地址信息
        /// </summary>
        /// <param name="shops"></param>
        protected void loadShopAddress(ShopAddress[] shops)
        {
            // Processes shops one by one, updating WaitMessage so a bound view can show which
            // shop's online addresses are being fetched.
            foreach (var shop in shops)
            {
                this.WaitMessage = "正在获取“" + shop.Shop.Nickname + "”线上地址信息...";
                try
                {
                    // The three address ids are saved and cleared before the online lookup. They
                    // are restored only if the lookup returns no error, so a failed lookup leaves
                    // them null.
                    var s = shop.SenderAddressId;
                    var p = shop.PickUpAddressId;
                    var r = shop.RefundAddressId;
                    shop.SenderAddressId = null;
                    shop.PickUpAddressId = null;
                    shop.RefundAddressId = null;
                    shop.AddressInfoData = QuickOnlineSubmitBLL.Current.GetLogisticsSellerAddresses(shop.Shop);

                    if (shop.AddressInfoData != null && !string.IsNullOrWhiteSpace(shop.AddressInfoData.Error))
                    {
                        // When the error text holds "-18" after its first character and the user
                        // confirms, the online address management page is opened; in every other
                        // error case a message explains that the addresses are missing.
                        if (shop.AddressInfoData.Error.IndexOf("-18") > 0 && MessageBoxHelper.ConfirmYesNo("没有获取到地址信息,是否转到速卖通后台添加地址信息？<font color='red'>(中文为揽收地址,英文为发件地址)</font>"))
                        {
                            WebUtility.OpenUrl("http://ilogistics.aliexpress.com/address/addressList.htm");
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("地址信息已删除或缺失，请到线上店铺后台补充！");
                        }
                    }
                    else {
                        // A null AddressInfoData also reaches this branch, so the previous ids
                        // come back in that case.
                        shop.SenderAddressId = s;
                        shop.PickUpAddressId = p;
                        shop.RefundAddressId = r;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is shown as a message and the loop continues with the next
                    // shop; that shop's address ids stay null because they were cleared before the
                    // call.
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// One row of the mapping between a local channel name (Key) and an online logistics service
    /// (Value), validated through IDataErrorInfo so a WPF binding can flag rows left unselected.
    /// </summary>
    public class MappingItem : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private String _value;
        private ObservableCollection<OnlineLogisticsService> _onlineLogistics;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set only by the constructor, so a row's key never changes after it is created.
        /// </summary>
        public String Key { get; private set; }

        public String Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Unlike the other setters, there is no equality check; every assignment raises
                // PropertyChanged and so re-runs validation in bound views.
                this._value = value;
                OnPropertyChanged("Value");
            }
        }

        public ObservableCollection<OnlineLogisticsService> OnlineLogistics
        {
            get
            {
                return _onlineLogistics;
            }
            set
            {
                if (_onlineLogistics != value)
                {
                    _onlineLogistics = value;
                    OnPropertyChanged("OnlineLogistics");
                }
            }
        }

        public MappingItem(string key)
        {
            Key = key;
        }

        #region IDataErrorInfo成员

        /// <summary>
        /// 错误信息对应array索引
        /// </summary>
        /// <returns></returns>
        public String Error
        {
            // Reports the same message as the Value column, so the row-level error and the field
            // error always agree.
            get { return this["Value"]; }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public String this[String columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Value"://本条消息的信息
                        // Gives a message naming the key while Value is null. An empty string
                        // counts as selected here, even though SaveMaps skips blank values.
                        if (Value == null) return "请选择(" + Key + ")匹配对应的线上物流渠道";
                        break;
                }
                return String.Empty;
            }
        }
        #endregion IDataErrorInfo成员
    }
}
