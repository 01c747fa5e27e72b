using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 类目下的一个商品属性（属性模板中的一项）。子类按展示方式决定如何填写、读出和校验属性值。
    /// </summary>
    public abstract class AliProductAttribute2 : INotifyPropertyChanged, IDataErrorInfo
    {
        protected AliProductAttribute2(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible)
        {
            this.Id = id;
            this.Names = names;
            this.AttributeShowTypeValue = attributeShowTypeValue;
            this.InputType = inputType;
            this.KeyAttribute = keyAttribute;
            this.Required = required;
            this.Visible = visible;
        }

        /// <summary>
        /// 属性ID
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// 属性ID（017 ProductsManageViewModel 以这个名字读 Id）
        /// </summary>
        public long AttributeId
        {
            get { return Id; }
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public AliNames2 Names { get; private set; }

        /// <summary>
        /// 展示方式
        /// </summary>
        public AliProductAttributeShowTypes AttributeShowTypeValue { get; private set; }

        /// <summary>
        /// 采集商品的属性映射到此属性的信息（产品编辑记下采集映射）
        /// </summary>
        public JSON.GTA.Entity.CaptureMappingSingle CaptureMappingInfo { get; set; }

        /// <summary>
        /// 输入类型（STRING、NUMBER）
        /// </summary>
        public string InputType { get; private set; }

        /// <summary>
        /// 是否关键属性
        /// </summary>
        public bool KeyAttribute { get; private set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool Required { get; private set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool Visible { get; private set; }

        /// <summary>
        /// 作为子属性时，所属的属性值
        /// </summary>
        public AliProductAttributeValue2 ParentAttributeValue { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get { return this.Names == null ? this.Id.ToString() : this.Names.ToString(); }
        }

        /// <summary>
        /// 是否数值输入
        /// </summary>
        public bool IsNumber
        {
            get { return string.Equals(this.InputType, "NUMBER", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// 是否已填写
        /// </summary>
        public bool HasValue
        {
            get { return this.Verify(); }
        }

        /// <summary>
        /// 属性值更改后引发
        /// </summary>
        public event EventHandler AttributeChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnAttributeChanged()
        {
            this.OnPropertyChanged("HasValue");
            EventHandler handler = this.AttributeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// 是否已填写值
        /// </summary>
        protected abstract bool Verify();

        /// <summary>
        /// 读出已填写的属性值
        /// </summary>
        protected abstract IList<AliProductProperty> OnRead();

        /// <summary>
        /// 把属性值填入本属性；返回是否有本属性的值
        /// </summary>
        protected abstract bool OnBind(IList<AliProductProperty> properties);

        /// <summary>
        /// 各字段的校验错误
        /// </summary>
        protected abstract string[] GetErrors();

        public abstract string this[string columnName] { get; }

        public abstract AliProductAttribute2 Clone();

        /// <summary>
        /// 读出已填写的属性值；未填写时为空
        /// </summary>
        public IList<AliProductProperty> Read()
        {
            if (!this.Verify())
                return new AliProductProperty[0];
            return this.OnRead();
        }

        /// <summary>
        /// 从商品的属性值中取出本属性的值并填入；没有本属性的值时返回 false
        /// </summary>
        public bool Bind(IEnumerable<AliProductProperty> properties)
        {
            List<AliProductProperty> own = properties == null ? new List<AliProductProperty>() : properties.Where(p => p != null && p.AttrId == this.Id).ToList();
            if (own.Count == 0)
                return false;
            foreach (AliProductProperty property in own)
                property.Attribute = this;
            return this.OnBind(own);
        }

        /// <summary>
        /// 全部校验错误（以换行分隔，没有错误时为空）
        /// </summary>
        public string Error
        {
            get
            {
                string[] errors = this.GetErrors() ?? new string[0];
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        /// <summary>
        /// 去掉首尾空白
        /// </summary>
        protected static string Trim(string value)
        {
            return value == null ? null : value.Trim();
        }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }

    /// <summary>
    /// 带属性值列表（可能含子属性）的商品属性
    /// </summary>
    public abstract class AliProductAttribute2WithChildren : AliProductAttribute2
    {
        protected AliProductAttribute2WithChildren(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible, List<AliProductAttributeValue2> values)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible)
        {
            this.Values = values ?? new List<AliProductAttributeValue2>();
            foreach (AliProductAttributeValue2 value in this.Values)
            {
                if (value != null)
                    value.ParentAttribute = this;
            }
        }

        /// <summary>
        /// 可选的属性值
        /// </summary>
        public List<AliProductAttributeValue2> Values { get; private set; }
    }

    /// <summary>
    /// 可带单位的商品属性
    /// </summary>
    public abstract class AliProductAttribute2WithUnit : AliProductAttribute2
    {
        private AliProductAttributeUnit2 _selectedUnit;

        protected AliProductAttribute2WithUnit(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible, IList<AliProductAttributeUnit2> units)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible)
        {
            this.Units = units;
        }

        /// <summary>
        /// 可选单位（没有单位时为空）
        /// </summary>
        public IList<AliProductAttributeUnit2> Units { get; private set; }

        /// <summary>
        /// 是否有单位可选
        /// </summary>
        public bool HasUnits
        {
            get { return this.Units != null && this.Units.Count > 0; }
        }

        /// <summary>
        /// 选中的单位
        /// </summary>
        public AliProductAttributeUnit2 SelectedUnit
        {
            get { return this._selectedUnit; }
            set
            {
                if (!ReferenceEquals(this._selectedUnit, value))
                {
                    this._selectedUnit = value;
                    this.OnPropertyChanged("SelectedUnit");
                    this.OnAttributeChanged();
                }
            }
        }

        /// <summary>
        /// 选中单位的名称（没有选中时为空）
        /// </summary>
        protected string GetValueUnit()
        {
            return this.SelectedUnit == null ? null : this.SelectedUnit.Name;
        }

        /// <summary>
        /// 按保存的单位选中单位；值末尾带单位名（如"10 cm"）而没有单独保存单位时，从值中分出单位。返回去掉单位后的值。
        /// </summary>
        protected string SetValueUnit(string value, string unit)
        {
            AliProductAttributeUnit2 selected = null;
            if (this.HasUnits)
            {
                if (!string.IsNullOrWhiteSpace(unit))
                {
                    selected = this.Units.FirstOrDefault(u => string.Equals(u.Name, unit.Trim(), StringComparison.OrdinalIgnoreCase));
                }
                else if (!string.IsNullOrWhiteSpace(value))
                {
                    string trimmed = value.Trim();
                    selected = this.Units.Where(u => !string.IsNullOrEmpty(u.Name) && trimmed.EndsWith(u.Name, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(u => u.Name.Length).FirstOrDefault();
                    if (selected != null)
                        value = trimmed.Substring(0, trimmed.Length - selected.Name.Length).Trim();
                }
            }
            this.SelectedUnit = selected;
            return value;
        }
    }

    /// <summary>
    /// 属性值的单位
    /// </summary>
    public class AliProductAttributeUnit2
    {
        public AliProductAttributeUnit2(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// 商品属性的一个可选值，可带子属性或"其他"输入
    /// </summary>
    public class AliProductAttributeValue2 : INotifyPropertyChanged
    {
        private string _other;

        public AliProductAttributeValue2()
        {
        }

        public AliProductAttributeValue2(long id, AliNames2 names)
        {
            this.Id = id;
            this.Names = names;
        }

        public AliProductAttributeValue2(long id, AliNames2 names, IList<AliProductAttribute2> childAttributes)
            : this(id, names)
        {
            this.ChildAttributes = childAttributes;
            this.HasSubAttr = childAttributes != null && childAttributes.Count > 0;
        }

        /// <summary>
        /// 属性值ID（0 为"请选择"占位）
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// 属性值名称
        /// </summary>
        public AliNames2 Names { get; private set; }

        /// <summary>
        /// 所属属性
        /// </summary>
        public AliProductAttribute2 ParentAttribute { get; set; }

        private IList<AliProductAttribute2> _childAttributes;

        /// <summary>
        /// 子属性（选中本值后需填写；未加载时为空）
        /// </summary>
        public IList<AliProductAttribute2> ChildAttributes
        {
            get { return this._childAttributes; }
            set
            {
                this._childAttributes = value;
                if (value != null)
                {
                    foreach (AliProductAttribute2 child in value)
                        child.ParentAttributeValue = this;
                }
                this.OnPropertyChanged("ChildAttributes");
            }
        }

        /// <summary>
        /// 是否有子属性
        /// </summary>
        public bool HasSubAttr { get; set; }

        /// <summary>
        /// 子属性是否已加载
        /// </summary>
        public bool IsLoaded
        {
            get { return this.ChildAttributes != null; }
        }

        private bool _isAttributesLoading;
        /// <summary>
        /// 子属性是否正在加载（属性控件取子属性时置位，取完清除）
        /// </summary>
        public bool IsAttributesLoading
        {
            get { return _isAttributesLoading; }
            set
            {
                _isAttributesLoading = value;
                this.OnPropertyChanged("IsAttributesLoading");
            }
        }

        /// <summary>
        /// 是否"其他"（选中后可输入自定义文字）
        /// </summary>
        public bool IsOther
        {
            get
            {
                if (this.Names == null)
                    return false;
                return string.Equals(this.Names.NameEn, "Other", StringComparison.OrdinalIgnoreCase) || this.Names.NameCn == "其它" || this.Names.NameCn == "其他";
            }
        }

        /// <summary>
        /// "其他"时输入的文字
        /// </summary>
        public string Other
        {
            get { return this._other; }
            set
            {
                if (this._other != value)
                {
                    this._other = value;
                    this.OnPropertyChanged("Other");
                }
            }
        }

        /// <summary>
        /// 子属性的校验错误
        /// </summary>
        public string Error
        {
            get
            {
                if (this.ChildAttributes == null)
                    return string.Empty;
                return string.Join(Environment.NewLine, this.ChildAttributes.Select(c => c.Error).Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 复制（子属性一并复制，"其他"文字不复制）
        /// </summary>
        public AliProductAttributeValue2 Clone()
        {
            return new AliProductAttributeValue2(this.Id, this.Names, this.ChildAttributes == null ? null : this.ChildAttributes.Select(c => c.Clone()).ToList()) { HasSubAttr = this.HasSubAttr };
        }

        public override string ToString()
        {
            return this.Names == null ? string.Empty : this.Names.ToString();
        }
    }
}

namespace JSON.GTA.Ali.Entity
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// SKU 属性（颜色、尺寸等规格）：在 SKU 列表中取值，不直接作为商品属性填写
    /// </summary>
    public class AliProductAttribute2ForSku : AliProductAttribute2ForCheckBox
    {
        public AliProductAttribute2ForSku(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible, List<AliProductAttributeValue2> values,
            int spec, bool customizedName, bool customizedPic, string skuStyleValue)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, values)
        {
            this.Spec = spec;
            this.CustomizedName = customizedName;
            this.CustomizedPic = customizedPic;
            this.SkuStyleValue = skuStyleValue;
        }

        /// <summary>
        /// 规格顺序
        /// </summary>
        public int Spec { get; private set; }

        /// <summary>
        /// 是否可自定义名称
        /// </summary>
        public bool CustomizedName { get; private set; }

        /// <summary>
        /// 是否可自定义图片
        /// </summary>
        public bool CustomizedPic { get; private set; }

        /// <summary>
        /// 展示样式（colour_atla、font ...）
        /// </summary>
        public string SkuStyleValue { get; private set; }

        /// <summary>
        /// 选中的属性值个数（SKU 组合与批量修改按它判断属性是否参与）
        /// </summary>
        public int SelectedCount
        {
            get { return this.SelectedItems == null ? 0 : this.SelectedItems.Length; }
        }

        protected override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();
            this.OnPropertyChanged("SelectedCount");
        }

        public override AliProductAttribute2 Clone()
        {
            return new AliProductAttribute2ForSku(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible,
                this.Values.Select(v => v.Clone()).ToList(), this.Spec, this.CustomizedName, this.CustomizedPic, this.SkuStyleValue);
        }
    }
}

namespace JSON.GTA.Ali.Entity
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 分组表格属性：每个选中的值是表格的一行，行的子属性为表格的列（AliProductAttribute2ForGroupItem）
    /// </summary>
    public class AliProductAttribute2ForGroupTable : AliProductAttribute2ForCheckBox
    {
        public AliProductAttribute2ForGroupTable(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType,
            bool keyAttribute, bool required, bool visible, List<AliProductAttributeValue2> values)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible, values)
        {
        }

        /// <summary>
        /// 列的勾选改变后刷新表格
        /// </summary>
        public void RefreshSelected()
        {
            this.OnPropertyChanged("SelectedItems");
            this.OnAttributeChanged();
        }

        protected override IList<AliProductProperty> OnRead()
        {
            List<AliProductProperty> properties = new List<AliProductProperty>(base.OnRead());
            foreach (AliProductAttributeValue2 value in this.SelectedItems.Where(v => v.ChildAttributes != null))
            {
                foreach (AliProductAttribute2 child in value.ChildAttributes)
                    properties.AddRange(child.Read());
            }
            return properties;
        }

        public override AliProductAttribute2 Clone()
        {
            return new AliProductAttribute2ForGroupTable(this.Id, this.Names, this.AttributeShowTypeValue, this.InputType, this.KeyAttribute, this.Required, this.Visible,
                this.Values.Select(v => v.Clone()).ToList());
        }
    }
}
