/*
 * Chooses between creating and upgrading the AliMappingDB database: if its file is already on disk
 * the base class upgrades it, otherwise the base class creates it from scratch.
 */
using System.IO;
using System.Windows;
using JSON.GTA.Entity;

namespace JSON.GTA.DatabaseMaintain
{
    public class AliMapping : DBMaintain
    {
        public AliMapping()
            : base(0, "AliMapping.Sql")
        {
        }

        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.AliMappingDB.FullFilePath))
            {
                this.Upgrade(DatabaseInfo.AliMappingDB);
            }
            else
            {
                this.Create(DatabaseInfo.AliMappingDB);
            }
        }
    }
}
