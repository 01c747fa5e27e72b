using JSON.GTA.DALFactory;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 本地用户库中的店铺（ONLINE_SHOP），经数据层工厂的店铺对象读取
    /// </summary>
    public class Shop
    {
        /// <summary>
        /// 用户名下的一个店铺；用户没有该店铺时为空
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP GetById(long userId, long shopId)
        {
            return Factory.EnsureInstance().CreateShopDAL().Get(userId, shopId);
        }
    }
}
