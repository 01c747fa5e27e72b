/*
 * Wraps an EbayCategoryType value as event data, exposed read-only through NewVaue once
 * constructed.
 */
using System;

namespace JSON.GTA.Ebay.Entity
{
    public class CategoryChangedEventArgs : EventArgs
    {
        public CategoryChangedEventArgs(EbayCategoryType newValue)
        {
            NewVaue = newValue;
        }
        public EbayCategoryType NewVaue { get; private set; }
    }
}
