/*
 * Migrates the per-shop Lazada product database, built from LazadaProduct.Sql, through nine schema
 * versions, each of which adds columns to LazadaProductInfo. The Upgrade override runs the base
 * step first and then dispatches the version number to the matching UpgradeN method. Each of those
 * methods builds its SQL in a StringBuilder and executes it on the transaction's connection. None
 * of the steps catches errors, so a failing ALTER propagates to whoever called Upgrade.
 */
using JSON.GTA.API.Contract;
using System.Data.SQLite;
using JSON.GTA.Entity;
using System.Text;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 商品
    /// </summary>
    internal class LazadaProduct : ShopDBMaintain
    {
        /// <summary>
        /// The 9 passed to the base constructor matches the last case handled in Upgrade.
        /// </summary>
        public LazadaProduct()
            : base(9, @"LazadaProduct.Sql", ShopType.Lazada, DatabaseType.Product)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // The base step runs first for every version, including numbers that have no case
            // here.
            base.Upgrade(transaction, version);

            // Each call handles exactly one version. For instance, version 7 adds the two
            // promotion image columns, 8 adds CascadeDatas and 9 adds Variations.
            switch (version)
            {
                case 1:
                    Upgrade1(transaction);
                    break;
                case 2:
                    Upgrade2(transaction);
                    break;
                case 3:
                    Upgrade3(transaction);
                    break;
                case 4:
                    Upgrade4(transaction);
                    break;
                case 5:
                    Upgrade5(transaction);
                    break;
                case 6:
                    Upgrade6(transaction);
                    break;
                case 7:
                    Upgrade7(transaction);
                    break;
                case 8:
                    Upgrade8(transaction);
                    break;
                case 9:
                    Upgrade9(transaction);
                    break;
                default:
                    // Version 0 and any number above 9 do nothing beyond the base step.
                    break;
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade9(SQLiteTransaction transaction)
        {
            // Adds Variations as a text column.
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column [Variations] text ;");

            // The command uses the transaction's connection and the transaction itself, so the
            // ALTER belongs to the same unit of work as the version step.
            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds CascadeDatas as a text column.
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column [CascadeDatas] text ;");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade7(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Both ALTER statements share one command text, and the SQLite provider executes them
            // one after the other on ExecuteNonQuery.
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column [PromotionLongImage] varchar(512) ;");
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column [PromotionSquareImage] varchar(512) ;");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade6(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds ErrorImages as a text column.
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column [ErrorImages] text ;");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade5(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds PubLishTime with the declared type DateTime.
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column PubLishTime DateTime ;");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade4(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds ThumbnailUrl as varchar(500).
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column ThumbnailUrl varchar(500);");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // MaxPrice and MinPrice are added as doubles by two statements in one command.
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column  [MaxPrice] double;");
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column  [MinPrice] double;");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds ImageURLs with the declared type double.
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column  [ImageURLs] double;");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds Mark as VARCHAR(500).
            strBuilder.AppendLine("alter table [LazadaProductInfo] add column  [Mark] VARCHAR(500);");

            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }
    }
}
