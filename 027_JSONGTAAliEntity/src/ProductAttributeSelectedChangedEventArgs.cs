/*
 * Event data for a change of the selected product attribute: the previous and current
 * AliCategoryAttribute, whether the current one is selected, and a Del flag that is false when
 * omitted.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class ProductAttributeSelectedChangedEventArgs : EventArgs
    {
        public ProductAttributeSelectedChangedEventArgs(AliCategoryAttribute preAttr, AliCategoryAttribute currentAttr, bool currentIsSelected, bool del = false)
        {
            PreAttr = preAttr;
            CurrentAttr = currentAttr;
            CurrentIsSelected = currentIsSelected;
            Del = del;
        }

        public AliCategoryAttribute PreAttr { get; set; }
        public AliCategoryAttribute CurrentAttr { get; set; }
        public bool CurrentIsSelected { get; set; }

        public bool Del { get; set; }
    }
}
