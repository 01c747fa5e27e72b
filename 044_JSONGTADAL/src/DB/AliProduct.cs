/*
 * Brings the SQLite tables for Ali shop products up to schema version 54, one numbered step at a
 * time; the tables cover products, SKUs, properties, images, groups, categories, reference rows
 * and daily statistics. The constructor passes that version, a script name and the shop and
 * database kinds to ShopDBMaintain. Upgrade, an override of a ShopDBMaintain method, receives a
 * transaction and a version number. It first lets the base class handle that version, then a
 * switch picks the one private UpgradeN method for it. Each step builds SQL text and runs it on
 * the caller's connection and transaction, and never commits or rolls back itself. Later steps
 * assume earlier ones ran: step 10 alters the table step 9 creates, and step 17 copies columns
 * added in steps 5, 7, 8, 11 and 12.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.DAL;
using System.Data.SQLite;
using System.Text;
using System.Data.Common;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// Schema maintainer for the Ali product database. Its behaviour lies in the constructor
    /// arguments and in the versioned steps, and each step is private and reached only through
    /// Upgrade.
    /// </summary>
    internal class AliProduct : ShopDBMaintain
    {
        /// <summary>
        /// Hands the base class the version 54, which equals the highest case in the switch below,
        /// along with the script name AliProduct.Sql, ShopType.Ali and DatabaseType.Shop. Adding a
        /// new UpgradeN also means adding a case for it in Upgrade.
        /// </summary>
        public AliProduct()
            : base(54, "AliProduct.Sql", ShopType.Ali, DatabaseType.Shop)
        { }

        /// <summary>
        /// Runs the single step for one version number inside the given transaction. For example,
        /// version 17 lands on Upgrade17, which rebuilds ALI_PRODUCT. Any exception thrown by a
        /// step passes straight out of this method to the caller that owns the transaction.
        /// </summary>
        protected override void Upgrade(System.Data.SQLite.SQLiteTransaction transaction, int version)
        {
            // The base class's handling of this version runs first, on the same transaction
            // object, before the table change chosen by the switch.
            base.Upgrade(transaction, version);
            // Versions 13 to 16, 20 and 30 have no case. Like any number below 1 or above 54, they
            // reach default and change no table in this class.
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
                case 10:
                    Upgrade10(transaction);
                    break;
                case 11:
                    Upgrade11(transaction);
                    break;
                case 12:
                    Upgrade12(transaction);
                    break;
                case 17:
                    this.Upgrade17(transaction);
                    break;
                case 18:
                    this.Upgrade18(transaction);
                    break;
                case 19:
                    this.Upgrade19(transaction);
                    break;
                case 21:
                    Upgrade21(transaction);
                    break;
                case 22:
                    Upgrade22(transaction);
                    break;
                case 23:
                    Upgrade23(transaction);
                    break;
                case 24:
                    Upgrade24(transaction);
                    break;
                case 25:
                    Upgrade25(transaction);
                    break;
                case 26:
                    Upgrade26(transaction);
                    break;
                case 27:
                    Upgrade27(transaction);
                    break;
                case 28:
                    Upgrade28(transaction);
                    break;
                case 29:
                    Upgrade29(transaction);
                    break;
                case 31:
                    this.Upgrade31(transaction);
                    break;
                case 32:
                    this.Upgrade32(transaction);
                    break;
                case 33:
                    this.Upgrade33(transaction);
                    break;
                case 34:
                    this.Upgrade34(transaction);
                    break;
                case 35:
                    this.Upgrade35(transaction);
                    break;
                case 36:
                    this.Upgrade36(transaction);
                    break;
                case 37:
                    this.Upgrade37(transaction);
                    break;
                case 38:
                    this.Upgrade38(transaction);
                    break;
                case 39:
                    this.Upgrade39(transaction);
                    break;
                case 40:
                    this.Upgrade40(transaction);
                    break;
                case 41:
                    this.Upgrade41(transaction);
                    break;
                case 42:
                    this.Upgrade42(transaction);
                    break;
                case 43:
                    this.Upgrade43(transaction);
                    break;
                case 44:
                    this.Upgrade44(transaction);
                    break;
                case 45:
                    this.Upgrade45(transaction);
                    break;
                case 46:
                    this.Upgrade46(transaction);
                    break;
                case 47:
                    this.Upgrade47(transaction);
                    break;
                case 48:
                    this.Upgrade48(transaction);
                    break;
                case 49:
                    this.Upgrade49(transaction);
                    break;
                case 50:
                    this.Upgrade50(transaction);
                    break;
                case 51:
                    this.Upgrade51(transaction);
                    break;
                case 52:
                    this.Upgrade52(transaction);
                    break;
                case 53:
                    this.Upgrade53(transaction);
                    break;
                case 54:
                    this.Upgrade54(transaction);
                    break;
                // An unlisted version is a no-op here, not an error.
                default:
                    break;
            }

        }

        /// <summary>
        /// Adds the CarCascadeDatas text column to ALI_PRODUCT. As with every ADD COLUMN step in
        /// this class, existing rows read NULL in the new column. Running the step again on a table
        /// that already has the column makes SQLite raise a duplicate-column error, which escapes
        /// to the caller.
        /// </summary>
        private void Upgrade54(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [CarCascadeDatas] text;");

            // The command is built on the transaction's own connection and enlisted in that
            // transaction. Disposing the command at the end of the using block leaves both open
            // for whatever the caller runs next.
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds two varchar(200) columns, MsrEuId and MsrEuName, to ALI_PRODUCT. Both statements
        /// travel in one command text, and System.Data.SQLite runs them in order. If the second
        /// fails, the first has already run inside the caller's transaction.
        /// </summary>
        private void Upgrade53(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [MsrEuId] varchar(200);");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [MsrEuName] varchar(200);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the QualificationStruct text column to ALI_PRODUCT. Every product saved before this
        /// version reads NULL there.
        /// </summary>
        private void Upgrade52(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [QualificationStruct] text;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the two category tables. ALI_PRODUCT_CATEGORY holds one row per CATEGORY_ID with
        /// a leaf flag and a name. ALI_PRODUCT_CATEGORY_LEVEL records a parent id and ORDER_NUM for
        /// a category. No rows are copied in, so both tables start empty.
        /// </summary>
        private void Upgrade51(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  CREATE TABLE [ALI_PRODUCT_CATEGORY] (");
            sb.AppendLine("  [CATEGORY_ID] INTEGER NOT NULL PRIMARY KEY,");
            sb.AppendLine("  [CATEGORY_ISLEAF] BOOL,");
            sb.AppendLine("  [NAME] VARCHAR(2000)");
            sb.AppendLine(" );");

            // CATEGORY_ID is both this table's primary key and a reference into
            // ALI_PRODUCT_CATEGORY, so each category can have at most one level row. When SQLite
            // foreign key enforcement is switched on, a level row also needs its category row to
            // exist first.
            sb.AppendLine("CREATE TABLE [ALI_PRODUCT_CATEGORY_LEVEL]");
            sb.AppendLine(" (");
            sb.AppendLine(" [CATEGORY_ID] INTEGER NOT NULL CONSTRAINT [FK_ALI_PRODUCT_CATEGORY_LEVEL_REF_ALI_PRODUCT_CATEGORY] REFERENCES [ALI_PRODUCT_CATEGORY]([CATEGORY_ID]) ON DELETE NO ACTION ON UPDATE NO ACTION,");
            sb.AppendLine(" [CATEGORY_PARENTID] INTEGER,");
            sb.AppendLine(" [ORDER_NUM] INTEGER,");
            sb.AppendLine("  PRIMARY KEY ([CATEGORY_ID])");
            sb.AppendLine(" );");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the ErrorImages text column to ALI_PRODUCT.
        /// </summary>
        private void Upgrade50(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [ErrorImages] text;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds SelectNationalQuoteType as an INTEGER column on ALI_PRODUCT, next to the
        /// NationalQuoteJson text column from step 25.
        /// </summary>
        private void Upgrade49(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [SelectNationalQuoteType] INTEGER;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds SkuImages to ALI_SKU_PROPERTY, the same table that gained SkuImageURL in step 8.
        /// This column is declared as text, with no length.
        /// </summary>
        private void Upgrade48(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_SKU_PROPERTY] add column [SkuImages] text;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gives ALI_PRODUCT_SOURCE a ProLocalId column and creates ALI_PRODUCT_REFRENCE2. The new
        /// table has its own AUTOINCREMENT Id, so more than one row can carry the same ProLocalId
        /// or PRODUCT_ID. This step copies no rows from ALI_PRODUCT_REFRENCE into it.
        /// </summary>
        private void Upgrade47(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_SOURCE] add column [ProLocalId] integer;");
            // The columns match those given to ALI_PRODUCT_REFRENCE by earlier steps: COSTPRICE,
            // DECLARE_PRICE, TRADENAMECN and DECLARE_WEIGHT from step 3, the four flags from step
            // 41, ContainsSpecialGoods from step 43 and HsCode from step 44.
            sb.AppendLine("CREATE TABLE [ALI_PRODUCT_REFRENCE2] (");
            sb.AppendLine("  [Id] integer NOT NULL PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine("  [ProLocalId] integer,");
            sb.AppendLine("  [PRODUCT_ID] INTEGER, ");
            sb.AppendLine("  [TRADE_NAME] VARCHAR(500), ");
            sb.AppendLine("  [TRADENAMECN] varchar(100),");
            sb.AppendLine("  [COSTPRICE] DECIMAL(9, 2),");
            sb.AppendLine("  [DECLARE_PRICE] DECIMAL(9, 2),");
            // FLOAT(7, 3) and DECIMAL(9, 2) are declared types only. SQLite ignores the size
            // arguments and stores these values with REAL and NUMERIC affinity.
            sb.AppendLine("  [DECLARE_WEIGHT] FLOAT(7, 3),");
            sb.AppendLine("  [REMARK] VARCHAR(5000), ");
            sb.AppendLine("  [IsBattery] bool, ");
            sb.AppendLine("  [IsLiquid] BOOL, ");
            sb.AppendLine("  [IsPureBattery] BOOL, ");
            sb.AppendLine("  [IsBreakable] BOOL, ");
            sb.AppendLine("  [ContainsSpecialGoods] BOOL, ");
            sb.AppendLine("  [HsCode] VARCHAR(500), ");
            sb.AppendLine("  [UPDATETIME] DATE);");


            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the Currency column, a VARCHAR(200), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade46(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [Currency] VARCHAR(200);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds discount prices at two levels: SkuDiscountPrice on each row of ALI_PRODUCT_SKU, and
        /// DiscountPrice, MinDiscountPrice and MaxDiscountPrice on the product. All four are double
        /// and start NULL, so code reading products saved before this version gets no discount
        /// values for them.
        /// </summary>
        private void Upgrade45(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_SKU] add column [SkuDiscountPrice] double;");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [DiscountPrice] double;");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [MinDiscountPrice] double;");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [MaxDiscountPrice] double;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds HsCode to ALI_PRODUCT_REFRENCE. SQLite ignores the extra spaces inside the
        /// statement.
        /// </summary>
        private void Upgrade44(SQLiteTransaction transaction)
        {
            StringBuilder sb=new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_REFRENCE]   add   column   [HsCode] varchar(500);");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the ContainsSpecialGoods flag to ALI_PRODUCT_REFRENCE, next to the four flags from
        /// step 41.
        /// </summary>
        private void Upgrade43(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_REFRENCE]   add   column   [ContainsSpecialGoods] bool;");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ProductPlaceName, a varchar(50), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade42(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT]   add   column   [ProductPlaceName] varchar(50);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds four bool flags to ALI_PRODUCT_REFRENCE in one command. SQLite has no boolean
        /// storage class, so a BOOL column takes NUMERIC affinity, and old rows hold NULL until a
        /// value is written.
        /// </summary>
        private void Upgrade41(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_REFRENCE]   add   column   [IsBattery] bool;");
            sb.AppendLine("alter table [ALI_PRODUCT_REFRENCE]   add   column   [IsLiquid] bool;");
            sb.AppendLine("alter table [ALI_PRODUCT_REFRENCE]   add   column   [IsPureBattery] bool;");
            sb.AppendLine("alter table [ALI_PRODUCT_REFRENCE]   add   column   [IsBreakable] bool;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds VideoUrl to ALI_PRODUCT. The name is not in brackets, which SQLite accepts because
        /// it is a plain identifier.
        /// </summary>
        private void Upgrade40(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column  VideoUrl TEXT;");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ReportDictionary and TranslationApiName as TEXT columns on ALI_PRODUCT in one
        /// command.
        /// </summary>
        private void Upgrade39(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column  ReportDictionary TEXT;");
            sb.AppendLine("alter table [ALI_PRODUCT] add column  TranslationApiName TEXT;");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds TitleDiagnosis, a TEXT column, next to the NVARCHAR(1000) Diagnosis column from
        /// step 18.
        /// </summary>
        private void Upgrade38(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column  [TitleDiagnosis] TEXT;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds AttrName to AliProductProperty, the table that step 4 creates holding only ids and
        /// one value. This step therefore fails unless step 4 has run.
        /// </summary>
        private void Upgrade37(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [AliProductProperty] add column AttrName varchar(100);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds AttrValueUnit, AttrValueStart and AttrValueEnd to AliProductProperty. Step 4 copied
        /// the old attr_value_start into AttrValue, and this step does not fill the new
        /// AttrValueStart from it, so existing rows read NULL in all three columns.
        /// </summary>
        private void Upgrade36(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [AliProductProperty] add column AttrValueUnit varchar(50);");
            sb.AppendLine("alter table [AliProductProperty] add column AttrValueStart varchar(100);");
            sb.AppendLine("alter table [AliProductProperty] add column AttrValueEnd varchar(100);");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds Locale, SubjectList, MarketImages and DetailSourceList to ALI_PRODUCT in a single
        /// command.
        /// </summary>
        private void Upgrade35(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [Locale] VARCHAR(50);");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [SubjectList] TEXT;");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [MarketImages] TEXT;");
            sb.AppendLine("alter table [ALI_PRODUCT] add column [DetailSourceList] TEXT;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds VideoInfos to ALI_PRODUCT. Step 40 later adds a separate VideoUrl column.
        /// </summary>
        private void Upgrade34(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [VideoInfos] TEXT;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Adds a column named Index to ALI_PRODUCT_SOURCE. INDEX is an SQL keyword, so the square
        /// brackets are needed here and in any query that reads or writes this column.
        /// </summary>
        private void Upgrade33(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_SOURCE] add column [Index] INTEGER;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds StateName and StateEnabled to ALI_PRODUCT_SOURCE. Because StateEnabled declares a
        /// default, SQLite reports that default for existing rows instead of NULL.
        /// </summary>
        private void Upgrade32(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT_SOURCE] add column [StateName] VARCHAR(50);");
            sb.AppendLine("alter table [ALI_PRODUCT_SOURCE] add column [StateEnabled] BOOL DEFAULT false;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds Activitys, a VARCHAR(200), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade31(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [Activitys] VARCHAR(200);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ProductIdentity, a VARCHAR(50), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade29(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [ProductIdentity] VARCHAR(50);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds IS_ALIBABA with a default, declared the same way as IS_TAOBAO in step 2. Existing
        /// products read back that default rather than NULL.
        /// </summary>
        private void Upgrade28(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [IS_ALIBABA]  BOOL DEFAULT false;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ModelName, a VARCHAR(50), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade27(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [ModelName] VARCHAR(50);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds GmtModified as a datetime column on ALI_PRODUCT. The declared type gives it NUMERIC
        /// affinity, so the stored form depends on what the writer passes.
        /// </summary>
        private void Upgrade26(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column  [GmtModified] datetime;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds NationalQuoteJson, a TEXT column, to ALI_PRODUCT.
        /// </summary>
        private void Upgrade25(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column  [NationalQuoteJson] TEXT;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates ProEverydayBusiness, a per-day statistics table keyed on a product and a day.
        /// Every metric column is NOT NULL, so each insert must supply all of them. The composite
        /// primary key allows one row per ProductLocalID and Day pair, and a second plain insert
        /// for the same pair fails.
        /// </summary>
        private void Upgrade24(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("create table [ProEverydayBusiness](");
            sb.AppendLine("[ProductLocalID] INTEGER NOT NULL,");
            // ProductID is nullable and not part of the key; rows are identified by the local
            // product id and the day.
            sb.AppendLine("[ProductID] integer,");
            // Day is compared as stored, so two values for the same date with different times
            // count as different keys.
            sb.AppendLine("[Day] datetime not null,");
            sb.AppendLine("[RefundAmt] DOUBLE not null,");
            sb.AppendLine("[ExpCnt] integer not null,");
            sb.AppendLine("[TotalPv] integer not null,");
            sb.AppendLine("[SrhClickRate] double not null,");
            sb.AppendLine("[CookieCnt] integer not null,");
            sb.AppendLine("[StoreOldCookieCnt] integer not null,");
            sb.AppendLine("[AvgStayTime] double not null,");
            sb.AppendLine("[OrderCnt] integer not null,");
            sb.AppendLine("[OrderByrCnt] integer not null,");
            sb.AppendLine("[VstCrtByrRate] double not null,");
            sb.AppendLine("[PayAmt] double not null,");
            sb.AppendLine("[StoreOldBuyerCrtCnt] integer not null,");
            sb.AppendLine("[StoreOldOrderBuyerCnt] integer not null,");
            sb.AppendLine("[OldVstCrtByrRate] double not null,");
            sb.AppendLine("[StoreOldBuyerPayamt] double not null,");
            sb.AppendLine("[PayOrderCnt] integer not null,");
            sb.AppendLine("[PayByrCnt] integer not null,");
            sb.AppendLine("[StoreOldBuyerPayCnt] integer not null,");
            sb.AppendLine("[StoreOldBuyerCnt] integer not null,");
            sb.AppendLine("[RiskAmt] double not null,");
            sb.AppendLine("[ClickGwcCnt] integer not null,");
            sb.AppendLine("[ClickGwcByrCnt] integer not null,");
            sb.AppendLine("[ClickScjCnt] integer not null,");
            sb.AppendLine("[ClickScjByrCnt] integer not null,");
            sb.AppendLine("constraint PK_AliProEverydayBusiness primary key ([ProductLocalID],[Day]));");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds Mark, a VARCHAR(500), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade23(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column  [Mark] VARCHAR(500);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds BrandName, a VARCHAR(50), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade22(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [BrandName] VARCHAR(50);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds MobileDetail, a TEXT column, to ALI_PRODUCT.
        /// </summary>
        private void Upgrade21(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [MobileDetail] TEXT;");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds DRPID, an NVARCHAR(50), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade19(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [DRPID] NVARCHAR(50);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds Diagnosis, an NVARCHAR(1000), to ALI_PRODUCT.
        /// </summary>
        private void Upgrade18(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alter table [ALI_PRODUCT] add column [Diagnosis] NVARCHAR(1000);");

            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds ALI_PRODUCT in four moves: create ALI_PRODUCT2, copy every row across including
        /// PRO_LOCAL_ID, drop the old table, and rename the new one into its place. Only the listed
        /// columns are copied, so any column on ALI_PRODUCT that is not named here is lost. If a
        /// column from step 18 or later were already present when this ran, it would disappear. The
        /// ADD COLUMN steps that follow work on the rebuilt table.
        /// </summary>
        private void Upgrade17(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("CREATE TABLE [ALI_PRODUCT2] (");
            // Copying the explicit PRO_LOCAL_ID values keeps the local ids used elsewhere, such as
            // ProductLocalId and ProLocalId, pointing at the same products. AUTOINCREMENT then
            // records the largest copied id, so new products get ids above it.
            sb.AppendLine("[PRO_LOCAL_ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT ,");
            sb.AppendLine("[PRODUCT_ID]INTEGER,");
            sb.AppendLine("[DETAIL]TEXT,");
            sb.AppendLine("[DELIVERY_TIME]INTEGER,");
            sb.AppendLine("[CATEGORY_ID]INTEGER,");
            sb.AppendLine("[SUBJECT]VARCHAR(128),");
            sb.AppendLine("[KEYWORD]VARCHAR(50),");
            sb.AppendLine("[MORE_KEYWORDS1]VARCHAR(50),");
            sb.AppendLine("[MORE_KEYWORDS2]VARCHAR(50),");
            sb.AppendLine("[GroupIds]varchar(500),");
            sb.AppendLine("[PRODUCT_PRICE]DOUBLE,");
            sb.AppendLine("[MAX_PRICE]DOUBLE,");
            sb.AppendLine("[TEMPLATE_ID]INTEGER,");
            sb.AppendLine("[IS_IMAGE_DY]BOOL,");
            sb.AppendLine("[IMAGES]NVARCHAR(2000),");
            sb.AppendLine("[ImageURLs]VARCHAR(6000),");
            sb.AppendLine("[IS_IMAGE_WATERMARK]BOOL,");
            sb.AppendLine("[PRODUCT_UNIT]INTEGER,");
            sb.AppendLine("[PACKAGE_TYPE]BOOL,");
            sb.AppendLine("[LOT_NUM]INTEGER,");
            sb.AppendLine("[PACKAGE_LENGTH]INT,");
            sb.AppendLine("[PACKAGE_WIDTH]INT,");
            sb.AppendLine("[PACKAGE_HEIGHT]INT,");
            sb.AppendLine("[GROSS_WEIGHT]DOUBLE,");

            sb.AppendLine("[IS_PACK_SELL]BOOL,");

            sb.AppendLine("[BASE_UNIT]INT,");
            sb.AppendLine("[ADD_UNIT]INT,");
            sb.AppendLine("[ADD_WEIGHT]DOUBLE,");
            sb.AppendLine("[WS_VALID_NUM]INT,");
            sb.AppendLine("[BULK_ORDER]INT,");
            sb.AppendLine("[BULK_DISCOUNT]INT,");
            sb.AppendLine("[IS_BULK]BOOL,");
            sb.AppendLine("[CREATE_DATE]DATETIMEDEFAULTCURRENT_TIMESTAMP,");
            sb.AppendLine("[UPDATE_DATE]DATETIME,");
            sb.AppendLine("[SKU_CODE]NVARCHAR(20),");
            sb.AppendLine("[ERROR_MESSAGE]TEXT,");
            sb.AppendLine("[LOCAL_STATE]TINYINT,");
            sb.AppendLine("[SOURCE]NVARCHAR(500),");
            sb.AppendLine("[ONLINE_STATE]INT,");
            sb.AppendLine("[NAME_OF_PART]VARCHAR(500),");
            sb.AppendLine("[WS_OFFLINE_DATE]DATETIME,");
            sb.AppendLine("[GMT_CREATE]DATETIME,");
            sb.AppendLine("[OFFLINE_REASON]NVARCHAR(50),");
            sb.AppendLine("[IS_TAOBAO]BOOLDEFAULTfalse,");
            sb.AppendLine("[MIN_PRICE]DOUBLE,");
            sb.AppendLine("[REMARK]NVARCHAR(1000),");
            sb.AppendLine("[OLD_IMAGE_DY]BOOLDEFAULTfalse,");
            sb.AppendLine("[PROMISETEMPLATEID]INTEGER,");
            sb.AppendLine("[SizeChartId]INTEGER,");
            sb.AppendLine("[IpmSkuStock]INTEGER,");
            sb.AppendLine("[ReduceStrategy]tinyint,");
            sb.AppendLine("[MediaId]varchar(500));");



            // INSERT ... SELECT with no target column list fills columns by position, so the
            // select list must match the CREATE order one for one. The select reads SizeChartId,
            // IpmSkuStock, ImageURLs, ReduceStrategy and MediaId, which must already exist on the
            // old table from steps 5, 7, 8, 11 and 12.
            sb.Append("insert into ALI_PRODUCT2 ");

            sb.AppendLine("select ");
            sb.AppendLine("[PRO_LOCAL_ID],[PRODUCT_ID],[DETAIL],[DELIVERY_TIME],[CATEGORY_ID],[SUBJECT],[KEYWORD],[MORE_KEYWORDS1],[MORE_KEYWORDS2],[GroupIds],[PRODUCT_PRICE],[MAX_PRICE],[TEMPLATE_ID],[IS_IMAGE_DY],[IMAGES],[ImageURLs],[IS_IMAGE_WATERMARK],[PRODUCT_UNIT],[PACKAGE_TYPE],[LOT_NUM],[PACKAGE_LENGTH],[PACKAGE_WIDTH],[PACKAGE_HEIGHT],[GROSS_WEIGHT],[IS_PACK_SELL],[BASE_UNIT],[ADD_UNIT],[ADD_WEIGHT],[WS_VALID_NUM],[BULK_ORDER],[BULK_DISCOUNT],[IS_BULK],[CREATE_DATE],[UPDATE_DATE],[SKU_CODE],[ERROR_MESSAGE],[LOCAL_STATE],[SOURCE],[ONLINE_STATE],[NAME_OF_PART],[WS_OFFLINE_DATE],[GMT_CREATE],[OFFLINE_REASON],[IS_TAOBAO],[MIN_PRICE],[REMARK],[OLD_IMAGE_DY],[PROMISETEMPLATEID],[SizeChartId],[IpmSkuStock],[ReduceStrategy],[MediaId] ");
            // Append without a newline is enough because each statement ends with a semicolon. The
            // whole text runs as one multi-statement command.
            sb.Append("from ALI_PRODUCT;");
            // The drop and the rename run in the same transaction as the copy, so an exception
            // here leaves the original table intact if the caller rolls back. Indexes or triggers
            // that belonged to the dropped table are not recreated by this step.
            sb.Append("drop table if exists ALI_PRODUCT;");
            sb.Append("alter table ALI_PRODUCT2 rename to ALI_PRODUCT;");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds MediaId to ALI_PRODUCT. In SQLite the COLUMN keyword is optional, so "add
        /// [MediaId]" is a full ADD COLUMN.
        /// </summary>
        private void Upgrade12(SQLiteTransaction transaction)
        {
            const string SQL = @"alter TABLE [ALI_PRODUCT] add [MediaId] varchar(500);";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ReduceStrategy to ALI_PRODUCT. The tinyint type name contains INT, which gives the
        /// column INTEGER affinity.
        /// </summary>
        private void Upgrade11(SQLiteTransaction transaction)
        {
            const string SQL = @"alter TABLE [ALI_PRODUCT] add [ReduceStrategy] tinyint;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds Sort to AliImage2, so this step must run after step 9 has created that table.
        /// Existing images read NULL for Sort.
        /// </summary>
        private void Upgrade10(SQLiteTransaction transaction)
        {
            const string SQL = @"alter TABLE [AliImage2] add [Sort] INTEGER;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates AliImage2 with ImageId as an INTEGER PRIMARY KEY. In SQLite that column is an
        /// alias for the rowid, so an id supplied on insert is kept and an omitted one is assigned.
        /// Every column except GroupId is NOT NULL.
        /// </summary>
        private void Upgrade9(SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("CREATE TABLE [AliImage2] (");
            sb.AppendLine("  [ImageId] INTEGER NOT NULL PRIMARY KEY, ");
            sb.AppendLine("  [DisplayName] VARCHAR(500) not null, ");
            sb.AppendLine("  [Url] VARCHAR(500) not null, ");
            sb.AppendLine("  [Height] INTEGER not null, ");
            sb.AppendLine("  [Width] INTEGER not null, ");
            sb.AppendLine("  [FileSize] INTEGER not null,");
            sb.AppendLine("  [ReferenceCount] INTEGER not null,");
            sb.AppendLine("  [GroupId] INTEGER);");
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs two separate commands in the same transaction: ImageURLs on ALI_PRODUCT first, then
        /// SkuImageURL on ALI_SKU_PROPERTY. If the second throws, the first has already run and
        /// stays part of the caller's open transaction.
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
            #region [ALI_PRODUCT]
            // VARCHAR(6000) is only a declared type; SQLite does not enforce the length.
            const string SQL = @"alter TABLE [ALI_PRODUCT] add [ImageURLs] VARCHAR(6000);";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
            #endregion

            #region 添加字段[ALI_SKU_PROPERTY]
            const string SQL2 = @"alter TABLE [ALI_SKU_PROPERTY] add [SkuImageURL] VARCHAR(1000);";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL2, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
            #endregion
        }

        /// <summary>
        /// Adds IpmSkuStock to ALI_PRODUCT, then sets it to 999 on every existing row. The update
        /// must follow the ALTER because the column does not exist before it. Products inserted
        /// later read NULL there unless the inserting code supplies a value.
        /// </summary>
        private void Upgrade7(SQLiteTransaction transaction)
        {
            #region [ALI_PRODUCT]
            const string SQL = @"alter TABLE [ALI_PRODUCT] add [IpmSkuStock] INTEGER;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

            const string SQLCMD = @"update [ALI_PRODUCT] set IpmSkuStock = 999;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQLCMD, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
            #endregion


        }

        /// <summary>
        /// Adds the same IpmSkuStock column to ALI_PRODUCT_SKU. Here the update is conditional:
        /// only rows whose SKU_STOCK is 1 get 999. For example, a SKU with SKU_STOCK 0 or NULL
        /// keeps IpmSkuStock NULL.
        /// </summary>
        private void Upgrade6(SQLiteTransaction transaction)
        {
            #region [ALI_PRODUCT_SKU]

            const string SQL = @"alter TABLE [ALI_PRODUCT_SKU] add [IpmSkuStock] INTEGER;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }


            const string SQLCMD = @"update [ALI_PRODUCT_SKU] set IpmSkuStock = 999 where SKU_STOCK=1;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQLCMD, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
            #endregion


        }

        /// <summary>
        /// Adds SizeChartId to ALI_PRODUCT. SQLite accepts the table name without brackets.
        /// </summary>
        private void Upgrade5(SQLiteTransaction transaction)
        {
            const string SQL = @"alter TABLE ALI_PRODUCT add [SizeChartId] INTEGER;";
            using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Replaces ALI_PRODUCT_PROPERTY with two tables, split on is_custom. Rows with is_custom =
        /// 0 go to AliProductProperty with their attribute name and value ids. Rows with is_custom
        /// = 1 go to AliProductCustomProperty with the attribute name text. In both, order_num
        /// becomes SerialNumber and attr_value_start becomes AttrValue.
        /// </summary>
        private void Upgrade4(SQLiteTransaction transaction)
        {
            System.Text.StringBuilder CMD = new System.Text.StringBuilder();
            CMD.AppendLine("create table AliProductProperty(");
            CMD.AppendLine("	ProductLocalId integer not null,");
            CMD.AppendLine("	SerialNumber integer not null,");
            CMD.AppendLine("	AttrNameId integer not null,");
            CMD.AppendLine("	AttrValueId integer,");
            CMD.AppendLine("	AttrValue varchar(100),");
            CMD.AppendLine("	constraint PK_AliProductProperty primary key (ProductLocalId,SerialNumber));");
            CMD.AppendLine("	");
            CMD.AppendLine("create table AliProductCustomProperty(");
            CMD.AppendLine("	ProductLocalId integer not null,");
            CMD.AppendLine("	SerialNumber integer not null,");
            CMD.AppendLine("	AttrName varchar(100) not null,");
            CMD.AppendLine("	AttrValue varchar(100) not null,");
            CMD.AppendLine("	constraint PK_AliProductCustomProperty primary key (ProductLocalId,SerialNumber));");
            // Rows whose is_custom is neither 0 nor 1, including NULL, match neither insert and
            // are discarded when the old table is dropped. Two rows for one product with the same
            // order_num on the same side break the (ProductLocalId, SerialNumber) key, and the
            // whole command throws.
            CMD.AppendLine("insert into AliProductProperty (ProductLocalId,SerialNumber,AttrNameId,AttrValueId,AttrValue) select pro_local_id,order_num,attr_name_id,attr_value_id,attr_value_start from ali_product_property where is_custom = 0;");
            // Custom rows need a non-null attr_name and attr_value_start, because both target
            // columns are NOT NULL. A NULL in either fails the insert.
            CMD.AppendLine("insert into AliProductCustomProperty (ProductLocalId,SerialNumber,AttrName,AttrValue) select pro_local_id,order_num,attr_name,attr_value_start from ali_product_property where is_custom = 1;");

            // The drop comes last so both inserts can read the old table first. The lower-case
            // names in the inserts refer to the same table, since SQLite identifiers are
            // case-insensitive.
            CMD.AppendLine("DROP TABLE ALI_PRODUCT_PROPERTY;");

            using (SQLiteCommand cmd = new SQLiteCommand(CMD.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds COSTPRICE, DECLARE_PRICE, TRADENAMECN and DECLARE_WEIGHT to ALI_PRODUCT_REFRENCE,
        /// each in its own try block whose catch discards every exception. A failure on one column,
        /// such as a duplicate-column error when the column is already present, does not stop the
        /// others. This step never throws back to Upgrade.
        /// </summary>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            try
            {
                // DECIMAL(9, 2) gives NUMERIC affinity; SQLite does not enforce the precision or
                // scale.
                const string SQL = @"alter TABLE ALI_PRODUCT_REFRENCE add COSTPRICE  DECIMAL(9, 2);";
                using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
            }
            try
            {
                const string SQL = @"alter TABLE ALI_PRODUCT_REFRENCE add DECLARE_PRICE DECIMAL(9, 2);";
                using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
            }
            try
            {
                const string SQL = @"alter TABLE ALI_PRODUCT_REFRENCE add TRADENAMECN varchar(100);";
                using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
            }
            try
            {
                const string SQL = @"alter TABLE ALI_PRODUCT_REFRENCE add DECLARE_WEIGHT FLOAT(7, 3);";
                using (SQLiteCommand cmd = new SQLiteCommand(SQL, transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds ALI_PRODUCT so that the old GROUP_ID column becomes the varchar GroupIds. The
        /// old table is renamed to ALI_PRODUCT_TMP, a new ALI_PRODUCT is created, every row is
        /// copied, and the temporary table is dropped. All statements run as one command in the
        /// caller's transaction.
        /// </summary>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder cmd = new StringBuilder();
            cmd.AppendLine("ALTER TABLE [ALI_PRODUCT] RENAME TO [ALI_PRODUCT_TMP];");
            cmd.AppendLine("CREATE TABLE [ALI_PRODUCT] (");
            cmd.AppendLine("[PRO_LOCAL_ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,");
            cmd.AppendLine("[PRODUCT_ID] INTEGER,");
            cmd.AppendLine("[DETAIL] TEXT,");
            cmd.AppendLine("[DELIVERY_TIME] INTEGER,");
            cmd.AppendLine("[CATEGORY_ID] INTEGER,");
            cmd.AppendLine("[SUBJECT] VARCHAR(128),");
            cmd.AppendLine("[KEYWORD] VARCHAR(50),");
            cmd.AppendLine("[MORE_KEYWORDS1] VARCHAR(50),");
            cmd.AppendLine("[MORE_KEYWORDS2] VARCHAR(50),");
            cmd.AppendLine("[GroupIds] varchar(500),");
            cmd.AppendLine("[PRODUCT_PRICE] DOUBLE,");
            cmd.AppendLine("[MAX_PRICE] DOUBLE,");
            cmd.AppendLine("[TEMPLATE_ID] INTEGER,");
            cmd.AppendLine("[IS_IMAGE_DY] BOOL,");
            cmd.AppendLine("[IMAGES] NVARCHAR(2000),");
            cmd.AppendLine("[IS_IMAGE_WATERMARK] BOOL,");
            cmd.AppendLine("[PRODUCT_UNIT] INTEGER,");
            cmd.AppendLine("[PACKAGE_TYPE] BOOL,");
            cmd.AppendLine("[LOT_NUM] INTEGER,");
            cmd.AppendLine("[PACKAGE_LENGTH] INT,");
            cmd.AppendLine("[PACKAGE_WIDTH] INT,");
            cmd.AppendLine("[PACKAGE_HEIGHT] INT,");
            cmd.AppendLine("[GROSS_WEIGHT] DOUBLE,");
            cmd.AppendLine("[IS_PACK_SELL] BOOL,");
            cmd.AppendLine("[BASE_UNIT] INT,");
            cmd.AppendLine("[ADD_UNIT] INT,");
            cmd.AppendLine("[ADD_WEIGHT] DOUBLE,");
            cmd.AppendLine("[WS_VALID_NUM] INT,");
            cmd.AppendLine("[BULK_ORDER] INT,");
            cmd.AppendLine("[BULK_DISCOUNT] INT,");
            cmd.AppendLine("[IS_BULK] BOOL,");
            cmd.AppendLine("[CREATE_DATE] DATETIME DEFAULT CURRENT_TIMESTAMP,");
            cmd.AppendLine("[UPDATE_DATE] DATETIME,");
            cmd.AppendLine("[SKU_CODE] NVARCHAR(20),");
            cmd.AppendLine("[ERROR_MESSAGE] TEXT,");
            cmd.AppendLine("[LOCAL_STATE] TINYINT,");
            cmd.AppendLine("[SOURCE] NVARCHAR(500),");
            cmd.AppendLine("[ONLINE_STATE] INT,");
            cmd.AppendLine("[NAME_OF_PART] VARCHAR(500),");
            cmd.AppendLine("[WS_OFFLINE_DATE] DATETIME,");
            cmd.AppendLine("[GMT_CREATE] DATETIME,");
            cmd.AppendLine("[OFFLINE_REASON] NVARCHAR(50),");
            cmd.AppendLine("[IS_TAOBAO] BOOL DEFAULT false,");
            cmd.AppendLine("[MIN_PRICE] DOUBLE,");
            cmd.AppendLine("[REMARK] NVARCHAR(1000),");
            cmd.AppendLine("[OLD_IMAGE_DY] BOOL DEFAULT false,");
            cmd.AppendLine("[PROMISETEMPLATEID] INTEGER);");

            cmd.AppendLine("INSERT INTO [ALI_PRODUCT] (");
            // The insert list and the select list pair up by position, so GROUP_ID in the select
            // fills GroupIds here. The two lists must stay the same length and order.
            cmd.AppendLine("    [PRO_LOCAL_ID], [PRODUCT_ID], [DETAIL], [DELIVERY_TIME], [CATEGORY_ID], [SUBJECT], [KEYWORD], [MORE_KEYWORDS1], [MORE_KEYWORDS2], [GroupIds], [PRODUCT_PRICE], [MAX_PRICE], [TEMPLATE_ID], [IS_IMAGE_DY], [IMAGES], [IS_IMAGE_WATERMARK], [PRODUCT_UNIT], [PACKAGE_TYPE], [LOT_NUM], [PACKAGE_LENGTH], [PACKAGE_WIDTH], [PACKAGE_HEIGHT], [GROSS_WEIGHT], [IS_PACK_SELL], [BASE_UNIT], [ADD_UNIT], [ADD_WEIGHT], [WS_VALID_NUM], [BULK_ORDER], [BULK_DISCOUNT], [IS_BULK], [CREATE_DATE], [UPDATE_DATE], [SKU_CODE], [ERROR_MESSAGE], [LOCAL_STATE], [SOURCE], [ONLINE_STATE], [NAME_OF_PART], [WS_OFFLINE_DATE], [GMT_CREATE], [OFFLINE_REASON], [IS_TAOBAO], [MIN_PRICE], [REMARK], [OLD_IMAGE_DY], [PROMISETEMPLATEID]");
            cmd.AppendLine(")");

            cmd.AppendLine("SELECT ");
            cmd.AppendLine("    [PRO_LOCAL_ID], [PRODUCT_ID], [DETAIL], [DELIVERY_TIME], [CATEGORY_ID], [SUBJECT], [KEYWORD], [MORE_KEYWORDS1], [MORE_KEYWORDS2], [GROUP_ID], [PRODUCT_PRICE], [MAX_PRICE], [TEMPLATE_ID], [IS_IMAGE_DY], [IMAGES], [IS_IMAGE_WATERMARK], [PRODUCT_UNIT], [PACKAGE_TYPE], [LOT_NUM], [PACKAGE_LENGTH], [PACKAGE_WIDTH], [PACKAGE_HEIGHT], [GROSS_WEIGHT], [IS_PACK_SELL], [BASE_UNIT], [ADD_UNIT], [ADD_WEIGHT], [WS_VALID_NUM], [BULK_ORDER], [BULK_DISCOUNT], [IS_BULK], [CREATE_DATE], [UPDATE_DATE], [SKU_CODE], [ERROR_MESSAGE], [LOCAL_STATE], [SOURCE], [ONLINE_STATE], [NAME_OF_PART], [WS_OFFLINE_DATE], [GMT_CREATE], [OFFLINE_REASON], [IS_TAOBAO], [MIN_PRICE], [REMARK], [OLD_IMAGE_DY], [PROMISETEMPLATEID]");
            cmd.AppendLine("    FROM [ALI_PRODUCT_TMP];");

            // GroupIds has TEXT affinity, so an integer GROUP_ID is stored as text. A row copied
            // with GROUP_ID 0 gets '0', which this update turns into NULL, while GROUP_ID 12 stays
            // '12'.
            cmd.AppendLine("update [ALI_PRODUCT] set GroupIds = null where GroupIds='0';");

            // ALI_PRODUCT_TMP is dropped last, so the source rows stay available until the copy
            // and the clean-up have run.
            cmd.AppendLine("DROP TABLE [ALI_PRODUCT_TMP];");
            using (SQLiteCommand c = new SQLiteCommand(cmd.ToString(), transaction.Connection, transaction))
            {
                c.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates AliProductGroup and drops ALI_PRODUCT_GROUP without copying any rows from it, so
        /// existing groups are not carried into the new table. GroupId is an INTEGER PRIMARY KEY
        /// and so an alias for the rowid. The DROP TABLE has no IF EXISTS, so the command throws
        /// when ALI_PRODUCT_GROUP is absent, after the CREATE has already run inside the
        /// transaction.
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder cmd = new StringBuilder();
            cmd.AppendLine("CREATE TABLE AliProductGroup(");
            cmd.AppendLine("	GroupId INTEGER PRIMARY KEY,");
            cmd.AppendLine("	GroupName VARCHAR(255) NOT NULL,");
            cmd.AppendLine("	ParentGroupId INTEGER NOT NULL,");
            cmd.AppendLine("	Sort INTEGER NOT NULL);");
            cmd.AppendLine("DROP TABLE ALI_PRODUCT_GROUP;");
            using (SQLiteCommand c = new SQLiteCommand(cmd.ToString(), transaction.Connection, transaction))
            {
                c.ExecuteNonQuery();
            }
        }
    }
}
