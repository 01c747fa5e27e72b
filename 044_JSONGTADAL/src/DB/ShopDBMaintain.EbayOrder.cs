/*
 * Supplies the eBay shop store's ten schema steps to DBMaintain. The constructor passes latest
 * version 10 and the EbayOrder.Sql script to ShopDBMaintain, and the Upgrade override sends each
 * version from DBMaintain.Upgrade's loop to one private step. Each step builds its SQL in a
 * StringBuilder and runs the text as one command on the caller's transaction, so a failing step is
 * rolled back as a whole. Most steps add columns or tables, and some backfill values. Steps 1 and
 * 2 rebuild EbayProduct by copying it into a new table with a primary key on OrderLineItemID and
 * OrderID. Step 8 runs no SQL.
 */
using System.Data.SQLite;
using System.Linq;
using System.Text;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
namespace JSON.GTA.DAL.DB
{
    internal class EbayOrder : ShopDBMaintain
    {
        /// <summary>
        /// A fresh file from the script is stamped 10 at once and skips every step, so only files
        /// stamped below 10 run them.
        /// </summary>
        public EbayOrder()
            : base(10, "EbayOrder.Sql", ShopType.Ebay, DatabaseType.Shop)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // Called with one version at a time, in rising order; DBMaintain.Upgrade commits each
            // step and stamps its number before the next call.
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
                case 9:
                    this.Upgrade9(transaction);
                    break;
                case 10:
                    this.Upgrade10(transaction);
                    break;

            }
            // The base call follows every step, including versions that no case matches.
            base.Upgrade(transaction, version);
        }

        private void Upgrade10(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // Adds DeclaredJson to EbayProduct; existing rows get null.
            sb.AppendLine("alter table [EbayProduct] add column [DeclaredJson] text;");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade9(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // DeliveryCount starts as null on packages that already exist.
            sb.AppendLine("alter table [EbayPackage] add column [DeliveryCount] integer;");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Empty: when version 8 is applied, only user_version changes.
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
        }

        private void Upgrade7(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // This is a plain create table, so a file that already has PaypalUserInfo makes this
            // step fail and sends the caller to its retry, rebuild or ignore choice.
            sb.AppendLine("create table [PaypalUserInfo](");
            sb.AppendLine("[UserSeqID] integer not null primary key autoincrement,");
            sb.AppendLine("[PaypalEmail] varchar(255),");
            sb.AppendLine("[IsValidation] bool,");
            sb.AppendLine("[IsDefault] bool");
            sb.AppendLine(");");

            // TradePrice carries default 0, so existing package rows read 0 rather than null; the
            // two name columns start as null.
            sb.AppendLine("alter table [EbayPackage] add column [TradeNameCN] varchar(255);");
            sb.AppendLine("alter table [EbayPackage] add column [TradeName] varchar(255);");
            sb.AppendLine("alter table [EbayPackage] add column [TradePrice] double default 0;");

            // Eleven nullable PayPal address columns are added to EbayOrder, one statement each,
            // all within the same transaction.
            sb.AppendLine("alter table [EbayOrder] add column [PaypalEmail] varchar(225) null;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalAddressStatus] varchar(32) null;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalCityName] varchar(100) null;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalProvince] varchar(100) null;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalStreet1] VARCHAR(100) NULL;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalStreet2] VARCHAR(100) NULL;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalCountry] VARCHAR(2) NULL;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalCountryName] VARCHAR(64) NULL;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalName] VARCHAR(100) NULL;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalPhone] VARCHAR(100) NULL;");
            sb.AppendLine("alter table [EbayOrder] add column [PaypalPostalCode] VARCHAR(32) NULL;");

            // The table creation and all fourteen column additions commit or roll back together.
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade6(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // The key is the pair of name and id, so two rows may share a name only if their ids
            // differ.
            sb.AppendLine("create table [EbayShipping](");
            sb.AppendLine("[ShippingServiceName] varchar(125),");
            sb.AppendLine("[IsChecked] bool,");
            sb.AppendLine("[IsUserDefined] bool,");
            sb.AppendLine("[ShippingServiceId] integer,");
            sb.AppendLine("[ShippingAlias] varchar(125),");
            sb.AppendLine("constraint [PK_Shipping] primary key ([ShippingServiceName],[ShippingServiceId])");
            sb.AppendLine(");");

            // insert into 平台默认物流
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('China Post',0,1,0);");
            // Every seeded row has ShippingServiceId 0, so the names alone keep them unique. Each
            // is unchecked, marked IsUserDefined 1 and has no alias.
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('Hong Kong Post',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('Chunghwa Post',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('FedEx',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('DHL',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('UPS',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('TNT',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('USPS',0,1,0);");
            sb.AppendLine("insert into EbayShipping (ShippingServiceName,IsChecked,IsUserDefined,ShippingServiceId) values ('DHL Global Mail',0,1,0);");

            // The create and the nine inserts run as one command, so the seed rows exist only if
            // the table was created.
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade5(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Two category name columns are added to EbayProduct, null for existing rows.
            sb.AppendLine("alter table [EbayProduct] add column [CategoryName] varchar(50) null;");
            sb.AppendLine("alter table [EbayProduct] add column [CategoryNameCN] varchar(50) null;");

            // These are the same five package columns that DHGate's step 3 adds to DHPackage, here
            // on EbayPackage.
            sb.AppendLine("alter table [EbayPackage] add column [LogisticsCompany] varchar(50) null;");
            sb.AppendLine("alter table [EbayPackage] add column [PostAccountId] VARCHAR(50) NULL;");
            sb.AppendLine("alter table [EbayPackage] add column [PostAccountName] VARCHAR(200) NULL;");
            sb.AppendLine("alter table [EbayPackage] add column [PostAccountAddress] VARCHAR(500) NULL;");
            sb.AppendLine("alter table [EbayPackage] add column [ReturnPostOffice] VARCHAR(200) NULL;");

            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade4(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // LotSize starts as null for existing products.
            sb.AppendLine("alter table [EbayProduct] add column LotSize integer;");
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade3(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // The update must follow the add column. Every product present before this step gets
            // Site 24 in place of null; rows added later are not touched by it.
            sb.AppendLine("alter table ebayproduct add column Site integer;");
            sb.AppendLine("update ebayproduct set Site=24 where Site is null;");

            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();
            // A new PayPal transaction table, keyed on the pair ExternalTransactionID and OrderID.
            sb.AppendLine("create table [EbayPayPalTransactionDetails](");
            sb.AppendLine("[ExternalTransactionID] varchar(300) not null,");
            sb.AppendLine("[TransactionReferenceCodeType] varchar(30),");
            sb.AppendLine("[OrderID] varchar(50) not null,");
            sb.AppendLine("[Payee] varchar(100),");
            sb.AppendLine("[RefundType] varchar(20),");
            sb.AppendLine("[ExternalTransactionStatus] varchar(15),");
            sb.AppendLine("[ExternalTransactionTime] datetime,");
            sb.AppendLine("[FeeOrCreditAmount] double,");
            sb.AppendLine("[PaymentOrRefundAmount] double,");
            sb.AppendLine("constraint [PK_Paypal] primary key ([ExternalTransactionID],[OrderID])");
            sb.AppendLine(");");

            // EbayProduct2 repeats the 41 columns that step 1 gives EbayProduct, in the same order
            // and with the same composite primary key.
            sb.AppendLine("CREATE TABLE [EbayProduct2](");
            sb.AppendLine("[OrderLineItemID] varchar(50) not null,");
            sb.AppendLine("[ItemID] varchar(38),");
            sb.AppendLine("[Title] varchar(255),");
            sb.AppendLine("[TransactionID] varchar(38),");
            sb.AppendLine("[OrderID] varchar(50) not null,");
            sb.AppendLine("[BuyerGuaranteePrice] double,");
            sb.AppendLine("[CampaignDisplayName] varchar(255),");
            sb.AppendLine("[ItemDiscountAmount] double,");
            sb.AppendLine("[ChippingDiscountAmount] double,");
            sb.AppendLine("[BuyerEmail] varchar(255),");
            sb.AppendLine("[BuyerPaidStatus] integer,");
            sb.AppendLine("[FinalValueFee] double,");
            sb.AppendLine("[InvoiceSentTime] datetime,");
            sb.AppendLine("[PayPalEmailAddress] varchar(225),");
            sb.AppendLine("[QuantityPurchased] integer,");
            sb.AppendLine("[RefundAmount] double,");
            // RefundStatus		物品退款状态: 0：ReturnCompleted；1：ReturnClosed； 2：ReturnStarted
            sb.AppendLine("[RefundStatus] integer,");
            sb.AppendLine("[SellerPaidStatus] integer,");
            sb.AppendLine("[PaymentMethodUsed] int,");
            sb.AppendLine("[Taxes] double,");
            sb.AppendLine("[TotalPrice] double,");
            sb.AppendLine("[TransactionPrice] double,");
            sb.AppendLine("[PaidTime] datetime,");
            // 增加订单类型，ConfigConstant.Platform，目前只涉及到单个物品list、多物品list、auction
            sb.AppendLine("[Platform] integer,");
            // EBay数据字典，对应的站点,通过 GetSiteDetails方法可以获得，详细http://developer.ebay.com/DevZone/XML/docs/Reference/eBay/types/CountryCodeType.html
            sb.AppendLine("[TransactionSiteID] integer,");
            // EAN 国际商品编码
            sb.AppendLine("[ISBN] varchar(13),");
            // 商品图片URL
            sb.AppendLine("[PictureURL] varchar(225),");
            // 当前价格
            sb.AppendLine("[CurrentPrice] double,");
            // BIN 价格
            sb.AppendLine("[BuyItNowPrice] double,");
            // 起拍价格
            sb.AppendLine("[StartPrice] double,");
            // 是否支持immeditePay 即时支付,related: listing time 判断是否合法 在paypal完成付款后,能否立即调用releaseHold
            sb.AppendLine("[AutoPay] integer,");
            sb.AppendLine("[Currency] integer,");
            //AvailableQuantity
            sb.AppendLine("[AvailableQuantity] integer,");
            //Variation
            sb.AppendLine("[Variation] varchar(2000),");
            //Item特有
            sb.AppendLine("[SKU] varchar(50),");
            sb.AppendLine("[ShippingServiceSelected] varchar(100),");
            sb.AppendLine("[ShippingServiceCost] double,");
            sb.AppendLine("[Weight] decimal,");
            sb.AppendLine("[WeightUnit] varchar(10),");
            sb.AppendLine("[Specification] varchar(500),");
            sb.AppendLine("[SellingManagerSalesRecordNumber] INTEGER,");
            sb.AppendLine("constraint [PK_PRODUCT] PRIMARY KEY ([OrderLineItemID],[OrderID])");

            sb.AppendLine(");");

            // select * copies by position, so it relies on EbayProduct having exactly these 41
            // columns in this order, as step 1 leaves it.
            sb.AppendLine("insert into EbayProduct2 select * from Ebayproduct;");
            // The old table is dropped before the rename so the name is free. SQLite matches table
            // names without regard to case, so Ebayproduct finds EbayProduct.
            sb.AppendLine("drop table Ebayproduct;");
            // After the rename, the rebuilt table carries the EbayProduct name again.
            sb.AppendLine("alter table Ebayproduct2 rename to EbayProduct;");


            // Create, copy, drop and rename run in one transaction, so a failure leaves the
            // original EbayProduct in place.
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            //order
            sb.AppendLine("alter table [EbayOrder] add column [SellingManagerSalesRecordNumber] INTEGER;");
            // Both new EbayOrder columns start as null for existing orders.
            sb.AppendLine("alter table [EbayOrder] add column [AmountPaid] double;");

            //product
            sb.AppendLine("alter table [EbayProduct] add column [SellingManagerSalesRecordNumber] INTEGER;");
            // TransactionID and SellingManagerSalesRecordNumber are added to the old table first,
            // because the copy below selects them from it by name.
            sb.AppendLine("alter table [EbayProduct] add column [TransactionID] varchar(38);");

            //package
            sb.AppendLine("alter table [EbayPackageProduct] add column [ShippingStatus] tinyint;");
            // Message starts as null on every existing package product.
            sb.AppendLine("alter table [EbayPackageProduct] add column [Message] varchar(500);");
            // This must follow the add column, setting ShippingStatus to 0 on package products
            // that existed before this step.
            sb.AppendLine("update EbayPackageProduct set ShippingStatus = 0 where ShippingStatus is null;");

            // The old table is moved aside so the new definition can take the EbayProduct name;
            // its rows are copied back and it is dropped at the end.
            sb.AppendLine("ALTER TABLE [EbayProduct] RENAME TO [EbayProduct_TMP];");

            // The rebuilt table declares a primary key on OrderLineItemID and OrderID, which
            // SQLite cannot add to an existing table with alter table.
            sb.AppendLine("create table [EbayProduct](");
            sb.AppendLine("[OrderLineItemID] varchar(50) not null,");
            sb.AppendLine("[ItemID] varchar(38),");
            sb.AppendLine("[Title] varchar(255),");
            sb.AppendLine("[TransactionID] varchar(38),");
            sb.AppendLine("[OrderID] varchar(50) not null,");
            sb.AppendLine("[BuyerGuaranteePrice] double,");
            sb.AppendLine("[CampaignDisplayName] varchar(255),");
            sb.AppendLine("[ItemDiscountAmount] double,");
            sb.AppendLine("[ChippingDiscountAmount] double,");
            sb.AppendLine("[BuyerEmail] varchar(255),");
            sb.AppendLine("[BuyerPaidStatus] integer,");
            sb.AppendLine("[FinalValueFee] double,");
            sb.AppendLine("[InvoiceSentTime] datetime,");
            sb.AppendLine("[PayPalEmailAddress] varchar(225),");
            sb.AppendLine("[QuantityPurchased] integer,");
            sb.AppendLine("[RefundAmount] double,");
            sb.AppendLine("[RefundStatus] integer,");
            sb.AppendLine("[SellerPaidStatus] integer,");
            sb.AppendLine("[PaymentMethodUsed] int,");
            sb.AppendLine("[Taxes] double,");
            sb.AppendLine("[TotalPrice] double,");
            sb.AppendLine("[TransactionPrice] double,");
            sb.AppendLine("[PaidTime] datetime,");
            sb.AppendLine("[Platform] integer,");
            sb.AppendLine("[TransactionSiteID] integer,");
            sb.AppendLine("[ISBN] varchar(13),");
            sb.AppendLine("[PictureURL] varchar(225),");
            sb.AppendLine("[CurrentPrice] double,");
            sb.AppendLine("[BuyItNowPrice] double,");
            sb.AppendLine("[StartPrice] double,");
            sb.AppendLine("[AutoPay] integer,");
            sb.AppendLine("[Currency] integer,");
            sb.AppendLine("[AvailableQuantity] integer,");
            sb.AppendLine("[Variation] varchar(2000),");
            sb.AppendLine("[SKU] varchar(50),");
            sb.AppendLine("[ShippingServiceSelected] varchar(100),");
            sb.AppendLine("[ShippingServiceCost] double,");
            sb.AppendLine("[Weight] decimal,");
            sb.AppendLine("[WeightUnit] varchar(10),");
            sb.AppendLine("[Specification] varchar(500),");
            sb.AppendLine("[SellingManagerSalesRecordNumber] INTEGER,");
            sb.AppendLine("constraint [PK_PRODUCT] PRIMARY KEY ([OrderLineItemID],[OrderID])");
            sb.AppendLine(");");

            // Both column lists are spelled out, so rows copy by name. Any column of the old table
            // left out of the list is lost when the temporary table is dropped.
            sb.AppendLine("INSERT INTO [EbayProduct] (");
            sb.AppendLine("    [OrderLineItemID], [ItemID], [Title], [TransactionID], [OrderID], [BuyerGuaranteePrice], [CampaignDisplayName], [ItemDiscountAmount], [ChippingDiscountAmount], [BuyerEmail], [BuyerPaidStatus], [FinalValueFee], [InvoiceSentTime], [PayPalEmailAddress], [QuantityPurchased], [RefundAmount], [RefundStatus], [SellerPaidStatus], [PaymentMethodUsed], [Taxes], [TotalPrice], [TransactionPrice], [PaidTime], [Platform], [TransactionSiteID], [ISBN], [PictureURL], [CurrentPrice], [BuyItNowPrice], [StartPrice], [AutoPay], [Currency], [AvailableQuantity], [Variation], [SKU], [ShippingServiceSelected], [ShippingServiceCost], [Weight], [WeightUnit], [Specification], [SellingManagerSalesRecordNumber]");
            sb.AppendLine(")");
            sb.AppendLine("SELECT ");
            sb.AppendLine("    [OrderLineItemID], [ItemID], [Title], [TransactionID], [OrderID], [BuyerGuaranteePrice], [CampaignDisplayName], [ItemDiscountAmount], [ChippingDiscountAmount], [BuyerEmail], [BuyerPaidStatus], [FinalValueFee], [InvoiceSentTime], [PayPalEmailAddress], [QuantityPurchased], [RefundAmount], [RefundStatus], [SellerPaidStatus], [PaymentMethodUsed], [Taxes], [TotalPrice], [TransactionPrice], [PaidTime], [Platform], [TransactionSiteID], [ISBN], [PictureURL], [CurrentPrice], [BuyItNowPrice], [StartPrice], [AutoPay], [Currency], [AvailableQuantity], [Variation], [SKU], [ShippingServiceSelected], [ShippingServiceCost], [Weight], [WeightUnit], [Specification], [SellingManagerSalesRecordNumber]");
            sb.AppendLine("    FROM [EbayProduct_TMP];");

            // Dropped only after the copy above has run, within the same command.
            sb.AppendLine("DROP TABLE [EbayProduct_TMP];");

            // All statements of this step, from the column additions to the drop, run as one
            // command in the caller's transaction.
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                command.ExecuteNonQuery();
        }
    }
}
