/*
 * Models one category attribute of a product listing: its localized names, flags, units, allowed
 * values and the value the user has entered or picked. The object hangs under a parent that is
 * either a category or an attribute value, and ParentType says which. Setting Value updates
 * IsSelected and raises AttributeValueChanged, and a change in selection raises
 * ProductAttributeSelectedChanged, which carries the preceding attribute found through the parent.
 * When the show type is "interval", an IntervalValue becomes the value, and Required and InputType
 * are copied into it whenever they change.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using JSON.GTA.Verification;

#endregion Using Directives

namespace JSON.GTA.Ali.Entity {
    /// <summary>
    /// AliCategoryAttribute 属性类
    /// </summary>
    public class AliCategoryAttribute : VerifyObject<AliCategoryAttribute>, ISelectable, INotifyPropertyChanged {

        /// <summary>
        /// Created once and exposed only through a getter, so callers change its items but never
        /// replace the collection.
        /// </summary>
        private ObservableCollection<AliProduct.ProductSku.SkuProperty> skuProperties = new ObservableCollection<AliProduct.ProductSku.SkuProperty>();

        #region Initialize

        /// <summary>
        /// Parent and parentType must agree, because ParentId and GetPreAttribute cast Parent
        /// according to ParentType.
        /// </summary>
        public AliCategoryAttribute(object parent, ParentType parentType) {
            this.Parent = parent;
            this.ParentType = parentType;
        }

        #endregion Initialize

        #region Parent属性

        public long Id { set; get; }

        public long ParentId {
            get {
                // For a Category parent this is the category's ID; for any other ParentType it
                // reads the Id of the parent AttributeValue.
                return ParentType == JSON.GTA.Ali.Entity.ParentType.Category ? (Parent as AliProductCategory).ID : (Parent as AttributeValue).Id;
            }
        }

        public object Parent { get; set; }

        #endregion Parent属性

        #region Name

        /// <summary>
        /// Created on first read of Names; CurrentName and EnName read this field directly rather
        /// than through the property.
        /// </summary>
        Dictionary<string, string> names = null;
        public Dictionary<string, string> Names {
            get {
                if (this.names == null) {
                    this.names = new Dictionary<string, string>();
                }

                return this.names;
            }
            set {
                this.names = value;
            }
        }

        public string CurrentName {
            get {
                // Required takes precedence over KeyAttribute, so only one marker is added: a
                // required "Size" shows as "Size*" even if it is also a key attribute, a key-only
                // one as "Size!".
                var name = LanguageCultureConvert.GetTheLanguage(this.names, AppContext.Culture);
                if (this.Required) {
                    name += "*";
                    return name;
                } else if (this.KeyAttribute) {
                    name += "!";
                    return name;
                }
                return name;
            }
        }

        public string EnName {
            get {
                return LanguageCultureConvert.GetTheLanguage(this.names, "En");
            }
        }

        #endregion Name

        #region Attribute

        public bool SKU {
            get;
            set;
        }

        /// <summary>
        /// 属性的spec值
        /// </summary>
        public int Spec { set; get; }

        /// <summary>
        /// 是否是用户定义属性
        /// </summary>
        public bool Visible { set; get; }

        /// <summary>
        /// 可自定义属性名称
        /// </summary>
        public bool CustomizedName { set; get; }

        /// <summary>
        /// 可自定义属性图片
        /// </summary>
        public bool CustomizedPic { set; get; }

        /// <summary>
        /// 关键属性
        /// </summary>
        public bool KeyAttribute { get; set; }

        /// <summary>
        /// Kept in step with an IntervalValue held in Value, so the interval's own required flag
        /// matches this one.
        /// </summary>
        private bool required = false;
        /// <summary>
        /// 是否必要属性
        /// </summary>
        public bool Required {
            get { return this.required; }
            // The field is stored first so that later reads of Required, including a new
            // IntervalValue built in AttributeShowTypeValue, see the new flag.
            set {
                this.required = value;
                //值为区间相关属性
                if (Value is IntervalValue) {
                    (this.Value as IntervalValue).Required = value;
                }
            }
        }

        string attributeShowTypeValue;
        /// <summary>
        /// 获取属性值显示类型。可为view_type = 空或list_sel(下拉) or interval(区间)
        /// </summary>
        public string AttributeShowTypeValue {
            get { return attributeShowTypeValue; }
            set {
                attributeShowTypeValue = value;
                // The comparison ignores case, so "Interval" and "INTERVAL" also switch the value
                // to an interval.
                if (string.Compare(this.attributeShowTypeValue, "interval", true) == 0) {
                    var interValue = new IntervalValue(this.Required, this.InputType);
                    interValue.ValueChanged += new EventHandler<ValueChangeEventArgs>(innerVal_ValueChanged);
                    // Assigns the field rather than Value, so installing the interval neither
                    // changes IsSelected nor raises AttributeValueChanged. Required and InputType
                    // set before this point are passed to the constructor; those set afterwards
                    // reach the interval through their own setters.
                    this.value = interValue;
                }
            }
        }

        /// <summary>
        /// Passes the interval's new value through the Value setter, so selection state and
        /// AttributeValueChanged follow changes made inside the interval.
        /// </summary>
        void innerVal_ValueChanged(object sender, ValueChangeEventArgs e) {
            this.Value = e.NewValue;
        }

        IList<AliPropertyUnit> units;
        /// <summary>
        /// 数字类型需要写清楚单位,属性的单位,从arm数据库得到，是一个array,如果数组为空，代表该属性的value类型不是数字类型,不需要提供对单位的设置
        /// </summary>
        public IList<AliPropertyUnit> Units {
            get {
                if (this.units == null) {
                    this.units = new List<AliPropertyUnit>();
                }
                return this.units;
            }
            set { this.units = value; }
        }

        /// <summary>
        /// 属性值
        /// </summary>
        private object value;

        /// <summary>
        /// Validation applies only when the rules' conditions hold: a value is demanded only when
        /// Required is true, and the numeric pattern is checked only when InputType is "NUMBER",
        /// for example "-3.5" passes and "3." fails. The first pattern limits characters to code
        /// points up to U+00FF.
        /// </summary>
        [RegularExpression("[\0-ÿ]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "HasChinese")]
        [StringLength(70, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "PropLength")]
        [RequiredIf("Required", true, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "Required")]
        [ValidateIf("InputType", "NUMBER", typeof(RegularExpressionAttribute), new object[] { "^(-?\\d+)(\\.\\d+)?$" }, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "AttrInputNumberError")]
        public object Value {
            get {
                return this.value;
            }
            set {
                this.value = value;
                // Removing the handler before adding it keeps a single subscription when the same
                // IntervalValue is assigned more than once.
                if (this.value is IntervalValue) {
                    (this.value as IntervalValue).ValueChanged -= innerVal_ValueChanged;
                    (this.value as IntervalValue).ValueChanged += innerVal_ValueChanged;
                }
                // A null value or one whose text is empty counts as unselected; "" gives false and
                // "5" gives true.
                this.IsSelected = value != null && !string.IsNullOrEmpty(this.value.ToString());
                // The mode follows the selection just computed: Normal for a non-empty value and
                // Remove for a null or empty one.
                this.RaiseValueChanged(this, new ProductAttributeValueChangedEventArgs(this, value, this.IsSelected ? ValueSetMode.Normal : ValueSetMode.Remove, null));
            }
        }

        /// <summary>
        /// 公共属性（输入属性以外的属性）值
        /// </summary>
        public IList<AttributeValue> Values {
            get;
            set;
        }

        /// <summary>
        /// 发布属性（前7个属性+颜色+尺码）（多值型属性）值
        /// </summary>
        IList<AttributeValue> selectedValues;
        public IList<AttributeValue> SelectedValues {
            get {
                if (this.selectedValues == null) {
                    this.selectedValues = new List<AttributeValue>();
                }
                return this.selectedValues;
            }
            set { this.selectedValues = value; }
        }

        /// <summary>
        /// 销售属性、自定义属性（单值型属性）值
        /// </summary>
        long? selectedValue;

        /// <summary>
        /// Checked only when Required is true. Setting it raises PropertyChanged, but it does not
        /// change IsSelected.
        /// </summary>
        [RequiredIf("Required", true, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "Required")]
        public long? SelectedValue {
            get {
                return this.selectedValue;
            }
            set {
                this.selectedValue = value;
                this.OnPropertyChanged("SelectedValue");
            }
        }

        public ObservableCollection<AliProduct.ProductSku.SkuProperty> SkuProperties {
            get { return skuProperties; }
        }
      
        #endregion Attribute

        #region Select


        public ParentType ParentType { get; set; }

        /// <summary>
        /// 选择
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Behaviour depends on selectedValues. Without selected values, a change raises
        /// ProductAttributeSelectedChanged and IsSelectedChanged fires on every set. With selected
        /// values, the setter acts only while unselected, so once true it stays true and
        /// IsSelectedChanged is not raised.
        /// </summary>
        public bool IsSelected {
            get {
                return this.isSelected;
            }
            set {
                // Uses the backing field, so a list that was never read or assigned counts as
                // empty.
                if (this.selectedValues == null || this.selectedValues.Count <= 0) {
                    if (isSelected != value) {
                        this.isSelected = value;
                        this.RaiseProductAttributeSelectedChanged(this, value);
                    }
                    this.OnIsSelectedChanged();
                }
                else {
                    if (!this.isSelected) {
                        this.isSelected = value;
                        this.RaiseProductAttributeSelectedChanged(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// 属性被选中体事件
        /// </summary>
        public event EventHandler IsSelectedChanged;
        protected void OnIsSelectedChanged() {
            if (this.IsSelectedChanged != null) {
                this.IsSelectedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The event arguments carry the attribute's preceding attribute, so listeners see which
        /// parent attribute the selection belongs to.
        /// </summary>
        public void RaiseProductAttributeSelectedChanged(AliCategoryAttribute attr, bool value, bool del = false) {
            if (this.ProductAttributeSelectedChanged != null) {
                this.ProductAttributeSelectedChanged(attr, new ProductAttributeSelectedChangedEventArgs(attr.GetPreAttribute(), attr, value, del));
            }
        }

        /// <summary>
        /// Changes the flag without raising the selection events, and raises only PropertyChanged,
        /// which the IsSelected setter never raises.
        /// </summary>
        internal void SetIsSelected(bool isSelected) {
            this.isSelected = isSelected;
            this.OnPropertyChanged("IsSelected");
        }

        /// <summary>
        /// 销售属性对象被选中事件
        /// </summary>
        public event EventHandler<SKUAttributeSelectedChangedEventArgs> SKUAttributeSelectedChanged;
        /// <summary>
        /// Forwards the given sender and arguments unchanged to subscribers.
        /// </summary>
        internal void RaiseSkuSelectedChanged(object sender, SKUAttributeSelectedChangedEventArgs eventArgs) {
            if (this.SKUAttributeSelectedChanged != null) {
                this.SKUAttributeSelectedChanged(sender, eventArgs);
            }
        }


        #endregion Select

        #region GetParentAttribute
        /// <summary>
        /// 获取属性的前置属性
        /// </summary>
        /// <returns></returns>
        public AliCategoryAttribute GetPreAttribute() {
            // Only an attribute nested under a value has a preceding attribute, the one that owns
            // that value; a top-level attribute under a category yields null.
            if (this.ParentType == JSON.GTA.Ali.Entity.ParentType.Value) {
                return (this.Parent as AttributeValue).Attribute;
            }
            return null;
        }

        #endregion GetParentAttribute

        #region Event
        /// <summary>
        /// 发布属性被选择事件
        /// </summary>
        internal event EventHandler<ProductAttributeSelectedChangedEventArgs> ProductAttributeSelectedChanged;

        /// <summary>
        /// 属性值更改
        /// </summary>
        internal event EventHandler<ProductAttributeValueChangedEventArgs> AttributeValueChanged;
        /// <summary>
        /// Subscribers receive the sender passed in, which the Value setter sets to this attribute.
        /// </summary>
        internal void RaiseValueChanged(object sender, ProductAttributeValueChangedEventArgs eventArgs) {
            if (this.AttributeValueChanged != null) {
                this.AttributeValueChanged(sender, eventArgs);
            }
        }

        #endregion Event

        public int OrderNum { get; set; }

        #region 属性输入类型字段

        string inputType;
        /// <summary>
        /// Stores the field before forwarding, and passes the same type to an IntervalValue so its
        /// numeric checks match the outer attribute.
        /// </summary>
        public string InputType {
            get {
                return inputType;
            }
            set {
                inputType = value;
                if (this.Value is IntervalValue) {
                    (this.Value as IntervalValue).InputType = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Sku类型属性样式
        /// native类型属性定义——属性关联部分调系统接口返回的数据无法满足以下需求：属性下拉选项无图片、无分类属性标记
        /// 故而约定这部分属性走业务系统属性关联部分处理，通过接口返回的sku_style不为空，且不一定为sku类型的属性应用native类型属性字段界面展示方式。
        ///     “color_family”:颜色分类属性，有分隔符显示为sku类型属性，无分隔符native类型属性
        ///     “pictures”:图集，需要重写属性展示界面
        ///     “material”，不需要重写界面
        ///     “pattern”：undefined值过滤，不需要该属性 
        /// </summary>
        public string SkuStyleValue { get; set; }

        /// <summary>
        /// Display text therefore includes the "*" or "!" marker added by CurrentName.
        /// </summary>
        public override string ToString() {
            return this.CurrentName;
        }

        /// <summary>
        /// Reads the handler once and raises the event only when it has subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {

            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

    }
}
