/*
 * Creates or migrates the Lazada attribute-mapping database. A missing file is built from
 * LazadaMapping.Sql and an existing one is upgraded, where version 1 adds an UpdateTime datetime
 * column to LazadaAttributeMapping.
 */
using System.Data.SQLite;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 映射db
    /// </summary>
    internal class LazadaMapping : DBMaintain
    {
        public LazadaMapping()
            : base(1, @"LazadaMapping.Sql")
        {
            // Title comes from the shared DAL.lang resource, the same value the other
            // user-database maintainers in this folder set.
            Title = DAL.lang.UserDBMaintainTitle;
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);

            // Only version 1 has its own change, applied after the base step has already run for
            // it.
            if (version == 1)
            {
                Upgrade1(transaction);
            }
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            string sql = "alter table [LazadaAttributeMapping] add column [UpdateTime] datetime;"+
                        "";
            // The ALTER runs on the transaction's connection and inside that transaction.
            using (SQLiteCommand cmd = new SQLiteCommand(sql, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            // Whether the file exists picks Create or Upgrade for DatabaseInfo.LazadaMappingDB.
            if (File.Exists(DatabaseInfo.LazadaMappingDB.FullFilePath))
                Upgrade(DatabaseInfo.LazadaMappingDB);
            else
            {
                Create(DatabaseInfo.LazadaMappingDB);
            }
        }
    }
}
