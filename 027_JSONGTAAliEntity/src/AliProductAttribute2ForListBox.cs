/*
 * Models a product attribute whose value is picked from a list, either by choosing one of its
 * Values or, when SupportEnumInput is true, by typing text that is matched against the value
 * names. The constructor first passes the values through AddEmptyValues so that an entry with Id 0
 * is present, then selects the first entry. SelectedItem and SelectEditText raise PropertyChanged
 * and OnAttributeChanged, and typed text is mapped back to a matching value where one exists.
 * SupportEnumInput decides which of the two is checked by Verify, GetErrors and the indexer. It
 * also decides which one OnRead writes into AliProductProperty records and which one OnBind
 * restores from them.
 */
using JSON.GTA.ValidateHandler;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 表示一个多值属性(其中不包含子属性)。
    /// </summary>
    public class AliProductAttribute2ForListBox : AliProductAttribute2WithChildren
     {
        private bool _supportEnumInput;
        /// <summary>
        /// Text typed by the user; it drives Verify, OnRead, OnBind and the error messages only
        /// while SupportEnumInput is true.
        /// </summary>
        private string _selectEditText;
        private AliProductAttributeValue2 _selectedItem;
        public AliProductAttribute2ForListBox(long id, AliNames2 names,
            AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible,
            List<AliProductAttributeValue2> values,bool supportenuminput)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, AddEmptyValues(values))
        {
            // AddEmptyValues guarantees that the list handed to the base holds at least one entry,
            // so index 0 exists. That entry is the Id 0 placeholder when it had to be inserted; if
            // an Id 0 value was already present elsewhere, the first entry is whatever came first
            // in the list.
            this.SelectedItem = this.Values[0];
            // The setter raises PropertyChanged only when the flag differs from its default of
            // false.
            this.SupportEnumInput = supportenuminput;
        }
        public bool SupportEnumInput
        {
            get { return this._supportEnumInput; }
            set
            {
                if (this._supportEnumInput != value)
                {
                    this._supportEnumInput = value;
                    this.OnPropertyChanged("SupportEnumInput");
                }
            }
        }

        public string SelectEditText
        {
            get { return this._selectEditText; }
            set
            {
                if (this._selectEditText != value)
                {
                    this._selectEditText = value;
                    this.OnPropertyChanged("SelectEditText");
                    // Compares the text with three forms of each value's name: Names.ToString(),
                    // NameEn and NameCn. The ?. operators make values with missing names simply
                    // not match.
                    if (this.Values.Contains(i => SelectEditText == i?.Names?.ToString() || SelectEditText == i?.Names?.NameEn?.ToString() || SelectEditText == i?.Names?.NameCn?.ToString()))
                    {
                        // On a match, the first matching value in list order is selected. This
                        // raises the SelectedItem notifications and OnAttributeChanged only if it
                        // is a different object.
                        this.SelectedItem = this.Values.FirstOrDefault(i => SelectEditText == i?.Names?.ToString() || SelectEditText == i?.Names?.NameEn?.ToString() || SelectEditText == i?.Names?.NameCn?.ToString());
                    }
                    else
                    {
                        // Unmatched text clears the selection. OnAttributeChanged is then called
                        // directly, because the SelectedItem setter stays silent when the
                        // selection was already null, so every unmatched edit still signals a
                        // change.
                        this.SelectedItem = null;
                        this.OnAttributeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置选中项。
        /// </summary>
        public AliProductAttributeValue2 SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                // The comparison is by reference, so assigning an equal but distinct value object
                // still counts as a change.
                if (!ReferenceEquals(this._selectedItem, value))
                {
                    this._selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");
                    this.OnAttributeChanged();
                }
            }
        }

        /// <summary>
        /// 向所有属性值列表中添加空值。
        /// </summary>
        /// <param name="values">所有属性值列表。</param>
        /// <returns>已添加空值的属性值列表。</returns>
        private static List<AliProductAttributeValue2> AddEmptyValues(List<AliProductAttributeValue2> values)
        {
            // A null list is replaced with an empty one, so the result always contains at least
            // the placeholder.
            if (values == null)
                values = new List<AliProductAttributeValue2>();
            // Only a value with Id 0 counts as the empty entry, and a list that already has one is
            // returned unchanged. Otherwise the caller's own list is changed in place: for
            // example, values with Ids 5 and 7 become a list with a new Id 0 value at the front,
            // followed by 5 and 7.
            if (values.FirstOrDefault((o) => o.Id == 0) == null)
                values.Insert(0, new AliProductAttributeValue2(0, null));
            return values;
        }

        #region AliProductAttribute2WithChildren 成员
       
        protected override bool Verify()
        {

            // In free-text mode, any non-blank text is valid, even text that matches no value.
            if (SupportEnumInput)
            {
                return !string.IsNullOrWhiteSpace(SelectEditText);
            }
            else
            {
                // In list mode, the Id 0 placeholder counts as no choice, so only a value with a
                // positive Id passes.
                return this.SelectedItem != null && this.SelectedItem.Id > 0;
            }

        }

        protected override IList<AliProductProperty> OnRead()
        {
            // Records come out in a fixed order: the attribute's own value record first, then
            // either the Other-text record or the records of the selected value's child
            // attributes, never both.
            List<AliProductProperty> _result = new List<AliProductProperty>();
            if (SupportEnumInput)
            {
                // Text that names a known value is written as that value's Id, exactly as list
                // mode would write it.
                if (this.Values.Contains(i => SelectEditText == i?.Names?.ToString() || SelectEditText == i?.Names?.NameEn?.ToString() || SelectEditText == i?.Names?.NameCn?.ToString()))
                {
                    var selectedItem = this.Values.FirstOrDefault(i => SelectEditText == i?.Names?.ToString() || SelectEditText == i?.Names?.NameEn?.ToString() || SelectEditText == i?.Names?.NameCn?.ToString());
                    _result.Add(new AliProductProperty(this.Id, selectedItem.Id) { Attribute = this, AttributeValue = selectedItem });
                    //需要补充输入框---
                    if (selectedItem.IsOther && !string.IsNullOrWhiteSpace(selectedItem.Other))
                    {
                        // An "other" value with non-blank Other text adds a second record carrying
                        // that text, and its child attributes are then not read.
                        _result.Add(new AliProductProperty(this.Id, selectedItem.Other) { Attribute = this });
                    }
                    else
                    {
                        if (selectedItem.ChildAttributes != null)
                        {
                            foreach (var child in selectedItem.ChildAttributes)
                            {
                                // Child attributes are read recursively, and their records are
                                // appended after this attribute's record.
                                _result.AddRange(child.Read());
                            }
                        }
                    }
                }
                else
                {
                    // Unmatched text is written as a free-text record with value Id -1, which
                    // OnBind recognizes when reading back. Text equal to the RSEntity.PleaseSelect
                    // resource produces no record at all.
                    if (SelectEditText != RSEntity.PleaseSelect)
                        _result.Add(new AliProductProperty(this.Id, -1, SelectEditText) { Attribute = this });
                }
            }
            else
            {
                // List mode reads SelectedItem directly, so it expects a non-null selection. With
                // the placeholder selected, the record carries value Id 0.
                _result.Add(new AliProductProperty(this.Id, this.SelectedItem.Id) { Attribute = this, AttributeValue = this.SelectedItem });
                if (SelectedItem.IsOther && !string.IsNullOrWhiteSpace(SelectedItem.Other))
                {
                    _result.Add(new AliProductProperty(this.Id, SelectedItem.Other) { Attribute = this });
                }
                else
                {
                    if (this.SelectedItem.ChildAttributes != null)
                    {
                        foreach (var child in this.SelectedItem.ChildAttributes)
                        {
                            _result.AddRange(child.Read());
                        }
                    }
                }
            }
            return _result;
        }

        protected override bool OnBind(IList<AliProductProperty> properties)
        {
            if (!SupportEnumInput)
            {
                // The winner is the first entry in Values order whose Id equals a positive
                // AttrValueId of any property, regardless of the order of the properties.
                AliProductAttributeValue2 item = this.Values.FirstOrDefault((v) =>
                            properties.Contains((p) => p.AttrValueId > 0 && p.AttrValueId == v.Id));
                if (item != null)
                {
                    this.SelectedItem = item;
                    if (this.SelectedItem.IsOther)
                    {
                        // For an "other" value, the custom text comes from the first property with
                        // no value Id and non-empty text, matching the second record that OnRead
                        // writes.
                        var pId = properties.FirstOrDefault(p => p.AttrValueId == null && !string.IsNullOrEmpty(p.AttrValue));
                        if (pId != null)
                        {
                            this.SelectedItem.Other = pId.AttrValue;
                        }
                    }
                    return true;
                }
                else
                {
                    // With no match, the selection resets to the first entry and failure is
                    // reported.
                    this.SelectedItem = this.Values[0];
                    return false;
                }
            }
            else
            {
                // A free-text record (AttrValueId null or -1, as OnRead writes it) takes
                // precedence over value Ids. For example, a property with AttrValueId -1 and
                // AttrValue "Red" sets SelectEditText to "Red", and the setter then selects a
                // value named Red if one exists.
                if (properties.Contains(u => u.AttrValueId == null || u.AttrValueId == -1))
                {
                    this.SelectEditText = properties.FirstOrDefault(u => u.AttrValueId == null || u.AttrValueId == -1)?.AttrValue;
                    return true;
                }
                else
                {
                    var item = this.Values.FirstOrDefault((v) => properties.Contains((p) => p.AttrValueId > 0 && p.AttrValueId == v.Id));
                    if (item != null)
                    {
                        // The name is fed through the SelectEditText setter, which maps it back to
                        // the first value rendering that same name.
                        this.SelectEditText = item.Names.ToString();
                        return true;
                    }
                    else
                    {
                        // Through the setter, this also clears SelectedItem, unless some value's
                        // name renders as an empty string.
                        this.SelectEditText = string.Empty;
                        return false;
                    }
                }
            }
          
        }

        protected override string[] GetErrors()
        {
            if (SupportEnumInput)
            {
                // Only the text check applies in free-text mode; the selected value's own Error is
                // not included.
                return new string[] { this["SelectEditText"] };
            }
            else
            {
                // List mode reports the attribute-level message plus the selected value's own
                // Error, with an empty string used when nothing is selected.
                return new string[] { this["SelectedItem"], this.SelectedItem == null ? string.Empty : this.SelectedItem.Error };
            }
        }

        #endregion

        #region System.ComponentModel.IDataErrorInfo 成员

        /// <summary>
        /// Only the SelectedItem and SelectEditText column names are checked. Any other name, or a
        /// valid state, yields an empty string.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                var handler = new ValidateHandler.ValidateHandler();
                Validate.ValidateResult validateResult = null;
                if (columnName == "SelectedItem")
                {
                    // The placeholder with Id 0 counts as empty, and attributes that are not
                    // required never get a message here.
                    if ((this.SelectedItem == null || this.SelectedItem.Id == 0) && this.Required)
                    {
                        // When Id equals 2, the not-null message is returned with a fixed suffix
                        // asking the user to choose a brand they have permission for, and the
                        // validation handler is skipped.
                        if (Id == 2)
                        {
                            return string.Format(RSEntity.ProductAttributeNotNull
                                , DisplayName) + "，请选择您已拥有权限的品牌进行填写";
                        }
                        // Other required attributes get their message from ValidateHandler, using
                        // the TaoBao shop type and the ProductAttribute2 rule. The selected Id is
                        // passed, or null when nothing is selected.
                        validateResult = handler.Validate(API.Contract.ShopType.TaoBao, Validate.PropertyType.ProductAttribute2, this.SelectedItem?.Id);
                    }
                }
                else
                    if (columnName == "SelectEditText")
                {
                    if (string.IsNullOrWhiteSpace(this.SelectEditText) && this.Required)
                    {
                        if (Id == 2)
                        {
                            return string.Format(RSEntity.ProductAttributeNotNull
                                , DisplayName) + "，请选择您已拥有权限的品牌进行填写";
                        }
                        // Free-text mode uses only the resource message and never calls the
                        // validation handler.
                        return string.Format(RSEntity.ProductAttributeNotNull, DisplayName);
                    }
                }

                if (validateResult != null && !validateResult.IsMatch)
                {
                    // The handler's message is a format string, filled in with the attribute's
                    // DisplayName.
                    return string.Format(validateResult.ErrorMessage, this.DisplayName);

                }
                return string.Empty;
            }
        }


        public override AliProductAttribute2 Clone()
        {
            // Each value is cloned into a new list that already holds the Id 0 entry, so no second
            // placeholder is added. Selection and typed text are not copied: the clone starts with
            // its first value selected and SelectEditText null.
            return new AliProductAttribute2ForListBox(Id, Names, this.AttributeShowTypeValue, this.InputType,
                this.KeyAttribute, this.Required, this.Visible, this.Values.Select(val => val.Clone()).ToList(), this.SupportEnumInput);
        }

        #endregion
    }
}
