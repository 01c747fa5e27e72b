/*
 * Registers the Ali choice-warehouse-product shop database with ShopDBMaintain, passing 0 and its
 * script name. Its Upgrade override only calls the base, so this file adds no version-specific
 * schema steps.
 */
using JSON.GTA.Entity;
using System.Data.SQLite;

namespace JSON.GTA.DAL.DB
{
    class AliChoiceWarehouseProduct : ShopDBMaintain
    {
        public AliChoiceWarehouseProduct()
            : base(0, "AliChoiceWarehouseProduct.Sql", API.Contract.ShopType.Ali, DatabaseType.AliChoiceWarehouseProduct)
        {

        }

        /// <summary>
        /// 执行数据库升级
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="version"></param>
        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);
        }
    }
}
