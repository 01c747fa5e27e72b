/*
 * Navigates a named Prism region to view type R. On first use, R is registered in Unity as a
 * singleton under the given name, and that name then serves as the relative navigation URI. Later
 * navigations reuse the registered instance.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;

namespace JSON.GTA.View.Utility
{
    public class RegionViewHelper
    {
        public static void RequestNavigate<R>(string name,string region)
        {
            var container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            if (!container.IsRegistered<object>(name))
             container.RegisterType<object, R>(name, new ContainerControlledLifetimeManager());
            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            Uri uri = new Uri(name, UriKind.Relative);
            regionManager.RequestNavigate(region, uri);

        }
    }
}
