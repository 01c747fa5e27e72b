using JSON.GTA.DALFactory;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 店铺的本地资料（显示名称）
    /// </summary>
    public class Shop
    {
        public bool ChangeDisplayName(ONLINE_SHOP shop, string displayName)
        {
            return Factory.EnsureInstance().CreateShopDAL().ChangeDisplayName(shop, displayName);
        }
    }
}
