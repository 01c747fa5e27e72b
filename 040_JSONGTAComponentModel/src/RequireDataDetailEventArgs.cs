/*
 * Event data carrying a summary item and a search key, both settable by handlers.
 */
using System;

namespace JSON.GTA.ComponentModel
{
    public class RequireDataDetailEventArgs<T, K> : EventArgs
    {
        public RequireDataDetailEventArgs(T  summarydata, K searchKey)
        {
            Data = summarydata;
            SearchKey = searchKey;
        }
        public K SearchKey { get; set; }
        public T Data { get; set; }
    }
}
