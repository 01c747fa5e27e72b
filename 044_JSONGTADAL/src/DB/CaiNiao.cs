/*
 * Creates the database at DatabaseInfo.CaiNiaoDB from the CaiNiao.Sql script when its file is
 * missing, and otherwise upgrades it; with latest version 0, an upgrade applies no steps.
 */
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
namespace JSON.GTA.DAL.DB
{
    public class CaiNiao : DBMaintain
    {
        public CaiNiao()
            : base(0, "CaiNiao.Sql")
        {
            this.Title = lang.UserDBMaintainTitle;
        }

        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.CaiNiaoDB.FullFilePath))
                Upgrade(DatabaseInfo.CaiNiaoDB);
            else
                Create(DatabaseInfo.CaiNiaoDB);
        }
    }
}
