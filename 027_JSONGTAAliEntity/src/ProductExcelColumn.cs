/*
 * Lists the columns available for a product export. Each member carries an ExportColumn attribute
 * giving its title, a String cell type, whether it is selected by default, and IsAli. Members 1 to
 * 20 are selected by default and every later one is not, and every member has IsAli true. Numeric
 * values and declared order diverge: the SKU block is declared after 70 but numbered 530 to 601,
 * and the columns numbered 71 to 75 are declared after it. Enum.GetValues returns members sorted
 * by value rather than in declared order, so code needing the template order cannot take it from
 * there.
 */
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品导出到 Excel 的列（021 OrderExportBLL.GetSheets_product，017 ProductsManageViewModel 取值）。
    /// 列的先后即导出模板中列的先后：流量列的 Id 为 21-30（ProductsManage 导出前先刷新流量），
    /// “诊断结果”在第 31 位（GetSheets_product 把它移到第 24 位），SKU 列的 Id 530-601 与
    /// ProductsManageViewModel.Export_fresh 的 SKU 列相同，“规格属性-自定义名称”在第 78 位（其后插入更多的自定义名称列）。
    /// </summary>
    public enum ProductExcelColumn
    {
        /// <summary>
        /// Values act as column identifiers. Two members sharing one value would be the same enum
        /// value, so a cast from int or Enum.GetName could no longer tell them apart.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "本地序号", IsSelected = true, IsAli = true)]
        Id = 1,
        [ExportColumn(ExcelColumnType.String, Title = "产品ID", IsSelected = true, IsAli = true)]
        ProductID = 2,
        [ExportColumn(ExcelColumnType.String, Title = "产品标题", IsSelected = true, IsAli = true)]
        Subject = 3,
        [ExportColumn(ExcelColumnType.String, Title = "所属店铺", IsSelected = true, IsAli = true)]
        CurrentShop = 4,
        [ExportColumn(ExcelColumnType.String, Title = "类目名称", IsSelected = true, IsAli = true)]
        CategoryName = 5,
        [ExportColumn(ExcelColumnType.String, Title = "类目ID", IsSelected = true, IsAli = true)]
        Categoryid = 6,
        [ExportColumn(ExcelColumnType.String, Title = "产品分组", IsSelected = true, IsAli = true)]
        GroupIds = 7,
        [ExportColumn(ExcelColumnType.String, Title = "品牌", IsSelected = true, IsAli = true)]
        Brand = 8,
        [ExportColumn(ExcelColumnType.String, Title = "型号", IsSelected = true, IsAli = true)]
        Model = 9,
        [ExportColumn(ExcelColumnType.String, Title = "商品编码", IsSelected = true, IsAli = true)]
        ProductCode = 10,
        [ExportColumn(ExcelColumnType.String, Title = "零售价", IsSelected = true, IsAli = true)]
        MarketPrice = 11,
        [ExportColumn(ExcelColumnType.String, Title = "库存", IsSelected = true, IsAli = true)]
        IpmSkuStock = 12,
        [ExportColumn(ExcelColumnType.String, Title = "销售单位", IsSelected = true, IsAli = true)]
        UnitName = 13,
        [ExportColumn(ExcelColumnType.String, Title = "每包件数", IsSelected = true, IsAli = true)]
        Num = 14,
        [ExportColumn(ExcelColumnType.String, Title = "产品状态", IsSelected = true, IsAli = true)]
        OnlineState = 15,
        [ExportColumn(ExcelColumnType.String, Title = "本地状态", IsSelected = true, IsAli = true)]
        LocalState = 16,
        [ExportColumn(ExcelColumnType.String, Title = "下架原因", IsSelected = true, IsAli = true)]
        OfflineReason = 17,
        [ExportColumn(ExcelColumnType.String, Title = "发货期", IsSelected = true, IsAli = true)]
        DeliveryTime = 18,
        [ExportColumn(ExcelColumnType.String, Title = "有效期", IsSelected = true, IsAli = true)]
        EffectivityDay = 19,
        [ExportColumn(ExcelColumnType.String, Title = "毛重", IsSelected = true, IsAli = true)]
        GrossWeight = 20,
        /// <summary>
        /// The five current-period traffic metrics come first, then the same five in the same order
        /// for the previous period at 26 to 30. Each previous-period column is its current column
        /// plus 5, e.g. OrderCntRatesum 25 and OrderCntRatesum_Prev 30.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "曝光量", IsSelected = false, IsAli = true)]
        ExpCntrRatesum = 21,
        [ExportColumn(ExcelColumnType.String, Title = "访客数", IsSelected = false, IsAli = true)]
        VstCrtByrRatesum = 22,
        [ExportColumn(ExcelColumnType.String, Title = "收藏人数", IsSelected = false, IsAli = true)]
        ClickScjByrCntRatesum = 23,
        [ExportColumn(ExcelColumnType.String, Title = "加购人数", IsSelected = false, IsAli = true)]
        ClickGwcByrCntRatesum = 24,
        [ExportColumn(ExcelColumnType.String, Title = "订单数", IsSelected = false, IsAli = true)]
        OrderCntRatesum = 25,
        [ExportColumn(ExcelColumnType.String, Title = "曝光量(上期)", IsSelected = false, IsAli = true)]
        ExpCntrRatesum_Prev = 26,
        [ExportColumn(ExcelColumnType.String, Title = "访客数(上期)", IsSelected = false, IsAli = true)]
        VstCrtByrRatesum_Prev = 27,
        [ExportColumn(ExcelColumnType.String, Title = "收藏人数(上期)", IsSelected = false, IsAli = true)]
        ClickScjByrCntRatesum_Prev = 28,
        [ExportColumn(ExcelColumnType.String, Title = "加购人数(上期)", IsSelected = false, IsAli = true)]
        ClickGwcByrCntRatesum_Prev = 29,
        [ExportColumn(ExcelColumnType.String, Title = "订单数(上期)", IsSelected = false, IsAli = true)]
        OrderCntRatesum_Prev = 30,
        /// <summary>
        /// From 1 through 70 the values have no gaps and follow declared order, so here declared
        /// position and value are both 31.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "诊断结果", IsSelected = false, IsAli = true)]
        Diagnosis = 31,
        [ExportColumn(ExcelColumnType.String, Title = "本地修改时间", IsSelected = false, IsAli = true)]
        UpdateTime = 32,
        [ExportColumn(ExcelColumnType.String, Title = "创建时间", IsSelected = false, IsAli = true)]
        GmtCreate = 33,
        [ExportColumn(ExcelColumnType.String, Title = "线上修改时间", IsSelected = false, IsAli = true)]
        GmtModified = 34,
        [ExportColumn(ExcelColumnType.String, Title = "下架时间", IsSelected = false, IsAli = true)]
        WsOfflineDate = 35,
        [ExportColumn(ExcelColumnType.String, Title = "有效天数", IsSelected = false, IsAli = true)]
        WsValidNum = 36,
        [ExportColumn(ExcelColumnType.String, Title = "运费模板", IsSelected = false, IsAli = true)]
        UseShip = 37,
        [ExportColumn(ExcelColumnType.String, Title = "服务模板", IsSelected = false, IsAli = true)]
        PromiseTemplateID = 38,
        [ExportColumn(ExcelColumnType.String, Title = "货源", IsSelected = false, IsAli = true)]
        SourceList = 39,
        [ExportColumn(ExcelColumnType.String, Title = "是否淘宝产品", IsSelected = false, IsAli = true)]
        IsTaobao = 40,
        [ExportColumn(ExcelColumnType.String, Title = "图片存放位置", IsSelected = false, IsAli = true)]
        ImageWay = 41,
        /// <summary>
        /// Member names count from 0 while the titles count from 1, so Image0 is titled main image
        /// 1 and Image5, value 47, is main image 6.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "主图1", IsSelected = false, IsAli = true)]
        Image0 = 42,
        [ExportColumn(ExcelColumnType.String, Title = "主图2", IsSelected = false, IsAli = true)]
        Image1 = 43,
        [ExportColumn(ExcelColumnType.String, Title = "主图3", IsSelected = false, IsAli = true)]
        Image2 = 44,
        [ExportColumn(ExcelColumnType.String, Title = "主图4", IsSelected = false, IsAli = true)]
        Image3 = 45,
        [ExportColumn(ExcelColumnType.String, Title = "主图5", IsSelected = false, IsAli = true)]
        Image4 = 46,
        [ExportColumn(ExcelColumnType.String, Title = "主图6", IsSelected = false, IsAli = true)]
        Image5 = 47,
        /// <summary>
        /// SaveImage0 to SaveImage5, values 48 to 53, are the download counterparts of Image0 to
        /// Image5, each six values later: Image2 is 44 and SaveImage2 is 50.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "下载主图1", IsSelected = false, IsAli = true)]
        SaveImage0 = 48,
        [ExportColumn(ExcelColumnType.String, Title = "下载主图2", IsSelected = false, IsAli = true)]
        SaveImage1 = 49,
        [ExportColumn(ExcelColumnType.String, Title = "下载主图3", IsSelected = false, IsAli = true)]
        SaveImage2 = 50,
        [ExportColumn(ExcelColumnType.String, Title = "下载主图4", IsSelected = false, IsAli = true)]
        SaveImage3 = 51,
        [ExportColumn(ExcelColumnType.String, Title = "下载主图5", IsSelected = false, IsAli = true)]
        SaveImage4 = 52,
        [ExportColumn(ExcelColumnType.String, Title = "下载主图6", IsSelected = false, IsAli = true)]
        SaveImage5 = 53,
        [ExportColumn(ExcelColumnType.String, Title = "产品属性", IsSelected = false, IsAli = true)]
        PropertyList = 54,
        [ExportColumn(ExcelColumnType.String, Title = "自定义属性", IsSelected = false, IsAli = true)]
        CustomPropertyList = 55,
        [ExportColumn(ExcelColumnType.String, Title = "是否批发", IsSelected = false, IsAli = true)]
        IsBulk = 56,
        [ExportColumn(ExcelColumnType.String, Title = "批发起订量", IsSelected = false, IsAli = true)]
        BulkOrder = 57,
        [ExportColumn(ExcelColumnType.String, Title = "批发折扣", IsSelected = false, IsAli = true)]
        BulkDiscount = 58,
        [ExportColumn(ExcelColumnType.String, Title = "是否自定义计重", IsSelected = false, IsAli = true)]
        IsPackSell = 59,
        [ExportColumn(ExcelColumnType.String, Title = "自定义计重基本件数", IsSelected = false, IsAli = true)]
        BaseUnit = 60,
        [ExportColumn(ExcelColumnType.String, Title = "每增加件数", IsSelected = false, IsAli = true)]
        AddUnit = 61,
        [ExportColumn(ExcelColumnType.String, Title = "每增加重量", IsSelected = false, IsAli = true)]
        AddWeight = 62,
        [ExportColumn(ExcelColumnType.String, Title = "包装后重量", IsSelected = false, IsAli = true)]
        AgentWeight = 63,
        [ExportColumn(ExcelColumnType.String, Title = "销售方式", IsSelected = false, IsAli = true)]
        PackageType = 64,
        [ExportColumn(ExcelColumnType.String, Title = "包装长", IsSelected = false, IsAli = true)]
        PackLength = 65,
        [ExportColumn(ExcelColumnType.String, Title = "包装宽", IsSelected = false, IsAli = true)]
        PackWidth = 66,
        [ExportColumn(ExcelColumnType.String, Title = "包装高", IsSelected = false, IsAli = true)]
        PackHeight = 67,
        [ExportColumn(ExcelColumnType.String, Title = "区域定价", IsSelected = false, IsAli = true)]
        NationalQuoteConfiguration = 68,
        [ExportColumn(ExcelColumnType.String, Title = "报关信息", IsSelected = false, IsAli = true)]
        ProductRefrence = 69,
        [ExportColumn(ExcelColumnType.String, Title = "产品链接", IsSelected = false, IsAli = true)]
        ProductHyperlink = 70,
        /// <summary>
        /// The SKU block is declared here, after ProductHyperlink (70), with values from 530
        /// upward. Declared order does not follow numeric order inside the block either, since
        /// Skuimage 580 comes before Skupriceid 540.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "规格属性", IsSelected = false, IsAli = true)]
        Skupiceproperty = 530,
        [ExportColumn(ExcelColumnType.String, Title = "规格图片", IsSelected = false, IsAli = true)]
        Skuimage = 580,
        [ExportColumn(ExcelColumnType.String, Title = "规格属性ID", IsSelected = false, IsAli = true)]
        Skupriceid = 540,
        [ExportColumn(ExcelColumnType.String, Title = "规格库存", IsSelected = false, IsAli = true)]
        Skustock = 550,
        [ExportColumn(ExcelColumnType.String, Title = "规格价格", IsSelected = false, IsAli = true)]
        Skuprice = 560,
        [ExportColumn(ExcelColumnType.String, Title = "规格编码", IsSelected = false, IsAli = true)]
        Skucode = 570,
        [ExportColumn(ExcelColumnType.String, Title = "规格图片地址", IsSelected = false, IsAli = true)]
        Skuimage1 = 590,
        /// <summary>
        /// With the 70 members above and the seven SKU members before it, this is the 78th declared
        /// member. It is also the only SKU value that is not a multiple of 10.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "规格属性-自定义名称", IsSelected = false, IsAli = true)]
        Skucustomvalue = 601,
        /// <summary>
        /// DetailTxt resumes the low numbering at 71 but is the 79th declared member, after the SKU
        /// block. Values 76 to 529 are unused.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "详细描述文本", IsSelected = false, IsAli = true)]
        DetailTxt = 71,
        /// <summary>
        /// Per the titles, the tens digit is the marketing image number, and units 0 is the image
        /// while 1 is its download: SaveImage21 is the download of marketing image 2. These four
        /// are the last declared members, 80th to 83rd.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "营销图1", IsSelected = false, IsAli = true)]
        SaveImage10 = 72,
        [ExportColumn(ExcelColumnType.String, Title = "下载营销图1", IsSelected = false, IsAli = true)]
        SaveImage11 = 73,
        [ExportColumn(ExcelColumnType.String, Title = "营销图2", IsSelected = false, IsAli = true)]
        SaveImage20 = 74,
        [ExportColumn(ExcelColumnType.String, Title = "下载营销图2", IsSelected = false, IsAli = true)]
        SaveImage21 = 75,
    }
}
