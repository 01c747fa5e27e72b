/*
 * Keeps the shop passed to the constructor as a read-only CurrentShop and stores nothing else for
 * the IStoreDAL contract.
 */
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// eBay 店铺数据的本地存储（店铺类目由 StoreAPI 在线读取，本地不存）
    /// </summary>
    public class StoreDAL : IStoreDAL
    {
        public StoreDAL(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }
    }
}
