using System;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// Asks whether Item stays in the list; Accepted starts true.
    /// </summary>
    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(object item)
        {
            Item = item;
            Accepted = true;
        }

        public object Item { get; private set; }

        public bool Accepted { get; set; }
    }
}
