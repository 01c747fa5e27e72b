/*
 * Opens an Ali shop in the shell. Execute accepts either a shop alone or an object array of a shop
 * and an AutoRequestRegion. It fills in missing shop defaults through InitShop, then registers and
 * navigates to the menu view or the product selection view for that shop. Each view is registered
 * in Unity only once per shop, keyed by SHOP_ID, as a container-controlled singleton with
 * CurrentShop injected, so later navigations reuse the same instance. After a successful
 * navigation a NavigationCompletedEvent is published with the platform name "Ali".
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;

namespace JSON.GTA.Ali.Commands
{
    public class IntoPlatformCommand : ICommand
    {
        JSON.GTA.Ali.ViewModel.AliPlatformViewModel m_ViewModel = null;
        public IntoPlatformCommand(JSON.GTA.Ali.ViewModel.AliPlatformViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            AutoRequestRegion requestRegion = AutoRequestRegion.Menu;
            ONLINE_SHOP shop = null;
            // An array is read as the shop at index 0 and an AutoRequestRegion at index 1; a plain
            // shop keeps the default region, Menu.
            if (parameter is Array)
            {
                object[] arrayParameter = parameter as object[];
                shop = arrayParameter[0] as ONLINE_SHOP;
                requestRegion = (AutoRequestRegion)arrayParameter[1];
            }
            else
            {
                shop = parameter as ONLINE_SHOP;
            }
            // A null parameter, or one that is not a shop, does nothing.
            if (shop != null)
            {
                try
                {
                    // Defaults are filled in before navigation so that the view resolved for this
                    // shop already sees Platform, ShopAuth and Currency set.
                    InitShop(shop);
                    RegistUI(shop, requestRegion);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private void RegistUI(ONLINE_SHOP shop, AutoRequestRegion requestRegion = AutoRequestRegion.Menu)
        {
            var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            var unityContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();

            if (requestRegion == AutoRequestRegion.Menu)
            {
                string viewName = shop.SHOP_ID.ToString();
                // The registration check stops a second Execute from re-registering the view, so
                // the view keeps the shop object injected on the first call.
                if (!unityContainer.IsRegistered<object>(viewName))
                {
                    unityContainer.RegisterType<object, Views.Menus>(viewName, new ContainerControlledLifetimeManager(),
                        new InjectionProperty("CurrentShop", shop)
                        );
                }
                Uri menuUri = new Uri(viewName, UriKind.Relative);
                regionManager.RequestNavigate("MenuRegion", menuUri, NavigationCompleted);
            }

            // Only the Menu and SelectProduct values lead to navigation; any other region value
            // does nothing here.
            if (requestRegion == AutoRequestRegion.SelectProduct)
                ReigstJalbeLixected(shop);
        }

        /// <summary>
        /// 注册：显示商品
        /// </summary>
        /// <param name="shop"></param>
        private void ReigstJalbeLixected(ONLINE_SHOP shop)
        {
            var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            var unityContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();

            // For SHOP_ID 7 the name is "7ProductListRegion", which keeps it apart from the menu
            // registration "7".
            string selectProductViewName = shop.SHOP_ID.ToString() + "ProductListRegion";
            if (!unityContainer.IsRegistered<object>(selectProductViewName))
            {
                unityContainer.RegisterType<object, Views.SelectProduct>(selectProductViewName, new ContainerControlledLifetimeManager(),
                    new InjectionProperty("CurrentShop", shop)
                    );
            }
            Uri navigateUri = new Uri(selectProductViewName, UriKind.Relative);
            regionManager.RequestNavigate("ProductListRegion", navigateUri, NavigationCompleted);
        }

        internal void InitShop(ONLINE_SHOP shop)
        {
            // With no platform path set, the folder that holds this assembly is used.
            if (string.IsNullOrEmpty(shop.Platform))
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                shop.Platform = directory;
            }
            
            if (shop.ShopAuth == null)
            {
                shop.ShopAuth = new JSON.GTA.Ali.BLL.Shop();
            }

            if (shop.Currency == null)
            {
                // A shop without a currency defaults to US dollars with two fraction digits.
                shop.Currency = new Currency()
                    {
                        CurrencyCode = "USD",
                        DefaultFractionDigits = 2,
                        Symbol = "$"
                    };
            }
        }

        private void NavigationCompleted(NavigationResult result)
        {
            // A navigation that failed or has no result publishes nothing.
            if (result.Result == null || result.Result == false)
                return;
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            var eventPublish = eventAggregator.GetEvent<NavigationCompletedEvent>();
            eventPublish.Publish(CommonData.PlatformName);
        }
    }
}
