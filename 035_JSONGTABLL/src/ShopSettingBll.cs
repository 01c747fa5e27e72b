/*
 * Passes a shop and its settings straight to the shop-setting DAL from the factory and returns
 * that DAL's result.
 */
using JSON.GTA.DALFactory;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 店铺设置的保存（各平台的店铺设置窗口调用）
    /// </summary>
    public static class ShopSettingBll
    {
        public static bool EnsureSettings(ONLINE_SHOP shop, IShopSetting setting)
        {
            return Factory.EnsureInstance().CreateShopSettingDAL().EnsureSettings(shop, setting);
        }
    }
}
