/*
 * Models a multi-select attribute whose choices come from a fixed list of values. The ticked
 * values live in SelectedItems, and each change raises a property notification and then an
 * attribute-level change. Verify tells whether anything is ticked, OnRead turns the selection into
 * product properties, and OnBind restores the selection from them. A selected value flagged as
 * 'other' carries free text, which is written as an extra property and read back into that value.
 * The indexer reports an error only for a required attribute with nothing ticked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品属性(复选框，多选，无单位)
    /// </summary>
    public class AliProductAttribute2ForCheckBox : AliProductAttribute2WithChildren
    {
        #region .ctor

        /// <summary>
        /// Runs values through AddEmptyValues before the base constructor sees them, so the base
        /// never receives a null list.
        /// </summary>
        public AliProductAttribute2ForCheckBox(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible,
            List<AliProductAttributeValue2> values)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, AddEmptyValues(values))
        {
        }
        #endregion

        //添加一个空值
        private static List<AliProductAttributeValue2> AddEmptyValues(List<AliProductAttributeValue2> values)
        {
            if (values == null)
            {
                values = new List<AliProductAttributeValue2>();
                if (values.FirstOrDefault(o => o.Id == 0) == null)
                {
                    values.Insert(0, new AliProductAttributeValue2(0, null));
                }
            }
            return values;
        }
        #region 属性
        private AliProductAttributeValue2[] _selectedItems;
        /// <summary>
        /// 标题钩值（SKU属性除外）
        /// </summary>
        public AliProductAttributeValue2[] SelectedItems
        {
            get { return this._selectedItems; }
            set
            {
                // Comparison is by array reference: assigning a new array with the same items
                // still raises notifications, while changing an element in place raises none.
                if (this._selectedItems != value)
                {
                    this._selectedItems = value;
                    this.OnSelectedItemsChanged();
                }
            }
        }

        /// <summary>
        /// 钩值更改事件
        /// </summary>
        protected virtual void OnSelectedItemsChanged()
        {
            // The property notification comes first and the attribute-level change second; a
            // subclass that overrides this and calls base first, as the group item does, reacts
            // after both.
            this.OnPropertyChanged("SelectedItems");
            this.OnAttributeChanged();
        }
        #endregion

        protected override bool Verify()
        {
            // Null and empty arrays both count as unanswered.
            return this.SelectedItems != null && this.SelectedItems.Length != 0;
        }

        protected override System.Collections.Generic.IList<AliProductProperty> OnRead()
        {
            var properties = new List<AliProductProperty>();
            // Each selected value yields one property keyed by attribute Id and value Id. Example:
            // ticking value 5 and an 'other' value 9 with text 'silk' yields three properties:
            // (Id, 5), (Id, 9) and (Id, 'silk').
            foreach (var value in this.SelectedItems)
            {
                properties.Add(new AliProductProperty(this.Id, value.Id) { Attribute = this, AttributeValue = value });
                // The free-text property is skipped when the text is blank or the instance is an
                // AliProductAttribute2ForSku.
                if (value.IsOther && !string.IsNullOrWhiteSpace(value.Other) && !(this is AliProductAttribute2ForSku))
                {
                    properties.Add(new AliProductProperty(this.Id, value.Other) { Attribute = this });
                }
            }
            return properties;
        }

        protected override bool OnBind(System.Collections.Generic.IList<AliProductProperty> properties)
        {
            // Only properties with a positive value Id select items; a property without one but
            // with text is taken as the 'other' text, and if several appear the last one wins.
            var selectedItems = new List<AliProductAttributeValue2>();
            AliProductAttributeValue2 otherItem = null;
            var other = string.Empty;

            foreach (var v in properties)
            {
                if (v.AttrValueId > 0)
                {
                    // Each entry in Values with the same Id is added, so a value Id absent from
                    // Values is dropped without notice.
                    foreach (var item in this.Values)
                    {
                        if (item.Id == v.AttrValueId)
                        {
                            selectedItems.Add(item);
                            if (item.IsOther)
                            {
                                otherItem = item;
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(v.AttrValue))
                {
                    other = v.AttrValue;
                }
            }

            // The text goes to the last matched 'other' value; with no such value the text is
            // discarded.
            if (otherItem != null)
            {
                otherItem.Other = other;
            }
            if (selectedItems.Count > 0)
            {
                this.SelectedItems = selectedItems.ToArray();
                return true;
            }
            // With no match the selection is cleared and false is returned, so earlier ticks do
            // not survive a bind.
            this.SelectedItems = null;
            return false;
        }

        protected override string[] GetErrors()
        {
            return new[] { this["SelectedItems"] };
        }

        /// <summary>
        /// 验证错误消息。
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                var validateHandler = new JSON.GTA.ValidateHandler.ValidateHandler();
                JSON.GTA.Validate.ValidateResult matchResult = null;
                // Only the SelectedItems column is checked, and only when nothing is ticked and
                // the attribute is required, so the count passed to the Required rule is 0. The
                // message template gets '系统属性-' plus DisplayName as its argument.
                if (columnName == "SelectedItems")
                {
                    if (this.SelectedItems == null || this.SelectedItems.Length == 0)
                    {
                        if (this.Required)
                        {
                            matchResult = validateHandler.Validate(JSON.GTA.API.Contract.ShopType.TaoBao, JSON.GTA.Validate.PropertyType.Required, (this.SelectedItems == null) ? 0 : this.SelectedItems.Length);
                        }
                    }
                }
                if (matchResult != null && !matchResult.IsMatch)
                {
                    return string.Format(matchResult.ErrorMessage, "系统属性-" + this.DisplayName);
                }
                return string.Empty;

            }
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override AliProductAttribute2 Clone()
        {
            // Values are cloned one by one so the copy holds its own 'other' text; the copy starts
            // with no selection.
            return new AliProductAttribute2ForCheckBox(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible, this.Values.Select(v => v.Clone()).ToList());
        }
    }
}
