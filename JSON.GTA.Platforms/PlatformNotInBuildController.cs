// Stand-in: the shop controller of a platform whose module is not in the first commit. The main
// window lists such a platform's shops and opens its home page (RealtimeMonitor); it has no pages,
// no add-shop form and no sign-in of its own, so adding or authorizing such a shop is refused.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Platforms
{
    /// <summary>
    /// Implements IShopContrller with inert answers. The only menu is RealtimeMonitor. Queries
    /// return empty arrays or lists, page and template factories return null, and logins return
    /// false. Authorize, Add and AddV2 throw NotSupportedException.
    /// </summary>
    public abstract class PlatformNotInBuildController : IShopContrller
    {
        public NavigationMenus[] NavigationMenus
        {
            // A new one-element array is built on each read, so a caller that changes it does not
            // affect later reads.
            get { return new[] { JSON.GTA.API.Contract.NavigationMenus.RealtimeMonitor }; }
        }

        public Page CreateNewPage(OnlineShop currentShop, NavigationMenus navigationMenu)
        {
            return null;
        }

        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop)
        {
            return new GtaNotice[0];
        }

        public IPlatformProduct[] GetProducts(OnlineShop shop)
        {
            return new IPlatformProduct[0];
        }

        public List<CategoryMapClass> GetCategory(OnlineShop shop)
        {
            return new List<CategoryMapClass>();
        }

        public List<Attributes> GetAttributes(string categoryId, OnlineShop shop)
        {
            return new List<Attributes>();
        }

        public string GetTitle(OnlineShop shop)
        {
            // The title falls back to the shop's own ToString, which throws if shop is null.
            return shop.ToString();
        }

        public object CreateAddShopDataTemplate()
        {
            return null;
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            return null;
        }

        public void Authorize()
        {
            // Authorize, Add and AddV2 throw rather than return, so the authorize and add-shop
            // flows stop with a message that names the concrete controller type.
            throw NotInBuild();
        }

        public string AuthorizeIdentity
        {
            get { return null; }
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            // Both Login overloads report failure without contacting anything.
            return false;
        }

        public bool Login(OnlineShop shop)
        {
            return false;
        }

        public OnlineShop Add()
        {
            throw NotInBuild();
        }

        public List<OnlineShop> AddV2()
        {
            throw NotInBuild();
        }

        public IShopSetting CreateDefaultShopSetting()
        {
            return null;
        }

        public ICommand Setting
        {
            get { return null; }
        }

        public bool CanSelectProduct
        {
            // False keeps product selection off for these shops; CreateSelectProduct returns null
            // in any case.
            get { return false; }
        }

        public Page CreateSelectProduct(OnlineShop currentShop, int[] productIds, bool IsSingle = false)
        {
            return null;
        }

        public ICrossPlatform GetProductInfoBy(string productId, OnlineShop currentShop)
        {
            return null;
        }

        private NotSupportedException NotInBuild()
        {
            // GetType().Name gives the derived class, for example ShopeeShopContrller, rather than
            // this base class.
            return new NotSupportedException(GetType().Name + ": this platform's module is not in this program.");
        }
    }
}
