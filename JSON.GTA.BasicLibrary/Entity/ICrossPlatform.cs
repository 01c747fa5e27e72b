namespace JSON.GTA.Entity
{
    /// <summary>
    /// 可在平台之间搬家的商品。
    /// </summary>
    public interface ICrossPlatform
    {
        /// <summary>
        /// 商品来自的平台（ShopType 的值），本平台的商品为空
        /// </summary>
        int? FromShopType { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        string Subject { get; set; }

        /// <summary>
        /// 商品在其平台上的线上编号（未发布时为空）
        /// </summary>
        string GetProductOnlineId();
    }
}
