/*
 * Registers the Ali platform with the host when Prism loads this MEF-exported module. Initialize
 * creates one AliPlatformViewModel and wraps it in a Platform object, together with a new
 * AliLoginController and the view model's commands. It then registers that object in the Unity
 * container under the name "Ali". It also subscribes to the static ONLINE_SHOP.SettingRequesting
 * event so that Ali shops get an AliShopSetting, which is deserialized from the supplied string
 * when one is given. The constructor only stores the injected services, and Initialize gets the
 * container through the static ServiceLocator.
 */
using System;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.Events;
using JSON.GTA.Security;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace JSON.GTA.Ali
{
    [ModuleExport(typeof(AliModule))]
    public class AliModule : IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;
        private readonly IServiceLocator serviceLocator;
        private readonly IRegionManager regionManager;

        [System.ComponentModel.Composition.ImportingConstructor]
        public AliModule(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
            this.regionManager = regionManager;
            this.regionViewRegistry = registry;
        }

        public void Initialize()
        {
            IUnityContainer unityContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();
            ViewModel.AliPlatformViewModel viewmodel = new ViewModel.AliPlatformViewModel();

            // InitShop is taken from the IntoPlatform command by casting, so the view model's
            // IntoPlatform must be an IntoPlatformCommand for this line to succeed.
            var platform = new JSON.GTA.Infrastructure.Platform(viewmodel, (byte)ShopType.Ali)
            {
                LoginController = new AliLoginController(),
                CanUse = true,
                IntoPlatform = viewmodel.IntoPlatform,
                SettingCMD = viewmodel.SettingCMD,
                Order = (int)ShopType.Ali,
                InitShop = (viewmodel.IntoPlatform as Commands.IntoPlatformCommand).InitShop
            };
            // Registering under the platform name lets other code resolve this Platform by the key
            // "Ali".
            unityContainer.RegisterInstance(CommonData.PlatformName, platform);

            // The static event fires for shops of every type, so the handler below filters by shop
            // type.
            ONLINE_SHOP.SettingRequesting += new EventHandler<SettingRequestingEventArgs>(ONLINE_SHOP_SettingRequesting);
        }

        void ONLINE_SHOP_SettingRequesting(object sender, SettingRequestingEventArgs e)
        {
            // Shops of other types are ignored and their Setting is not touched.
            if (e.oNLINE_SHOP.ShopType == CommonData.TheShopType)
            {
                IShopSetting setting = new AliShopSetting();
                // An empty or null setting string gives a fresh default AliShopSetting; otherwise
                // the stored string is deserialized into a setting.
                if (!string.IsNullOrEmpty(e.SettingString))
                {
                    setting = setting.DeSerialization(e.SettingString);
                    e.oNLINE_SHOP.Setting = setting;
                    return;
                }
                else
                {
                    e.oNLINE_SHOP.Setting = setting;
                    return;
                }
            }
        }
    }
}
