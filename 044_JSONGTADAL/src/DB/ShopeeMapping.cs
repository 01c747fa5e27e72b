/*
 * Creates or migrates the Shopee attribute-mapping database. When the file exists, CreateOrUpgrade
 * opens its own connection and walks every version above the stored one up to _latestVersion. Each
 * version gets its own transaction, in which Upgrade runs, the new version number is written and
 * the transaction commits. Version 2 adds UpdateTime to shopeeAttributeMapping, or, when that
 * table is missing, creates it with UpdateTime already in place. When the file is absent, Create
 * builds the database from ShopeeMapping.Sql.
 */
using System.Data.SQLite;
using System.IO;
using JSON.GTA.Entity;
using System;
using System.Text;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 映射db
    /// </summary>
    internal class ShopeeMapping : DBMaintain
    {
        public ShopeeMapping()
            : base(2, @"ShopeeMapping.Sql")
        {
            Title = DAL.lang.UserDBMaintainTitle;
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);

            // Only version 2 has its own change; version 1 gets just the base step.
            if (version == 2)
            {
                Upgrade2(transaction);
            }
        }

        /// <summary>
        /// Tries to add the UpdateTime column and, if that fails, inspects the exception text to
        /// decide what to do.
        /// </summary>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            try
            {
                string sql = "alter table [shopeeAttributeMapping] add column [UpdateTime] datetime;" +
                             "";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The check compares against the exact provider message text. A missing table
                // leads to createTable, while any other exception is caught and dropped, so the
                // step returns normally and the caller goes on to record version 2.
                if (ex.Message == "SQL logic error or missing database\r\nno such table: shopeeAttributeMapping")
                {

                    createTable(transaction);
                }
            }
        }

        /// <summary>
        /// Creates shopeeAttributeMapping with UpdateTime already present, so the version-2 column
        /// exists on either path. The composite primary key over ProductCategoryId, SourceAttrName,
        /// SourceAttrValue and CountrySite allows one row per category, source attribute name and
        /// value, and site.
        /// </summary>
        private void createTable(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("create table shopeeAttributeMapping");
            strBuilder.AppendLine("(");
            strBuilder.AppendLine("\t[ProductCategoryId] INTEGER NOT NULL,");
            strBuilder.AppendLine("\t[SourceAttrName] varchar(1000) NOT NULL,");
            strBuilder.AppendLine("\t[SourceAttrValue] varchar(1000) NOT NULL,");
            strBuilder.AppendLine("\t[TargetAttrId] INTEGER ,");
            strBuilder.AppendLine("\t[TargetAttrValue] TEXT ,\t");
            strBuilder.AppendLine("\t[UpdateTime] datetime,");
            strBuilder.AppendLine("\t[CountrySite] varchar(1000) NOT NULL,");
            strBuilder.AppendLine("\tCONSTRAINT [PK_shopeeAttributeMapping] PRIMARY KEY (ProductCategoryId,SourceAttrName,SourceAttrValue,CountrySite)");
            strBuilder.AppendLine(");");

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
            // 表不存在时升级代码会补建该表，并把版本升级到最高版本
            if (File.Exists(DatabaseInfo.ShopeeMappingDB.FullFilePath))
            {
                // Opens a connection built from the database's connection string; the using block
                // disposes it, in addition to the Close in finally.
                using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.ShopeeMappingDB.ConnectionString))
                {
                    conn.Open();
                    try
                    {
                        // Example: with a stored user version of 0 and _latestVersion at 2, the
                        // loop runs v = 1 and then v = 2; with a stored version of 2 or more it
                        // runs nothing.
                        for (int v = GetUserVersion(conn) + 1; v <= _latestVersion; v++)
                        {
                            // Each version gets its own transaction, so a failure at v leaves all
                            // earlier versions committed.
                            SQLiteTransaction trans = conn.BeginTransaction();
                            try
                            {
                                Upgrade(trans, v);
                                // The version number is written inside the same transaction as
                                // that version's changes, so both commit or roll back together.
                                SetUserVersion(conn, trans, v);
                                trans.Commit();
                            }
                            catch (Exception)
                            {
                                // The rollback undoes this version's work, and the rethrow ends
                                // the loop, leaving the stored version at the last committed step.
                                trans.Rollback();
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            else
            {
                // A missing file is created fresh from the script for
                // DatabaseInfo.ShopeeMappingDB.
                Create(DatabaseInfo.ShopeeMappingDB);
            }
        }
    }
}
