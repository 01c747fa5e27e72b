/*
 * An MEF-exported Prism module that plugs the DhGate platform into the host. Initialize builds a
 * Platform entry backed by a MagentoPlatformViewModel and a DHGateLoginController, then registers
 * it in the Unity container under its display name. It also subscribes to the static
 * ONLINE_SHOP.SettingRequesting event. The handler fills in shop settings only for DhGate shops,
 * either by deserializing the stored setting string or by assigning a default ShopSetting.
 */
using System;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using JSON.GTA.Utilities;
using JSON.GTA.Infrastructure;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System.ComponentModel.Composition;
using JSON.GTA.Security;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
namespace JSON.GTA.DHGate
{
    [ModuleExport(typeof(DHGateModule))]
    public class DHGateModule : IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;
        private readonly IServiceLocator serviceLocator;
        private readonly IRegionManager regionManager;
        [ImportingConstructor]
        public DHGateModule(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
            this.regionManager = regionManager;
            this.regionViewRegistry = registry;
        }

        public void Initialize()
        {
            IUnityContainer ioc = ServiceLocator.Current.GetInstance<IUnityContainer>();

            DHGate.ViewModels.MagentoPlatformViewModel vm1;
            // vm1 is assigned inside the constructor argument so that the same view model instance
            // also supplies IntoPlatform and SettingCMD.
            JSON.GTA.Infrastructure.Platform platform = new Platform(vm1 = new ViewModels.MagentoPlatformViewModel(), 4, "敦煌 - 订单管理") { LoginController = new JSON.GTA.DHGate.DHGateLoginController(), CanUse = true, Order = 2, IntoPlatform = vm1.IntoPlatform, SettingCMD = vm1.SettingCMD };
            // The registration name is the same string as CommonData.PlatformName.
            ioc.RegisterInstance<Platform>("敦煌 - 订单管理", platform);

            //向基础资料模块注册方法。
            JSON.GTA.Entity.ONLINE_SHOP.SettingRequesting += new EventHandler<SettingRequestingEventArgs>(ONLINE_SHOP_SettingRequesting);
        }

        void ONLINE_SHOP_SettingRequesting(object sender, SettingRequestingEventArgs e)
        {
            // This handler leaves shops of any other type untouched.
            if (e.oNLINE_SHOP.ShopType == ShopType.DhGate)
            {
                IShopSetting settingClass = new DHGate.Entity.ShopSetting();
                if (!string.IsNullOrEmpty(e.SettingString))
                {
                    // The result is cast with as, so an incompatible deserialized type leaves
                    // Setting null.
                    settingClass = settingClass.DeSerialization(e.SettingString) as IShopSetting;
                    e.oNLINE_SHOP.Setting = settingClass;
                }
                else
                {
                    e.oNLINE_SHOP.Setting = settingClass;
                }
            }
        }
    }
}
