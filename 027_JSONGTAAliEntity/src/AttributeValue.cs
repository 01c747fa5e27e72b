/*
 * Models one selectable value of a category attribute in a tree: each value owns nested
 * Attributes, each with its own Values, and selection changes spread through that tree and are
 * reported to the owning attribute through its ValueChanged, SkuSelectedChanged and
 * ProductAttributeSelectedChanged raisers. The public IsSelected setter applies the selection
 * rules for SKU, list box and group item attributes and clears sibling branches. SetIsSelected
 * only flips the flag, clears nested non-input attributes on deselection, keeps
 * Attribute.SelectedValues in step and raises the add or remove event. Typed input set through
 * Value is checked by attribute-dependent validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.ComponentModel;
using JSON.GTA.Verification;

namespace JSON.GTA.Ali.Entity
{
    public class AttributeValue : VerifyObject<AttributeValue>,ISelectable
    {
        public AttributeValue(AliCategoryAttribute attr)
        {
            this.Attribute = attr;
        }

        public Int64 Id { get; set; }

        public AliCategoryAttribute Attribute { get; private set; }

        public string InputType
        {
            get { return Attribute.InputType; }
        }

        Dictionary<string, string> names;
        /// <summary>
        /// Created on first read, so callers can add names without checking for null.
        /// </summary>
        public Dictionary<string, string> Names
        {
            get
            {
                if (names == null)
                {
                    names = new Dictionary<string, string>();
                }
                return names;
            }
            set
            {
                names = value;
            }
        }

        public string CurrentName
        {
            get
            {
                // Reads the backing field directly, so if Names was never read or set, the lookup
                // receives null.
                return LanguageCultureConvert.GetTheLanguage(names, AppContext.Culture);
            }
        }

        object value;
        /// <summary>
        /// Only characters from U+0000 to U+00FF pass. When the owning attribute's InputType is
        /// NUMBER, the text must also be an optionally negative integer or decimal such as -12.5.
        /// </summary>
        [RegularExpression("[\x0000-\x00ff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "HasChinese")]
        [ValidateIf("InputType", "NUMBER", typeof(RegularExpressionAttribute), "^(-?\\d+)(\\.\\d+)?$", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "AttrInputNumberError")]
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // Any non-empty value marks this entry selected by writing the field directly and
                // bypassing the IsSelected setter, so SelectedValues and selection events stay
                // unchanged. Only an Update event is raised, with this value as sender.
                isSelected = value != null && !string.IsNullOrEmpty(value.ToString());
                Attribute.RaiseValueChanged(this, new ProductAttributeValueChangedEventArgs(Attribute, value, ValueSetMode.Update, this));
            }
        }

        bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // SKU values store the flag and raise the SKU event on every set, even when the
                // flag does not change.
                if (Attribute.SKU)
                {
                    isSelected = value;
                    Attribute.RaiseSkuSelectedChanged(this, new SKUAttributeSelectedChangedEventArgs(Attribute, this, isSelected));
                }
                else
                {
                    // For list box attributes, the single selected id is tracked on the attribute
                    // before the change check, so it is refreshed even when the flag already
                    // matches.
                    if (string.Compare(Attribute.AttributeShowTypeValue, "list_box", true) == 0)
                    {
                        if (value)
                        {
                            Attribute.SelectedValue = this.Id;
                        }
                        else
                        {
                            Attribute.SelectedValue = null;
                        }
                    }
                    if (isSelected != value)
                    {
                        if (value)
                        {
                            // Only selection can be refused; deselection always proceeds.
                            if (!CanSelected())
                            {
                                return;
                            }
                        }
                        SetIsSelected(value);
                        // The owning attribute mirrors the flag of the value most recently
                        // toggled.
                        Attribute.IsSelected = isSelected;
                        if (isSelected)
                        {
                            // Clears every non-input attribute nested under all values of the
                            // owning attribute, this value's own children included. It then
                            // rescans this value's subtree and re-announces, as Add events, the
                            // input attributes and selected values that survive the clearing.
                            // Values come in post-order, so children precede parents.
                            SetSblingAttribute(Attribute.Values, false);
                            var lastSelectedAttributeValue = new List<AttributeValue>();
                            var lastSelectedAttributes = new List<AliCategoryAttribute>();
                            GetLastSelectedAttrValue(Attributes, lastSelectedAttributeValue, lastSelectedAttributes);
                            if (lastSelectedAttributeValue != null)
                            {
                                foreach (var val in lastSelectedAttributeValue)
                                {
                                    val.Attribute.IsSelected = isSelected;
                                    Attribute.RaiseValueChanged(val, new ProductAttributeValueChangedEventArgs(val.Attribute, val.Value, ValueSetMode.Add, val));
                                }
                            }
                            foreach (var attr in lastSelectedAttributes)
                            {
                                Attribute.RaiseValueChanged(attr, new ProductAttributeValueChangedEventArgs(attr, attr.Value, ValueSetMode.Add, null));
                            }
                        }
                        else
                        {
                            // On deselection, every selected attribute in this value's subtree is
                            // collected. Non-input ones are unselected, and each one, input type
                            // included, is reported as deselected.
                            var childFilters = new List<AliCategoryAttribute>();
                            GetChildSelectedAttr(Attributes, childFilters);
                            foreach (var childFilter in childFilters)
                            {
                                if (string.Compare(childFilter.AttributeShowTypeValue, "input", true) != 0)
                                {
                                    childFilter.SetIsSelected(isSelected);
                                }
                                Attribute.RaiseProductAttributeSelectedChanged(childFilter, false);
                            }
                        }

                        OnPropertyChanged("IsSelected");
                        OnIsSelectedChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Enforces a limit for group item attributes. It walks every value of the attribute that
        /// owns this attribute's parent value and counts the selected values in the first nested
        /// attribute of each. Once the count reaches 15, selection is refused: with 14 selected
        /// this value can become the 15th, and with 15 it cannot. The value being selected is not
        /// counted, since it is still unselected. Other show types are always allowed.
        /// </summary>
        bool CanSelected()
        {
            if (string.Compare(Attribute.AttributeShowTypeValue, "group_item", true) == 0)
            {
                var count = 0;
                var parentParentAttribute = (Attribute.Parent as AttributeValue).Attribute;
                for (int i = 0; i < parentParentAttribute.Values.Count; i++)
                {

                    for (int j = 0; j < parentParentAttribute.Values[i].Attributes[0].Values.Count; j++)
                    {
                        if (parentParentAttribute.Values[i].Attributes[0].Values[j].IsSelected)
                        {
                            count++;
                        }
                        if (count >= 15)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        public event EventHandler IsSelectedChanged;
        protected void OnIsSelectedChanged()
        {
            if (IsSelectedChanged != null)
            {
                IsSelectedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Depth-first collection of selected attributes at any depth below attrs, descending
        /// through every value whether or not that value is selected. Results accumulate in
        /// lstattrs.
        /// </summary>
        IList<AliCategoryAttribute> GetChildSelectedAttr(ProductAttributeCollection attrs, IList<AliCategoryAttribute> lstattrs)
        {
            if (attrs != null)
            {
                foreach (var attr in attrs)
                {
                    if (attr.IsSelected)
                    {
                        lstattrs.Add(attr);
                    }
                    if (attr.Values != null)
                    {
                        foreach (var val in attr.Values)
                        {
                            GetChildSelectedAttr(val.Attributes, lstattrs);
                        }
                    }
                }
            }
            return lstattrs;
        }
        /// <summary>
        /// Like the child search, but it only descends into selected values. A selected value is
        /// added after its own subtree, and selected attributes are added as they are met.
        /// </summary>
        IList<AttributeValue> GetLastSelectedAttrValue(ProductAttributeCollection attrs, IList<AttributeValue> vals, IList<AliCategoryAttribute> lstAttrs)
        {
            if (attrs != null)
            {
                foreach (var attr in attrs)
                {
                    if (attr.IsSelected)
                    {
                        lstAttrs.Add(attr);
                    }
                    if (attr.Values != null)
                    {
                        foreach (var val in attr.Values)
                        {
                            if (val.IsSelected)
                            {
                                GetLastSelectedAttrValue(val.Attributes, vals, lstAttrs);
                                vals.Add(val);
                            }
                        }
                    }
                }
                return vals;
            }
            else
            {
                return vals;
            }

        }

        /// <summary>
        /// Recursively sets IsSelected to p on every non-input attribute nested under the given
        /// values. Input attributes keep their state, but their values are still walked.
        /// </summary>
        void SetSblingAttribute(IList<AttributeValue> values, bool p)
        {
            if (values != null)
            {
                foreach (var val in values)
                {
                    if (val.Attributes != null)
                    {
                        foreach (var attr in val.Attributes)
                        {
                            if (string.Compare(attr.AttributeShowTypeValue, "input", true) != 0)
                            {
                                attr.IsSelected = p;
                            }
                            SetSblingAttribute(attr.Values, p);
                        }

                    }
                }
            }
        }

        ProductAttributeCollection attributes;
        /// <summary>
        /// Low-level flag change that skips the selection rules; the IsSelected setter uses it, and
        /// it is visible across the assembly. With raiseEvent false, value-change and SKU events
        /// are suppressed, but PropertyChanged is still raised.
        /// </summary>
        internal void SetIsSelected(bool isSelected, bool raiseEvent = true)
        {
            if (this.isSelected != isSelected)
            {
                this.isSelected = isSelected;
                if (isSelected == false)
                {
                    // Deselecting a value cascades to its direct non-input attributes, which are
                    // unselected through their own setters.
                    if (attributes != null)
                    {
                        foreach (var attr in attributes)
                        {
                            if (string.Compare(attr.AttributeShowTypeValue, "input", true) != 0)
                            {
                                attr.IsSelected = isSelected;
                            }
                        }
                    }
                }
                if (Attribute != null)
                {
                    if (!Attribute.SKU)
                    {
                        if (isSelected)
                        {
                            Attribute.SelectedValues.Add(this);
                            if (raiseEvent)
                            {
                                // Here value is the backing Value field, so the event carries this
                                // entry's current typed value.
                                Attribute.RaiseValueChanged(this, new ProductAttributeValueChangedEventArgs(Attribute, value, ValueSetMode.Add, this));
                            }
                        }
                        else
                        {
                            Attribute.SelectedValues.Remove(this);
                            if (raiseEvent)
                            {
                                Attribute.RaiseValueChanged(this, new ProductAttributeValueChangedEventArgs(Attribute, value, ValueSetMode.Remove, this));
                            }
                        }
                    }
                    else if (raiseEvent)
                    {
                        // SKU values never enter SelectedValues and report through the SKU event
                        // instead.
                        Attribute.RaiseSkuSelectedChanged(this, new SKUAttributeSelectedChangedEventArgs(Attribute, this, isSelected));
                    }
                }
                OnPropertyChanged("IsSelected");
            }
        }

        public ProductAttributeCollection Attributes
        {
            get
            {
                if (attributes == null)
                {
                    attributes = new ProductAttributeCollection(false);
                }
                return attributes;
            }
            set
            {
                attributes = value;
            }
        }

        public override string ToString()
        {
            // Identifies the value by its numeric Id, so 42 is shown as "42".
            return Id.ToString();
        }

        public int OrderNum { get; set; }
    }
}
