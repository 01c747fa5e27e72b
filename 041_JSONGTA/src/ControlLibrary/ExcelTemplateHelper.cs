/*
 * Column layouts for two spreadsheet tables, inventory management and an inventory sales report.
 * Each member carries an ExportColumn attribute that pairs an ExcelColumnType with a Chinese
 * header Title, so every enum member describes one column. Both enums start at Sku = 1 rather than
 * 0.
 */
using System;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Values count up implicitly from Sku = 1, so Name = 2 and the last member, OnSales, is 30;
    /// inserting or moving a member renumbers everything after it.
    /// </summary>
    public enum InventoryManageExcelExcelImport
    {
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "商品编码")]
        Sku = 1,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "产品简要")]
        Name,
        /// <summary>
        /// Quantity is an Integer column while MinStockQuantity below is Decimal; the plural
        /// members further down keep the same split.
        /// </summary>
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Integer, Title = "库存")]
        Quantity,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "分类")]
        CategoryId,       
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "产品URL")]
        Url,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "图片路径")]
        ImageUrl,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Time, Title = "创建时间")]
        CreatedTimeUtc,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Time, Title = "更新时间")]
        UpdatedTimeUtc,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "报关价")]
        DeclaredValue,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "报关重量")]
        Weight,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "报关中文品名")]
        CHDeclareName,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "报关英文品名")]
        ENDeclareName,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "备注")]
        Remark,
        /// <summary>
        /// Battery, IsLiquid, IsPureBattery and OnSale are all declared as String columns, and the
        /// two timestamps above use Time.
        /// </summary>
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "含有电池")]
        Battery,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "库存低位")]
        MinStockQuantity,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "成本价")]
        UnitCost,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "化妆品(非液体)")]
        IsLiquid,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "含有纯电池")]
        IsPureBattery,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "仓位")]
        Positions,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "海关编码")]
        CustomsCode,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "属性")]
        Property,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "在售")]
        OnSale,
        /// <summary>
        /// Images is the only member in either enum that uses ExcelColumnType.Images.
        /// </summary>
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Images, Title = "产品图片")]
        Images,
        /// <summary>
        /// From MoreSku on, plural members such as Quantitys and Weights are separate columns with
        /// their own titles and values, distinct from the singular ones above.
        /// </summary>
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "更多商品编码")]
        MoreSku,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Integer, Title = "库存数量")]
        Quantitys,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "最低库存")]
        MinStockQuantitys,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "报关价值")]
        DeclaredValues,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "重量")]
        Weights,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "单位成本")]
        UnitCosts,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "是否在售")]
        OnSales,
    }
    /// <summary>
    /// After EscrowFee the values are explicit; members cover 1 to 8 with no gap or duplicate, but
    /// DeliverDate = 8 is declared before UnitCost = 4, so value order differs from declaration
    /// order.
    /// </summary>
    public enum InventorySalesReportExcelExcelImport
    {
        /// <summary>
        /// The attribute written after Sku = 1 on the next line belongs to TotalAmount, which
        /// becomes 2, and EscrowFee then follows as 3.
        /// </summary>
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.String, Title = "商品编码")]
        Sku = 1, [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "销售金额")]
        TotalAmount,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "佣金")]
        EscrowFee,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Time, Title = "时间")]
        DeliverDate = 8,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "成本价")]
        UnitCost = 4,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Integer, Title = "销售数量")]
        Quantity = 5,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "运费")]
        SellerLogisticsCost = 6,
        [JSON.GTA.Excel.ExportColumn(JSON.GTA.Excel.ExcelColumnType.Decimal, Title = "利润")]
        Profit = 7,
    }
}
