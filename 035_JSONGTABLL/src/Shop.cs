/*
 * Passes each request through to the shop DAL, which is created from the factory instance on every
 * call; renaming returns the DAL's success flag and lookup returns whatever the DAL finds for that
 * user and shop.
 */
using JSON.GTA.DALFactory;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 店铺的本地资料（显示名称；用户名下的店铺）
    /// </summary>
    public class Shop
    {
        public bool ChangeDisplayName(ONLINE_SHOP shop, string displayName)
        {
            return Factory.EnsureInstance().CreateShopDAL().ChangeDisplayName(shop, displayName);
        }

        /// <summary>
        /// 用户名下的一个店铺；用户没有该店铺时为空
        /// </summary>
        public ONLINE_SHOP GetById(long userId, long shopId)
        {
            return Factory.EnsureInstance().CreateShopDAL().Get(userId, shopId);
        }
    }
}
