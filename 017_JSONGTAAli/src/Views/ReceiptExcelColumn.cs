/*
 * Lists the five columns a handover's packages can be exported with, with explicit values 1 to 5.
 * Each column's ExportColumn attribute gives it a string type, a title, selection by default and
 * the Ali flag.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 交接单的包裹导出到 Excel 的列（ReceiptRecordManage、ReceiptDetails 的导出）
    /// </summary>
    public enum ReceiptExcelColumn
    {
        [ExportColumn(ExcelColumnType.String, Title = "订单号", IsSelected = true, IsAli = true)]
        FullOrderCode = 1,
        [ExportColumn(ExcelColumnType.String, Title = "物流单号", IsSelected = true, IsAli = true)]
        LPLNumber = 2,
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsAli = true)]
        PackagerID = 3,
        [ExportColumn(ExcelColumnType.String, Title = "转运仓", IsSelected = true, IsAli = true)]
        TransferOfWarehouse = 4,
        [ExportColumn(ExcelColumnType.String, Title = "店铺", IsSelected = true, IsAli = true)]
        CurrentShop = 5,
    }
}
