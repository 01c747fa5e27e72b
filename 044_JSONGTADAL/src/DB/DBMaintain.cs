using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 数据库统护
    /// </summary>
    public abstract class DBMaintain : Maintain
    {
        /// <summary>
        /// 资源名称
        /// </summary>
        private readonly string _resourceName;

        /// <summary>
        /// 最新版本
        /// </summary>
        protected readonly int _latestVersion;

        /// <summary>
        /// sql脚本
        /// </summary>
        private string _sqlScripts;

        /// <summary>
        /// 构建实例
        /// </summary>
        /// <param name="latestVersion">最新版本</param>
        /// <param name="resourceName">资源名称</param>
        public DBMaintain(
            int latestVersion,
            string resourceName)
        {
            // Zero is accepted. Create then leaves user_version untouched, and Upgrade finds no
            // version to apply, since the stored version plus one is already above it.
            if (latestVersion < 0) throw new ArgumentOutOfRangeException("latestVersion");
            if (string.IsNullOrEmpty(resourceName)) throw new ArgumentNullException("resourceName");
            this._resourceName = resourceName;
            this._latestVersion = latestVersion;
        }

        /// <summary>
        /// sql脚本
        /// </summary>
        protected string SqlScripts
        {
            get
            {
                // The script is loaded on first access only; later reads return the cached text.
                if (this._sqlScripts == null)
                    ReadSqlScripts();
                return this._sqlScripts;
            }
        }

        /// <summary>
        /// 读取脚本
        /// </summary>
        private void ReadSqlScripts()
        {
            // The resource is looked up under a fixed prefix, so a name of "CaiNiao.Sql" is
            // fetched as "JSON.GTA.DAL.DB.Resources.CaiNiao.Sql" from this assembly.
            using (Stream ss = AssemblyUtility.GetFileFromAssembly(
                Assembly.GetExecutingAssembly(), "JSON.GTA.DAL.DB.Resources." + this._resourceName
            ))
            using (StreamReader sr = new StreamReader(ss))
                this._sqlScripts = sr.ReadToEnd();
        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="info">数据库信息</param>
        protected virtual DatabaseInfo Create(DatabaseInfo info)
        {
            this.Message = lang.StartCreateDatabase;

            // An existing file is never overwritten; Create writes to the first free numbered name
            // beside it instead. This is the case when Upgrade's Rebuild choice calls in with the
            // current file.
            if (File.Exists(info.FullFilePath))
            {
                string path = Path.GetDirectoryName(info.FullFilePath);
                // Trailing digits are stripped so numbering restarts from the bare name: for
                // "Shop3.db" the loop tries "Shop.db", then "Shop1.db", "Shop2.db" and so on until
                // one does not exist.
                string name = Regex.Replace(Path.GetFileNameWithoutExtension(info.FullFilePath), @"\d+$", string.Empty);
                string extn = Path.GetExtension(info.FullFilePath);
                int i = 0;
                string file, newfilename;
                do
                {
                    if (i > 0) newfilename = name + i.ToString() + extn;
                    else newfilename = name + extn;
                    file = Path.Combine(path, newfilename);
                    i++;
                } while (File.Exists(file));
                // The returned info points at the new name, built from FilePath's directory and
                // keeping the old password, so the caller learns where the database was actually
                // written.
                info = new DatabaseInfo(Path.Combine(Path.GetDirectoryName(info.FilePath), newfilename), info.Password);
            }
            else
            {
                string dirpath = Path.GetDirectoryName(info.FullFilePath);
                if (!Directory.Exists(dirpath)) Directory.CreateDirectory(dirpath);
            }

            SQLiteConnection.CreateFile(info.FullFilePath);

            // auto_vacuum is set on a separate connection before any table exists, because SQLite
            // only lets it change on an empty database. The empty password works because the file
            // was just created.
            using (var connection = new SQLiteConnection(DatabaseInfo.GenConnectionString(info.FullFilePath, string.Empty, false)))
            {
                connection.Open();
                using (var command = new SQLiteCommand("PRAGMA auto_vacuum = 1;", connection))
                    command.ExecuteNonQuery();
            }

            using (var connection = new SQLiteConnection(DatabaseInfo.GenConnectionString(info.FullFilePath, string.Empty, false)))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                    try
                    {
                        // The whole script is one command text, so all its statements run in this
                        // single transaction.
                        using (var command = new SQLiteCommand(SqlScripts, connection))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }

                        // Stamping the latest version means a later Upgrade starts after it, so a
                        // freshly created file never runs the subclass steps.
                        if (this._latestVersion > 0)
                            this.SetUserVersion(connection, transaction, this._latestVersion);

                        // The password is applied last, after the schema and version have been
                        // written over the unencrypted connection.
                        if (!string.IsNullOrEmpty(info.Password))
                            connection.ChangePassword(info.Password);
                        transaction.Commit();
                    }
                    catch
                    {
                        // A failure is rolled back and not rethrown, so the caller still receives
                        // info.
                        transaction.Rollback();
                    }
                    finally
                    {
                        connection.Close();
                    }
            }

            return info;
        }

        /// <summary>
        /// 升级数据库
        /// </summary>
        /// <param name="info">数据库信息</param>
        protected DatabaseInfo Upgrade(DatabaseInfo info)
        {
            this.Message = lang.StartUpgradeDatabase;

            // The outer loop repeats the whole attempt when a failure outside a single step, such
            // as opening the file or reading its version, ends in a Retry choice.
            while (true)
                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(info.ConnectionString))
                    {
                        connection.Open();

                        try
                        {
                            // user_version holds the last applied version. A stored 5 with a
                            // latest version of 8 runs steps 6, 7 and 8; a new file reads 0.
                            int currentVersion = GetUserVersion(connection) + 1;

                            while (currentVersion <= this._latestVersion)
                            {
                                // Each step gets its own transaction, so steps committed before a
                                // failure stay applied.
                                using (var transaction = connection.BeginTransaction())
                                    try
                                    {
                                        this.Upgrade(transaction, currentVersion);
                                        // The version stamp shares the step's transaction, so a
                                        // step and its number commit or roll back together.
                                        this.SetUserVersion(connection, transaction, currentVersion);
                                        transaction.Commit();
                                    }
                                    catch (Exception ex)
                                    {
                                        transaction.Rollback();

                                        this.Message = string.Format(lang.UpgradeFailMessage, ex.Message, info.FullFilePath);

                                        // The user's choice is read from SelectKind once
                                        // BeginSelect returns.
                                        this.BeginSelect();

                                        switch (this.SelectKind)
                                        {
                                            case SelectKinds.Retry:
                                                // This continue belongs to the inner while, so it
                                                // skips the increment below and reruns the same
                                                // version on the still-open connection.
                                                continue;
                                            case SelectKinds.Rebuild:
                                                // Create sees the existing file and builds a new
                                                // numbered one, whose info is returned; the finally
                                                // block still closes this connection.
                                                return this.Create(info);
                                            case SelectKinds.Ignore:
                                                // The failed version is stamped outside any
                                                // transaction, so its changes stay unapplied but the
                                                // loop moves on to the following version.
                                                this.SetUserVersion(connection, null, currentVersion);
                                                break;
                                        }
                                    }

                                // Any other choice also reaches here, moving on without stamping
                                // the failed version.
                                currentVersion++;
                            }
                        }
                        finally
                        {
                            connection.Close();
                        }
                    }

                    break;
                }
                catch (Exception ex)
                {
                    this.Message = string.Format(lang.UpgradeFailMessage, ex.Message, info.FullFilePath);

                    this.BeginSelect();

                    switch (this.SelectKind)
                    {
                        case SelectKinds.Retry:
                            // Retrying reopens the file and rereads user_version, so steps already
                            // committed are not run again.
                            continue;
                        case SelectKinds.Rebuild:
                            return this.Create(info);
                        default:
                            // Any other choice gives up and hands back info unchanged.
                            return info;
                    }
                }

            return info;
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="transaction">事务</param>
        /// <param name="version">版本号</param>
        protected virtual void Upgrade(SQLiteTransaction transaction, int version)
        {
            if (version > this._latestVersion && version <= 0) throw new ArgumentOutOfRangeException("version");
        }

        /// <summary>
        /// 设置版本
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        /// <param name="version"></param>
        protected void SetUserVersion(SQLiteConnection connection, SQLiteTransaction transaction, int version)
        {
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA user_version = " + version, connection))
            {
                // A null transaction, as passed by the Ignore path, runs the statement on its own.
                if (transaction != null)
                    command.Transaction = transaction;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 获取版本
        /// </summary>
        protected int GetUserVersion(SQLiteConnection connection)
        {
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA user_version", connection))
                return int.Parse(command.ExecuteScalar().ToString());
        }

        /// <summary>
        /// 生成随机数
        /// </summary>
        /// <param name="digit"></param>
        protected string GenRandom(int digit)
        {
            string chars = "abcdefghigklmnopqrstuvwxyz1234567890ABCDEFGHIGKLMNOPQRSTUVWXYZ";
            StringBuilder sb = new StringBuilder();
            // Each of the digit characters is picked independently from chars; a digit of 0 or
            // less returns an empty string.
            Random ran = new Random();
            for (int i = 0; i < digit; i++)
                sb.Append(chars[ran.Next(chars.Length)]);
            return sb.ToString();
        }
    }
}
