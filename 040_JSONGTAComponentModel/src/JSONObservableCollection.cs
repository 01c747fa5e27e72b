/*
 * Extends ObservableCollection with an ItemAdding event, raised before each insert, whose handlers
 * can veto the item, and it exposes the underlying list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JSON.GTA.ComponentModel
{
    /// <summary>
    /// Defines a dynamic data collection that provides notifications when items get added, removed, or when the whole list is refreshed.
    /// </summary>
    public class JSONObservableCollection<T> : ObservableCollection<T>
    {
        public event EventHandler<ItemAddingEventArgs<T>> ItemAdding;

        public JSONObservableCollection()
            : base()
        {

        }

        public JSONObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {

        }

        /// <summary>
        /// A List&lt;T&gt; binds to ObservableCollection's List&lt;T&gt; constructor, which copies
        /// the items.
        /// </summary>
        public JSONObservableCollection(List<T> list)
            : base(list)
        {

        }

        void OnItemAdding(ItemAddingEventArgs<T> eventArgs)
        {
            if (this.ItemAdding != null)
            {
                this.ItemAdding(this, eventArgs);
            }
        }

        /// <summary>
        /// Every Add and Insert passes through here. All handlers share one args object, so the
        /// last value written to Cancel decides. A cancelled item is dropped with no change
        /// notification and no signal to the caller.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            ItemAddingEventArgs<T> args = new ItemAddingEventArgs<T>(item);
            this.OnItemAdding(args);
            if (!args.Cancel)
            {
                base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// Returns the wrapped Items list; changes made through it skip ItemAdding and raise no
        /// change events.
        /// </summary>
        public IList<T> InnerList
        {
            get
            {
                return this.Items;
            }
        }
    }
}
