/*
 * Declares the Arise product database for the shop-scoped maintainer with version 0, the
 * AriseProduct.Sql script, ShopType.Arise and DatabaseType.Product; Upgrade just defers to the
 * base.
 */
using JSON.GTA.API.Contract;
using System.Data.SQLite;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 商品库
    /// </summary>
    internal class AriseProduct : ShopDBMaintain
    {
        public AriseProduct()
            : base(0, @"AriseProduct.Sql", ShopType.Arise, DatabaseType.Product)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);
        }
    }
}
