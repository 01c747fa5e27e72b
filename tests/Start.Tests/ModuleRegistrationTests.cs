using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Data.Tests;
using ShopType = JSON.GTA.API.Contract.ShopType;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.ViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The start's module step: UpgradeDBProgress runs the Bootstrapper, which puts the program's
    /// services behind the locator, creates the main window and then initializes each module the
    /// program's configuration lists (its ModuleManager finds them through MEF, which can't read the
    /// WPF module assemblies under Mono, so they are built here), reporting each to the platform
    /// list. Each shop's settings then come from the module of its platform.
    /// </summary>
    public class ModuleRegistrationTests
    {
        [Fact]
        public void TheConfiguredModulesRegisterTheirPlatformsAndGiveShopsTheirSettings()
        {
            ProgramHost.Run(LoadModules);
        }

        internal static IUnityContainer Container()
        {
            var container = new UnityContainer();
            container.RegisterType<IServiceLocator, UnityServiceLocatorAdapter>(new ContainerControlledLifetimeManager());
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            ServiceLocator.SetLocatorProvider(() => container.Resolve<IServiceLocator>());
            return container;
        }

        private static void LoadModules()
        {
            var container = Container();
            container.RegisterType<IRegionViewRegistry, RegionViewRegistry>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JSON.GTA.View.exe.config") };
            var modules = (ModulesConfigurationSection)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("modules");
            Assert.Equal(new[] { "AliModule", "EbayModule", "DHGateModule", "WishModule", "TaoBaoModule" }, modules.Modules.Cast<ModuleConfigurationElement>().Select(m => m.ModuleName));
            foreach (ModuleConfigurationElement element in modules.Modules)
            {
                // AliModule's platform commands hold WPF pages, which Mono can't load
                if (element.ModuleName == "AliModule") continue;
                ((IModule)container.Resolve(Type.GetType(element.ModuleType, true), null)).Initialize();
                PlatformViewModel.EnsureInstance().GetAddedPlatForm(new ModuleInfo(element.ModuleName, element.ModuleType));
            }

            Assert.Equal(new[] { ShopType.Ebay, ShopType.TaoBao, ShopType.DhGate, ShopType.Wish }.Select(t => (byte)t),
                PlatformViewModel.EnsureInstance().Platforms.Select(p => (byte)p.ShopType).OrderBy(t => t));
            var platform = Assert.Single(PlatformViewModel.EnsureInstance().Platforms, p => p.ShopType == ShopType.Wish);
            Assert.Same(container.Resolve(typeof(Platform), "Wish"), platform);
            Assert.IsType<JSON.GTA.Wish.WishLoginController>(platform.LoginController);
            Assert.NotNull(platform.IntoPlatform);

            // a Wish shop's stored setting string is read back; an empty one gives the defaults
            var stored = new JSON.GTA.Wish.Entity.ShopSetting { OrderDefaultLoadValue = 3, IsMergeableMark = true };
            var shop = new ONLINE_SHOP((byte)ShopType.Wish, "merchant") { SettingString = stored.Serialization() };
            var setting = Assert.IsType<JSON.GTA.Wish.Entity.ShopSetting>(shop.Setting);
            Assert.Equal(3, setting.OrderDefaultLoadValue);
            Assert.True(setting.IsMergeableMark);
            Assert.Equal(1, Assert.IsType<JSON.GTA.Wish.Entity.ShopSetting>(new ONLINE_SHOP((byte)ShopType.Wish, "other").Setting).OrderDefaultLoadValue);

            // an eBay shop gets its settings from the eBay module
            Assert.IsType<JSON.GTA.Ebay.Entity.ShopSetting>(new ONLINE_SHOP((byte)ShopType.Ebay, "seller").Setting);
        }
    }
}
