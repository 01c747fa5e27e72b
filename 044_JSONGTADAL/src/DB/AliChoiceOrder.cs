/*
 * Creates or migrates the choice-order SQLite database. CreateOrUpgrade builds it from the
 * AliChoiceOrder.Sql script when its file is absent, or hands an existing file to the inherited
 * upgrade path. The Upgrade override receives a transaction and a version number and applies that
 * version's change: version 1 adds a column to OrderProduct and version 2 adds one to PickupOrder.
 */
using System.Data.SQLite;
using System.IO;
using System.Text;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 数据库维护
    /// </summary>
    public class AliChoiceOrder : DBMaintain
    {
        /// <summary>
        /// The 2 passed to the base constructor matches the highest version handled in Upgrade
        /// below.
        /// </summary>
        public AliChoiceOrder()
            : base(2, @"AliChoiceOrder.Sql")
        {
            Title = DAL.lang.UserDBMaintainTitle;
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // The base step runs before this class's own change for the same version.
            base.Upgrade(transaction, version);

            switch (version)
            {
                case 1:
                    // Any version other than 1 or 2 falls through the switch with only the base
                    // step applied.
                    Upgrade1(transaction);
                    break;
                case 2:
                    Upgrade2(transaction);
                    break;
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("alter table [OrderProduct] add column ChoiceSkuProducts text;");
            // The command is bound to the transaction's connection and to the transaction itself,
            // so the ALTER is part of the same unit of work as the version step.
            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("alter table [PickupOrder] add column PickupData Text;");
            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            // Whether the database file exists on disk decides between creating from the script
            // and upgrading in place.
            if (File.Exists(DatabaseInfo.ChoiceOrderDB.FullFilePath))
                Upgrade(DatabaseInfo.ChoiceOrderDB);
            else
            {
                Create(DatabaseInfo.ChoiceOrderDB);
            }
        }
    }
}
