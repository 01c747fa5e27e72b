/*
 * Creates or migrates the Ali attribute-mapping database. A missing file is created from
 * AliMapping.Sql and an existing one is upgraded, where version 1 adds an UpdateTime datetime
 * column to AliAttributeMapping.
 */
using System.Data.SQLite;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 映射db
    /// </summary>
    public class AliMapping : DBMaintain
    {
        public AliMapping()
            : base(1, @"AliMapping.Sql")
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);
            // Only version 1 has a change of its own; every other number gets just the base step.
            if (version == 1)
            {
                Upgrade1(transaction);
            }
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            string sql = "alter table [AliAttributeMapping] add column [UpdateTime] datetime;" +
                        "";
            // Runs on the transaction's connection and inside that transaction.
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
            // File presence picks Create or Upgrade for DatabaseInfo.AliMappingDB.
            if (File.Exists(DatabaseInfo.AliMappingDB.FullFilePath))
                Upgrade(DatabaseInfo.AliMappingDB);
            else
            {
                Create(DatabaseInfo.AliMappingDB);
            }
        }
    }
}
