/*
 * Event data for a product attribute value change. It bundles the attribute, the new value as an
 * untyped object, the ValueSetMode used and the AttributeValue it belongs to; all four are set by
 * the constructor but remain publicly settable.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class ProductAttributeValueChangedEventArgs : EventArgs
    {
        public ProductAttributeValueChangedEventArgs(AliCategoryAttribute attribute, object value, ValueSetMode setMode, AttributeValue ownAttrValue)
        {
            this.Attribute = attribute;
            this.Value = value;
            this.ValueSetMode = setMode;
            this.AttrValue = ownAttrValue;
        }

        public AttributeValue AttrValue
        {
            get;
            set;
        }

        public AliCategoryAttribute Attribute
        {
            get;
            set;
        }
        public object Value
        {
            get;
            set;
        }

        public ValueSetMode ValueSetMode
        {
            get;
            set;
        }
    }
}
