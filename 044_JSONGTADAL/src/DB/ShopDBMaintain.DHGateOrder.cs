/*
 * Supplies the DHGate shop store's schema steps to DBMaintain. The constructor passes the latest
 * version, the DHGateOrder.Sql script, ShopType.DhGate and DatabaseType.Shop to ShopDBMaintain.
 * The Upgrade override maps each version number handed over by DBMaintain.Upgrade's loop to one
 * private step. Each step runs its statements as a single command bound to the caller's
 * transaction, so a failing step leaves none of its statements committed. The steps add columns,
 * and step 1 also fills in a value for existing rows.
 */
using System.Data.SQLite;
using System.Text;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// Maintains DHGate order stores; schema version 8, and each case below brings a database up
    /// from the previous version.
    /// </summary>
    internal class DHGateOrder : ShopDBMaintain
    {
        /// <summary>
        /// A fresh file built from the script is stamped 8 directly, so it never runs the steps
        /// below.
        /// </summary>
        public DHGateOrder()
            : base(8, "DHGateOrder.Sql", ShopType.DhGate, DatabaseType.Shop)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // A version outside 1 to 8 matches no case and changes nothing before the base call.
            switch (version)
            {
                case 1:
                    this.Upgrade1(transaction);
                    break;
                case 2:
                    this.Upgrade2(transaction);
                    break;
                case 3:
                    this.Upgrade3(transaction);
                    break;
                case 4:
                    this.Upgrade4(transaction);
                    break;
                case 5:
                    this.Upgrade5(transaction);
                    break;
                case 6:
                    this.Upgrade6(transaction);
                    break;
                case 7:
                    this.Upgrade7(transaction);
                    break;
                case 8:
                    this.Upgrade8(transaction);
                    break;
            }
            // The base call runs after whichever step matched, or directly when none did.
            base.Upgrade(transaction, version);
        }

        /// <summary>
        /// The order's own remark, which 052's OrderDAL reads with each order.
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
            // Passing transaction.Connection and transaction ties the statement to the caller's
            // transaction, which also stamps version 8 when it commits.
            using (var command = new SQLiteCommand("alter table [DHOrder] add column [Remark] nvarchar(2000);", transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade7(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // Existing orders get null in HasMerge, since the column has no default.
            sb.AppendLine("alter table [DHOrder] add column [HasMerge] bool;");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade6(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // The new Remark column starts as null for invoices already stored.
            sb.AppendLine("alter table [DHInvoice] add column [Remark] nvarchar(2000);");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade5(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // DeclareJson is a text column and reads null on existing order products.
            sb.AppendLine("alter table [DHOrderProduct] add column [DeclareJson] text;");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade4(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            sb.AppendLine("alter table [DHPackage] add column [DeliveryCount] integer;");
            // Both statements share one command text and run in order; if the second fails, the
            // rollback also undoes the first.
            sb.AppendLine("alter table [DHPackage] add column [ErrorMessage] varchar(500);");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade3(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // Five shipping-account columns are added to DHPackage in one command, so either all
            // of them appear or none do.
            sb.AppendLine("alter table [DHPackage] add column [LogisticsCompany] varchar(50);");
            sb.AppendLine("alter table [DHPackage] add column [PostAccountId] varchar(50);");
            sb.AppendLine("alter table [DHPackage] add column [PostAccountName] varchar(200);");
            sb.AppendLine("alter table [DHPackage] add column [PostAccountAddress] varchar(500);");
            sb.AppendLine("alter table [DHPackage] add column [ReturnPostOffice] varchar(200);");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            sb.AppendLine("alter table [DHInvoice] add column [AddressLine2] varchar(255);");
            // The same AddressLine2 column is added to both DHInvoice and DHOrder.
            sb.AppendLine("alter table [DHOrder] add column [AddressLine2] varchar(255);");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            sb.AppendLine("alter table [DHPackageProduct] add column [ShippingStatus] tinyint;");
            sb.AppendLine("alter table [DHPackageProduct] add column [Message] varchar(500);");
            // This must follow the add column. It sets ShippingStatus to 0 on rows that existed
            // before the step, since the new column starts as null for them.
            sb.AppendLine("update DHPackageProduct set ShippingStatus = 0 where ShippingStatus is null;");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }
    }
}
