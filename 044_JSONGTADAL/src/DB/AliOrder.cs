/*
 * Keeps the SQLite schema of the Ali order database up to date by applying one numbered schema
 * step per call. A static factory builds the only kind of instance, handing the base class a
 * version number, a script name, a shop type and the SQLite database type. Upgrade receives an
 * open transaction and a version. It first lets the base class handle that version, then sends
 * control to the private step method with the same number. Each step builds DDL or copy statements
 * as text and runs them through a SQLiteCommand bound to that transaction. Many steps alter tables
 * that earlier steps create, so the steps have to be applied in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JSON.GTA.Entity;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.API.Contract;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// Instances come only from CreateInstanceForOrder, because the constructor is private. Every
    /// schema change in the class takes the caller's SQLiteTransaction and runs its commands inside
    /// it, so the caller decides whether the work is committed.
    /// </summary>
    internal class AliOrder : ShopDBMaintain
    {
        /// <summary>
        /// 创建阿里巴巴订单数据库实例
        /// </summary>
        /// <returns></returns>
        public static AliOrder CreateInstanceForOrder()
        {
            // The database type is always Sqlite here. Every step below builds SQLiteCommand
            // objects and uses SQLite type names and syntax, so the steps depend on this choice.
            return new AliOrder(DatabaseType.Sqlite);
        }

        /// <summary>
        /// The 71 passed to the base constructor equals the highest version the switch in Upgrade
        /// dispatches. The script name, ShopType.Ali and the database type are passed on unchanged,
        /// and ShopDBMaintain decides what they mean.
        /// </summary>
        private AliOrder(DatabaseType databaseType)
            : base(71, "AliOrder.Sql", ShopType.Ali, databaseType)
        {
        }

        /// <summary>
        /// Applies exactly the one version it is given and never runs lower-numbered steps itself.
        /// Moving a database from version 10 to version 12 therefore takes two calls, first with 11
        /// and then with 12, both made by whoever calls this override.
        /// </summary>
        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // The base class handles this version first, inside the same transaction, so any
            // change it makes is already visible to the step method called below.
            base.Upgrade(transaction, version);
            // There are cases for 1 through 49 and for 55 through 71, and each calls the method
            // with the matching number. Versions 50 to 54, zero, negative numbers and anything
            // above 71 match no case. For those values only the base call above does anything, and
            // no exception is raised here.
            switch (version)
            {
                // Order matters across cases. For example, case 6 creates AliOnlineDelivery2 and
                // copies rows into it, and cases 7, 13, 20, 21, 24, 44 and 71 all alter that
                // table. Those later versions fail if version 6 has not been applied first.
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
                case 11:
                    this.Upgrade11(transaction);
                    break;
                case 12:
                    this.Upgrade12(transaction);
                    break;
                case 13:
                    this.Upgrade13(transaction);
                    break;
                case 14:
                    this.Upgrade14(transaction);
                    break;
                case 15:
                    this.Upgrade15(transaction);
                    break;
                case 16:
                    this.Upgrade16(transaction);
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
                case 20:
                    this.Upgrade20(transaction);
                    break;
                case 21:
                    this.Upgrade21(transaction);
                    break;
                case 22:
                    this.Upgrade22(transaction);
                    break;
                case 23:
                    this.Upgrade23(transaction);
                    break;
                case 24:
                    this.Upgrade24(transaction);
                    break;
                case 25:
                    this.Upgrade25(transaction);
                    break;
                case 26:
                    this.Upgrade26(transaction);
                    break;
                case 27:
                    this.Upgrade27(transaction);
                    break;
                case 28:
                    this.Upgrade28(transaction);
                    break;
                case 29:
                    this.Upgrade29(transaction);
                    break;
                case 30:
                    this.Upgrade30(transaction);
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
                // The numbering resumes at 55 after 49. A database passing through versions 50 to
                // 54 gets no table changes from this class at those versions.
                case 55:
                    this.Upgrade55(transaction);
                    break;
                case 56:
                    this.Upgrade56(transaction);
                    break;
                case 57:
                    this.Upgrade57(transaction);
                    break;
                case 58:
                    this.Upgrade58(transaction);
                    break;
                case 59:
                    this.Upgrade59(transaction);
                    break;
                case 60:
                    this.Upgrade60(transaction);
                    break;
                case 61:
                    this.Upgrade61(transaction);
                    break;
                case 62:
                    this.Upgrade62(transaction);
                    break;
                case 63:
                    this.Upgrade63(transaction);
                    break;
                case 64:
                    this.Upgrade64(transaction);
                    break;
                case 65:
                    this.Upgrade65(transaction);
                    break;
                case 66:
                    this.Upgrade66(transaction);
                    break;
                case 67:
                    this.Upgrade67(transaction);
                    break;
                case 68:
                    this.Upgrade68(transaction);
                    break;
                case 69:
                    this.Upgrade69(transaction);
                    break;
                case 70:
                    this.Upgrade70(transaction);
                    break;

                // Version 71 is the last step handled, and it matches the number given to the base
                // constructor.
                case 71:
                    this.Upgrade71(transaction);
                    break;
            }
        }

        /// <summary>
        /// Adds PickupType to AliOnlineDelivery2, the table created in Upgrade6. No default is
        /// declared, so rows already present read NULL in the new column until something writes it.
        /// </summary>
        private void Upgrade71(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // The declared type contains INT, so SQLite gives the column INTEGER affinity.
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [PickupType] integer;");

            // The command gets both the transaction's connection and the transaction itself, which
            // makes the ALTER part of the caller's transaction. If the ALTER fails, for example
            // with a duplicate column name error because PickupType already exists, the exception
            // leaves this method unhandled.
            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds NewOrderOnlineStatus to ALI_ORDER_INFO as an INTEGER column. Like every ADD COLUMN
        /// in this class, it declares no default, so existing orders hold NULL in it.
        /// </summary>
        private void Upgrade70(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [NewOrderOnlineStatus] INTEGER;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Adds EuVat to ALI_ORDER_INFO. A decimal type name gets NUMERIC affinity in SQLite, and
        /// the (9,2) precision and scale are not enforced. A value with more digits or decimals is
        /// stored as given.
        /// </summary>
        private void Upgrade69(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [EuVat] decimal(9,2);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Oaid gets TEXT affinity because its type name contains CHAR. The 500 in varchar(500) is
        /// not enforced by SQLite, so longer strings are still stored whole.
        /// </summary>
        private void Upgrade68(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [Oaid] varchar(500);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds OldProductId to ALI_ORDER_PRODUCT with INTEGER affinity. Existing product rows read
        /// NULL until written.
        /// </summary>
        private void Upgrade67(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [OldProductId] integer;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This step alters ALI_PACKET_PRODUCT, which none of the steps in this class create, so
        /// that table has to exist before version 66 runs. The boolean type name gets NUMERIC
        /// affinity in SQLite.
        /// </summary>
        private void Upgrade66(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_PACKET_PRODUCT] add column [IsSubmitSuccess] boolean;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds five columns to ALI_ORDER_Archive, the table created in Upgrade28. All five ALTER
        /// statements go into one command text and run in order when ExecuteNonQuery is called. If
        /// the third statement fails, the first two have already run inside the transaction, and
        /// the exception is left for the caller to handle.
        /// </summary>
        private void Upgrade65(SQLiteTransaction transaction)
        {

            var sb = new StringBuilder();

            // DOUBLE gives REAL affinity, DATETIME gives NUMERIC, and VARCHAR gives TEXT. The
            // declared lengths are not enforced.
            sb.AppendLine("alter table [ALI_ORDER_Archive] add column [PayAmount] DOUBLE;");
            sb.AppendLine("alter table [ALI_ORDER_Archive] add column [CurrencyCode] varchar(50);");
            sb.AppendLine("alter table [ALI_ORDER_Archive] add column [OrderBeginDate] DATETIME;");
            sb.AppendLine("alter table [ALI_ORDER_Archive] add column [OrderPayTime] DATETIME;");
            sb.AppendLine("alter table [ALI_ORDER_Archive] add column [TrackingNumber] VARCHAR(100);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Adds OrderSortId to ALI_ORDER_PRODUCT as an INTEGER column. The value stays NULL for
        /// existing product rows.
        /// </summary>
        private void Upgrade64(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [OrderSortId] integer;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Adds NoTaxAmount next to the TaxAmount column added by Upgrade62. Both are decimal(9,2),
        /// so both have NUMERIC affinity and neither limit is enforced.
        /// </summary>
        private void Upgrade63(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [NoTaxAmount] decimal(9,2);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds TaxAmount to ALI_ORDER_INFO. Upgrade63 adds its companion NoTaxAmount with the same
        /// type one version later.
        /// </summary>
        private void Upgrade62(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [TaxAmount] decimal(9,2);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ActualCarrier to ALI_ORDER_PACKET with the same varchar(256) declaration as
        /// LogisticsCarrier from Upgrade55. Both are TEXT columns with no enforced length.
        /// </summary>
        private void Upgrade61(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [ActualCarrier] varchar(256);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds Symbol to ALI_ORDER_INFO as a TEXT column. The declared length of 10 does not stop
        /// longer values from being stored.
        /// </summary>
        private void Upgrade60(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [Symbol] varchar(10);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// tinyint contains INT, so AlreadyTaxed gets INTEGER affinity in SQLite. The tiny size is
        /// not enforced, and any integer fits.
        /// </summary>
        private void Upgrade59(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [AlreadyTaxed] tinyint;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ContainsSpecialGoods to ALI_ORDER_PACKET. Upgrade56 adds a column with the same
        /// name to ALI_ORDER_PRODUCT, which is allowed because the two tables are separate.
        /// </summary>
        private void Upgrade58(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [ContainsSpecialGoods] bool;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A datetime column has NUMERIC affinity in SQLite. The stored form of the dates depends
        /// on the code that writes them, not on this declaration.
        /// </summary>
        private void Upgrade57(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [TrackingExpirationTime] datetime;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ContainsSpecialGoods to ALI_ORDER_PRODUCT. Two versions later, Upgrade58 adds the
        /// same name to ALI_ORDER_PACKET.
        /// </summary>
        private void Upgrade56(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [ContainsSpecialGoods] bool;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds LogisticsCarrier to ALI_ORDER_PACKET. This is the first step after 49, and no
        /// versions between 50 and 54 have a step.
        /// </summary>
        private void Upgrade55(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [LogisticsCarrier] varchar(256);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds IsInsure and InsuranceValue to ALI_ORDER_PACKET in one command. If InsuranceValue
        /// cannot be added, IsInsure has already been added within the transaction.
        /// </summary>
        private void Upgrade49(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsInsure] bool;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [InsuranceValue] DOUBLE;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds four bool flags to ALI_ORDER_PRODUCT. The packet table already got IsBreakable in
        /// Upgrade27, and this step adds the same name to the product table. Each bool column has
        /// NUMERIC affinity and reads NULL for existing rows.
        /// </summary>
        private void Upgrade48(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [IsBattery] bool;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [IsLiquid] bool;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [IsPureBattery] bool;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [IsBreakable] bool;");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// AfflicateFeeRate is declared VARCHAR(150), so it gets TEXT affinity and stores whatever
        /// string form the writer supplies.
        /// </summary>
        private void Upgrade47(SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [AfflicateFeeRate] VARCHAR(150);");

            using (var cmd = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级46
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade46(System.Data.SQLite.SQLiteTransaction transaction)
        {
            // This step and the ones below it spell out System.Data.SQLite in full. These are the
            // same types the using directive imports, so the behaviour matches the shorter steps
            // above.
            var sb = new StringBuilder();

            // Adds IsReceipt to ALI_ORDER_PACKET with NUMERIC affinity from the boolean type name.
            // Existing packets read NULL.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsReceipt] boolean;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级45
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade45(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds OldTrackingNumber to ALI_ORDER_PACKET as a TEXT column. The declared length of
            // 100 is not enforced.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [OldTrackingNumber] VARCHAR(100);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级44
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade44(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds FreightCurrency to both ALI_ORDER_PACKET and AliOnlineDelivery2 in one command.
            // The second table comes from Upgrade6. If the second statement fails, the first one
            // has already run in the transaction.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [FreightCurrency] VARCHAR(20);");
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [FreightCurrency] VARCHAR(20);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级43
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade43(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // The double space between "column" and [TAGS] is ignored by the SQL parser, so this
            // is a plain ADD COLUMN of a TEXT column.
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column  [TAGS] VARCHAR(50);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级42
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade42(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds DutyCpf to ALI_ORDER_INFO with TEXT affinity. It reads NULL for existing
            // orders.
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [DutyCpf] VARCHAR(100);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级41
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade41(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Creates AliOperatingRecord without "if not exists", so this step raises an error if
            // the table is already there. AUTOINCREMENT on ID makes SQLite hand out ids that are
            // never reused, even after rows are deleted. OrderID is a plain integer with no
            // declared reference to another table.
            sb.AppendLine("create table AliOperatingRecord (");
            sb.AppendLine("[ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine("[OrderID]  integer,");
            sb.AppendLine("[OperatingDatetime] datetime,");
            sb.AppendLine("[OperatingFunction] integer,");
            sb.AppendLine("[OperationDetails] text");
            sb.AppendLine(");");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级40
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade40(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Creates AliSubmitRecord with an AUTOINCREMENT key. The statement has no "if not
            // exists", so running version 40 twice fails at this point. PackageID, OrderID and
            // WarehouseOrderId are plain integers with no declared links, and DataJson holds text
            // of any length.
            sb.AppendLine("create table AliSubmitRecord(");
            sb.AppendLine("[ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine("[PackageID] INTEGER,");
            sb.AppendLine("[OrderID] INTEGER,");
            sb.AppendLine("[WarehouseOrderId] INTEGER,");
            sb.AppendLine("[TrackingNumber] varchar(50),");
            sb.AppendLine("[CreateDatetime] datetime,");
            sb.AppendLine("[DataJson] text");
            sb.AppendLine(");");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级39
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade39(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds SendGoodsOperator to ALI_ORDER_PACKET as INTEGER. Upgrade33 added a tinyint
            // column with the same name to ALI_ORDER_PRODUCT, and both columns have INTEGER
            // affinity.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [SendGoodsOperator] INTEGER;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级38
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade38(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds IsCod to ALI_ORDER_INFO. The boolean type name gives NUMERIC affinity, and
            // existing orders read NULL.
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [IsCod] boolean;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级37
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade37(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // PackageId is declared INTEGER PRIMARY KEY, so it aliases the rowid and the table
            // holds at most one row per package. A plain INSERT with an existing PackageId fails
            // on the key.
            sb.AppendLine("create table AliPackageTrackRecord(");
            sb.AppendLine("[PackageId] INTEGER not null PRIMARY KEY,");
            sb.AppendLine("[PackageCode] varchar(100),");
            sb.AppendLine("[TrackingNumber] varchar(100),");
            sb.AppendLine("[LogisticsService] varchar(100),");
            sb.AppendLine("[SendType] vatchar(20),");
            sb.AppendLine("[UpdateTime] datetime");
            sb.AppendLine(");");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级36
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade36(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // The table has one column, which is its primary key, so it can hold each OrderId at
            // most once. A second insert of the same id raises a constraint error.
            sb.AppendLine("create table AliOrderDeleteRecord(");
            sb.AppendLine("[OrderId] integet not null primary key");
            sb.AppendLine(");");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级35
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade35(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds GmtModified and Mome to ALI_ORDER_INFO. nvarchar contains CHAR, so Mome has
            // TEXT affinity, and the 2000 length is not enforced.
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [GmtModified] datetime;");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [Mome] nvarchar(2000);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级34
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade34(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Alters AliBuyerGroup, which Upgrade3 creates, so version 3 must already be applied.
            // Existing groups read NULL for IsAutoGroup.
            sb.AppendLine("alter table [AliBuyerGroup] add column [IsAutoGroup] boolean;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级33
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade33(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds SendGoodsOperator to ALI_ORDER_PRODUCT as tinyint, which SQLite treats with
            // INTEGER affinity.
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [SendGoodsOperator] tinyint;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级32
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade32(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds DeclareJson to ALI_ORDER_PRODUCT as a text column. SQLite places no length
            // limit on it here.
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [DeclareJson] text;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级31
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade31(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // LogisticsJson is declared VARCHAR(1000), but SQLite does not enforce the length, so
            // longer JSON strings are stored intact.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [LogisticsJson] VARCHAR(1000);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级30
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade30(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds LOGISTICS_ONLINEDELIVERYTIME to ALI_ORDER_PACKET. The datetime type name gives
            // NUMERIC affinity.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [LOGISTICS_ONLINEDELIVERYTIME] DATETIME;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级29
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade29(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds BlackListCount to ALI_BUYER_PERSONINFO. It reads NULL, not zero, for buyers
            // that existed before this step.
            sb.AppendLine("alter table [ALI_BUYER_PERSONINFO] add column [BlackListCount] integer;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级28
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade28(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // This is the only CREATE in the class guarded by "if not exists". If an
            // ALI_ORDER_Archive table is already present, the step does nothing and leaves that
            // table's columns unchanged. Upgrade65 later adds five more columns to it either way.
            sb.AppendLine("create table if not exists [ALI_ORDER_Archive](");
            sb.AppendLine("[MERGEFLAG] boolean,[OWNID] INTEGER, ");
            // A column declared integer PRIMARY KEY aliases the rowid, so each OrderId appears at
            // most once in the archive.
            sb.AppendLine("[OrderId] integer NOT NULL PRIMARY KEY,");
            sb.AppendLine("[CountryCode] varchar(50),");
            // CreateTime is NOT NULL, so every insert into the archive must supply it. The other
            // columns accept NULL.
            sb.AppendLine("[BuyerPersonName] varchar(200),[CreateTime] datetime not null);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级27
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade27(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds IsBreakable to ALI_ORDER_PACKET. Upgrade48 later adds a column with the same
            // name to ALI_ORDER_PRODUCT.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsBreakable] boolean;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级26
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade26(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds CountryCodes to AliBuyerGroup, the table from Upgrade3, as one TEXT column. How
            // several codes are packed into it is decided by the code that writes it.
            sb.AppendLine("alter table [AliBuyerGroup] add column [CountryCodes] VARCHAR(500);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// 升级25
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade25(System.Data.SQLite.SQLiteTransaction transaction)
        {

            var sb = new StringBuilder();

            // Adds DeclaredWeight and DeclaredValue to ALI_ORDER_PRODUCT. Both are decimal(9,2),
            // with NUMERIC affinity and no enforced precision.
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [DeclaredWeight] decimal(9,2);");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [DeclaredValue] decimal(9,2);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级24
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade24(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // This is the largest step, with 27 ALTER statements across four tables in one
            // command. They run in order, so if, say, the fifteenth fails, the first fourteen have
            // already run inside the transaction and the exception propagates. The
            // AliOnlineDelivery2 part needs the table from Upgrade6.
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [IsPickup] BOOLEAN;");
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [IsRefund] tinyint;");
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [SendAddressId] INTEGER;");
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [PickAddressId] INTEGER;");
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [RefundAddressId] INTEGER;");
            // These two columns go on ALI_ORDER_INFO. ALI_ORDER_PACKET gets its own
            // EstimateFreight column a few statements further down.
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [EstimateFreight] decimal(9,2);");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [CurrencyCode] VARCHAR(50);");

            // Seven product-level columns cover category, package size, declaration names and unit
            // cost. Every INTEGER here has INTEGER affinity, and every VARCHAR has TEXT affinity
            // with no enforced length.
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [CategoryId] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [PackageWidth] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [PackageLength] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [PackageHeight] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [ENDeclareName] VARCHAR(50);");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [CHDeclareName] VARCHAR(50);");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [UnitCost] decimal(9,2);");

            // IsRefund is tinyint on AliOnlineDelivery2 and INTEGER on ALI_ORDER_PACKET. Both have
            // INTEGER affinity in SQLite.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [PreferredChannel] VARCHAR(255);");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [EstimateFreight] decimal(9,2);");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [DomesticTrackingNo] VARCHAR(50);");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [DomesticLogisticsCompanyId] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [DomesticLogisticsCompany] VARCHAR(50);");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsRefund] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsPickup] Boolean;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsContainsBattery] Boolean;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsAneroidMarkup] Boolean;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [IsOnlyBattery] Boolean;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [SenderAddress] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [PickUpAddress] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [RefundAddress] INTEGER;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }


        }

        /// <summary>
        /// 升级23
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade23(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds UnitWeight to ALI_ORDER_PRODUCT with NUMERIC affinity. Existing rows read NULL.
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [UnitWeight] decimal(9,2);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级22
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade22(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds DRPError to ALI_ORDER_PACKET as TEXT. The declared 500 characters are not a
            // limit SQLite enforces.
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [DRPError] VARCHAR(500);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级21
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade21(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // SQLite accepts ADD without the COLUMN keyword, and the leading space is ignored. BIT
            // gives the column NUMERIC affinity.
            sb.AppendLine(" ALTER TABLE [AliOnlineDelivery2] ADD [HasAneroidMarkup] BIT;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// 升级20
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade20(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // "table[" parses even with no space, because a bracketed name is a separate token.
            // TradeOrderId is bigint, which has INTEGER affinity and holds 64-bit values. All five
            // columns go onto AliOnlineDelivery2 in one command.
            sb.AppendLine("alter table[AliOnlineDelivery2] add column [LogisticsFee] double;");
            sb.AppendLine("alter table[AliOnlineDelivery2] add column [TradeOrderId] bigint;");
            sb.AppendLine("alter table[AliOnlineDelivery2] add column [PrintPresorting] BOOLEAN;");
            sb.AppendLine("alter table[AliOnlineDelivery2] add column [PresortingCode] VARCHAR(100);");
            sb.AppendLine("alter table[AliOnlineDelivery2] add column [ZoningCode] varchar(20);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds BuyerPayAmount to ALI_ORDER_INFO. decimal(18,2) gives NUMERIC affinity, and the
        /// precision is not enforced.
        /// </summary>
        private void Upgrade19(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [BuyerPayAmount] decimal(18,2);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds five count and amount columns to ALI_ORDER_INFO in one command. The counts are
        /// INTEGER, and the amounts are NUMERIC through their decimal type names.
        /// </summary>
        private void Upgrade18(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [IssueCount] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [IssueAmount] decimal(18,2);");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [PayCount] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [TotalCount] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [TotalAmount] decimal(18,2);");


            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds LogisticsCompany, LogisticsChannel and LogisticsClientAccountId to
        /// ALI_ORDER_PACKET. The company and account columns are integers, while the channel is
        /// TEXT despite its declared length of 178.
        /// </summary>
        private void Upgrade17(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [LogisticsCompany] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [LogisticsChannel] varchar(178);");
            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [LogisticsClientAccountId] INTEGER;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds DeliveryCount to ALI_ORDER_PACKET. Existing packets read NULL rather than zero.
        /// </summary>
        private void Upgrade16(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [DeliveryCount] INTEGER;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds three receipt and trade-end columns to ALI_ORDER_INFO and one GmtReceived column to
        /// ALI_ORDER_PACKET, all in one command.
        /// </summary>
        private void Upgrade15(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [OrderGmtReceived] datetime;");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [OrderReceivedStatus] varchar(300);");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [GmtTradeEnd] datetime;");

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [GmtReceived] datetime;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds AccountLevel to ALI_BUYER_PERSONINFO as a TEXT column.
        /// </summary>
        private void Upgrade14(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_BUYER_PERSONINFO] add column [AccountLevel] varchar(63);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds ChannelCode and LPNumber to AliOnlineDelivery2, so the table from Upgrade6 must
        /// already exist.
        /// </summary>
        private void Upgrade13(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [AliOnlineDelivery2] add column [ChannelCode] varchar(63);");
            sb.AppendLine("alter table [AliOnlineDelivery2] add column [LPNumber] varchar(63);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// SellerOperator goes on both ALI_ORDER_INFO, declared 253, and ALI_ORDER_PRODUCT,
        /// declared 63. The same name is allowed because the tables are separate, and neither
        /// length is enforced.
        /// </summary>
        private void Upgrade12(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [SellerOperatorId] varchar(253);");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [SellerOperator] varchar(253);");

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [ChildId] INTEGER;");
            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [SellerOperator] varchar(63);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds DeclareValue to ALI_ORDER_PACKET. DOUBLE gives REAL affinity.
        /// </summary>
        private void Upgrade11(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PACKET] add column [DeclareValue] DOUBLE;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds IsException to ALI_ORDER_INFO. The boolean type name gives NUMERIC affinity.
        /// </summary>
        private void Upgrade10(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [IsException] boolean;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds IssueStatus to ALI_ORDER_INFO. tinyint gives INTEGER affinity.
        /// </summary>
        private void Upgrade9(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [IssueStatus] tinyint;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds IsCustomOrderPro to ALI_ORDER_PRODUCT. Existing rows read NULL.
        /// </summary>
        private void Upgrade8(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine("alter table [ALI_ORDER_PRODUCT] add column [IsCustomOrderPro] BOOLEAN;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The single statement is passed straight to the command without a StringBuilder. It is
        /// still bound to the same connection and transaction, and it alters AliOnlineDelivery2
        /// from Upgrade6.
        /// </summary>
        private void Upgrade7(System.Data.SQLite.SQLiteTransaction transaction)
        {
            using (var cmd = new System.Data.SQLite.SQLiteCommand("alter table [AliOnlineDelivery2] add column [DeclareDetails] TEXT;", transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates AliOnlineDelivery2 keyed by PackerId, then copies every row of AliOnlineDelivery
        /// from Upgrade5 into it. The old table is only read here, and its structure and rows stay
        /// as they were.
        /// </summary>
        private void Upgrade6(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine(@"CREATE TABLE [AliOnlineDelivery2] (");
            // Declaring PackerId INTEGER PRIMARY KEY makes it the rowid alias, so the new table
            // holds one row per packer. In AliOnlineDelivery, Id is the key and the same PackerId
            // can appear on many rows.
            sb.AppendLine(@"  [PackerId] INTEGER NOT NULL PRIMARY KEY,");
            // WarehouseOrderId has no source column in the old table. The copy below fills it with
            // 0 for every migrated row.
            sb.AppendLine(@"  [WarehouseOrderId] INTEGER,");
            sb.AppendLine(@"  [Seller] VARCHAR(50),");
            sb.AppendLine(@"  [SellerPhone] VARCHAR(100),");
            sb.AppendLine(@"  [IntlTrackingNumber] VARCHAR(50),");
            sb.AppendLine(@"  [IntlShippingWayId] VARCHAR(100),");
            sb.AppendLine(@"  [IntlShippingWayName] VARCHAR(100),");
            sb.AppendLine(@"  [IntlWarehouse] VARCHAR(200),");
            sb.AppendLine(@"  [InlandTrackingNumber] VARCHAR(50),");
            sb.AppendLine(@"  [InlandShippingWay] VARCHAR(100),");
            sb.AppendLine(@"  [HasBattery] BIT NOT NULL,");
            sb.AppendLine(@"  [CreateTime] DATETIME NOT NULL);");

            // The table has to exist before the copy below, because the REPLACE statements write
            // into it.
            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }

            // Reads every old row ordered by Id, and this order decides which row survives for a
            // repeated PackerId. For example, if Id 1 and Id 2 both carry PackerId 7, Id 1 is
            // written first, then replaced by Id 2, so only Id 2's values remain.
            using (var dataAdapter = new System.Data.SQLite.SQLiteDataAdapter(@"SELECT [PackerId],[Seller],[SellerPhone],[IntlTrackingNumber],[IntlShippingWayId],[IntlShippingWayName],[IntlWarehouse],[InlandTrackingNumber],[InlandShippingWay],[HasBattery],[CreateTime] FROM [AliOnlineDelivery] order by Id", transaction.Connection))
            {
                var sb1 = new StringBuilder();

                // REPLACE INTO deletes any row with the same PackerId before inserting, so a
                // repeated PackerId overwrites the earlier row instead of raising a key error.
                sb1.AppendLine(@"REPLACE INTO [AliOnlineDelivery2] (");
                sb1.AppendLine(@"    [PackerId], [Seller], [SellerPhone], [WarehouseOrderId], [IntlTrackingNumber], [IntlShippingWayId], [IntlShippingWayName], [IntlWarehouse], [InlandTrackingNumber], [InlandShippingWay], [HasBattery], [CreateTime]");
                sb1.AppendLine(@") Values ");
                sb1.AppendLine(@"   (@PackerId , @Seller , @SellerPhone , @WarehouseOrderId , @IntlTrackingNumber , @IntlShippingWayId , @IntlShippingWayName , @IntlWarehouse , @InlandTrackingNumber , @InlandShippingWay , @HasBattery , @CreateTime);");

                using (var dataTable = new DataTable())
                {
                    // Fill loads the whole old table into memory before any row is written. If the
                    // old table is empty, the loop below does not run and AliOnlineDelivery2 stays
                    // empty.
                    dataAdapter.Fill(dataTable);

                    foreach (DataRow row in dataTable.Rows)
                    {
                        // One parameter per target column. Each value comes from the row, and a
                        // DBNull is passed on as NULL, except WarehouseOrderId, which is always 0.
                        // HasBattery and CreateTime are NOT NULL in both tables, so the values
                        // read for them satisfy the new table's constraints.
                        var paramters = new System.Data.SQLite.SQLiteParameter[]
                        {
                            new SQLiteParameter("@PackerId",DbType.Int64){ Value = row["PackerId"]},
                            new SQLiteParameter("@Seller",DbType.String,50){Value= row["Seller"]},
                            new SQLiteParameter("@SellerPhone",DbType.String,100){Value= row["SellerPhone"]},
                            new SQLiteParameter("@WarehouseOrderId",DbType.Int64){Value = 0},
                            new SQLiteParameter("@IntlTrackingNumber",DbType.String,50){Value= row["IntlTrackingNumber"]},
                            new SQLiteParameter("@IntlShippingWayId",DbType.String,100){Value= row["IntlShippingWayId"]},
                            new SQLiteParameter("@IntlShippingWayName",DbType.String,100){Value= row["IntlShippingWayName"]},
                            new SQLiteParameter("@IntlWarehouse",DbType.String,200){Value= row["IntlWarehouse"]},
                            new SQLiteParameter("@InlandTrackingNumber",DbType.String,50){Value= row["InlandTrackingNumber"]},
                            new SQLiteParameter("@InlandShippingWay",DbType.String,100){Value= row["InlandShippingWay"]},
                            new SQLiteParameter("@HasBattery",DbType.Boolean){Value = row["HasBattery"]},
                            new SQLiteParameter("@CreateTime",DbType.DateTime){Value = row["CreateTime"]}
                        };

                        // A new command is built for each row, with the same statement text and
                        // the caller's transaction. Each command is disposed after its single
                        // execution.
                        using (var cmd1 = new System.Data.SQLite.SQLiteCommand(sb1.ToString(), transaction.Connection, transaction))
                        {
                            cmd1.Parameters.AddRange(paramters);
                            cmd1.ExecuteNonQuery();
                        }
                    }

                }
            }

        }

        /// <summary>
        /// 升级5
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade5(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // AliOnlineDelivery uses an AUTOINCREMENT Id as its key. PackerId is NOT NULL but not
            // unique, so one packer can have several rows, and Upgrade6 later collapses these to
            // one.
            sb.AppendLine(@"CREATE TABLE [AliOnlineDelivery] (");
            sb.AppendLine(@"  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine(@"  [PackerId] INTEGER NOT NULL,");
            sb.AppendLine(@"  [Seller] VARCHAR(50),");
            sb.AppendLine(@"  [SellerPhone] VARCHAR(100),");
            sb.AppendLine(@"  [IntlTrackingNumber] VARCHAR(50),");
            sb.AppendLine(@"  [IntlShippingWayId] VARCHAR(100),");
            sb.AppendLine(@"  [IntlShippingWayName] VARCHAR(100),");
            sb.AppendLine(@"  [IntlWarehouse] VARCHAR(200),");
            sb.AppendLine(@"  [InlandTrackingNumber] VARCHAR(50),");
            sb.AppendLine(@"  [InlandShippingWay] VARCHAR(100),");
            sb.AppendLine(@"  [HasBattery] BIT NOT NULL,");
            sb.AppendLine(@"  [CreateTime] DATETIME NOT NULL);");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级4
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade4(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds four packet columns explicitly marked NULL. This matches the default for an
            // added column, so existing packets read NULL in all four.
            sb.AppendLine(@"alter table [ALI_ORDER_PACKET] add column [PostAccountId] VARCHAR(50) NULL;");
            sb.AppendLine(@"alter table [ALI_ORDER_PACKET] add column [PostAccountName] VARCHAR(200) NULL;");
            sb.AppendLine(@"alter table [ALI_ORDER_PACKET] add column [PostAccountAddress] VARCHAR(500) NULL;");
            sb.AppendLine(@"alter table [ALI_ORDER_PACKET] add column [ReturnPostOffice] VARCHAR(200) NULL;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates AliBuyerGroup and adds GroupId to ALI_BUYER_PERSONINFO in the same command.
        /// GroupName must not be null. GroupId on the buyer table is a plain integer with no
        /// REFERENCES clause, so the link exists only through matching values.
        /// </summary>
        private void Upgrade3(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            sb.AppendLine(@"create table [AliBuyerGroup](");
            sb.AppendLine(@"[GroupId] integer NOT NULL PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine(@"[GroupName] varchar(64) not null,");
            sb.AppendLine(@"[GroupDesc] varchar(500)");
            sb.AppendLine(@");");

            sb.AppendLine(@"alter table [ALI_BUYER_PERSONINFO] add column [GroupId] integer;");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级2
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade2(System.Data.SQLite.SQLiteTransaction transaction)
        {
            var sb = new StringBuilder();

            // Adds message counters to both orders and buyers. In the same command, it then drops
            // ALI_ORDER_MSG without IF EXISTS, so that table must exist or the command fails with
            // an error. Once the transaction commits, the rows of ALI_ORDER_MSG are gone.
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [MsgCount] integer;");
            sb.AppendLine("alter table [ALI_ORDER_INFO] add column [MsgReadCount] integer;");
            sb.AppendLine("alter table [ALI_BUYER_PERSONINFO] add column [MsgCount] integer;");
            sb.AppendLine("alter table [ALI_BUYER_PERSONINFO] add column [MsgReadCount] integer;");

            sb.AppendLine("drop table [ALI_ORDER_MSG];");

            using (var cmd = new System.Data.SQLite.SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级1
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            // Each ALTER has its own try with an empty catch, and ADD without COLUMN is accepted
            // by SQLite. If WEIGHT already exists, the duplicate column error is discarded,
            // FREIGHT is still attempted, and this step never throws.
            try
            {
                using (var cmd = new System.Data.SQLite.SQLiteCommand(@"alter TABLE ALI_ORDER_PACKET add [WEIGHT]  DOUBLE;", transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch { }
            // This try is independent of the first, so FREIGHT is attempted whether or not WEIGHT
            // was added. A failure here is discarded in the same way.
            try
            {
                using (var cmd = new System.Data.SQLite.SQLiteCommand(@"alter TABLE ALI_ORDER_PACKET add [FREIGHT]  DOUBLE;", transaction.Connection, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch { }
        }
    }
}
