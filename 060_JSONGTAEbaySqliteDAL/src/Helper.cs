/*
 * Shared plumbing for the eBay shop databases. Connection factories build unopened connections
 * from the shop's Databases map, one for the shop database and one for the product database. A
 * per-shop AutoResetEvent serves as a write lock. Two small helpers bind parameters and fill
 * DataSets. Text encoders pack marks and attributes into single columns: GetMarks reverses
 * marksJion, Decrypt reverses Encrypt, and the two ItemAttr overloads reverse each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// eBay 店铺库的连接和读写的公共方法
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Keyed by shop name, with a null name sharing the "" key. The dictionary is only accessed
        /// under lock(_locks), and entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, AutoResetEvent> _locks = new Dictionary<string, AutoResetEvent>();

        /// <summary>
        /// 店铺的订单库（EbayOrder.Sql 建的店铺库）
        /// </summary>
        public static SQLiteConnection CreateConnection(ONLINE_SHOP currentShop)
        {
            // The connection is returned unopened. The caller opens and disposes it.
            return new SQLiteConnection(currentShop.Databases[DatabaseType.Shop].ConnectionString);
        }

        /// <summary>
        /// 店铺的商品库
        /// </summary>
        public static SQLiteConnection CreateProductConnection(ONLINE_SHOP currentShop)
        {
            return new SQLiteConnection(currentShop.Databases[DatabaseType.Product].ConnectionString);
        }

        /// <summary>
        /// 同一店铺的各个 DAL 共用的写库锁
        /// </summary>
        public static AutoResetEvent GetCurrentDBLock(string shopName)
        {
            lock (_locks)
            {
                AutoResetEvent handle;
                if (!_locks.TryGetValue(shopName ?? string.Empty, out handle))
                {
                    // The event starts signalled, so the first WaitOne passes at once. An
                    // AutoResetEvent lets one waiter through per Set, so whoever holds it must
                    // call Set when finished, or later writers wait forever.
                    handle = new AutoResetEvent(true);
                    _locks.Add(shopName ?? string.Empty, handle);
                }
                return handle;
            }
        }

        /// <summary>
        /// Parameters are replaced only when param is non-null. With null, any parameters already
        /// on the command stay in place. Every result set is filled, but callers here read only
        /// Tables[0].
        /// </summary>
        public static DataSet GetDataSet(string sql, SQLiteCommand command, SQLiteParameter[] param, CommandType type)
        {
            command.CommandText = sql;
            command.CommandType = type;
            if (param != null)
            {
                command.Parameters.Clear();
                command.Parameters.AddRange(param);
            }
            DataSet ds = new DataSet();
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Unlike GetDataSet, this always clears first, so passing null leaves the command with no
        /// parameters.
        /// </summary>
        public static void AddParameter(SQLiteCommand command, SQLiteParameter[] param)
        {
            command.Parameters.Clear();
            if (param != null)
                command.Parameters.AddRange(param);
        }

        /// <summary>
        /// 库中的标签串（“yyMMddHHmm”+标签号，以 | 分隔，时间可无）转成标签
        /// </summary>
        public static IList<MemberMark> GetMarks(string marks, Mark[] allMarks)
        {
            var result = new List<MemberMark>();
            foreach (string token in marks.Split('|'))
            {
                // Empty tokens, tokens with any non-digit, and ids with no matching Mark are
                // skipped. The remaining marks keep the order of the string.
                if (token.Length == 0 || !token.All(char.IsDigit))
                    continue;
                // A digits-only token longer than 10 characters is split into a 10-digit time and
                // an id. For example, ten time digits followed by "7" gives id 7 with a time,
                // while "5" alone gives id 5 and no time.
                string stamp = token.Length > 10 ? token.Substring(0, 10) : null;
                int id = Convert.ToInt32(stamp == null ? token : token.Substring(10));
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
            // A null collection gives null, while an empty collection gives "".
            if (marks == null)
                return null;
            // Each mark becomes its optional 10-digit time followed by SeqId, and the marks are
            // joined with "|". A mark without a time and SeqId 5 becomes "5", which GetMarks reads
            // back as id 5 with no time.
            return string.Join("|", marks.Select(s => (s.MarkDateTime.HasValue ? s.MarkDateTime.Value.ToString("yyMMddHHmm") : string.Empty) + s.SeqId));
        }

        /// <summary>
        /// 属性对（名称、值）存成一列的文字
        /// </summary>
        public static string Encrypt(string[][] pairs)
        {
            // The pairs are stored as a JSON array of arrays, e.g. [["Color","Red"]].
            return JsonConvert.SerializeObject(pairs);
        }

        /// <summary>
        /// Encrypt 存的文字读回属性对；空的列为 null
        /// </summary>
        public static string[][] Decrypt(string source)
        {
            // Null or whitespace input gives null, not an empty array.
            if (string.IsNullOrWhiteSpace(source))
                return null;
            return JsonConvert.DeserializeObject<string[][]>(source);
        }
        /// <summary>
        /// 商品的属性（名称和值）存成一列的文字
        /// </summary>
        public static string ItemAttr(EbayItemAttr[] attrs)
        {
            if (attrs == null)
                return null;
            // Only the five data fields are written. The Product back-reference is left out, and
            // the reading overload sets it again. A null array gives null.
            return JsonConvert.SerializeObject(attrs.Select(a => new ItemAttrData { Name = a.Name, Value = a.Value, MaxValues = a.MaxValues, MinValues = a.MinValues, IsCustom = a.IsCustom }));
        }

        /// <summary>
        /// ItemAttr 存的文字读回属性，属性属于 product
        /// </summary>
        public static EbayItemAttr[] ItemAttr(string source, EbayItemBusinessProduct product)
        {
            if (string.IsNullOrWhiteSpace(source))
                return null;
            // Every attribute read back gets Product set to the given product.
            return JsonConvert.DeserializeObject<ItemAttrData[]>(source)
                .Select(a => new EbayItemAttr { Name = a.Name, Value = a.Value, MaxValues = a.MaxValues, MinValues = a.MinValues, IsCustom = a.IsCustom, Product = product }).ToArray();
        }

        /// <summary>
        /// This is the private JSON shape shared by both ItemAttr overloads. Renaming a property
        /// would make previously stored text read back with default values.
        /// </summary>
        private class ItemAttrData
        {
            public string Name { get; set; }
            public string[] Value { get; set; }
            public int MaxValues { get; set; }
            public int MinValues { get; set; }
            public bool IsCustom { get; set; }
        }
    }
}
