/*
 * Lists the columns of the order, package and product sheets as three enums, whose members
 * ExportColumn.CreateItems turns into ExportColumn objects by reading their ExportColumn
 * attributes. Each enum starts with None = 0, which has no attribute and so never becomes a
 * column. Every other member carries one with IsSelected set. Values count up implicitly within
 * each enum, so the same number means different fields in different enums: 3 is BuyName among
 * order fields, TrackingNo among package fields and ShopProductId among product fields.
 */
namespace JSON.GTA.Excel
{
    // 速卖通、敦煌网、eBay 的订单导出共用的字段；IsAli/IsDH/IsEbay 标明提供该字段的平台。
    // 值即列的 Id（各平台 OrderExportBLL 按它取值），新字段加在末尾。

    /// <summary>
    /// 导出的订单表的列
    /// </summary>
    public enum ExportOrderFields
    {
        /// <summary>
        /// None is 0 and unattributed, so the first order column, OrderId, is 1.
        /// </summary>
        None = 0,
        /// <summary>
        /// OrderId (1) is the only member in this enum with IsAli, IsDH and IsEbay all true.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "订单号", IsSelected = true, IsAli = true, IsDH = true, IsEbay = true)]
        OrderId,
        /// <summary>
        /// From BuyID (2) through OrderPackageReceiveStatus (96), every member is flagged IsAli
        /// only, which gives 96 Ali columns counting OrderId.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "买家账号", IsSelected = true, IsAli = true)]
        BuyID,
        [ExportColumn(ExcelColumnType.String, Title = "买家名称", IsSelected = true, IsAli = true)]
        BuyName,
        [ExportColumn(ExcelColumnType.String, Title = "买家国家", IsSelected = true, IsAli = true)]
        BuyCountry,
        [ExportColumn(ExcelColumnType.String, Title = "买家国家(中文)", IsSelected = true, IsAli = true)]
        CountryCn,
        [ExportColumn(ExcelColumnType.String, Title = "买家国家(英文)", IsSelected = true, IsAli = true)]
        CountryEn,
        [ExportColumn(ExcelColumnType.String, Title = "买家邮箱", IsSelected = true, IsAli = true)]
        BuyEmail,
        /// <summary>
        /// OrderStart (8) to SendOrderTime (11) are Time columns. The only other Ali Time column is
        /// OrderExpirationTime (53).
        /// </summary>
        [ExportColumn(ExcelColumnType.Time, Title = "下单时间", IsSelected = true, IsAli = true)]
        OrderStart,
        [ExportColumn(ExcelColumnType.Time, Title = "订单结束时间", IsSelected = true, IsAli = true)]
        OrderEnd,
        [ExportColumn(ExcelColumnType.Time, Title = "付款时间", IsSelected = true, IsAli = true)]
        OrderPayTime,
        [ExportColumn(ExcelColumnType.Time, Title = "发货时间", IsSelected = true, IsAli = true)]
        SendOrderTime,
        [ExportColumn(ExcelColumnType.String, Title = "店铺", IsSelected = true, IsAli = true)]
        NickName,
        [ExportColumn(ExcelColumnType.String, Title = "订单状态", IsSelected = true, IsAli = true)]
        OrderStatus,
        /// <summary>
        /// Currency pairs by title: OrderAmount (14) is 人民币 and OrderAmountUsd (15) is 美元.
        /// LogisticsFee 16/17 and Goods 18/19 follow the same 人民币-first order.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额(人民币)", IsSelected = true, IsAli = true)]
        OrderAmount,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额(美元)", IsSelected = true, IsAli = true)]
        OrderAmountUsd,
        [ExportColumn(ExcelColumnType.Decimal, Title = "运费(人民币)", IsSelected = true, IsAli = true)]
        LogisticsFee,
        [ExportColumn(ExcelColumnType.Decimal, Title = "运费(美元)", IsSelected = true, IsAli = true)]
        LogisticsFeeUsd,
        [ExportColumn(ExcelColumnType.String, Title = "产品金额(人民币)", IsSelected = true, IsAli = true)]
        Goods,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品金额(美元)", IsSelected = true, IsAli = true)]
        GoodsUsd,
        /// <summary>
        /// GoodsQuantity (20) is Integer. The other Ali Integer columns are Num (71) and LotNum
        /// (74).
        /// </summary>
        [ExportColumn(ExcelColumnType.Integer, Title = "产品总数量", IsSelected = true, IsAli = true)]
        GoodsQuantity,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关金额", IsSelected = true, IsAli = true)]
        ApplyValue,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关重量", IsSelected = true, IsAli = true)]
        ApplyWeight,
        [ExportColumn(ExcelColumnType.String, Title = "收件人", IsSelected = true, IsAli = true)]
        Consignee,
        [ExportColumn(ExcelColumnType.String, Title = "详细地址", IsSelected = true, IsAli = true)]
        DetailAddress,
        [ExportColumn(ExcelColumnType.String, Title = "地址", IsSelected = true, IsAli = true)]
        Address,
        [ExportColumn(ExcelColumnType.String, Title = "收件国家", IsSelected = true, IsAli = true)]
        COUNTRY,
        [ExportColumn(ExcelColumnType.String, Title = "收件国家(中文)", IsSelected = true, IsAli = true)]
        COUNTRYCODE,
        [ExportColumn(ExcelColumnType.String, Title = "国家代码", IsSelected = true, IsAli = true)]
        COUNTRYCN,
        [ExportColumn(ExcelColumnType.String, Title = "省/州", IsSelected = true, IsAli = true)]
        Province,
        [ExportColumn(ExcelColumnType.String, Title = "城市", IsSelected = true, IsAli = true)]
        City,
        [ExportColumn(ExcelColumnType.String, Title = "邮编", IsSelected = true, IsAli = true)]
        Zipcode,
        [ExportColumn(ExcelColumnType.String, Title = "电话", IsSelected = true, IsAli = true)]
        Telphone,
        [ExportColumn(ExcelColumnType.String, Title = "手机", IsSelected = true, IsAli = true)]
        Mobile,
        [ExportColumn(ExcelColumnType.String, Title = "手机/电话", IsSelected = true, IsAli = true)]
        TelAndMobile,
        /// <summary>
        /// TrackingNo is 35 here but 3 in ExportOrderPackageFields. This enum also has
        /// OrderPackageTrackingNumber (89), titled 包裹跟踪号.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "跟踪号", IsSelected = true, IsAli = true)]
        TrackingNo,
        [ExportColumn(ExcelColumnType.String, Title = "卖家物流方式", IsSelected = true, IsAli = true)]
        Logistics,
        [ExportColumn(ExcelColumnType.String, Title = "物流方式", IsSelected = true, IsAli = true)]
        ShippingClass,
        [ExportColumn(ExcelColumnType.String, Title = "本地备注", IsSelected = true, IsAli = true)]
        OrderAttribute,
        /// <summary>
        /// LogisticsFeeRmb (39) shares the title 包裹运费 with OrderPackageFreight (92). Both are Ali
        /// columns, so when both are selected the two headers read alike and only Id tells them
        /// apart.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹运费", IsSelected = true, IsAli = true)]
        LogisticsFeeRmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "成本", IsSelected = true, IsAli = true)]
        LogisticsUnitCost,
        /// <summary>
        /// Remark (41) is titled 买家备注, while Remark1 (78) carries 产品备注. Enum names must be unique,
        /// so the two differ only by the suffix.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "买家备注", IsSelected = true, IsAli = true)]
        Remark,
        /// <summary>
        /// The pairs 42/43, 46/47, 48/49 and 57/58 list the 人民币 title first. The pairs 59/60 and
        /// 61/62 list 美元 first.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "交易佣金(人民币)", IsSelected = true, IsAli = true)]
        FixedExpensesRmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "交易佣金(美元)", IsSelected = true, IsAli = true)]
        FixedExpenses,
        [ExportColumn(ExcelColumnType.Decimal, Title = "实际利润", IsSelected = true, IsAli = true)]
        Earnings,
        [ExportColumn(ExcelColumnType.Decimal, Title = "服务费", IsSelected = true, IsAli = true)]
        ServiceFee,
        [ExportColumn(ExcelColumnType.Decimal, Title = "实收金额(人民币)", IsSelected = true, IsAli = true)]
        AlipayAmountRmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "实收金额(美元)", IsSelected = true, IsAli = true)]
        AlipayAmount,
        [ExportColumn(ExcelColumnType.Decimal, Title = "联盟佣金(人民币)", IsSelected = true, IsAli = true)]
        AffiliateConmoneyRmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "联盟佣金(美元)", IsSelected = true, IsAli = true)]
        AffiliateConmoney,
        [ExportColumn(ExcelColumnType.String, Title = "可取消标记", IsSelected = true, IsAli = true)]
        Cancelremark,
        [ExportColumn(ExcelColumnType.Decimal, Title = "毛利", IsSelected = true, IsAli = true)]
        Grossmargin,
        [ExportColumn(ExcelColumnType.Decimal, Title = "预估运费", IsSelected = true, IsAli = true)]
        Estimatefreight,
        [ExportColumn(ExcelColumnType.Time, Title = "订单过期时间", IsSelected = true, IsAli = true)]
        OrderExpirationTime,
        [ExportColumn(ExcelColumnType.String, Title = "支付方式", IsSelected = true, IsAli = true)]
        OrderType,
        [ExportColumn(ExcelColumnType.String, Title = "系统标记", IsSelected = true, IsAli = true)]
        Provider,
        [ExportColumn(ExcelColumnType.String, Title = "税号", IsSelected = true, IsAli = true)]
        NTaxCode,
        [ExportColumn(ExcelColumnType.Decimal, Title = "税费(人民币)", IsSelected = true, IsAli = true)]
        TaxationRmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "税费(美元)", IsSelected = true, IsAli = true)]
        Taxation,
        [ExportColumn(ExcelColumnType.Decimal, Title = "不含税金额(美元)", IsSelected = true, IsAli = true)]
        VATtax,
        [ExportColumn(ExcelColumnType.Decimal, Title = "不含税金额(人民币)", IsSelected = true, IsAli = true)]
        substitutionRmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "欧盟增值税(美元)", IsSelected = true, IsAli = true)]
        VatRemark,
        [ExportColumn(ExcelColumnType.Decimal, Title = "欧盟增值税(人民币)", IsSelected = true, IsAli = true)]
        VatRemarkRmb,
        /// <summary>
        /// SKU (63) through ProductUrl (87) carry product titles inside the order enum. Several
        /// share names with ExportOrderProductFields but not values: ChildOrder is 65 here and 1
        /// there, JsonSKU is 68 here and 4 there.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "SKU", IsSelected = true, IsAli = true)]
        SKU,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品单价", IsSelected = true, IsAli = true)]
        UnitCost,
        [ExportColumn(ExcelColumnType.String, Title = "子订单号", IsSelected = true, IsAli = true)]
        ChildOrder,
        [ExportColumn(ExcelColumnType.String, Title = "产品ID", IsSelected = true, IsAli = true)]
        ShopProductId,
        [ExportColumn(ExcelColumnType.String, Title = "产品图片", IsSelected = true, IsAli = true)]
        Image,
        [ExportColumn(ExcelColumnType.String, Title = "SKU信息", IsSelected = true, IsAli = true)]
        JsonSKU,
        [ExportColumn(ExcelColumnType.String, Title = "第三方SKU", IsSelected = true, IsAli = true)]
        ThirdPartySKU,
        [ExportColumn(ExcelColumnType.String, Title = "产品主图", IsSelected = true, IsAli = true)]
        ProductMain,
        [ExportColumn(ExcelColumnType.Integer, Title = "产品数量", IsSelected = true, IsAli = true)]
        Num,
        /// <summary>
        /// GoodsQuantity9 (72) and Logistics7 (77) differ from GoodsQuantity (20) and Logistics
        /// (36) only by the digit, because enum names cannot repeat.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "产品数量及单位", IsSelected = true, IsAli = true)]
        GoodsQuantity9,
        [ExportColumn(ExcelColumnType.String, Title = "单位", IsSelected = true, IsAli = true)]
        UnitName,
        [ExportColumn(ExcelColumnType.Integer, Title = "每包件数", IsSelected = true, IsAli = true)]
        LotNum,
        [ExportColumn(ExcelColumnType.String, Title = "商家编码", IsSelected = true, IsAli = true)]
        SCode,
        [ExportColumn(ExcelColumnType.String, Title = "产品属性", IsSelected = true, IsAli = true)]
        SkuInfo,
        [ExportColumn(ExcelColumnType.String, Title = "买家选择物流", IsSelected = true, IsAli = true)]
        Logistics7,
        [ExportColumn(ExcelColumnType.String, Title = "产品备注", IsSelected = true, IsAli = true)]
        Remark1,
        [ExportColumn(ExcelColumnType.String, Title = "中文报关名", IsSelected = true, IsAli = true)]
        CnName,
        [ExportColumn(ExcelColumnType.String, Title = "英文报关名", IsSelected = true, IsAli = true)]
        EnName,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关重量(产品)", IsSelected = true, IsAli = true)]
        DWeight,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关单价", IsSelected = true, IsAli = true)]
        BaoUnitCost,
        [ExportColumn(ExcelColumnType.String, Title = "库存名称", IsSelected = true, IsAli = true)]
        Withinwarehouse,
        [ExportColumn(ExcelColumnType.String, Title = "仓位", IsSelected = true, IsAli = true)]
        InventoryPositions,
        [ExportColumn(ExcelColumnType.Decimal, Title = "货源链接", IsSelected = true, IsAli = true)]
        BaoZValue,
        [ExportColumn(ExcelColumnType.Decimal, Title = "货源链接2", IsSelected = true, IsAli = true)]
        BaoYValue,
        [ExportColumn(ExcelColumnType.String, Title = "商品外链", IsSelected = true, IsAli = true)]
        ProductUrl,
        /// <summary>
        /// The OrderPackage block runs from 88 to 96 and carries package titles on the order sheet.
        /// The package sheet's own columns are in ExportOrderPackageFields, with different Ids.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsAli = true)]
        OrderPackageCode,
        [ExportColumn(ExcelColumnType.String, Title = "包裹跟踪号", IsSelected = true, IsAli = true)]
        OrderPackageTrackingNumber,
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹重量", IsSelected = true, IsAli = true)]
        OrderPackageWeight,
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹报关金额", IsSelected = true, IsAli = true)]
        OrderPackageDeclareValue,
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹运费", IsSelected = true, IsAli = true)]
        OrderPackageFreight,
        [ExportColumn(ExcelColumnType.String, Title = "包裹物流方式", IsSelected = true, IsAli = true)]
        OrderPackageLogisticsClass,
        [ExportColumn(ExcelColumnType.String, Title = "包裹备注", IsSelected = true, IsAli = true)]
        OrderPackageRemark,
        [ExportColumn(ExcelColumnType.String, Title = "包裹第三方物流", IsSelected = true, IsAli = true)]
        OrderPackageThirdpartyLogisticsName,
        [ExportColumn(ExcelColumnType.String, Title = "包裹签收状态", IsSelected = true, IsAli = true)]
        OrderPackageReceiveStatus,
        /// <summary>
        /// The DH block runs from StartedDate (97) through ShippingType (114): all IsDH and none
        /// IsAli, giving 19 DH columns with OrderId. The title 下单时间 is reused here after OrderStart
        /// (8, Ali), and again at TransactionCreatedTime (115, eBay).
        /// </summary>
        [ExportColumn(ExcelColumnType.Time, Title = "下单时间", IsSelected = true, IsDH = true)]
        StartedDate,
        [ExportColumn(ExcelColumnType.Time, Title = "付款时间", IsSelected = true, IsDH = true)]
        PayDate,
        [ExportColumn(ExcelColumnType.Time, Title = "履约时间", IsSelected = true, IsDH = true)]
        DeliverTime,
        /// <summary>
        /// DisplayTotalStatus (100) and OrderStatus (13) are both titled 订单状态, but neither is
        /// flagged for the other's platform.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "订单状态", IsSelected = true, IsDH = true)]
        DisplayTotalStatus,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额", IsSelected = true, IsDH = true)]
        TotalPrice,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单总重量", IsSelected = true, IsDH = true)]
        TotalGrossWeight,
        [ExportColumn(ExcelColumnType.Integer, Title = "商品数量", IsSelected = true, IsDH = true)]
        TotalQuantity,
        [ExportColumn(ExcelColumnType.Decimal, Title = "商品申报总价", IsSelected = true, IsDH = true)]
        TotalDeclareValue,
        [ExportColumn(ExcelColumnType.Decimal, Title = "商品申报重量", IsSelected = true, IsDH = true)]
        TotalDeclareWeight,
        /// <summary>
        /// ReceiverName (106), ReceiverCountry (109) and ReceiverCity (111) are flagged for both DH
        /// and eBay. They therefore also count toward eBay's columns.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "收件人姓名", IsSelected = true, IsDH = true, IsEbay = true)]
        ReceiverName,
        [ExportColumn(ExcelColumnType.String, Title = "收件人地址", IsSelected = true, IsDH = true)]
        ReceiverAddressLine,
        [ExportColumn(ExcelColumnType.String, Title = "收件人整体地址", IsSelected = true, IsDH = true)]
        ReceiverAddressAll,
        [ExportColumn(ExcelColumnType.String, Title = "收货国家", IsSelected = true, IsDH = true, IsEbay = true)]
        ReceiverCountry,
        [ExportColumn(ExcelColumnType.String, Title = "收货州/省", IsSelected = true, IsDH = true)]
        ReceiverState,
        [ExportColumn(ExcelColumnType.String, Title = "收货城市", IsSelected = true, IsDH = true, IsEbay = true)]
        ReceiverCity,
        /// <summary>
        /// The title 邮编 appears three times: Zipcode (31, Ali), ReceiverPostalCode (112, DH) and
        /// ReceiverZipCode (128, eBay). Each platform's flags select exactly one of them.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "邮编", IsSelected = true, IsDH = true)]
        ReceiverPostalCode,
        [ExportColumn(ExcelColumnType.String, Title = "收货人联系电话", IsSelected = true, IsDH = true)]
        ReceiverTelphone,
        [ExportColumn(ExcelColumnType.String, Title = "物流服务", IsSelected = true, IsDH = true)]
        ShippingType,
        /// <summary>
        /// The eBay block runs from TransactionCreatedTime (115) through OrderRemark (131). With
        /// OrderId and the three shared receiver members, eBay has 21 columns.
        /// </summary>
        [ExportColumn(ExcelColumnType.Time, Title = "下单时间", IsSelected = true, IsEbay = true)]
        TransactionCreatedTime,
        [ExportColumn(ExcelColumnType.Time, Title = "付款时间", IsSelected = true, IsEbay = true)]
        TransactionPaidTime,
        [ExportColumn(ExcelColumnType.Time, Title = "发货时间", IsSelected = true, IsEbay = true)]
        TransactionShippedTime,
        [ExportColumn(ExcelColumnType.Decimal, Title = "运费", IsSelected = true, IsEbay = true)]
        FreightCost,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额", IsSelected = true, IsEbay = true)]
        TotalAmount,
        [ExportColumn(ExcelColumnType.Decimal, Title = "商品价格", IsSelected = true, IsEbay = true)]
        ItemPrice,
        [ExportColumn(ExcelColumnType.Decimal, Title = "商品重量", IsSelected = true, IsEbay = true)]
        ItemWeight,
        [ExportColumn(ExcelColumnType.Integer, Title = "商品数量", IsSelected = true, IsEbay = true)]
        ItemNumber,
        [ExportColumn(ExcelColumnType.Decimal, Title = "商品申报价值", IsSelected = true, IsEbay = true)]
        ItemDeclaredValue,
        [ExportColumn(ExcelColumnType.Decimal, Title = "商品申报重量", IsSelected = true, IsEbay = true)]
        ItemDeclaredWeight,
        /// <summary>
        /// RecieverAddress (125, eBay) and ReceiverAddressLine (107, DH) share the title 收件人地址 but
        /// have different Ids.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "收件人地址", IsSelected = true, IsEbay = true)]
        RecieverAddress,
        [ExportColumn(ExcelColumnType.String, Title = "收件人完整地址", IsSelected = true, IsEbay = true)]
        ReceiverFullAddress,
        [ExportColumn(ExcelColumnType.String, Title = "收货州/省", IsSelected = true, IsEbay = true)]
        ReceiverProvince,
        [ExportColumn(ExcelColumnType.String, Title = "邮编", IsSelected = true, IsEbay = true)]
        ReceiverZipCode,
        [ExportColumn(ExcelColumnType.String, Title = "收货人电话", IsSelected = true, IsEbay = true)]
        ReceiverPhone,
        [ExportColumn(ExcelColumnType.String, Title = "物流服务", IsSelected = true, IsEbay = true)]
        ShippingService,
        /// <summary>
        /// OrderRemark (131) is the highest value, so a field appended after it gets 132.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "订单备注", IsSelected = true, IsEbay = true)]
        OrderRemark,
    }

    /// <summary>
    /// 导出的包裹表的列
    /// </summary>
    public enum ExportOrderPackageFields
    {
        /// <summary>
        /// None = 0 again, so the values here restart and overlap the order enum: OrderId is 1 in
        /// both, but 2 is PackageCode here and BuyID there.
        /// </summary>
        None = 0,
        /// <summary>
        /// OrderId (1) is flagged for Ali and eBay but not DH, so the DH package columns are only
        /// those from 23 to 29.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "订单号", IsSelected = true, IsAli = true, IsEbay = true)]
        OrderId,
        /// <summary>
        /// The Ali block runs from PackageCode (2) to PostageNo (22), which gives 22 Ali columns
        /// counting OrderId.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsAli = true)]
        PackageCode,
        [ExportColumn(ExcelColumnType.String, Title = "跟踪号", IsSelected = true, IsAli = true)]
        TrackingNo,
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹重量", IsSelected = true, IsAli = true)]
        BasicWeight,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关金额", IsSelected = true, IsAli = true)]
        DeclaredValue,
        /// <summary>
        /// FreightUnit (6) has the 美元 title and Freight (7) the 人民币 one. PayAmount (8) and
        /// PayAmountCny (9) follow the same 美元-first order.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "运费(美元)", IsSelected = true, IsAli = true)]
        FreightUnit,
        [ExportColumn(ExcelColumnType.Decimal, Title = "运费(人民币)", IsSelected = true, IsAli = true)]
        Freight,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额(美元)", IsSelected = true, IsAli = true)]
        PayAmount,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额(人民币)", IsSelected = true, IsAli = true)]
        PayAmountCny,
        [ExportColumn(ExcelColumnType.String, Title = "物流方式", IsSelected = true, IsAli = true)]
        LogisticsClass,
        [ExportColumn(ExcelColumnType.String, Title = "优选渠道", IsSelected = true, IsAli = true)]
        PreferredChannelName,
        [ExportColumn(ExcelColumnType.String, Title = "卖家物流方式", IsSelected = true, IsAli = true)]
        SellerLogisticsWays,
        [ExportColumn(ExcelColumnType.String, Title = "收件国家(中文)", IsSelected = true, IsAli = true)]
        CountryCode,
        [ExportColumn(ExcelColumnType.String, Title = "收件国家", IsSelected = true, IsAli = true)]
        COUNTRY,
        [ExportColumn(ExcelColumnType.String, Title = "邮编", IsSelected = true, IsAli = true)]
        Zipcode,
        [ExportColumn(ExcelColumnType.String, Title = "收件人", IsSelected = true, IsAli = true)]
        ContactName,
        [ExportColumn(ExcelColumnType.String, Title = "店铺", IsSelected = true, IsAli = true)]
        Account,
        [ExportColumn(ExcelColumnType.String, Title = "海关编码名称", IsSelected = true, IsAli = true)]
        Name,
        [ExportColumn(ExcelColumnType.String, Title = "第三方物流", IsSelected = true, IsAli = true)]
        ThirdPartyLogisticsName,
        [ExportColumn(ExcelColumnType.String, Title = "发货渠道", IsSelected = true, IsAli = true)]
        SendChanneFromClass,
        [ExportColumn(ExcelColumnType.String, Title = "缺货", IsSelected = true, IsAli = true)]
        OutOfStock,
        [ExportColumn(ExcelColumnType.Decimal, Title = "物流账号", IsSelected = true, IsAli = true)]
        PostageNo,
        /// <summary>
        /// The DH block runs from GTInvoiceId (23) to LogisticsCompany (29), seven columns.
        /// GTInvoiceId is 23 here and 39 in the product enum.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "GTInvoice", IsSelected = true, IsDH = true)]
        GTInvoiceId,
        [ExportColumn(ExcelColumnType.String, Title = "物流宝包裹ID", IsSelected = true, IsDH = true)]
        WlbPackageId,
        [ExportColumn(ExcelColumnType.String, Title = "国际物流跟踪号", IsSelected = true, IsDH = true)]
        TrackingNumber,
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹称重重量", IsSelected = true, IsDH = true)]
        GrossWeight,
        [ExportColumn(ExcelColumnType.String, Title = "渠道名称", IsSelected = true, IsDH = true)]
        ShippingType,
        [ExportColumn(ExcelColumnType.String, Title = "物流备注", IsSelected = true, IsDH = true)]
        ShippingRemark,
        [ExportColumn(ExcelColumnType.String, Title = "物流公司", IsSelected = true, IsDH = true)]
        LogisticsCompany,
        /// <summary>
        /// The eBay block runs from PackageId (30) to PackageShippingStatus (35), seven columns
        /// counting OrderId. Its titles 包裹号, 跟踪号, 包裹重量 and 物流方式 repeat Ali members 2, 3, 4 and 10,
        /// and 物流公司 repeats DH's LogisticsCompany (29).
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsEbay = true)]
        PackageId,
        [ExportColumn(ExcelColumnType.String, Title = "跟踪号", IsSelected = true, IsEbay = true)]
        PackageTrackingNumber,
        [ExportColumn(ExcelColumnType.Decimal, Title = "包裹重量", IsSelected = true, IsEbay = true)]
        PackageGrossWeight,
        [ExportColumn(ExcelColumnType.String, Title = "物流公司", IsSelected = true, IsEbay = true)]
        PackageLogisticsCompany,
        [ExportColumn(ExcelColumnType.String, Title = "物流方式", IsSelected = true, IsEbay = true)]
        PackageLogisticsType,
        [ExportColumn(ExcelColumnType.String, Title = "发货状态", IsSelected = true, IsEbay = true)]
        PackageShippingStatus,
    }

    /// <summary>
    /// 导出的产品表的列
    /// </summary>
    public enum ExportOrderProductFields
    {
        /// <summary>
        /// ChildOrder takes 1 here, so OrderId is 2 in this enum, not 1 as in the other two. Ids
        /// must not be matched across enums by assuming OrderId is 1.
        /// </summary>
        None = 0,
        /// <summary>
        /// The Ali block runs from ChildOrder (1) to ProductUrl (38), and all 38 members are IsAli.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "子订单号", IsSelected = true, IsAli = true)]
        ChildOrder,
        [ExportColumn(ExcelColumnType.String, Title = "订单号", IsSelected = true, IsAli = true, IsEbay = true)]
        OrderId,
        [ExportColumn(ExcelColumnType.String, Title = "产品ID", IsSelected = true, IsAli = true)]
        ShopProductId,
        [ExportColumn(ExcelColumnType.String, Title = "SKU信息", IsSelected = true, IsAli = true)]
        JsonSKU,
        [ExportColumn(ExcelColumnType.String, Title = "第三方SKU", IsSelected = true, IsAli = true)]
        ThirdPartySKU,
        [ExportColumn(ExcelColumnType.String, Title = "第三方SKU2", IsSelected = true, IsAli = true)]
        ThirdPartySKU2,
        [ExportColumn(ExcelColumnType.String, Title = "产品主图", IsSelected = true, IsAli = true)]
        ProductMain,
        [ExportColumn(ExcelColumnType.String, Title = "产品名称", IsSelected = true, IsAli = true)]
        ProdcutName,
        /// <summary>
        /// UnitCost (9) carries the 美元 unit price and UnitCostRmb (10) the 人民币 one, like PayAmount
        /// 19/20. BaoRAmountmb (31) and BaoRAmount (32) list 人民币 first instead.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品单价(美元)", IsSelected = true, IsAli = true)]
        UnitCost,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品单价(人民币)", IsSelected = true, IsAli = true)]
        UnitCostRmb,
        /// <summary>
        /// ProductQty (11) is a String titled with both quantity and unit, while TotalQty (12) is
        /// the Integer count. The unit alone is UnitName (13).
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "产品数量及单位", IsSelected = true, IsAli = true)]
        ProductQty,
        [ExportColumn(ExcelColumnType.Integer, Title = "产品数量", IsSelected = true, IsAli = true)]
        TotalQty,
        [ExportColumn(ExcelColumnType.String, Title = "单位", IsSelected = true, IsAli = true)]
        UnitName,
        [ExportColumn(ExcelColumnType.Integer, Title = "每包件数", IsSelected = true, IsAli = true)]
        LotNum,
        [ExportColumn(ExcelColumnType.String, Title = "商家编码", IsSelected = true, IsAli = true)]
        SCode,
        [ExportColumn(ExcelColumnType.String, Title = "产品属性", IsSelected = true, IsAli = true)]
        SkuInfo,
        [ExportColumn(ExcelColumnType.String, Title = "买家选择物流", IsSelected = true, IsAli = true)]
        Logistics,
        [ExportColumn(ExcelColumnType.String, Title = "产品备注", IsSelected = true, IsAli = true)]
        Remark,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额(美元)", IsSelected = true, IsAli = true)]
        PayAmount,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单金额(人民币)", IsSelected = true, IsAli = true)]
        PayAmountRmb,
        [ExportColumn(ExcelColumnType.String, Title = "中文报关名", IsSelected = true, IsAli = true)]
        CnName,
        [ExportColumn(ExcelColumnType.String, Title = "英文报关名", IsSelected = true, IsAli = true)]
        EnName,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关重量", IsSelected = true, IsAli = true)]
        DWeight,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关单价", IsSelected = true, IsAli = true)]
        BaoUnitCost,
        [ExportColumn(ExcelColumnType.String, Title = "库存名称", IsSelected = true, IsAli = true)]
        Withinwarehouse,
        [ExportColumn(ExcelColumnType.String, Title = "仓位", IsSelected = true, IsAli = true)]
        InventoryPositions,
        /// <summary>
        /// BaoZValue (27) and BaoYValue (28) share their names with order members 85 and 86, but
        /// here they have other values and the titles 报关总价 and 承诺发货天数.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关总价", IsSelected = true, IsAli = true)]
        BaoZValue,
        [ExportColumn(ExcelColumnType.Decimal, Title = "承诺发货天数", IsSelected = true, IsAli = true)]
        BaoYValue,
        [ExportColumn(ExcelColumnType.String, Title = "货源链接", IsSelected = true, IsAli = true)]
        Url1,
        [ExportColumn(ExcelColumnType.String, Title = "货源链接2", IsSelected = true, IsAli = true)]
        Url,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关单价(人民币)", IsSelected = true, IsAli = true)]
        BaoRAmountmb,
        [ExportColumn(ExcelColumnType.Decimal, Title = "报关单价(美元)", IsSelected = true, IsAli = true)]
        BaoRAmount,
        [ExportColumn(ExcelColumnType.Decimal, Title = "运费", IsSelected = true, IsAli = true)]
        Postage,
        [ExportColumn(ExcelColumnType.Decimal, Title = "单件运费", IsSelected = true, IsAli = true)]
        PostageUnit,
        [ExportColumn(ExcelColumnType.String, Title = "收件国家", IsSelected = true, IsAli = true)]
        COUNTRY,
        [ExportColumn(ExcelColumnType.String, Title = "海关编码名称", IsSelected = true, IsAli = true)]
        CName,
        [ExportColumn(ExcelColumnType.String, Title = "税号", IsSelected = true, IsAli = true)]
        Duty10,
        /// <summary>
        /// ProductUrl (38) is flagged for Ali and DH. It is the only product member shared by two
        /// platforms besides OrderId, which is Ali and eBay.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "商品外链", IsSelected = true, IsAli = true, IsDH = true)]
        ProductUrl,
        /// <summary>
        /// The DH block covers ProductUrl (38) and GTInvoiceId (39) through DeclaredNameEN2 (58),
        /// which makes 21 DH columns.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "GT物流系统Invoice_Id", IsSelected = true, IsDH = true)]
        GTInvoiceId,
        [ExportColumn(ExcelColumnType.String, Title = "DHgate产品id", IsSelected = true, IsDH = true)]
        DHProductId,
        [ExportColumn(ExcelColumnType.String, Title = "REF币ISP平台产品编码", IsSelected = true, IsDH = true)]
        ReFISprodCode,
        [ExportColumn(ExcelColumnType.String, Title = "产品skuID", IsSelected = true, IsDH = true)]
        SkuId,
        [ExportColumn(ExcelColumnType.String, Title = "产品SKU编码", IsSelected = true, IsDH = true)]
        SkuCode,
        /// <summary>
        /// ProductName (44) repeats the title 产品名称 of the Ali member ProdcutName (8). Enum names
        /// must differ, but titles need not.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "产品名称", IsSelected = true, IsDH = true)]
        ProductName,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品采购价", IsSelected = true, IsDH = true)]
        PurchasePriceCNY,
        [ExportColumn(ExcelColumnType.Decimal, Title = "购买数量以及单位", IsSelected = true, IsDH = true)]
        Amount,
        /// <summary>
        /// The title 产品数量 appears on TotalQty (12, Ali), Quantity (47, DH) and ProductQuantity (66,
        /// eBay), all Integer.
        /// </summary>
        [ExportColumn(ExcelColumnType.Integer, Title = "产品数量", IsSelected = true, IsDH = true)]
        Quantity,
        [ExportColumn(ExcelColumnType.String, Title = "产品单位", IsSelected = true, IsDH = true)]
        MeasureId,
        [ExportColumn(ExcelColumnType.Integer, Title = "包装数量", IsSelected = true, IsDH = true)]
        PackingQuantity,
        [ExportColumn(ExcelColumnType.String, Title = "产品SKU编码2", IsSelected = true, IsDH = true)]
        SkuCode2,
        [ExportColumn(ExcelColumnType.String, Title = "产品属性", IsSelected = true, IsDH = true)]
        ProAttrDTOLst,
        [ExportColumn(ExcelColumnType.String, Title = "贸易条款", IsSelected = true, IsDH = true)]
        ShippingType,
        [ExportColumn(ExcelColumnType.String, Title = "订单备注", IsSelected = true, IsDH = true)]
        ShippingPreReference,
        [ExportColumn(ExcelColumnType.Decimal, Title = "订单总价", IsSelected = true, IsDH = true)]
        TotalPrice,
        [ExportColumn(ExcelColumnType.String, Title = "申报名(中文)", IsSelected = true, IsDH = true)]
        DeclaredNameCN,
        [ExportColumn(ExcelColumnType.String, Title = "申报名(英文)", IsSelected = true, IsDH = true)]
        DeclaredNameEN,
        [ExportColumn(ExcelColumnType.Decimal, Title = "申报价值", IsSelected = true, IsDH = true)]
        DeclaredValue,
        [ExportColumn(ExcelColumnType.String, Title = "申报品名(英文)", IsSelected = true, IsDH = true)]
        DeclaredNameEN2,
        /// <summary>
        /// The eBay block runs from PackageId (59) to ProductEBayPositions (74), 16 members, which
        /// gives 17 eBay columns with OrderId. PackageId is 59 here and 30 in the package enum.
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "包裹号", IsSelected = true, IsEbay = true)]
        PackageId,
        [ExportColumn(ExcelColumnType.String, Title = "产品编码", IsSelected = true, IsEbay = true)]
        ProductCode,
        [ExportColumn(ExcelColumnType.String, Title = "中文申报名", IsSelected = true, IsEbay = true)]
        ProductDeclaredCNName,
        [ExportColumn(ExcelColumnType.String, Title = "英文申报名", IsSelected = true, IsEbay = true)]
        ProductDeclaredENName,
        [ExportColumn(ExcelColumnType.String, Title = "俄文申报名", IsSelected = true, IsEbay = true)]
        ProductDeclaredRUName,
        [ExportColumn(ExcelColumnType.String, Title = "产品中文名", IsSelected = true, IsEbay = true)]
        ProductCnName,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品价格", IsSelected = true, IsEbay = true)]
        ProductPrice,
        [ExportColumn(ExcelColumnType.Integer, Title = "产品数量", IsSelected = true, IsEbay = true)]
        ProductQuantity,
        [ExportColumn(ExcelColumnType.String, Title = "SKU", IsSelected = true, IsEbay = true)]
        ProductSku,
        [ExportColumn(ExcelColumnType.String, Title = "产品备注", IsSelected = true, IsEbay = true)]
        ProductRemark,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品金额", IsSelected = true, IsEbay = true)]
        ProductAmount,
        [ExportColumn(ExcelColumnType.String, Title = "类目(中文)", IsSelected = true, IsEbay = true)]
        ProductCategoryCN,
        [ExportColumn(ExcelColumnType.String, Title = "类目(英文)", IsSelected = true, IsEbay = true)]
        ProductCategoryEN,
        [ExportColumn(ExcelColumnType.Decimal, Title = "产品重量", IsSelected = true, IsEbay = true)]
        ProductWeight,
        /// <summary>
        /// ProductDeclaredValue (73, eBay) and DeclaredValue (57, DH) both read 申报价值.
        /// </summary>
        [ExportColumn(ExcelColumnType.Decimal, Title = "申报价值", IsSelected = true, IsEbay = true)]
        ProductDeclaredValue,
        /// <summary>
        /// ProductEBayPositions (74) is the last value here, and it shares the title 仓位 with the
        /// Ali member InventoryPositions (26).
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "仓位", IsSelected = true, IsEbay = true)]
        ProductEBayPositions,
    }
}
