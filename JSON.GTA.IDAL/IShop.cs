namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 店铺（ONLINE_SHOP）
    /// </summary>
    public interface IShop
    {
        /// <summary>
        /// 改店铺的显示名称（本地）
        /// </summary>
        bool ChangeDisplayName(JSON.GTA.Entity.ONLINE_SHOP online_shop, string displayName);
    }
}
