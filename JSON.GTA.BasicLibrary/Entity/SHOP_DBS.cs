/*
 * Partial entity for a legacy shop database row, with validation metadata from SHOP_DBSMetaData
 * through MetadataType; the connection string is rebuilt from the stored path and password on each
 * read.
 */
using System.ComponentModel.DataAnnotations;
using Veldeto.Entities;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 旧版 User.db 中店铺的数据库文件（表 SHOP_DBS）。DB_PATH 相对程序目录。
    /// </summary>
    [MetadataType(typeof(SHOP_DBSMetaData))]
    public partial class SHOP_DBS
    {
        public SHOP_DBS()
        {
        }

        public SHOP_DBS(long dbType, string dbPath, string dbPassword, long shopId)
        {
            this.DB_TYPE = dbType;
            this.DB_PATH = dbPath;
            this.DB_PASSWORD = dbPassword;
            this.SHOP_ID = shopId;
        }

        public long DB_TYPE { get; set; }

        public string DB_PATH { get; set; }

        public string DB_PASSWORD { get; set; }

        public long SHOP_ID { get; set; }

        /// <summary>
        /// 该库的 SQLite 连接串
        /// </summary>
        public string DBConnString
        {
            // A null DB_PATH becomes an empty string because Path.Combine rejects null; an
            // absolute DB_PATH replaces RootPath entirely, since Path.Combine returns a rooted
            // second argument as is.
            get { return DatabaseInfo.GenConnectionString(System.IO.Path.Combine(DatabaseInfo.RootPath, this.DB_PATH ?? string.Empty), this.DB_PASSWORD, false); }
        }
    }
}
