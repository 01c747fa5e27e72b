using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺商品库：表 ALI_PRODUCT，PRODUCT_ID 为线上编号，ONLINE_STATE 为 ProductOnlineState
    /// </summary>
    internal class ProductDAL : IProductDAL
    {
        public ProductDAL(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public void OnlineAeProducts(long[] productIds)
        {
            if (productIds == null || productIds.Length == 0)
                return;
            var parameters = new Dictionary<string, object> { { "ONLINE_STATE", ProductOnlineState.onSelling } };
            for (int i = 0; i < productIds.Length; i++)
                parameters["p" + i] = productIds[i];
            string sql = string.Format("UPDATE [ALI_PRODUCT] SET [ONLINE_STATE] = @ONLINE_STATE WHERE [PRODUCT_ID] IN ({0})",
                string.Join(",", productIds.Select((id, i) => "@p" + i)));
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                    Db.Execute(connection, sql, parameters);
            }
        }
    }
}
