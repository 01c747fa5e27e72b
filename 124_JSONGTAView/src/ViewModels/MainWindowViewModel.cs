/*
 * Backs the main window: it picks and tracks the current online shop, builds that shop's
 * navigation menu list, and opens the page for the selected menu in a WPF Frame. Changing the shop
 * restores the menu last used for that shop. Changing the menu saves it, sets the key-hook tab,
 * picks the helper link and navigates. Pages and the per-shop menu choices are held in static
 * dictionaries, so every instance shares them. The constructor also loads shop controllers, may
 * open a daily overdue dialog, and fills the frequently used shop list.
 */
namespace JSON.GTA.View.ViewModels
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.ControlLibrary.MelroDex;
    using JSON.GTA.Entity;
    using JSON.GTA.Logging;
    using JSON.GTA.Utilities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;

    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using JSON.GTA.BasicLibrary.MelroDex;
    using JSON.GTA.Ebay;
    using JSON.GTA.Shopify;
    using JSON.GTA.Wish;
    using JSON.GTA.Ali;
    using JSON.GTA.DAL.DB;
    using JSON.GTA.DHGate;
    using JSON.GTA.Magento;
    using JSON.GTA.Shopyy;
    using JSON.GTA.Lazada;
    using JSON.GTA.Shopee;
    using JSON.GTA.Jumia;
    using JSON.GTA.Arise;
    using JSON.GTA.Choice;
    using JSON.GTA.TikTok;
    using AppContext = JSON.GTA.AppContext;
    using Authorization = JSON.GTA.ControlLibrary.MelroDex.Authorization;

    internal class MainWindowViewModel
       : INotifyPropertyChanged
    {
        /// <summary>
        /// Text file holding the window background colour that ReadBackground returns; it sits in
        /// the same settings folder as ShopMenuSettings.txt.
        /// </summary>
        public string WindowBackgroundColorPath = Path.Combine(AppUtility.SettingsPath, "WindowBackgroundColor.txt");
        /// <summary>
        /// Last selected menu per ShopId. The static constructor loads it from
        /// ShopMenuSettings.txt, and the SelectedNavigationMenu setter writes all of it back after
        /// each change. Access is locked on the dictionary itself.
        /// </summary>
        private readonly static Dictionary<long, NavigationMenus> _navigationMenuDict;
        /// <summary>
        /// Cache of created pages, keyed by GetShopPageKey, so the same Page object is reused when
        /// the same menu is opened again. IsAuthorization also locks on this object.
        /// </summary>
        private readonly static Dictionary<string, Page> _pageDict;

        /// <summary>
        /// The two order modes offered for selection; SelectShopMode holds the chosen one.
        /// </summary>
        public AliShopModelType[] OrderModels { get; set; } = new AliShopModelType[] { AliShopModelType.ScarlettOrder, AliShopModelType.DistributeOrder };

        private readonly Frame _frame;
        private AliShopModelType _selectShopMode;
        private ObservableCollection<AutoShopInfo> _autoShopInfos;

        /// <summary>
        /// Runs once before the first instance. Errors from the WebSocket setup and from reading
        /// the menu settings file are swallowed. A missing, blank or unreadable file leaves an
        /// empty menu dictionary, so later lookups never see null.
        /// </summary>
        static MainWindowViewModel()
        {
            InitLogging.InitLog();
            try { JSON.GTA.Utilities.CaptureWebSocket.InitWebSocket(); } catch { }
            try
            {
                var content = File.ReadAllText(Path.Combine(AppUtility.SettingsPath, "ShopMenuSettings.txt"));
                if (!string.IsNullOrWhiteSpace(content))
                {
                    _navigationMenuDict = JsonConvert.DeserializeObject<Dictionary<long, NavigationMenus>>(content);
                }
            }
            catch { }
            if (_navigationMenuDict == null)
            {
                _navigationMenuDict = new Dictionary<long, NavigationMenus>();
            }
            _pageDict = new Dictionary<string, Page>();
        }

        /// <summary>
        /// Every shop gets its controller here, before CurrentShop is set, because the CurrentShop
        /// setter reads currentShop.Contrller to build the menu list.
        /// </summary>
        public MainWindowViewModel(Frame frame)
        {
            _frame = frame;

            // Fallback choice: the first displayed shop in the list as it stood before sorting. It
            // is replaced below if a displayed shop matches the account's LastShopId.
            var currentShop = AppContext.AssociatedShops?.Where(s => s.IsDisplay)?.FirstOrDefault();

            // Replaces AssociatedShops with a copy sorted by Sort. The CollectionChanged handler
            // is attached further down, so it goes on this new collection.
            AppContext.AssociatedShops = new ObservableCollection<OnlineShop>(AppContext.AssociatedShops.OrderBy(item => item.Sort));
            foreach (var item in AppContext.AssociatedShops)
            {
                item.Contrller = GetShopContrller(item.ShopType);
                if (item.ShopId == AppContext.LocalAccount.LastShopId && item.IsDisplay)
                {
                    currentShop = item;
                }
            }

            //阿里欠费提示
            if (AppContext.AssociatedShops.Where(o => o.ShopType == ShopType.Ali && o.IsDisplay && (!o.ExpirationDate.HasValue || o.ExpirationDate.Value < System.DateTime.Now.AddDays(7))).IsEmptyAndGreaterThanZero())
            {
                // The overdue dialog is limited to once a day. The last date shown is saved as a
                // "yyyy-MM-dd" string, and any other saved value, or none, lets it show again and
                // records today.
                var lastTime = SettingBLL.CreateInstance().GetSetting(SettingKeys.ShopsOverdue);
                if (string.IsNullOrWhiteSpace(lastTime) || lastTime != System.DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    SettingBLL.CreateInstance().SaveSetting(SettingKeys.ShopsOverdue, System.DateTime.Now.ToString("yyyy-MM-dd"));

                    // The work delegate does nothing. The filtered shop array is passed along, and
                    // CallbackMethod opens the dialog with the result's Tag cast back to
                    // OnlineShop[].
                    ThreadProxy.Execute(() =>
                   {
                       return true;
                   }, CallbackMethod, AppContext.AssociatedShops.Where(o => o.ShopType == ShopType.Ali && o.IsDisplay && (!o.ExpirationDate.HasValue || o.ExpirationDate.Value < System.DateTime.Now.AddDays(7))).ToArray());
                }
            }

            // A Wish shop is swapped for the shop whose ShopId equals
            // AppContext.WishLocalParentId. If no such shop exists, currentShop becomes null.
            if (currentShop != null && currentShop.ShopType == ShopType.Wish)
            {
                if (currentShop.ShopId != AppContext.WishLocalParentId)
                {
                    currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == AppContext.WishLocalParentId);
                }

            }

            // If currentShop is null, the setter's inequality check fails, so no menu is loaded
            // and no page opens.
            this.CurrentShop = currentShop;

            AppContext.CurrentShopChanged += AppContext_CurrentUserChanged;
            AppContext.AssociatedShops.CollectionChanged += AssociatedShops_CollectionChanged;
            CommonShops();
        }

        /// <summary>
        /// Rebuilds AutoShopInfos from displayed shops flagged IsFrequentlyShop, sorted by Sort,
        /// keeping at most five with a 1-based Index. With seven such shops, the first five by Sort
        /// get Index 1 to 5. With three, all three get Index 1 to 3. With none, the collection is
        /// empty.
        /// </summary>
        public void CommonShops()
        {
            var commonShopss = AppContext.AssociatedShops.Where(s => s.IsFrequentlyShop && s != null && s.IsDisplay);
            AutoShopInfos = new ObservableCollection<AutoShopInfo>();
            var shopInfos = new List<OnlineShop>();

            shopInfos = commonShopss.ToList();
            shopInfos = shopInfos.OrderBy(s => s.Sort).ToList();

            if (shopInfos.Count() > 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    AutoShopInfos.AddForThread(new AutoShopInfo(shopInfos[i]) { Index = i + 1 });
                }
                return;
            }

            for (int i = 0; i < commonShopss.Count(); i++)
            {
                AutoShopInfos.AddForThread(new AutoShopInfo(shopInfos[i]) { Index = i + 1 });
            }
        }

        /// <summary>
        /// Shows the overdue shops as a modal ShopsOverdue dialog.
        /// </summary>
        void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            new ShopsOverdue(obj.Tag as OnlineShop[]).ShowDialog();
        }

        /// <summary>
        /// 判断是否授权
        /// </summary>
        /// <param name="IsPopUp"></param>
        /// <returns></returns>
        public bool IsAuthorization(bool IsPopUp)
        {
            //是否弹窗
            if (IsPopUp)
            {
                //是否第一次海旺授权
                if (string.IsNullOrWhiteSpace(AppContext.HwToken))
                {
                    // Double-checked locking: HwToken is tested again inside the lock, so two
                    // callers arriving together fetch the member's shop info only once.
                    lock (_pageDict)
                    {
                        if (string.IsNullOrWhiteSpace(AppContext.HwToken))
                        {
                            var shopInfo = ApiClient.GetMsMemberClient().SelectHwShopInfo(AppContext.OnlineAccount.GetMemberId());
                            // MemberId 0 means no shop info is linked yet. The Authorization
                            // dialog must run on the UI thread, so it is started through the
                            // dispatcher, and its answer becomes the result.
                            if (shopInfo.MemberId == 0)
                            {
                                var result = (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(IsShowDialog));
                                return result;
                            }
                            else
                            {
                                //是否已经授权
                                var authState = new MelroDexLoginApi().GetAuthState(AppContext.OnlineAccount.GetMemberId()).FirstOrDefault(o => o.Id == 3);
                                // Only the auth-state entry with Id 3 counts here. Without it, the
                                // result of IsShowDialogs is returned and no token is fetched.
                                if (authState == null)
                                {
                                    return IsShowDialogs();
                                }
                                AppContext.HwToken = HwApiHelper.GetHwToken();
                            }
                        }
                    }
                }
            }
            //不弹窗
            else
            {
                // The silent path does not check HwToken. It tries IsShowDialogs once and keeps
                // the outcome in AppContext.IsHwAuthorization, while this method still returns
                // true.
                if (!AppContext.IsHwAuthorization)
                {
                    lock (_pageDict)
                    {
                        if (!AppContext.IsHwAuthorization)
                        {
                            AppContext.IsHwAuthorization = IsShowDialogs();
                        }
                    }
                }
            }
            // Reached when a token already exists, once one has just been fetched, or after the
            // silent path.
            return true;
        }

        /// <summary>
        /// 海旺授权
        /// </summary>
        /// <returns></returns>
        public static bool IsShowDialogs()
        {
            try
            {
                // Makes the machine authorization call for the online member and shows no dialog.
                // Any exception is turned into false.
                var auth = new MelroDexLoginApi().AuthMachineapi(AppContext.OnlineAccount.GetMemberId());
                return auth;
            }
            catch { return false; }
        }

        /// <summary>
        /// 海旺授权
        /// </summary>
        /// <returns></returns>
        public static bool IsShowDialog()
        {
            // Opens the modal Authorization dialog. When it returns true, the machine
            // authorization call is made and its failure is ignored, so true is returned either
            // way. Cancelling or closing the dialog returns false.
            var result = new Authorization().ShowDialog();
            if (result == true)
            {
                try { new MelroDexLoginApi().AuthMachineapi(AppContext.OnlineAccount.GetMemberId()); }
                catch { }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only added shops are handled, and removals are ignored. Each new shop has its storage
        /// created or upgraded and gets its controller. If no shop is current yet, the first one
        /// added becomes current, which loads its menu and page.
        /// </summary>
        private void AssociatedShops_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (OnlineShop shop in e.NewItems)
                {
                    new Maintainer().CreateOrUpgrade(shop);
                    shop.Contrller = GetShopContrller(shop.ShopType);
                    if (this.CurrentShop == null)
                    {
                        this.CurrentShop = shop;
                    }
                }
            }
        }

        private void AppContext_CurrentUserChanged(object sender, CurrentShopChangedEventArgs e)
        {
            // A null shop in the event is ignored, so the view keeps its current shop.
            if (e.CurrentShop != null)
            {
                this.CurrentShop = e.CurrentShop;
            }
        }

        /// <summary>
        /// 读取背景颜色
        /// </summary>
        /// <returns></returns>
        public string ReadBackground()
        {
            // Returns the file's text as it is, with no colour check. If the file is missing or
            // cannot be read, the default colour string is returned.
            try
            {
                if (File.Exists(WindowBackgroundColorPath))
                {
                    return File.ReadAllText(WindowBackgroundColorPath);
                }
            }
            catch { return "#2C3E5B"; }
            return "#2C3E5B";
        }

        public string SalesInfo
        {
            get
            {
                // Builds the account manager line from whichever contact parts are filled in. For
                // example, a name with an empty phone and QQ "123" gives "客户经理：<name> QQ：123".
                // With no sales name the result is empty, whatever the other fields hold.
                if (!string.IsNullOrWhiteSpace(AppContext.OnlineAccount.SalesName))
                {
                    var info = "客户经理：" + AppContext.OnlineAccount.SalesName;
                    if (!string.IsNullOrWhiteSpace(AppContext.OnlineAccount.SalesPhone))
                    {
                        info += " 电话：" + AppContext.OnlineAccount.SalesPhone;
                    }
                    if (!string.IsNullOrWhiteSpace(AppContext.OnlineAccount.SalesQQ))
                    {
                        info += " QQ：" + AppContext.OnlineAccount.SalesQQ;
                    }
                    return info;
                }
                return string.Empty;
            }
        }

        public bool IsVisibility
        {
            get
            {
                // True exactly when SalesInfo is not empty.
                return !string.IsNullOrWhiteSpace(AppContext.OnlineAccount.SalesName);
            }
        }

        public int VerSion
        {
            // AppContext.Version must be a whole number. A value such as "1.2.3" fails TryParse
            // and gives 0.
            get { int.TryParse(AppContext.Version, out var version); return version; }
        }

        /// <summary>
        /// 阿里订单模式
        /// </summary>
        public AliShopModelType SelectShopMode
        {
            get { return _selectShopMode; }
            set
            {
                if (_selectShopMode != value)
                {
                    _selectShopMode = value;
                    OnPropertyChanged(nameof(SelectShopMode));
                }
            }
        }
        /// <summary>
        /// 常用网店
        /// </summary>
        public ObservableCollection<AutoShopInfo> AutoShopInfos
        {
            get { return _autoShopInfos; }
            set
            {
                if (_autoShopInfos != value)
                {
                    _autoShopInfos = value;
                    OnPropertyChanged(nameof(AutoShopInfos));
                }
            }
        }

        /// <summary>
        /// Maps a shop type to that platform's shared controller instance. Any type not listed
        /// returns null.
        /// </summary>
        public static IShopContrller GetShopContrller(ShopType shopType)
        {
            switch (shopType)
            {
                case ShopType.Ali:
                    return AliShopContrller.Current;
                case ShopType.Ebay:
                    return EbayShopContrller.Current;
                case ShopType.DhGate:
                    return DHGateShopContrller.Current;
                case ShopType.Magento:
                    return MagentoShopContrller.Current;
                case ShopType.Wish:
                    return WishShopContrller.Current;
                case ShopType.Shopee:
                    return ShopeeShopContrller.Current;
                case ShopType.Shopyy:
                    return ShopyyShopContrller.Current;
                case ShopType.Shopify:
                    return ShopifyShopContrller.Current;
                case ShopType.Jumia:
                    return JumiaShopContrller.Current;
                case ShopType.Lazada:
                    return LazadaShopContrller.Current;
                case ShopType.Arise:
                    return AriseShopContrller.Current;
                case ShopType.Choice:
                    return ChoiceShopContrller.Current;
                case ShopType.TikTok:
                    return TikTokShopContrller.Current;
            }
            return null;
        }



        OnlineShop _currentShop;
        public OnlineShop CurrentShop
        {
            get
            {
                return _currentShop;
            }
            set
            {
                if (_currentShop != value)
                {
                    // Also writes AppContext.CurrentShop, so the rest of the app sees the same
                    // shop as this view.
                    AppContext.CurrentShop = _currentShop = value;
                    OnPropertyChanged(nameof(CurrentShop));
                    // The stored menu is read before NavigationMenuList is rebuilt, and then
                    // assigned through SelectedNavigationMenu. That setter saves it and opens the
                    // page for the new shop, even if the menu is unchanged.
                    NavigationMenus currentMenus = GetCurrentShopNavigationMenu(_currentShop);
                    this.NavigationMenuList = GetNavigationMenuList(this.CurrentShop);
                    SelectedNavigationMenu = currentMenus;
                    // Called here as well, because the menu setter only refreshes the helper when
                    // the menu value changes, while the helper link also depends on the shop type.
                    setHelper();
                    // Records the shop id in the background; the constructor uses it as LastShopId
                    // to restore this shop at the next start.
                    ThreadProxy.Execute(shopId =>
                    {
                        new AccountBLL().UpdateLastShop(shopId);
                    }, _currentShop.ShopId);
                }
            }
        }

        /// <summary>
        /// Handlers are kept in an explicit field marked NonSerialized, so subscribers are not
        /// serialized with the view model.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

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
            if (_propertyChanged != null)
            {

                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starts from the controller's menus and removes ManageName for Chinese Shopee stores.
        /// Unless AppContext.NavigationMenus is All, it keeps only menus whose flags are all set in
        /// that mask, plus RealtimeMonitor in every case. For example, a mask of OrderManage |
        /// ListingManage keeps OrderManage, ListingManage and RealtimeMonitor.
        /// </summary>
        private NavigationMenus[] GetNavigationMenuList(OnlineShop currentShop)
        {
            List<NavigationMenus> list = new List<NavigationMenus>(currentShop.Contrller?.NavigationMenus);
            if (currentShop.ShopType == ShopType.Shopee && currentShop.StoreType == StoreType.Chinese)
            {
                list.Remove(NavigationMenus.ManageName);
            }
            if (AppContext.NavigationMenus == NavigationMenus.All)
            {
                return list?.ToArray();
            }
            else
            {
                return list.Where(menu => menu == NavigationMenus.RealtimeMonitor || (AppContext.NavigationMenus & menu) == menu).ToArray();
            }
        }

        /// <summary>
        /// 打开菜单对应的页面
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="navigationMenu"></param>
        private void OpenPage(OnlineShop currentShop, NavigationMenus navigationMenu)
        {
            try
            {
                string key = GetShopPageKey(currentShop, navigationMenu);
                Page page;
                // The cache check and insert happen under one lock, so two callers cannot both
                // create a page for the same key. Only non-null pages are cached, so a missing
                // page is tried again next time.
                lock (_pageDict)
                {
                    if (!_pageDict.TryGetValue(key, out page))
                    {
                        page = CreateNewPage(currentShop, navigationMenu);
                        if (page != null)
                        {
                            _pageDict[key] = page;
                        }
                    }
                }
                if (page == null)
                {
                    // The message names the shop and the menu's display name.
                    MessageBoxHelper.ShowDialogMessage(string.Format("网店({0})未配置“{1}”页面", currentShop, navigationMenu.GetDisplayName()));
                    return;
                }
                _frame.Navigate(page);
            }
            catch (Exception ex)
            {
                // Any failure, including one while creating the page, is shown as a message
                // instead of being thrown.
                MessageBoxHelper.ShowDialogMessage(ex.ToDetail());
            }
        }

        private Page CreateNewPage(OnlineShop currentShop, NavigationMenus navigationMenu)
        {
            // RealtimeMonitor and InventoryManage use the same page types for every shop. All
            // other menus are created by the shop's controller.
            if (navigationMenu == NavigationMenus.RealtimeMonitor)
            {
                return new MainPage();
            }
            if (navigationMenu == NavigationMenus.InventoryManage)
            {
                return new InventoryManage();
            }
            return currentShop.Contrller.CreateNewPage(currentShop, navigationMenu);
        }

        /// <summary>
        /// The key decides how widely a page is shared. Shop-specific menus use ShopId (123 and
        /// OrderManage give "123_OrderManage"). DataAnalysis and EfficiencyBoost are shared by shop
        /// type ("Ali_DataAnalysis"). Other menus share one page across all shops
        /// ("RealtimeMonitor").
        /// </summary>
        private string GetShopPageKey(OnlineShop currentShop, NavigationMenus navigationMenu)
        {
            switch (navigationMenu)
            {
                case NavigationMenus.OrderManage:
                case NavigationMenus.ListingManage:
                case NavigationMenus.QueryManage:
                case NavigationMenus.BigMoneyToHelp:
                case NavigationMenus.ManageName:
                    return string.Join("_", currentShop.ShopId, navigationMenu);
                case NavigationMenus.DataAnalysis:
                case NavigationMenus.EfficiencyBoost:
                    return string.Join("_", currentShop.ShopType, navigationMenu);
                default:
                    {
                        // MyAccount gets a page per shop in DistributeOrder mode and a page per
                        // shop type otherwise.
                        if (navigationMenu == NavigationMenus.MyAccount && GTASetting.Current.AliShopModelValue == AliShopModelType.DistributeOrder)
                        {
                            return string.Join("_", currentShop.ShopId, navigationMenu);
                        }
                        if (navigationMenu == NavigationMenus.MyAccount)
                        {
                            return string.Join("_", currentShop.ShopType, navigationMenu);
                        }
                        return navigationMenu.ToString();
                    }
            }
        }

        /// <summary>
        /// Returns the menu saved for this shop. A shop seen for the first time gets
        /// RealtimeMonitor, which is saved too. For Ali shops, a saved MyAccount or ListingManage
        /// is changed to MyAccount and written back.
        /// </summary>
        private NavigationMenus GetCurrentShopNavigationMenu(OnlineShop currentShop)
        {
            NavigationMenus currentMenus;
            lock (_navigationMenuDict)
            {
                if (_navigationMenuDict.TryGetValue(currentShop.ShopId, out currentMenus))
                {
                    if (currentShop.ShopType == ShopType.Ali && (currentMenus == NavigationMenus.MyAccount || currentMenus == NavigationMenus.ListingManage))
                    {
                        currentMenus = NavigationMenus.MyAccount;
                        _navigationMenuDict[currentShop.ShopId] = currentMenus;
                    }
                }
                else
                {
                    currentMenus = NavigationMenus.RealtimeMonitor;
                    _navigationMenuDict[currentShop.ShopId] = currentMenus;
                }
            }
            return currentMenus;
        }

        /// <summary>
        /// 当前选择菜单项
        /// </summary>
        private NavigationMenus _selectedNavigationMenu;
        public NavigationMenus SelectedNavigationMenu
        {
            get
            {
                return _selectedNavigationMenu;
            }
            set
            {
                if (_selectedNavigationMenu != value)
                {
                    lock (_navigationMenuDict)
                    {
                        // CurrentShop must be set before this setter runs, since the choice is
                        // stored under its ShopId. The whole dictionary is then written to the
                        // same file the static constructor reads, and a failed write is ignored.
                        _navigationMenuDict[CurrentShop.ShopId] = value;
                    }
                    try
                    {
                        System.IO.File.WriteAllText(System.IO.Path.Combine(AppUtility.SettingsPath, "ShopMenuSettings.txt"), JsonConvert.SerializeObject(_navigationMenuDict));
                    }
                    catch { }
                    _selectedNavigationMenu = value;
                    // Tells the key hook which window tab is active. All leaves the tab unchanged,
                    // and menus not listed set None.
                    switch (value)
                    {
                        case NavigationMenus.ListingManage:
                            KeyHookBLL.SelectTab = GTAWindowTab.ListingWindow;
                            break;
                        case NavigationMenus.MyAccount:
                            KeyHookBLL.SelectTab = GTAWindowTab.MyOrderListWindow;
                            break;
                        case NavigationMenus.OrderManage:
                            KeyHookBLL.SelectTab = GTAWindowTab.OrderManageWindow;
                            break;
                        case NavigationMenus.InventoryManage:
                            KeyHookBLL.SelectTab = GTAWindowTab.InventoryManageWindow;
                            break;
                        case NavigationMenus.DataAnalysis:
                            KeyHookBLL.SelectTab = GTAWindowTab.DataAnalysisWindow;
                            break;
                        case NavigationMenus.EfficiencyBoost:
                            KeyHookBLL.SelectTab = GTAWindowTab.EfficiencyBoostWindow;
                            break;
                        case NavigationMenus.QueryManage:
                            KeyHookBLL.SelectTab = GTAWindowTab.QueryWindow;
                            break;
                        case NavigationMenus.Advertisement:
                            KeyHookBLL.SelectTab = GTAWindowTab.AdvertisementWindow;
                            break;
                        case NavigationMenus.BigMoneyToHelp:
                            KeyHookBLL.SelectTab = GTAWindowTab.MyAssetsWindow;
                            break;
                        case NavigationMenus.All:
                            break;
                        default:
                            KeyHookBLL.SelectTab = GTAWindowTab.None;
                            break;
                    }
                    OnPropertyChanged(nameof(SelectedNavigationMenu));
                    setHelper();
                }
                // This runs even when the value is unchanged, so selecting the same menu again
                // still navigates to its page.
                OpenPage(this.CurrentShop, this.SelectedNavigationMenu);
            }
        }

        /// <summary>
        /// Clears the helper flag first, then turns it on only for the shop type and menu pairs
        /// below. HelperUrl keeps its last value when the flag stays off.
        /// </summary>
        void setHelper()
        {
            IsShowHelper = false;
            switch (SelectedNavigationMenu)
            {
                case NavigationMenus.RealtimeMonitor:
                case NavigationMenus.ListingManage:
                case NavigationMenus.MyAccount:
                case NavigationMenus.ManageName:
                case NavigationMenus.InventoryManage:
                    if (CurrentShop?.ShopType == ShopType.Ali)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/ali";
                    }
                    if (CurrentShop?.ShopType == ShopType.Lazada)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/lazada";
                    }
                    if (CurrentShop?.ShopType == ShopType.Shopee)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/shopee";
                    }
                    if (CurrentShop?.ShopType == ShopType.Wish)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/wish";
                    }
                    if (CurrentShop?.ShopType == ShopType.Ebay)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/ebay";
                    }
                    if (CurrentShop?.ShopType == ShopType.Shopify)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/shopify";
                    }
                    break;
                case NavigationMenus.QueryManage:
                    if (CurrentShop?.ShopType == ShopType.Ebay)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/ebay-query";
                    }
                    break;
                case NavigationMenus.Advertisement:
                    if (CurrentShop?.ShopType == ShopType.Ali)
                    {
                        IsShowHelper = true;
                        HelperUrl = "https://help.example/docs/ali-advertisement";
                    }
                    break;
                default:
                    break;
            }
        }

        private bool _isShowHelper;

        /// <summary>
        /// Raises PropertyChanged only when the value really changes.
        /// </summary>
        public bool IsShowHelper
        {
            get { return _isShowHelper; }
            set
            {
                if (_isShowHelper != value)
                {
                    _isShowHelper = value;
                    OnPropertyChanged(nameof(IsShowHelper));
                }
            }
        }

        private string _helperUrl;

        public string HelperUrl
        {
            get { return _helperUrl; }
            set
            {
                if (_helperUrl != value)
                {
                    _helperUrl = value;
                    OnPropertyChanged(nameof(HelperUrl));
                }
            }
        }

        private NavigationMenus[] _navigationMenuList;

        /// <summary>
        /// Only CurrentShop sets this, through GetNavigationMenuList. A new array always counts as
        /// a change, because arrays are compared by reference.
        /// </summary>
        public NavigationMenus[] NavigationMenuList
        {
            get { return _navigationMenuList; }
            private set
            {
                if (this._navigationMenuList != value)
                {
                    this._navigationMenuList = value;
                    OnPropertyChanged(nameof(NavigationMenuList));
                }
            }
        }
    }

}
