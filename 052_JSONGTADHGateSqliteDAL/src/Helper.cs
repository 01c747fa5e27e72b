/*
 * Helpers for the shop order SQLite database. They open a connection whose DATETIME columns are
 * read and written as DateTime ticks, and run a caller's command into a DataSet. They also convert
 * raw column values and ticks to and from nullable times and numbers. Mark lists are packed into
 * one "|"-separated text column, and attribute groups are stored as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.DHGate.SqliteDAL
{
    /// <summary>
    /// DHGate 店铺订单库（044 ShopDBMaintain.DHGateOrder 建的店铺库）的连接和读写的公共方法
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 店铺的订单库
        /// </summary>
        public static SQLiteConnection CreateOrderCollection(ONLINE_SHOP currentShop)
        {
            // 时间列（DATETIME）存的是 DateTime.Ticks
            return new SQLiteConnection(currentShop.Databases[DatabaseType.Shop].ConnectionString + ";DateTimeFormat=Ticks");
        }

        /// <summary>
        /// Reuses the caller's command, overwriting its text, type and parameters, so one command
        /// can run several queries in turn. The caller keeps the command and its connection and
        /// must dispose them. The adapter is disposed here, and the filled DataSet is returned.
        /// </summary>
        public static DataSet GetDataSet(string sql, SQLiteCommand command, SQLiteParameter[] param, CommandType type)
        {
            command.CommandText = sql;
            command.CommandType = type;
            AddParameters(command, param);
            DataSet ds = new DataSet();
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        public static void AddParameters(SQLiteCommand command, SQLiteParameter[] param)
        {
            // Parameters are cleared first so those from an earlier query on the same command do
            // not carry over. A null array leaves the command with no parameters.
            command.Parameters.Clear();
            if (param != null)
                command.Parameters.AddRange(param);
        }

        /// <summary>
        /// 库中的时间（DateTime.Ticks）转成时间；0 或空为 null
        /// </summary>
        public static DateTime? ToTicks(long ticks)
        {
            // A value of 0 (an empty column read through ToInt64) or any negative number gives
            // null. Any other value becomes a DateTime with that tick count.
            return ticks <= 0 ? (DateTime?)null : new DateTime(ticks);
        }

        /// <summary>
        /// 时间转成库中的 Ticks；null 存为 NULL
        /// </summary>
        public static long? ToTicks(DateTime? time)
        {
            // Null gives a null long, so the column is written as NULL rather than 0.
            return time.HasValue ? time.Value.Ticks : (long?)null;
        }

        /// <summary>
        /// 列值转成 long；NULL 为 0，时间列为其 Ticks
        /// </summary>
        public static long ToInt64(this object value)
        {
            // The provider may hand back a DateTime for a ticks column, so its Ticks is returned
            // directly. Convert.ToInt64 would throw InvalidCastException on a DateTime.
            if (value is DateTime)
                return ((DateTime)value).Ticks;
            // Null and DBNull give 0. Numeric text such as "42" is parsed, and non-numeric text
            // throws FormatException.
            return value == null || value is DBNull ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 列值转成 double；NULL 为 null
        /// </summary>
        public static double? ToDouble(this object value)
        {
            // Null and DBNull give null rather than 0, so a missing value stays distinguishable
            // from zero.
            return value == null || value is DBNull ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 库中的标签串（“yyMMddHHmm”+标签号，以 | 分隔，时间可无）转成标签
        /// </summary>
        public static IList<MemberMark> GetMarks(string marks, Mark[] allMarks)
        {
            var result = new List<MemberMark>();
            // The marks text must not be null, since Split is called on it directly.
            foreach (string token in marks.Split('|'))
            {
                // Empty tokens, from "||" or a leading or trailing "|", are skipped, as is any
                // token with a non-digit character.
                if (token.Length == 0 || !token.All(char.IsDigit))
                    continue;
                // Only a token longer than 10 digits carries a stamp. For a 12-digit token the
                // first 10 digits are the stamp and the last 2 are the id. A token of 10 or fewer
                // digits is read whole as the id, and an id beyond the int range throws
                // OverflowException.
                string stamp = token.Length > 10 ? token.Substring(0, 10) : null;
                int id = Convert.ToInt32(stamp == null ? token : token.Substring(10));
                // Ids not found in allMarks are dropped silently. If ids repeat, the first
                // matching Mark wins.
                Mark m = allMarks.FirstOrDefault(s => s.Id == id);
                if (m == null)
                    continue;
                result.Add(new MemberMark
                {
                    SeqId = m.Id,
                    Title = m.Title,
                    ShortTitle = m.ShortTitle,
                    Background = m.Background,
                    Foreground = m.Foreground,
                    Sort = m.Sort,
                    IsSystem = m.IsSystem,
                    MType = m.Type,
                    MarkDateTime = stamp == null ? (DateTime?)null : DateTime.ParseExact(stamp, "yyMMddHHmm", CultureInfo.InvariantCulture)
                });
            }
            return result;
        }

        /// <summary>
        /// 标签转成库中的标签串（GetMarks 的反向）
        /// </summary>
        public static string marksJion(MarkCollection marks)
        {
            if (marks == null)
                return null;
            // Each mark is written as its stamp, if it has one, followed by its SeqId, so GetMarks
            // can read it back. A mark without a time is written as the bare id. An empty
            // collection gives an empty string.
            return string.Join("|", marks.Select(s => (s.MarkDateTime.HasValue ? s.MarkDateTime.Value.ToString("yyMMddHHmm") : string.Empty) + s.SeqId));
        }

        /// <summary>
        /// 属性组存成一列的文字
        /// </summary>
        public static string Encrypt(string[][] values)
        {
            // The jagged array is stored as JSON text, for example [["a","b"],["c"]].
            return JsonConvert.SerializeObject(values);
        }

        /// <summary>
        /// Encrypt 存的文字读回属性组；空的列为 null
        /// </summary>
        public static string[][] Decrypt(string source)
        {
            // Null, empty or whitespace text gives null. Text that is not valid JSON for
            // string[][] throws from Json.NET.
            if (string.IsNullOrWhiteSpace(source))
                return null;
            return JsonConvert.DeserializeObject<string[][]>(source);
        }
    }
}
