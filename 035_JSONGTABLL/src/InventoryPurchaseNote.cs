/*
 * Lists the purchase-note export columns as an enum whose values, 1 to 14, give the column order;
 * each member's ExportColumn attribute supplies the Excel cell type, the header title and whether
 * the column is selected by default, which is set for all fourteen.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 采购单导出的列（PurchaseNote 选列，InventoryBLL 按列取值）
    /// </summary>
    public enum InventoryPurchaseNote
    {
        /// <summary>
        /// The running number is a Long column and the picture column uses the Image cell type.
        /// </summary>
        [ExportColumn(ExcelColumnType.Long, Title = "序号", IsSelected = true)]
        序号 = 1,
        [ExportColumn(ExcelColumnType.Image, Title = "图片路径", IsSelected = true)]
        图片路径 = 2,
        [ExportColumn(ExcelColumnType.String, Title = "产品名称", IsSelected = true)]
        产品名称 = 3,
        [ExportColumn(ExcelColumnType.String, Title = "商家自用编码", IsSelected = true)]
        商家自用编码 = 4,
        [ExportColumn(ExcelColumnType.String, Title = "属性", IsSelected = true)]
        属性 = 5,
        [ExportColumn(ExcelColumnType.String, Title = "产品URL", IsSelected = true)]
        产品URL = 6,
        [ExportColumn(ExcelColumnType.String, Title = "仓位", IsSelected = true)]
        仓位 = 7,
        /// <summary>
        /// Unit cost and the three sales averages are Decimal columns; the planned and actual
        /// purchase quantities are Integer.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "单位成本", IsSelected = true)]
        单位成本 = 8,
        [ExportColumn(ExcelColumnType.Decimal, Title = "七天日均", IsSelected = true)]
        七天日均 = 9,
        [ExportColumn(ExcelColumnType.Decimal, Title = "三十天日均", IsSelected = true)]
        三十天日均 = 10,
        [ExportColumn(ExcelColumnType.Decimal, Title = "均销量2个月", IsSelected = true)]
        均销量2个月 = 11,
        [ExportColumn(ExcelColumnType.Integer, Title = "预采购量", IsSelected = true)]
        预采购量 = 12,
        [ExportColumn(ExcelColumnType.Integer, Title = "实采数量", IsSelected = true)]
        实采数量 = 13,
        [ExportColumn(ExcelColumnType.String, Title = "备注", IsSelected = true)]
        备注 = 14,
    }
}
