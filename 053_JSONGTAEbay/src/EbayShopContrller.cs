/*
 * Provides the single eBay controller that the main window uses to add, log in and configure shops
 * and to open eBay pages. The add and login templates clear AuthorizationCode, and the bound
 * template then fills it. Authorize starts the external authorization program. Add and
 * Login(RequireLoginEventArgs) validate the code through IDataErrorInfo and pass it to ShopBLL.
 * Product selection, category and attribute queries are not supported and throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Commands;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Entity;
using Menus = JSON.GTA.API.Contract.NavigationMenus;

namespace JSON.GTA.Ebay
{
    /// <summary>
    /// eBay 的网店控制器（主窗口经 IShopContrller 打开本模块）。授权与 EbayLoginController 相同：
    /// 授权程序 Ebay.Authorization.exe 完成 eBay 登录后给出授权码（SessionID），以它换取卖家的 Token。
    /// </summary>
    public class EbayShopContrller : IShopContrller, IDataErrorInfo
    {
        /// <summary>
        /// The only instance, since the constructor is private. AuthorizationCode on it is
        /// therefore shared by every dialog that uses the controller.
        /// </summary>
        private static readonly IShopContrller _current = new EbayShopContrller();

        public static IShopContrller Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Only these two menus are offered; CreateNewPage builds a page for each of them.
        /// </summary>
        private static readonly NavigationMenus[] _navigationMenus = new[]
        {
            Menus.ProductsManage,
            Menus.OrderManage,
        };

        private EbayShopContrller()
        {
        }

        public NavigationMenus[] NavigationMenus
        {
            get { return _navigationMenus; }
        }

        /// <summary>
        /// 授权码（授权程序给出的 SessionID），由添加与重新登录网店的数据模板填写
        /// </summary>
        public string AuthorizationCode { get; set; }

        public string GetTitle(OnlineShop shop)
        {
            return shop.Nickname + "-eBay";
        }

        public object CreateAddShopDataTemplate()
        {
            // The code is cleared so that a code typed in an earlier dialog is not reused. "as"
            // yields null if the resource is not a DataTemplate.
            this.AuthorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Ebay;component/AddShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            // Cleared for the same reason as in CreateAddShopDataTemplate.
            this.AuthorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Ebay;component/LoginShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        public void Authorize()
        {
            try
            {
                // The program is looked up by file name alone. Any failure to start it is replaced
                // by the localized failure message, and the original exception is discarded.
                System.Diagnostics.Process.Start("Ebay.Authorization.exe");
            }
            catch (Exception)
            {
                throw new Exception(lang.OperAuthoriztionFailure);
            }
        }

        public string AuthorizeIdentity
        {
            get { return AuthorizationCode; }
        }

        private void Verify()
        {
            // Throws the validation message, currently only the missing-code message, before any
            // call reaches ShopBLL.
            if (!string.IsNullOrEmpty(Error))
                throw new Exception(Error);
        }

        public string Error
        {
            get { return this["AuthorizationCode"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only AuthorizationCode is validated. A blank or whitespace code yields the
                // lang.GetToken prompt, and an empty string means valid.
                if (columnName == "AuthorizationCode" && string.IsNullOrWhiteSpace(AuthorizationCode))
                    return lang.GetToken;
                return string.Empty;
            }
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            Verify();
            // The result is stored on the event args for the caller and also returned.
            loginEventArgs.Result = ShopBLL.Authorization(loginEventArgs.Shop, AuthorizationCode);
            return loginEventArgs.Result;
        }

        public bool Login(OnlineShop shop)
        {
            // Reconnecting an existing shop does not use or validate the authorization code.
            return ShopBLL.Login(shop);
        }

        public OnlineShop Add()
        {
            Verify();
            // Exchanges the validated code for a new bound shop.
            return ShopBLL.Bind(AuthorizationCode);
        }

        public List<OnlineShop> AddV2()
        {
            throw new NotSupportedException();
        }

        public IShopSetting CreateDefaultShopSetting()
        {
            return new ShopSetting();
        }

        /// <summary>
        /// One static command shared by all shops. Each execution opens a modal ShopOption for the
        /// shop passed as the parameter.
        /// </summary>
        private static readonly RelayCommand<OnlineShop> _setting = new RelayCommand<OnlineShop>(shop => new ShopOption(shop).ShowDialog());

        public ICommand Setting
        {
            get { return _setting; }
        }

        /// <summary>
        /// 产品管理与订单管理打开各自的页面，其他菜单返回 null
        /// </summary>
        public Page CreateNewPage(OnlineShop currentShop, NavigationMenus navigationMenu)
        {
            switch (navigationMenu)
            {
                case Menus.ProductsManage:
                    return new ProductsManage(currentShop);
                case Menus.OrderManage:
                    return new OrderManage(currentShop);
                default:
                    // Menus other than the two in _navigationMenus get no page.
                    return null;
            }
        }

        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop)
        {
            // eBay supplies no logistics notices, so an empty array is returned rather than null.
            return new GtaNotice[0];
        }

        public bool CanSelectProduct
        {
            // False tells callers not to use CreateSelectProduct, which throws.
            get { return false; }
        }

        public Page CreateSelectProduct(OnlineShop currentShop, int[] productIds, bool IsSingle = false)
        {
            throw new NotSupportedException();
        }

        public ICrossPlatform GetProductInfoBy(string productId, OnlineShop currentShop)
        {
            throw new NotSupportedException();
        }

        public IPlatformProduct[] GetProducts(OnlineShop shop)
        {
            throw new NotSupportedException();
        }

        public List<CategoryMapClass> GetCategory(OnlineShop shop)
        {
            throw new NotSupportedException();
        }

        public List<GTA.Entity.Attributes> GetAttributes(string categoryId, OnlineShop shop)
        {
            throw new NotSupportedException();
        }
    }
}
