/*
 * A per-shop menu list shown in "MenuRegion". Unity sets its CurrentShop when the container
 * resolves it. Selecting the order or publish item registers an OrderManage or ProductManage page
 * under a shop-specific name. It then navigates "WorkspaceRegion" to that page. If navigation
 * fails, the chain of exception messages is written to plog.txt.
 */
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Wish.ViewModels;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.Text;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// Menus.xaml 的交互逻辑
    /// </summary>
    public partial class Menus : ListBox, IMenus, IRegionMemberLifetime
    {
        IRegionManager regionManager;
        IUnityContainer container;

        public Menus()
        {
            InitializeComponent();
            regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            container = ServiceLocator.Current.GetInstance<IUnityContainer>();
        }

        /// <summary>
        /// This is set through Unity property injection when the menu is resolved. While it is
        /// null, selecting a menu item does nothing.
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }

        /// <summary>
        /// Returning false makes Prism remove this view from its region when it is navigated away
        /// from.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }
      
        private void lbiOrder_Selected(object sender, RoutedEventArgs e)
        {
            // Selection events from items that are not visible are ignored and do not navigate.
            if (!((ListBoxItem)sender).IsVisible)
            {
                return;
            }
            RequestNavigate<OrderManage>(sender);
        }

        private void lbiPublish_Selected(object sender, RoutedEventArgs e)
        {
            if (!((ListBoxItem)sender).IsVisible)
            {
                return;
            }
            RequestNavigate<ProductManage>(sender);
        }

        protected void RequestNavigate<R>(object sender) where R : IPage
        {
            if (CurrentShop != null)
            {
                // The name combines the shop id and the item's name; for example, SHOP_ID 42 and
                // an item named lbiOrder give "42lbiOrder".
                string registName = GetRegistName(sender);
                if (!container.IsRegistered<Object>(registName))
                {
                    // The page is registered only once per name, with container-controlled
                    // lifetime, so later selections reuse the same page. That page keeps the shop
                    // that was current at its first registration.
                    container.RegisterType<Object, R>(registName, new ContainerControlledLifetimeManager(),
                        new InjectionProperty("CurrentShop", CurrentShop));
                }
                Uri uri = new Uri(registName, UriKind.Relative);
                regionManager.RequestNavigate("WorkspaceRegion", uri, RegistCallBack);
            }
        }
      
        private string GetRegistName(object sender)
        {
            ListBoxItem lbtSender = sender as ListBoxItem;
            // The item's Name is used, so each menu item needs a distinct, non-empty Name for the
            // pages to stay apart.
            return CurrentShop.SHOP_ID.ToString() + lbtSender.Name;
        }

        private void RegistCallBack(NavigationResult result)
        {
            if (result.Error != null)
            {
                // WriteAllText replaces the file each time, so plog.txt holds only the latest
                // navigation error.
                File.WriteAllText(Path.Combine(AppContext.ExecPath, "plog.txt"), HandErrorMessage(result.Error, null));
            }
        }

        /// <summary>
        /// This walks the exception chain recursively into one builder, outer message first. Each
        /// non-empty message is followed by a newline; for example, outer "A" with inner "B" gives
        /// "A\nB\n".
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
    }
}
