/*
 * Supports mapping Excel columns to entity fields. ExcelTemplateInfo describes an export template
 * file, and ColumnInfo is one column of an imported sheet. ExcelMappingColumn ties a field, named
 * by AttrName, to one chosen ColumnInfo or to several column names. ExcelMappingColumn raises
 * change notices and reports a required-field error through IDataErrorInfo, so a bound view can
 * flag a field left unmapped. HsCodeCommonModel pairs a keyword with a customs code.
 */
using System.ComponentModel;
using System.IO;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 导出用的 Excel 模板文件（平台目录下 ExcelTemplates\*.xls）
    /// </summary>
    public class ExcelTemplateInfo
    {
        /// <summary>
        /// 不选模板时列表中显示的名称
        /// </summary>
        public const string EmptyName = "请选择模板";

        /// <summary>
        /// TemplateFile may be null, which stands for the no-template entry; shopType defaults to
        /// 0, the general value.
        /// </summary>
        public ExcelTemplateInfo(string templateFile, int shopType = 0, string updateTime = null)
        {
            TemplateFile = templateFile;
            ShopType = shopType;
            UpdateTime = updateTime;
        }

        /// <summary>
        /// 列表首项“请选择模板”（不选模板）
        /// </summary>
        public ExcelTemplateInfo() : this(null)
        {
        }

        public string TemplateFile { get; private set; }

        /// <summary>
        /// 模板所属平台（ShopType 的值），0 为通用
        /// </summary>
        public int ShopType { get; private set; }

        /// <summary>
        /// 模板名（文件名，不含扩展名）
        /// </summary>
        public string TemplateName
        {
            // A null file shows EmptyName, so the list's first entry reads as the prompt;
            // otherwise ExcelTemplates\Invoice.xls gives Invoice.
            get { return TemplateFile == null ? EmptyName : Path.GetFileNameWithoutExtension(TemplateFile); }
        }

        /// <summary>
        /// 模板文件的修改时间（显示用）
        /// </summary>
        public string UpdateTime { get; private set; }

        /// <summary>
        /// Returning the name lets list controls show the object directly.
        /// </summary>
        public override string ToString()
        {
            return TemplateName;
        }
    }

    /// <summary>
    /// 导入的 Excel 中的一列
    /// </summary>
    public class ColumnInfo
    {
        public ColumnInfo(string columnName, int index)
        {
            ColumnName = columnName;
            Index = index;
        }

        public string ColumnName { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Returning the column name lets combo boxes show a ColumnInfo directly.
        /// </summary>
        public override string ToString()
        {
            return ColumnName;
        }
    }

    /// <summary>
    /// 导入 Excel 时一个字段（AttrName 为实体的属性名）与表中列的对应；用户的选择按 DisplayName 保存在 Setting 下
    /// </summary>
    public class ExcelMappingColumn : NotifyPropertyBase, IDataErrorInfo
    {
        /// <summary>
        /// The parameterless form leaves the field enabled, matching the default of the full
        /// constructor.
        /// </summary>
        public ExcelMappingColumn()
        {
            IsEnabled = true;
        }

        public ExcelMappingColumn(string displayName, string attrName, string tips = null, bool isRequired = false,
            bool isShowCheckBox = false, bool isMultiSelect = false, bool isEnabled = true)
        {
            DisplayName = displayName;
            AttrName = attrName;
            Tips = tips;
            IsRequired = isRequired;
            IsShowCheckBox = isShowCheckBox;
            IsMultiSelect = isMultiSelect;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// columnRequired：必须对应一列；columnVisible：在对应窗口中可选
        /// </summary>
        public ExcelMappingColumn(string displayName, string attrName, bool columnRequired, bool columnVisible)
            : this(displayName, attrName, null, columnRequired, false, false, columnVisible)
        {
        }

        public string DisplayName { get; set; }

        public string AttrName { get; set; }

        public string Tips { get; set; }

        /// <summary>
        /// 必须对应一列
        /// </summary>
        public bool IsRequired { get; set; }

        public bool IsShowCheckBox { get; set; }

        private bool _isCheckBox;
        /// <summary>
        /// 勾选（例如作为查重的主键）
        /// </summary>
        public bool IsCheckBox
        {
            get { return _isCheckBox; }
            set { _isCheckBox = value; OnPropertyChanged("IsCheckBox"); }
        }

        /// <summary>
        /// 可对应多列，值依次相连
        /// </summary>
        public bool IsMultiSelect { get; set; }

        private string[] _multiColumnNames;
        public string[] MultiColumnNames
        {
            get { return _multiColumnNames; }
            // Error is raised as well because the required check reads MultiColumnNames.
            set { _multiColumnNames = value; OnPropertyChanged("MultiColumnNames"); OnPropertyChanged("Error"); }
        }

        public bool IsEnabled { get; set; }

        private ColumnInfo _attrValue;
        public ColumnInfo AttrValue
        {
            get { return _attrValue; }
            // Changing the column re-raises Error so the validation message updates.
            set { _attrValue = value; OnPropertyChanged("AttrValue"); OnPropertyChanged("Error"); }
        }

        public ColumnInfo[] ColumnNames { get; set; }

        /// <summary>
        /// 必填而未选列（“请选择”的序号为 -1）时为“必填”
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Only AttrValue is validated, and only for fields that are both required and
                // enabled; every other case reports no error.
                if (columnName != "AttrValue" || !IsRequired || !IsEnabled)
                    return string.Empty;
                // A field counts as mapped when its column has an index of 0 or more, or when a
                // multi-select field has at least one column name. For example, a required field
                // whose chosen column has Index -1 and no names yields 必填.
                bool chosen = (AttrValue != null && AttrValue.Index >= 0) || (IsMultiSelect && MultiColumnNames != null && MultiColumnNames.Length > 0);
                return chosen ? string.Empty : "必填";
            }
        }

        public string Error
        {
            // Error reuses the indexer so the object-level and property-level messages are the
            // same.
            get { return this["AttrValue"]; }
        }
    }

    /// <summary>
    /// 海关编码：Name 为品名关键字，Value 为编码
    /// </summary>
    public class HsCodeCommonModel
    {
        public HsCodeCommonModel(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>
        /// 旧名（072 仍用）：同 Name
        /// </summary>
        public string Keyword
        {
            // Keyword and HsCode only forward to Name and Value.
            get { return Name; }
        }

        /// <summary>
        /// 旧名（072 仍用）：同 Value
        /// </summary>
        public string HsCode
        {
            get { return Value; }
        }
    }
}
