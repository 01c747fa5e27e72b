/*
 * Lets the user pick, for each online shop, which seller addresses (sender, refund, pickup) to
 * use, and keeps the choice in a JSON settings file. The window is opened with either shops or
 * warehouse orders. On load it runs the view model's LoadAllAddress on a background thread, which
 * fetches each shop's address lists and preselects ids from the saved file or from default
 * addresses. On OK, MapLogistics copies the chosen addresses onto the orders and per-shop errors
 * are checked. SaveSetter then merges the selection into the file before the dialog closes with
 * true.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// QuickWarehouseAddress.xaml 的交互逻辑
    /// </summary>
    public partial class QuickWarehouseAddress : BaseWindow
    {
        private ViewModel _viewModel;

        /// <summary>
        /// Only calls InitializeComponent. The overloads below chain to it, then create the view
        /// model, set it as DataContext and hook Loaded, so the window needs one of them to load
        /// any addresses.
        /// </summary>
        public QuickWarehouseAddress()
        {
            InitializeComponent();
        }

        public QuickWarehouseAddress(OnlineShop[] shops) : this()
        {
            this.DataContext = _viewModel = new ViewModel(shops);
            this.Loaded += QuickWarehouseAddress_Loaded;
        }

        public QuickWarehouseAddress(WarehouseOrder[] warehouseOrder) : this()
        {
            this.DataContext = _viewModel = new ViewModel(warehouseOrder);
            this.Loaded += QuickWarehouseAddress_Loaded;
        }

        /// <summary>
        /// Also reused by Refresh_Click with null arguments, which this handler never reads.
        /// IsWaiting stays true until LoadAllAddressCallback runs after the background load
        /// finishes or fails.
        /// </summary>
        private void QuickWarehouseAddress_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在加载地址信息……";
            ThreadProxy.Execute(new Action(_viewModel.LoadAllAddress), new Action<ThreadProxyCallbackResult>(LoadAllAddressCallback), null);
        }

        /// <summary>
        /// Runs when the background load ends. The busy flag is cleared in both outcomes, and only
        /// an exception that escaped LoadAllAddress is shown.
        /// </summary>
        private void LoadAllAddressCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            QuickWarehouseAddress_Loaded(null, null);
        }

        /// <summary>
        /// Nothing happens when no shop data was loaded or MapLogistics refused. Otherwise the loop
        /// stops at the first shop whose Error is not blank, shows it with the shop nickname and
        /// leaves the dialog open; settings are saved and the dialog closed only when every shop
        /// passes.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ShopAddressDatas != null && _viewModel.ShopAddressDatas.Length != 0 && _viewModel.MapLogistics())
            {
                // In order mode MapLogistics has already rejected shop errors, so this check
                // mainly matters when the window was opened with shops.
                foreach (var c in _viewModel.ShopAddressDatas)
                {
                    if (!string.IsNullOrWhiteSpace(c.Error))
                    {
                        MessageBoxHelper.ShowMessage("店铺" + c.Shop.Nickname + "：" + c.Error);
                        return;
                    }
                }
                _viewModel.SaveSetter();
                this.DialogResult = true;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://gsp.aliexpress.com/apps/address/addressList"));
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Holds the shops being configured, their loaded address data and the busy state. Each
        /// property setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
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
            /// <summary>
            /// Settings file read by LoadAllAddress and rewritten by SaveSetter. It holds a JSON
            /// object whose addressList array has one entry per ShopId with the three chosen
            /// address ids.
            /// </summary>
            string _configFileName = Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDeliveryLigisticsAddressSetter.txt");
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Order mode: the shops are the distinct CurrentShop values of the orders, so two
            /// orders of one shop give one entry. The orders are kept so MapLogistics can fill in
            /// their addresses.
            /// </summary>
            public ViewModel(WarehouseOrder[] warehouseOrders)
            {
                _warehouseOrders = warehouseOrders;
                _shops = _warehouseOrders.Select(s =>
                {
                    return s.CurrentShop;
                }
                ).Distinct().ToArray();
            }
            /// <summary>
            /// Shop mode: _warehouseOrders stays null, which LoadAllAddress and MapLogistics use to
            /// tell the two modes apart.
            /// </summary>
            public ViewModel(OnlineShop[] shops)
            {
                _shops = shops;
            }
            private OnlineShop[] _shops;
            private Ali.Entity.QuickShopAddress[] _shopAddressDatas;
            private bool _isWaiting;
            private string _waitMessage;
            private WarehouseOrder[] _warehouseOrders;

            public Ali.Entity.QuickShopAddress[] ShopAddressDatas
            {
                get { return _shopAddressDatas; }
                set
                {
                    if (_shopAddressDatas != value)
                    {
                        _shopAddressDatas = value;
                        this.OnPropertyChanged("ShopAddressDatas");
                    }
                }
            }
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            /// <summary>
            /// Runs on a worker thread via ThreadProxy. Builds one QuickShopAddress per shop,
            /// publishes the array, then presets the selected address ids on those same objects.
            /// </summary>
            public void LoadAllAddress()
            {
                WaitMessage = "正在刷新地址信息...";
                List<Ali.Entity.QuickShopAddress> addreaaList = new List<Ali.Entity.QuickShopAddress>();
                foreach (var item in _shops)
                {
                    var shop = new Ali.Entity.QuickShopAddress(item);
                    // In shop mode all three address kinds are offered. In order mode return and
                    // pickup are offered only if at least one order of that shop supports them,
                    // and reship never is. Example: a shop with order A (refund) and order B (no
                    // refund, no pickup) gets IsReturn true, IsPickup false.
                    if (_warehouseOrders == null)
                    {
                        shop.IsReturn = true;
                        shop.IsPickup = true;
                        shop.IsReShip = true;
                    }
                    else
                    {
                        var shopWarehouseOrders = _warehouseOrders.Where(t => t.CurrentShop == item).ToArray();
                        shop.IsReturn = this.GetIsReturn(shopWarehouseOrders);
                        shop.IsPickup = this.GetIsPickup(shopWarehouseOrders);
                        shop.IsReShip = false;
                       
                    }
                    // A failed fetch is ignored and AddressInfoData is left as the constructor set
                    // it, so one shop's error does not stop the others from loading.
                    try
                    {
                        shop.AddressInfoData = Ali.BLL.QuickOnlineSubmitBLL.Current.GetLogisticsSellerAddresses(item);
                    }
                    catch
                    {
                    }
                    addreaaList.Add(shop);
                }
                this.ShopAddressDatas = addreaaList.ToArray();
                var jsonString = this.GetConfig();
                JArray addressList = null;
                // A missing or unparsable file leaves addressList null, and then this method sets
                // no address ids at all.
                if (jsonString != null)
                {
                    try
                    {
                        var json = JsonConvert.DeserializeObject<JObject>(jsonString);
                        if (json != null)
                        {
                            addressList = json.Value<JArray>("addressList");
                        }
                    }
                    catch
                    {
                    }
                }
                if (addressList != null)
                {
                    foreach (var item in this.ShopAddressDatas)
                    {
                        if (addressList.IsEmptyAndGreaterThanZero())
                        {
                            // A saved entry for this ShopId wins, even if its ids are null.
                            // Otherwise the address marked IsDefault in each list is chosen, or
                            // null when the list or the data is missing.
                            if (addressList.FirstOrDefault(o => o.Value<int>("ShopId") == item.ShopId) != null)
                            {
                                item.RefundAddressId = addressList.FirstOrDefault(o => o.Value<int>("ShopId") == item.ShopId).Value<long?>("RefundAddressId");
                                item.SenderAddressId = addressList.FirstOrDefault(o => o.Value<int>("ShopId") == item.ShopId).Value<long?>("SenderAddressId");
                                item.PickUpAddressId = addressList.FirstOrDefault(o => o.Value<int>("ShopId") == item.ShopId).Value<long?>("PickUpAddressId");
                            }
                            else
                            {
                                item.RefundAddressId = item.AddressInfoData?.RefundAddress?.FirstOrDefault(o => o.IsDefault)?.AddressId;
                                item.SenderAddressId = item.AddressInfoData?.SenderAddreaa?.FirstOrDefault(o => o.IsDefault)?.AddressId;
                                item.PickUpAddressId = item.AddressInfoData?.PickUpAddress?.FirstOrDefault(o=>o.IsDefault)?.AddressId;


                            }
                        }
                    }
                }
            }

            /// <summary>
            /// True when any order of the shop needs pickup; false for an empty order array.
            /// </summary>
            private bool GetIsPickup(WarehouseOrder[] shopWarehouseOrders)
            {
                return shopWarehouseOrders.Any(d => d.GetIsPickup());
            }
            private bool GetIsReturn(WarehouseOrder[] shopWarehouseOrders)
            {
                return shopWarehouseOrders.Any(d => d.IsSupportRefund);
            }
            public string Error
            {
                get
                {
                    var properties = new string[] { "SenderAddressId", "PickUpAddressId", "RefundAddressId" };
                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Returns an empty string for every column, so bound fields never show a per-field
            /// validation message from this view model.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SenderAddressId":
                        case "RefundAddressId":
                        case "PickUpAddressId":
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Acts only in order mode; in shop mode it returns true without checks. It first
            /// gathers every shop's Error and, if any exist, shows them together and returns false
            /// before touching any order.
            /// </summary>
            internal bool MapLogistics()
            {
                if (this._warehouseOrders != null)
                {
                    List<string> errs = new List<string>();
                    foreach (var item in this.ShopAddressDatas)
                    {
                        if (!string.IsNullOrWhiteSpace(item.Error))
                        {
                            errs.Add(item.Error);
                        }
                    }
                    if (errs.Count > 0)
                    {
                        MessageBoxHelper.ShowDialogMessage(string.Join("\r\t", errs.ToArray()));
                        return false;
                    }
                    // Each order receives its shop's full address data plus the entries whose ids
                    // were selected, and FirstOrDefault yields null when a selected id is null or
                    // not in the list. AddressInfoData and its lists are dereferenced directly, so
                    // this expects the fetch to have succeeded for each shop that has orders.
                    foreach (var addr in this.ShopAddressDatas)
                    {
                        foreach (var o in this._warehouseOrders)
                        {
                            if (o.CurrentShop == addr.Shop)
                            {
                                o.WarehouseAddress = addr.AddressInfoData;
                                // Only orders that need pickup get a pickup address; the others
                                // keep whatever PickupAddress they had.
                                if (o.GetIsPickup())
                                {
                                    o.PickupAddress = addr.AddressInfoData.PickUpAddress.FirstOrDefault(t => t.AddressId == addr.PickUpAddressId);
                                }
                                o.RefundAddress = addr.AddressInfoData.RefundAddress.FirstOrDefault(t => t.AddressId == addr.RefundAddressId);
                                o.SendAddress = addr.AddressInfoData.SenderAddreaa.FirstOrDefault(t => t.AddressId == addr.SenderAddressId);
                            }
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// Merges rather than overwrites: saved entries for shops not shown now keep their ids,
            /// entries for shown shops take the current selection, and shown shops absent from the
            /// file are appended. Example: the file has shops 1 and 2 and the window shows 2 and 3;
            /// the result is 1 (saved), 2 (current), 3 (appended).
            /// </summary>
            public void SaveSetter()
            {
                var jsonString = this.GetConfig();
                var addresses = new List<Ali.Entity.ShopAddress>();
                if (jsonString != null)
                {
                    // Unlike in LoadAllAddress, a parse error here is not caught and propagates to
                    // OK_Click.
                    var addressList = JsonConvert.DeserializeObject<JObject>(jsonString)
                    ?.Value<JArray>("addressList");
                    if (addressList != null)
                    {
                        if (addressList.Count > 0)
                        {
                            foreach (var item in addressList)
                            {
                                var address = new Ali.Entity.ShopAddress();
                                address.ShopId = item.Value<int>("ShopId");
                                var qsa = ShopAddressDatas.FirstOrDefault(s => s.ShopId == address.ShopId);
                                if (qsa != null)
                                {
                                    address.RefundAddressId = qsa.RefundAddressId;
                                    address.SenderAddressId = qsa.SenderAddressId;
                                    address.PickUpAddressId = qsa.PickUpAddressId;
                                }
                                else
                                {
                                    address.RefundAddressId = item.Value<long?>("RefundAddressId");
                                    address.SenderAddressId = item.Value<long?>("SenderAddressId");
                                    address.PickUpAddressId = item.Value<long?>("PickUpAddressId");
                                }
                                addresses.Add(address);
                            }
                        }
                    }
                }
                foreach (var item in ShopAddressDatas)
                {
                    if (addresses.FirstOrDefault(a => a.ShopId == item.ShopId) == null)
                    {
                        addresses.Add(item);
                    }
                }
                // The anonymous object gives the file the same addressList root that
                // LoadAllAddress and this method read back.
                dynamic json = new { addressList = addresses };
                File.WriteAllText(_configFileName, JsonConvert.SerializeObject(json));
            }

            /// <summary>
            /// Returns null on any read failure, including a missing file, which callers treat as
            /// having no saved settings.
            /// </summary>
            protected string GetConfig()
            {
                try
                {
                    var address = File.ReadAllText(this._configFileName);
                    return address;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
