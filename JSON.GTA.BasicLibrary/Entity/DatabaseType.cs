namespace JSON.GTA.Entity
{
    /// <summary>
    /// 店铺数据库类型。保存在 User.db 的 LocalShopDBs.DBType（byte）中。
    /// 各平台代码用不同的名字称呼同一个库，故有同值的别名：
    /// 0 为商品/店铺库，1 为订单库（ShopDAL 按 DBType = 1 统计订单）。
    /// </summary>
    public enum DatabaseType : byte
    {
        Default = 0,
        Shop = 0,
        Product = 0,
        SQLite = 0,
        Sqlite = 1,
        Order = 1,
        SqlLite2 = 1,
        ProductImg = 2,
        ExportOrder = 3,
        Message = 4,
        AliChoiceProduct = 5,
        AliChoiceWarehouseProduct = 6,
        AliChoiceWarehouseProductLog = 7
    }
}
