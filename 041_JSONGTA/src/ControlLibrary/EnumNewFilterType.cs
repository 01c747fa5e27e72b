namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 保存的库存筛选条件的种类（FilterInfo.FilterType；InventoryBLL.LoadFilterList 按它读取）
    /// </summary>
    public enum EnumNewFilterType
    {
        /// <summary>
        /// 库存产品列表的筛选条件
        /// </summary>
        Product = 0,
        /// <summary>
        /// 采购单的筛选条件（PurchaseNote 读取 LoadFilterList(1)）
        /// </summary>
        Inventory = 1,
    }
}
