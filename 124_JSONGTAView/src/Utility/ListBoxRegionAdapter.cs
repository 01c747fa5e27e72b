/*
 * Lets a ListBox host a Prism region whose views are themselves ListBoxes. When such a view is
 * added, the adapter does not display it; it moves all of that view's ListBoxItems into the target
 * ListBox. When the view is removed, it moves items back into it. The item count taken on the
 * first adaptation marks where the borrowed items begin. The count recorded before each addition
 * bounds how many are returned. These counts and the remembered selection are instance fields, so
 * they are shared by every region this adapter instance adapts.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;

namespace JSON.GTA.View.Utility
{
    [Export]
    public class ListBoxRegionAdapter : RegionAdapterBase<ListBox>
    {
        /// <summary>
        /// Ensures that only the first Adapt call records the target's original item count.
        /// </summary>
        private bool isGetCount = false;
        /// <summary>
        /// Holds the number of items the target ListBox had before any views contributed items.
        /// Borrowed items start at this index.
        /// </summary>
        private int defaultCount = 0;
        /// <summary>
        /// Holds the target's item count just before the last ListBox view's items were appended.
        /// </summary>
        private int preCount = 0;

        /// <summary>
        /// Remembers the selected item from the most recent add. If several moved items are
        /// selected, the last one wins. It is cleared at the start of each add.
        /// </summary>
        private ListBoxItem selectedItem = null;

        
        /// <summary>
        /// Initializes a new instance of the <see cref="ListBoxRegionAdapter"/> class.
        /// </summary>
        /// <param name="behaviorFactory">The factory used to create the region behaviors to attach to the created regions.</param>
        [ImportingConstructor]
        public ListBoxRegionAdapter(IRegionBehaviorFactory behaviorFactory)
            : base(behaviorFactory)
        {
        }

        /// <summary>
        /// Adapts the specified region.
        /// </summary>
        /// <param name="region">The new region being used.</param>
        /// <param name="regionTarget">The object to adapt.</param>
        protected override void Adapt(IRegion region, ListBox regionTarget)
        {
            if (!isGetCount)
            {
                // For example, if the target starts with 2 items, borrowed items always begin at
                // index 2.
                defaultCount  = regionTarget.Items.Count;
                isGetCount = true;
            }
            ((INotifyCollectionChanged)region.Views).CollectionChanged += (sender,e) => {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        selectedItem = null;
                        foreach (FrameworkElement element in e.NewItems)
                        {
                            if (element is ListBox)
                            {
                                var excepts = element as ListBox;
                                preCount = regionTarget.Items.Count;
                                // The index never advances; RemoveAt shifts the next item to
                                // position 0, so the loop drains the view in its original order.
                                // Each item must be a ListBoxItem, because otherwise the cast
                                // gives null.
                                for (int index = 0; index < excepts.Items.Count;)
                                {
                                    var listBoxItem = excepts.Items[index] as ListBoxItem;
                                    var selected = listBoxItem.IsSelected;
                                    excepts.Items.RemoveAt(index);
                                    regionTarget.Items.Add(listBoxItem);
                                    if (selected)
                                    {
                                        selectedItem = listBoxItem;
                                    }
                                }
                            }
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (UIElement element in e.OldItems)
                        {
                            if (element is ListBox)
                            {
                                var excepts = element as ListBox;
                                // Moves back preCount minus defaultCount items, always taking them
                                // from position defaultCount. For example, with defaultCount 2 and
                                // preCount 5, three items at index 2 return to the view in their
                                // original order.
                                for (int index = defaultCount; index < preCount;index++)
                                {
                                    var listBoxItem = regionTarget.Items[defaultCount] as ListBoxItem;
                                    var selected = listBoxItem.IsSelected;
                                    regionTarget.Items.RemoveAt(defaultCount);
                                    excepts.Items.Add(listBoxItem);
                                    if (selected)
                                    {
                                        // Keeps an item's selection when it goes back to its own
                                        // ListBox.
                                        excepts.SelectedItem = listBoxItem;
                                    }
                                }
                            }
                        }
                        // After a removal, the target selects the item remembered from the last
                        // add, or else its first entry.
                        if (selectedItem != null)
                        {
                            regionTarget.SelectedItem = selectedItem;
                        }
                        else
                        {
                            regionTarget.SelectedIndex = 0;
                        }
                               
                        break;
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            // A SingleActiveRegion allows at most one active view at a time.
            return new SingleActiveRegion();
        }
    }
}
