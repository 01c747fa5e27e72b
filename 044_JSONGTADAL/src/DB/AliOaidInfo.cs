/*
 * Creates the AliOaidInfo database from AliOaidInfo.Sql when its file is missing, and otherwise
 * passes it to the inherited upgrade, at schema version 0 with no version steps of its own.
 */
using System.Data.SQLite;
using JSON.GTA.Entity;
using System.IO;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 任务发布记录
    /// </summary>
    internal class AliOaidInfo : DBMaintain
    {
        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.AliOaidInfo.FullFilePath))
                Upgrade(DatabaseInfo.AliOaidInfo);
            else
            {
                Create(DatabaseInfo.AliOaidInfo);
            }
        }

        public AliOaidInfo() : base(0, "AliOaidInfo.Sql")
        {


        }
    }
}
