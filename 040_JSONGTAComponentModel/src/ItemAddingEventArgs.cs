/*
 * Event data for an item about to be added; a handler can set Cancel to stop the insert.
 */
using System;
namespace JSON.GTA.ComponentModel
{
    public class ItemAddingEventArgs<T> : EventArgs
    {
        public ItemAddingEventArgs(T addingItem)
        {
            this.AddingItem = addingItem;
        }
        public T AddingItem { get; private set; }
        public bool Cancel { get; set; }
    }
}
