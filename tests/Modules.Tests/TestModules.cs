using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.ServiceLocation;

namespace JSON.GTA.Modules.Tests
{
    /// <summary>
    /// The program's Bootstrapper (124) as far as it runs without WPF: the configuration's module
    /// catalog, and each loaded module reported to PlatformViewModel; no shell and no WPF adapters.
    /// </summary>
    public class TestBootstrapper : UnityBootstrapper
    {
        public readonly List<string> Completed = new List<string>();

        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new ConfigurationModuleCatalog();
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            return null;
        }

        protected override DependencyObject CreateShell()
        {
            IModuleManager moduleManager = UnityContainerHelper.TryResolve<IModuleManager>(Container);
            moduleManager.LoadModuleCompleted += (sender, e) =>
            {
                Completed.Add(e.ModuleInfo.ModuleName);
            };
            return null;
        }
    }

    /// <summary>
    /// Test modules shaped as the platform modules: exported for MEF, built with the services
    /// they ask for. (The program's modules hold WPF views, which Mono can't load.)
    /// </summary>
    public abstract class TestModuleBase : IModule
    {
        public static readonly List<string> Initialized = new List<string>();

        protected TestModuleBase(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
        {
            ServiceLocator = serviceLocator;
        }

        protected IServiceLocator ServiceLocator { get; private set; }

        public virtual void Initialize()
        {
            Initialized.Add(GetType().Name);
        }
    }

    [ModuleExport(typeof(WishTestModule))]
    public class WishTestModule : TestModuleBase
    {
        [ImportingConstructor]
        public WishTestModule(IRegionViewRegistry registry, IRegionManager regionManager, IServiceLocator serviceLocator)
            : base(registry, regionManager, serviceLocator)
        {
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
    }
}
