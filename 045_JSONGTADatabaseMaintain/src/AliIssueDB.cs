/*
 * Chooses between creating and upgrading the IssueDB database: when its file already exists on
 * disk it is upgraded, otherwise it is created, both through base-class methods.
 */
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.DatabaseMaintain
{
    public class AliIssueDB : DBMaintain
    {
        public AliIssueDB()
            : base(0, "IssueDB.Sql")
        {
        }

        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.IssueDB.FullFilePath))
            {
                this.Upgrade(DatabaseInfo.IssueDB);
            }
            else
            {
                this.Create(DatabaseInfo.IssueDB);
            }
        }
    }
}
