/*
 * Defines the Excel columns used to import and export SKU pairings. Each member's attribute
 * supplies the column title and cell type and marks the column as selected by default, and only
 * the update time uses the time type.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Views.OverseaLocation
{
    /// <summary>
    /// 海外仓 SKU 配对导入、导出的 Excel 列
    /// </summary>
    public enum OverseaLocationExcelColum
    {
        [ExportColumn(ExcelColumnType.String, Title = "产品SKU", IsSelected = true, IsAli = true)]
        ProductSku = 1,
        [ExportColumn(ExcelColumnType.String, Title = "海外仓SKU", IsSelected = true, IsAli = true)]
        OverseasStockCode = 2,
        [ExportColumn(ExcelColumnType.String, Title = "海外仓", IsSelected = true, IsAli = true)]
        OverseasStockName = 3,
        [ExportColumn(ExcelColumnType.Time, Title = "更新时间", IsSelected = true, IsAli = true)]
        UpdateTime = 4,
    }
}
