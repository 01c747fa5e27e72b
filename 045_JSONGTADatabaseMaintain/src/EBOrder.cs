/*
 * Migrates the eBay order schema for ShopType.GTAEBayShop in the common database through eight
 * numbered steps. The Upgrade override runs the one step that matches the version it is given and
 * then passes that version to the base class, so each call advances the schema by at most one
 * step. Every step builds its statements in a StringBuilder and runs them as one multi-statement
 * command bound to the caller's transaction. Steps 1 and 2 rebuild EbayProduct by copying its rows
 * through a second table; the other steps add columns, create tables or seed rows.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using JSON.GTA.Entity;

namespace JSON.GTA.DatabaseMaintain
{
    class EBOrder:ShopDBMaintain
    {
        /// <summary>
        /// The first argument, 8, equals the highest step the switch below handles.
        /// </summary>
        public EBOrder()
            : base(8,"EBOrder.Sql",ShopType.GTAEBayShop,DatabaseType.CommonDB)
        {
        }

        /// <summary>
        /// The case that matches decides which step's SQL runs; a version outside 1 to 8 runs
        /// nothing here and goes straight to the base call, which follows every case.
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
            }
            base.Upgrade(transaction, version);
        }

        /// <summary>
        /// Existing rows get null in ViewItemURL; as with every add-column step here, running it
        /// again against a table that already has the column fails.
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [EbayProduct] add column [ViewItemURL] varchar(200) null;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one new table plus columns on EbayPackage and EbayOrder in a single command, so an
        /// error in any statement stops the statements after it from running.
        /// </summary>
        private void Upgrade7(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("create table [PaypalUserInfo](");
            // The autoincrement key means SQLite assigns UserSeqID itself and never reuses the id
            // of a deleted row.
            sql.AppendLine("[UserSeqID] integer not null primary key autoincrement,");
            sql.AppendLine("[PaypalEmail] varchar(255),");
            // SQLite has no boolean type; a column declared bool gets numeric affinity and stores
            // its values as numbers.
            sql.AppendLine("[IsValidation] bool,");
            sql.AppendLine("[IsDefault] bool");
            sql.AppendLine(");");

            sql.AppendLine("alter table [EbayPackage] add column [TradeNameCN] varchar(255);");
            sql.AppendLine("alter table [EbayPackage] add column [TradeName] varchar(255);");
            // Because of the default, rows already in EbayPackage read TradePrice as 0 rather than
            // null after this statement.
            sql.AppendLine("alter table [EbayPackage] add column [TradePrice] double default 0;");

            // The PayPal address columns are all nullable, so existing orders hold null in each of
            // them until written; SQLite stores strings longer than the declared varchar sizes
            // without truncating them.
            sql.AppendLine("alter table [EbayOrder] add column [PaypalEmail] varchar(225) null;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalAddressStatus] varchar(32) null;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalCityName] varchar(100) null;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalProvince] varchar(100) null;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalStreet1] VARCHAR(100) NULL;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalStreet2] VARCHAR(100) NULL;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalCountry] VARCHAR(2) NULL;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalCountryName] VARCHAR(64) NULL;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalName] VARCHAR(100) NULL;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalPhone] VARCHAR(100) NULL;");
            sql.AppendLine("alter table [EbayOrder] add column [PaypalPostalCode] VARCHAR(32) NULL;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the shipping-service list and seeds it with nine named entries.
        /// </summary>
        private void Upgrade6(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("create table [EbayShipping](");
            sql.AppendLine("[ShippingServiceName] varchar(125),");
            sql.AppendLine("[IsChecked] bool,");
            sql.AppendLine("[IsUserDefined] bool,");
            sql.AppendLine("[ShippingServiceId] integer,");
            sql.AppendLine("[ShippingAlias] varchar(125),");
            // The key is the pair of name and id; every seeded row has id 0, so among them only
            // the name keeps rows apart.
            sql.AppendLine("constraint [PK_Shipping] primary key ([ShippingServiceName],[ShippingServiceId])");
            sql.AppendLine(");");

            // Each seed row gets IsUserDefined 1, IsChecked 0 and no alias; a repeated name in
            // these inserts would break the key and fail the whole command, and so would running
            // this step where EbayShipping already exists, at the create table.
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('China Post',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('Hong Kong Post',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('Chunghwa Post',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('FedEx',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('DHL',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('UPS',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('TNT',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('USPS',0,1,0);");
            sql.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('DHL Global Mail',0,1,0);");

            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds category names to EbayProduct and adds to EbayPackage the same five postal columns
        /// that DHOrder's step 3 adds to DHPackage; existing rows hold null in all of them.
        /// </summary>
        private void Upgrade5(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [EbayProduct] add column [CategoryName] varchar(50) null;");
            sql.AppendLine("alter table [EbayProduct] add column [CategoryNameCN] varchar(50) null;");

            sql.AppendLine("alter table [EbayPackage] add column [LogisticsCompany] varchar(50) null;");
            sql.AppendLine("alter table [EbayPackage] add column [PostAccountId] VARCHAR(50) NULL;");
            sql.AppendLine("alter table [EbayPackage] add column [PostAccountName] VARCHAR(200) NULL;");
            sql.AppendLine("alter table [EbayPackage] add column [PostAccountAddress] VARCHAR(500) NULL;");
            sql.AppendLine("alter table [EbayPackage] add column [ReturnPostOffice] VARCHAR(200) NULL;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// LotSize gets integer affinity and no default, so existing product rows read it as null.
        /// </summary>
        private void Upgrade4(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [EbayProduct] add column LotSize integer;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }


        private void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table ebayproduct add column Site integer;");
            // Gives the value 24 to every row that existed before the Site column was added; rows
            // inserted afterwards get no value from this statement.
            sql.AppendLine("update ebayproduct set Site=24 where Site is null;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the PayPal transaction table, then rebuilds EbayProduct by copy, drop and
        /// rename, all within the caller's transaction.
        /// </summary>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("create table [EbayPayPalTransactionDetails](");
            sql.AppendLine("[ExternalTransactionID] varchar(300) not null,");
            sql.AppendLine("[TransactionReferenceCodeType] varchar(30),");
            // Each detail row points at an order in EbayOrder; SQLite checks such references only
            // when foreign-key enforcement is switched on for the connection.
            sql.AppendLine("[OrderID] varchar(50) not null  constraint [orderID] references [EbayOrder]([OrderID]),");
            sql.AppendLine("[Payee] varchar(100),");
            sql.AppendLine("[RefundType] varchar(20),");
            sql.AppendLine("[ExternalTransactionStatus] varchar(15),");
            sql.AppendLine("[ExternalTransactionTime] datetime,");
            sql.AppendLine("[FeeOrCreditAmount] double,");
            sql.AppendLine("[PaymentOrRefundAmount] double,");
            // A row is identified by the pair of external transaction id and order id, so one
            // external transaction can appear once for each order.
            sql.AppendLine("constraint [PK_Paypal] primary key ([ExternalTransactionID],[OrderID])");
            sql.AppendLine(");");
            // The replacement table is built under a temporary name because EbayProduct still
            // exists and holds the rows to be copied.
            sql.AppendLine("CREATE TABLE [EbayProduct2](");
            sql.AppendLine("[OrderLineItemID] varchar(50) not null,");
            sql.AppendLine("[ItemID] varchar(38),");
            sql.AppendLine("[Title] varchar(255),");
            sql.AppendLine("[TransactionID] varchar(38),");
            sql.AppendLine("[OrderID] varchar(50) not null constraint [orderID] references [EbayOrder]([OrderID]),");
            sql.AppendLine("[BuyerGuaranteePrice] double,");
            sql.AppendLine("[CampaignDisplayName] varchar(255),");
            sql.AppendLine("[ItemDiscountAmount] double,");
            sql.AppendLine("[ChippingDiscountAmount] double,");
            sql.AppendLine("[BuyerEmail] varchar(255),");
            sql.AppendLine("[BuyerPaidStatus] integer,");
            sql.AppendLine("[FinalValueFee] double,");
            sql.AppendLine("[InvoiceSentTime] datetime,");
            sql.AppendLine("[PayPalEmailAddress] varchar(225),");
            sql.AppendLine("[QuantityPurchased] integer,");
            sql.AppendLine("[RefundAmount] double,");
            sql.AppendLine("[RefundStatus] integer,");
            sql.AppendLine("[SellerPaidStatus] integer,");
            sql.AppendLine("[PaymentMethodUsed] int,");
            sql.AppendLine("[Taxes] double,");
            sql.AppendLine("[TotalPrice] double,");
            sql.AppendLine("[TransactionPrice] double,");
            sql.AppendLine("[PaidTime] datetime,");
            sql.AppendLine("[Platform] integer,");
            sql.AppendLine("[TransactionSiteID] integer,");
            sql.AppendLine("[ISBN] varchar(13),");
            sql.AppendLine("[PictureURL] varchar(225),");
            sql.AppendLine("[CurrentPrice] double,");
            sql.AppendLine("[BuyItNowPrice] double,");
            sql.AppendLine("[StartPrice] double,");
            sql.AppendLine("[AutoPay] integer,");
            sql.AppendLine("[Currency] integer,");
            sql.AppendLine("[AvailableQuantity] integer,");
            sql.AppendLine("[Variation] varchar(2000),");
            sql.AppendLine("[SKU] varchar(50),");
            sql.AppendLine("[ShippingServiceSelected] varchar(100),");
            sql.AppendLine("[ShippingServiceCost] double,");
            sql.AppendLine("[Weight] decimal,");
            sql.AppendLine("[WeightUnit] varchar(10),");
            sql.AppendLine("[Specification] varchar(500),");
            sql.AppendLine("[SellingManagerSalesRecordNumber] INTEGER,");
            sql.AppendLine("constraint [PK_PRODUCT] PRIMARY KEY ([OrderLineItemID],[OrderID])");
            sql.AppendLine(");");
            // select * copies by position, so this works only while the live EbayProduct has
            // exactly these 41 columns in this order, which is the layout step 1 creates; steps 3,
            // 4, 5 and 8 add more EbayProduct columns, so this copy depends on running before
            // them.
            sql.AppendLine("insert into EbayProduct2 select * from Ebayproduct;");
            // Dropping the old table frees the name so the rename can give the copy the original
            // name; SQLite table names ignore case, so Ebayproduct and EbayProduct are the same
            // table.
            sql.AppendLine("drop table Ebayproduct;");
            sql.AppendLine("alter table Ebayproduct2 rename to EbayProduct;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds columns to three tables, then rebuilds EbayProduct under a new definition while
        /// keeping its rows.
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            //Add a new column SellingManagerSalesRecordNumber,AmountPaid in table EbayOrder.
            sql.AppendLine("alter table [EbayOrder] add column [SellingManagerSalesRecordNumber] INTEGER;");
            sql.AppendLine("alter table [EbayOrder] add column [AmountPaid] double;");

            //Add a new column SellingManagerSalesRecordNumber in table EbayProduct.
            sql.AppendLine("alter table [EbayProduct] add column [SellingManagerSalesRecordNumber] INTEGER;");
            // These two EbayProduct columns must be added before the rename below, because the
            // copy at the end selects them by name from EbayProduct_TMP.
            sql.AppendLine("alter table [EbayProduct] add column [TransactionID] varchar(38);");
            //Add new columns for EbayPackageProduct
            sql.AppendLine("alter table [EbayPackageProduct] add column [ShippingStatus] tinyint;");
            sql.AppendLine("alter table [EbayPackageProduct] add column [Message] varchar(500);");
            // The new status column is null in every existing row after the add, so this update
            // gives all of them status 0.
            sql.AppendLine("update EbayPackageProduct set ShippingStatus = 0 where ShippingStatus is null;");
            //Rename Ebayproduct to a tmp table.
            sql.AppendLine("ALTER TABLE [EbayProduct] RENAME TO [EbayProduct_TMP];");
            //Create a new table ebayproduct,drop the unique constraint.
            sql.AppendLine("create table [EbayProduct](");
            sql.AppendLine("[OrderLineItemID] varchar(50) not null,");
            sql.AppendLine("[ItemID] varchar(38),");
            sql.AppendLine("[Title] varchar(255),");
            sql.AppendLine("[TransactionID] varchar(38),");
            sql.AppendLine("[OrderID] varchar(50) not null constraint [orderID] references [EbayOrder]([OrderID]),");
            sql.AppendLine("[BuyerGuaranteePrice] double,");
            sql.AppendLine("[CampaignDisplayName] varchar(255),");
            sql.AppendLine("[ItemDiscountAmount] double,");
            sql.AppendLine("[ChippingDiscountAmount] double,");
            sql.AppendLine("[BuyerEmail] varchar(255),");
            sql.AppendLine("[BuyerPaidStatus] integer,");
            sql.AppendLine("[FinalValueFee] double,");
            sql.AppendLine("[InvoiceSentTime] datetime,");
            sql.AppendLine("[PayPalEmailAddress] varchar(225),");
            sql.AppendLine("[QuantityPurchased] integer,");
            sql.AppendLine("[RefundAmount] double,");
            sql.AppendLine("[RefundStatus] integer,");
            sql.AppendLine("[SellerPaidStatus] integer,");
            sql.AppendLine("[PaymentMethodUsed] int,");
            sql.AppendLine("[Taxes] double,");
            sql.AppendLine("[TotalPrice] double,");
            sql.AppendLine("[TransactionPrice] double,");
            sql.AppendLine("[PaidTime] datetime,");
            sql.AppendLine("[Platform] integer,");
            sql.AppendLine("[TransactionSiteID] integer,");
            sql.AppendLine("[ISBN] varchar(13),");
            sql.AppendLine("[PictureURL] varchar(225),");
            sql.AppendLine("[CurrentPrice] double,");
            sql.AppendLine("[BuyItNowPrice] double,");
            sql.AppendLine("[StartPrice] double,");
            sql.AppendLine("[AutoPay] integer,");
            sql.AppendLine("[Currency] integer,");
            sql.AppendLine("[AvailableQuantity] integer,");
            sql.AppendLine("[Variation] varchar(2000),");
            sql.AppendLine("[SKU] varchar(50),");
            sql.AppendLine("[ShippingServiceSelected] varchar(100),");
            sql.AppendLine("[ShippingServiceCost] double,");
            sql.AppendLine("[Weight] decimal,");
            sql.AppendLine("[WeightUnit] varchar(10),");
            sql.AppendLine("[Specification] varchar(500),");
            sql.AppendLine("[SellingManagerSalesRecordNumber] INTEGER,");
            // Old rows that share both OrderLineItemID and OrderID, or have either of them null,
            // would violate this key and make the copy below fail.
            sql.AppendLine("constraint [PK_PRODUCT] PRIMARY KEY ([OrderLineItemID],[OrderID])");
            sql.AppendLine(");");
            // Columns are named on both sides, so the copy does not depend on the old table's
            // column order, in which the newly added TransactionID sits last instead of fourth.
            sql.AppendLine("INSERT INTO [EbayProduct] (");
            sql.AppendLine("    [OrderLineItemID], [ItemID], [Title], [TransactionID], [OrderID], [BuyerGuaranteePrice], [CampaignDisplayName], [ItemDiscountAmount], [ChippingDiscountAmount], [BuyerEmail], [BuyerPaidStatus], [FinalValueFee], [InvoiceSentTime], [PayPalEmailAddress], [QuantityPurchased], [RefundAmount], [RefundStatus], [SellerPaidStatus], [PaymentMethodUsed], [Taxes], [TotalPrice], [TransactionPrice], [PaidTime], [Platform], [TransactionSiteID], [ISBN], [PictureURL], [CurrentPrice], [BuyItNowPrice], [StartPrice], [AutoPay], [Currency], [AvailableQuantity], [Variation], [SKU], [ShippingServiceSelected], [ShippingServiceCost], [Weight], [WeightUnit], [Specification], [SellingManagerSalesRecordNumber]");
            sql.AppendLine(")");
            sql.AppendLine("SELECT ");
            sql.AppendLine("    [OrderLineItemID], [ItemID], [Title], [TransactionID], [OrderID], [BuyerGuaranteePrice], [CampaignDisplayName], [ItemDiscountAmount], [ChippingDiscountAmount], [BuyerEmail], [BuyerPaidStatus], [FinalValueFee], [InvoiceSentTime], [PayPalEmailAddress], [QuantityPurchased], [RefundAmount], [RefundStatus], [SellerPaidStatus], [PaymentMethodUsed], [Taxes], [TotalPrice], [TransactionPrice], [PaidTime], [Platform], [TransactionSiteID], [ISBN], [PictureURL], [CurrentPrice], [BuyItNowPrice], [StartPrice], [AutoPay], [Currency], [AvailableQuantity], [Variation], [SKU], [ShippingServiceSelected], [ShippingServiceCost], [Weight], [WeightUnit], [Specification], [SellingManagerSalesRecordNumber]");
            sql.AppendLine("    FROM [EbayProduct_TMP];");
            // Once the rows are copied the temporary table is dropped, leaving only the rebuilt
            // EbayProduct.
            sql.AppendLine("DROP TABLE [EbayProduct_TMP];");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                // Every statement of the step goes in one command; an error in any of them raises
                // an exception from this call, and the statements before it stay uncommitted in
                // the caller's transaction.
                command.ExecuteNonQuery();
            }
        }
    }
}
