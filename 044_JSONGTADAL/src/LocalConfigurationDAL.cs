/*
 * Stores and retrieves string settings as key/value rows in the LocalConfiguration table of the
 * user SQLite database, using parameterized SQL through SqliteHelper. Read and Save share the same
 * key check and connection string, so a value saved under a key is read back by that same key.
 */
using System;
using System.Data.SQLite;
using JSON.GTA.IDAL;
using JSON.GTA.Entity;
using System.Data;
namespace JSON.GTA.DAL
{
    /// <summary>
    /// 本地化数据库访问
    /// </summary>
    public class LocalConfigurationDAL : ILocalConfigurationDAL
    {
        /// <summary>
        /// 读取配置
        /// </summary>
        public string Read(string key)
        {
            // Keys that are empty or only whitespace are rejected as well, with
            // ArgumentNullException rather than ArgumentException.
            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException("key");
            };
            string sql = @"select [Value] from LocalConfiguration where [Key] =@Key";
            SQLiteParameter[] paramArray =new SQLiteParameter[]{
                new SQLiteParameter("@Key",DbType.String){Value=key}
            };
            // The as-cast gives null when no row matches or the scalar is not a string, so a
            // missing key returns null instead of throwing.
            return SqliteHelper.ExecuteScalar(DatabaseInfo.UserDB.ConnectionString, CommandType.Text, sql, paramArray) as string;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void Save(string key, string value)
        {
            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException("key");
            };
            // SQLite REPLACE deletes any row that conflicts on a unique constraint before
            // inserting. So if [Key] is unique, a repeated save overwrites the value and resets
            // CreateTime to now.
            string sql = @"replace into LocalConfiguration ([Key],[Value],[CreateTime]) values (@Key,@Value,@CreateTime);";
            SQLiteParameter[] paramArray = new SQLiteParameter[]{
                new SQLiteParameter("@Key",DbType.String){Value=key},
                new SQLiteParameter("@Value",DbType.String){Value=value},
                new SQLiteParameter("@CreateTime",DbType.DateTime){Value=DateTime.Now}
            };
            SqliteHelper.ExecuteNonQuery(DatabaseInfo.UserDB.ConnectionString, CommandType.Text, sql, paramArray);
        }
    }
}
