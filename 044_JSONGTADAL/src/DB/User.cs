/*
 * Keeps the user SQLite database file current: it creates the database when the file is missing or
 * empty, and otherwise moves the file forward one schema version at a time. CreateOrUpgrade reads
 * the stored version through the base class. For each later version up to _latestVersion it opens
 * a transaction, calls the overridden Upgrade, records the new version and commits. Upgrade runs
 * the base step and then the matching UpgradeN method. The UpgradeN methods add columns, rebuild
 * tables, seed and correct the Countries table and maintain the MARK table, and later versions
 * revise rows that earlier ones wrote. Each step works on the one connection and transaction
 * handed down from the loop, and AddMark, ReCreateMark, ReCreateAddress, IsExist and CountryData
 * are helpers those steps call.
 */
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using System.Data.SQLite;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// A DBMaintain subclass for the user database. Its private UpgradeN methods are called only
    /// from the switch in the Upgrade override, and CreateOrUpgrade drives that override one
    /// version at a time. The order in which the UpgradeN methods are declared in the class has no
    /// effect, because the switch alone decides which method runs for which version number.
    /// </summary>
    class User : DBMaintain
    {
        /// <summary>
        /// Passes 37 and a name string to the base constructor. 37 equals the highest version
        /// number the Upgrade switch handles. The base constructor finishes before Title is
        /// assigned in the body, so anything it does runs before this class's title is set.
        /// </summary>
        public User()
            : base(37, "User.Sql")
        {
            Title = lang.UserDBMaintainTitle;
        }

        /// <summary>
        /// Returns a new two-element array holding Retry and Ignore on every read. A caller that
        /// changes the returned array does not affect what later reads return.
        /// </summary>
        public override SelectKinds[] CanSelectKinds
        {
            get
            {
                return new SelectKinds[] { SelectKinds.Retry, SelectKinds.Ignore };
            }
        }


        /// <summary>
        /// 新建/升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            // The upgrade path runs only when the file exists and holds at least one byte, and the
            // whole file is read to measure that length. A missing file and a zero-byte file both
            // fall through to the else branch, which builds the database from scratch instead of
            // upgrading it.
            if (File.Exists(DatabaseInfo.UserDB.FullFilePath) && File.ReadAllBytes(DatabaseInfo.UserDB.FullFilePath).Count() != 0)
            {
                // The using block disposes this connection whether the version loop finishes
                // normally or an upgrade step throws out of it.
                using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.UserDB.ConnectionString))
                {
                    // Opened once before the loop. GetUserVersion, every per-version transaction
                    // and every SetUserVersion call share this single connection, so each step
                    // sees the changes committed by the steps before it.
                    conn.Open();
                    try
                    {
                        // Starts from the version after the one stored in the file. Example: a
                        // stored version of 30 with _latestVersion at 37 makes the loop run
                        // versions 31 through 37 as seven separate transactions. When the stored
                        // version already equals _latestVersion, the loop body never runs and
                        // nothing changes.
                        int currentVersion = this.GetUserVersion(conn) + 1;
                        //逐个升级版本
                        for (; currentVersion <= _latestVersion; currentVersion++)
                        {
                            // Each version gets its own transaction, so a failure undoes only the
                            // version being applied. Versions applied earlier in this same run
                            // have already committed and stay in place, and the rethrow below ends
                            // the loop, so no later version is attempted.
                            SQLiteTransaction trans = conn.BeginTransaction();
                            try
                            {
                                // The upgrade and the version write share one transaction, so the
                                // schema change and the recorded version number commit or roll
                                // back together. If Upgrade throws, SetUserVersion never runs for
                                // this version and the stored number stays at the last step that
                                // committed.
                                this.Upgrade(trans, currentVersion);
                                this.SetUserVersion(conn, trans, currentVersion);
                                trans.Commit();
                            }
                            catch (Exception ex)
                            {
                                // Undoes the failed version's partial changes and rethrows. The
                                // exception leaves the loop and passes through the finally that
                                // closes the connection, and the caller receives the same
                                // exception object that was caught.
                                trans.Rollback();
                                throw ex;
                            }
                        }
                    }
                    finally
                    {
                        // Runs whether the loop completed or an upgrade step threw. The using
                        // block around it still disposes the connection afterwards.
                        conn.Close();
                    }
                }
            }
            else
            {
                // A zero-byte file is deleted first, so Create is never handed an empty file left
                // at the database path.
                if (File.Exists(DatabaseInfo.UserDB.FullFilePath) && File.ReadAllBytes(DatabaseInfo.UserDB.FullFilePath).Count() == 0)
                {
                    File.Delete(DatabaseInfo.UserDB.FullFilePath);
                }

                // Reached when the file was missing or has just been deleted for being empty.
                // Building the new database is left to the base Create, given the user database
                // descriptor, and the version loop above does not run on this path.
                this.Create(DatabaseInfo.UserDB);
            }
        }

        /// <summary>
        /// Called by the loop in CreateOrUpgrade once per version, always with the transaction that
        /// loop opened for that version. Any exception thrown here, from the base step or from a
        /// class step, rolls back that version in the loop.
        /// </summary>
        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            // The base step runs before the switch for every version, including versions that have
            // no case below, so whatever the base does for a version is in place before the
            // class-specific step starts.
            base.Upgrade(transaction, version);

            // Versions 4, 5, 18, 19 and 23 have no case, and neither does any number above 37.
            // They fall to default, so only the base step runs for them, and the loop in
            // CreateOrUpgrade still records their version numbers afterwards.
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
                case 20:
                    this.Upgrade20(transaction);
                    break;
                case 21:
                    this.Upgrade21(transaction);
                    break;
                case 22:
                    this.Upgrade22(transaction);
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds a nullable integer WishLocalId column to LocalShops, and existing rows read it as
        /// NULL. SQLite rejects ADD COLUMN for a name that already exists. With no try here, that
        /// error reaches CreateOrUpgrade and rolls back version 37.
        /// </summary>
        private void Upgrade37(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // The builder holds a single statement, so it is the same as passing the literal text
            // straight to the command.
            builder.Append("alter table [LocalShops] add column [WishLocalId] integer;");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds COMPANY to ADDRESSER, and existing rows read it as NULL. The table may have been
        /// rebuilt by ReCreateAddress during version 10, and that layout has no COMPANY column, so
        /// this step adds the column whichever layout the table has.
        /// </summary>
        private void Upgrade36(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("alter table [ADDRESSER] add column [COMPANY] VARCHAR(100);");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds StoreType as NOT NULL with DEFAULT 0. SQLite allows adding a NOT NULL column only
        /// when a non-null default is given, and every shop row that already exists reads 0 once
        /// the step commits.
        /// </summary>
        private void Upgrade35(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("alter table [LocalShops] add column [StoreType] integer not null default 0;");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Appends two Countries rows in one command. The trailing semicolons separate the
        /// statements, and they run in order. There is no existence check like the one Upgrade11
        /// makes, and because Id is AUTOINCREMENT, each insert receives a new key.
        /// </summary>
        private void Upgrade34(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            //荷兰
            builder.Append("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Caribbean Netherlands','加勒比荷兰','BQ','BQ',null,null);");
            builder.Append("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sint Maarten (Netherlands)','圣马丁(荷)','SX','SX',null,null);");

            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Seeds LookNoticeRecord, which Upgrade32 creates one version earlier, with notice ids 4
        /// through 13, one row each. The table has no key or unique constraint, so running these
        /// ten statements a second time would add ten more rows rather than fail.
        /// </summary>
        private void Upgrade33(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(4,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(5,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(6,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(7,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(8,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(9,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(10,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(11,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(12,@LookTime);");
            builder.Append("insert into LookNoticeRecord(NoticeId,LookTime) values(13,@LookTime);");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                // All ten statements refer to the single @LookTime parameter. It is bound once to
                // DateTime.Now before execution, so every seeded row carries the same local
                // timestamp.
                comm.Parameters.AddWithValue("@LookTime", DateTime.Now);
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates LookNoticeRecord with no primary key or unique constraint, so the same NoticeId
        /// may appear on several rows, while LookTime must be supplied on every insert. There is no
        /// IF NOT EXISTS, so the create fails if the table is already there, and that failure rolls
        /// back version 32.
        /// </summary>
        private void Upgrade32(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("create table [LookNoticeRecord]( ");
            builder.Append(" [NoticeId] integer,");
            builder.Append(" [LookTime] datetime not null");
            builder.Append(");");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds DBVersion to LocalShopDBs, the table Upgrade15 creates. NOT NULL with DEFAULT 0
        /// gives every existing row the value 0, which keeps the NOT NULL rule true for old rows.
        /// </summary>
        private void Upgrade31(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("alter table [LocalShopDBs] add column [DBVersion] integer not null default 0;");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rewrites both names of the rows whose SmtCode is HK, MO or TW, which Upgrade6 seeded. An
        /// UPDATE that matches no row changes nothing and raises no error, so a missing code is
        /// passed over without notice.
        /// </summary>
        private void Upgrade30(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("update Countries set [EnName]='Hong Kong,China' ,[CnName]='中国香港' where [SmtCode]='HK';");
            builder.Append("update Countries set [EnName]='Macau,China' ,[CnName]='中国澳门' where [SmtCode]='MO';");
            builder.Append("update Countries set [EnName]='Taiwan,China' ,[CnName]='中国台湾' where [SmtCode]='TW';");

            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the Authrized flag to LocalShops with default FALSE, so every existing row starts
        /// out false. The column has no NOT NULL, so a later write may still store NULL in it
        /// explicitly.
        /// </summary>
        private void Upgrade29(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("alter table [LocalShops] add column [Authrized] BOOLEAN default FALSE;");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds a nullable MemberId to LocalAccounts, the table built in Upgrade15. Rows copied
        /// there from LOCAL_USER have no member id, so they read NULL until something writes one.
        /// </summary>
        private void Upgrade28(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("alter table [LocalAccounts] add column [MemberId] integer;");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one Countries row for code CW. The command holds a single statement, so the
        /// missing trailing semicolon makes no difference.
        /// </summary>
        private void Upgrade27(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Curacao','库拉索','CW','CW',null,null)");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets the GF row's names to French Guiana. Upgrade22 writes EnName 'Guyana' for SmtCode
        /// GF, and version 25 runs after it. A database upgraded from before version 22 therefore
        /// has its GF row overwritten by step 22 and then set by this step, ending with 'French
        /// Guiana'.
        /// </summary>
        private void Upgrade25(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("update Countries set [EnName]='French Guiana' ,[CnName]='法属圭亚那' where [SmtCode]='GF';");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates Distributor with IF NOT EXISTS. Unlike the other table creations in this class,
        /// this step succeeds when the table is already present and leaves its rows untouched.
        /// There is no primary key, so several rows may share a LocalId; both token columns are NOT
        /// NULL, and user_name is optional.
        /// </summary>
        private void Upgrade26(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("create table if not exists [Distributor](");
            builder.Append("[LocalId] integer not null,");
            builder.Append("[refresh_token] varchar(50) not null,");
            builder.Append("[access_token] varchar(50) not null,");
            builder.Append("[user_name] varchar(50));");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Renames KR to 'South Korea', replacing the 'Korea' that Upgrade22 wrote, and creates
        /// MarkRelate. The empty catch swallows any failure, so version 24 is recorded even if
        /// MarkRelate already exists. An update that ran before a failing statement is not undone
        /// by the catch and commits with the transaction.
        /// </summary>
        private void Upgrade24(SQLiteTransaction transaction)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                // AppendLine separates the statements with newlines, while the semicolons still
                // end each statement. The update runs before the CREATE TABLE, so a failure in the
                // create comes after the rename has already taken effect.
                builder.AppendLine("update Countries set [EnName]='South Korea' ,[CnName]='韩国' where [SmtCode]='KR';");
                builder.AppendLine("Create table [MarkRelate](");
                builder.AppendLine("[LocalId] integer not null,");
                builder.AppendLine("[MemberId] integer not null,");
                builder.AppendLine("[OnlineId] integer not null");
                builder.AppendLine(");");
                using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
                {
                    comm.ExecuteNonQuery();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Renames many Countries rows in one batch, matching each by SmtCode as seeded in Upgrade6
        /// and Upgrade11. These include the three-letter codes ASC and SGS, and ZR, the code the
        /// Upgrade6 seed uses for the Democratic Republic of the Congo. BV, HM, IO, PN, SH, SJ, TF
        /// and TK are not in the Upgrade6 seed, so they match only rows that Upgrade11 inserted. A
        /// code with no row is skipped silently. Later versions revise GF (version 25) and KR
        /// (version 24).
        /// </summary>
        private void Upgrade22(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("update Countries set [EnName]='American Samoa' ,[CnName]='东萨摩亚(美)' where [SmtCode]='AS';");
            builder.Append("update Countries set [EnName]='Anguilla' ,[CnName]='安圭拉岛(英)' where [SmtCode]='AI';");
            builder.Append("update Countries set [EnName]='Aruba' ,[CnName]='阿鲁巴岛' where [SmtCode]='AW';");
            builder.Append("update Countries set [EnName]='Ascension Island' ,[CnName]='阿森松岛(英)' where [SmtCode]='ASC';");
            builder.Append("update Countries set [EnName]='The Commonwealth of The Bahamas' ,[CnName]='巴哈马国' where [SmtCode]='BS';");
            builder.Append("update Countries set [EnName]='Bermuda' ,[CnName]='百慕大群岛(英)' where [SmtCode]='BM';");
            builder.Append("update Countries set [EnName]='Negara Brunei Darussalam' ,[CnName]='文莱' where [SmtCode]='BN';");
            builder.Append("update Countries set [EnName]='Cayman Islands' ,[CnName]='开曼群岛(英)' where [SmtCode]='KY';");
            builder.Append("update Countries set [EnName]='Central African Republic' ,[CnName]='中非' where [SmtCode]='CF';");
            builder.Append("update Countries set [EnName]='Cocos(Keeling) Islands' ,[CnName]='科科斯岛' where [SmtCode]='CC';");
            builder.Append("update Countries set [EnName]='The Democratic Republic Of The Congo' ,[CnName]='刚果(金)' where [SmtCode]='ZR';");
            builder.Append("update Countries set [EnName]='The Republic of Congo' ,[CnName]='刚果' where [SmtCode]='CG';");
            builder.Append("update Countries set [EnName]='Croatia' ,[CnName]='克罗地亚' where [SmtCode]='HR';");
            builder.Append("update Countries set [EnName]='Czech Republic' ,[CnName]='捷克' where [SmtCode]='CZ';");
            builder.Append("update Countries set [EnName]='Falkland Islands(Islas Malvinas)' ,[CnName]='福克兰群岛' where [SmtCode]='FK';");
            builder.Append("update Countries set [EnName]='Faroe Islands' ,[CnName]='法罗群岛(丹)' where [SmtCode]='FO';");
            builder.Append("update Countries set [EnName]='Guyana' ,[CnName]='法属圭亚那' where [SmtCode]='GF';");
            builder.Append("update Countries set [EnName]='French Polynesia' ,[CnName]='法属波里尼西亚' where [SmtCode]='PF';");
            builder.Append("update Countries set [EnName]='Gibraltar' ,[CnName]='直布罗陀(英)' where [SmtCode]='GI';");
            builder.Append("update Countries set [EnName]='Greenland' ,[CnName]='格陵兰岛' where [SmtCode]='GL';");
            builder.Append("update Countries set [EnName]='Guadeloupe' ,[CnName]='瓜德罗普岛(法)' where [SmtCode]='GP';");
            builder.Append("update Countries set [EnName]='Guam' ,[CnName]='关岛(美)' where [SmtCode]='GU';");
            builder.Append("update Countries set [EnName]='Indonesia' ,[CnName]='印度尼西亚' where [SmtCode]='ID';");
            builder.Append("update Countries set [EnName]='Islamic Republic of Iran' ,[CnName]='伊朗' where [SmtCode]='IR';");
            // The doubled single quote is SQL's escape for an apostrophe inside a string literal,
            // so the stored English name contains one apostrophe.
            builder.Append("update Countries set [EnName]='Lao People''s Democratic Republic' ,[CnName]='老挝' where [SmtCode]='LA';");
            builder.Append("update Countries set [EnName]='The Republic of Marshall Islands' ,[CnName]='马绍尔群岛' where [SmtCode]='MH';");
            builder.Append("update Countries set [EnName]='Martinique' ,[CnName]='马提尼克(法)' where [SmtCode]='MQ';");
            builder.Append("update Countries set [EnName]='Micronesia' ,[CnName]='密克罗尼西亚(美)' where [SmtCode]='FM';");
            builder.Append("update Countries set [EnName]='Republic of Moldova' ,[CnName]='摩尔多瓦' where [SmtCode]='MD';");
            builder.Append("update Countries set [EnName]='Montserrat' ,[CnName]='蒙特塞拉特岛(英)' where [SmtCode]='MS';");
            builder.Append("update Countries set [EnName]='New Caledonia' ,[CnName]='新喀里多尼亚群岛(法)' where [SmtCode]='NC';");
            builder.Append("update Countries set [EnName]='Niue' ,[CnName]='纽埃岛(新)' where [SmtCode]='NU';");
            builder.Append("update Countries set [EnName]='Norfolk Island' ,[CnName]='诺福克岛(澳)' where [SmtCode]='NF';");
            builder.Append("update Countries set [EnName]='North Korea' ,[CnName]='朝鲜' where [SmtCode]='KP';");
            builder.Append("update Countries set [EnName]='Northern Mariana Islands' ,[CnName]='马里亚纳群岛' where [SmtCode]='MP';");
            builder.Append("update Countries set [EnName]='Palau' ,[CnName]='帕劳(美)' where [SmtCode]='PW';");
            builder.Append("update Countries set [EnName]='Puerto Rico' ,[CnName]='波多黎各(美)' where [SmtCode]='PR';");
            builder.Append("update Countries set [EnName]='Russian Federation' ,[CnName]='俄罗斯' where [SmtCode]='RU';");
            builder.Append("update Countries set [EnName]='Saint Kitts and Nevis' ,[CnName]='圣克里斯托弗和尼维斯' where [SmtCode]='KN';");
            builder.Append("update Countries set [EnName]='Saint Vincent and the Grenadines' ,[CnName]='圣文森特岛(英)' where [SmtCode]='VC';");
            builder.Append("update Countries set [EnName]='Samoa' ,[CnName]='西萨摩亚' where [SmtCode]='WS';");
            builder.Append("update Countries set [EnName]='Slovakia' ,[CnName]='斯洛伐克' where [SmtCode]='SK';");
            builder.Append("update Countries set [EnName]='Solomon Islands' ,[CnName]='所罗门群岛' where [SmtCode]='SB';");
            builder.Append("update Countries set [EnName]='South Georgia and The South Sandwich Islands' ,[CnName]='南乔治亚与南桑威奇群岛' where [SmtCode]='SGS';");
            // Sets KR to 'Korea'. Upgrade24, which runs later, renames it again to 'South Korea'.
            builder.Append("update Countries set [EnName]='Korea' ,[CnName]='韩国' where [SmtCode]='KR';");
            builder.Append("update Countries set [EnName]='Saint Pierre and Miquelon' ,[CnName]='圣皮埃尔岛及密克隆岛' where [SmtCode]='PM';");
            builder.Append("update Countries set [EnName]='Syrian Arab Republic' ,[CnName]='叙利亚' where [SmtCode]='SY';");
            builder.Append("update Countries set [EnName]='United Republic of Tanzania' ,[CnName]='坦桑尼亚' where [SmtCode]='TZ';");
            builder.Append("update Countries set [EnName]='Trinidad and Tobago' ,[CnName]='特立尼达和多巴哥' where [SmtCode]='TT';");
            builder.Append("update Countries set [EnName]='Turks and Caicos Islands' ,[CnName]='特克斯和凯科斯群岛(英)' where [SmtCode]='TC';");
            builder.Append("update Countries set [EnName]='United Arab Emirates' ,[CnName]='阿拉伯联合酋长国' where [SmtCode]='AE';");
            builder.Append("update Countries set [EnName]='The Vatican City State' ,[CnName]='梵蒂冈' where [SmtCode]='VA';");
            builder.Append("update Countries set [EnName]='British Virgin Islands' ,[CnName]='维尔京群岛(英)' where [SmtCode]='VG';");
            builder.Append("update Countries set [EnName]='U.S.Virgin Islands' ,[CnName]='维尔京群岛(美)' where [SmtCode]='VI';");
            builder.Append("update Countries set [EnName]='Wallis And Futuna' ,[CnName]='瓦里斯和富士那群岛(法)' where [SmtCode]='WF';");
            builder.Append("update Countries set [EnName]='Bouvet Island' ,[CnName]='布韦岛' where [SmtCode]='BV';");
            builder.Append("update Countries set [EnName]='Territory of Heard Island and McDonald Islands' ,[CnName]='赫德岛和麦克唐纳群岛' where [SmtCode]='HM';");
            builder.Append("update Countries set [EnName]='British Indian Ocean Territory' ,[CnName]='英属印度洋领地' where [SmtCode]='IO';");
            builder.Append("update Countries set [EnName]='Pitcairn Islands' ,[CnName]='皮特凯恩群岛' where [SmtCode]='PN';");
            builder.Append("update Countries set [EnName]='Saint Helena' ,[CnName]='圣赫勒拿' where [SmtCode]='SH';");
            builder.Append("update Countries set [EnName]='Svalbard and Jan Mayen' ,[CnName]='斯瓦尔巴群岛(挪)' where [SmtCode]='SJ';");
            builder.Append("update Countries set [EnName]='French Southern Territories' ,[CnName]='法属南部和南极领地' where [SmtCode]='TF';");
            builder.Append("update Countries set [EnName]='Tokelau' ,[CnName]='托克劳群岛(新)' where [SmtCode]='TK';");

            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one row for code IC and re-keys the row that Upgrade6 seeded with EmsCode TL. Both
        /// statements run in one command on the version's transaction.
        /// </summary>
        private void Upgrade21(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Canary Islands','加那利群岛','IC','IC',null,null);");
            // Matches on EmsCode rather than SmtCode. In the Upgrade6 seed, the only row with
            // EmsCode 'TL' is East Timor, with SmtCode 'TP'. After this step that row has SmtCode
            // 'TL' and EnName 'Timor-leste'. The separate Timor-Leste row, seeded with 'TLS' in
            // both code columns, does not match and keeps its values.
            builder.Append("update Countries set [SmtCode]='TL' ,[EnName]='Timor-leste' where [EmsCode]='TL';");
            using (SQLiteCommand comm = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds three system marks through AddMark, one call per mark in the order shown, and each
        /// call applies AddMark's rename-then-replace handling. The update of marks 104 to 106 runs
        /// after all three calls have finished.
        /// </summary>
        private void Upgrade20(SQLiteTransaction transaction)
        {
            // The three new marks take ids 99, 98 and 97, with Sort values 150, 160 and 170. Mark
            // 98 and mark 97 share the background #E1380F, and mark 99 uses #388CC7.
            AddMark(transaction,
                new Mark { Id = 99, Title = "采购预报", ShortTitle = "采", IsException = false, IsSystem = true, Foreground = "#FFFFFF", Background = "#388CC7", Sort = 150, Type = MarkType.System });
            AddMark(transaction,
                new Mark { Id = 98, Title = "出库失败", ShortTitle = "出E", IsException = false, IsSystem = true, Foreground = "#FFFFFF", Background = "#E1380F", Sort = 160, Type = MarkType.System });
            AddMark(transaction,
                new Mark { Id = 97, Title = "采购预报失败", ShortTitle = "采E", IsException = false, IsSystem = true, Foreground = "#FFFFFF", Background = "#E1380F", Sort = 170, Type = MarkType.System });

            // Turns marks 104, 105 and 106 into non-system marks and multiplies their SORT by ten,
            // so a row at 12 moves to 120. Ids that do not exist are simply not matched. This
            // statement has no try around it, so an error here rolls back all of version 20,
            // including the three marks added above.
            using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [ISSYSTEM] = 0, [SORT] = [SORT] * 10 where [ID] in (104,105,106)", transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds mark 100 through AddMark. ReCreateMark's seed list contains the same id with the
        /// same titles, colours and sort, so a table rebuilt by that fallback holds an equal row.
        /// </summary>
        private void Upgrade17(SQLiteTransaction transaction)
        {
            AddMark(transaction,
                new Mark { Id = 100, Title = "出库（扣库存）", ShortTitle = "出", IsException = false, IsSystem = true, Foreground = "#FFFFFF", Background = "#388CC7", Sort = 140, Type = MarkType.System });
        }

        /// <summary>
        /// Adds IsFrequentlyShop to LocalShops with default FALSE, and existing rows start false.
        /// There is no try, so if the column already exists, the error rolls back version 16 in the
        /// loop.
        /// </summary>
        private void Upgrade16(SQLiteTransaction transaction)
        {
            using (SQLiteCommand command = new SQLiteCommand("alter table [LocalShops] add column [IsFrequentlyShop] BOOLEAN default FALSE;", transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Moves data from older tables into three new ones in a single command: LOCAL_USER into
        /// LocalAccounts, USER_SHOP joined with ONLINE_SHOP into LocalShops, and SHOP_DBS into
        /// LocalShopDBs. It then fills ShopSetting from SHOP_SETTINGS. The source tables are read
        /// but not dropped. Any statement that fails, such as one breaking a NOT NULL rule, throws
        /// out of ExecuteNonQuery and rolls back the whole version.
        /// </summary>
        private void Upgrade15(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("create table [LocalAccounts](");
            builder.AppendLine("	[LocalId] integer not null primary key AUTOINCREMENT,");
            builder.AppendLine("	[AccountName] varchar(50),");
            builder.AppendLine("	[AccountPassword] varchar(50),");
            builder.AppendLine("	[LastShopId] varchar(50),");
            builder.AppendLine("	[LastLoginTime] datetime);");

            // Copies each LOCAL_USER row and keeps its USER_ID as LocalId. The LocalShops copy
            // below takes USER_ID in the same way, so copied shops still point at their account.
            // SQLite accepts an explicit value in an AUTOINCREMENT key, and later automatic ids
            // continue above the largest copied one.
            builder.AppendLine("insert into LocalAccounts " +
                "(LocalId,AccountName,AccountPassword,LastShopId,LastLoginTime) " +
                "select [USER_ID] LocalId,[USER_NAME] AccountName,[USER_PASSWORD] AccountPassword,[LAST_SHOP_ID] LastShopId,[LAST_LOGIN_TIME] LastLoginTime from [LOCAL_USER];");

            // LocalShops is keyed on the pair (LocalId, ShopId), so one shop may belong to several
            // local accounts but can appear only once per account.
            builder.AppendLine("create table [LocalShops](");
            builder.AppendLine("	[LocalId] integer not null,");
            builder.AppendLine("	[ShopId] integer not null,");
            builder.AppendLine("	[ShopIdentity] varchar(100) not null,");
            builder.AppendLine("	[ShopType] integer not null,");
            builder.AppendLine("	[Nickname] varchar(100) not null,");
            builder.AppendLine("	[RefreshToken] varchar(2000),");
            builder.AppendLine("	[AccessToken] varhcar(2000),");
            builder.AppendLine("	[IsDisplay] bit,");
            builder.AppendLine("	[AddressId] integer,");
            builder.AppendLine("	[Sort] integer,");
            builder.AppendLine("	[ShopSetting] text,");
            builder.AppendLine("	constraint [PK_LocalShops] primary key ([LocalId], [ShopId]));");

            // A user-shop row with no matching ONLINE_SHOP row gets a NULL identity from the left
            // join, and the WHERE on s.SHOP_IDENTITY drops it, so only shops with a known identity
            // are copied. ShopType and Nickname are NOT NULL, so a matched shop with a NULL
            // SHOP_TYPE or SHOP_NAME makes this insert fail. IsDisplay and Sort come from the
            // columns Upgrade9 added to ONLINE_SHOP.
            builder.AppendLine("insert into LocalShops" +
                "(LocalId,ShopId,ShopIdentity,ShopType,Nickname,RefreshToken,AccessToken,IsDisplay,AddressId,Sort,ShopSetting) " +
                "select us.[USER_ID] LocalId,us.[SHOP_ID] ShopId,s.[SHOP_IDENTITY] ShopIdentity,s.[SHOP_TYPE] ShopType,s.[SHOP_NAME] Nickname,us.[SHOP_RefreshToken] RefreshToken,us.[SHOP_AccessToken] AccessToken,s.[IsDisplay] IsDisplay,s.[DefaultFromAddress] AddressId,s.[Sort],null as ShopSetting from USER_SHOP us left join ONLINE_SHOP s on us.[SHOP_ID] = s.[SHOP_ID] where s.[SHOP_IDENTITY] is not null;");
            // Fills ShopSetting from SHOP_SETTINGS by ShopId. LIMIT 1 has no ORDER BY, so when a
            // shop has several settings rows, which one is taken is not defined. A shop with no
            // settings row gets NULL from the subquery.
            builder.AppendLine("update LocalShops set ShopSetting = (select [Value] from SHOP_SETTINGS where SHOP_SETTINGS.SHOP_ID = LocalShops.ShopId limit 1);");

            // LocalShopDBs is keyed on (ShopId, DBType), the same pair that Upgrade1 made the key
            // of SHOP_DBS.
            builder.AppendLine("create table [LocalShopDBs] (");
            builder.AppendLine("  [ShopId] integer not null, ");
            builder.AppendLine("  [DBType] integer not null, ");
            builder.AppendLine("  [DBPath] nvarchar(1000) not null, ");
            builder.AppendLine("  [DBPassword] varchar(100), ");
            builder.AppendLine("  constraint [PK_SHOP_DBS] primary key ([ShopId], [DBType]));");

            // REPLACE INTO resolves a duplicate (ShopId, DBType) pair by keeping the row written
            // last instead of failing the version. The source table carries the same key, so its
            // rows arrive already unique on that pair.
            builder.AppendLine("replace into LocalShopDBs (ShopId,DBType,DBPath,DBPassword) select Shop_Id,DB_Type,DB_Path,DB_Password from [SHOP_DBS];");

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets EmsCode equal to SmtCode for the BE and BG rows. The Upgrade6 seed gave these rows
        /// EmsCode 'MQ' and 'DM'.
        /// </summary>
        private void Upgrade14(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("update [Countries] set [EmsCode] = 'BE' where [SmtCode] = 'BE';");
            builder.AppendLine("update [Countries] set [EmsCode] = 'BG' where [SmtCode] = 'BG';");

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gives twenty codes one shared value in both partition columns, numbered 21 to 40 in the
        /// order listed. Example: the RU row, seeded in Upgrade6 with 7 and 11, ends up with 21 in
        /// both columns.
        /// </summary>
        private void Upgrade13(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            // Rows are looked up by SmtCode. 'UK' here is the United Kingdom row, which the
            // Upgrade6 seed stores with SmtCode UK and EmsCode GB, so matching on EmsCode would
            // not find it.
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 21,[EmsRegisteredPartition] = 21 where [SmtCode] = 'RU';");
            builder.AppendLine("update [Countries] set [EmsNormalPartition] = 22,[EmsRegisteredPartition] = 22 where [SmtCode] = 'US';");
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

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates LocalConfiguration as a key-value table. Key is the primary key, so each key
        /// holds at most one row, and an insert must supply both Value and CreateTime.
        /// </summary>
        private void Upgrade12(SQLiteTransaction transaction)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("create table [LocalConfiguration](");
            builder.AppendLine(" [Key] varchar(50) not null primary key,");
            builder.AppendLine(" [Value] varchar(1000) not null,");
            builder.AppendLine(" [CreateTime] datetime not null");
            builder.AppendLine(");");

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds only those CountryData entries whose SmtCode is not yet in Countries. Each missing
        /// entry's INSERT is appended to one string, and that string runs as a single command only
        /// when something was missing. Example: if just AQ and KS are absent, the command text is
        /// those two statements back to back; if all fifteen codes exist, no insert runs.
        /// </summary>
        private void Upgrade11(SQLiteTransaction transaction)
        {
            Dictionary<string, string> countries = CountryData();
            using (SQLiteCommand comand = new SQLiteCommand())
            {
                string sqlDataUpdate = "";

                // All keys are checked before any insert runs, one query per key, so each check
                // sees the table as it stood when the step began.
                foreach (var item in countries.Keys)
                {
                    if (!IsExist(item, transaction))
                    {
                        sqlDataUpdate += countries[item];
                    }
                }
                if (!string.IsNullOrEmpty(sqlDataUpdate))
                {
                    // Executed only when at least one country was missing, so an empty command
                    // text never reaches SQLite. The command is given the transaction's
                    // connection.
                    comand.CommandText = sqlDataUpdate;
                    comand.Connection = transaction.Connection;
                    comand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary on each call. Each key is a SmtCode, and each value is a
        /// complete INSERT statement ending in a semicolon, so the values can be joined into one
        /// batch. A repeated key in the initializer would throw when the dictionary is built. Each
        /// key must equal the SmtCode in its own statement, because IsExist tests the key while the
        /// insert writes the code found in the text.
        /// </summary>
        private Dictionary<string, string> CountryData()
        {
            return new Dictionary<string, string>()
            {
                {"AQ","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Antarctica','南极洲','AQ','AQ',null,null);"},
                {"BV","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Bouvet Island','布维岛','BV','BV',null,null);"},
                {"CN","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('China','中国','CN','CN',null,null);"},
                {"EH","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Western Sahara','西撒哈拉','EH','EH',null,null);"},
                {"FX","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('France, Metropolitan','法属美特罗波利坦','FX','FX',null,null);"},
                {"HM","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Heard and Mc Donald Islands','赫德岛和麦当劳群岛','HM','HM',null,null);"},
                {"IM","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Isle of Man','马恩岛','IM','IM',null,null);"},
                {"IO","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('British Indian Ocean Territory','英属印度洋地区','IO','IO',null,null);"},
                {"KS","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Kosovo','科索沃','KS','KS',null,null);"},
                {"PN","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Pitcairn','皮特凯恩岛','PN','PN',null,null);"},
                {"SH","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('St. Helena','圣赫勒拿岛','SH','SH',null,null);"},
                {"SJ","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Spitsbergen','斯匹次卑尔根群岛','SJ','SJ',null,null);"},
                {"TF","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('French Southern Territories','法属南部领土','TF','TF',null,null);"},
                {"TK","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('Tokelau','托克劳','TK','TK',null,null);"},
                {"UM","insert into Countries (EnName,CnName,SmtCode,EmsCode,EmsNormalPartition,EmsRegisteredPartition) values ('United States Minor Outlying Islands','美国本土外小岛屿','UM','UM',null,null);"}
            };
        }

        /// <summary>
        /// 判断国家是否存在
        /// </summary>
        /// <param name="code"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        private bool IsExist(string code, SQLiteTransaction transaction)
        {
            // Starts false and becomes true once the reader yields any row. One or many matching
            // rows give true, and no match gives false.
            bool nnn = false;
            // Matches on SmtCode only. The bound code is trimmed first, so a key with leading or
            // trailing spaces still finds its row.
            string cmmd = "select * from Countries where SmtCode = @SmtCode";
            using (SQLiteCommand command = new SQLiteCommand(cmmd))
            {
                command.Parameters.AddWithValue("@SmtCode", code.Trim());
                // Runs on the same connection as the upgrade transaction, so it also sees rows
                // written earlier in the same upgrade run that are not yet committed.
                command.Connection = transaction.Connection;
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    nnn = true;
                }
                command.Dispose();
                return nnn;
            }
        }

        /// <summary>
        /// 升级10
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade10(SQLiteTransaction transaction)
        {
            // Probes ADDRESSER by selecting all fourteen expected columns. SQLite fails to prepare
            // the query when the table or any named column is missing, and that failure passes
            // control to ReCreateAddress. When the probe succeeds, the table is left exactly as it
            // is.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("select ID,ADDRESS,NAME,ZIP,TEL,MOBILE,IS_DEFAULT,FAX,COUNTRY,PROVINCE,CITY,STREET,EMAIL,TRADEMANAGEID FROM ADDRESSER", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch
            {
                ReCreateAddress(transaction);
            }
        }
        /// <summary>
        /// Replaces ADDRESSER with the fourteen-column layout that Upgrade10's probe expects.
        /// Errors from the drop or the create are caught here, so they never reach the rollback in
        /// the version loop.
        /// </summary>
        private void ReCreateAddress(SQLiteTransaction transaction)
        {
            try
            {
                // Dropping the table discards every existing address row, so the rebuilt table
                // starts empty.
                using (SQLiteCommand command = new SQLiteCommand("DROP TABLE [ADDRESSER]", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                StringBuilder builder = new StringBuilder();
                builder.Append("CREATE TABLE [ADDRESSER] (");
                // ID is AUTOINCREMENT, so new addresses receive ids above any id ever issued in
                // this table.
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
                using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs four statements, each in its own try, so one failure does not stop the next. For
        /// example, a column that already exists makes its ALTER throw, but the update that follows
        /// still sets it. Upgrade15 later reads both columns when copying shops into LocalShops.
        /// </summary>
        private void Upgrade9(SQLiteTransaction transaction)
        {
            try
            {
                // Adding a column that already exists throws. The empty catch moves on to the
                // update below either way.
                using (SQLiteCommand command = new SQLiteCommand("alter table [ONLINE_SHOP] add column [IsDisplay] BOOLEAN;", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            try
            {
                // Marks every existing shop as displayed, overwriting whatever value a row held
                // before.
                using (SQLiteCommand command = new SQLiteCommand("update [ONLINE_SHOP] set [IsDisplay] = 1;", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("alter table [ONLINE_SHOP] add column [Sort] INTEGER;", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            try
            {
                // Gives every existing shop the same Sort value, 999999, replacing any earlier
                // values.
                using (SQLiteCommand command = new SQLiteCommand("update [ONLINE_SHOP] set [Sort] = 999999;", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds system mark 6, flagged as an exception mark, through AddMark. ReCreateMark's seed
        /// list includes the same id 6 row, so a table rebuilt by the fallback already holds it.
        /// </summary>
        private void Upgrade8(SQLiteTransaction transaction)
        {
            AddMark(transaction,
                new Mark { Id = 6, Title = "冻结中", ShortTitle = "冻", IsException = true, IsSystem = true, Background = "#E1380F", Foreground = "#FFFFFF", Sort = 160, Type = MarkType.System });
        }

        /// <summary>
        /// Writes one mark while keeping titles and short titles unique. It probes MARK for the
        /// nine expected columns, renames other marks that already use the new title or short
        /// title, and then writes the mark with REPLACE INTO. Any exception outside the retry loops
        /// sends control to ReCreateMark, which rebuilds and reseeds MARK. After that rebuild, the
        /// mark passed in is present only if its id is one of the seeded ones.
        /// </summary>
        private static void AddMark(SQLiteTransaction transaction, Mark mark)
        {
            try
            {
                // Executing the probe fails when the table or any of the nine named columns is
                // missing. That failure is how an older MARK layout gets routed to ReCreateMark.
                using (SQLiteCommand command = new SQLiteCommand("select ID,TITLE,SHORT_TITLE,ISSYSTEM,ISEXCEPTION,FORECOLOR,BACKGROUND,SORT,MARKTYPE from [MARK] LIMIT 1", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                // Renames other marks whose TITLE equals the new one by appending a number. The
                // UNIQUE (TITLE, MARKTYPE) constraint created by ReCreateMark makes the update
                // throw when the numbered name is taken, and the loop then tries the next number.
                // Example: with title T, if T1 already exists the first attempt throws and T2
                // succeeds. If no other row uses T, the update matches nothing and the loop stops
                // on its first pass.
                int suffix = 1;
                while (true)
                {
                    try
                    {
                        // ID != @Id leaves the target mark's own row out of the rename, because
                        // the REPLACE INTO below overwrites that row anyway.
                        using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [TITLE]=@NewTitle where [TITLE] = @Title and ID != @Id", transaction.Connection, transaction))
                        {
                            command.Parameters.AddWithValue("@Id", mark.Id);
                            command.Parameters.AddWithValue("@Title", mark.Title);
                            // The int suffix is joined by string concatenation. Example: title 'T'
                            // with suffix 2 binds @NewTitle as 'T2'.
                            command.Parameters.AddWithValue("@NewTitle", mark.Title + suffix);
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    suffix++;
                }
                // The numbering restarts at 1 for SHORT_TITLE and runs independently of the title
                // loop, because short titles have their own unique constraint.
                suffix = 1;
                while (true)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [SHORT_TITLE]=@NewShortTitle where [SHORT_TITLE] = @ShortTitle and ID != @Id", transaction.Connection, transaction))
                        {
                            command.Parameters.AddWithValue("@Id", mark.Id);
                            command.Parameters.AddWithValue("@ShortTitle", mark.ShortTitle);
                            command.Parameters.AddWithValue("@NewShortTitle", mark.ShortTitle + suffix);
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    suffix++;
                }
                // REPLACE INTO deletes any row that conflicts on ID or on either unique pair, then
                // inserts this mark. The renames above mean that, normally, the only remaining
                // conflict is the mark's own ID. The enum Type is stored as its integer value.
                using (SQLiteCommand command = new SQLiteCommand("Replace INTO [MARK] ([Id],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES (@Id,@Title,@ShortTitle,@IsSystem,@IsException,@Foreground,@Background,@Sort,@Type);", transaction.Connection, transaction))
                {
                    command.Parameters.AddWithValue("@Id", mark.Id);
                    command.Parameters.AddWithValue("@Title", mark.Title);
                    command.Parameters.AddWithValue("@ShortTitle", mark.ShortTitle);
                    command.Parameters.AddWithValue("@IsSystem", mark.IsSystem);
                    command.Parameters.AddWithValue("@IsException", mark.IsException);
                    command.Parameters.AddWithValue("@Foreground", mark.Foreground);
                    command.Parameters.AddWithValue("@Background", mark.Background);
                    command.Parameters.AddWithValue("@Sort", mark.Sort);
                    command.Parameters.AddWithValue("@Type", (int)mark.Type);
                    command.ExecuteNonQuery();
                }
            }
            catch
            {
                // A failure in the probe or in the final write rebuilds the whole table.
                // Exceptions thrown by ReCreateMark itself are not caught here and propagate to
                // the version loop.
                ReCreateMark(transaction);
            }
        }

        /// <summary>
        /// 升级6
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade6(SQLiteTransaction transaction)
        {
            #region 检索国家表是否存在
            // Rebuilds Countries from scratch. If the probe succeeds, the old table is dropped; if
            // the probe throws because the table is missing, the catch skips the drop. Either way,
            // no old country rows survive. The create and the inserts below run outside any try,
            // so a failure there rolls back version 6.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("select * from [Countries] LIMIT 1", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                using (SQLiteCommand command = new SQLiteCommand("DROP TABLE [Countries]", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            #endregion

            StringBuilder builder = new StringBuilder();
            // SmtCode and EmsCode are declared CHAR(5), but SQLite does not enforce declared
            // lengths. The codes seeded below are two or three letters long, plus the five-letter
            // 'Other'.
            builder.AppendLine(" CREATE TABLE [Countries] (");
            builder.AppendLine("  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,");
            builder.AppendLine("  [EnName] VARCHAR(100) NOT NULL,");
            builder.AppendLine("  [CnName] VARCHAR(100) NOT NULL,");
            builder.AppendLine("  [SmtCode] CHAR(5) NOT NULL,");
            builder.AppendLine("  [EmsCode] CHAR(5) NOT NULL,");
            builder.AppendLine("  [EmsNormalPartition] INTEGER,");
            builder.AppendLine("  [EmsRegisteredPartition] INTEGER);");

            // Each row carries two codes, which usually match but sometimes differ, as with
            // Belgium: SmtCode BE and EmsCode MQ. Later versions look rows up by SmtCode, except
            // Upgrade21, which matches on EmsCode. Rows given no partition values carry NULL in
            // both partition columns.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Afghanistan','阿富汗','AF','AF',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Aland Islands','奥兰群岛','ALA','ALA',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Albania','阿尔巴尼亚','AL','AL',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Alderney','奥尔德尼','GBA','GBA',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Algeria','阿尔及利亚','DZ','DZ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('American Samoa','美属萨摩亚','AS','AS',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Andorra','安道尔','AD','AD',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Angola','安哥拉','AO','AO',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Anguilla','安圭拉','AI','AI',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Antigua and Barbuda','安提瓜和巴布达','AG','AG',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Argentina','阿根廷','AR','AR',5,7);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Armenia','亚美尼亚','AM','AM',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Aruba','阿鲁巴','AW','AW',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ascension Island','阿森松岛','ASC','ASC',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Australia','澳大利亚','AU','AU',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Austria','奥地利','AT','AT',2,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Azerbaijan','阿塞拜疆','AZ','AZ',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bahamas','巴哈马','BS','BS',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bahrain','巴林','BH','BH',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bangladesh','孟加拉国','BD','BD',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Barbados','巴巴多斯','BB','BB',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Belarus','白俄罗斯','BY','BY',4,5);");
            // Upgrade14 later sets this row's EmsCode to BE. The Bulgaria row further down gets
            // the same treatment, with its EmsCode set to BG.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Belgium','比利时','BE','MQ',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Belize','伯利兹','BZ','BZ',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Benin','贝宁','BJ','BJ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bermuda','百慕大','BM','BM',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bhutan','不丹','BT','BT',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bolivia','玻利维亚','BO','BO',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bosnia and Herzegovina','波斯尼亚和黑塞哥维那','BA','BA',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Botswana','博茨瓦纳','BW','BW',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Brazil','巴西','BR','BR',5,7);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Brunei Darussalam','文莱','BN','BN',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Bulgaria','保加利亚','BG','DM',2,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Burkina Faso','布基纳法索','BF','BF',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Burundi','布隆迪','BI','BI',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cambodia','柬埔寨','KH','KH',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cameroon','喀麦隆','CM','CM',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Canada','加拿大','CA','CA',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cape Verde','佛得角','CV','CV',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cayman Islands','开曼群岛','KY','KY',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Central African Republic','中非共和国','CF','CF',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Chad','乍得','TD','TD',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Chile','智利','CL','CL',6,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Christmas Island','圣诞岛','CX','CX',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cocos (Keeling) Islands','科科斯群岛','CC','CC',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Colombia','哥伦比亚','CO','CO',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Comoros','科摩罗','KM','KM',5,10);");
            // SmtCode ZR and EmsCode CD. Upgrade22 finds this row through ZR.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Congo, The Democratic Republic Of The','刚果民主共和国','ZR','CD',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Congo, The Republic of Congo','刚果，刚果（布）','CG','CG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cook Islands','库克群岛','CK','CK',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Costa Rica','哥斯达黎加','CR','CR',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cote D''Ivoire','科特迪瓦','CI','CI',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Croatia (local name: Hrvatska)','克罗地亚（当地名称：克罗地亚）','HR','HR',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cuba','古巴','CU','CU',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Cyprus','塞浦路斯','CY','CY',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Czech Republic','捷克共和国','CZ','CZ',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Denmark','丹麦','DK','DK',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Djibouti','吉布提','DJ','DJ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Dominica','多米尼加','DM','DO',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Dominican Republic','多米尼加共和国','DO','DO',null,null);");
            // This is the row Upgrade21 finds by EmsCode TL and re-keys to SmtCode TL. It is
            // separate from the Timor-Leste row, seeded with TLS in both code columns further
            // down.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('East Timor','东帝汶','TP','TL',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ecuador','厄瓜多尔','EC','EC',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Egypt','埃及','EG','EG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('El Salvador','萨尔瓦多','SV','SV',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Equatorial Guinea','赤道几内亚','GQ','GQ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Eritrea','厄立特里亚','ER','ER',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Estonia','爱沙尼亚','EE','EE',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ethiopia','埃塞俄比亚','ET','ET',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Falkland Islands (Malvinas)','福克兰群岛（马尔维纳斯群岛）','FK','FK',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Faroe Islands','法罗群岛','FO','FO',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Fiji','斐','FJ','FJ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Finland','芬兰','FI','FI',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('France','法国','FR','FR',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('French Guiana','法属圭亚那','GF','GF',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('French Polynesia','法属波利尼西亚','PF','PF',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Gabon','加蓬','GA','GA',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Gambia','冈比亚','GM','GM',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Georgia','格鲁吉亚','GE','GE',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Germany','德国','DE','DE',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ghana','加纳','GH','GH',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Gibraltar','直布罗陀','GI','GI',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Greece','希腊','GR','GR',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Greenland','格陵兰','GL','GL',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Grenada','格林纳达','GD','GD',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guadeloupe','瓜德罗普岛','GP','GP',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guam','关岛','GU','GU',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guatemala','危地马拉','GT','GT',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guernsey','根西岛','GGY','GGY',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guinea','几内亚','GN','GN',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guinea-Bissau','几内亚比绍','GW','GW',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Guyana','圭亚那','GY','GY',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Haiti','海地','HT','HT',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Honduras','洪都拉斯','HN','HN',6,10);");
            // Hong Kong, Macau and Taiwan are seeded with 0 in both partition columns. Upgrade30
            // later rewrites their names, finding them by HK, MO and TW.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Hong Kong','中国香港','HK','HK',0,0);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Hungary','匈牙利','HU','HU',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Iceland','冰岛','IS','MS',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('India','印度','IN','IN',2,2);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Indonesia','印尼','ID','ID',2,2);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Iran (Islamic Republic of)','伊朗（伊斯兰共和国）','IR','IR',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Iraq','伊拉克','IQ','IQ',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ireland','爱尔兰','IE','IE',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Israel','以色列','IL','IL',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Italy','意大利','IT','IT',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Jamaica','牙买加','JM','JM',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Japan','日本','JP','JP',1,1);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Jersey','新泽西州','JEY','JEY',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Jordan','约旦','JO','JO',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kazakhstan','哈萨克斯坦','KZ','KZ',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kenya','肯尼亚','KE','KE',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kiribati','基里巴斯','KI','KI',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kuwait','科威特','KW','KW',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Kyrgyzstan','吉尔吉斯斯坦','KG','KG',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lao People''s Democratic Republic','老挝人民民主共和国','LA','LA',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Latvia','拉脱维亚','LV','LV',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lebanon','黎巴嫩','LB','LB',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lesotho','莱索托','LS','LS',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Liberia','利比里亚','LR','LR',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Libya','利比亚','LY','LY',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Liechtenstein','列支敦士登','LI','LI',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Lithuania','立陶宛','LT','LT',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Luxembourg','卢森堡','LU','LU',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Macau','中国澳门','MO','MO',0,0);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Macedonia','马其顿','MK','MK',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Madagascar','马达加斯加','MG','MG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Malawi','马拉维','MW','MW',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Malaysia','马来西亚','MY','MY',2,2);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Maldives','马尔代夫','MV','MV',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mali','马里','ML','ML',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Malta','马耳他','MT','MT',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Marshall Islands','马绍尔群岛','MH','MH',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Martinique','马提尼克岛','MQ','MQ',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mauritania','毛里塔尼亚','MR','MR',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mauritius','毛里求斯','MU','MU',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mayotte','马约特岛','YT','YT',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mexico','墨西哥','MX','MX',5,7);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Micronesia','密克罗尼西亚','FM','FM',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Moldova','摩尔多瓦','MD','MD',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Monaco','摩纳哥','MC','MC',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mongolia','蒙古','MN','MN',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Montenegro','黑山','MNE','ME',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Montserrat','蒙特塞拉特','MS','MS',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Morocco','摩洛哥','MA','MA',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Mozambique','莫桑比克','MZ','MZ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Myanmar','缅甸','MM','MM',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Namibia','纳米比亚','NA','NA',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nauru','瑙鲁','NR','NR',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nepal','尼泊尔','NP','NP',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Netherlands','荷兰','NL','NL',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Netherlands Antilles','荷属安的列斯群岛','AN','AN',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('New Caledonia','新喀里多尼亚','NC','DF',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('New Zealand','新西兰','NZ','NZ',4,4);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nicaragua','尼加拉瓜','NI','NI',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Niger','尼日尔','NE','NE',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Nigeria','尼日利亚','NG','NG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Niue','纽埃','NU','NU',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Norfolk Island','诺福克岛','NF','NF',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('North Korea','北朝鲜','KP','KP',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Northern Mariana Islands','北马里亚纳群岛','MP','MP',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Norway','挪威','NO','NO',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Oman','阿曼','OM','OM',4,5);");
            // A catch-all row with the code Other in both code columns and no partition values.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Other Country','其他国家','Other','Other',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Pakistan','巴基斯坦','PK','PK',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Palau','帕劳','PW','PW',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Palestine','巴勒斯坦','PS','PS',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Panama','巴拿马','PA','PA',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Papua New Guinea','巴布亚新几内亚','PG','PG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Paraguay','巴拉圭','PY','PY',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Peru','秘鲁','PE','PE',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Philippines','菲律宾','PH','PH',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Poland','波兰','PL','PL',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Portugal','葡萄牙','PT','PT',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Puerto Rico','波多黎各','PR','PR',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Qatar','卡塔尔','QA','QA',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Reunion','留尼汪岛','RE','RE',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Romania','罗马尼亚','RO','RO',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Russian Federation','俄罗斯联邦','RU','RU',7,11);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Rwanda','卢旺达','RW','RW',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Barthelemy','圣巴泰勒米岛','BLM','BLM',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Kitts and Nevis','圣基茨和尼维斯','KN','KN',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Lucia','圣卢西亚','LC','LC',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Martin','圣马丁','MAF','MAF',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saint Vincent and the Grenadines','圣文森特和格林纳丁斯','VC','PM',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Samoa','萨摩亚','WS','WS',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('San Marino','圣马力诺','SM','SM',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sao Tome and Principe','圣多美和普林西比','ST','ST',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Saudi Arabia','沙特阿拉伯','SA','SA',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Scotland','苏格兰','SCT','SCT',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Senegal','塞内加尔','SN','SN',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Serbia','塞尔维亚','SRB','RS',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Seychelles','塞舌尔','SC','SC',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sierra Leone','塞拉利昂','SL','SL',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Singapore','新加坡','SG','SG',2,2);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Slovakia (Slovak Republic)','斯洛伐克（斯洛伐克共和国）','SK','SK',2,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Slovenia','斯洛文尼亚','SI','SI',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Solomon Islands','索罗门群岛','SB','SB',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Somalia','索马里','SO','SO',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Africa','南非','ZA','ZA',5,6);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Georgia and the South Sandwich Islands','南乔治亚岛和南桑威奇群岛','SGS','SGS',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Korea','韩国','KR','KR',2,2);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('South Sudan','苏丹南部','SS','SS',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Spain','西班牙','ES','ES',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sri Lanka','斯里兰卡','LK','LK',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('St. Pierre and Miquelon','圣皮埃尔和密克隆群岛','PM','PM',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sudan','苏丹','SD','SD',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Suriname','苏里南','SR','SR',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Swaziland','斯威士兰','SZ','SZ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Sweden','瑞典','SE','SE',8,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Switzerland','瑞士','CH','CH',3,3);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Syrian Arab Republic','阿拉伯叙利亚共和国','SY','SY',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Taiwan','中国台湾','TW','TW',0,0);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tajikistan','塔吉克斯坦','TJ','TJ',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tanzania','坦桑尼亚','TZ','TZ',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Thailand','泰国','TH','TH',2,2);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Timor-Leste','东帝汶','TLS','TLS',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Togo','多哥','TG','TG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tonga','汤加','TO','TO',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Trinidad and Tobago','特里尼达和多巴哥','TT','TT',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tunisia','突尼斯','TN','TN',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Turkey','土耳其','TR','TR',4,4);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Turkmenistan','土库曼斯坦','TM','TM',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Turks and Caicos Islands','特克斯和凯科斯群岛','TC','TC',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Tuvalu','图瓦卢','TV','TV',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Uganda','乌干达','UG','UG',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Ukraine','乌克兰','UA','UA',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('United Arab Emirates','阿联酋','AE','AE',5,8);");
            // United Kingdom uses SmtCode UK and EmsCode GB. Upgrade13 finds it through UK.
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('United Kingdom','英国','UK','GB',8,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('United States','美国','US','US',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Uruguay','乌拉圭','UY','UY',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Uzbekistan','乌兹别克斯坦','UZ','UZ',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Vanuatu','瓦努阿图','VU','VU',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Vatican City State (Holy See)','梵蒂冈城国（教廷）','VA','VA',5,9);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Venezuela','委内瑞拉','VE','VE',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Vietnam','越南','VN','VN',4,5);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Virgin Islands (British)','英属维尔京群岛','VG','VG',6,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Virgin Islands (U.S.)','美属维尔京群岛','VI','VI',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Wallis And Futuna Islands','瓦利斯群岛和富图纳群岛','WF','WF',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Yemen','也门','YE','YE',5,8);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Yugoslavia','南斯拉夫','YU','YU',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Zambia','赞比亚','ZM','ZM',5,10);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Zanzibar','桑给巴尔','EAZ','EAZ',null,null);");
            builder.AppendLine("insert into [Countries] ([EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values ('Zimbabwe','津巴布韦','ZW','ZW',5,10);");

            // The create and every insert above run as one command on the version's transaction,
            // so they commit or roll back together.
            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级1
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            // Rebuilds SHOP_DBS with a composite primary key on (SHOP_ID, DB_TYPE) using a rename,
            // create, copy, drop sequence, since SQLite's ALTER TABLE cannot add a primary key to
            // an existing table. The copy names all four columns, so the old table must have every
            // one of them. Duplicate (SHOP_ID, DB_TYPE) pairs among the old rows would make the
            // insert fail and roll back version 1.
            StringBuilder builder = new StringBuilder();
            // Renaming first frees the table name for the new layout while keeping the old rows
            // readable for the copy.
            builder.AppendLine("ALTER TABLE [SHOP_DBS] RENAME TO [SHOP_DBS_TMP];");

            builder.AppendLine("CREATE TABLE [SHOP_DBS] (");
            builder.AppendLine("[SHOP_ID] INTEGER NOT NULL,");
            builder.AppendLine("[DB_TYPE] INTEGER NOT NULL,");
            builder.AppendLine("[DB_PATH] NVARCHAR(1000) NOT NULL,");
            builder.AppendLine("[DB_PASSWORD] VARCHAR(100),");
            builder.AppendLine("CONSTRAINT [PK_SHOP_DBS] PRIMARY KEY ([SHOP_ID], [DB_TYPE]));");

            builder.AppendLine("INSERT INTO [SHOP_DBS] ([SHOP_ID],[DB_TYPE],[DB_PATH],[DB_PASSWORD])");
            builder.AppendLine("SELECT [SHOP_ID],[DB_TYPE],[DB_PATH],[DB_PASSWORD] FROM [SHOP_DBS_TMP];");
            // The temporary table is dropped only after the copy has run within the same command.
            builder.AppendLine("DROP TABLE [SHOP_DBS_TMP];");

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级2
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade2(SQLiteTransaction transaction)
        {
            // Rebuilds ONLINE_SHOP in the same way, with SHOP_ID as its primary key and six
            // columns. Columns of the old table outside these six are not carried over. IsDisplay
            // and Sort are not part of this layout; Upgrade9 adds them.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("ALTER TABLE [ONLINE_SHOP] RENAME TO [ONLINE_SHOP_TMP];");

            builder.AppendLine("CREATE TABLE [ONLINE_SHOP] (");
            builder.AppendLine("[SHOP_ID] INTEGER NOT NULL PRIMARY KEY,");
            builder.AppendLine("[SHOP_NAME] VARCHAR(100),");
            builder.AppendLine("[SHOP_TYPE] TINYINT,");
            builder.AppendLine("[SHOP_IDENTITY] varchar(100),");
            builder.AppendLine("[SHOP_URL] VARCHAR(200),");
            builder.AppendLine("[DefaultFromAddress] INTEGER);");

            builder.AppendLine("INSERT INTO [ONLINE_SHOP] ([SHOP_ID],[SHOP_NAME],[SHOP_TYPE],[SHOP_IDENTITY],[SHOP_URL],[DefaultFromAddress])");
            builder.AppendLine("SELECT [SHOP_ID],[SHOP_NAME],[SHOP_TYPE],[SHOP_IDENTITY],[SHOP_URL],[DefaultFromAddress] FROM [ONLINE_SHOP_TMP];");
            builder.AppendLine("DROP TABLE [ONLINE_SHOP_TMP];");

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 升级3
        /// </summary>
        /// <param name="transaction"></param>
        private void Upgrade3(SQLiteTransaction transaction)
        {
            // Rebuilds USER_SHOP with a primary key on (SHOP_ID, USER_ID), so a user can hold a
            // given shop only once. A duplicate pair among the old rows makes the copy fail and
            // rolls back version 3. Upgrade15 later reads the token columns from this table.
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("ALTER TABLE [USER_SHOP] RENAME TO [USER_SHOP_TMP];");

            builder.AppendLine("CREATE TABLE [USER_SHOP] (");
            builder.AppendLine("[SHOP_ID] INTEGER NOT NULL,");
            builder.AppendLine("[USER_ID] INTEGER NOT NULL,");
            builder.AppendLine("[SHOP_RefreshToken] VARCHAR(2000),");
            builder.AppendLine("[SHOP_AccessToken] VARCHAR(2000),");
            builder.AppendLine("[Expired] bool,");
            builder.AppendLine("CONSTRAINT [PK_USER_SHOP] PRIMARY KEY ([SHOP_ID], [USER_ID]));");

            builder.AppendLine("INSERT INTO [USER_SHOP] ([SHOP_ID],[USER_ID],[SHOP_RefreshToken],[SHOP_AccessToken],[Expired])");
            builder.AppendLine("SELECT [SHOP_ID],[USER_ID],[SHOP_RefreshToken],[SHOP_AccessToken],[Expired] FROM [USER_SHOP_TMP];");

            builder.AppendLine("DROP TABLE [USER_SHOP_TMP];");

            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private void Upgrade7(SQLiteTransaction transaction)
        {
            // Puts marks 4 and 5 in place after freeing their titles and short titles. Unlike
            // AddMark, the renames here have no ID filter, and a failure in the probe or in any
            // write is swallowed rather than triggering a rebuild. A MARK table without the
            // expected columns is therefore left as it is, and AddMark in version 8 then rebuilds
            // it through ReCreateMark.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("select ID,TITLE,SHORT_TITLE,ISSYSTEM,ISEXCEPTION,FORECOLOR,BACKGROUND,SORT,MARKTYPE from [MARK] LIMIT 1", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                // Appends a number to any mark that carries mark 4's title, retrying with the next
                // number while the unique constraint rejects the new name. When no row has that
                // title, the update matches nothing and the loop stops on its first try.
                int xx = 1;
                while (true)
                {
                    try
                    {
                        // xx is an int, so joining it into the SQL text produces a plain literal
                        // such as the title followed by 1.
                        using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [TITLE]='纠纷中" + xx + "' where [TITLE] = '纠纷中'", transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    xx++;
                }
                xx = 1;
                while (true)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [SHORT_TITLE]='纠" + xx + "' where [SHORT_TITLE] = '纠'", transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    xx++;
                }
                // The same rename loop runs again for mark 5's title and, below it, for mark 5's
                // short title, each restarting its counter at 1.
                xx = 1;
                while (true)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [TITLE]='买家申请退货" + xx + "' where [TITLE] = '买家申请退货'", transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    xx++;
                }
                xx = 1;
                while (true)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand("update [MARK] set [SHORT_TITLE]='退" + xx + "' where [SHORT_TITLE] = '退'", transaction.Connection, transaction))
                        {
                            command.ExecuteNonQuery();
                            break;
                        }
                    }
                    catch { }
                    xx++;
                }
                // Writes ids 4 and 5 with the same values as the matching seed rows in
                // ReCreateMark, so an upgraded table and a rebuilt table hold equal rows for these
                // ids.
                using (SQLiteCommand command = new SQLiteCommand("Replace INTO [MARK] ([Id],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES (4,'纠纷中','纠',1,1,'#FFFFFF','#E1380F',140,1);", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                using (SQLiteCommand command = new SQLiteCommand("Replace INTO [MARK] ([Id],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES (5,'买家申请退货','退',1,1,'#FFFFFF','#E1380F',150,1);", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// Drops MARK when the probe can read it, then creates the table again and seeds ten marks.
        /// Every existing mark, including user-made ones, is discarded. The drop sits in a try, so
        /// a missing table is no problem, but the create and seed do not. Their failures propagate
        /// through AddMark's catch to the version loop, which rolls back the version.
        /// </summary>
        private static void ReCreateMark(SQLiteTransaction transaction)
        {
            try
            {
                // The probe throws when no MARK table exists, and the catch then skips the drop.
                using (SQLiteCommand command = new SQLiteCommand("select * from [MARK] LIMIT 1", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
                using (SQLiteCommand command = new SQLiteCommand("DROP TABLE [MARK]", transaction.Connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("CREATE TABLE [MARK] (");
            // ON CONFLICT ROLLBACK on the ID key means a plain INSERT with a duplicate ID would
            // roll back the whole enclosing transaction, not just the statement. AddMark and
            // Upgrade7 write with REPLACE INTO, whose conflict resolution overrides this clause.
            builder.AppendLine("  [ID] INTEGER NOT NULL PRIMARY KEY ON CONFLICT ROLLBACK AUTOINCREMENT, ");
            builder.AppendLine("  [TITLE] VARCHAR(100) NOT NULL, ");
            builder.AppendLine("  [SHORT_TITLE] VARCHAR(20) NOT NULL, ");
            builder.AppendLine("  [ISSYSTEM] BOOLEAN NOT NULL, ");
            builder.AppendLine("  [ISEXCEPTION] BOOLEAN NOT NULL, ");
            builder.AppendLine("  [FORECOLOR] varchar(20), ");
            builder.AppendLine("  [BACKGROUND] VARCHAR(20), ");
            builder.AppendLine("  [SORT] INT, ");
            builder.AppendLine("  [MARKTYPE] INT NOT NULL,");
            // Titles and short titles are unique only within one MARKTYPE, so the same title may
            // repeat across types. These constraints are what make the rename loops in AddMark and
            // Upgrade7 move on to the next number.
            builder.AppendLine("  UNIQUE (TITLE, MARKTYPE),");
            builder.AppendLine("  UNIQUE (SHORT_TITLE, MARKTYPE));");
            // Seeded ids 1 to 6 are exception marks with background #E1380F, and ids 100 to 103
            // are non-exception marks with background #388CC7. All are system marks of type 1.
            // AUTOINCREMENT then issues ids above 103 for any mark added without an explicit id.
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 1,'地址异常','地',1,1,'#FFFFFF','#E1380F',110,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 2,'缺货待发','缺',1,1,'#FFFFFF','#E1380F',120,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 3,'买家留言不符','留',1,1,'#FFFFFF','#E1380F',130,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 4,'纠纷中','纠',1,1,'#FFFFFF','#E1380F',140,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 5,'买家申请退货','退',1,1,'#FFFFFF','#E1380F',150,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 6,'冻结中','冻',1,1,'#FFFFFF','#E1380F',160,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 101,'已核对','核',1,0,'#FFFFFF','#388CC7',110,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 102,'已打印地址标签','标',1,0,'#FFFFFF','#388CC7',120,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 103,'已打印拣货单','拣',1,0,'#FFFFFF','#388CC7',130,1);");
            builder.AppendLine("INSERT INTO [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) VALUES ( 100,'出库（扣库存）','出',1,0,'#FFFFFF','#388CC7',140,1);");
            // The create and all ten inserts run as one command inside the caller's transaction.
            using (SQLiteCommand command = new SQLiteCommand(builder.ToString(), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
