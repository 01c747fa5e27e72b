/*
 * Shows the eBay UI for a shop. Execute takes either a shop or an object array holding a shop and
 * a target region. It fills in any missing platform path, auth object or currency on that shop. It
 * then asks Prism to navigate either the "MenuRegion" or the "ProductListRegion" to a view named
 * after the shop's SHOP_ID. Each successful navigation publishes "eBay" on
 * NavigationCompletedEvent, which ModuleATaskButtonViewModel uses to manage its checked state.
 * InitShop runs before RegistUI, so the shop is already filled in when it is injected into the
 * menu view.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.ViewModels;
using JSON.GTA.Ebay.Entity;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using JSON.GTA.Infrastructure;
using System.Windows.Controls;
using JSON.GTA.Ebay.Views;
using System.Reflection;
using System.IO;
using JSON.GTA.Ebay.BLL;

namespace JSON.GTA.Ebay.Commands
{
    public class ShowModuleBViewCommand : ICommand
    {
        ModuleATaskButtonViewModel m_ViewModel;
        public ShowModuleBViewCommand(ModuleATaskButtonViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        /// <summary>
        /// The command is always enabled. CanExecuteChanged only forwards handlers to
        /// CommandManager.RequerySuggested, so WPF re-queries on its own input events.
        /// </summary>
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
            // The menu region is the default. Only the array form of the parameter can select
            // ProductRegion.
            AutoRequestRegion region = AutoRequestRegion.MenuRegion;
            ONLINE_SHOP shop = null;
            if (parameter is Array)
            {
                // Expected layout is element 0 the shop and element 1 an AutoRequestRegion value,
                // e.g. new object[] { shop, AutoRequestRegion.ProductRegion }.
                Object[] parameterList = parameter as Object[];
                shop = parameterList[0] as ONLINE_SHOP;
                region = (AutoRequestRegion)parameterList[1];
            }
            else
            {
                shop = parameter as ONLINE_SHOP;
            }
            // A null parameter, or one that is not an ONLINE_SHOP, makes Execute do nothing.
            if (shop != null)
            {
                InitShop(shop);
                RegistUI(shop, region);
            }
        }

        private void RegistUI(ONLINE_SHOP shop, AutoRequestRegion requestRegion = AutoRequestRegion.MenuRegion)
        {
            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            IUnityContainer container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            //首先进行Menu
            if (requestRegion == AutoRequestRegion.MenuRegion)
            {
                // The view name is the shop id as text, e.g. id 12 gives "12". The type is
                // registered once per id with ContainerControlledLifetimeManager, so each shop
                // gets one Menus instance, with CurrentShop injected from the shop passed at first
                // registration.
                String viewName = shop.SHOP_ID.ToString();
                if (!container.IsRegistered<Object>(viewName))
                {
                   container.RegisterType<Object, Menus>(viewName,new ContainerControlledLifetimeManager(),new InjectionProperty("CurrentShop",shop));
                }
                Uri uri = new Uri(viewName, UriKind.Relative);
                // The relative Uri "12" is resolved against the container registration of that
                // name.
                regionManager.RequestNavigate("MenuRegion", uri, NavigationCompleted);
            }
            if (requestRegion == AutoRequestRegion.ProductRegion)
            {
                ReigstJalbeLixected(shop);
            }
        }

        private void ReigstJalbeLixected(ONLINE_SHOP shop)
        {
            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            IUnityContainer container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            // For shop id 12 this gives "12ProductListRegion". This method registers nothing and
            // only requests navigation to that name.
            String viewName = shop.SHOP_ID.ToString() + "ProductListRegion";
            Uri uri = new Uri(viewName, UriKind.Relative);
            regionManager.RequestNavigate("ProductListRegion", uri, NavigationCompleted);
        }

        /// <summary>
        /// Only null or empty values are replaced, so values already set on the shop are kept.
        /// </summary>
        private void InitShop(ONLINE_SHOP shop)
        {
            if (string.IsNullOrEmpty(shop.Platform))
            {
                // Platform defaults to the folder holding the executing assembly.
                String directiory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                shop.Platform = directiory;
            }
            if (shop.ShopAuth == null)
            {
                shop.ShopAuth = new ShopBLL();
            }
            if (shop.Currency == null)
            {
                shop.Currency = new GTA.Entity.Currency()
                {
                    CurrencyCode = "USD",
                    DefaultFractionDigits = 2,
                    Symbol = "$"
                };
            }
        }

        /// <summary>
        /// Only a Result of true publishes. A false or null result publishes nothing.
        /// </summary>
        private void NavigationCompleted(NavigationResult result)
        {
            if (result.Result.HasValue && result.Result.Value)
            {
                var _eventAggregator = ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.Events.IEventAggregator>();
                var _navigationCompletedEvent = _eventAggregator.GetEvent<Infrastructure.Events.NavigationCompletedEvent>();
                // "eBay" equals CommonData.PlatformName, so the view model treats this as its own
                // navigation and leaves IsChecked as it is.
                _navigationCompletedEvent.Publish("eBay");
            }
        }
    }
}
