// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: a region holds views
// and shows the active ones; navigation finds or builds the named view and activates it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion
    {
        string Name { get; set; }

        /// <summary>Every view of the region; it raises CollectionChanged.</summary>
        IEnumerable<object> Views { get; }

        /// <summary>The views shown; it raises CollectionChanged.</summary>
        IEnumerable<object> ActiveViews { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }

    /// <summary>
    /// A view that returns false is removed from its region once deactivated.
    /// </summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    /// <summary>
    /// A view that takes part in navigation: it may claim a request for itself, and is told when it
    /// is navigated to and from.
    /// </summary>
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(IRegion region, Uri uri)
        {
            Region = region;
            Uri = uri;
        }

        public IRegion Region { get; private set; }

        public Uri Uri { get; private set; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Error = error;
            Result = false;
        }

        public NavigationContext Context { get; private set; }

        public bool? Result { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>
    /// The place of a view among the views of an items region.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; private set; }
    }

    /// <summary>
    /// A region where any number of views are active.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();

        public Region()
        {
            Views = new ReadOnlyObservableCollection<object>(views);
            ActiveViews = new ReadOnlyObservableCollection<object>(activeViews);
        }

        public string Name { get; set; }

        public IEnumerable<object> Views { get; private set; }

        public IEnumerable<object> ActiveViews { get; private set; }

        public void Add(object view)
        {
            views.Add(view);
        }

        public void Remove(object view)
        {
            activeViews.Remove(view);
            views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!activeViews.Contains(view))
                activeViews.Add(view);
        }

        public void Deactivate(object view)
        {
            activeViews.Remove(view);
            var lifetime = view as IRegionMemberLifetime;
            if (lifetime != null && !lifetime.KeepAlive)
                views.Remove(view);
        }

        /// <summary>
        /// The target names the view: a view of the region that claims the request, else the
        /// object the container holds under that name. The previous active views are told they are
        /// left, the view is activated and told it is navigated to, then the callback gets the
        /// result (false with the error when the view can't be had).
        /// </summary>
        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            var context = new NavigationContext(this, target);
            try
            {
                object view = views.OfType<INavigationAware>().FirstOrDefault(v => v.IsNavigationTarget(context));
                if (view == null)
                {
                    view = ServiceLocator.Current.GetInstance<object>(target.OriginalString);
                    if (!views.Contains(view))
                        Add(view);
                }
                foreach (INavigationAware left in activeViews.Where(v => v != view).OfType<INavigationAware>().ToArray())
                    left.OnNavigatedFrom(context);
                Activate(view);
                var aware = view as INavigationAware;
                if (aware != null)
                    aware.OnNavigatedTo(context);
            }
            catch (Exception ex)
            {
                navigationCallback(new NavigationResult(context, ex));
                return;
            }
            navigationCallback(new NavigationResult(context, true));
        }
    }

    /// <summary>
    /// A region that shows one view at a time: activating a view deactivates the one before.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (object active in ActiveViews.Where(v => v != view).ToArray())
                Deactivate(active);
            base.Activate(view);
        }
    }
}
