namespace JSON.GTA.Excel
{
    /// <summary>
    /// 导出 Excel 时的默认文件名
    /// </summary>
    public static class ExcelTemplateFactory
    {
        public const string PutchaseNoteFileName = "采购单.xlsx";
    }
}
