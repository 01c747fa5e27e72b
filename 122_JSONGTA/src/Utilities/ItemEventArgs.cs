/*
 * Event data carrying one item of type T, set in the constructor and read-only afterwards.
 */
using System;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 一个列表项的事件（例如双击的那一项）
    /// </summary>
    public class ItemEventArgs<T> : EventArgs
    {
        public ItemEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; private set; }
    }
}
