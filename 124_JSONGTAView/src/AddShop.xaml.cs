/*
 * Runs a two-level wizard window that binds a new online shop or re-authorizes an existing one.
 * The code-behind switches panels and opens or copies an authorization URL. The nested ViewModel
 * holds the selected ShopType, its IShopContrller from MainWindowViewModel.GetShopContrller, the
 * nickname and the progress state. NextStep and copyStep_Click call Authorize on the controller,
 * and for some shop types NextStep starts NewAddShop in the background, which polls the controller
 * until it gets a shop and caches it in _shopMaps. AddShop and AddShopV2 take a shop from that
 * cache or fetch it again, then either refresh the tokens of an already associated shop or store
 * it through AccountBLL, while IsThreading is the shared flag that stops the polling loops.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using System.Windows.Controls.Primitives;
using System.Threading;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Arise;
using JSON.GTA.Lazada;
using JSON.GTA.Shopee;
using JSON.GTA.Shopify;
using JSON.GTA.Shopyy;
using JSON.GTA.Utilities;
using JSON.GTA.View.ViewModels;
using System.ComponentModel;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.View
{
    /// <summary>
    /// AddShop.xaml 的交互逻辑
    /// </summary>
    public partial class AddShop : BaseWindow
    {
        /// <summary>
        /// Also the DataContext; it stays null in design mode, and every handler below dereferences
        /// it without a check.
        /// </summary>
        private ViewModel _viewModel;
        /// <summary>
        /// Store type handed to the Shopee controller when a new shop is bound; it is public, and
        /// within this class only the constructor sets it, to StoreType.None.
        /// </summary>
        public StoreType storeType;


        /// <summary>
        /// A non-null Shop puts the window in re-authorize mode: the view model enters update mode,
        /// the title shows the shop nickname, the platform picker _Shop is disabled, and the
        /// copy-step control is hidden for LubanEbay and PersonalShopify.
        /// </summary>
        public AddShop(ShopType shopType = ShopType.Wish, OnlineShop Shop = null)
        {
            // The designer gets no view model, because the ViewModel constructor resolves shop
            // controllers and creates an AccountBLL.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = _viewModel = new ViewModel(shopType, Shop);

            }
            // The DataContext is assigned before InitializeComponent, so the bindings created from
            // the markup already find the view model.
            InitializeComponent();
            storeType = StoreType.None;

            if (Shop != null)
            {
                this.Title = $" {Shop.Nickname} 更新授权";
                _Shop.IsEnabled = false;
                switch (Shop.ShopType)
                {
                    case ShopType.LubanEbay:
                    case ShopType.PersonalShopify:
                        _copyStep.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        _copyStep.Visibility = Visibility.Visible;
                        break;
                }
            }

        }

        /// <summary>
        /// Handler with the ThreadProxy callback signature for an update: it clears the wait state,
        /// then either shows the error and keeps the window open, or sets DialogResult to true,
        /// which closes a window shown with ShowDialog.
        /// </summary>
        private void UpdateShopCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            DialogResult = true;
        }
        /// <summary>
        /// Error path: an ErrorMsgException whose detail type is ShopSettings asks the user whether
        /// to buy more shop slots, and choosing Buy opens the purchase page for the ShopSettings
        /// module id; any other error shows only its message.
        /// </summary>
        private void AddShopCallback(ThreadProxyCallbackResult result)
        {
            if (result.Error != null)
            {
                if (result.Error is ErrorMsgException && (result.Error as ErrorMsgException).Detail.Type == ErrorType.ShopSettings)
                {
                    var buyGuid = ModuleLicense.GetModuleId(Modules.ShopSettings);
                    if (BasicLibrary.UserInterfaceFactory.Message.ShowDialogWindow(LangForButton.Buy, "您绑定的网店已超出最大网店数，如需绑定更多网店，请点击购买？", new[] { LangForButton.Buy, LangForButton.Cancel }, LangForButton.Buy, LangForButton.Cancel) == LangForButton.Buy)
                    {
                        WebUtility.OpenUrl(WebUtility.GetBuyUri(buyGuid));
                    }
                    return;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
            }

            var shop = result.Result as OnlineShop;
            if (shop != null)
            {
                // InvalidShop, which AddShop and AddShopV2 return when only tokens were refreshed,
                // has ShopType.Ebay, so this check keeps that placeholder out of
                // AppContext.CurrentShop while the dialog still closes.
                if (shop.ShopType != ShopType.Ebay)
                {
                    AppContext.CurrentShop = shop;
                }
                DialogResult = true;
            }
            else
            {
                // A null result comes back when no shop was obtained or when AccountBLL refused to
                // store it.
                MessageBoxHelper.ShowMessage("绑定网店失败，请检查输入是否有误并重试");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Each platform image carries its ShopType member name in Tag, and Enum.Parse turns it
        /// back into the enum, throwing when the text is not a valid member. Assigning
        /// SelectedShopType also swaps the view model's controller and its data template.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.Image img = (System.Windows.Controls.Image)sender;
            _viewModel.SelectedShopType = (ShopType)System.Enum.Parse(typeof(ShopType), img.Tag.ToString());
            if (_viewModel.SelectedShopType == ShopType.Shopify)
            {
                _shopify.Visibility = Visibility.Visible;
            }
            else
            {
                _shopify.Visibility = Visibility.Collapsed;
            }
            // Same visibility rule for the copy-step control as in the constructor.
            switch (_viewModel.SelectedShopType)
            {
                case ShopType.LubanEbay:
                case ShopType.PersonalShopify:
                    _copyStep.Visibility = Visibility.Collapsed;
                    break;
                default:
                    _copyStep.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void Step_Click(object sender, RoutedEventArgs e)
        {
            StepClick();
        }

        /// <summary>
        /// Returns the wizard to level 0: it shows the picker and the next button and hides the URL
        /// panel and the step, complete and copy controls. For Shopify it also shows the name input
        /// again and sets IsThreading, which ends any NewAddShop polling that is still running.
        /// </summary>
        public void StepClick()
        {
            _nextStep.Visibility = Visibility.Visible;
            _Shop.Visibility = Visibility.Visible;
            _stackPanel.Visibility = Visibility.Collapsed;
            _step.Visibility = Visibility.Collapsed;
            _viewModel.CurrentLevel = _viewModel.Levels[0];
            _complete.Visibility = Visibility.Collapsed;
            _Copy.Visibility = Visibility.Collapsed;
            if (_viewModel.SelectedShopType == ShopType.Shopify)
            {
                _shopify.Visibility = Visibility.Visible;
                _viewModel.IsThreading = true;
            }
        }

        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            NextStep();
        }

        /// <summary>
        /// The last URL passed to SetText; CopyUrl_Click copies this value, and the Lazada branch
        /// of NextStep sets it directly before calling SetText.
        /// </summary>
        public string OpenUrl { get; set; }

        /// <summary>
        /// Moves the wizard to level 1. Shopee and Lazada call Authorize synchronously and treat
        /// the exception message as output: for Shopee it is the URL to open, for Lazada it is a
        /// site code that Authorization.OpenUrl turns into a URL. A message containing the marker
        /// text checked below aborts the step at level 0. The other platforms authorize in the
        /// background or open a fixed URL, and for new shops of some types a NewAddShop poll then
        /// starts.
        /// </summary>
        public void NextStep()
        {
            // Shopify cannot leave level 0 until a shop name has been typed.
            if (_viewModel.SelectedShopType == ShopType.Shopify && string.IsNullOrWhiteSpace(_viewModel.ShopifyShopName))
            {
                MessageBoxHelper.ShowMessage("请输入Shopify后台正式的店铺名称！");
                return;
            }
            if (_viewModel.SelectedShopType == ShopType.Shopee)
            {
                _Copy.Visibility = Visibility.Visible;
                var shopeeShopContrller = _viewModel.SelectedShopContrller as ShopeeShopContrller;
                // During an update the stored shop's StoreType is reused, and None is mapped to
                // OutCross; OutCross later decides whether polling starts and whether AddShopV2
                // stores a single shop directly.
                if (_viewModel.IsUpdateShop)
                {
                    shopeeShopContrller.SelectStoreType = _viewModel.UpdateShop.StoreType;
                    if (shopeeShopContrller.SelectStoreType == StoreType.None)
                    {
                        shopeeShopContrller.SelectStoreType = StoreType.OutCross;
                    }
                }
                else
                    shopeeShopContrller.SelectStoreType = (storeType);
                // Authorize sets the controller's token; a failure here is the normal way the URL
                // arrives.
                try
                {
                    _viewModel.Authorize(_viewModel.SelectedShopContrller);//设置token
                }
                catch (Exception exception)
                {
                    // A message containing the marker text leaves the wizard unchanged and shows
                    // nothing.
                    if (exception.Message.Contains("异常"))
                        return;
                    // Any other message is treated as the authorization URL and opened in a
                    // browser, because SetText receives false.
                    SetText(exception.Message, false);
                    if (!_viewModel.IsUpdateShop)
                    {
                        _stackPanel.Visibility = Visibility.Visible;
                    }
                }
                // For a Shopee store type other than OutCross the URL panel is hidden again, even
                // when a failed Authorize has just shown it.
                if (shopeeShopContrller.SelectStoreType != StoreType.OutCross)
                {
                    _stackPanel.Visibility = Visibility.Collapsed;
                }

            }
            else if (_viewModel.SelectedShopType == ShopType.Lazada)
            {
                                   
                // Only a new Lazada shop calls Authorize; an update builds its URL from the stored
                // site and makes no call.
                if (!_viewModel.IsUpdateShop)
                {
                    try
                    {
                        _viewModel.Authorize(_viewModel.SelectedShopContrller);//设置token
                    }
                    catch (Exception exception)
                    {
                        if (exception.Message.Contains("异常"))
                            return;

                        // The lower-cased exception message is passed as the site argument of
                        // Authorization.OpenUrl, and the resulting URL is stored and opened.
                        OpenUrl = Entity.Authorization.OpenUrl((int)_viewModel.SelectedShopType, exception.Message.ToLower());
                        SetText(OpenUrl, false);
                        // Site label: a message X shows as "-X", except the message "CB", which
                        // shows the fixed text on this line in place of the code.
                        _lazadaSite.Text = "-" + (exception.Message == "CB" ? "站点" : exception.Message);
                        _lazadaSite.Visibility = Visibility.Visible;
                        _stackPanel.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    OpenUrl = Entity.Authorization.OpenUrl((int)_viewModel.SelectedShopType, _viewModel.UpdateShop.ShopSite.ToString().ToLower());
                    SetText(OpenUrl, false);
                }
            }
            else
            {
                // Every platform other than Shopee and Lazada shows the URL panel.
                _stackPanel.Visibility = Visibility.Visible;
            }
            // From here every path switches the controls to level 1.
            _step.Visibility = Visibility.Visible;
            _nextStep.Visibility = Visibility.Collapsed;
            _Shop.Visibility = Visibility.Collapsed;
            _viewModel.CurrentLevel = _viewModel.Levels[1];
            _complete.Visibility = Visibility.Visible;
            switch (_viewModel.SelectedShopType)
            {
                // The suffix is appended only when the name does not already contain it anywhere,
                // so "demo" becomes "demo.myshopify.com" and "demo.myshopify.com" stays as it is.
                case ShopType.Shopify:
                    _Copy.Visibility = Visibility.Visible;
                    _shopify.Visibility = Visibility.Collapsed;
                    if (!_viewModel.ShopifyShopName.Contains(".myshopify.com"))
                    {
                        _viewModel.ShopifyShopName = _viewModel.ShopifyShopName + ".myshopify.com";
                    }
                    SetText(Entity.Authorization.OpenUrl((int)_viewModel.SelectedShopType, _viewModel.ShopifyShopName), false);
                    break;

                case ShopType.Wish:
                case ShopType.HaiRen:
                case ShopType.Ali:
                case ShopType.DgateShop:
                case ShopType.AliExpressHosting:
                    // Authorize runs through ThreadProxy; an error whose message contains "http"
                    // is the URL and is opened, any other error is shown as text. For Ali the URL
                    // panel is hidden once the callback runs.
                    ThreadProxy.Execute(_viewModel.Authorize, _viewModel.SelectedShopContrller, (obj) =>
                    {
                        if (obj.HasError)
                        {
                            if (obj.Error.Message.Contains("http"))
                                SetText(obj.Error.Message, false);
                            else
                                MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                        if (_viewModel.SelectedShopType == ShopType.Ali)
                        {
                            _stackPanel.Visibility = Visibility.Collapsed;
                        }
                    });
                    break;
                // DhGate and Ebay open the platform's fixed URL, built without a shop argument.
                case ShopType.DhGate:
                case ShopType.Ebay:
                    _Copy.Visibility = Visibility.Visible;
                    SetText(Entity.Authorization.OpenUrl((int)_viewModel.SelectedShopType), false);
                    break;
            }

            // Complete is enabled and the progress area _ssss hidden by default; the block below
            // reverses both when polling starts.
            _complete.IsEnabled = true;
            _ssss.Visibility = Visibility.Collapsed;
            // && binds tighter than ||, so this holds for an OutCross Shopee controller, for a
            // Lazada controller whose ShopTypes array has exactly one entry (a null array fails
            // the ?. check), for Wish, and for DgateShop.
            if (_viewModel.SelectedShopType == ShopType.Shopee && (_viewModel.SelectedShopContrller as ShopeeShopContrller).SelectStoreType == StoreType.OutCross ||
                _viewModel.SelectedShopType == ShopType.Lazada && (_viewModel.SelectedShopContrller as LazadaShopContrller).ShopTypes?.Length == 1 ||
                _viewModel.SelectedShopType == ShopType.Wish
                || _viewModel.SelectedShopType == ShopType.DgateShop
                )
            {
                // Only new shops poll; an update finishes through the Complete button alone.
                if (!_viewModel.IsUpdateShop)
                {
                    _ssss.Visibility = Visibility.Visible;
                    // IsThreading false keeps both NewAddShop loops running, and Complete stays
                    // disabled until the callback runs.
                    _viewModel.IsThreading = false;
                    _complete.IsEnabled = false;
                    // NewAddShop blocks inside ThreadProxy until a shop is found or IsThreading is
                    // set. The callback does not look at the result; it sets IsThreading, which
                    // stops the progress loop, fills the bar, enables Complete and shows the
                    // completion text.
                    ThreadProxy.Execute(_viewModel.NewAddShop, _viewModel.SelectedShopContrller, (obj) =>
                    {
                        _viewModel.IsThreading = true;
                        _viewModel.ProgressBarValue = 100;
                        _complete.IsEnabled = true;
                        _viewModel.ProgressBarText = "获取成功,请点击完成授权";
                    });
                }
            }
        }

        /// <summary>
        /// Copies OpenUrl only for DhGate, Shopee, Lazada and Shopify; clicks for the other types
        /// do nothing.
        /// </summary>
        private void CopyUrl_Click(object sender, RoutedEventArgs e)
        {
            switch (_viewModel.SelectedShopType)
            {
                case ShopType.DhGate:
                case ShopType.Shopee:
                case ShopType.Lazada:
                case ShopType.Shopify:
                    _Copy.Visibility = Visibility.Visible;
                    ClipboardUtility.SetText(OpenUrl);
                    MessageBoxHelper.ShowMessage("复制成功");
                    break;
            }
        }

        /// <summary>
        /// Takes the same route to level 1 as NextStep, but each URL goes to the clipboard because
        /// SetText receives true. No polling starts, Lazada uses the fixed URL without a site, and
        /// after a failed Shopee Authorize the URL panel is shown even during an update.
        /// </summary>
        private void copyStep_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedShopType == ShopType.Shopify && string.IsNullOrWhiteSpace(_viewModel.ShopifyShopName))
            {
                MessageBoxHelper.ShowMessage("请输入Shopify后台正式的店铺名称！");
                return;
            }
            if (_viewModel.SelectedShopType == ShopType.Shopee)
            {
                var shopeeShopContrller = _viewModel.SelectedShopContrller as ShopeeShopContrller;
                if (_viewModel.IsUpdateShop)
                {
                    shopeeShopContrller.SelectStoreType = _viewModel.UpdateShop.StoreType;
                    if (shopeeShopContrller.SelectStoreType == StoreType.None)
                    {
                        shopeeShopContrller.SelectStoreType = StoreType.OutCross;
                    }
                }
                else
                    shopeeShopContrller.SelectStoreType = (storeType);
                try
                {
                    _viewModel.Authorize(_viewModel.SelectedShopContrller);//设置token
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("异常"))
                        return;
                    // The Shopee URL taken from the exception message is copied rather than
                    // opened.
                    SetText(exception.Message, true);
                    _stackPanel.Visibility = Visibility.Visible;
                }
                if (shopeeShopContrller.SelectStoreType != StoreType.OutCross)
                {
                    _stackPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                _stackPanel.Visibility = Visibility.Visible;
            }
            _step.Visibility = Visibility.Visible;
            _nextStep.Visibility = Visibility.Collapsed;
            _Shop.Visibility = Visibility.Collapsed;
            _viewModel.CurrentLevel = _viewModel.Levels[1];
            _complete.Visibility = Visibility.Visible;
            _Copy.Visibility = Visibility.Visible;
            // AliExpressHosting has no case here, so no background Authorize runs for it in this
            // path.
            switch (_viewModel.SelectedShopType)
            {
                case ShopType.Wish:
                case ShopType.HaiRen:
                case ShopType.Ali:
                case ShopType.DgateShop:
                    ThreadProxy.Execute(_viewModel.Authorize, _viewModel.SelectedShopContrller, (obj) =>
                    {
                        if (obj.HasError)
                        {
                            if (obj.Error.Message.Contains("http"))
                                SetText(obj.Error.Message, true);
                            else
                                MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                        if (_viewModel.SelectedShopType == ShopType.Ali)
                        {
                            _stackPanel.Visibility = Visibility.Collapsed;
                        }
                    });
                    break;

                case ShopType.Shopify:
                    _Copy.Visibility = Visibility.Visible;
                    _shopify.Visibility = Visibility.Collapsed;
                    if (!_viewModel.ShopifyShopName.Contains(".myshopify.com"))
                    {
                        _viewModel.ShopifyShopName = _viewModel.ShopifyShopName + ".myshopify.com";
                    }
                    // The Shopify URL is built from the full domain name, exactly as in NextStep,
                    // and copied.
                    SetText(Entity.Authorization.OpenUrl((int)_viewModel.SelectedShopType, _viewModel.ShopifyShopName), true);
                    break;
                case ShopType.DhGate:
                case ShopType.Ebay:
                // Lazada is handled with the fixed platform URL here, without the site code that
                // NextStep obtains.
                case ShopType.Lazada:
                    _Copy.Visibility = Visibility.Visible;
                    SetText(Entity.Authorization.OpenUrl((int)_viewModel.SelectedShopType), true);
                    break;

            }
        }


        /// <summary>
        /// Stores the URL in OpenUrl, then either copies it and confirms with a message (IsCopy
        /// true) or opens it in a browser.
        /// </summary>
        public void SetText(string openUrl, bool IsCopy)
        {
            OpenUrl = openUrl;
            if (IsCopy)
            {
                ClipboardUtility.SetText(OpenUrl);
                MessageBoxHelper.ShowMessage("复制成功");
            }
            else
            {
                // When the DefaultBrowser.txt setting equals the value compared below, the listed
                // browser executables are tried in order. The first one that starts ends the
                // method, and if none starts the URL falls through to WebUtility.OpenUrl.
                var fileName = new[] { "chrome.exe", "360chrome.exe" };
                if (AppUtility.ReadForSetting("DefaultBrowser.txt") == "iexplore.exe")
                {
                    foreach (var file in fileName)
                    {
                        try
                        {
                            // The URL is passed as one quoted argument, with inner double quotes
                            // replaced by %22 so they cannot end it; for example a"b becomes
                            // "a%22b".
                            System.Diagnostics.Process.Start(file, openUrl == null ? null : "\"" + openUrl.Replace("\"", "%22") + "\"");
                        }
                        catch
                        {
                            // A start failure, such as the executable not being found, moves on to
                            // the next candidate.
                            continue;
                        }
                        return;

                    }
                    WebUtility.OpenUrl(OpenUrl);
                }
                else
                {
                    WebUtility.OpenUrl(OpenUrl);
                }
            }
        }

        /// <summary>
        /// Setting IsThreading on close ends both NewAddShop loops, so polling stops calling the
        /// controller once the window is gone.
        /// </summary>
        private void AddShop_Closed(object sender, EventArgs e)
        {
            _viewModel.IsThreading = true;
        }

        /// <summary>
        /// Binding source for the window, with change notification and validation of Nickname and
        /// ShopifyShopName. It also owns the _shopMaps cache shared by NewAddShop, TryGetValue,
        /// AddShop and AddShopV2, each of which locks it before use.
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {

            /// <summary>
            /// Two step captions set in the constructor: index 0 is platform selection and index 1
            /// is authorization completion.
            /// </summary>
            private string[] _levels;
            /// <summary>
            /// 级数
            /// </summary>
            public string[] Levels
            {
                get
                {
                    return _levels;
                }
                set
                {
                    if (_levels != value)
                    {
                        _levels = value;
                        OnPropertyChanged("Levels");
                    }
                }
            }

            /// <summary>
            /// Always one of the Levels entries; the window moves between them with Levels[0] and
            /// Levels[1].
            /// </summary>
            private string _currentLevel;
            /// <summary>
            /// 当前级数
            /// </summary>
            public string CurrentLevel
            {
                get
                {
                    return _currentLevel;
                }
                set
                {
                    if (_currentLevel != value)
                    {
                        _currentLevel = value;
                        OnPropertyChanged("CurrentLevel");
                    }
                }
            }

            #region  更新授权

            /// <summary>
            /// Set only by SetUpdateShop within this class; NextStep reads its StoreType and
            /// ShopSite during updates.
            /// </summary>
            private OnlineShop _updateShop;

            public OnlineShop UpdateShop
            {
                get { return _updateShop; }
                set
                {
                    if (_updateShop != value)
                    {
                        _updateShop = value;
                        OnPropertyChanged("UpdateShop");
                    }
                }
            }


            #endregion

            /// <summary>
            /// ShopTypes must be filled before SelectedShopType is assigned, because that setter
            /// walks the list to mark the chosen entry and also loads the controller and its
            /// template.
            /// </summary>
            public ViewModel(ShopType shopType, OnlineShop Shop)
            {
                accountBLL = new AccountBLL();
                ShopTypes = new List<ShopInfo>()
                {
                    new ShopInfo(){ShopType=ShopType.Wish,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.Ebay,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.HaiRen,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.DhGate,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.Shopee,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.LubanEbay,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.Shopify,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.PersonalShopify,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.Lazada,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.Ali,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.DgateShop,IsSelect=false},
                    new ShopInfo(){ShopType=ShopType.AliExpressHosting,IsSelect=false},
                };
                SelectedShopType = shopType;
                this.Levels = new[] { "选择平台", "完成授权" };
                // An existing shop switches to update mode; otherwise the wizard starts at the
                // platform-selection step.
                if (Shop != null)
                    SetUpdateShop(Shop);
                else
                    CurrentLevel = Levels[0];


            }

            /// <summary>
            /// Switches to update mode. Shopify starts at level 0, where its name input lives, and
            /// every other type starts at level 1. The shop's own Contrller replaces the one that
            /// the constructor's SelectedShopType assignment loaded, so SelectedShopType must not
            /// be reassigned afterwards or that controller is lost.
            /// </summary>
            public void SetUpdateShop(OnlineShop Shop)
            {
                IsUpdateShop = true;
                UpdateShop = Shop;
                if (Shop.ShopType != ShopType.Shopify)
                    CurrentLevel = Levels[1];
                else
                    CurrentLevel = Levels[0];
                Nickname = Shop.Nickname;
                SelectedShopContrller = Shop.Contrller;
            }

            #region 别名

            /// <summary>
            /// Plain field with no change notification; in this class only SetUpdateShop sets it to
            /// true.
            /// </summary>
            public bool IsUpdateShop = false;


            private string _nickname;

            /// <summary>
            /// 店铺昵称
            /// </summary>
            public string Nickname
            {
                get
                {
                    return _nickname;
                }
                set
                {
                    if (_nickname != value)
                    {
                        // Null is stored as an empty string and other values are trimmed, so "  A
                        // " becomes "A".
                        _nickname = value == null ? string.Empty : value.Trim();
                        OnPropertyChanged("Nickname");
                    }
                }
            }
            #endregion

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

            }

            #region 列出平台

            /// <summary>
            /// Template produced by the controller's CreateAddShopDataTemplate; the "as" cast
            /// leaves it null when the result is not a DataTemplate.
            /// </summary>
            private DataTemplate _platformDataTemplate;
            /// <summary>
            /// 平台数据模板
            /// </summary>
            public DataTemplate PlatformDataTemplate
            {
                get
                {
                    return _platformDataTemplate;
                }
                private set
                {
                    if (_platformDataTemplate != value)
                    {
                        _platformDataTemplate = value;
                        OnPropertyChanged("PlatformDataTemplate");
                    }
                }
            }


            /// <summary>
            /// On a real change it marks the matching ShopTypes entry and clears the controller and
            /// template, raising notices for both. It then loads a new controller from
            /// MainWindowViewModel.GetShopContrller and builds a template only when a controller
            /// came back. Assigning the current value does nothing.
            /// </summary>
            private ShopType _selectedShopType;

            /// <summary>
            /// 选择平台
            /// </summary>
            public ShopType SelectedShopType
            {
                get
                {
                    return _selectedShopType;
                }
                set
                {
                    if (_selectedShopType != value)
                    {
                        _selectedShopType = value;
                        OnPropertyChanged("SelectedShopType");

                        foreach (var item in ShopTypes)
                        {
                            if (item.ShopType == SelectedShopType)
                            {
                                item.IsSelect = true;
                            }
                            else
                            {
                                item.IsSelect = false;
                            }
                        }

                        SelectedShopContrller = null;
                        PlatformDataTemplate = null;
                        this.SelectedShopContrller = MainWindowViewModel.GetShopContrller(SelectedShopType);

                        if (this.SelectedShopContrller != null)
                        {
                            PlatformDataTemplate = this.SelectedShopContrller.CreateAddShopDataTemplate() as DataTemplate;
                        }
                    }
                }
            }
            /// <summary>
            /// Fixed list of twelve platform entries built in the constructor, with IsSelect
            /// flagging the current one.
            /// </summary>
            public List<ShopInfo> ShopTypes { get; private set; }

            private IShopContrller _selectedShopContrller;
            /// <summary>
            /// 当前选择平台的控制器
            /// </summary>
            public IShopContrller SelectedShopContrller
            {
                get
                {
                    return _selectedShopContrller;
                }
                set
                {
                    if (_selectedShopContrller != value)
                    {
                        _selectedShopContrller = value;
                        OnPropertyChanged("SelectedShopContrller");
                    }
                }
            }
            #endregion

            #region shopifyInput



            /// <summary>
            /// Raw Shopify shop name typed by the user; NextStep and copyStep_Click append the
            /// domain suffix in place, and the indexer rejects blank values.
            /// </summary>
            private string _shopifyShopName;

            /// <summary>
            /// Shopify店铺名称
            /// </summary>
            public string ShopifyShopName
            {
                get
                {
                    return _shopifyShopName;
                }
                set
                {
                    if (_shopifyShopName != value)
                    {
                        _shopifyShopName = value;
                        OnPropertyChanged("ShopifyShopName");
                    }
                }
            }
            #endregion


            #region 验证授权

            /// <summary>
            /// Clearing this flag also clears WaitMessage before the IsWaiting notice is raised.
            /// </summary>
            private bool _isWaiting;
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        if (value == false)
                            WaitMessage = string.Empty;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            private string _waitMessage;

            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>
            /// Keeps IsWaiting raised for the duration of the controller's Authorize call, and the
            /// finally block lowers it even when Authorize throws. The exception still propagates,
            /// and NextStep reads a URL or a site code from its message.
            /// </summary>
            public void Authorize(IShopContrller loginController)
            {
                try
                {
                    IsWaiting = true;
                    loginController.Authorize();
                }
                finally
                {
                    IsWaiting = false;
                }
            }
            #endregion
            #region 新授权
            /// <summary>
            /// Shops obtained after the authorization callback, keyed by "&lt;controller hash
            /// code&gt;_&lt;AuthorizeIdentity&gt;"; a hash of 123 and identity abc gives "123_abc".
            /// AddShop removes the entry after storing or refreshing, while AddShopV2 only reads
            /// it.
            /// </summary>
            private readonly Dictionary<string, OnlineShop> _shopMaps = new Dictionary<string, OnlineShop>();
            private int _progressBarValue;

            public int ProgressBarValue
            {
                get
                {
                    return _progressBarValue;
                }
                set
                {
                    if (_progressBarValue != value)
                    {
                        _progressBarValue = value;
                        OnPropertyChanged("ProgressBarValue");
                    }
                }
            }

            /// <summary>
            /// Initial progress text; NewAddShop resets the text to this same value at every start.
            /// </summary>
            private string _progressBarText = "正在获取授权结果，获取成功后点击完成授权";

            public string ProgressBarText
            {
                get
                {
                    return _progressBarText;
                }
                set
                {
                    if (_progressBarText != value)
                    {
                        _progressBarText = value;
                        OnPropertyChanged("ProgressBarText");
                    }
                }
            }

            /// <summary>
            /// Stop flag for NewAddShop: false keeps both loops polling and true ends them. It is
            /// set by the window on close, in StepClick and in the NewAddShop callback.
            /// </summary>
            public bool IsThreading { get; set; }

            /// <summary>
            /// Blocks the calling thread until a shop is found or IsThreading turns true. A
            /// separate ThreadProxy task advances the progress bar once per second, while the main
            /// loop waits five seconds and then tries every three seconds to fetch the shop.
            /// Failures are swallowed and retried. If the key is already cached, nothing is fetched
            /// and the loop only sleeps until IsThreading is set.
            /// </summary>
            public void NewAddShop(IShopContrller loginController)
            {
                ProgressBarValue = 0;
                ProgressBarText = "正在获取授权结果，获取成功后点击完成授权";
                ThreadProxy.Execute(() =>
                {
                    while (!IsThreading)
                    {
                        // The bar climbs by one each second and snaps back to 0 on reaching 100,
                        // so after 99 it shows 100 for a moment and then restarts from 0.
                        ProgressBarValue += 1;
                        Thread.Sleep(1000);
                        if (ProgressBarValue == 100 && !IsThreading)
                        {
                            ProgressBarValue = 0;
                        }
                    }
                });
                // Initial wait before the first fetch attempt.
                Thread.Sleep(5000);
                while (!IsThreading)
                {
                    lock (_shopMaps)
                    {
                        OnlineShop shop;
                        string key = loginController.GetHashCode() + "_" + loginController.AuthorizeIdentity;
                        if (!_shopMaps.TryGetValue(key, out shop))
                        {
                            try
                            {

                                // Wish and DgateShop use Add; every other type takes the first
                                // shop from AddV2, which is null when AddV2 returns an empty list.
                                if (SelectedShopType == ShopType.Wish || SelectedShopType == ShopType.DgateShop)
                                {
                                    shop = loginController.Add(); //授权回调完成添加信息

                                }
                                else
                                {
                                    shop = loginController.AddV2().FirstOrDefault(); //授权回调完成添加信息

                                }
                                if (shop != null)
                                {
                                    _shopMaps[key] = shop;
                                    // A found shop fills the nickname only when the user left it
                                    // blank; GetShopName supplies the value.
                                    if (string.IsNullOrWhiteSpace(this.Nickname))
                                    {
                                        this.Nickname = GetShopName(shop);
                                    }
                                    // break leaves the while loop, and leaving the lock block
                                    // releases the lock.
                                    break;
                                }
                            }
                            catch (Exception)
                            {

                            }

                        }

                    }
                    Thread.Sleep(3000); //每隔3秒检查是否授权
                }
            }

            /// <summary>
            /// DgateShop nicknames are the part of ShopIdentity before the hyphen plus the fixed
            /// suffix text; every other type uses ShopIdentity unchanged.
            /// </summary>
            public string GetShopName(OnlineShop currentShop)
            {
                if (currentShop.ShopType == ShopType.DgateShop)
                {
                    return GetShopCn(currentShop) + "（托管）";
                }
                return currentShop.ShopIdentity;
            }

            /// <summary>
            /// Takes group 1 of the first match: "abc-def" gives "abc", "a-b-c" gives "a-b" because
            /// the first group is greedy, and "x_ab-cd" gives "ab" because underscores are
            /// excluded. An identity without a hyphen is returned whole.
            /// </summary>
            private string GetShopCn(OnlineShop CurrentShop)
            {
                Regex reg = new Regex("([^_]+)-([^_]+)");
                if (reg.IsMatch(CurrentShop.ShopIdentity))
                    return reg.Match(CurrentShop.ShopIdentity).Groups[1].Value;
                return CurrentShop.ShopIdentity;
            }

            /// <summary>
            /// Returns the cached shop for the controller, or calls Add once and caches a non-null
            /// result. An Add failure is shown in a dialog, leaving shop null, so the method
            /// returns null.
            /// </summary>
            public OnlineShop TryGetValue(IShopContrller loginController)
            {
                var _accountBLL = new AccountBLL();
                lock (_shopMaps)
                {
                    OnlineShop shop;
                    string key = loginController.GetHashCode() + "_" + loginController.AuthorizeIdentity;
                    if (!_shopMaps.TryGetValue(key, out shop))
                    {
                        try
                        {
                            shop = loginController.Add();
                        }
                        catch (Exception ex)
                        {
                            MessageBoxHelper.ShowDialogMessage(ex.Message);
                        }
                        if (shop != null)
                            _shopMaps[key] = shop;
                        else
                            return null;
                    }
                    return shop;
                }
            }

            /// <summary>
            /// Finishes a single-shop binding. The cached or freshly added shop gets the typed
            /// Nickname. If UpdateShopInfo matches an associated shop, only its tokens are
            /// refreshed and InvalidShop is returned; otherwise AccountBLL stores the shop. The
            /// cache entry is removed on either success, but it stays when storage returns false,
            /// in which case the result is null.
            /// </summary>
            public OnlineShop AddShop(IShopContrller loginController)
            {
                IsWaiting = true;
                WaitMessage = Lang.ShopAddingMessage;
                try
                {
                    lock (_shopMaps)
                    {
                        OnlineShop shop;
                        string key = loginController.GetHashCode() + "_" + loginController.AuthorizeIdentity;
                        if (!_shopMaps.TryGetValue(key, out shop))
                        {
                            shop = loginController.Add();
                            if (shop != null)
                                _shopMaps[key] = shop;
                            else
                                return null;
                        }
                        // Assigned before UpdateShopInfo, which may overwrite the view model's
                        // Nickname with the existing shop's nickname.
                        shop.Nickname = Nickname;
                        if (!UpdateShopInfo(shop))
                        {
                            if (accountBLL.AddShop(shop))
                            {
                                _shopMaps.Remove(key);
                                return shop;
                            }
                            return null;
                        }
                        _shopMaps.Remove(key);
                        return InvalidShop;
                    }
                }
                finally
                {
                    IsWaiting = false;

                }

            }

            /// <summary>
            /// Builds a new placeholder on every read: id 1, ShopType.Ebay and a fixed label. A
            /// caller receives a non-null result that means tokens were refreshed and nothing new
            /// was stored.
            /// </summary>
            private OnlineShop InvalidShop
            {
                get
                {
                    return new OnlineShop(1, ShopType.Ebay, "更新时返回的无效店铺");
                }
            }

            /// <summary>
            /// Finishes a binding that may involve several shops, starting from the cached shop or
            /// else everything AddV2 returns. Shopee, Lazada and Arise each collect the shops to
            /// save with their nicknames; any other controller type collects none, so nothing is
            /// stored and the method returns null. Each collected shop is then refreshed or stored,
            /// and the first result is returned.
            /// </summary>
            internal OnlineShop AddShopV2(IShopContrller loginController)
            {
                IsWaiting = true;
                WaitMessage = Lang.ShopAddingMessage;
                try
                {
                    var result = new List<OnlineShop>();
                    lock (_shopMaps)
                    {
                        OnlineShop obShop = null;
                        List<OnlineShop> currentShops = new List<OnlineShop>();
                        string key = loginController.GetHashCode() + "_" + loginController.AuthorizeIdentity;
                        if (!_shopMaps.TryGetValue(key, out obShop)) //是否来过授权验证回调，回调时获取的值
                        {
                            currentShops = loginController.AddV2(); //添加店铺
                        }
                        else
                        {
                            currentShops.Add(obShop);
                        }

                        List<OnlineShop> onlineShops = new List<OnlineShop>();
                        if (loginController is ShopeeShopContrller)
                        {
                            var _loginController = loginController as ShopeeShopContrller;
                            // A single OutCross Shopee shop takes the typed Nickname and is saved
                            // here; onlineShops stays empty, so the loop below does nothing for
                            // it.
                            if (currentShops.Count == 1 && _loginController.SelectStoreType == StoreType.OutCross)
                            {
                                currentShops[0].Nickname = this.Nickname;
                                if (!UpdateShopInfo(currentShops[0])) //更新授权时是否是原来的店铺
                                {
                                    if (accountBLL.AddShop(currentShops[0])) //正式去存储店铺
                                    {
                                        result.Add(currentShops[0]);
                                    }
                                    else
                                    {
                                        // A false from AccountBLL.AddShop aborts the whole call
                                        // with null.
                                        return null;
                                    }
                                }
                                else
                                {
                                    result.Add(InvalidShop);
                                }

                            }
                            else
                            {
                                //弹出框等待输入别名
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The dialog runs through the UI dispatcher, and Invoke waits
                                    // for it to close; unless it is confirmed, onlineShops stays
                                    // empty and nothing is stored.
                                    ShopeeNicknames shopeeNicknames = new ShopeeNicknames(currentShops);
                                    if (shopeeNicknames.ShowDialog() == true)
                                    {
                                        foreach (var shop in shopeeNicknames.Data)
                                        {
                                            shop.OnlineShop.Nickname = shop.Nickname;
                                            onlineShops.Add(shop.OnlineShop);
                                        }
                                    }
                                }));

                                // updateShopParentId writes ParentShopId onto the matching entries
                                // of this list, so the StoreType order set here decides whether a
                                // child entry gets that value before its own AccountBLL.AddShop
                                // call.
                                if (onlineShops.IsEmptyAndGreaterThanZero())//判断多个Shopee店铺，给主店铺排序
                                {
                                    onlineShops = onlineShops.OrderBy(s => s.StoreType).ToList();
                                }
                            }
                        }
                        else if (loginController is LazadaShopContrller)
                        {
                            // Each nickname becomes "<typed nickname>-<site>", so "Main" with site
                            // X becomes "Main-X".
                            foreach (var item in currentShops)
                            {
                                //要给Lazada店铺的“别名”追加“站点”，保持和旧授权的显示一致
                                item.Nickname = $"{this.Nickname}-{item.ShopSite.ToString()}";
                                onlineShops.Add(item);

                            }
                        }
                        else if (loginController is AriseShopContrller)
                        {
                            //弹出框等待输入别名
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Arise shops are named in the same dialog as Shopee, with no
                                // reordering afterwards.
                                ShopeeNicknames shopeeNicknames = new ShopeeNicknames(currentShops);
                                if (shopeeNicknames.ShowDialog() == true)
                                {
                                    foreach (var shop in shopeeNicknames.Data)
                                    {
                                        shop.OnlineShop.Nickname = shop.Nickname;
                                        onlineShops.Add(shop.OnlineShop);
                                    }
                                }
                            }));
                        }
                        // Per-shop failure messages, shown together after the loop.
                        var msg = new List<string>();
                        //循环添加店铺
                        foreach (var shop in onlineShops.ToArray())
                        {
                            try
                            {
                                // A shop that matches an associated one only has its tokens
                                // refreshed, and the placeholder is added to the results.
                                if (!UpdateShopInfo(shop)) //更新授权时是否是原来的店铺
                                {
                                    if (accountBLL.AddShop(shop)) //正式去存储店铺
                                    {
                                        result.Add(shop);
                                        // After a shop is stored, its child shops are pointed at
                                        // its new ShopId.
                                        updateShopParentId(onlineShops, shop);
                                    }
                                    else
                                    {
                                        // A false from storage returns null at once, even when
                                        // earlier shops in the batch were already stored.
                                        return null;
                                    }

                                }
                                else
                                {
                                    result.Add(InvalidShop);
                                }
                            }
                            catch (Exception e)
                            {

                                // An exception records "nickname:message" and moves on to the next
                                // shop instead of aborting.
                                msg.Add($"{shop.Nickname}:{e.Message}");
                                continue;
                            }

                        }

                        // All collected failures are shown in one message, one per line.
                        if (msg.IsEmptyAndGreaterThanZero())
                            MessageBoxHelper.ShowMessage(string.Join("\r\n", msg));
                        // The first result is returned, which can be the InvalidShop placeholder.
                        if (result.IsEmptyAndGreaterThanZero())
                            return result[0];
                        return null;
                    }
                }
                finally
                {
                    IsWaiting = false;
                }

            }

            /// <summary>
            /// Applies only to a StoreType.New shop that lists child identities. It first points
            /// matching shops in the current batch at its ShopId. It then takes associated
            /// StoreType.China shops of the same ShopType that have no parent (ParentShopId at most
            /// 0) and are among its children, sets ParentShopId locally and sends
            /// UpdateParentShopId to the API. The local value is set before the call, so it stays
            /// even when the ignored API call fails.
            /// </summary>
            private static void updateShopParentId(List<OnlineShop> onlineShops, OnlineShop currentShop)
            {
                //当该店铺是中国直邮并且该店铺类型已经授权跨境店，则把直邮的ParentShopId修改为跨境店Id
                //1.先旧的授权流程的完成逻辑
                if (currentShop.StoreType == StoreType.New && currentShop.ChildShopIdentitys.IsEmptyAndGreaterThanZero())
                {
                    foreach (var childShop in onlineShops.Where(s => currentShop.ChildShopIdentitys.Contains(s.ShopIdentity)))
                    {
                        childShop.ParentShopId = currentShop.ShopId;
                    }
                    //2.在更新新授权，以为更新授权不是由父类的AddShop方法处理，导致该逻辑失效
                    foreach (var o in AppContext.AssociatedShops.Where(o => o.StoreType == StoreType.China && o.ShopType == currentShop.ShopType && o.ParentShopId <= 0 && currentShop.ChildShopIdentitys.Contains(o.ShopIdentity)))
                    {
                        try
                        {
                            o.ParentShopId = currentShop.ShopId;
                            var model = ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).UpdateParentShopId(new API.Contract.Entity.GtaParentShopIdReq
                            {
                                ParentShopId = currentShop.ShopId,
                                ShopId = o.ShopId,
                            });
                        }
                        catch
                        {

                        }
                    }
                }
            }

            /// <summary>
            /// Matches an associated shop by ShopIdentity and ShopType, copies both tokens onto it,
            /// takes over its nickname and saves it through UpdateShopForToken, then returns true.
            /// With no match it returns false, and the caller stores the shop as new.
            /// </summary>
            public bool UpdateShopInfo(OnlineShop shop) //根据OnlineShop对象的ShopIdentity、ShopType去断定是否为原有的Shop也是执行更新授权
            {

                var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopIdentity == shop.ShopIdentity && shop.ShopType == s.ShopType);
                if (currentShop != null)
                {
                    currentShop.RefreshToken = shop.RefreshToken;
                    currentShop.AccessToken = shop.AccessToken;
                    this.Nickname = currentShop.Nickname;
                    accountBLL.UpdateShopForToken(currentShop);
                    return true;
                }
                return false;
            }



            #endregion

            #region IDataErrorInfo 成员

            /// <summary>
            /// Created once in the constructor and used to store new shops and update tokens.
            /// </summary>
            BLL.AccountBLL accountBLL;

            /// <summary>
            /// Only the Nickname rule feeds the object-level error.
            /// </summary>
            public string Error
            {
                get { return this["Nickname"]; }
            }

            /// <summary>
            /// The Nickname rules apply only when the controller is not Shopee or is an OutCross
            /// Shopee, and is not Arise; those other flows get their nicknames from the
            /// ShopeeNicknames dialog. A nickname must be non-blank and at most 50 characters, so
            /// 51 fails, and it must not already be used according to a fresh AccountBLL lookup on
            /// every read.
            /// </summary>
            public string this[string columnName]
            {
                get
                {

                    switch (columnName)
                    {
                        case "Nickname":
                            var shopeeShopContrller = this.SelectedShopContrller as ShopeeShopContrller;
                            if ((shopeeShopContrller == null || shopeeShopContrller.SelectStoreType == StoreType.OutCross) && !(this.SelectedShopContrller is AriseShopContrller))
                            {
                                if (string.IsNullOrWhiteSpace(Nickname))
                                    return "网店名称不能为空";
                                if (Nickname.Length > 50)
                                    return "网店名称不能超过50个字符。";
                                if (new BLL.AccountBLL().ExistForShopNickname(null, Nickname))
                                    return "已存在该网店别名";
                            }
                            break;
                        case "ShopifyShopName":
                            if (string.IsNullOrWhiteSpace(ShopifyShopName))
                                return "请输入Shopify后台正式的店铺名称！";
                            break;
                    }
                    return string.Empty;
                }
            }

            #endregion


        }

    }
}
