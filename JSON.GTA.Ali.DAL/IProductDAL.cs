using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺商品库（Ali.db，033 的 Ali.txt）的存取
    /// </summary>
    public interface IProductDAL
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 线上编号为这些的本地商品记为在售
        /// </summary>
        void OnlineAeProducts(long[] productIds);
    }
}
