/*
 * Creates the common-property database from CommonProperty.Sql when its file does not exist, and
 * otherwise runs the inherited upgrade on it; at version 0 the class defines no schema changes of
 * its own.
 */
using System.Data.SQLite;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 通用属型db
    /// </summary>
    public class CommonProperty : DBMaintain
    {
        public CommonProperty()
            : base(0, @"CommonProperty.Sql")
        {
        }

        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.CommonPropertyDB.FullFilePath))
                Upgrade(DatabaseInfo.CommonPropertyDB);
            else
            {
                Create(DatabaseInfo.CommonPropertyDB);
            }
        }
    }
}
