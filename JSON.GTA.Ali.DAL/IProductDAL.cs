using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺商品库（Ali.db，033 的 Ali.txt）的存取
    /// </summary>
    public partial interface IProductDAL
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 线上编号为这些的本地商品记为在售
        /// </summary>
        void OnlineAeProducts(long[] productIds);

        /// <summary>
        /// 线上编号为这些的本地商品记为已下架
        /// </summary>
        void OfflineAeProducts(long[] productIds);

        /// <summary>
        /// 商品分组（一级分组带其子分组）
        /// </summary>
        IList<AliProductGroup> ReadAllGroup();

        /// <summary>
        /// 以这些分组换掉本地的全部分组
        /// </summary>
        void SaveAllGroup(IList<AliProductGroup> groups);

        /// <summary>
        /// 服务模板
        /// </summary>
        IList<AliPromiseTemplate> ReadAllPromise();

        /// <summary>
        /// 以这些服务模板换掉本地的全部服务模板
        /// </summary>
        void SaveAllPromise(IList<AliPromiseTemplate> templates);

    }
}
