/*
 * Lists the columns offered when exporting image-bank entries to Excel: image name, address and
 * path, each exported as text and selected by default.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 图片银行导出到 Excel 的列（021 ImageBLL）
    /// </summary>
    public enum ImageExcelColumn
    {
        [ExportColumn(ExcelColumnType.String, Title = "图片名称", IsSelected = true, IsAli = true)]
        ImageName = 1,
        [ExportColumn(ExcelColumnType.String, Title = "图片地址", IsSelected = true, IsAli = true)]
        ImageUrl = 2,
        [ExportColumn(ExcelColumnType.String, Title = "图片路径", IsSelected = true, IsAli = true)]
        ImagePath = 3,
    }
}
