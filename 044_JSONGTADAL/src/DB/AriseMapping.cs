/*
 * Creates the Arise mapping database from AriseMapping.Sql when its file is missing, or upgrades
 * the existing file. The class declares version 1, but its Upgrade override performs only the base
 * step for every version.
 */
using System.Data.SQLite;
using JSON.GTA.Entity; using System.IO;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 映射db
    /// </summary>
    public class AriseMapping : DBMaintain
    {
        public AriseMapping()
            : base(1, @"AriseMapping.Sql")
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);
        }

        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.AriseMappingDB.FullFilePath))
                Upgrade(DatabaseInfo.AriseMappingDB);
            else
                Create(DatabaseInfo.AriseMappingDB);
        }
    }
}
