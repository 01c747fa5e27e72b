/*
 * Reads per-shop database settings from the main SQLite database and turns them into SHOP_DBS
 * entities keyed by DB_TYPE. Both lookups query Connections.MainDB through SqliteHelper, map each
 * DataRow with GetEntityShopDbs, then build a dictionary. One lookup filters by shop ID in memory;
 * the other joins through online_shop by a login identity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    /// <summary>
    /// 描述：数据库配置
    /// </summary>
    public class DBS
    {
        /// <summary>
        /// 取得数据库配置
        /// </summary>
        public Dictionary<long, SHOP_DBS> GetDBS(long shopID)
        {
            Dictionary<long, SHOP_DBS> DBS = new Dictionary<long, SHOP_DBS>();

            List<SHOP_DBS> dbsList = GetShopDbsList();

            // Filtering happens in memory after the whole table is read, so every call loads all
            // shop_dbs rows whatever shopID is. A shop with no rows yields an empty dictionary.
            IEnumerable<SHOP_DBS> rsList = dbsList.Where(d => d.SHOP_ID == shopID);

            foreach (SHOP_DBS dbss in rsList)
            {
                // Add throws ArgumentException if one shop has two rows with the same DB_TYPE,
                // unlike GetDBSByLoginId, which keeps the first.
                DBS.Add(dbss.DB_TYPE, dbss);
            }

            return DBS;
        }

        /// <summary>
        /// 取得shop_dbs列表
        /// </summary>
        public List<SHOP_DBS> GetShopDbsList()
        {

            List<SHOP_DBS> rs = new List<SHOP_DBS>();

            string sqlSelect = "select * from shop_dbs";

            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, sqlSelect, new SQLiteParameter[0]).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                rs.Add(GetEntityShopDbs(dr));
            }

            return rs;
        }

        /*
         * dr获取为Entity类
         * */
        private SHOP_DBS GetEntityShopDbs(DataRow dr)
        {
            if (dr == null)
            {
                return null;
            }
            else
            {
                // Each column goes through ToString first. A NULL column is DBNull, whose ToString
                // is empty, so Convert.ToInt64 throws FormatException for a missing DB_TYPE or
                // SHOP_ID, while NULL text columns become empty strings.
                return new SHOP_DBS
                {
                    DB_PASSWORD = dr["DB_PASSWORD"].ToString(),
                    DB_PATH = dr["DB_PATH"].ToString(),
                    DB_TYPE = Convert.ToInt64(dr["DB_TYPE"].ToString()),
                    SHOP_ID = Convert.ToInt64(dr["SHOP_ID"].ToString()),
                };
            }

        }

        /// <summary>
        /// 运维用户取得店铺数据库
        /// </summary>
        public Dictionary<long, SHOP_DBS> GetDBSByLoginId(string loginId)
        {
            SQLiteParameter param = new SQLiteParameter("@SHOP_IDENTITY", loginId);


            // The identity is bound as a parameter rather than concatenated into the SQL text.
            string sqlSelect = "select shop_dbs.* from online_shop,shop_dbs " +
                    "where online_shop.SHOP_ID=shop_dbs.SHOP_ID " +
                    "and online_shop.SHOP_IDENTITY=@SHOP_IDENTITY";

            List<SHOP_DBS> rs = new List<SHOP_DBS>();

            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, sqlSelect, new SQLiteParameter[] { param }).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                rs.Add(GetEntityShopDbs(dr));
            }

            Dictionary<long, SHOP_DBS> DBS = new Dictionary<long, SHOP_DBS>();

            foreach (SHOP_DBS item in rs)
            {
                // If the join returns several rows with one DB_TYPE, for example when an identity
                // matches more than one shop, only the first row read is kept.
                if (!DBS.ContainsKey(item.DB_TYPE))
                {
                    DBS.Add(item.DB_TYPE, item);
                }
            }
            return DBS;
        }




    }
}
