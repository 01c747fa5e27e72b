/*
 * Plugs the Wish platform into a Prism module loaded through MEF. Initialize builds a Platform
 * around a WishPlatformViewModel, wires in the login controller and the view model's commands, and
 * registers it in the Unity container under the name "Wish". It also subscribes to the static
 * ONLINE_SHOP.SettingRequesting event so Wish shops get their ShopSetting when one is requested.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish
{
    [ModuleExport(typeof(WishModule))]
    public class WishModule : IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;
        private readonly IServiceLocator serviceLocator;
        private readonly IRegionManager regionManager;

        [ImportingConstructor]
        public WishModule(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
            this.regionManager = regionManager;
            this.regionViewRegistry = registry;
        }

        public void Initialize()
        {
            // The container comes from the global ServiceLocator rather than the injected
            // serviceLocator field.
            var container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            var platformViewModel = new WishPlatformViewModel();
            var platform = new JSON.GTA.Infrastructure.Platform(platformViewModel, (byte)ShopType.Wish, "Wish");
            platform.LoginController = new WishLoginController();
            platform.CanUse = true;
            // The sort order reuses the numeric value of ShopType.Wish.
            platform.Order = (uint)ShopType.Wish;

            platform.IntoPlatform = platformViewModel.IntoPlatform;
            platform.SettingCMD = platformViewModel.SettingCMD;

            container.RegisterInstance("Wish", platform);
            ONLINE_SHOP.SettingRequesting += new EventHandler<SettingRequestingEventArgs>(ONLINE_SHOP_SettingRequesting);
        }

        /// <summary>
        /// Ignores shops of other types. For a Wish shop, it deserializes the stored setting
        /// string, or assigns a fresh default ShopSetting when the string is null or empty, so the
        /// shop always ends up with a setting object.
        /// </summary>
        private void ONLINE_SHOP_SettingRequesting(object sender, SettingRequestingEventArgs e)
        {
            if (e.oNLINE_SHOP.ShopType == ShopType.Wish)
            {
                IShopSetting setting = new ShopSetting();
                if (!string.IsNullOrEmpty(e.SettingString))
                {
                    setting = setting.DeSerialization(e.SettingString);
                    e.oNLINE_SHOP.Setting = setting;
                }
                else
                    e.oNLINE_SHOP.Setting = setting;
            }
        }
    }
}
