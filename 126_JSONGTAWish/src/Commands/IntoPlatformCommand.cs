/*
 * Prepares a shop and then opens its Wish screens through Prism region navigation. Execute takes
 * either a shop or an array of a shop and a target region. It fills in any shop defaults that are
 * missing. It then navigates "MenuRegion" to a per-shop Menus view registered in the shared Unity
 * container, or navigates "ProductListRegion" for that shop. When a navigation succeeds,
 * NavigationCompleted publishes NavigationCompletedEvent with "Wish", which other view models use
 * to tell this platform's navigations apart from others.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.Events;
using JSON.GTA.Logistics;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Input;
using System.Windows;
using JSON.GTA.Wish.ViewModels;
using System.Reflection;


namespace JSON.GTA.Wish.Commands
{
    class IntoPlatformCommand : ICommand
    {
        WishPlatformViewModel m_ViewModel;
        public IntoPlatformCommand(WishPlatformViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handlers are attached to WPF's CommandManager.RequerySuggested, so bound controls
        /// re-query CanExecute whenever WPF suggests it. CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            // The region stays Default unless an array parameter supplies one, so a plain shop
            // parameter always goes to the menu.
            AutoRequestRegion region = AutoRequestRegion.Default;
            ONLINE_SHOP shop = null;
            //判断参数是否为数组, 当自动注册 Shop input管理平台时,需要用到这个属性
            if (parameter is Array)
            {
                // In the array form, element 0 is the shop and element 1 must be an
                // AutoRequestRegion value.
                object[] pArray = parameter as object[];
                shop = pArray[0] as ONLINE_SHOP;
                region = (AutoRequestRegion)pArray[1];
            }
            else
            {
                shop = parameter as ONLINE_SHOP;
            }
            // A parameter that is not an ONLINE_SHOP leaves shop null, and the command then does
            // nothing.
            if (shop != null)
            {
                // Defaults are filled in before any view is created, so views resolved during
                // navigation see a shop with Platform, ShopAuth and Currency set.
                InitShop(shop);
                RegistUI(shop, region);
            }
        }

        /// <summary>
        /// 注册UI
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="requestRegion"></param>
        private void RegistUI(ONLINE_SHOP shop, AutoRequestRegion requestRegion = AutoRequestRegion.Default)
        {
            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            IUnityContainer unity = ServiceLocator.Current.GetInstance<IUnityContainer>();
            // Only Default and ProductListRegion are acted on; any other region value returns
            // without navigating.
            if (requestRegion == AutoRequestRegion.Default)
            {
                //发布控制面板注册
                string registName = shop.SHOP_ID.ToString();
                // The shop id string is the registration name, so each shop gets its own Menus
                // instance; for SHOP_ID 42 the name and the navigation URI are both "42". The
                // guard keeps the first registration, so the shop object injected then stays with
                // that menu.
                if (!unity.IsRegistered<Object>(registName))
                {
                    // ContainerControlledLifetimeManager makes the container hand back the same
                    // Menus instance for this name on each navigation, and its CurrentShop
                    // property is set to this shop.
                    unity.RegisterType<Object, Menus>(registName, new ContainerControlledLifetimeManager(), new InjectionProperty("CurrentShop", shop));
                }
                Uri uri = new Uri(registName, UriKind.Relative);
                regionManager.RequestNavigate("MenuRegion", uri, NavigationCompleted);
            }

            //注册ProductListRegion
            if (requestRegion == AutoRequestRegion.ProductListRegion)
            {
                ReigstJalbeLixected(shop);
            }
        }
       
        /// <summary>
        /// 注册Product产品
        /// </summary>
        /// <param name="shop"></param>
        private void ReigstJalbeLixected(ONLINE_SHOP shop)
        {
            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            IUnityContainer unity = ServiceLocator.Current.GetInstance<IUnityContainer>();
            // The target name is the shop id followed by "ProductListRegion", for example
            // "42ProductListRegion" for SHOP_ID 42. Nothing is registered here.
            string registName = shop.SHOP_ID.ToString() + "ProductListRegion";
            Uri uri1 = new Uri(registName, UriKind.Relative);
            regionManager.RequestNavigate("ProductListRegion", uri1, NavigationCompleted);
        }

        /// <summary>
        /// Only empty or null members are filled in, so values already on the shop are kept. The
        /// shop object passed in is changed in place.
        /// </summary>
        private void InitShop(ONLINE_SHOP shop)
        {
            if (string.IsNullOrEmpty(shop.Platform))
            {
                // Platform defaults to the folder that holds the executing assembly.
                string ExecPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                shop.Platform = ExecPath;
            }

            if (shop.ShopAuth == null)
            {
                shop.ShopAuth = ShopBLL.CreateInstance((OnlineShop)shop);
            }

            if (shop.Currency == null)
            {
                // The default currency is USD, with symbol "$" and 2 fraction digits.
                shop.Currency = new Currency() { CurrencyCode = "USD", DefaultFractionDigits = 2, Symbol = "$" };
            }
        }

        private void NavigationCompleted(NavigationResult result)
        {
            // Result is a nullable bool, so this returns for both false and null, and only a
            // successful navigation is published.
            if (result.Result!= true || result.Result == null)
            {
                return;
            }
            IEventAggregator EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            NavigationCompletedEvent navEvt = EventAggregator.GetEvent<NavigationCompletedEvent>();
            navEvt.Publish("Wish");
        }
    }
}
