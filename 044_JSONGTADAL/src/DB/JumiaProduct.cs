/*
 * Declares the Jumia product database for the shop-scoped maintainer: version 0, script
 * JumiaProduct.Sql, ShopType.Jumia and DatabaseType.Product, with an Upgrade override that only
 * calls the base.
 */
using JSON.GTA.API.Contract;
using System.Data.SQLite;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 商品
    /// </summary>
    internal class JumiaProduct : ShopDBMaintain
    {

        public JumiaProduct()
            : base(0, @"JumiaProduct.Sql", ShopType.Jumia, DatabaseType.Product)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);
        }
    }
}
