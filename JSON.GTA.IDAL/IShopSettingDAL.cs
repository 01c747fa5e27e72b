namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 店铺设置（SHOP_SETTINGS）
    /// </summary>
    public interface IShopSettingDAL
    {
    }
}
