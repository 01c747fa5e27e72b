/*
 * Creates the buyer-level SQLite database when its file is missing and upgrades it otherwise,
 * passing 6 and "AliBuyerLevel.Sql" to the DBMaintain base constructor.
 */
using JSON.GTA.Entity;
using System.Data.SQLite;
using System.IO;

namespace JSON.GTA.DAL.DB
{
    public class AliBuyerLevels : DBMaintain
    {
        public void CreateOrUpgrade()
        {
            //判断数据库文件是否存在,如果不存在，则表明需要创建数据库
            if (File.Exists(DatabaseInfo.AliBuyerLevel.FullFilePath))
            {
                Upgrade(DatabaseInfo.AliBuyerLevel);
            }
            else
            {
                Create(DatabaseInfo.AliBuyerLevel);
            }
        }

        public AliBuyerLevels()
            : base(6, "AliBuyerLevel.Sql")
        {

        }
    }
}
