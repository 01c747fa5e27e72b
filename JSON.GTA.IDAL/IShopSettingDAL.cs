namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 店铺设置（SHOP_SETTINGS）
    /// </summary>
    public interface IShopSettingDAL
    {
        /// <summary>
        /// 保存店铺的设置
        /// </summary>
        bool EnsureSettings(JSON.GTA.Entity.ONLINE_SHOP shop, JSON.GTA.Entity.IShopSetting setting);
    }
}
