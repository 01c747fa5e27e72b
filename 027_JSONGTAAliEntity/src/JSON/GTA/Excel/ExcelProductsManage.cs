using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Excel
{
    #region 系统列(13)

    /// <summary>
    /// 上传表里面 13-25 为系统属性：不要修改其顺序
    /// </summary>
    public enum ExcelProductsManage
    {
        /// <summary>
        /// Image 产品图片
        /// </summary>

        [ExportColumn(ExcelColumnType.Image, Title = "产品图片", IsSelected = true)] //产品
        Image = 1,

        /// <summary>
        /// Images 图片路径
        /// </summary>

        [ExportColumn(ExcelColumnType.String, Title = "图片路径", IsSelected = true)]//产品
        Images,

        /// <summary>
        /// ID 序号
        /// </summary>

        [ExportColumn(ExcelColumnType.Long, Title = "序号", IsSelected = true)] //产品
        ID,

        /// <summary>
        /// Subject 标题
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "标题", IsSelected = true)] //产品
        Subject,

        /// <summary>
        /// IsTaobao 是否为淘宝代销
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "是否为淘宝代销", IsSelected = true)] //产品
        IsTaobao,

        /// <summary>
        /// Brand 品牌
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "品牌", IsSelected = true)] //产品
        Brand,

        /// <summary>
        /// CategoryName 产品类目
        /// </summary>

        [ExportColumn(ExcelColumnType.String, Title = "类目", IsSelected = true)] //产品
        CategoryName, //产品类目
        /// <summary>
        /// CategoryId
        /// </summary>

        [ExportColumn(ExcelColumnType.Long, Title = "分类编号", IsSelected = true)] //产品
        CategoryId,

        /// <summary>
        /// GroupIds 分组
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "分组", IsSelected = true)] //产品
        GroupIds,

        /// <summary>
        /// ProductId 产品ID
        /// </summary>
        [ExportColumn(ExcelColumnType.Long, Title = "产品ID", IsSelected = true)] //产品
        ProductId,

        /// <summary>
        /// MaxPrice 售价(US $)
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "售价(US $)", IsSelected = true)] //产品
        MaxPrice,

        /// <summary>
        /// IsBulk
        /// </summary>

        [ExportColumn(ExcelColumnType.String, Title = "是否批发销售", IsSelected = true)] //产品
        IsBulk,

        /// <summary>
        /// 库存
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "库存", IsSelected = true)]//产品
        IpmSkuStock,

        /// <summary>
        /// OnlineStatu
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "线上状态", IsSelected = true)] //产品
        OnlineState,

        /// <summary>
        /// LocalState
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "本地状态", IsSelected = true)] //产品
        LocalState,

        /// <summary>
        /// CurrentShop 运费模板
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "运费模板", IsSelected = true)] //产品
        CurrentShop,

        /// <summary>
        /// SourceList 来源
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "来源", IsSelected = true)] //产品
        SourceList,

        /// <summary>
        /// UpdateTime 修改时间
        /// </summary>
        [ExportColumn(ExcelColumnType.Time, Title = "修改时间", IsSelected = true)]//产品
        UpdateTime,

        /// <summary>
        /// WsOfflineDate 下架时间
        /// </summary>
        [ExportColumn(ExcelColumnType.Time, Title = "下架时间", IsSelected = true)] //产品
        WsOfflineDate,

        /// <summary>
        /// SKU_SKU编号
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "商家编码", IsSelected = true)] //产品   
        SkuCode,

        /// <summary>
        /// TotalPv  30天浏览量
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "30天浏览量", IsSelected = true)] //产品
        TotalPv,

        /// <summary>
        /// OrderCnt 30天销售量
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "30天销售量", IsSelected = true)] //产品
        OrderCnt,

        /// <summary>
        /// ExpCnt 30天曝光量
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "30天曝光量", IsSelected = true)] //产品
        ExpCnt,

        /// <summary>
        /// ClickScjByrCnt 30天加收藏夹人数
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "30天加收藏夹人数", IsSelected = true)] //产品
        ClickScjByrCnt,

        /// <summary>
        /// ClickGwcByrCnt
        /// </summary>

        [ExportColumn(ExcelColumnType.UInt, Title = "30天加购物车人数", IsSelected = true)] //产品
        ClickGwcByrCnt, //30天加购物车人数

        /// <summary>
        /// DiagnosisName 诊断结果
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "诊断结果", IsSelected = true)] //产品
        DiagnosisName,

        /// <summary>
        /// UnitID 产品单位
        /// </summary>

        [ExportColumn(ExcelColumnType.String, Title = "产品单位", IsSelected = true)] //产品
        UnitID,

        /// <summary>
        /// OfflineReason
        /// </summary>

        [ExportColumn(ExcelColumnType.String, Title = "下架原因", IsSelected = true)] //产品
        OfflineReason,

        /// <summary>
        /// EffectivityDay 线上产品有效期
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "线上有效期", IsSelected = true)] //产品
        EffectivityDay,

        /// <summary>
        /// wsValidNum 商品有效期
        /// </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "商品有效期", IsSelected = true)] //产品
        WsValidNum,

        /// <summary>
        /// DeliveryTime 备货期
        /// </summary>
        [ExportColumn(ExcelColumnType.Long, Title = "备货期", IsSelected = true)] //产品
        DeliveryTime,

        ///   <summary>
        ///   重量（kg）
        ///   </summary>
        [ExportColumn(ExcelColumnType.UInt, Title = "重量（kg）", IsSelected = true)]
        GrossWeight,

        /// <summary>
        ///  属性
        /// </summary>
        [ExportColumn(ExcelColumnType.String, Title = "规格属性", IsSelected = true)]
        PriceProperty, //规格属性

    }
    #endregion
}
