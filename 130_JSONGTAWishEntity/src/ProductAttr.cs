/*
 * Models product listing attributes as editable objects that convert to and from WishAttribute
 * records. ProductAttr holds the name, the candidate values in Children and the ValueChanged
 * event, and ProductAttrName adds a UsageType and a default export; three concrete classes handle
 * free text, multi-selection and single-selection. SetProperties loads the record whose
 * AttributeName equals Name into the edited value, and GetProperties turns that value back into
 * records, so both directions pair on Name. Each value setter calls OnPropertyChanged and then
 * raises ValueChanged with the attribute itself as OriginalSource, and the selection classes
 * report "请选择项" through IDataErrorInfo when a required choice is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// Carries the attribute whose value changed, so one handler shared by many attributes can tell
    /// which one fired.
    /// </summary>
    public class ProductAttrChangedEventArgs : EventArgs
    {
        public ProductAttr OriginalSource { get; private set; }

        public ProductAttrChangedEventArgs(ProductAttr originalSource)
        {
            OriginalSource = originalSource; 
        }
    }
    /// <summary>
    /// 商品属性
    /// </summary>
    public abstract class ProductAttr : NotifyPropertyBase
    {


        /// <summary>
        /// Raised by the concrete classes after a value setter has stored a different value and
        /// called OnPropertyChanged; assigning an equal value raises nothing.
        /// </summary>
        public event EventHandler<ProductAttrChangedEventArgs> ValueChanged;

        protected void OnValueChanged(ProductAttrChangedEventArgs e)
        {
            // The null check skips raising when no handler is subscribed.
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// 商品属性输入类型
        /// </summary>
        public abstract AttributeInputType InputType { get; }

        private String[] _children;

        /// <summary>
        /// 属性列表
        /// </summary>
        public String[] Children
        {
            get { return _children; }
            set
            {
                // The comparison is by reference, so assigning a different array holding the same
                // strings still notifies; the selection classes look incoming values up in this
                // array.
                if (_children != value)
                {
                    _children = value;
                    this.OnPropertyChanged(nameof(Children));
                }
            }
        }
        /// <summary>
        /// 商品属性名
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// 获得属性的值
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<WishAttribute> GetProperties();

        /// <summary>
        /// 设置输入的默认值
        /// </summary>
        /// <param name="properties"></param>
        public abstract void SetProperties(IEnumerable<WishAttribute> properties);

        /// <summary>
        /// 捕获映射信息
        /// </summary>
        public CaptureMappingSingle CaptureMappingInfo { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">商品属性名</param>
        public ProductAttr(String name)
        {
            // Rejects null, empty and whitespace-only names, since every attribute is matched to
            // its record by Name.
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("商品属性名称不能为空");
            }
            this.Name = name;
        }
    }
    /// <summary>
    /// 标记必填项的属性类
    /// </summary>
    public abstract class ProductAttrName : ProductAttr
    {
        /// <summary>
        /// 必填
        /// </summary>
        public UsageType Required { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="required"></param>
        public ProductAttrName(String name, UsageType required) : base(name)
        {
            this.Required = required;
        }
        /// <summary>
        /// Default export for an attribute without a value: a REQUIRED attribute yields one record
        /// carrying only AttributeName, with AttributeValues left null, so the requirement still
        /// appears in the output; any other UsageType yields an empty array.
        /// </summary>
        public override IEnumerable<WishAttribute> GetProperties()
        {
            if (this.Required == UsageType.REQUIRED)
            {
                return new[]{new WishAttribute()
                {
                    AttributeName = Name
                }
                };
            }
            else
            {
                return new WishAttribute[] { };
            }
        }
    }
    /// <summary>
    /// Wish属性输入框
    /// </summary>
    public class ProductAttrNameForInput : ProductAttrName,IDataErrorInfo
    {
        public ProductAttrNameForInput(String name, UsageType required, DataType attrType,DataTypeFormat dataFormat) : base(name, required)
        {
            this.AttributeType = attrType;
            this.DataFormat = dataFormat;
        }

        /// <summary>
        /// 属性值类型
        /// </summary>
        public DataType AttributeType { get; private set; }

        /// <summary>
        /// 数据值的格式
        /// </summary>
        public DataTypeFormat DataFormat { get; private set; }

        /// <summary>
        /// Holds the trimmed text, or null.
        /// </summary>
        private string _value;
        /// <summary>
        /// 属性值
        /// </summary>
        public virtual String Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    // Trimming before storing means "  10 " is kept and exported as "10"; null
                    // stays null.
                    _value = value?.Trim();
                    this.OnPropertyChanged(nameof(Value));
                    // ValueChanged comes after PropertyChanged, so its handlers already read the
                    // new Value.
                    this.OnValueChanged(new ProductAttrChangedEventArgs(this));
                }
            }
        }

        public override AttributeInputType InputType => AttributeInputType.FREE_TEXT;
        /// <summary>
        /// 错误数量
        /// 这个是对实体类的统计型校验的汇总显示
        /// </summary>
        public String Error
        {
            // Built by ErrorDataInfoExt.GetError from this object; the indexer below returns an
            // empty string for every column.
            get { return ErrorDataInfoExt.GetError((IDataErrorInfo)this); }
        }

        public string this[string columnName] => string.Empty;

        /// <summary>
        /// A non-empty Value becomes one record holding that single value; a non-empty error text
        /// is prefixed with Name with no separator, otherwise Error is null. A null or empty Value
        /// falls back to the base export.
        /// </summary>
        public override IEnumerable<WishAttribute> GetProperties()
        {
            if (!string.IsNullOrEmpty(this.Value))
            {
                return new[] {new WishAttribute
                {
                    AttributeName=Name,
                    AttributeValues=new [] { Value },
                    Error=string.IsNullOrEmpty(this.Error)?null: this.Name + this.Error
                } };
            }
            else
            {
                return base.GetProperties();
            }
        }

        public override void SetProperties(IEnumerable<WishAttribute> properties)
        {
            // Clearing first means that when no record matches, or the matching record has no
            // non-empty first value, the attribute ends up empty instead of keeping its earlier
            // text; the clear itself raises both events if a value was set.
            this.Value = null;
            // Only the first record with this exact Name is used, and only its first value: values
            // {"", "5"} leave Value null because the first one is empty.
            var wishAttr = properties.FirstOrDefault(p => p.AttributeName == this.Name);
            if (wishAttr != null)
            {
                var value = wishAttr.AttributeValues?.FirstOrDefault();
                if (!String.IsNullOrEmpty(value))
                {
                    this.Value = value;
                }
            }
        }
    }
    /// <summary>
    /// wish多选属性选择列表
    /// </summary>
    public class ProductAttrNameForMultiSelection : ProductAttrName,IDataErrorInfo
    {
        public ProductAttrNameForMultiSelection(String name, UsageType required) : base(name, required)
        {
        }

        public override AttributeInputType InputType => AttributeInputType.MULTI_SELECTION;

        /// <summary>
        /// Non-generic so any bound list can be assigned; GetProperties casts each item to string,
        /// so it must hold strings only.
        /// </summary>
        private System.Collections.IEnumerable _selectedItems;

        /// <summary>
        /// 多选项
        /// </summary>
        public System.Collections.IEnumerable SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                // Reference comparison: a new list with the same items still counts as a change
                // and raises both events.
                if (_selectedItems != value)
                {
                    _selectedItems = value;
                    this.OnPropertyChanged(nameof(SelectedItems));
                    this.OnValueChanged(new ProductAttrChangedEventArgs(this));
                }
            }
        }


        private System.Collections.ObjectModel.ReadOnlyCollection<CaptureAttrValueMapping> _valuesMapping;
        /// <summary>
        /// 属性值的映射关系
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<CaptureAttrValueMapping> ValuesMapping
        {
            get { return _valuesMapping; }
            set
            {
                if (_valuesMapping != value)
                {
                    _valuesMapping = value;
                    this.OnPropertyChanged(nameof(ValuesMapping));
                    // Runs only when IsEmptyAndGreaterThanZero returns true for the new mappings;
                    // otherwise the current selection is left as it is.
                    if (value.IsEmptyAndGreaterThanZero())
                    {
                        List<string> valueList = new List<string>();
                        // For each mapping with a target value name, the equal string is taken
                        // from Children, so Children must be assigned before ValuesMapping or the
                        // lookup has no array to search.
                        foreach (var item in value)
                        {
                            if (!item.TargeAttrValueName.IsEmpty())
                            {
                                var selectedValue = this.Children.FirstOrDefault(s => s == item.TargeAttrValueName);
                                valueList.Add(selectedValue);
                            }
                        }
                        // The built list replaces any earlier selection and raises the change
                        // events through the SelectedItems setter.
                        this.SelectedItems = valueList;
                    }
                }
            }
        }
        /// <summary>
        /// With a selection, exports one record whose values are the selected strings in order and
        /// whose Error is Name plus the error text when that text is non-empty. A null selection
        /// falls back to the base export, so a required attribute still yields a name-only record,
        /// while an assigned empty list exports a record with no values.
        /// </summary>
        public override IEnumerable<WishAttribute> GetProperties()
        {
            if (SelectedItems != null)
            {
                List<WishAttribute> list = new List<WishAttribute>();
                var val = new WishAttribute
                {
                    AttributeName = this.Name,
                    AttributeValues = (from a in this.SelectedItems.Cast<string>() select a).ToArray(),
                     Error=string.IsNullOrEmpty(this.Error)?null: this.Name + this.Error
                };
                list.Add(val);
                if (list.Count > 0)
                {
                    return list;
                }
            }
            return base.GetProperties();
        }

        /// <summary>
        /// Keeps only incoming values that are non-blank and present in Children, in incoming
        /// order: Children {"Red","Blue"} and values {"Blue"," ","Green"} select {"Blue"}. No
        /// matching record or an empty result sets SelectedItems to null, which the indexer reports
        /// as missing when required.
        /// </summary>
        public override void SetProperties(IEnumerable<WishAttribute> properties)
        {
            List<String> selectedList = new List<string>();
            var wishAttr = properties.FirstOrDefault(p => p.AttributeName == this.Name);
            if (wishAttr != null)
            {
                if (wishAttr.AttributeValues.IsEmptyAndGreaterThanZero())
                    foreach (var value in wishAttr.AttributeValues)
                    {
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            var child = base.Children.FirstOrDefault(o => o == value);
                            if (child != null)
                                selectedList.Add(child);
                        }
                    }
                if (selectedList.Count > 0)
                {
                    SelectedItems = selectedList;
                }
                else
                {
                    SelectedItems = null;
                }
            }
            else
            {
                SelectedItems = null;
            }
        }
        public string this[string columnName]
        {
            get
            {
                // Only the SelectedItems column is validated: a null selection on a REQUIRED
                // attribute gives the message, and every other case gives an empty string.
                if (columnName == "SelectedItems" && this.SelectedItems == null && this.Required == UsageType.REQUIRED)
                {
                    return "请选择项";
                }
                return string.Empty;
            }
        }

        public String Error
        {
            // Combined by ErrorDataInfoExt.GetError; GetProperties appends it to Name when it is
            // non-empty.
            get { return ErrorDataInfoExt.GetError((IDataErrorInfo)this); }
        }
    }
    /// <summary>
    /// wish单选属性
    /// </summary>
    public class ProductAttrNameForSingleSelection : ProductAttrName,IDataErrorInfo
    {
        /// <summary>
        /// Null means nothing is selected, which is what the required check tests.
        /// </summary>
        private String _selectedItem;
        public ProductAttrNameForSingleSelection(string name, UsageType required) : base(name, required)
        {
        }

        public override AttributeInputType InputType => AttributeInputType.SINGLE_SELECTION; 
        /// <summary>
        /// 属性列表选择项值
        /// </summary>
        public String SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    this.OnPropertyChanged(nameof(SelectedItem));
                    this.OnValueChanged(new ProductAttrChangedEventArgs(this));
                }
            }
        }


        /// <summary>
        /// Returns the SelectedItem column message directly, so it is non-empty exactly when a
        /// required attribute has no selection.
        /// </summary>
        public string Error => this[nameof(SelectedItem)];

        public string this[string columnName]
        {
            get
            {
                if (columnName == "SelectedItem" && this.SelectedItem == null && this.Required == UsageType.REQUIRED)
                {
                    return "请选择项";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the other two classes this does not fall back to the base export: no selection
        /// gives an empty list even for a required attribute, and the exported record never carries
        /// an Error.
        /// </summary>
        public override IEnumerable<WishAttribute> GetProperties()
        {
            var list = new List<WishAttribute>();
            if (this.SelectedItem != null)
            {
                var val = new WishAttribute()
                {
                    AttributeName = this.Name,
                };
                val.AttributeValues = new[] { SelectedItem };
                list.Add(val);
            }
            return list;
        }

        /// <summary>
        /// Same filtering as the multi-selection case, but only the first surviving value is kept:
        /// Children {"S","M"} and values {"XL","M","S"} select "M". A missing record or null
        /// AttributeValues clears the selection.
        /// </summary>
        public override void SetProperties(IEnumerable<WishAttribute> properties)
        {
            List<String> selectedList = new List<string>();

            var wishAttr = properties.FirstOrDefault(p => p.AttributeName == this.Name);
            if (wishAttr != null && wishAttr.AttributeValues != null)
            {
                if (wishAttr.AttributeValues.IsEmptyAndGreaterThanZero())
                    foreach (var value in wishAttr.AttributeValues)
                    {
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            var child = base.Children.FirstOrDefault(o => o == value);
                            if (child != null)
                                selectedList.Add(child);
                        }
                    }
                if (selectedList.Count>0)
                {
                    SelectedItem = selectedList.FirstOrDefault();
                }
                else
                {
                    SelectedItem = null;
                }
            }
            else
            {
                SelectedItem = null;
            }
        }
    }
}
