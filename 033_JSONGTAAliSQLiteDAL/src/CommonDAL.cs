/*
 * Gives the SQLite data-access classes two shared helpers. One doubles single quotes so that text
 * can sit inside SQL string literals. The other keeps one AutoResetEvent per shop name, and
 * writers use it to take turns on that shop's database.
 */
using JSON.GTA.ComponentModel;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data.SQLite;
using JSON.GTA.SQLiteDAL;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// 公共方法
    /// </summary>
   public class CommonDAL
   {
       /// <summary>
       /// sql参数替换参数
       /// </summary>
       /// <param name="str">参数</param>
       /// <returns>发送前的sql</returns>
       public static string ReplaceString(string str)
       {
           // Null and empty input both return an empty string, so callers never get null back.
           if (string.IsNullOrEmpty(str))
           {
               return string.Empty;
           }
           // Each single quote becomes two, so it's becomes it''s. Inside a quoted SQL literal,
           // that reads back as the original text.
           return str.Replace("'", "''");
       }

       public static object obj = new object();

       /// <summary>
       /// Keyed by shop name. Entries are added on first request and never removed.
       /// </summary>
       public static Dictionary<String, AutoResetEvent> DBLock = new Dictionary<String, AutoResetEvent>();

       /// <summary>
       /// 获取当前数据库的锁
       /// </summary>
       /// <param name="shopName">店铺名称</param>
       /// <returns></returns>
       public static AutoResetEvent GetCurrentDBLock(String shopName)
       {

           // The lock keeps two threads from both adding the same key. Each event starts signaled,
           // so the first WaitOne passes at once. After that, each WaitOne lets one thread through
           // until Set is called again.
           lock (obj)
           {
               if (!DBLock.ContainsKey(shopName))
               {
                   DBLock.Add(shopName, new AutoResetEvent(true));
               }
               return DBLock[shopName];
           }


       }
   }
}
