/*
 * Registers eBay as a platform when Prism, through MEF, loads this module. Initialize creates a
 * ModuleATaskButtonViewModel and wraps it in a Platform entry that reuses the view model's
 * IntoPlatform and SettingCMD commands. That entry is registered in the Unity container under the
 * name "eBay". Initialize also hooks the static ONLINE_SHOP.SettingRequesting event, so eBay shops
 * get their setting string turned into a ShopSetting. The services passed to the constructor are
 * stored, but Initialize resolves the container through the static ServiceLocator.Current instead.
 */
using System;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

using JSON.GTA.ControlLibrary;
using JSON.GTA.Security;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Ebay.ViewModels;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Tasks;
using JSON.GTA.Infrastructure;
using System.Windows.Controls;

namespace JSON.GTA.Ebay
{
    [ModuleExport(typeof(EbayModule))]
    public class EbayModule : IModule
    {
        readonly IRegionViewRegistry regionViewRegistry;
        readonly IServiceLocator serviceLocator;
        readonly IRegionManager regionManager;
       

        [ImportingConstructor]
        public EbayModule(
            IRegionViewRegistry registry, IRegionManager regionManager,
            IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
            this.regionManager = regionManager;
            this.regionViewRegistry = registry;
        }

        public void Initialize()
        {
            var _Container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            // This single view model supplies the commands that the platform entry exposes.
            ModuleATaskButtonViewModel viewModel = new ModuleATaskButtonViewModel();
            var ebayPlatform = new Platform(
                viewModel,
                (Byte)ShopType.Ebay,
                CommonData.PlatformName);
            ebayPlatform.LoginController = new EbayLoginController();
            ebayPlatform.CanUse = true;
            ebayPlatform.Order = 2;
            ebayPlatform.IntoPlatform = viewModel.IntoPlatform;
            ebayPlatform.SettingCMD = viewModel.SettingCMD;
            // This is a named registration, so the entry can be resolved under "eBay".
            _Container.RegisterInstance<JSON.GTA.Infrastructure.Platform>(CommonData.PlatformName, ebayPlatform);
            // The event is static, so every shop that raises it reaches this handler. That is why
            // the handler checks ShopType before touching the shop.
            ONLINE_SHOP.SettingRequesting += new EventHandler<SettingRequestingEventArgs>(ONLINE_SHOP_SettingRequesting);
        }

        /// <summary>
        /// Shops of other types are left untouched. For an eBay shop, a null or empty SettingString
        /// gives a new default ShopSetting; otherwise the result of DeSerialization is assigned.
        /// </summary>
        void ONLINE_SHOP_SettingRequesting(object sender, SettingRequestingEventArgs e)
        {
            if (e.oNLINE_SHOP.ShopType == ShopType.Ebay)
            {
                IShopSetting setting = new ShopSetting();
                if (!string.IsNullOrEmpty(e.SettingString))
                {
                    setting = setting.DeSerialization(e.SettingString);
                    e.oNLINE_SHOP.Setting = setting;
                }
                else
                {
                    e.oNLINE_SHOP.Setting = setting;
                }

            }
        }
    }
}
