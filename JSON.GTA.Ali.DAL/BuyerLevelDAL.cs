/*
 * Stores one account level per buyer login in a SQLite table that this class creates itself. Open
 * passes no embedded script to Db.Open and then runs EnsureSchema with its own CREATE statement,
 * so the table check runs on every open rather than once. Reads take no lock, while writes take
 * the per-database lock from Db.
 */
using System;
using System.Data.SQLite;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 买家等级（速卖通登录名 -> 账号等级），存于 AliBuyerLevel.db（044 建的空库），各店铺共用。
    /// </summary>
    public interface IAliBuyerLevelDAL
    {
        /// <summary>取买家的等级；没有记录时为 null</summary>
        string GetBuyerLevel(string loginId);

        /// <summary>保存买家的等级，已有的替换</summary>
        void SaveOrReplate(string loginId, string level);
    }

    public class AliBuyerLevelDAL : IAliBuyerLevelDAL
    {
        private const string Script = "CREATE TABLE IF NOT EXISTS [ALI_BUYER_LEVEL] ([LOGINID] varchar(100) PRIMARY KEY NOT NULL, [ACCOUNTLEVEL] varchar(63), [UPDATETIME] datetime)";

        private readonly string _connectionString;

        public AliBuyerLevelDAL()
            : this(DatabaseInfo.AliBuyerLevel.ConnectionString)
        {
        }

        public AliBuyerLevelDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        private SQLiteConnection Open()
        {
            var connection = Db.Open(_connectionString, null);
            Db.EnsureSchema(connection, Script);
            return connection;
        }

        public string GetBuyerLevel(string loginId)
        {
            // A blank login skips the database and returns null, the same result as a login with
            // no row.
            if (string.IsNullOrWhiteSpace(loginId))
                return null;
            using (var connection = Open())
            using (var command = new SQLiteCommand("select ACCOUNTLEVEL from ALI_BUYER_LEVEL where LOGINID = @LoginId", connection))
            {
                command.Parameters.AddWithValue("@LoginId", loginId);
                // The cast gives null both when no row exists and when the level is NULL.
                return command.ExecuteScalar() as string;
            }
        }

        public void SaveOrReplate(string loginId, string level)
        {
            if (string.IsNullOrWhiteSpace(loginId))
                return;
            lock (Db.GetLock(_connectionString))
            using (var connection = Open())
            using (var command = new SQLiteCommand("insert or replace into ALI_BUYER_LEVEL (LOGINID, ACCOUNTLEVEL, UPDATETIME) values (@LoginId, @Level, @Time)", connection))
            {
                command.Parameters.AddWithValue("@LoginId", loginId);
                command.Parameters.AddWithValue("@Level", level);
                command.Parameters.AddWithValue("@Time", DateTime.Now);
                command.ExecuteNonQuery();
            }
        }
    }

    public partial class DALFactory
    {
        /// <summary>
        /// 买家等级的数据层（AliBuyerLevel.db）。
        /// </summary>
        public IAliBuyerLevelDAL CreateBuyerLevelDAL()
        {
            // Returns a new object on every call, and that object holds only the connection
            // string.
            return new AliBuyerLevelDAL();
        }
    }
}
