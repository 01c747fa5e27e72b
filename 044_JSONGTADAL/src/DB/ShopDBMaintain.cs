/*
 * Creates or upgrades one shop's database file for a given shop type and database kind. It then
 * records the resulting path, password and latest version through AccountDAL and in the shop's
 * in-memory Databases dictionary.
 */
using System.IO;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 店铺数据库维护：每个店铺一个文件，位置与版本记录在 User.db 的 LocalShopDBs 中。
    /// </summary>
    public abstract class ShopDBMaintain : DBMaintain
    {
        protected ShopDBMaintain(int latestVersion, string resourceName, ShopType shopType, DatabaseType databaseType)
            : base(latestVersion, resourceName)
        {
            this.ShopType = shopType;
            this.DatabaseType = databaseType;
            // The file name comes from the script resource name, so "MgtProduct.Sql" creates
            // "MgtProduct.db".
            this.FileName = Path.GetFileNameWithoutExtension(resourceName) + ".db";
        }

        /// <summary>
        /// 适用的店铺类型
        /// </summary>
        public ShopType ShopType { get; private set; }

        /// <summary>
        /// 在店铺数据库中的类型
        /// </summary>
        public DatabaseType DatabaseType { get; private set; }

        /// <summary>
        /// 新建时的文件名
        /// </summary>
        protected string FileName { get; private set; }

        /// <summary>
        /// 新建/升级店铺的数据库，并把结果记入 LocalShopDBs
        /// </summary>
        public void CreateOrUpgrade(OnlineShop shop)
        {
            Title = string.Format(lang.ShopDBMaintainTitle, shop.Nickname);

            DatabaseInfo info;
            // A recorded entry whose file is missing on disk is treated like no entry, and a new
            // file is created in its place.
            if (shop.Databases.TryGetValue(this.DatabaseType, out info) && File.Exists(info.FullFilePath))
            {
                // LocalShopDBs 记下的版本已是最新时不必打开文件
                if (info.Version >= this._latestVersion)
                    return;
                info = this.Upgrade(info);
            }
            else
            {
                // 新库不设密码：所用的 SQLite 不带加密扩展
                info = this.Create(new DatabaseInfo(Path.Combine("Data", shop.ShopId.ToString(), this.FileName), string.Empty));
            }

            // The info is rebuilt with the latest version and false as its third argument,
            // whatever Create or Upgrade returned. The stored record and the in-memory dictionary
            // therefore hold the same final state.
            info = new DatabaseInfo(info.FilePath, info.Password, false, this._latestVersion);
            new AccountDAL().UpdateShopDB(shop, this.DatabaseType, info, this._latestVersion);
            shop.Databases[this.DatabaseType] = info;
        }
    }
}
