/*
 * Contract for database access: a settable list of connection strings and a method that runs SQL
 * text, returning bool.
 */
using System.Collections.Generic;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 表示一个数据库操作提供对象
    /// </summary>
    public interface IDBProvider
    {
        /// <summary>
        /// 获取或设置数据库连接字符串。
        /// </summary>
        System.Collections.Generic.IList<string> DBConnectionStrings { get; set; }

        bool ExcuteSql(string sql);
    }
}
