using Data.Tests;
using ShopType = JSON.GTA.API.Contract.ShopType;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.ViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The start's module step as the Bootstrapper runs it after the login: the container with the
    /// program's services behind the locator, a platform module initialized (ModuleManager finds it
    /// through MEF, which can't read the WPF module assemblies under Mono, so it is built here), and
    /// the loaded module reported to the main window's platform list. Each shop's settings then come
    /// from the module of its platform.
    /// </summary>
    public class ModuleRegistrationTests
    {
        [Fact]
        public void TheWishModuleRegistersItsPlatformAndGivesWishShopsTheirSettings()
        {
            ProgramHost.Run(LoadWish);
        }

        internal static IUnityContainer Container()
        {
            var container = new UnityContainer();
            container.RegisterType<IServiceLocator, UnityServiceLocatorAdapter>(new ContainerControlledLifetimeManager());
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            ServiceLocator.SetLocatorProvider(() => container.Resolve<IServiceLocator>());
            return container;
        }

        private static void LoadWish()
        {
            var container = Container();
            new JSON.GTA.Wish.WishModule(null, null, container.Resolve<IServiceLocator>()).Initialize();
            PlatformViewModel.EnsureInstance().GetAddedPlatForm(new ModuleInfo("WishModule", "JSON.GTA.Wish.WishModule, JSON.GTA.Wish"));

            var platform = Assert.Single(PlatformViewModel.EnsureInstance().Platforms);
            Assert.Same(container.Resolve(typeof(Platform), "Wish"), platform);
            Assert.Equal(ShopType.Wish, platform.ShopType);
            Assert.IsType<JSON.GTA.Wish.WishLoginController>(platform.LoginController);
            Assert.NotNull(platform.IntoPlatform);

            // a Wish shop's stored setting string is read back; an empty one gives the defaults
            var stored = new JSON.GTA.Wish.Entity.ShopSetting { OrderDefaultLoadValue = 3, IsMergeableMark = true };
            var shop = new ONLINE_SHOP((byte)ShopType.Wish, "merchant") { SettingString = stored.Serialization() };
            var setting = Assert.IsType<JSON.GTA.Wish.Entity.ShopSetting>(shop.Setting);
            Assert.Equal(3, setting.OrderDefaultLoadValue);
            Assert.True(setting.IsMergeableMark);
            Assert.Equal(1, Assert.IsType<JSON.GTA.Wish.Entity.ShopSetting>(new ONLINE_SHOP((byte)ShopType.Wish, "other").Setting).OrderDefaultLoadValue);

            // a shop of a platform whose module is not loaded gets none from Wish
            Assert.Null(new ONLINE_SHOP((byte)ShopType.Ebay, "seller").Setting);
        }
    }
}
