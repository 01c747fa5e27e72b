/*
 * Creates the FourPXBig database from FourPXBig.Sql when its file is absent, or runs the inherited
 * upgrade when it exists. The class is at version 0 and sets its Title from
 * DAL.lang.UserDBMaintainTitle.
 */
using System.Data.SQLite;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 数据库维护
    /// </summary>
    public class FourPXBig : DBMaintain
    {
        public FourPXBig()
            : base(0, @"FourPXBig.Sql")
        {
            Title = DAL.lang.UserDBMaintainTitle;
        }

        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            if (File.Exists(DatabaseInfo.FourPXBigDB.FullFilePath))
                Upgrade(DatabaseInfo.FourPXBigDB);
            else
            {
                Create(DatabaseInfo.FourPXBigDB);
            }
        }
    }
}
