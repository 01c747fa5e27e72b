// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: the named regions of
// the program, the views registered for them, and the attached properties that make a control a
// region.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        RegionCollection Regions { get; }

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, Uri source);
    }

    /// <summary>
    /// Regions by name. A region added takes the views registered for its name.
    /// </summary>
    public class RegionCollection : IEnumerable<IRegion>
    {
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();
        private readonly IRegionViewRegistry registry;

        internal RegionCollection(IRegionViewRegistry registry)
        {
            this.registry = registry;
            registry.ContentRegistered += (sender, e) =>
            {
                IRegion region;
                if (regions.TryGetValue(e.RegionName, out region))
                    region.Add(e.View);
            };
        }

        public IRegion this[string regionName]
        {
            get { return regions[regionName]; }
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return regions.ContainsKey(regionName);
        }

        public void Add(IRegion region)
        {
            regions.Add(region.Name, region);
            foreach (object view in registry.GetContents(region.Name))
                region.Add(view);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return regions.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), null);

        public RegionManager(IRegionViewRegistry registry)
        {
            Regions = new RegionCollection(registry);
        }

        public RegionCollection Regions { get; private set; }

        /// <summary>
        /// Navigates the named region; a region that doesn't exist gives a false result.
        /// </summary>
        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback)
        {
            if (!Regions.ContainsRegionWithName(regionName))
            {
                navigationCallback(new NavigationResult(new NavigationContext(null, source), false));
                return;
            }
            Regions[regionName].RequestNavigate(source, navigationCallback);
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            RequestNavigate(regionName, source, result => { });
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>
        /// A control given a region name becomes a region through the adapter mapped to its type,
        /// in its own region manager or else the program's.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || !ServiceLocatorIsSet()) return;
            var mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            // The region is made as soon as the name is set, and only the control's own
            // RegionManager value or the container's manager is used. Prism instead waits until
            // the control is loaded and looks for a manager up the control's parents.
            IRegion region = mappings.GetMapping(target.GetType()).Initialize(target, (string)e.NewValue);
            (GetRegionManager(target) ?? ServiceLocator.Current.GetInstance<IRegionManager>()).Regions.Add(region);
        }

        /// <summary>
        /// False in the designer, where no bootstrapper has run.
        /// </summary>
        private static bool ServiceLocatorIsSet()
        {
            try
            {
                return ServiceLocator.Current != null;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }

    public class ViewRegisteredEventArgs : EventArgs
    {
        public ViewRegisteredEventArgs(string regionName, object view)
        {
            RegionName = regionName;
            View = view;
        }

        public string RegionName { get; private set; }

        public object View { get; private set; }
    }

    /// <summary>
    /// The views that regions of a given name take; each is built by the container.
    /// </summary>
    public interface IRegionViewRegistry
    {
        event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        IEnumerable<object> GetContents(string regionName);

        void RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly List<KeyValuePair<string, Type>> registrations = new List<KeyValuePair<string, Type>>();

        public event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        public IEnumerable<object> GetContents(string regionName)
        {
            return registrations.Where(r => r.Key == regionName).Select(r => ServiceLocator.Current.GetInstance(r.Value)).ToArray();
        }

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            // Unlike Prism 4, whose event hands on a delegate that builds the view only when a
            // region of that name takes it, this stub builds the view through the locator as soon
            // as any handler listens. It does so whether or not such a region exists.
            registrations.Add(new KeyValuePair<string, Type>(regionName, viewType));
            var handler = ContentRegistered;
            if (handler != null)
                handler(this, new ViewRegisteredEventArgs(regionName, ServiceLocator.Current.GetInstance(viewType)));
        }
    }
}
