/*
 * Declares the Ali message database for the shop-scoped maintainer, passing version 0, the
 * AliMessage.Sql script, ShopType.Ali and DatabaseType.Message; the Upgrade override adds nothing
 * to the base step.
 */
using JSON.GTA.API.Contract;
using System.Data.SQLite;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 阿里消息db
    /// </summary>
    internal class AliMessage : ShopDBMaintain
    {
        public AliMessage()
            : base(0, @"AliMessage.Sql", ShopType.Ali, DatabaseType.Message)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);
        }
    }
}
