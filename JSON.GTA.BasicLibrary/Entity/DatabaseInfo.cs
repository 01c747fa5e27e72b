/*
 * Describes a SQLite database file: its path relative to the program directory, its password, a
 * read-only flag and a version, and builds the connection string from them. Static fields name the
 * shared databases. Each one is a file in the Data folder with no password, writable and at
 * version 0.
 */
using System;
using System.IO;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 数据库信息：相对程序目录的文件路径、密码与版本，以及各共享数据库的位置。
    /// </summary>
    public class DatabaseInfo
    {
        public DatabaseInfo(string filePath, string password)
            : this(filePath, password, false, 0)
        {
        }

        public DatabaseInfo(string filePath, string password, bool readOnly, int version)
        {
            this.FilePath = filePath;
            this.Password = password;
            this.ReadOnly = readOnly;
            this.Version = version;
        }

        /// <summary>
        /// 相对程序目录的路径（绝对路径原样使用）
        /// </summary>
        public string FilePath { get; private set; }

        public string Password { get; private set; }

        public bool ReadOnly { get; private set; }

        /// <summary>
        /// LocalShopDBs 中记录的数据库版本
        /// </summary>
        public int Version { get; private set; }

        public string FullFilePath
        {
            // Path.Combine keeps FilePath as it is when FilePath is rooted. Otherwise it joins the
            // path to RootPath: Data\User.db under C:\App\ gives C:\App\Data\User.db.
            get { return Path.Combine(RootPath, this.FilePath); }
        }

        public string ConnectionString
        {
            get { return GenConnectionString(this.FullFilePath, this.Password, this.ReadOnly); }
        }

        /// <summary>
        /// 程序目录，数据库的相对路径以它为根
        /// </summary>
        public static string RootPath
        {
            // The current app domain's base directory, read on every call, so paths follow
            // wherever the program runs from.
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// 生成连接字符串。密码为空时不写 Password（空的 Password 也会让 SQLite 去加载加密扩展）。
        /// </summary>
        public static string GenConnectionString(string fullFilePath, string password, bool readOnly)
        {
            // Every string starts with the data source and Version=3. For C:\App\Data\User.db with
            // no password and read-only set, the result is "Data
            // Source=C:\App\Data\User.db;Version=3;Read Only=True;".
            string connectionString = string.Format("Data Source={0};Version=3;", fullFilePath);
            if (!string.IsNullOrEmpty(password))
                connectionString += string.Format("Password={0};", password);
            if (readOnly)
                connectionString += "Read Only=True;";
            return connectionString;
        }

        /// <summary>
        /// Every shared database is built here: a path under Data with an empty password, which
        /// GenConnectionString then leaves out of the connection string.
        /// </summary>
        private static DatabaseInfo DataFile(string fileName)
        {
            return new DatabaseInfo(Path.Combine("Data", fileName), string.Empty);
        }

        /// <summary>
        /// Each instance is created once, when the type is first used, and then shared. Its path,
        /// password and flags cannot change because the setters are private.
        /// </summary>
        public static readonly DatabaseInfo UserDB = DataFile("User.db");
        public static readonly DatabaseInfo SettingDB = DataFile("Setting.db");
        public static readonly DatabaseInfo LogisticsDB = DataFile("Logistics.db");
        public static readonly DatabaseInfo VideoDB = DataFile("Video.db");
        public static readonly DatabaseInfo CaiNiaoDB = DataFile("CaiNiao.db");
        public static readonly DatabaseInfo CommonPropertyDB = DataFile("CommonProperty.db");
        public static readonly DatabaseInfo FourPXBigDB = DataFile("FourPXBig.db");
        public static readonly DatabaseInfo ReceiptRecordDB = DataFile("ReceiptRecord.db");
        public static readonly DatabaseInfo MessageDB = DataFile("Message.db");
        public static readonly DatabaseInfo FunctionRecordDB = DataFile("FunctionRecord.db");
        /// <summary>
        /// The field name and the file name differ here, and also for IssueDB, WSShopDB and
        /// WsAttributeDB. When tracing data, go by the file name passed to DataFile.
        /// </summary>
        public static readonly DatabaseInfo AliCommandDB = DataFile("AliCommon.db");
        public static readonly DatabaseInfo IssueDB = DataFile("AliIssue.db");
        public static readonly DatabaseInfo AliMappingDB = DataFile("AliMapping.db");
        public static readonly DatabaseInfo AliBuyerLevel = DataFile("AliBuyerLevel.db");
        public static readonly DatabaseInfo AliOaidInfo = DataFile("AliOaidInfo.db");
        public static readonly DatabaseInfo AliForecasRecordDB = DataFile("AliForecasRecord.db");
        public static readonly DatabaseInfo ChoiceOrderDB = DataFile("AliChoiceOrder.db");
        public static readonly DatabaseInfo ShopeeMappingDB = DataFile("ShopeeMapping.db");
        public static readonly DatabaseInfo LazadaMappingDB = DataFile("LazadaMapping.db");
        public static readonly DatabaseInfo AriseMappingDB = DataFile("AriseMapping.db");
        public static readonly DatabaseInfo WSShopDB = DataFile("WishShop.db");
        public static readonly DatabaseInfo WsAttributeDB = DataFile("WishProductAttr.db");
        public static readonly DatabaseInfo WSDeclareDB = DataFile("WishDeclare.db");
    }
}
