/*
 * Keeps a user's SQLite database at the schema version this class targets. A missing file goes to
 * Create, and an existing file is upgraded one version at a time. CreateOrUpgrade reads the stored
 * version, then for each later version opens a transaction, runs Upgrade for that number, records
 * the number and commits, so a failure stops the run with all earlier versions kept. Upgrade runs
 * the base class step first and then one private step per version; versions 4 and 5 have no step
 * here. Several steps probe a table with a select and, when it throws, rebuild or skip instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Data.SQLite;
using System.Data.Common;
using JSON.GTA.Entity;
using JSON.GTA.Language;

namespace JSON.GTA.DatabaseMaintain
{
    /// <summary>
    /// Supplies the user database's upgrade steps to DBMaintain. The base constructor receives 14
    /// and the name "User.Sql", and 14 is also the highest version with a case in Upgrade below.
    /// Adding a version means adding a private step and a case, and keeping the number passed here
    /// in line with both.
    /// </summary>
    class User : DBMaintain
    {
        public User()
            : base(14,"User.Sql")
        {
            // The title is read from the language resources, so it follows whichever language lang
            // holds when the object is built.
            Title = lang.UserDBMaintainTitle;
        }
        /// <summary>
        /// Offers exactly two choices: the default value of SelectKinds and Ignore. Each read
        /// builds a new array, so a caller that changes the returned array does not affect later
        /// reads.
        /// </summary>
        public override SelectKinds[] CanSelectKinds
        {
            get
            {
                return new SelectKinds[] { default(SelectKinds), SelectKinds.Ignore };
            }
        }

        /// <summary>
        /// Brings the user database file up to _latestVersion. An existing file is upgraded in
        /// place, and only a missing file is created fresh. Each version runs in its own
        /// transaction together with the write of its version number. If version N fails, N is
        /// rolled back and the exception reaches the caller. Versions before N stay committed, so
        /// the next call resumes at N.
        /// </summary>
        public void CreateOrUpgrade()
        {
            // Only the file's presence is checked. A file that exists in any state takes the
            // upgrade path and is never recreated here.
            if (File.Exists(DatabaseInfo.UserDB.FullFilePath))
            {
                using (var connection = new SQLiteConnection(DatabaseInfo.UserDB.ConnectionString))
                {
                    connection.Open();
                    try
                    {
                        // The stored version sets where the loop starts. For example, a stored 11
                        // with _latestVersion at 14 runs steps 12, 13 and 14 in that order. If the
                        // stored version already equals or exceeds _latestVersion, the loop body
                        // never runs and the file is left untouched.
                        var currentVersion = GetUserVersion(connection);
                        for (int i = currentVersion + 1; i <= _latestVersion; i++)
                        {
                            // A fresh transaction per version makes each step atomic on its own. A
                            // failing step undoes only its own changes, never those of versions
                            // already committed in earlier iterations.
                            using (var transaction = connection.BeginTransaction())
                            {
                                try
                                {
                                    Upgrade(transaction, i);
                                    // The version number is written inside the same transaction as
                                    // the step's changes. After the commit, the stored number and
                                    // the schema therefore always describe the same state, and a
                                    // step is never recorded without its changes.
                                    SetUserVersion(connection, transaction, i);
                                    transaction.Commit();
                                }
                                catch (Exception ex)
                                {
                                    // Rollback discards this version's schema changes and its
                                    // version write. Rethrowing leaves the for loop, so later
                                    // versions are not attempted. The outer finally still closes
                                    // the connection before the exception leaves the method.
                                    transaction.Rollback();
                                    throw ex;
                                }
                            }
                        }
                    }
                    finally { connection.Close(); }

                }
            }
            else
            {
                // No UpgradeN step runs on this path, so the whole schema of a new file comes from
                // Create working from DatabaseInfo.UserDB.
                Create(DatabaseInfo.UserDB);
            }
        }
        /// <summary>
        /// Called by CreateOrUpgrade once per version number, inside that version's transaction,
        /// which the caller commits or rolls back. Every step below takes the transaction and runs
        /// its commands on transaction.Connection. Any exception a step lets escape rolls the whole
        /// version back. Numbers with no case here, such as 4, 5 or anything above 14, get only the
        /// base work, yet CreateOrUpgrade still records them as applied.
        /// </summary>
        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // The base class work for this version runs before the table-specific step and
            // receives the same transaction.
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
                // The cases jump from 3 to 6. Versions 4 and 5 reach only base.Upgrade, and the
                // stored version still advances past them.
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
                case 13:
                    Upgrade13(transaction);
                    break;
                case 14:
                    Upgrade14(transaction);
                    break;
 
            }
        }

        /// <summary>
        /// 更新EMS国家二三字母简称
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade14(SQLiteTransaction transaction)
        {
            // Both updates go into one command text, and the SQLite provider runs the statements
            // in order. Upgrade6 seeded Belgium with EmsCode 'MQ' and Bulgaria with 'DM'. After
            // this step both rows carry their SmtCode value as EmsCode, 'BE' and 'BG'. Rows are
            // found by SmtCode, so a row whose SmtCode differs is not touched.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("update [Countries] set [EmsCode] = 'BE' where [SmtCode] = 'BE';");
            builder.AppendLine("update [Countries] set [EmsCode] = 'BG' where [SmtCode] = 'BG';");
            // Passing the transaction ties the updates to version 14. They commit only together
            // with the version write in CreateOrUpgrade.
            using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gives twenty SmtCodes their own partition numbers, 21 through 40, written to both
        /// partition columns. For example, Russia was seeded by Upgrade6 with 7 and 11 and ends
        /// with 21 and 21. An update whose SmtCode matches no row changes nothing and raises no
        /// error, so an absent country is passed over silently.
        /// </summary>
        private void Upgrade13(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 21,[EmsRegisteredPartition] = 21 where [SmtCode] = 'RU';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 22,[EmsRegisteredPartition] = 22 where [SmtCode] = 'US';");
            // The United Kingdom row is found by its SmtCode 'UK'. Upgrade6 stored 'GB' only as
            // its EmsCode, so matching on 'GB' here would hit nothing.
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 23,[EmsRegisteredPartition] = 23 where [SmtCode] = 'UK';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 24,[EmsRegisteredPartition] = 24 where [SmtCode] = 'BR';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 25,[EmsRegisteredPartition] = 25 where [SmtCode] = 'AU';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 26,[EmsRegisteredPartition] = 26 where [SmtCode] = 'FR';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 27,[EmsRegisteredPartition] = 27 where [SmtCode] = 'ES';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 28,[EmsRegisteredPartition] = 28 where [SmtCode] = 'CA';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 29,[EmsRegisteredPartition] = 29 where [SmtCode] = 'IL';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 30,[EmsRegisteredPartition] = 30 where [SmtCode] = 'IT';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 31,[EmsRegisteredPartition] = 31 where [SmtCode] = 'DE';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 32,[EmsRegisteredPartition] = 32 where [SmtCode] = 'CL';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 33,[EmsRegisteredPartition] = 33 where [SmtCode] = 'SE';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 34,[EmsRegisteredPartition] = 34 where [SmtCode] = 'BY';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 35,[EmsRegisteredPartition] = 35 where [SmtCode] = 'NO';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 36,[EmsRegisteredPartition] = 36 where [SmtCode] = 'NL';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 37,[EmsRegisteredPartition] = 37 where [SmtCode] = 'UA';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 38,[EmsRegisteredPartition] = 38 where [SmtCode] = 'CH';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 39,[EmsRegisteredPartition] = 39 where [SmtCode] = 'MX';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 40,[EmsRegisteredPartition] = 40 where [SmtCode] = 'PL';");
            // All twenty updates run as one command within the version transaction. An error in
            // any of them rolls back the whole set.
            using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates a key/value table with a creation time. Key is the primary key, so each key
        /// holds at most one row. Value and CreateTime may not be null, so inserts must supply
        /// both.
        /// </summary>
        private void Upgrade12(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("create table [LocalConfiguration](");
            builder.AppendLine(" [Key] varchar(50) not null primary key,");
            builder.AppendLine(" [Value] varchar(1000) not null,");
            builder.AppendLine(" [CreateTime] datetime not null");
            builder.AppendLine(");");
            
            // There is no existence check and no try here. If LocalConfiguration already exists,
            // the create throws, version 12 rolls back and CreateOrUpgrade stops at 11.
            using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Adds the countries listed in CountryData whose SmtCode is not yet in Countries. The
        /// inserts for the missing codes are joined into one batch and executed once. For example,
        /// if only 'CN' is already present, fourteen of the fifteen inserts run. When every code
        /// exists, the batch stays empty and no command is executed at all.
        /// </summary>
        private void Upgrade11(SQLiteTransaction transaction)
        {
            // CountryData builds a new dictionary on each call, so nothing is kept between runs of
            // this step.
            var data = CountryData();
            using (var command = new SQLiteCommand())
            {
                var sql = "";
                foreach (var Smt_Code in data.Keys)
                {
                    // One lookup query runs per code, each on the version transaction's
                    // connection, before any insert is made.
                    if (!IsExist(Smt_Code, transaction))
                    {
                        // Every stored insert ends with a semicolon, so plain concatenation yields
                        // a valid multi-statement batch.
                        sql += data[Smt_Code];
                    }
                }
                // This guard keeps an empty command text from being executed when nothing is
                // missing.
                if (!string.IsNullOrEmpty(sql))
                {
                    command.CommandText = sql;
                    command.Connection = transaction.Connection;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Maps each SmtCode to the insert that adds its row, for Upgrade11 to use. Every entry
        /// gives the same code for SmtCode and EmsCode and leaves both partition columns null.
        /// Dictionary.Add throws on a repeated key, so listing a code twice here would make version
        /// 11 fail before any insert runs.
        /// </summary>
        private Dictionary<string, string> CountryData()
        {
            var dic = new Dictionary<string, string>();
            dic.Add("AQ", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Antarctica','南极洲','AQ','AQ',null,null);");
            dic.Add("BV", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Bouvet Island','布维岛','BV','BV',null,null);");
            // China does not appear in Upgrade6's seed list, so databases seeded there gain it
            // only through this entry.
            dic.Add("CN", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('China','中国','CN','CN',null,null);");
            dic.Add("EH", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Western Sahara','西撒哈拉','EH','EH',null,null);");
            dic.Add("FX", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('France, Metropolitan','法属美特罗波利坦','FX','FX',null,null);");
            dic.Add("HM", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Heard and Mc Donald Islands','赫德岛和麦当劳群岛','HM','HM',null,null);");
            dic.Add("IM", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Isle of Man','马恩岛','IM','IM',null,null);");
            dic.Add("IO", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('British Indian Ocean Territory','英属印度洋地区','IO','IO',null,null);");
            dic.Add("KS", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Kosovo','科索沃','KS','KS',null,null);");
            dic.Add("PN", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Pitcairn','皮特凯恩岛','PN','PN',null,null);");
            dic.Add("SH", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('St. Helena','圣赫勒拿岛','SH','SH',null,null);");
            dic.Add("SJ", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Spitsbergen','斯匹次卑尔根群岛','SJ','SJ',null,null);");
            dic.Add("TF", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('French Southern Territories','法属南部领土','TF','TF',null,null);");
            dic.Add("TK", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Tokelau','托克劳','TK','TK',null,null);");
            dic.Add("UM", "insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('United States Minor Outlying Islands','美国本土外小岛屿','UM','UM',null,null);");
            return dic;
        }

        private bool IsExist(string code, SQLiteTransaction transaction)
        {
            bool result = false;

            using (var command = new SQLiteCommand("select * from Countries where SmtCode = @code"))
            {
                command.Parameters.AddWithValue("@code", code.Trim());
                command.Connection = transaction.Connection;
                // The reader is used only to test for rows. No column values are read.
                var dataReader = command.ExecuteReader();
                while (dataReader.Read())
                {
                    result = true;
                }
                command.Dispose();
                return result;
            }
        }

        /// <summary>
        /// Checks that ADDRESSER has all fourteen columns by naming each in a select. SQLite
        /// rejects a statement naming an unknown table or column, so a missing one makes it throw,
        /// and the catch rebuilds the table. When the select succeeds, the table and its rows are
        /// left unchanged.
        /// </summary>
        private void Upgrade10(SQLiteTransaction transaction)
        {
            try
            {
                var sql = "select ID,ADDRESS,NAME,ZIP,TEL,MOBILE,IS_DEFAULT,FAX,COUNTRY,PROVINCE,CITY,STREET,EMAIL,TRADEMANAGEID FROM ADDRESSER";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch
            {
                // The rebuild drops ADDRESSER, so any rows it held are discarded rather than
                // copied into the new table.
                ReCreateAddress(transaction);
            }
        }

        /// <summary>
        /// Drops ADDRESSER and creates it with the fourteen columns Upgrade10 probes for, with ID
        /// auto-incrementing. Both statements share one try with an empty catch. A failure at the
        /// drop therefore also skips the create, and no error reaches Upgrade10 or the version
        /// transaction.
        /// </summary>
        private void ReCreateAddress(SQLiteTransaction transaction)
        {
            try
            {
                using (var command = new SQLiteCommand("DROP TABLE [ADDRESSER]", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                var builder = new StringBuilder();
                // Append adds no line breaks, so each fragment ends in a comma and space and the
                // pieces join into one CREATE TABLE statement.
                builder.Append("CREATE TABLE [ADDRESSER] (");
                builder.Append("[ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ");
                builder.Append("[ADDRESS] VARCHAR(500), ");
                builder.Append("[NAME] VARCHAR(100), ");
                builder.Append("[ZIP] VARCHAR(100), ");
                builder.Append("[TEL] VARCHAR(50), ");
                builder.Append("[MOBILE] VARCHAR(50), ");
                builder.Append("[IS_DEFAULT] BOOLEAN, ");
                builder.Append("[FAX] VARCHAR(20), ");
                builder.Append("[COUNTRY] varchar(100), ");
                builder.Append("[PROVINCE] VARCHAR(100), ");
                builder.Append("[CITY] VARCHAR(100), ");
                builder.Append("[STREET] VARCHAR(1000), ");
                builder.Append("[EMAIL] VARCHAR(100), ");
                builder.Append("[TRADEMANAGEID] VARCHAR(200));");
                using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }

        }

        /// <summary>
        /// Adds IsDisplay and Sort to ONLINE_SHOP and fills them: every shop becomes displayed with
        /// Sort 999999. Each of the four statements has its own try with an empty catch. If a
        /// column already exists, only that add is skipped and the following update still runs. No
        /// error from this step reaches CreateOrUpgrade.
        /// </summary>
        private void Upgrade9(SQLiteTransaction transaction)
        {

            try
            {
                var sql = "alter table [ONLINE_SHOP] add column [IsDisplay] BOOLEAN;";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            try
            {
                // This update has no filter, so every row gets 1, including rows whose IsDisplay
                // was already set before this version ran.
                var sql = "update [ONLINE_SHOP] set [IsDisplay] = 1;";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            try
            {
                var sql = "alter table [ONLINE_SHOP] add column [Sort] INTEGER;";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            try
            {
                // Every existing shop gets the same Sort value, so ordering by Sort alone leaves
                // them tied until other values are written.
                var sql = "update [ONLINE_SHOP] set [Sort] = 999999;";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// Makes room for the system MARK row titled '冻结中', short title '冻', with ID 6. The first
        /// select checks that MARK has every needed column. If any statement in the outer try
        /// throws, the catch rebuilds the table through ReCreateMark. Otherwise existing rows using
        /// that title or short title are renamed with a numeric suffix, and the system row is then
        /// written with REPLACE.
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
            try
            {
                var sql = "select ID,TITLE,SHORT_TITLE,ISSYSTEM,ISEXCEPTION,FORECOLOR,BACKGROUND,SORT,MARKTYPE from [MARK] LIMIT 1";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                // Tries suffixes 1, 2, 3 and so on until an update runs without error. Where MARK
                // carries the UNIQUE (TITLE, MARKTYPE) rule from ReCreateMark, renaming onto a
                // title already used in the same MARKTYPE throws, and the next number is tried.
                // For example, if '冻结中1' is taken, the row becomes '冻结中2'. An update matching no
                // row succeeds at once and ends the loop.
                var TITLE_COUNT = 1;
                while (true)
                {
                    try
                    {
                        var sql1 = "update [MARK] set [TITLE]='冻结中" + TITLE_COUNT + "' where [TITLE] = '冻结中'";
                        using (var command = new SQLiteCommand(sql1, transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            // Reaching break means only that the update ran. How many rows it
                            // changed is not checked.
                            break;
                        }
                    }
                    catch { }
                    TITLE_COUNT++;
                }
                // The counter restarts at 1, so the title and the short title may end up with
                // different suffixes.
                TITLE_COUNT = 1;
                while (true)
                {
                    try
                    {
                        // This relies in the same way on UNIQUE (SHORT_TITLE, MARKTYPE) to reject
                        // a short title already in use and move to the next number.
                        var sql2 = "update [MARK] set [SHORT_TITLE]='冻" + TITLE_COUNT + "' where [SHORT_TITLE] = '冻'";
                        using (var command = new SQLiteCommand(sql2, transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    TITLE_COUNT++;
                }
                // REPLACE first removes any row that conflicts with the new one on ID or on a
                // unique title pair, then inserts. The system row with ID 6 is therefore present
                // afterwards whatever occupied ID 6 before.
                using (var command = new SQLiteCommand("Replace INTO [MARK] ([Id],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES (6,'冻结中','冻',1,1,'#FFFFFF','#E1380F',160,1);", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }

            }
            catch
            {
                // This catch is reached if the probe, the final REPLACE or anything else in the
                // outer try throws. ReCreateMark then replaces the whole table, discarding every
                // row it held.
                ReCreateMark(transaction);
            }
        }
        /// <summary>
        /// Uses the same pattern as Upgrade8 for two system marks: '纠纷中'/'纠' at ID 4 and
        /// '买家申请退货'/'退' at ID 5. Four rename loops move user rows off these titles and short
        /// titles, then two REPLACE statements write the system rows. The whole body sits in a try
        /// with an empty catch, so a MARK missing a column leaves version 7 without changes, yet
        /// the version is still recorded.
        /// </summary>
        private void Upgrade7(SQLiteTransaction transaction)
        {
            try
            {
                // The probe lists every column the REPLACE statements below write. A table lacking
                // any of them throws here, before any row is renamed.
                var sql = "select ID,TITLE,SHORT_TITLE,ISSYSTEM,ISEXCEPTION,FORECOLOR,BACKGROUND,SORT,MARKTYPE from [MARK] LIMIT 1";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                var TITLE_COUNT = 1;
                while (true)
                {
                    try
                    {
                        // A user row titled '纠纷中' becomes '纠纷中1', or the first higher number its
                        // MARKTYPE does not already use.
                        var sql1 = "update [MARK] set [TITLE]='纠纷中" + TITLE_COUNT + "' where [TITLE] = '纠纷中'";
                        using (var command = new SQLiteCommand(sql1, transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    TITLE_COUNT++;
                }
                TITLE_COUNT = 1;
                while (true)
                {
                    try
                    {
                        var sql2 = "update [MARK] set [SHORT_TITLE]='纠" + TITLE_COUNT + "' where [SHORT_TITLE] = '纠'";
                        using (var command = new SQLiteCommand(sql2, transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    TITLE_COUNT++;
                }
                // Each loop resets TITLE_COUNT, so the suffixes chosen for different titles do not
                // depend on each other.
                TITLE_COUNT = 1;
                while (true)
                {
                    try
                    {
                        // This loop uses the same suffix search for the second title, '买家申请退货',
                        // before its system row is written below.
                        var sql3 = "update [MARK] set [TITLE]='买家申请退货" + TITLE_COUNT + "' where [TITLE] = '买家申请退货'";
                        using (var command = new SQLiteCommand(sql3, transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    TITLE_COUNT++;
                }
                TITLE_COUNT = 1;
                while (true)
                {
                    try
                    {
                        var sql4 = "update [MARK] set [SHORT_TITLE]='退" + TITLE_COUNT + "' where [SHORT_TITLE] = '退'";
                        using (var command = new SQLiteCommand(sql4, transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    TITLE_COUNT++;
                }
                // IDs 4 and 5, colours and sort values 140 and 150 match the rows ReCreateMark
                // inserts, so both paths leave these two marks identical.
                using (var command = new SQLiteCommand("Replace INTO [MARK] ([Id],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES (4,'纠纷中','纠',1,1,'#FFFFFF','#E1380F',140,1);", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                using (var command = new SQLiteCommand("Replace INTO [MARK] ([Id],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES (5,'买家申请退货','退',1,1,'#FFFFFF','#E1380F',150,1);", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// Replaces MARK with a fresh table that holds only eight system marks. The probe and drop
        /// share a try with an empty catch, so a missing MARK just moves on to the create. The
        /// create and inserts are outside that try: their failure propagates to the caller and
        /// rolls back the version.
        /// </summary>
        private static void ReCreateMark(SQLiteTransaction transaction)
        {
            try
            {
                // When MARK does not exist, this select throws first and the drop is never
                // attempted. The catch below swallows the error either way.
                var sql = "select * from [MARK] LIMIT 1";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                var sql22 = "DROP TABLE [MARK]";
                using (var command = new SQLiteCommand(sql22, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }

            }
            catch { }
            // Create and inserts are built as one script so that they run as a single batch.
            var sb = new StringBuilder();
            sb.AppendLine("CREATE TABLE [MARK] (");
            // ON CONFLICT ROLLBACK applies to the ID key. A plain insert that reuses an ID rolls
            // back the whole enclosing transaction, not just the one statement.
            sb.AppendLine("  [ID] INTEGER NOT NULL PRIMARY KEY ON CONFLICT ROLLBACK AUTOINCREMENT, ");
            sb.AppendLine("  [TITLE] VARCHAR(100) NOT NULL, ");
            sb.AppendLine("  [SHORT_TITLE] VARCHAR(20) NOT NULL, ");
            sb.AppendLine("  [ISSYSTEM] BOOLEAN NOT NULL, ");
            sb.AppendLine("  [ISEXCEPTION] BOOLEAN NOT NULL, ");
            sb.AppendLine("  [FORECOLOR] varchar(20), ");
            sb.AppendLine("  [BACKGROUND] VARCHAR(20), ");
            sb.AppendLine("  [SORT] INT, ");
            sb.AppendLine("  [MARKTYPE] INT NOT NULL,");
            // These two unique pairs keep each title and each short title distinct within a
            // MARKTYPE. The rename loops in Upgrade7 and Upgrade8 rely on the resulting errors to
            // find a free suffix.
            sb.AppendLine("  UNIQUE (TITLE, MARKTYPE),");
            sb.AppendLine("  UNIQUE (SHORT_TITLE, MARKTYPE));");
            // IDs 1 to 5 are exception marks, with ISEXCEPTION 1 and background #E1380F, sorted
            // 110 to 150. IDs 101 to 103 are non-exception marks with background #388CC7, sorted
            // 110 to 130. All eight are flagged ISSYSTEM and share MARKTYPE 1.
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 1,'地址异常','地',1,1,'#FFFFFF','#E1380F',110,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 2,'缺货待发','缺',1,1,'#FFFFFF','#E1380F',120,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 3,'买家留言不符','留',1,1,'#FFFFFF','#E1380F',130,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 4,'纠纷中','纠',1,1,'#FFFFFF','#E1380F',140,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 5,'买家申请退货','退',1,1,'#FFFFFF','#E1380F',150,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 101,'已核对','核',1,0,'#FFFFFF','#388CC7',110,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 102,'已打印地址标签','标',1,0,'#FFFFFF','#388CC7',120,1);");
            sb.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 103,'已打印拣货单','拣',1,0,'#FFFFFF','#388CC7',130,1);");

            // The script runs on the caller's transaction, so the new table and its rows commit
            // only with the version being applied.
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds Countries from scratch. Any existing table is dropped together with its rows,
        /// then the table is created and filled with the built-in list. Later versions build on
        /// this seed: Upgrade11 adds only codes absent here, and Upgrade13 and Upgrade14 update
        /// rows found by SmtCode.
        /// </summary>
        private void Upgrade6(SQLiteTransaction transaction)
        {
            try
            {
                // A missing Countries table makes this probe throw, so the drop is skipped and the
                // empty catch lets the create below run.
                var sql = "select * from [Countries] LIMIT 1";
                using (var command = new SQLiteCommand(sql, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                var sql22 = "DROP TABLE [Countries]";
                using (var command = new SQLiteCommand(sql22, transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }

            }
            catch { }
            // Everything from here runs as one batch outside any try. A failing insert raises out
            // of Upgrade6 and rolls back version 6, including the drop above.
            var sb = new StringBuilder();
            sb.AppendLine(" CREATE TABLE [Countries] (");
            sb.AppendLine("  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine("  [EnName] VARCHAR(100) NOT NULL,");
            sb.AppendLine("  [CnName] VARCHAR(100) NOT NULL,");
            // SmtCode and EmsCode allow up to five characters, enough for the three-letter codes
            // and for 'Other'.
            sb.AppendLine("  [SmtCode] CHAR(5) NOT NULL,");
            sb.AppendLine("  [EmsCode] CHAR(5) NOT NULL,");
            // Both partition columns are nullable. The seed leaves them null for some entries and
            // stores 0 for a few others, so code reading them meets both cases.
            sb.AppendLine("  [EmsNormalPartition] INTEGER,");
            sb.AppendLine("  [EmsRegisteredPartition] INTEGER);"); 
            // Id is omitted from the column list, so AUTOINCREMENT assigns it in the order of
            // these inserts.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Afghanistan','阿富汗','AF','AF',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Aland Islands','奥兰群岛','ALA','ALA',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Albania','阿尔巴尼亚','AL','AL',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Alderney','奥尔德尼','GBA','GBA',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Algeria','阿尔及利亚','DZ','DZ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('American Samoa','美属萨摩亚','AS','AS',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Andorra','安道尔','AD','AD',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Angola','安哥拉','AO','AO',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Anguilla','安圭拉','AI','AI',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Antigua and Barbuda','安提瓜和巴布达','AG','AG',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Argentina','阿根廷','AR','AR',5,7);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Armenia','亚美尼亚','AM','AM',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Aruba','阿鲁巴','AW','AW',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ascension Island','阿森松岛','ASC','ASC',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Australia','澳大利亚','AU','AU',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Austria','奥地利','AT','AT',2,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Azerbaijan','阿塞拜疆','AZ','AZ',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bahamas','巴哈马','BS','BS',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bahrain','巴林','BH','BH',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bangladesh','孟加拉国','BD','BD',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Barbados','巴巴多斯','BB','BB',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Belarus','白俄罗斯','BY','BY',4,5);");
            // Belgium is seeded with EmsCode 'MQ'. Version 14 later sets it to 'BE'.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Belgium','比利时','BE','MQ',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Belize','伯利兹','BZ','BZ',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Benin','贝宁','BJ','BJ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bermuda','百慕大','BM','BM',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bhutan','不丹','BT','BT',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bolivia','玻利维亚','BO','BO',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bosnia and Herzegovina','波斯尼亚和黑塞哥维那','BA','BA',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Botswana','博茨瓦纳','BW','BW',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Brazil','巴西','BR','BR',5,7);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Brunei Darussalam','文莱','BN','BN',5,8);");
            // Bulgaria is seeded with EmsCode 'DM'. Version 14 later sets it to 'BG'.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bulgaria','保加利亚','BG','DM',2,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Burkina Faso','布基纳法索','BF','BF',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Burundi','布隆迪','BI','BI',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cambodia','柬埔寨','KH','KH',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cameroon','喀麦隆','CM','CM',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Canada','加拿大','CA','CA',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cape Verde','佛得角','CV','CV',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cayman Islands','开曼群岛','KY','KY',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Central African Republic','中非共和国','CF','CF',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Chad','乍得','TD','TD',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Chile','智利','CL','CL',6,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Christmas Island','圣诞岛','CX','CX',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cocos (Keeling) Islands','科科斯群岛','CC','CC',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Colombia','哥伦比亚','CO','CO',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Comoros','科摩罗','KM','KM',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Congo, The Democratic Republic Of The','刚果民主共和国','ZR','CD',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Congo, The Republic of Congo','刚果，刚果（布）','CG','CG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cook Islands','库克群岛','CK','CK',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Costa Rica','哥斯达黎加','CR','CR',6,10);");
            // The doubled single quote is SQL's escape for an apostrophe inside a string literal.
            // The Lao row below uses the same escape.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cote D''Ivoire','科特迪瓦','CI','CI',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Croatia (local name: Hrvatska)','克罗地亚（当地名称：克罗地亚）','HR','HR',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cuba','古巴','CU','CU',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cyprus','塞浦路斯','CY','CY',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Czech Republic','捷克共和国','CZ','CZ',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Denmark','丹麦','DK','DK',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Djibouti','吉布提','DJ','DJ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Dominica','多米尼加','DM','DO',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Dominican Republic','多米尼加共和国','DO','DO',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('East Timor','东帝汶','TP','TL',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ecuador','厄瓜多尔','EC','EC',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Egypt','埃及','EG','EG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('El Salvador','萨尔瓦多','SV','SV',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Equatorial Guinea','赤道几内亚','GQ','GQ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Eritrea','厄立特里亚','ER','ER',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Estonia','爱沙尼亚','EE','EE',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ethiopia','埃塞俄比亚','ET','ET',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Falkland Islands (Malvinas)','福克兰群岛（马尔维纳斯群岛）','FK','FK',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Faroe Islands','法罗群岛','FO','FO',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Fiji','斐','FJ','FJ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Finland','芬兰','FI','FI',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('France','法国','FR','FR',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('French Guiana','法属圭亚那','GF','GF',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('French Polynesia','法属波利尼西亚','PF','PF',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Gabon','加蓬','GA','GA',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Gambia','冈比亚','GM','GM',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Georgia','格鲁吉亚','GE','GE',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Germany','德国','DE','DE',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ghana','加纳','GH','GH',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Gibraltar','直布罗陀','GI','GI',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Greece','希腊','GR','GR',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Greenland','格陵兰','GL','GL',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Grenada','格林纳达','GD','GD',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guadeloupe','瓜德罗普岛','GP','GP',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guam','关岛','GU','GU',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guatemala','危地马拉','GT','GT',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guernsey','根西岛','GGY','GGY',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guinea','几内亚','GN','GN',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guinea-Bissau','几内亚比绍','GW','GW',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guyana','圭亚那','GY','GY',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Haiti','海地','HT','HT',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Honduras','洪都拉斯','HN','HN',6,10);");
            // This row stores partitions of 0 rather than null, as do the Macau and Taiwan rows.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Hong Kong','香港','HK','HK',0,0);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Hungary','匈牙利','HU','HU',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Iceland','冰岛','IS','MS',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('India','印度','IN','IN',2,2);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Indonesia','印尼','ID','ID',2,2);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Iran (Islamic Republic of)','伊朗（伊斯兰共和国）','IR','IR',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Iraq','伊拉克','IQ','IQ',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ireland','爱尔兰','IE','IE',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Israel','以色列','IL','IL',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Italy','意大利','IT','IT',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Jamaica','牙买加','JM','JM',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Japan','日本','JP','JP',1,1);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Jersey','新泽西州','JEY','JEY',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Jordan','约旦','JO','JO',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kazakhstan','哈萨克斯坦','KZ','KZ',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kenya','肯尼亚','KE','KE',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kiribati','基里巴斯','KI','KI',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kuwait','科威特','KW','KW',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kyrgyzstan','吉尔吉斯斯坦','KG','KG',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lao People''s Democratic Republic','老挝人民民主共和国','LA','LA',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Latvia','拉脱维亚','LV','LV',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lebanon','黎巴嫩','LB','LB',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lesotho','莱索托','LS','LS',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Liberia','利比里亚','LR','LR',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Libya','利比亚','LY','LY',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Liechtenstein','列支敦士登','LI','LI',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lithuania','立陶宛','LT','LT',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Luxembourg','卢森堡','LU','LU',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Macau','澳门','MO','MO',0,0);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Macedonia','马其顿','MK','MK',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Madagascar','马达加斯加','MG','MG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Malawi','马拉维','MW','MW',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Malaysia','马来西亚','MY','MY',2,2);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Maldives','马尔代夫','MV','MV',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mali','马里','ML','ML',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Malta','马耳他','MT','MT',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Marshall Islands','马绍尔群岛','MH','MH',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Martinique','马提尼克岛','MQ','MQ',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mauritania','毛里塔尼亚','MR','MR',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mauritius','毛里求斯','MU','MU',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mayotte','马约特岛','YT','YT',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mexico','墨西哥','MX','MX',5,7);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Micronesia','密克罗尼西亚','FM','FM',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Moldova','摩尔多瓦','MD','MD',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Monaco','摩纳哥','MC','MC',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mongolia','蒙古','MN','MN',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Montenegro','黑山','MNE','ME',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Montserrat','蒙特塞拉特','MS','MS',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Morocco','摩洛哥','MA','MA',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mozambique','莫桑比克','MZ','MZ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Myanmar','缅甸','MM','MM',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Namibia','纳米比亚','NA','NA',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nauru','瑙鲁','NR','NR',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nepal','尼泊尔','NP','NP',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Netherlands','荷兰','NL','NL',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Netherlands Antilles','荷属安的列斯群岛','AN','AN',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('New Caledonia','新喀里多尼亚','NC','DF',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('New Zealand','新西兰','NZ','NZ',4,4);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nicaragua','尼加拉瓜','NI','NI',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Niger','尼日尔','NE','NE',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nigeria','尼日利亚','NG','NG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Niue','纽埃','NU','NU',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Norfolk Island','诺福克岛','NF','NF',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('North Korea','北朝鲜','KP','KP',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Northern Mariana Islands','北马里亚纳群岛','MP','MP',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Norway','挪威','NO','NO',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Oman','阿曼','OM','OM',4,5);");
            // 'Other' fills the five-character SmtCode and EmsCode columns exactly.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Other Country','其他国家','Other','Other',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Pakistan','巴基斯坦','PK','PK',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Palau','帕劳','PW','PW',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Palestine','巴勒斯坦','PS','PS',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Panama','巴拿马','PA','PA',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Papua New Guinea','巴布亚新几内亚','PG','PG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Paraguay','巴拉圭','PY','PY',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Peru','秘鲁','PE','PE',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Philippines','菲律宾','PH','PH',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Poland','波兰','PL','PL',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Portugal','葡萄牙','PT','PT',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Puerto Rico','波多黎各','PR','PR',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Qatar','卡塔尔','QA','QA',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Reunion','留尼汪岛','RE','RE',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Romania','罗马尼亚','RO','RO',4,5);");
            // Version 13 replaces Russia's 7 and 11 with 21 in both columns.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Russian Federation','俄罗斯联邦','RU','RU',7,11);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Rwanda','卢旺达','RW','RW',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Barthelemy','圣巴泰勒米岛','BLM','BLM',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Kitts and Nevis','圣基茨和尼维斯','KN','KN',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Lucia','圣卢西亚','LC','LC',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Martin','圣马丁','MAF','MAF',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Vincent and the Grenadines','圣文森特和格林纳丁斯','VC','PM',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Samoa','萨摩亚','WS','WS',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('San Marino','圣马力诺','SM','SM',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sao Tome and Principe','圣多美和普林西比','ST','ST',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saudi Arabia','沙特阿拉伯','SA','SA',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Scotland','苏格兰','SCT','SCT',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Senegal','塞内加尔','SN','SN',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Serbia','塞尔维亚','SRB','RS',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Seychelles','塞舌尔','SC','SC',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sierra Leone','塞拉利昂','SL','SL',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Singapore','新加坡','SG','SG',2,2);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Slovakia (Slovak Republic)','斯洛伐克（斯洛伐克共和国）','SK','SK',2,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Slovenia','斯洛文尼亚','SI','SI',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Solomon Islands','索罗门群岛','SB','SB',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Somalia','索马里','SO','SO',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Africa','南非','ZA','ZA',5,6);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Georgia and the South Sandwich Islands','南乔治亚岛和南桑威奇群岛','SGS','SGS',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Korea','韩国','KR','KR',2,2);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Sudan','苏丹南部','SS','SS',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Spain','西班牙','ES','ES',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sri Lanka','斯里兰卡','LK','LK',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('St. Pierre and Miquelon','圣皮埃尔和密克隆群岛','PM','PM',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sudan','苏丹','SD','SD',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Suriname','苏里南','SR','SR',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Swaziland','斯威士兰','SZ','SZ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sweden','瑞典','SE','SE',8,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Switzerland','瑞士','CH','CH',3,3);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Syrian Arab Republic','阿拉伯叙利亚共和国','SY','SY',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Taiwan','台湾','TW','TW',0,0);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tajikistan','塔吉克斯坦','TJ','TJ',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tanzania','坦桑尼亚','TZ','TZ',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Thailand','泰国','TH','TH',2,2);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Timor-Leste','东帝汶','TLS','TLS',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Togo','多哥','TG','TG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tonga','汤加','TO','TO',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Trinidad and Tobago','特里尼达和多巴哥','TT','TT',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tunisia','突尼斯','TN','TN',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Turkey','土耳其','TR','TR',4,4);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Turkmenistan','土库曼斯坦','TM','TM',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Turks and Caicos Islands','特克斯和凯科斯群岛','TC','TC',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tuvalu','图瓦卢','TV','TV',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Uganda','乌干达','UG','UG',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ukraine','乌克兰','UA','UA',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('United Arab Emirates','阿联酋','AE','AE',5,8);");
            // SmtCode 'UK' differs from EmsCode 'GB', and Upgrade13 finds this row by 'UK'. Its
            // partitions 8 and 5 become 23 and 23 in version 13.
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('United Kingdom','英国','UK','GB',8,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('United States','美国','US','US',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Uruguay','乌拉圭','UY','UY',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Uzbekistan','乌兹别克斯坦','UZ','UZ',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Vanuatu','瓦努阿图','VU','VU',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Vatican City State (Holy See)','梵蒂冈城国（教廷）','VA','VA',5,9);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Venezuela','委内瑞拉','VE','VE',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Vietnam','越南','VN','VN',4,5);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Virgin Islands (British)','英属维尔京群岛','VG','VG',6,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Virgin Islands (U.S.)','美属维尔京群岛','VI','VI',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Wallis And Futuna Islands','瓦利斯群岛和富图纳群岛','WF','WF',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Yemen','也门','YE','YE',5,8);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Yugoslavia','南斯拉夫','YU','YU',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Zambia','赞比亚','ZM','ZM',5,10);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Zanzibar','桑给巴尔','EAZ','EAZ',null,null);");
            sb.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Zimbabwe','津巴布韦','ZW','ZW',5,10);");
            // A single command carries the create and all the inserts under the version
            // transaction.
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds SHOP_DBS with a composite primary key on (SHOP_ID, DB_TYPE) while keeping its
        /// rows. The old table is renamed, the new one created, the four columns copied across and
        /// the old copy dropped. The steps run as one batch inside the version transaction, so a
        /// failure anywhere restores the original table on rollback.
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // The rename must come first so the new table can take the original name while the old
            // rows remain readable.
            builder.AppendLine("ALTER TABLE [SHOP_DBS] RENAME TO [SHOP_DBS_TMP];");
            builder.AppendLine("CREATE TABLE [SHOP_DBS] (");
            builder.AppendLine("[SHOP_ID] INTEGER NOT NULL,");
            builder.AppendLine("[DB_TYPE] INTEGER NOT NULL,");
            builder.AppendLine("[DB_PATH] NVARCHAR(1000) NOT NULL,");
            builder.AppendLine("[DB_PASSWORD] VARCHAR(100),");
            // Two old rows with the same SHOP_ID and DB_TYPE violate this key during the copy, and
            // version 1 fails. A null in SHOP_ID, DB_TYPE or DB_PATH breaks the NOT NULL rules the
            // same way.
            builder.AppendLine("CONSTRAINT [PK_SHOP_DBS] PRIMARY KEY ([SHOP_ID], [DB_TYPE]));");
            // The copy names its columns, so the old table must have all four. Any other columns
            // it had are lost when the temporary table is dropped.
            builder.AppendLine("INSERT INTO [SHOP_DBS] ([SHOP_ID],[DB_TYPE],[DB_PATH],[DB_PASSWORD])");
            builder.AppendLine("SELECT [SHOP_ID],[DB_TYPE],[DB_PATH],[DB_PASSWORD] FROM [SHOP_DBS_TMP];");
            // The temporary table is dropped only after the copy has run, so the rows exist in one
            // of the two tables throughout.
            builder.AppendLine("DROP TABLE [SHOP_DBS_TMP];");
            using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Applies the same rename, create, copy and drop rebuild to ONLINE_SHOP, with SHOP_ID as
        /// its single integer primary key. Like Upgrade1, it either completes entirely or rolls
        /// back with the version.
        /// </summary>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("ALTER TABLE [ONLINE_SHOP] RENAME TO [ONLINE_SHOP_TMP];");
            builder.AppendLine("CREATE TABLE [ONLINE_SHOP] (");
            // Declared INTEGER PRIMARY KEY, SHOP_ID becomes the rowid in SQLite. Duplicate ids in
            // the old table stop the copy, and NOT NULL rejects a null id.
            builder.AppendLine("[SHOP_ID] INTEGER NOT NULL PRIMARY KEY,");
            builder.AppendLine("[SHOP_NAME] VARCHAR(100),");
            builder.AppendLine("[SHOP_TYPE] TINYINT,");
            builder.AppendLine("[SHOP_IDENTITY] varchar(100),");
            builder.AppendLine("[SHOP_URL] VARCHAR(200),");
            // The copy selects DefaultFromAddress, so the old table must already have it. Columns
            // added later, such as IsDisplay and Sort from Upgrade9, are not part of this schema.
            builder.AppendLine("[DefaultFromAddress] INTEGER);");
            builder.AppendLine("INSERT INTO [ONLINE_SHOP] ([SHOP_ID],[SHOP_NAME],[SHOP_TYPE],[SHOP_IDENTITY],[SHOP_URL],[DefaultFromAddress])");
            builder.AppendLine("SELECT [SHOP_ID],[SHOP_NAME],[SHOP_TYPE],[SHOP_IDENTITY],[SHOP_URL],[DefaultFromAddress] FROM [ONLINE_SHOP_TMP];");
            builder.AppendLine("DROP TABLE [ONLINE_SHOP_TMP];");
            using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Rebuilds USER_SHOP with a composite key on (SHOP_ID, USER_ID), copying the token columns
        /// and Expired. A shop and user pair that appears twice in the old table makes the copy
        /// fail, and version 3 rolls back.
        /// </summary>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("ALTER TABLE [USER_SHOP] RENAME TO [USER_SHOP_TMP];");
            builder.AppendLine("CREATE TABLE [USER_SHOP] (");
            builder.AppendLine("[SHOP_ID] INTEGER NOT NULL,");
            builder.AppendLine("[USER_ID] INTEGER NOT NULL,");
            builder.AppendLine("[SHOP_RefreshToken] VARCHAR(2000),");
            builder.AppendLine("[SHOP_AccessToken] VARCHAR(2000),");
            builder.AppendLine("[Expired] bool,");
            // Neither token column is NOT NULL, so rows without tokens copy over unchanged. Only
            // the two key columns must hold values.
            builder.AppendLine("CONSTRAINT [PK_USER_SHOP] PRIMARY KEY ([SHOP_ID], [USER_ID]));");
            builder.AppendLine("INSERT INTO [USER_SHOP] ([SHOP_ID],[USER_ID],[SHOP_RefreshToken],[SHOP_AccessToken],[Expired])");
            builder.AppendLine("SELECT [SHOP_ID],[USER_ID],[SHOP_RefreshToken],[SHOP_AccessToken],[Expired] FROM [USER_SHOP_TMP];");
            // The old rows are removed only here, after the copy into the new table has run.
            builder.AppendLine("DROP TABLE [USER_SHOP_TMP];");
            using (var command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

    }
}
