/*
 * Adds the RenewExpire call to ProductQmApi, returning the reply's modifyCount.
 */
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface IProductAPI
    {
        /// <summary>
        /// 线上商品延长有效期（编号以分号分隔）；返回延长了的商品数
        /// </summary>
        int RenewExpire(long[] productIds);
    }

    public partial class ProductQmApi
    {
        public int RenewExpire(long[] productIds)
        {
            // For example, [1001, 1002] is sent as "1001;1002".
            JObject json = CallAli(CurrentShop, "api.renewExpire", Params("productIds", string.Join(";", productIds)));
            return Int(json, "modifyCount");
        }
    }
}
