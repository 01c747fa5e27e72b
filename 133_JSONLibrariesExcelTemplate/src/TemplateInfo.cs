namespace JSON.Libraries.ExcelTemplate
{
    using NPOI.SS.UserModel;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 模板信息。
    /// </summary>
    public class TemplateInfo
    {
        /// <summary>
        /// Null means no explicit selection, which makes SelectedColumns fall back to every column.
        /// </summary>
        private ExcelColumn[] selectedColumns;

        /// <summary>
        /// 创建模板信息实例。
        /// </summary>
        /// <param name="file">模板文件的绝对路径。</param>
        public TemplateInfo(string file)
        {
            // Only the path is set. ExcelColumns, Setting and the styles stay null and the heights
            // stay 0 until they are assigned.
            TemplateFile = file;
        }

        /// <summary>
        /// 获取或设置模板文件的绝对路径。
        /// </summary>
        public string TemplateFile { get; set; }

        /// <summary>
        /// 获取或设置模板对应的所有列定义列表。
        /// </summary>
        public IList<ExcelColumn> ExcelColumns { get; set; }

        /// <summary>
        /// 获取或设置模板要导出的列。
        /// </summary>
        public ExcelColumn[] SelectedColumns
        {
            // Without a selection, each read builds a new array from ExcelColumns, so edits to it
            // are not kept. If ExcelColumns is also null, ToArray throws.
            get { return selectedColumns == null ? ExcelColumns.ToArray() : selectedColumns; }
            // Assigning null restores the all-columns default.
            set { selectedColumns = value; }
        }
        /// <summary>
        /// 获取或设置模板使用导出时的设置信息。
        /// </summary>
        public SettingInfo Setting { get; set; }

        /// <summary>
        /// 获取或设置文件头行的单元格样式。
        /// </summary>
        public ICellStyle HeaderRowStyle { get; set; }

        /// <summary>
        /// 获取或设置文件头行的高度。
        /// </summary>
        public short HeadRowHeight { get; set; }

        /// <summary>
        /// 获取或设置标题行的单元格样式。
        /// </summary>
        public ICellStyle TitleRowStyle { get; set; }

        /// <summary>
        /// 获取或设置标题行的高度。
        /// </summary>
        public short TitleRowHeight { get; set; }

        /// <summary>
        /// 获取或设置数据行的单元格样式。
        /// </summary>
        public ICellStyle DataRowStyle { get; set; }

        /// <summary>
        /// 获取或设置数据行的高度。
        /// </summary>
        public short DataRowHeight { get; set; }

        /// <summary>
        /// 获取或设置文件脚行的单元格样式。
        /// </summary>
        public ICellStyle BottomRowStyle { get; set; }

        /// <summary>
        /// 获取或设置文件脚行的高度。
        /// </summary>
        public short BottomRowHeight { get; set; }


        /// <summary>
        /// 获取或设置文件头行的单元格样式。
        /// </summary>
        public ICellStyle HeadRowNowStyle { get; set; }

        /// <summary>
        /// 获取或设置标题行的单元格样式。
        /// </summary>
        public ICellStyle TitleRowNowStyle { get; set; }

        /// <summary>
        /// 获取或设置数据行的单元格样式。
        /// </summary>
        public ICellStyle DataRowNowStyle { get; set; }

        /// <summary>
        /// 获取或设置文件脚行的单元格样式。
        /// </summary>
        public ICellStyle BottomRowNowStyle { get; set; }
    }
}
