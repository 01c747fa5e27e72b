/*
 * Defines the schema steps for a WS order database on top of ShopDBMaintain, passing it the number
 * 4, the script WSOrder.Sql, ShopType.WS and DatabaseType.CommonDB. Each version step adds columns
 * to WishOrderInfo, and version 1 also adds one to WishInvoice. The same version number is then
 * handed to base.Upgrade, so the base class's own work for that version runs after the new columns
 * exist.
 */
using System.Data.SQLite;
using JSON.GTA.Entity;
using System.Text;

namespace JSON.GTA.DatabaseMaintain
{
    class WSOrder : ShopDBMaintain
    {

        public WSOrder()
            : base(4, "WSOrder.Sql", ShopType.WS, DatabaseType.CommonDB)
        {
        }

        /// <summary>
        /// Versions outside 1 to 4 skip the switch but still reach base.Upgrade.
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
                case 4:
                    Upgrade4(transaction);
                    break;
            }

            base.Upgrade(transaction, version);
        }

        /// <summary>
        /// Adds the same six Declare columns that WSProduct's Upgrade3 adds to WishProductVariants.
        /// Append puts no line breaks between statements, so the semicolons alone keep them apart.
        /// SQLite rejects adding a column that already exists, so running this step twice on one
        /// file throws.
        /// </summary>
        private void Upgrade4(SQLiteTransaction transaction)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"alter table [WishOrderInfo] add column [DeclarePrice] double;");
            sqlBuilder.Append(@"alter table [WishOrderInfo] add column [DeclareWeight] double;");
            sqlBuilder.Append(@"alter table [WishOrderInfo] add column [DeclareCost] double;");
            sqlBuilder.Append(@"alter table [WishOrderInfo] add column [DeclareTradeName] varchar(225) null;");
            sqlBuilder.Append(@"alter table [WishOrderInfo] add column [DeclareTradeNameCN] varchar(225) null;");
            sqlBuilder.Append(@"alter table [WishOrderInfo] add column [DeclareRemark] varchar(500) null;");

            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade3(SQLiteTransaction transaction)
        {
            var sqlBuilder = new StringBuilder();
            // Four columns with no default, so every existing order reads null in each of them.
            sqlBuilder.AppendLine(@"alter table [WishOrderInfo] add column [BuyerID] varchar(100);");
            sqlBuilder.AppendLine(@"alter table [WishOrderInfo] add column [RefundedBy] varchar(225);");
            sqlBuilder.AppendLine(@"alter table [WishOrderInfo] add column [RefundedReason] varchar(225);");
            sqlBuilder.AppendLine(@"alter table [WishOrderInfo] add column [RefundedTime] datetime;");

            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            var sqlBuilder = new StringBuilder();
            // The default of 0 gives every existing row 0 in the new column instead of null.
            sqlBuilder.AppendLine(@"alter table [WishOrderInfo] add column [ReferencenNo] integer default 0;");

            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            var sqlBuilder = new StringBuilder();
            // Both tables gain the same nullable CountryName column, so existing rows read null
            // until they are written.
            sqlBuilder.AppendLine(@"alter table [WishInvoice] add column [CountryName] varchar(200) null;");
            sqlBuilder.AppendLine(@"alter table [WishOrderInfo] add column [CountryName] varchar(200) null;");

            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
