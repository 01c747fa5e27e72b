/*
 * Creates or migrates the receipt-record database, which holds the ReceiptRecord and PackageRecord
 * tables, through five schema versions starting from ReceiptRecord.Sql. CreateOrUpgrade picks
 * Create or Upgrade depending on whether the file exists. The Upgrade override maps each version
 * to one UpgradeN method that adds columns, and only then calls the base step. Steps 3 to 5 catch
 * and ignore any exception from their ALTER statements, while steps 1 and 2 let errors reach the
 * caller.
 */
using System.Data.SQLite;
using System.IO;
using System.Text;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 数据库维护
    /// </summary>
    public class ReceiptRecord : DBMaintain
    {
        /// <summary>
        /// The 5 here matches the highest case handled in Upgrade.
        /// </summary>
        public ReceiptRecord()
            : base(5, @"ReceiptRecord.Sql")
        {
            Title = DAL.lang.UserDBMaintainTitle;
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // Unlike the other maintainers in this folder, this override applies its own column
            // changes before the base step.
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
            }
            // The base step runs after the version's changes, both for versions 1 to 5 and for any
            // other number.
            base.Upgrade(transaction, version);
        }
        /// <summary>
        /// 添加预约揽件类型、预约揽件数量和国内物流信息
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade5(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("alter table [ReceiptRecord] add column [AppointmentType] tinyint;");
            builder.AppendLine("alter table [ReceiptRecord] add column [Quantity] integer;");
            builder.AppendLine("alter table [ReceiptRecord] add column DomesticLogisticsCompany VARCHAR(50);");
            builder.AppendLine("alter table [ReceiptRecord] add column DomesticLogisticsCompanyId integer;");
            builder.AppendLine("alter table [ReceiptRecord] add column DomesticTrackingNo VARCHAR(50);");
            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                // Any exception is caught here, not just one about existing columns, so this step
                // never throws.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception)
                {
                    // 该库已经升级过
                }
            }
        }

        /// <summary>
        /// 2019年7月13日 添加异常处理
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade4(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // ExceptionCode, MaxState and MinState are added to PackageRecord by three statements
            // in one command.
            builder.AppendLine("alter table [PackageRecord] add column [ExceptionCode] VARCHAR(100);");
            builder.AppendLine("alter table [PackageRecord] add column [MaxState]  tinyint;");
            builder.AppendLine("alter table [PackageRecord] add column [MinState]  tinyint;");
            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                // As in step 5, every exception is caught and ignored, so this step never throws.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception)
                {
                    // 该库已经升级过
                }
            }
        }

        /// <summary>
        /// 2019年7月13日 添加码单
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // Six ReceiptRecord columns, covering the handover order and content, the tracking
            // number, and the pickup and return address IDs, go in as one command.
            builder.AppendLine("alter table [ReceiptRecord] add column [HandoverOrderId] integer;");
            builder.AppendLine("alter table [ReceiptRecord] add column [HandoverContentCode] VARCHAR(50);");
            builder.AppendLine("alter table [ReceiptRecord] add column [TrackingNumber] VARCHAR(50);");
            builder.AppendLine("alter table [ReceiptRecord] add column [HandoverContentId] integer;");
            builder.AppendLine("alter table [ReceiptRecord] add column [PickupAddressID]  integer;");
            builder.AppendLine("alter table [ReceiptRecord] add column [ReturnAddressID]  integer;");
            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                // Errors are caught and ignored, as in steps 4 and 5.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception)
                {
                    // 该库已经升级过
                }
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // Adds MemberID to ReceiptRecord. There is no try around this command, so any error
            // here reaches the caller.
            builder.AppendLine("alter table [ReceiptRecord] add column [MemberID] integer;");
            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }


        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // Adds ShopID to PackageRecord; errors are not caught in this step.
            builder.AppendLine("alter table [PackageRecord] add column [ShopID] integer;");
            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            // Whether the file exists picks Create or Upgrade for DatabaseInfo.ReceiptRecordDB.
            if (File.Exists(DatabaseInfo.ReceiptRecordDB.FullFilePath))
                Upgrade(DatabaseInfo.ReceiptRecordDB);
            else
            {
                Create(DatabaseInfo.ReceiptRecordDB);
            }
        }
    }
}
