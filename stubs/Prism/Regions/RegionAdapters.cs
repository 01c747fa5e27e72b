// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: adapters that make a
// control a region, and the map from control types to them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// Handed to every region adapter; the regions here need no extra behaviours from it.
    /// </summary>
    public interface IRegionBehaviorFactory
    {
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            IRegion region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// The adapter of a control type: the one mapped to the type itself, else to its nearest base.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            mappings[controlType] = adapter;
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (mappings.TryGetValue(type, out adapter))
                    return adapter;
            }
            throw new KeyNotFoundException("No region adapter is mapped to " + controlType.FullName + ".");
        }
    }

    /// <summary>
    /// A ContentControl shows the one active view.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            ((INotifyCollectionChanged)region.ActiveViews).CollectionChanged += (sender, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }

    /// <summary>
    /// An ItemsControl (a Selector too) lists every view, in ViewSortHint order.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            ((INotifyCollectionChanged)region.Views).CollectionChanged += (sender, e) => regionTarget.ItemsSource = region.Views.OrderBy(SortHint, StringComparer.Ordinal).ToArray();
        }

        protected override IRegion CreateRegion()
        {
            return new Region();
        }

        private static string SortHint(object view)
        {
            var hint = (ViewSortHintAttribute)Attribute.GetCustomAttribute(view.GetType(), typeof(ViewSortHintAttribute));
            return hint == null ? string.Empty : hint.Hint;
        }
    }
}
