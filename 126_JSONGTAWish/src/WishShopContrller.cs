/*
 * Implements the shop-controller contract for Wish shops through one shared instance exposed by
 * Current. Logging in and adding a shop depend on the code from Authorization.GetCode(). The
 * IDataErrorInfo members report a message when that code is empty, Verify turns the message into
 * an exception, and ShopBLL does the authorization or binding with the code. The controller also
 * supplies the navigation menus, the XAML data templates and the product and order management
 * pages, while several contract members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Commands;
using JSON.GTA.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Views;
using Menus = JSON.GTA.API.Contract.NavigationMenus;

namespace JSON.GTA.Wish
{
    public partial class WishShopContrller : IShopContrller, IDataErrorInfo
    {
        /// <summary>
        /// Created when the type initialises. The private constructor keeps other code from
        /// creating further instances.
        /// </summary>
        private static readonly IShopContrller _current = new WishShopContrller();

        public static IShopContrller Current
        {
            get { return _current; }
        }

        private const string ShopFormat = "Wish_{0}";
        private string authorizationCode;
        /// <summary>
        /// These are the menus offered for a Wish shop, in display order. CreateNewPage builds
        /// pages for only two of them.
        /// </summary>
        private static readonly NavigationMenus[] _navigationMenus = new[]
        {
            Menus.ICrossProduct,
            Menus.WishProductManage,
            Menus.WishOrderManage,
            Menus.WishFinance,
        };

        public NavigationMenus[] NavigationMenus
        {
            get { return _navigationMenus; }
        }

        private WishShopContrller()
        {
        }

        /// <summary>
        /// Loads a compiled XAML resource from the JSON.GTA.Wish assembly. The `as` cast gives null
        /// if the resource's root is not a DataTemplate.
        /// </summary>
        public object CreateAddShopDataTemplate()
        {

            return Application.LoadComponent(new Uri("/JSON.GTA.Wish;component/AddShopDataTemplate.xaml",
                  UriKind.Relative)) as DataTemplate;
        }

        /// <summary>
        /// The event arguments are not used, so every login request gets the same template.
        /// </summary>
        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            return Application.LoadComponent(new Uri("/JSON.GTA.Wish;component/LoginShopDataTemplate.xaml",
                  UriKind.Relative)) as DataTemplate;
        }

        /// <summary>
        /// Fills the LoginTitle resource's placeholders with the shop nickname first and the shop
        /// identity second.
        /// </summary>
        public string GetTitle(OnlineShop shop)
        {
            return string.Format(lang.LoginTitle, shop.Nickname, shop.ShopIdentity);
        }

        /// <summary>
        /// Every read calls Authorization.GetCode() again, so Error, Login and Add each fetch the
        /// code themselves.
        /// </summary>
        public string AuthorizationCode
        {
            get
            {
                return Authorization.GetCode();
            }
        }

        /// <summary>
        /// Turns the validation message into an exception, so callers stop when no authorization
        /// code is available.
        /// </summary>
        private void Verify()
        {
            string er = Error;
            if (string.IsNullOrEmpty(er) == false)
            {
                throw new Exception(er);
            }
        }

        public string Error
        {
            get { return this["AuthorizationCode"]; }
        }

        /// <summary>
        /// Ignores columnName. Every property is judged only by whether AuthorizationCode is null
        /// or empty, and an empty string means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (string.IsNullOrEmpty(AuthorizationCode))
                {
                    return "授权失败，请按授权流程完成授权";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// ShopBLL decides the result, which is written back into the event arguments. Only on
        /// success is the shop flagged as authorized.
        /// </summary>
        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            loginEventArgs.Result = ShopBLL.Authorization(loginEventArgs.Shop, this.AuthorizationCode);
            if (loginEventArgs.Result)
            {
                loginEventArgs.Shop.Authrized = true;
                loginEventArgs.Result = true;
                return true;
            }
            return loginEventArgs.Result;
        }

        /// <summary>
        /// Verify runs first, so an empty authorization code throws before ShopBLL.ShopBind is
        /// reached.
        /// </summary>
        public OnlineShop Add()
        {
            Verify();
            return ShopBLL.ShopBind(AuthorizationCode);
        }

        public void Authorize()
        {
            throw new NotSupportedException();
        }

        public IShopSetting CreateDefaultShopSetting()
        {
            return new ShopSetting();
        }

        /// <summary>
        /// Only product management and order management map to pages. ICrossProduct, WishFinance
        /// and any other menu return null.
        /// </summary>
        public Page CreateNewPage(OnlineShop currentShop, NavigationMenus navigationMenu)
        {

            switch (navigationMenu)
            {
                case Menus.WishProductManage:
                    return new ProductManage(currentShop);
                case Menus.WishOrderManage:
                    return new OrderManage(currentShop);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// This overload always reports failure.
        /// </summary>
        public bool Login(OnlineShop shop)
        {
            return false;
        }

        private static void Setting_Execute(OnlineShop shop)
        {
            new ShopOption(shop).ShowDialog();
        }

        /// <summary>
        /// A single static command shared by all callers. Its parameter is the shop whose
        /// ShopOption dialog opens modally.
        /// </summary>
        private static RelayCommand<OnlineShop> _setting = new RelayCommand<OnlineShop>(Setting_Execute);
        public ICommand Setting
        {
            get
            {
                return _setting;
            }
        }

        /// <summary>
        /// Stays false to match CreateSelectProduct, which throws.
        /// </summary>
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

        public List<GTA.Entity.Attributes> GetAttributes(string categoryId, OnlineShop shop)
        {
            throw new NotSupportedException();
        }

        public List<OnlineShop> AddV2()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The identity is the current AppContext account id rendered as a string.
        /// </summary>
        public string AuthorizeIdentity
        {
            get
            {
                return AppContext.AccountId.ToString();
            }
        }
    }
}
