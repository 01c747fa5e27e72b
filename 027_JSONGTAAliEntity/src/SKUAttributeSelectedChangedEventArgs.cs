/*
 * Event data for selecting or deselecting one value of a SKU attribute: the attribute, the
 * AttributeValue and its new selection state, all set by the constructor.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class SKUAttributeSelectedChangedEventArgs : EventArgs
    {
        public SKUAttributeSelectedChangedEventArgs(AliCategoryAttribute aliCategoryAttribute, AttributeValue value, bool isSelected)
        {
            ChangedAttribute = aliCategoryAttribute;
            IsSelected = isSelected;
            Value = value;
        }

        public AliCategoryAttribute ChangedAttribute { get; set; }
        public bool IsSelected { get; set; }
        public AttributeValue Value { get; set; }
    }
}
