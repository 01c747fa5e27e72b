// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: starts the program on
// a Unity container - services, locator, region adapters, shell, then the modules.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            ModuleCatalog = CreateModuleCatalog();
            Container = new UnityContainer();
            ConfigureContainer();
            ServiceLocator.SetLocatorProvider(() => Container.Resolve<IServiceLocator>());
            ConfigureRegionAdapterMappings();
            Shell = CreateShell();
            // Unlike Prism, which attaches the container's region manager to the shell before
            // InitializeShell, this stub attaches none; regions named in the shell reach that
            // manager through the locator instead.
            if (Shell != null)
                InitializeShell();
            Container.Resolve<IModuleManager>().Run();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        /// <summary>
        /// The program's services, one instance each.
        /// </summary>
        private void ConfigureContainer()
        {
            Container.RegisterInstance<IModuleCatalog>(ModuleCatalog);
            Container.RegisterType<IServiceLocator, UnityServiceLocatorAdapter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionViewRegistry, RegionViewRegistry>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionBehaviorFactory, RegionBehaviorFactory>(new ContainerControlledLifetimeManager());
            Container.RegisterType<RegionAdapterMappings, RegionAdapterMappings>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// ContentControls and ItemsControls (Selectors among them) can be regions.
        /// </summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            mappings.RegisterMapping(typeof(ContentControl), ServiceLocator.Current.GetInstance<ContentControlRegionAdapter>());
            // Prism maps Selector to an adapter of its own that ties selection to the active
            // views; here a Selector falls to this ItemsControl adapter through its base type.
            mappings.RegisterMapping(typeof(ItemsControl), ServiceLocator.Current.GetInstance<ItemsControlRegionAdapter>());
            return mappings;
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }
    }

    /// <summary>
    /// The service locator over the container. A name must have been registered: the container
    /// would otherwise build a bare object for it.
    /// </summary>
    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer unityContainer;

        public UnityServiceLocatorAdapter(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            if (key != null && !unityContainer.IsRegistered(serviceType, key))
                throw new KeyNotFoundException(string.Format("Nothing is registered as {0} under the name {1}.", serviceType, key));
            return unityContainer.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return unityContainer.ResolveAll(serviceType);
        }
    }

    public static class UnityContainerHelper
    {
        /// <summary>
        /// The resolved T, or its default where the container can't build one.
        /// </summary>
        public static T TryResolve<T>(IUnityContainer container)
        {
            try
            {
                return container.Resolve<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
