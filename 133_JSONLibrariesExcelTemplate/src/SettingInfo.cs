namespace JSON.Libraries.ExcelTemplate
{
    /// <summary>
    /// 设置信息。
    /// </summary>
    public class SettingInfo
    {
        /// <summary>
        /// 获取或设置要导出的数据类型名称。
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// 获取或设置是否复制单元格样式，默认不复制。
        /// </summary>
        /// <remarks>
        /// 复制单元格样式将消耗较多资源，应慎重使用。
        /// </remarks>
        public bool CopyCellStyle { get; set; }
        /// <summary>
        /// 获取或设置是否复制行样式，默认不复制。
        /// </summary>
        /// <remarks>
        /// 复制行样式将消耗较多资源，应慎重使用。
        /// </remarks>
        public bool CopyRowStyle { get; set; }

        /// <summary>
        /// 获取或设置是否自动设置单元格宽度，默认启用。
        /// </summary>
        /// <remarks>
        /// 使用模板创建的工作表自动设置单元格宽度将消耗较多资源。
        /// </remarks>
        public bool SetWidth { get { return setWidth; } set { setWidth = value; } }
        /// <summary>
        /// This explicit backing field gives SetWidth its true default, because C# before version 6
        /// has no auto-property initializers. The other flags default to false.
        /// </summary>
        private bool setWidth = true;
        /// <summary>
        /// 获取或设置是否自动设置单元格高度，默认不启用。
        /// </summary>
        /// <remarks>
        /// POI仅支持列宽自动调整功能，而不支持自动调整行高。 
        /// </remarks>
        public bool SetHeight { get; set; }
    }
}
