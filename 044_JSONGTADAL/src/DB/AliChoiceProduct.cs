/*
 * Maintains the Ali choice-product shop database through ShopDBMaintain and adds schema steps for
 * specific versions on top of the base upgrade. Upgrade receives an open transaction and a version
 * number. It runs the base step first and then the private step for that version. Each private
 * step issues ALTER TABLE statements on the transaction's own connection, so they take part in
 * that transaction.
 */
using JSON.GTA.Entity;
using System.Data.SQLite;
using System.Text;

namespace JSON.GTA.DAL.DB
{
    class AliChoiceProduct : ShopDBMaintain
    {
        public AliChoiceProduct()
            : base(2, "AliChoiceProduct.Sql", API.Contract.ShopType.Ali, DatabaseType.AliChoiceProduct)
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

            // Any version other than 1 or 2 gets only the base step. For example, version 2 adds
            // the text column Diagnosis to Product.
            switch (version)
            {
                case 1: Upgrade1(transaction); break;
                case 2: Upgrade2(transaction); break;
                default:
                    break;
            }
        }

     


        /// <summary>
        /// 升级数据库
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            // SQLite's ALTER TABLE ADD COLUMN leaves existing rows with NULL in the new column.
            sb.AppendLine("alter table [Product] add column [Diagnosis] text;");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级数据库
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            // All four ALTER statements are put into one command text and run by a single
            // ExecuteNonQuery call.
            sb.AppendLine("alter table [ProductSku] add column [PackagWeight] DOUBLE;");
            sb.AppendLine("alter table [ProductSku] add column [PackageLength] DOUBLE;");
            sb.AppendLine("alter table [ProductSku] add column [PackageWidth] DOUBLE;");
            sb.AppendLine("alter table [ProductSku] add column [PackageHeight] DOUBLE;");
            
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

    }
}
