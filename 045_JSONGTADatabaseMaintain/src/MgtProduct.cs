/*
 * Maintains the per-shop user database for macy shops, registered with the base at version 1 and
 * with a SQL script name. Upgrade is called with a version number, runs the base step first, and
 * then adds the table for that version.
 */
using System;
using System.Data.SQLite;

namespace JSON.GTA.DatabaseMaintain
{
    class MgtProduct : ShopDBMaintain
    {
         public MgtProduct() : base(1, "MgtProduct.Sql", Entity.ShopType.macy, Entity.DatabaseType.User)
        {
        }

         protected override void Upgrade(SQLiteTransaction transaction, int version)
         {
             base.Upgrade(transaction, version);

             // Only version 1 has its own step; any other version gets the base work alone.
             switch (version)
             {
                 case 1:
                     Upgrade1(transaction);
                     break;
             }
         }

         private void Upgrade1(SQLiteTransaction transaction)
         {
             string commandText = @"create table [MgtProductSource] (
                                          [ProductSeqId] integer, 
                                          [Title] varchar(500), 
                                          [Uri] varchar(1000), 
                                          [Remark] varchar(2000));";

             // The command runs inside the caller's transaction, so the new table is committed or
             // rolled back together with the rest of the upgrade.
             using (var command = new SQLiteCommand(commandText, transaction.Connection, transaction))
             {
                 command.ExecuteNonQuery();
             }
         }
    }
}
