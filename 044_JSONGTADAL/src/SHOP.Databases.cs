/*
 * Turns one SHOP_DBS row into a database type and connection info, and reports false for rows
 * whose DB_PATH is null or empty.
 */
using System.Data;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    public partial class Shop
    {
        /// <summary>
        /// 由 SHOP_DBS 的一行（DB_TYPE、DB_PATH、DB_PASSWORD）得到数据库类型与信息；没有路径的行不要
        /// </summary>
        private static bool TryGetDatabaseInfo(DataRow row, out DatabaseType type, out DatabaseInfo info)
        {
            // This is assigned before the path check, so callers get a type even when the method
            // returns false.
            type = (DatabaseType)row.ToInt32("DB_TYPE");
            string path = row.GetString("DB_PATH");
            info = string.IsNullOrEmpty(path) ? null : new DatabaseInfo(path, row.GetString("DB_PASSWORD"));
            return info != null;
        }
    }
}
