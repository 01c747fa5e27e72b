/*
 * Connects a Magento shop to the application. A single shared instance holds the shop address,
 * login name and password, and reports missing values through IDataErrorInfo. Login and Add check
 * those values, pack the name and password as a JSON string array into the shop's RefreshToken,
 * and call BLL.Shop.Login. Other members supply XAML templates, navigation pages, default settings
 * and a settings command for the host to use.
 */
using System;
using System.Text;
using System.Windows.Input;
using JSON.GTA.Entity;

namespace JSON.GTA.Magento
{
    public partial class MagentoShopContrller : IShopContrller, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// The constructor is private, so the instance in Current is the only one; its fields
        /// therefore carry the last entered credentials between calls.
        /// </summary>
        private MagentoShopContrller()
        {
        }

        private static readonly IShopContrller _current = new MagentoShopContrller();

        public static IShopContrller Current
        {
            get {
                return _current;
            }

        }

        public object CreateAddShopDataTemplate()
        {
            // LoadComponent reads the XAML embedded in this assembly; the "as" cast gives null if
            // the root element is not a DataTemplate.
            return System.Windows.Application.LoadComponent(new System.Uri("/JSON.GTA.Magento;component/AddShopDataTemplate.xaml", System.UriKind.Relative)) as System.Windows.DataTemplate;
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            return System.Windows.Application.LoadComponent(new System.Uri("/JSON.GTA.Magento;component/LoginShopDataTemplate.xaml", System.UriKind.Relative)) as System.Windows.DataTemplate;
        }

        public string GetTitle(OnlineShop shop)
        {
            return shop.ToString();
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            // ShopUri is set from the shop before validation, so an empty shop identity is
            // reported through Error like any other missing field.
            ShopUri = loginEventArgs.Shop.ShopIdentity;

            if (!string.IsNullOrEmpty(Error))
            {
                throw new ArgumentException(Error);
            }
            string _authorization;

            // The credentials become a two-element JSON array, and RefreshToken carries that
            // string to BLL.Shop.Login.
            _authorization = JSON.GTA.Utilities.SerializeHelper.Serialize<string[]>(new string[] { LoginName, LoginPassword }, Utilities.SerializeType.Json);

            loginEventArgs.Shop.RefreshToken = _authorization;
            var result = JSON.GTA.Magento.BLL.Shop.Login(loginEventArgs.Shop);
            return result;
        }

        public OnlineShop Add()
        {
            // Any missing field stops Add before a network call is made.
            if (!string.IsNullOrEmpty(Error))
            {
                throw new ArgumentException(Error);
            }

            try
            {
                Uri validShopUri;

                if (!ShopUri.StartsWith("http"))
                {
                    ShopUri = "http://" + ShopUri;
                }



                if (Uri.TryCreate(ShopUri, UriKind.Absolute, out validShopUri))
                {
                    var shopUri = validShopUri.Authority;

                    var shop = new OnlineShop(0, API.Contract.ShopType.Magento, shopUri);
                    string _authorization = JSON.GTA.Utilities.SerializeHelper.Serialize<string[]>(new string[] { LoginName, LoginPassword }, Utilities.SerializeType.Json);
                    shop.RefreshToken = _authorization;
                    var result = JSON.GTA.Magento.BLL.Shop.Login(shop);
                    if (result)
                    {
                        return shop;
                    }
                }

                // This throw sits inside the try, so it and any exception from parsing or login
                // all end in the catch below as the same InvalidSiteException.
                throw new JSON.GTA.Exceptions.InvalidSiteException();

            }
            catch
            {
                throw new JSON.GTA.Exceptions.InvalidSiteException();
            }
        }

        public string AuthorizeIdentity
        {
            get
            {
                // Joins the three values with hyphens, for example "host-admin-pass".
                return string.Join("-", ShopUri, LoginName, LoginPassword);
            }
        }

        private string _shopUri;

        public string ShopUri
        {
            get
            {
                return _shopUri;
            }
            set
            {
                if (_shopUri != value)
                {
                    _shopUri = value;
                }
            }
        }

        private string _loginName;

        public string LoginName
        {
            get
            {
                return _loginName;
            }
            set
            {
                if (_loginName != value)
                {
                    _loginName = value;
                }
            }
        }

        private string _loginPassword;

        public string LoginPassword
        {
            get
            {
                return _loginPassword;
            }
            set
            {
                if (_loginPassword != value)
                {
                    _loginPassword = value;
                }
            }
        }

        /// <summary>
        /// Combines the messages for all three fields; a newline is added whenever text already
        /// exists, so with only the address missing the result is its message followed by two
        /// newlines.
        /// </summary>
        public string Error
        {
            get
            {
                System.Text.StringBuilder sb = new StringBuilder();
                sb.Append(this["ShopUri"]);
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(this["LoginName"]);
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(this["LoginPassword"]);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Shared by every caller of NavigationMenus, so changing an element changes the menus
        /// everywhere.
        /// </summary>
        private static readonly JSON.GTA.API.Contract.NavigationMenus[] _navigationMenus = new JSON.GTA.API.Contract.NavigationMenus[]
        {
JSON.GTA.API.Contract.NavigationMenus.FirstPage, JSON.GTA.API.Contract.NavigationMenus.ProductsManage,JSON.GTA.API.Contract.NavigationMenus.OrderManage, JSON.GTA.API.Contract.NavigationMenus.OrderTesting
        };

        public JSON.GTA.API.Contract.NavigationMenus[] NavigationMenus
        {
            get { return _navigationMenus; }
        }

        /// <summary>
        /// Returns a message only for the three known property names when their value is null or
        /// empty; any other name gives an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "ShopUri")
                {
                    if (string.IsNullOrEmpty(ShopUri))
                    {
                        return lang.ShopUriEmpty;
                    }
                }
                else if (columnName == "LoginName")
                {
                    if (string.IsNullOrEmpty(LoginName))
                    {
                        return lang.ShopLoginNameRequrire;
                    }
                }
                else if (columnName == "LoginPassword")
                {
                    if (string.IsNullOrEmpty(LoginPassword))
                    {
                        return lang.ShopLoginPasswordRequire;
                    }
                }

                return string.Empty;
            }
        }
        public void Authorize()
        {

        }

        public IShopSetting CreateDefaultShopSetting()
        {
            return new JSON.GTA.Magento.Entity.MgtShopSetting();
        }

        public System.Windows.Controls.Page CreateNewPage(OnlineShop currentShop, API.Contract.NavigationMenus navigationMenu)
        {
            // Only ProductsManage and OrderManage build a page; FirstPage, OrderTesting and any
            // other menu return null.
            switch (navigationMenu)
            {
                case API.Contract.NavigationMenus.ProductsManage:
                    // The shop is stored in the shared AppContext before the products page is
                    // built, since that page takes no shop argument.
                    AppContext.CurrentShop = currentShop;
                    return new JSON.GTA.Magento.Views.ProductsManage();

                case API.Contract.NavigationMenus.OrderManage:
                    return new JSON.GTA.Magento.Views.OrderManage(currentShop);
            }

            return null;
        }


        /// <summary>
        /// Unlike the other Login, this uses whatever RefreshToken the shop already holds and does
        /// no validation.
        /// </summary>
        public bool Login(OnlineShop shop)
        {
            return JSON.GTA.Magento.BLL.Shop.Login(shop);
        }

        /// <summary>
        /// One static command serves all shops; the null second argument leaves the command without
        /// a can-execute check.
        /// </summary>
        private static JSON.GTA.Commands.RelayCommand<OnlineShop> _setting = new Commands.RelayCommand<OnlineShop>(Setting_Execute, null);

        private static void Setting_Execute(OnlineShop shop)
        {
            // the window edits the shop's own settings (MgtShopSetting) through the old shop form
            var oldShop = (ONLINE_SHOP)shop;
            // The conversion to ONLINE_SHOP does not carry Setting over, so it is copied across
            // before the dialog opens.
            oldShop.Setting = shop.Setting;
            var shopOption = new JSON.GTA.Magento.Views.ShopOption(oldShop);
            shopOption.ShowDialog();
        }

        public ICommand Setting
        {
            get { return _setting; }
        }

        /// <summary>
        /// Returns false, and the two product methods below throw NotSupportedException, so callers
        /// must check this first.
        /// </summary>
        public bool CanSelectProduct
        {
            get { return false; }
        }

        public System.Windows.Controls.Page CreateSelectProduct(OnlineShop currentShop, int[] productIds)
        {
            throw new NotSupportedException();
        }

        public ICrossPlatform GetProductInfoBy(string productId, OnlineShop currentShop)
        {
            throw new NotSupportedException();
        }
    }

}
