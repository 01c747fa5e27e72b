/*
 * Login contract that a legacy ONLINE_SHOP holds in its ShopAuth property.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 旧版店铺登录（ONLINE_SHOP.ShopAuth）。
    /// </summary>
    public interface IShopAuth
    {
        bool Login(ONLINE_SHOP shop);
    }
}
