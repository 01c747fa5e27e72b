/*
 * Event data pairing a value's new and old states, set once by the constructor, which takes the
 * new value first.
 */
using System;

namespace JSON.GTA.ComponentModel
{
    public class ChangedEventArgs<T> : EventArgs
    {
        public T NewValue { get; private set; }
        public T OldValue { get; private set; }

        public ChangedEventArgs(T newValue, T oldValue)
        {
            this.NewValue = newValue;
            this.OldValue = oldValue;
        }
    }
}
