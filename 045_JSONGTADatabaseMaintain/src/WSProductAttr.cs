/*
 * Creates or upgrades the SQLite file at DatabaseInfo.WsAttributeDB depending on whether the file
 * exists, passing the base class 0 and WSProductAttr.Sql and defining no Upgrade steps of its own.
 */
#region Usings

using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Data.SQLite; 

#endregion

namespace JSON.GTA.DatabaseMaintain
{
    class WSProductAttr : DBMaintain
    {
        public WSProductAttr()
            : base(0, "WSProductAttr.Sql")
        {
        }

        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.WsAttributeDB.FullFilePath))
            {
                Upgrade(DatabaseInfo.WsAttributeDB);
            }
            else
            {
                Create(DatabaseInfo.WsAttributeDB);
            }
        }
    }
}
