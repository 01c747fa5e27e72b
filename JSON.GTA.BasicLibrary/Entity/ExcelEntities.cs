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

        public ExcelTemplateInfo(string templateFile, int shopType = 0, string name = null)
        {
            TemplateFile = templateFile;
            ShopType = shopType;
            Name = name ?? Path.GetFileNameWithoutExtension(templateFile);
        }

        public string TemplateFile { get; private set; }

        /// <summary>
        /// 模板所属平台（ShopType 的值），0 为通用
        /// </summary>
        public int ShopType { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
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

        public override string ToString()
        {
            return ColumnName;
        }
    }

    /// <summary>
    /// 导入 Excel 时一个字段（AttrName 为实体的属性名）与表中列的对应；用户的选择按 DisplayName 保存在 Setting 下
    /// </summary>
    public class ExcelMappingColumn
    {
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

        public string DisplayName { get; set; }

        public string AttrName { get; set; }

        public string Tips { get; set; }

        /// <summary>
        /// 必须对应一列
        /// </summary>
        public bool IsRequired { get; set; }

        public bool IsShowCheckBox { get; set; }

        /// <summary>
        /// 勾选（例如作为查重的主键）
        /// </summary>
        public bool IsCheckBox { get; set; }

        /// <summary>
        /// 可对应多列，值依次相连
        /// </summary>
        public bool IsMultiSelect { get; set; }

        public string[] MultiColumnNames { get; set; }

        public bool IsEnabled { get; set; }

        public ColumnInfo AttrValue { get; set; }

        public ColumnInfo[] ColumnNames { get; set; }
    }

    /// <summary>
    /// 海关编码：按关键字查
    /// </summary>
    public class HsCodeCommonModel
    {
        public HsCodeCommonModel(string keyword, string hsCode)
        {
            Keyword = keyword;
            HsCode = hsCode;
        }

        public string Keyword { get; private set; }

        public string HsCode { get; private set; }
    }
}
