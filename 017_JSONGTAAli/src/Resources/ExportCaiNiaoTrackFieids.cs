/*
 * Declares the columns of the logistics-tracking export, one enum member per column. Each member's
 * ExportColumn attribute gives the Excel cell type and the header title, and every member here is
 * marked IsSelected and IsAli.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Resources
{
    /// <summary>
    /// 菜鸟物流追踪导出的列（MSCaiNiaoTrackLogistics 的导出：全部列都导出）
    /// </summary>
    public enum ExportCaiNiaoTrackFieids
    {
        /// <summary>
        /// Numbering starts at 1, so the nine columns run 1 to 9 in declaration order and 0 matches
        /// no column.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsAli = true)]
        PackageCode = 1,
        [ExportColumn(ExcelColumnType.String, Title = "运单号", IsSelected = true, IsAli = true)]
        TrackingNumber,
        [ExportColumn(ExcelColumnType.String, Title = "物流方式", IsSelected = true, IsAli = true)]
        Logistics,
        /// <summary>
        /// The three day counts are typed Integer, while the columns around them are strings.
        /// </summary>
        [ExportColumn(ExcelColumnType.Integer, Title = "发货天数", IsSelected = true, IsAli = true)]
        ShippedDays,
        [ExportColumn(ExcelColumnType.Integer, Title = "剩余收货天数", IsSelected = true, IsAli = true)]
        ExpiredDays,
        [ExportColumn(ExcelColumnType.Integer, Title = "相隔天数", IsSelected = true, IsAli = true)]
        ApartDay,
        [ExportColumn(ExcelColumnType.String, Title = "物流状态", IsSelected = true, IsAli = true)]
        Status,
        [ExportColumn(ExcelColumnType.String, Title = "最新物流信息", IsSelected = true, IsAli = true)]
        LatestEvent,
        [ExportColumn(ExcelColumnType.String, Title = "目的国家", IsSelected = true, IsAli = true)]
        DestCountry,
    }
}
