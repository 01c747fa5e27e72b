/*
 * Exposes the user database connection string under the name MainDB, which the other data classes
 * use.
 */
using System.Data.SQLite;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    /// <summary>
    /// 数据库链接端
    /// </summary>
    public class Connections
    {
        public static string MainDB
        {
            get { return DatabaseInfo.UserDB.ConnectionString; }
        }
    }
}
