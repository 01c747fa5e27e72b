/*
 * ListBox menu whose item selections navigate the shared WorkspaceRegion to a per-shop page.
 * Selecting a visible item registers the page type in the Unity container under a name built from
 * CurrentShop's SHOP_ID and the item's Name. The registration is a singleton with CurrentShop
 * injected, and Prism is then asked to navigate to that name. Navigation errors are written to a
 * log file. Because KeepAlive is false, the region removes this view when it is deactivated.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using System.IO;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// Interaction logic for Menus.xaml
    /// </summary>
    public partial class Menus : ListBox, IMenus, IRegionMemberLifetime
    {
        private IRegionManager regionManager;
        private IUnityContainer container;

        public Menus()
        {
            InitializeComponent();
            this.regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            this.container = ServiceLocator.Current.GetInstance<IUnityContainer>();
        }

        public bool KeepAlive
        {
            get { return false; }
        }

        protected void RequestNavigate<R>(object sender) where R : IPage
        {
            if (this.CurrentShop != null)
            {
                string registName = GetRegistName(sender);
                // Registration happens once per shop and item, so later selections reuse the same
                // container-held instance and a page keeps the shop it was first built with.
                if (!container.IsRegistered<Object>(registName))
                {
                    container.RegisterType<object, R>(registName, new ContainerControlledLifetimeManager(), new InjectionProperty("CurrentShop", this.CurrentShop));
                }
                Uri uri = new Uri(registName, UriKind.Relative);
                regionManager.RequestNavigate("WorkspaceRegion", uri, RegistCallBack);
            }
        }

        private void RegistCallBack(NavigationResult result)
        {
            if (result.Error != null)
            {
                // Overwrites plog.txt on each failed navigation, so only the latest error chain is
                // kept.
                File.WriteAllText(Path.Combine(AppContext.ExecPath, "plog.txt"), HandErrorMessage(result.Error, null));
            }
        }

        /// <summary>
        /// Appends the message of ex and of each inner exception, one per line, outermost first.
        /// Exceptions with empty messages add nothing, but their inner exceptions are still
        /// followed.
        /// </summary>
        private string HandErrorMessage(Exception ex, StringBuilder sb)
        {
            if (sb == null)
            {
                sb = new StringBuilder();
            }
            if (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    sb.Append(ex.Message);
                    sb.Append(Environment.NewLine);
                }
                if (ex.InnerException != null)
                {
                    HandErrorMessage(ex.InnerException, sb);
                }
            }
            return sb.ToString();
        }
        private string GetRegistName(object sender)
        {
            ListBoxItem item = sender as ListBoxItem;
            // For example, SHOP_ID 7 with item lbiOrder gives the name 7lbiOrder.
            return this.CurrentShop.SHOP_ID.ToString() + item.Name;
        }

        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }

        #region Events

        private void lbiOrder_Selected(object sender, RoutedEventArgs e)
        {
            // Skips selections raised while the item is hidden.
            if (((ListBoxItem)sender).IsVisible)
            {
                RequestNavigate<OrderManage>(sender);
            }
        }

        private void lbiPublish_Selected(object sender, RoutedEventArgs e)
        {
            if (((ListBoxItem)sender).IsVisible)
            {
                RequestNavigate<ProductsManage>(sender);
            }
        }

        #endregion
    }
}
