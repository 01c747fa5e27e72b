using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 数据库维护
    /// </summary>
    public class Message : DBMaintain
    {
        /// <summary>
        /// Target version 0: the message store has no upgrade steps and sets only a Title.
        /// </summary>
        public Message()
            : base(0, @"Message.Sql")
        {
            Title = DAL.lang.UserDBMaintainTitle;
        }

        /// <summary>
        /// 创建或者升级
        /// </summary>
        public void CreateOrUpgrade()
        {
            // The store is created from Message.Sql when its file is missing, otherwise it is
            // upgraded.
            if (File.Exists(DatabaseInfo.MessageDB.FullFilePath))
                Upgrade(DatabaseInfo.MessageDB);
            else
            {
                Create(DatabaseInfo.MessageDB);
            }
        }
    }
}
