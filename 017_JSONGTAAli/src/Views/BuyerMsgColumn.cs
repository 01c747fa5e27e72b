/*
 * Lists the buyer columns that can be exported. Each member's ExportColumn attribute gives the
 * Excel cell type, the header title and the IsSelected and IsAli flags. The numeric values run
 * from 10 to 120 in steps of 10, across twelve members.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 导出买家信息的列（TradeManage 导出，021 TradeBLL.BuyerExport 按 Id 取值：10 到 120）
    /// </summary>
    public enum BuyerMsgColumn
    {
        /// <summary>
        /// Every column here has IsSelected = true. Amounts are Decimal cells, counts are Integer
        /// cells, the last order time is a Time cell, and the rest are String.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "买家账号", IsSelected = true, IsAli = true)]
        BuyerLoginId = 10,
        [ExportColumn(ExcelColumnType.String, Title = "买家姓名", IsSelected = true, IsAli = true)]
        BuyerName = 20,
        [ExportColumn(ExcelColumnType.String, Title = "邮箱", IsSelected = true, IsAli = true)]
        BuyerEmail = 30,
        [ExportColumn(ExcelColumnType.String, Title = "国家", IsSelected = true, IsAli = true)]
        BuyerCountry = 40,
        [ExportColumn(ExcelColumnType.String, Title = "最近订单号", IsSelected = true, IsAli = true)]
        LastOrderId = 50,
        [ExportColumn(ExcelColumnType.Time, Title = "最近下单时间", IsSelected = true, IsAli = true)]
        LastGmtCreate = 60,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单总金额", IsSelected = true, IsAli = true)]
        TotalAmount = 70,
        [ExportColumn(ExcelColumnType.Integer, Title = "订单总数", IsSelected = true, IsAli = true)]
        TotalCount = 80,
        [ExportColumn(ExcelColumnType.Decimal, Title = "付款金额", IsSelected = true, IsAli = true)]
        PayAmount = 90,
        [ExportColumn(ExcelColumnType.Integer, Title = "付款订单数", IsSelected = true, IsAli = true)]
        PayCount = 100,
        [ExportColumn(ExcelColumnType.Decimal, Title = "纠纷金额", IsSelected = true, IsAli = true)]
        IssueAmount = 110,
        [ExportColumn(ExcelColumnType.Integer, Title = "纠纷订单数", IsSelected = true, IsAli = true)]
        IssueCount = 120,
    }
}
