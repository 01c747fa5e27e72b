/*
 * Wraps the logistics database for the business layer: it checks whether the database file exists,
 * reads the express-number list through the DAL factory, and backs up the database by renaming its
 * file.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;
using System.IO;
using JSON.GTA.Exceptions;
using JSON.GTA.DALFactory;

namespace JSON.GTA.BLL
{
    public class LogisticsBLL
    {

        #region 是否存在物流数据库

        /// <summary>
        /// 是否存在物流数据库
        /// </summary>
        /// <returns></returns>
        public bool Exists()
        {
            return System.IO.File.Exists(DatabaseInfo.LogisticsDB.FullFilePath);
        }
        #endregion

        #region 查询后快报单号列表
        /// <summary>
        /// 查询后快报单号
        /// </summary>
        /// <returns></returns>
        public List<LogisticsNumber> QueryNumberList()
        {
            return Factory.EnsureInstance().CreateLogisticsDAL().QueryNumberList();
        }

        /// <summary>
        /// 备份
        /// </summary>

        public void Backup()
        {
            // The database file is renamed with ".bak" appended rather than copied, so Exists
            // returns false afterwards; File.Move throws if a ".bak" file is already there.
            System.IO.File.Move(DatabaseInfo.LogisticsDB.FullFilePath, DatabaseInfo.LogisticsDB.FullFilePath + ".bak");
        }
        #endregion

    }
}
