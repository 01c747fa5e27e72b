/*
 * Opens SQLite connections for the DAL classes, keeps their schema up to date, and offers small
 * helpers for running SQL and reading DataRow values. Open creates the database folder and opens
 * the connection. The first time a connection string is used with a given embedded script, Open
 * runs EnsureSchema under that database's lock and remembers the pair for the rest of the process.
 * Command turns a dictionary or an object's properties into @-parameters, and the other SQL
 * helpers build on it. Callers own and dispose each connection Open returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 速卖通本地库的访问助手：按连接串打开 SQLite 库，第一次打开时按内嵌的建库脚本补齐表和列
    /// （脚本全部是 CREATE ... IF NOT EXISTS，已有的库只补缺的列，数据不动）。
    /// 每个库一把锁，同一个库的写操作依次进行。
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Holds one lock object per connection string, with strings compared ignoring case. The
        /// same object guards schema setup here and writes in the DAL classes, but only within this
        /// process.
        /// </summary>
        private static readonly Dictionary<string, object> _locks = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _ensured = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Caches embedded script text by resource name, so each resource is read at most once.
        /// </summary>
        private static readonly Dictionary<string, string> _scripts = new Dictionary<string, string>();

        /// <summary>订单库脚本（033 的 order.txt）</summary>
        public const string OrderScript = "JSON.GTA.Ali.DAL.order.txt";
        /// <summary>产品库脚本（033 的 Ali.txt）</summary>
        public const string ProductScript = "JSON.GTA.Ali.DAL.Ali.txt";
        /// <summary>公共库、共享库的脚本</summary>
        public const string CommonScript = "JSON.GTA.Ali.DAL.AliCommon.txt";

        public static object GetLock(string connectionString)
        {
            lock (_locks)
            {
                object value;
                if (!_locks.TryGetValue(connectionString, out value))
                {
                    value = new object();
                    _locks[connectionString] = value;
                }
                return value;
            }
        }

        /// <summary>
        /// 打开连接；库文件所在目录不存在时先建目录，库第一次打开时补齐脚本里的表和列。
        /// </summary>
        public static SQLiteConnection Open(string connectionString, string script)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                throw new ArgumentNullException("connectionString");
            EnsureDirectory(connectionString);
            var connection = new SQLiteConnection(connectionString);
            connection.Open();
            if (script != null)
            {
                // The key includes the script, so one database opened with two different scripts
                // is checked once per script.
                string key = connectionString + "|" + script;
                bool ensured;
                // Two threads may both see the key missing, and the database lock then runs their
                // schema checks one after the other.
                lock (_ensured) ensured = _ensured.Contains(key);
                if (!ensured)
                {
                    lock (GetLock(connectionString))
                    {
                        EnsureSchema(connection, GetScript(script));
                    }
                    // The pair is marked only after EnsureSchema returns, so a script that throws
                    // is tried again on the next Open.
                    lock (_ensured) _ensured.Add(key);
                }
            }
            return connection;
        }

        private static void EnsureDirectory(string connectionString)
        {
            var builder = new SQLiteConnectionStringBuilder(connectionString);
            string file = builder.DataSource;
            if (string.IsNullOrWhiteSpace(file) || file == ":memory:")
                return;
            // GetFullPath resolves a relative data source against the current directory, so
            // data\x.db becomes <current dir>\data\x.db.
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        private static string GetScript(string name)
        {
            lock (_scripts)
            {
                string text;
                if (!_scripts.TryGetValue(name, out text))
                {
                    // The name must be the full manifest resource name, in the form the constants
                    // above use.
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                    {
                        if (stream == null)
                            throw new InvalidOperationException("缺少建库脚本：" + name);
                        using (var reader = new StreamReader(stream))
                            text = reader.ReadToEnd();
                    }
                    _scripts[name] = text;
                }
                return text;
            }
        }

        /// <summary>
        /// Matches a whole CREATE TABLE IF NOT EXISTS statement. With Singleline, the greedy body
        /// and the trailing $ take everything up to the last closing parenthesis, so parentheses
        /// inside column types stay in the body.
        /// </summary>
        private static readonly Regex CreateTableRegex = new Regex(@"CREATE\s+TABLE\s+IF\s+NOT\s+EXISTS\s+\[?(?<name>\w+)\]?\s*\((?<body>.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// 逐条执行脚本；表已存在时把脚本中有而库中没有的列补上（主键列除外）。
        /// </summary>
        internal static void EnsureSchema(SQLiteConnection connection, string script)
        {
            // Statements are cut at every semicolon, and blank pieces, such as the one after the
            // final semicolon, are skipped.
            foreach (string raw in script.Split(';'))
            {
                string statement = raw.Trim();
                if (statement.Length == 0)
                    continue;
                var match = CreateTableRegex.Match(statement);
                if (match.Success)
                {
                    string table = match.Groups["name"].Value;
                    var existing = GetColumns(connection, table);
                    if (existing.Count > 0)
                    {
                        foreach (var column in SplitColumns(match.Groups["body"].Value))
                        {
                            // Splits a definition into its name and the rest, so "[Price]
                            // decimal(10,2) NOT NULL" gives Price and "decimal(10,2) NOT NULL".
                            // Names already in the table are skipped, ignoring case.
                            var m = Regex.Match(column, @"^\[?(?<col>\w+)\]?\s+(?<type>.*)$", RegexOptions.Singleline);
                            if (!m.Success || existing.Contains(m.Groups["col"].Value))
                                continue;
                            string type = m.Groups["type"].Value;
                            // 补列时不能带主键、非空无默认值的约束
                            type = Regex.Replace(type, @"PRIMARY\s+KEY|AUTOINCREMENT|NOT\s+NULL", string.Empty, RegexOptions.IgnoreCase).Trim();
                            // With the constraints stripped, the example becomes ALTER TABLE [T]
                            // ADD COLUMN [Price] decimal(10,2). Existing rows get NULL, or the
                            // declared default, in the new column.
                            Execute(connection, string.Format("ALTER TABLE [{0}] ADD COLUMN [{1}] {2}", table, m.Groups["col"].Value, type));
                        }
                        // An existing table is only extended with columns, never recreated, so its
                        // rows stay as they are.
                        continue;
                    }
                }
                // Any other statement, and any CREATE for a table that does not exist yet, runs
                // unchanged.
                Execute(connection, statement);
            }
        }

        private static IEnumerable<string> SplitColumns(string body)
        {
            // depth counts open parentheses, so only commas at depth 0 separate definitions. For
            // example, "a int, b decimal(10,2), c text" yields "a int", "b decimal(10,2)" and "c
            // text".
            int depth = 0, start = 0;
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0)
                {
                    yield return body.Substring(start, i - start).Trim();
                    start = i + 1;
                }
            }
            if (start < body.Length)
                yield return body.Substring(start).Trim();
        }

        internal static HashSet<string> GetColumns(SQLiteConnection connection, string table)
        {
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = new SQLiteCommand(string.Format("PRAGMA table_info([{0}])", table), connection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(reader["name"].ToString());
            }
            return result;
        }

        public static SQLiteCommand Command(SQLiteConnection connection, string sql, object parameters = null, SQLiteTransaction transaction = null)
        {
            var cmd = new SQLiteCommand(sql, connection, transaction);
            if (parameters != null)
            {
                // A dictionary supplies its keys as parameter names, and any other object supplies
                // its public properties, so new { Id = 5 } becomes @Id = 5.
                var dict = parameters as IDictionary<string, object>;
                if (dict != null)
                {
                    foreach (var item in dict)
                        cmd.Parameters.AddWithValue("@" + item.Key, ToDbValue(item.Value));
                }
                else
                {
                    foreach (PropertyInfo property in parameters.GetType().GetProperties())
                        cmd.Parameters.AddWithValue("@" + property.Name, ToDbValue(property.GetValue(parameters, null)));
                }
            }
            return cmd;
        }

        private static object ToDbValue(object value)
        {
            // null becomes DBNull and an enum becomes its numeric value, so enums are stored as
            // integers.
            if (value == null)
                return DBNull.Value;
            if (value is Enum)
                return Convert.ToInt64(value);
            return value;
        }

        public static int Execute(SQLiteConnection connection, string sql, object parameters = null, SQLiteTransaction transaction = null)
        {
            using (var cmd = Command(connection, sql, parameters, transaction))
                return cmd.ExecuteNonQuery();
        }

        public static object Scalar(SQLiteConnection connection, string sql, object parameters = null, SQLiteTransaction transaction = null)
        {
            using (var cmd = Command(connection, sql, parameters, transaction))
            {
                object value = cmd.ExecuteScalar();
                // A NULL value comes back as null, and ExecuteScalar also gives null when there
                // are no rows.
                return value == DBNull.Value ? null : value;
            }
        }

        public static long Insert(SQLiteConnection connection, string sql, object parameters = null, SQLiteTransaction transaction = null)
        {
            Execute(connection, sql, parameters, transaction);
            // LastInsertRowId belongs to this connection, so it is the row id of the latest insert
            // made through this connection, not through others.
            return connection.LastInsertRowId;
        }

        public static DataTable Query(SQLiteConnection connection, string sql, object parameters = null, SQLiteTransaction transaction = null)
        {
            using (var cmd = Command(connection, sql, parameters, transaction))
            using (var adapter = new SQLiteDataAdapter(cmd))
            {
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// 以 INSERT 或 UPDATE 写一行：values 的键是列名。
        /// </summary>
        public static long InsertRow(SQLiteConnection connection, string table, IDictionary<string, object> values, SQLiteTransaction transaction = null, bool replace = false)
        {
            // Keys serve as both column names and parameter names, so {Name, Price} gives INSERT
            // INTO [T] ([Name],[Price]) VALUES (@Name,@Price). With replace, a row that conflicts
            // on a unique key is replaced.
            string sql = string.Format("{0} INTO [{1}] ({2}) VALUES ({3})", replace ? "INSERT OR REPLACE" : "INSERT", table,
                string.Join(",", values.Keys.Select(k => "[" + k + "]")),
                string.Join(",", values.Keys.Select(k => "@" + k)));
            return Insert(connection, sql, values, transaction);
        }

        public static int UpdateRow(SQLiteConnection connection, string table, IDictionary<string, object> values, string where, object whereValues = null, SQLiteTransaction transaction = null)
        {
            var all = new Dictionary<string, object>(values);
            // Where parameters get a w_ prefix so they cannot clash with SET parameters. For
            // example, values {Name}, where "Id=@Id" and whereValues new { Id = 5 } give UPDATE
            // [T] SET [Name]=@Name WHERE Id=@w_Id with w_Id = 5. Without whereValues, the where
            // text is used as it is.
            if (whereValues != null)
            {
                foreach (PropertyInfo property in whereValues.GetType().GetProperties())
                    all["w_" + property.Name] = property.GetValue(whereValues, null);
                where = Regex.Replace(where, @"@(\w+)", "@w_$1");
            }
            string sql = string.Format("UPDATE [{0}] SET {1} WHERE {2}", table,
                string.Join(",", values.Keys.Select(k => "[" + k + "]=@" + k)), where);
            return Execute(connection, sql, all, transaction);
        }

        #region 读取列值
        public static bool Has(DataRow row, string column)
        {
            // A column missing from the table counts the same as NULL, so the readers below return
            // their default instead of throwing.
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value;
        }

        public static string Str(DataRow row, string column)
        {
            return Has(row, column) ? Convert.ToString(row[column]) : null;
        }

        /// <summary>
        /// Missing or NULL gives 0, so use LongN where 0 must be told apart from no value.
        /// </summary>
        public static long Long(DataRow row, string column)
        {
            return Has(row, column) ? Convert.ToInt64(row[column]) : 0L;
        }

        public static long? LongN(DataRow row, string column)
        {
            return Has(row, column) ? Convert.ToInt64(row[column]) : (long?)null;
        }

        public static int Int(DataRow row, string column)
        {
            return Has(row, column) ? Convert.ToInt32(row[column]) : 0;
        }

        public static double Dbl(DataRow row, string column)
        {
            return Has(row, column) ? Convert.ToDouble(row[column]) : 0d;
        }

        public static double? DblN(DataRow row, string column)
        {
            return Has(row, column) ? Convert.ToDouble(row[column]) : (double?)null;
        }

        public static bool Bool(DataRow row, string column)
        {
            if (!Has(row, column))
                return false;
            object value = row[column];
            if (value is bool)
                return (bool)value;
            // An integer 1 reads as true through its text "1", and text "true" in any case is
            // true. Everything else is false.
            string text = value.ToString();
            return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static DateTime? Date(DataRow row, string column)
        {
            if (!Has(row, column))
                return null;
            object value = row[column];
            if (value is DateTime)
                return (DateTime)value;
            DateTime result;
            // Strings are parsed with the current culture, and text that does not parse gives null
            // rather than an error.
            return DateTime.TryParse(value.ToString(), out result) ? result : (DateTime?)null;
        }

        public static T Enum<T>(DataRow row, string column, T defaultValue) where T : struct
        {
            if (!Has(row, column))
                return defaultValue;
            object value = row[column];
            long number;
            // Numeric text is converted directly, so "2" gives the value 2 even if no member
            // defines it. Otherwise the name is matched ignoring case, and an unknown name gives
            // defaultValue.
            if (long.TryParse(value.ToString(), out number))
                return (T)System.Enum.ToObject(typeof(T), number);
            T result;
            return System.Enum.TryParse(value.ToString(), true, out result) ? result : defaultValue;
        }
        #endregion
    }
}
