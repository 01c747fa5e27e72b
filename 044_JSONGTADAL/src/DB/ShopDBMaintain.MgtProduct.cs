using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// Magento 店铺的商品库（商品、价格、图片、选项、分类、网站与店面；108 SQLiteDAL 读写），schema version 1
    /// </summary>
    internal class MgtProduct : ShopDBMaintain
    {
        public MgtProduct()
            : base(1, "MgtProduct.Sql", ShopType.Magento, DatabaseType.Product)
        {
        }
    }
}
