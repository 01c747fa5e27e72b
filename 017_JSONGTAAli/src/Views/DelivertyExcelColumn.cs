/*
 * Lists the columns offered when scan-shipping data is exported to Excel, numbered 1 to 6. Each
 * member's ExportColumn attribute gives its cell type and title, and marks it as selected and as
 * an Ali column.
 */
namespace JSON.GTA.Excel
{
    /// <summary>
    /// 扫描发货（SellerDelivertyManager）导出到 Excel 的列
    /// </summary>
    public enum DelivertyExcelColumn
    {
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsAli = true)]
        包裹号 = 1,
        [ExportColumn(ExcelColumnType.String, Title = "运单号", IsSelected = true, IsAli = true)]
        运单号 = 2,
        [ExportColumn(ExcelColumnType.String, Title = "物流方式名称", IsSelected = true, IsAli = true)]
        物流方式名称 = 3,
        [ExportColumn(ExcelColumnType.String, Title = "物流方式代号", IsSelected = true, IsAli = true)]
        物流方式代号 = 4,
        [ExportColumn(ExcelColumnType.Decimal, Title = "重量", IsSelected = true, IsAli = true)]
        重量 = 5,
        [ExportColumn(ExcelColumnType.String, Title = "客户标识", IsSelected = true, IsAli = true)]
        客户标识 = 6,
    }
}
