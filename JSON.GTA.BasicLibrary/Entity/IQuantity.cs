namespace JSON.GTA.Entity
{
    /// <summary>
    /// 包裹中带数量的商品记录（eBay、敦煌的包裹商品）。
    /// </summary>
    public interface IQuantity
    {
        /// <summary>
        /// 数量
        /// </summary>
        int Quantity { get; set; }
    }
}
