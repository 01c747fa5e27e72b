/*
 * Makes sure a shop has its three SQLite files and that each is recorded in the user store.
 * EnsureDB loads the recorded databases only when the shop has none in memory. It then creates any
 * missing file and saves its record, and finally rebuilds shop.DBS keyed 0 to 2.
 */
using System.Collections.Generic;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 店铺的本地库：商品库 Ali.db（0）、订单库 Order.db（1）、文件订单库 FileOrder.db（2），
    /// 记在用户库的 SHOP_DBS 中；表由数据层第一次打开库时按建库脚本补齐
    /// </summary>
    public class DB
    {
        /// <summary>
        /// The array position is cast to DatabaseType, so this order must match the enum values 0,
        /// 1 and 2.
        /// </summary>
        private static readonly string[] FileNames = { "Ali.db", "Order.db", "FileOrder.db" };

        private readonly ONLINE_SHOP _shop;

        public DB(ONLINE_SHOP shop)
        {
            _shop = shop;
        }

        /// <summary>
        /// 店铺缺的库文件建出并记下；已有的沿用
        /// </summary>
        public Dictionary<long, SHOP_DBS> EnsureDB()
        {
            var shopDal = new JSON.GTA.DAL.Shop();
            // The store is read only when the in-memory map is empty, so a shop that was already
            // loaded is not reloaded.
            if (_shop.Databases.Count == 0)
                shopDal.GetDatabases(_shop);
            for (int i = 0; i < FileNames.Length; i++)
            {
                var type = (DatabaseType)i;
                DatabaseInfo info;
                // A database is rebuilt when it has no record or when its recorded file no longer
                // exists on disk.
                if (!_shop.Databases.TryGetValue(type, out info) || !File.Exists(info.FullFilePath))
                {
                    info = new DatabaseInfo(Path.Combine(_shop.GetShopDBPath(false), FileNames[i]), string.Empty);
                    Directory.CreateDirectory(Path.GetDirectoryName(info.FullFilePath));
                    // A file may already exist at the default path without a record. In that case
                    // it is reused, not recreated.
                    if (!File.Exists(info.FullFilePath))
                        System.Data.SQLite.SQLiteConnection.CreateFile(info.FullFilePath);
                    // The record is saved before the in-memory map changes. On failure the
                    // exception leaves earlier indices already created and recorded.
                    if (!shopDal.SaveDatabase(_shop.SHOP_ID, type, info))
                        throw new System.Exception("创建数据库失败！");
                    _shop.Databases[type] = info;
                }
                _shop.DBS[i] = new SHOP_DBS(i, info.FilePath, info.Password, _shop.SHOP_ID);
            }
            return _shop.DBS;
        }
    }
}
