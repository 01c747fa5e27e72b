/*
 * Shop controller through which the main window opens DHgate. A single shared instance offers only
 * the order-management menu, binds shops by authorization code, logs them in again and builds the
 * order page and the settings window. The code typed into a template is held on the instance.
 * Creating either template resets it, and Verify, through IDataErrorInfo, rejects an empty code
 * before ShopBLL exchanges it. Every product, category, attribute and announcement member throws
 * NotSupportedException, and CanSelectProduct returns false.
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
using JSON.GTA.DHGate.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate
{
    /// <summary>
    /// 敦煌网的店铺控制器（主窗口经 IShopContrller 打开本模块）：授权添加店铺、登录、店铺设置与订单管理页。
    /// 敦煌网只有订单管理，没有商品页与跨平台商品。
    /// </summary>
    public class DHGateShopContrller : IShopContrller, IDataErrorInfo
    {
        /// <summary>
        /// Created once through the private constructor. All callers share this instance and
        /// therefore share AuthorizationCode.
        /// </summary>
        private static readonly IShopContrller _current = new DHGateShopContrller();

        public static IShopContrller Current
        {
            get { return _current; }
        }

        private DHGateShopContrller()
        {
        }

        /// <summary>
        /// Only OrderManage is offered, which matches CreateNewPage, the only menu for which it
        /// builds a page.
        /// </summary>
        private static readonly JSON.GTA.API.Contract.NavigationMenus[] _navigationMenus = new[] { JSON.GTA.API.Contract.NavigationMenus.OrderManage };

        public JSON.GTA.API.Contract.NavigationMenus[] NavigationMenus
        {
            get { return _navigationMenus; }
        }

        /// <summary>
        /// 添加店铺与重新登录窗口中填写的授权码
        /// </summary>
        public string AuthorizationCode { get; set; }

        internal static DataTemplate LoadTemplate(string name)
        {
            // Loads a XAML resource packaged in this assembly by relative pack URI. A resource
            // that is not a DataTemplate gives null.
            return Application.LoadComponent(new Uri("/JSON.GTA.DHGate;component/" + name, UriKind.Relative)) as DataTemplate;
        }

        public string GetTitle(OnlineShop shop)
        {
            return shop.Nickname;
        }

        public object CreateAddShopDataTemplate()
        {
            AuthorizationCode = string.Empty;
            return LoadTemplate("AddShopDataTemplate.xaml");
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            AuthorizationCode = string.Empty;
            return LoadTemplate("LoginShopDataTemplate.xaml");
        }

        public void Authorize()
        {
            WebUtility.OpenUrl(ShopBLL.GetAuthorizeUrl());
        }

        /// <summary>
        /// Returns the current code, which is empty right after either template is created.
        /// </summary>
        public string AuthorizeIdentity
        {
            get { return AuthorizationCode; }
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            Verify();
            loginEventArgs.Result = ShopBLL.Authorization(loginEventArgs.Shop, AuthorizationCode);
            return loginEventArgs.Result;
        }

        /// <summary>
        /// This overload is for an existing shop: no code is needed and Verify is not run.
        /// </summary>
        public bool Login(OnlineShop shop)
        {
            return ShopBLL.Login(shop);
        }

        public OnlineShop Add()
        {
            Verify();
            return ShopBLL.Bind(AuthorizationCode);
        }

        public List<OnlineShop> AddV2()
        {
            // Wraps the single bound shop in a list. The exception Add throws for an empty code
            // propagates to the caller.
            return new List<OnlineShop> { Add() };
        }

        private void Verify()
        {
            if (!string.IsNullOrEmpty(Error))
                throw new Exception(Error);
        }

        public string Error
        {
            get { return this["AuthorizationCode"]; }
        }

        public string this[string columnName]
        {
            get { return string.IsNullOrEmpty(AuthorizationCode) ? "请输入授权码" : string.Empty; }
        }

        public IShopSetting CreateDefaultShopSetting()
        {
            return new Entity.ShopSetting();
        }

        /// <summary>
        /// A static command shared by every call. It opens the settings window modally for the shop
        /// passed as its parameter.
        /// </summary>
        private static readonly RelayCommand<OnlineShop> _setting = new RelayCommand<OnlineShop>(shop => new Views.ShopOption(shop).ShowDialog());

        public ICommand Setting
        {
            get { return _setting; }
        }

        public Page CreateNewPage(OnlineShop currentShop, JSON.GTA.API.Contract.NavigationMenus navigationMenu)
        {
            if (navigationMenu == JSON.GTA.API.Contract.NavigationMenus.OrderManage)
                return new Views.OrderManage(currentShop);
            // Any other menu yields null.
            return null;
        }

        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop)
        {
            throw new NotSupportedException();
        }

        public bool CanSelectProduct
        {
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

        public List<Attributes> GetAttributes(string categoryId, OnlineShop shop)
        {
            throw new NotSupportedException();
        }
    }
}
