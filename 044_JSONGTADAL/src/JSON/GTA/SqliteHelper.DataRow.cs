/*
 * Adds a reader helper that owns its connection, and DataRow extensions that read a column as a
 * string or a value type. A missing column or DBNull becomes null or a default given by the
 * caller.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace JSON.GTA
{
    /// <summary>
    /// 读取器与 DataRow 的取值：列不存在或为 DBNull 时取默认值
    /// </summary>
    public static partial class SqliteHelper
    {
        /// <summary>
        /// 执行查询，返回的读取器关闭时连接随之关闭
        /// </summary>
        public static SQLiteDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // The connection is not in a using block. On success the reader owns it through
            // CloseConnection, and the catch closes it only when opening or executing fails.
            var conn = new SQLiteConnection(connectionString);
            try
            {
                conn.Open();
                // Disposing the command after ExecuteReader returns leaves the reader and its
                // connection open, so the caller must dispose the reader.
                using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                conn.Close();
                throw;
            }
        }

        private static object Value(DataRow row, string name)
        {
            if (!row.Table.Columns.Contains(name))
                return null;
            var val = row[name];
            return val == DBNull.Value ? null : val;
        }

        public static string GetString(this DataRow row, string name)
        {
            var val = Value(row, name);
            return val == null ? null : val.ToString();
        }

        public static T? GetValue<T>(this DataRow row, string name) where T : struct
        {
            var val = Value(row, name);
            if (val == null)
                return null;
            if (val is T)
                return (T)val;
            // Values of another type are converted, so a SQLite Int64 value read as int gives an
            // int. A value that cannot be converted, or is too large for T, throws.
            return (T)Convert.ChangeType(val, typeof(T));
        }

        public static T GetValue<T>(this DataRow row, string name, T defaultValue) where T : struct
        {
            // The default applies only when the column is missing or DBNull, not when the
            // conversion fails.
            return row.GetValue<T>(name) ?? defaultValue;
        }

        public static int ToInt32(this DataRow row, string name, int defaultValue = 0)
        {
            return row.GetValue<int>(name, defaultValue);
        }

        public static long ToInt64(this DataRow row, string name, long defaultValue = 0)
        {
            return row.GetValue<long>(name, defaultValue);
        }

        public static bool ToBoolean(this DataRow row, string name, bool defaultValue = false)
        {
            return row.GetValue<bool>(name, defaultValue);
        }

        public static double ToDouble(this DataRow row, string name, double defaultValue = 0)
        {
            return row.GetValue<double>(name, defaultValue);
        }
    }
}
