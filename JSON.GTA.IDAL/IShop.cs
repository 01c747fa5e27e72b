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

        /// <summary>
        /// 用户名下的一个店铺（用户没有该店铺时为空）
        /// </summary>
        JSON.GTA.Entity.ONLINE_SHOP Get(long userID, long shopId);
    }
}
