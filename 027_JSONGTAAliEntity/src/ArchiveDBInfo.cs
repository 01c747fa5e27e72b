/*
 * Describes one archive database by year, file path and ArchiveDbType, and builds its connection
 * string once from the path in the constructor. Every property has a private setter and the class
 * has no other members, so the values are fixed after construction.
 */
using System;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    public class ArchiveDBInfo
    {
        public ArchiveDBInfo(int year, string dbPath, ArchiveDbType type)
        {
            Year = year;
            DbPath = dbPath;
            Type = type;
            ConnectionString = DatabaseInfo.GenConnectionString(dbPath, string.Empty, false);
        }
        /// <summary>
        /// 所属年份
        /// </summary>
        public int Year { get; private set; }
        /// <summary>
        /// 数据库路径
        /// </summary>
        public string DbPath { get; private set; }
        /// <summary>
        /// 版本类型
        /// </summary>
        public ArchiveDbType Type { get; private set; }
        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString { get; private set; }
    }
}
