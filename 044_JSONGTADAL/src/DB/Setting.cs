/*
 * Creates or migrates the settings database from Setting.Sql through six schema versions.
 * CreateOrUpgrade builds a new file with Create or upgrades an existing one, and the Upgrade
 * override runs the base step and then the UpgradeN method for that version. Versions 1, 2, 4 and
 * 5 create new tables (logistics accounts plus a keyed settings table, order rules, estimate
 * templates and EU tax numbers), while 3 and 6 add columns to DeclareSetter. No step catches
 * errors, so a failing statement reaches the caller along with its transaction.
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
    public class Setting : DBMaintain
    {
        /// <summary>
        /// The 6 here matches the highest case handled in Upgrade.
        /// </summary>
        public Setting()
            : base(6, "Setting.Sql")
        {
            Title = DAL.lang.UserDBMaintainTitle;
        }

        public void CreateOrUpgrade()
        {
            // Whether the file exists picks Create or Upgrade for DatabaseInfo.SettingDB.
            if (File.Exists(DatabaseInfo.SettingDB.FullFilePath))
                Upgrade(DatabaseInfo.SettingDB);
            else
            {
                Create(DatabaseInfo.SettingDB);
            }
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // The base step runs first, then this version's own change.
            base.Upgrade(transaction, version);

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
            }
        }

        /// <summary>
        /// 2019年7月13日 添加报关扩展字段
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade6(SQLiteTransaction transaction)
        {
            var builder = new StringBuilder();
            // Adds DecalreEUWay as an integer column to DeclareSetter.
            builder.AppendLine("alter table [DeclareSetter] add column DecalreEUWay integer;");
            using (var cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        ///  2019年7月13日 VAT税号
        /// </summary>
        /// <param name="transaction"></param>
        public void Upgrade5(SQLiteTransaction transaction)
        {
            var builder = new StringBuilder();
            // One CREATE TABLE statement is spread across several AppendLine calls; the line
            // breaks fall inside the statement and do not split it.
            builder.AppendLine("create table EUVTATax(");
            // EUVTATaxID is an AUTOINCREMENT primary key, so SQLite gives each inserted row a new
            // id and does not reuse ids after deletion.
            builder.AppendLine("[EUVTATaxID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,");
            builder.AppendLine("ShopID integer,");
            builder.AppendLine("EUVTATaxType integer,");
            // Tax is the last column, so it has no trailing comma before the closing parenthesis.
            builder.AppendLine("Tax varchar(1024)");
            builder.AppendLine(");");
           using (var cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
           {
               cmd.ExecuteNonQuery();
           }
        }
        /// <summary>
        /// 2019年7月13日 预估运费模板
        /// </summary>
        /// <param name="transaction"></param>
        public void Upgrade4(SQLiteTransaction transaction)
        {
            var builder = new StringBuilder();
            builder.AppendLine("create table EstimateTemplate(");
            // SeqID is an autoincrementing key, so inserts need not supply it.
            builder.AppendLine("[SeqID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,");
            builder.AppendLine("[Name] varchar(128),");
            // Content is NOT NULL, so every insert must supply it, while Name may be null.
            builder.AppendLine("[Content] nvarchar(512) NOT NULL");
            builder.AppendLine(");");
            using (var cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Adds ShopInfos as VARCHAR(1000) to DeclareSetter.
            strBuilder.AppendLine("alter table [DeclareSetter] add column ShopInfos VARCHAR(1000);");
            using (SQLiteCommand cmd = new SQLiteCommand(strBuilder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            var builder = new StringBuilder();
            // OrderRules stores a name, state, priority, condition IDs, product, tag and note
            // text, and a creation time, keyed by an autoincrement id.
            builder.AppendLine("Create table OrderRules(");
            builder.AppendLine("[OrderRulesID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,");
            builder.AppendLine("[Name] varchar(100),");
            builder.AppendLine("[State] integer,");
            builder.AppendLine("[Priority] integer,");
            builder.AppendLine("[ConditionsID]  varchar(100),");
            builder.AppendLine("[Products] text,");
            builder.AppendLine("[Tags] text,");
            builder.AppendLine("[Notes] text,");
            builder.AppendLine("[CreateTime] datetime");
            builder.AppendLine(");");

            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }


        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // Two CREATE TABLE statements are placed in one command text and run in order within
            // the transaction.
            builder.AppendLine("Create table LogisticsAccount(");
            builder.AppendLine("[SeqID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,");
            builder.AppendLine("[LogisticsCompany] integer NOT NULL,");
            builder.AppendLine("[AccountId] varchar(100) NOT NULL,");
            builder.AppendLine("[AccountPassword] varchar(200) NOT NULL,");
            // IsDefault uses the type name bool, which SQLite accepts and stores with numeric
            // affinity.
            builder.AppendLine("[IsDefault] bool,");
            // Extend1 to Extend5 are nullable varchar(100) columns.
            builder.AppendLine("[Extend1] varchar(100),");
            builder.AppendLine("[Extend2] varchar(100),");
            builder.AppendLine("[Extend3] varchar(100),");
            builder.AppendLine("[Extend4] varchar(100),");
            builder.AppendLine("[Extend5] varchar(100)");
            builder.AppendLine(");");

            builder.AppendLine("create table GtaSetting(");
            // SettingKey is an integer primary key without AUTOINCREMENT, so in SQLite it aliases
            // the rowid and callers can choose the key value.
            builder.AppendLine("[SettingKey] integer NOT NULL PRIMARY KEY,");
            builder.AppendLine("[Content] nvarchar(500) NOT NULL");
            builder.AppendLine(");");
            using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }
    }
}
