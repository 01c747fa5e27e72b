/*
 * Typed readers for DataRow columns that return nullable values, all going through GetValue<T>.
 * Two array helpers sit beside them: GetArray splits a stored string on a separator, and the
 * string[] ToInt32 turns those pieces into ints.
 */
using System;
using System.Data;
using System.Linq;

namespace JSON.GTA.Magento.SQLiteDAL
{
    /// <summary>
    /// 本程序集读行的写法：空值（列不存在或 DBNull）取 null，数组列以分隔符连接保存。
    /// 与 JSON.GTA.SqliteHelper 同名，本命名空间内优先。
    /// </summary>
    static class DataRowExtensions
    {
        public static int? ToInt32(this DataRow row, string name)
        {
            return row.GetValue<int>(name);
        }

        public static double? ToDouble(this DataRow row, string name)
        {
            return row.GetValue<double>(name);
        }

        public static bool? ToBoolean(this DataRow row, string name)
        {
            return row.GetValue<bool>(name);
        }

        public static byte? ToByte(this DataRow row, string name)
        {
            return row.GetValue<byte>(name);
        }

        public static DateTime? ToDateTime(this DataRow row, string name)
        {
            return row.GetValue<DateTime>(name);
        }

        public static string[] GetArray(this DataRow row, string name, char separator)
        {
            var value = row.GetString(name);
            // Null or empty text gives null, not an empty array. RemoveEmptyEntries drops blank
            // pieces, so "3,,5," split on ',' gives "3" and "5".
            return String.IsNullOrEmpty(value) ? null : value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static int[] ToInt32(this string[] values)
        {
            // Unlike the row readers, a piece that is not an integer throws instead of giving
            // null.
            return values == null ? null : values.Select(Int32.Parse).ToArray();
        }
    }
}
