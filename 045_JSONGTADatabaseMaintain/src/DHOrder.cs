/*
 * Migrates the order schema for ShopType.DhGateShop in the common database one version step at a
 * time. The Upgrade override picks the step for the version it is given, runs that step's SQL
 * inside the caller's transaction, and then passes the same version to the base class. Each step
 * is a batch of statements run as a single command.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using JSON.GTA.Entity;

namespace JSON.GTA.DatabaseMaintain
{
    internal class DHOrder : ShopDBMaintain
    {
        /// <summary>
        /// The first argument, 3, matches the highest step the switch in Upgrade handles.
        /// </summary>
        public DHOrder()
            : base(3,"DHOrder.Sql",ShopType.DhGateShop,DatabaseType.CommonDB)
        {

        }

        /// <summary>
        /// Versions outside 1 to 3 match no case, so only the base class call runs for them.
        /// </summary>
        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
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
            }
            base.Upgrade(transaction, version);
        }

        /// <summary>
        /// SQLite fills each added column with null in existing rows; running this step again on a
        /// table that already has these columns fails with a duplicate-column error.
        /// </summary>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [DHPackage] add column [LogisticsCompany] varchar(50);");
            sql.AppendLine("alter table [DHPackage] add column [PostAccountId] varchar(50);");
            sql.AppendLine("alter table [DHPackage] add column [PostAccountName] varchar(200);");
            sql.AppendLine("alter table [DHPackage] add column [PostAccountAddress] varchar(500);");
            sql.AppendLine("alter table [DHPackage] add column [ReturnPostOffice] varchar(200);");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [DHInvoice] add column [AddressLine2] varchar(255);");
            sql.AppendLine("alter table [DHOrder] add column [AddressLine2] varchar(255);");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            //Add new columns for DHPackageProduct
            sql.AppendLine("alter table [DHPackageProduct] add column [ShippingStatus] tinyint;");
            sql.AppendLine("alter table [DHPackageProduct] add column [Message] varchar(500);");
            // Backfills the new column, which existing rows would otherwise hold as null, so every
            // row starts with status 0.
            sql.AppendLine("update DHPackageProduct set ShippingStatus = 0 where ShippingStatus is null;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
