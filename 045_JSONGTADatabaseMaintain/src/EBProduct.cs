/*
 * Migrates the eBay product schema that ShopType.GTAEBayShop keeps in its shop database through
 * three steps. The Upgrade override runs the step that matches the given version, then calls the
 * base class with that version in every case. The steps add warranty, category, status and
 * best-offer columns, and create a three-table set of shipping templates in which two service
 * tables point back to the template table. Each step runs its statements as one command inside the
 * caller's transaction.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using JSON.GTA.Entity;

namespace JSON.GTA.DatabaseMaintain
{
    class EBProduct : ShopDBMaintain
    {
        /// <summary>
        /// 3 here equals the highest step the switch handles.
        /// </summary>
        public EBProduct()
            : base(3, "EBProduct.Sql", ShopType.GTAEBayShop, DatabaseType.ShopDB)
        {
        }

        /// <summary>
        /// A version other than 1, 2 or 3 matches no case and only reaches the base call.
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
        /// Existing EbayItemBusinessProduct rows read BestOfferEnabled as null, since the column
        /// has no default.
        /// </summary>
        void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [EbayItemBusinessProduct] add column [BestOfferEnabled] bool;");
            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the template table first and then two service tables, each linking its rows to
        /// one template by TemplateSeqID, so one template can own many rows in each service table.
        /// </summary>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("create table [EbayShipPingTemplate](");
            // AUTOINCREMENT lets SQLite number templates itself and keeps it from reusing the ids
            // of deleted templates, so service rows that point at a removed id never match a new
            // template.
            sql.AppendLine("[TemplateSeqID] integer not null primary key AUTOINCREMENT,");
            sql.AppendLine("[TemplateName] varchar(1000) not null,");
            sql.AppendLine("[SiteId] integer not null,");
            sql.AppendLine("[SiteName] varchar(100) not null,");
            sql.AppendLine("[Currency]varchar(20) not null,");
            sql.AppendLine("[ExcludeShipToLocation] varchar(500),");
            sql.AppendLine("[GlobalShipping] bool,");
            sql.AppendLine("[SellerExcludeShipToLocationsPreference] bool,");
            sql.AppendLine("[ShippingType] varchar(50),");
            sql.AppendLine("[InternationalPackagingHandlingCosts] double,");
            sql.AppendLine("[OriginatingPostalCode] varchar(32),");
            sql.AppendLine("[PackagingHandlingCosts] double,");
            sql.AppendLine("[PackageDepth] decimal,");
            sql.AppendLine("[PackageLength] decimal,");
            sql.AppendLine("[PackageWidth] decimal,");
            sql.AppendLine("[ShippingIrregular] bool,");
            sql.AppendLine("[ShippingPackage] varchar(50),");
            sql.AppendLine("[WeightMajor] decimal,");
            sql.AppendLine("[WeightMinor] decimal");
            sql.AppendLine(");");

            sql.AppendLine("create table [EbayShippingServiceTemplate](");
            sql.AppendLine("[SeqID] integer not null primary key AUTOINCREMENT,");
            // Both child tables give their reference constraint the same name, TemplateSeqID;
            // SQLite enforces the link only when foreign keys are switched on.
            sql.AppendLine("[TemplateSeqID] integer not null constraint [TemplateSeqID] references [EbayShipPingTemplate]([TemplateSeqID]),");
            sql.AppendLine("[ExpeditedService] bool,");
            sql.AppendLine("[FreeShipping] bool,");
            sql.AppendLine("[ImportCharge] double,");
            sql.AppendLine("[LocalPickup] bool,");
            sql.AppendLine("[ShippingInsuranceCost] double,");
            sql.AppendLine("[ShippingService] varchar(225),");
            sql.AppendLine("[ShippingServiceAdditionalCost] double,");
            sql.AppendLine("[ShippingServiceCost] double,");
            sql.AppendLine("[ShippingServicePriority] integer,");
            sql.AppendLine("[ShippingSurcharge] double,");
            sql.AppendLine("[ShippingTimeMax] integer,");
            sql.AppendLine("[ShippingTimeMin] integer");
            sql.AppendLine(");");

            sql.AppendLine("create table [InternationalShippingServiceTemplate](");
            sql.AppendLine("[SeqID] integer not null primary key AUTOINCREMENT,");
            sql.AppendLine("[TemplateSeqID] integer not null constraint [TemplateSeqID] references [EbayShipPingTemplate]([TemplateSeqID]),");
            sql.AppendLine("[ImportCharge] double,");
            sql.AppendLine("[ShippingInsuranceCost] double,");
            sql.AppendLine("[ShippingService] varchar(225),");
            sql.AppendLine("[ShippingServiceAdditionalCost] double,");
            sql.AppendLine("[ShippingServiceCost] double,");
            sql.AppendLine("[ShippingServicePriority] integer,");
            sql.AppendLine("[ShipToLocation] varchar(2000)");
            sql.AppendLine(");");

            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds three warranty option columns to the return-policy table and four columns to
        /// EbayItemBusinessProduct.
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("alter table [EbayItemReturnPolicyDetails] add column [WarrantyTypeOption] varchar(50);");
            sql.AppendLine("alter table [EbayItemReturnPolicyDetails] add column [WarrantyOfferedOption] varchar(50);");
            sql.AppendLine("alter table [EbayItemReturnPolicyDetails] add column [WarrantyDurationOption] varchar(50);");

            sql.AppendLine("alter table [EbayItemBusinessProduct] add column [ErrorMessage] varchar(1000) null;");
            sql.AppendLine("alter table [EbayItemBusinessProduct] add column [PrimaryCategoryName] varchar(255) null;");
            sql.AppendLine("alter table [EbayItemBusinessProduct] add column [SecondaryCategoryName] varchar(255) null;");
            // With this default, every existing row reads LocalStatus as 0 instead of null, unlike
            // the other columns added here.
            sql.AppendLine("alter table [EbayItemBusinessProduct] add column [LocalStatus] tinyint default 0;");

            using (SQLiteCommand command = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                // Running this step twice fails on the first column that already exists, and the
                // error surfaces from this call.
                command.ExecuteNonQuery();
            }
        } 
    }
}
