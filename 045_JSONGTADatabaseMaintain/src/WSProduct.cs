/*
 * Defines the schema steps for a WS product database on top of ShopDBMaintain, passing it the
 * number 3, the script WSProduct.Sql, ShopType.WS and DatabaseType.ShopInfo. Version 1 discards
 * and recreates WishProduct and WishProductVariants, version 2 adds a review-status column to
 * WishProduct, and version 3 adds six Declare columns to WishProductVariants. After each version's
 * own step, the same version goes to base.Upgrade, and all SQL runs inside the caller's
 * transaction.
 */
using System.Data.SQLite;
using JSON.GTA.Entity;
using System.Text;

namespace JSON.GTA.DatabaseMaintain
{
    class WSProduct : ShopDBMaintain
    {
        public WSProduct()
            : base(3, "WSProduct.Sql", ShopType.WS, DatabaseType.ShopInfo)
        {
        }

        /// <summary>
        /// Versions outside 1 to 3 change nothing here but still reach base.Upgrade.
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
        /// Works on the table as Upgrade1 recreates it. The six columns match those WSOrder adds to
        /// WishOrderInfo in its version 4. Append adds no line breaks, so the semicolons alone
        /// separate the statements.
        /// </summary>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"alter table WishProductVariants add column [DeclarePrice] double;");
            sqlBuilder.Append(@"alter table WishProductVariants add column [DeclareWeight] double;");
            sqlBuilder.Append(@"alter table WishProductVariants add column [DeclareCost] double;");
            sqlBuilder.Append(@"alter table WishProductVariants add column [DeclareTradeName] varchar(225) null;");
            sqlBuilder.Append(@"alter table WishProductVariants add column [DeclareTradeNameCN] varchar(225) null;");
            sqlBuilder.Append(@"alter table WishProductVariants add column [DeclareRemark] varchar(500) null;");

            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            var sqlBuilder = new StringBuilder();
            // Nullable with no default, so every existing product reads null in this column.
            sqlBuilder.AppendLine(@"alter table [WishProduct] add column [ReviewStatus] varchar(20) null;");

            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Destructive: both tables are dropped and created empty, so every stored product and
        /// variant row is lost. A plain DROP TABLE without IF EXISTS makes SQLite raise an error
        /// when either table is missing, which stops the step inside the caller's transaction.
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {

            var sqlBuilder = new StringBuilder();

            // Variants are dropped first, then products; neither create statement below declares a
            // foreign key between ProductSeqID and WishProduct's SeqID.
            sqlBuilder.AppendLine(@"DROP TABLE WishProductVariants;");
            sqlBuilder.AppendLine(@"DROP TABLE WishProduct;");
            sqlBuilder.AppendLine(@"create table WishProduct(");
            // With autoincrement, SQLite does not reuse a SeqID after its row is deleted; the same
            // holds for the variants table below.
            sqlBuilder.AppendLine(@"[SeqID] integer not null primary key autoincrement,");
            sqlBuilder.AppendLine(@"[ProductID] varchar(50),");
            sqlBuilder.AppendLine(@"[ShopSeqID] integer,");
            sqlBuilder.AppendLine(@"[ShopName] varchar(100),");
            sqlBuilder.AppendLine(@"[Name] varchar(400),");
            sqlBuilder.AppendLine(@"[Description] varchar(4000),");
            sqlBuilder.AppendLine(@"[ParentSku] varchar(300),");
            sqlBuilder.AppendLine(@"[NumSold] integer,");
            sqlBuilder.AppendLine(@"[NumSaves] integer,");
            sqlBuilder.AppendLine(@"[Tags] varchar(2000),");
            sqlBuilder.AppendLine(@"[Brand] varchar(200),");
            sqlBuilder.AppendLine(@"[LandingPageUrl] varchar(500),");
            sqlBuilder.AppendLine(@"[UPC] varchar(100),");
            sqlBuilder.AppendLine(@"[IsUpdateMainImage] bool,");
            sqlBuilder.AppendLine(@"[MainImage] varchar(300),");
            sqlBuilder.AppendLine(@"[IsUpdateExtraImage] bool,");
            sqlBuilder.AppendLine(@"[ExtraImage] varchar(5000),");
            // Column names are stored exactly as written here and in PrdocutErrorMessage below, so
            // code that reads this table must spell them the same way.
            sqlBuilder.AppendLine(@"[ProductLocaStatus] varchar(20),");
            sqlBuilder.AppendLine(@"[IsEnable] bool,");
            sqlBuilder.AppendLine(@"[IsUpdateImage] bool,");
            sqlBuilder.AppendLine(@"[LocaUpdateTime] datetime,");
            sqlBuilder.AppendLine(@"[PrdocutErrorMessage] varchar(1000)");
            sqlBuilder.AppendLine(@");");

            sqlBuilder.AppendLine(@"create table WishProductVariants(");
            sqlBuilder.AppendLine(@"[SeqID] integer not null primary key autoincrement,");
            sqlBuilder.AppendLine(@"[ProductSeqID] integer,");
            sqlBuilder.AppendLine(@"[VariantsID] varchar(100),");
            sqlBuilder.AppendLine(@"[SKU] varchar(100),");
            sqlBuilder.AppendLine(@"[Color] varchar(100),");
            sqlBuilder.AppendLine(@"[Size] varchar(100),");
            sqlBuilder.AppendLine(@"[Inventory] integer,");
            sqlBuilder.AppendLine(@"[Price] double,");
            sqlBuilder.AppendLine(@"[ShippingCost] double,");
            sqlBuilder.AppendLine(@"[Msrp] double,");
            sqlBuilder.AppendLine(@"[Enabled] bool,");
            sqlBuilder.AppendLine(@"[ShippingMaxTime] integer,");
            sqlBuilder.AppendLine(@"[ShippingMinTime] integer,");
            sqlBuilder.AppendLine(@"[IsUpdateImage] bool,");
            sqlBuilder.AppendLine(@"[IsUpdateVariants] bool,");
            sqlBuilder.AppendLine(@"[MainImage] varchar(400),");
            sqlBuilder.AppendLine(@"[VariantsErrorMessage] varchar(1000)");
            sqlBuilder.AppendLine(@");");

            // A single command carries both drops and both creates, in the order they were
            // appended.
            using (var command = new SQLiteCommand(sqlBuilder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
