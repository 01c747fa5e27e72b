/*
 * Supplies the module setup that ModuleFrameworkTests checks. TestBootstrapper builds on Prism's
 * Unity bootstrapper, reads modules from the configuration file, maps no region adapters, and uses
 * CreateShell only to subscribe to the module manager before modules load. Each module that
 * completes loading is logged in Completed and passed to PlatformViewModel. The two exported
 * modules share TestModuleBase, whose Initialize logs the type name in a static list and registers
 * a Platform in the Unity container, keyed by its ShopType name.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.ViewModels;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using ShopType = JSON.GTA.API.Contract.ShopType;

namespace JSON.GTA.Modules.Tests
{
    /// <summary>
    /// The program's Bootstrapper (124) as far as it runs without WPF: the configuration's module
    /// catalog, and each loaded module reported to PlatformViewModel; no shell and no WPF adapters.
    /// </summary>
    public class TestBootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// Filled by the LoadModuleCompleted handler, one name per module in the order loading
        /// completes.
        /// </summary>
        public readonly List<string> Completed = new List<string>();

        /// <summary>
        /// The module list and its order come from the configuration's modules section, which sets
        /// the order the tests expect.
        /// </summary>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new ConfigurationModuleCatalog();
        }

        /// <summary>
        /// No mappings means no region can come from markup, so tests must add regions themselves.
        /// </summary>
        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            return null;
        }

        /// <summary>
        /// Run calls CreateShell after the container and module manager exist but before modules
        /// are initialized, so the handler catches every module. A null shell skips shell setup.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            IModuleManager moduleManager = UnityContainerHelper.TryResolve<IModuleManager>(Container);
            moduleManager.LoadModuleCompleted += (sender, e) =>
            {
                Completed.Add(e.ModuleInfo.ModuleName);
                // Runs once per loaded module, handing its ModuleInfo on so the platform list can
                // be built.
                PlatformViewModel.EnsureInstance().GetAddedPlatForm(e.ModuleInfo);
            };
            return null;
        }
    }

    /// <summary>
    /// Test modules shaped as the platform modules (TaoBaoModule): exported for MEF, built with the
    /// services they ask for, registering their platform. (The program's modules hold WPF views,
    /// which Mono can't load.)
    /// </summary>
    public abstract class TestModuleBase : IModule
    {
        /// <summary>
        /// Static and shared by every module instance in the process; nothing clears it.
        /// </summary>
        public static readonly List<string> Initialized = new List<string>();

        /// <summary>
        /// Kept so the container is looked up only when Initialize runs, not at construction.
        /// </summary>
        private readonly IServiceLocator serviceLocator;

        protected TestModuleBase(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }

        /// <summary>
        /// Sets the platform's id byte, its name and its Order in Initialize.
        /// </summary>
        protected abstract ShopType ShopType { get; }

        public void Initialize()
        {
            Initialized.Add(GetType().Name);
            var container = serviceLocator.GetInstance<IUnityContainer>();
            // For TaoBao this gives name "TaoBao" and Order 3, the enum's value, which is what
            // sorts the platforms ahead of Wish's 7.
            var platform = new Platform(null, (byte)ShopType, ShopType.ToString()) { CanUse = true, Order = (uint)ShopType };
            // A named registration, so both modules' platforms sit side by side and each can be
            // resolved by its name.
            container.RegisterInstance<Platform>(platform.Name, platform);
        }
    }

    /// <summary>
    /// Exported for MEF discovery; ImportingConstructor below tells MEF which constructor to use.
    /// </summary>
    [ModuleExport(typeof(WishTestModule))]
    public class WishTestModule : TestModuleBase
    {
        [ImportingConstructor]
        public WishTestModule(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
            : base(registry, regionManager, serviceLocator)
        {
        }

        protected override ShopType ShopType
        {
            get { return ShopType.Wish; }
        }
    }

    [ModuleExport(typeof(TaoBaoTestModule))]
    public class TaoBaoTestModule : TestModuleBase
    {
        [ImportingConstructor]
        public TaoBaoTestModule(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
            : base(registry, regionManager, serviceLocator)
        {
        }

        protected override ShopType ShopType
        {
            get { return ShopType.TaoBao; }
        }
    }
}
