/*
 * Extension helpers that turn .NET values into SQL parameter values or quoted literals, and that
 * read typed column values from a SQLiteDataReader by column name. The typed readers all route
 * through GetValue<T>, which maps a database NULL to a null result. The overloads that take a
 * default value replace that null with the caller's fallback.
 */
using System;
using System.Data.SQLite;

namespace JSON.GTA
{
    public static partial class SqliteHelper
    {
        public static object ToSqlParamterValue(this string val)
        {
            // Blank or whitespace-only text is stored as NULL; other text is trimmed, so '  ab '
            // is stored as 'ab'.
            if (string.IsNullOrWhiteSpace(val))
                return System.DBNull.Value;
            else
                return val.Trim();
        }

        public static object ToSqlParamterValue<T>(this Nullable<T> val) where T : struct
        {
            // A Nullable without a value becomes DBNull, so the parameter writes NULL.
            if (val == null)
                return System.DBNull.Value;
            else
                return val.Value;
        }

        public static string ToSqlValue(this string val)
        {
            // Null becomes the unquoted keyword null. Other text is wrapped in single quotes with
            // each inner quote doubled, so O'Neil becomes 'O''Neil'.
            if(val==null)
                return "null";
            return string.Format("'{0}'",val.Replace("'", "''"));
        }

        #region 数据类型转换

        public static string GetString(this SQLiteDataReader dataReader, string name)
        {
            // The as cast yields null both for DBNull and for any value that is not a string.
            return dataReader[name] as string;
        }

        public static T? GetValue<T>(this SQLiteDataReader dataReader, string name) where T : struct
        {
            var val = dataReader[name];
            if (val == System.DBNull.Value)
                return null;
            // A value already of type T is unboxed directly. Otherwise Convert.ChangeType converts
            // it, such as an Int64 column read as int, and it throws if the value cannot be
            // converted.
            if (val is T)
                return (T)val;
            else
                return (T)System.Convert.ChangeType(val, typeof(T));
        }

        public static T GetValue<T>(this SQLiteDataReader dataReader, string name, T defaultValue) where T : struct
        {
            var val = GetValue<T>(dataReader, name);
            // Only a database NULL reaches this branch, so a stored zero or false is returned as
            // is and not replaced by the default.
            if (val == null)
                return defaultValue;
            else
                return val.Value;
        }

        public static long? GetInt64(this SQLiteDataReader dataReader, string name)
        {
            return dataReader.GetValue<Int64>(name);
        }

        public static long GetInt64(this SQLiteDataReader dataReader, string name, Int64 defaultValue)
        {
            return dataReader.GetValue<Int64>(name, defaultValue);
        }

        public static Guid GetGuid(this SQLiteDataReader dataReader, string name, Guid defaultValue)
        {
            return dataReader.GetValue<Guid>(name, defaultValue);
        }

        public static DateTime? GetDateTime(this SQLiteDataReader dataReader, string name)
        {
            return dataReader.GetValue<DateTime>(name);
        }

        public static DateTime GetDateTime(this SQLiteDataReader dataReader, string name, DateTime defaultValue)
        {
            return dataReader.GetValue<DateTime>(name, defaultValue);
        }

        public static bool? GetBoolean(this SQLiteDataReader dataReader, string name)
        {
            return dataReader.GetValue<Boolean>(name);
        }

        public static bool GetBoolean(this SQLiteDataReader dataReader, string name, bool defaultValue)
        {
            return dataReader.GetValue<Boolean>(name, defaultValue);
        }

        public static byte GetByte(this SQLiteDataReader dataReader, string name, byte defaultValue)
        {
            return dataReader.GetValue<byte>(name, defaultValue);
        }
        public static byte? GetByte(this SQLiteDataReader dataReader, string name)
        {
            return dataReader.GetValue<byte>(name);
        }

        public static double GetDouble(this SQLiteDataReader dataReader, string name, double defaultValue)
        {
            return dataReader.GetValue<double>(name, defaultValue);
        }
        public static double? GetDouble(this SQLiteDataReader dataReader, string name)
        {
            return dataReader.GetValue<double>(name);
        }

        public static decimal GetDecimal(this SQLiteDataReader dataReader, string name, decimal defaultValue)
        {
            return dataReader.GetValue<decimal>(name, defaultValue);
        }
        public static decimal? GetDecimal(this SQLiteDataReader dataReader, string name)
        {
            return dataReader.GetValue<decimal>(name);
        }
        #endregion
    }
}
