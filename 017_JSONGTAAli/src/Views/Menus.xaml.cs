/*
 * A menu list box whose items send the workspace region to a page, one page type per item. Each
 * item's Selected handler calls RequestNavigate with its page type. On the first use of a name,
 * the page type is registered in the Unity container under that name as a container-controlled
 * instance, with CurrentShop injected. Prism then resolves the navigation URI by that name.
 * CurrentShop must be set before a selection, or the selection does not navigate.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Microsoft.Practices.Prism.Modularity;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for Menus.xaml
    /// </summary>
    public partial class Menus : ListBox, IMenus, IRegionMemberLifetime
    {
        /// <summary>
        /// Both are taken from the service locator in the constructor, so the locator must be set
        /// up before this control is created.
        /// </summary>
        private IRegionManager regionManager;
        private IUnityContainer container; 
        #region Constructors...
        public Menus()
        {
            InitializeComponent();

            this.regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            container = ServiceLocator.Current.GetInstance<IUnityContainer>();
        }
        #endregion
        #region Properties

        public ONLINE_SHOP CurrentShop { get; set; }

        #endregion



        /// <summary>
        /// Returning false lets the Prism region drop this view when it is deactivated rather than
        /// keep it alive.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }

        protected void RequestNavigate<R>(Object sender) where R : IPage
        {
            if (CurrentShop == null) return;

            // The shop id plus the item's Name gives each shop its own page instance; shop id 12
            // and item "lbiOrder" give "12lbiOrder".
            string registName = GetRegistName(sender);
       
            // Registration happens once per name; later selections reuse the same instance, which
            // holds the shop injected at registration.
            if (!container.IsRegistered<Object>(registName))
            {
                this.container.RegisterType<Object, R>(registName, new ContainerControlledLifetimeManager(),
                    new InjectionProperty("CurrentShop", CurrentShop));
            }
            var uri = new Uri(registName, UriKind.Relative);
          
            // The URI is the registration name, which the region resolves from the container.
            this.regionManager.RequestNavigate("WorkspaceRegion", uri, RegistCallBack);
        }

        private void RegistCallBack(NavigationResult result)
        {
            if (result.Error != null)
            {
                // Navigation errors are rethrown from the callback instead of being ignored.
                throw result.Error;
            }
        }

        /// <summary>
        /// Walks the inner-exception chain recursively, adding each non-empty message and a newline
        /// to one shared builder.
        /// </summary>
        private string HandErrorMessage(Exception ex, StringBuilder sb)
        {
            if (sb == null)
                sb = new StringBuilder();

            if (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    sb.Append(ex.Message);
                    sb.Append(Environment.NewLine);

                }
                if (ex.InnerException != null)
                    HandErrorMessage(ex.InnerException, sb);
            }

            return sb.ToString();

        }

        private string GetRegistName(Object sender)
        {
            // The sender must be a ListBoxItem, because its Name forms part of the key.
            var tab = sender as ListBoxItem;
          return (CurrentShop.SHOP_ID + tab.Name);
        }
    

       
        private void lbiProduct_Selected(object sender, RoutedEventArgs e)
        {
            var tab = sender as ListBoxItem;
            // A hidden item's selection does not navigate.
            if (tab.IsVisible)
                RequestNavigate<ProductsManage>(sender);
        }

        private void lbiOrder_Selected(object sender, RoutedEventArgs e)
        {
              if(((ListBoxItem)sender).IsVisible)
                RequestNavigate<OrderManage>(sender);
        }

        private void lbiImageBank_Selected(object sender, RoutedEventArgs e)
        {
            if(((ListBoxItem)sender).IsVisible)
                RequestNavigate<ImageManage>(sender);
        }

        private void lbiBuyer_Selected(object sender, RoutedEventArgs e)
        {
            if(((ListBoxItem)sender).IsVisible)
                RequestNavigate<BuyerManage>(sender);
        }
        
    }
}
