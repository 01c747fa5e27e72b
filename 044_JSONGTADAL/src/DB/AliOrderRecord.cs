/*
 * Registers the Ali order-export record database with the shop-scoped maintainer: version 0,
 * script AliOrderRecord.Sql, ShopType.Ali and DatabaseType.ExportOrder, with an Upgrade override
 * that only calls the base.
 */
using System.Data.SQLite;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 订单导出记录
    /// </summary>
    internal class AliOrderRecord : ShopDBMaintain
    {
        public AliOrderRecord()
            : base(0, "AliOrderRecord.Sql", ShopType.Ali, DatabaseType.ExportOrder)
        {
            
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version); 
        }
    }
}
