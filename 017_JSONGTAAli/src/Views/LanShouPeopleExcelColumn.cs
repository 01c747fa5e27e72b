/*
 * Columns of the Excel export of pickup records. Each member's ExportColumn attribute gives the
 * header, cell type and selection flags; the pickup time is the only time column and the rest are
 * strings.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 揽收记录导出到 Excel 的列（HistoryxamlDetails 的导出）
    /// </summary>
    public enum LanShouPeopleExcelColumn
    {
        [ExportColumn(ExcelColumnType.String, Title = "快递员运单号", IsSelected = true, IsAli = true)]
        快递员运单号 = 1,
        [ExportColumn(ExcelColumnType.String, Title = "订单号", IsSelected = true, IsAli = true)]
        订单号 = 2,
        [ExportColumn(ExcelColumnType.String, Title = "运单号", IsSelected = true, IsAli = true)]
        运单号 = 3,
        [ExportColumn(ExcelColumnType.Time, Title = "揽收时间", IsSelected = true, IsAli = true)]
        揽收时间 = 4,
        [ExportColumn(ExcelColumnType.String, Title = "物流渠道名称", IsSelected = true, IsAli = true)]
        物流渠道名称 = 5,
        [ExportColumn(ExcelColumnType.String, Title = "揽收人名称", IsSelected = true, IsAli = true)]
        揽收人名称 = 6,
    }
}
