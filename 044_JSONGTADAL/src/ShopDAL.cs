/*
 * Lists the per-shop database files recorded in the user database, one ShopDB per shop. Query
 * joins the database, shop and account tables, keeps only database type 1 for shop types 1 and 7,
 * and builds each ShopDB. Each ShopDB resolves its file path and reads the file size when it is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.DAL.IDAL;
using JSON.GTA.Entity;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.DAL
{
    public class ShopDAL
    {
        #region 固定参数
        /// <summary>
        /// Taken from DatabaseInfo.UserDB when the object is created and used for every query.
        /// </summary>
        public readonly string _connectionString = DatabaseInfo.UserDB.ConnectionString;
        #endregion



        /// <summary>
        /// 获取所有子账号数据中文件列表
        /// </summary>
        /// <returns></returns>
        public ShopDB[] Query()
        {
            using (var conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                try
                {
                    string selectSql = "select s.ShopId,s.ShopIdentity,s.[Nickname],s.[ShopType],a.AccountName,d.[DBPath],d.[DBPassword] from LocalShopDBs d,LocalShops s,LocalAccounts a where d.[ShopId] = s.[ShopId] and a.LocalId = s.LocalId and d.DBType = 1 and (s.[ShopType] = 1 or s.[ShopType] = 7) order by s.ShopId,s.LocalId";

                    using (var cmd = new SQLiteCommand(selectSql, conn))
                    {
                        var adapter = new SQLiteDataAdapter(cmd);
                        DataTable dt = new DataTable();
                        // The whole result is loaded into a table before any ShopDB is built.
                        adapter.Fill(dt);
                        var ls = new List<ShopDB>();

                        foreach (DataRow dataRow in dt.Rows)
                        {
                            // Read with 0 as the default value.
                            int shopId = dataRow.GetValue<int>("ShopId", 0);

                            // Rows are ordered by ShopId, and only the first row seen for a shop
                            // creates its entry. Later rows with the same ShopId are skipped, so
                            // two database rows for shop 4 give one ShopDB.
                            ShopDB existItem = ls.FirstOrDefault(d => d.ShopId == shopId);
                            if (existItem == null)
                            {
                                existItem = new ShopDB(shopId,
                                    dataRow.GetString("ShopIdentity"),
                                    dataRow.GetString("DBPath"),
                                    dataRow.GetString("DBPassword"),
                                    dataRow.GetValue<int>("ShopType", 0));

                                ls.Add(existItem);
                            }

                        }
                        return ls.ToArray();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
