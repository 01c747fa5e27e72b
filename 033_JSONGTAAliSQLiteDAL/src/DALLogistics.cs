/*
 * Keeps the shop's logistics (shipping) methods in the ALI_LOGISTICS table of the database named
 * by CurrentShop.CommonDBConnStr, which must be set before use. Rows become Logistics objects
 * through GetEntity, which tolerates NULL columns by leaving defaults. Rows flagged IS_SERVER can
 * be removed in bulk, and locally added ones stay. AddLogistics writes the generated row id back
 * into the entity, and UpdateLogistics uses that id as the key of a REPLACE. SetDefault moves the
 * single IS_DEFAULT flag inside one transaction; most other methods rethrow any database
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Ali.Entity;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// 速卖通物流数据访问层
    /// </summary>
    public class DALLogistics : ILogisticsDAL
    {
        /// <summary>
        /// 获取所有已经保存的物流方式
        /// </summary>
        /// <returns>返回已经保存的物流方式</returns>
        public IEnumerable<Logistics> GetAllLogistics()
        {
            // Because this method uses yield, the query does not run until enumeration starts, and
            // it runs again each time the result is enumerated anew.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID,IS_DEFAULT, LOGISTICS_COMPANY, DISPLAY_NAME, SERVICE_NAME, MIN_PROCESSDAY, MAX_PROCESSDAY, TRACKINGNO_REGEX, RECOMMEND_ORDER, IS_SERVER, REMARK,TRACKING_WEBSITE  ");
            strSql.Append("  from ALI_LOGISTICS ");
            DataSet ds = SqliteHelper.ExecuteDataSet(this.CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString());

            // An empty table yields an empty sequence.
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    yield return GetEntity(item);
                }
            }

            yield break;
        }

        /// <summary>
        /// 将从数据库行转换为实体
        /// </summary>
        /// <param name="item">数据库行</param>
        /// <returns>与参数item对应的实体</returns>
        private Logistics GetEntity(DataRow item)
        {

            // A null row maps to null rather than to an empty entity.
            if (item == null)
            {
                return null;
            }
            Logistics l = new Logistics();
            // A NULL column becomes an empty string through ToString, so ID keeps its default. Any
            // other value goes through int.Parse, which throws FormatException on non-integer
            // text.
            if (item["ID"].ToString() != "")
            {
                l.ID = int.Parse(item["ID"].ToString());
            }

            // A NULL IS_DEFAULT counts as false; any other value is converted by the SQLite
            // provider's boolean rules.
            l.IsDefault = item["IS_DEFAULT"] == DBNull.Value?false:SQLiteConvert.ToBoolean(item["IS_DEFAULT"]);

            l.Logistics_Company = item["LOGISTICS_COMPANY"].ToString();

            l.Display_Name = item["DISPLAY_NAME"].ToString();
            l.Service_Name = item["SERVICE_NAME"].ToString();

            l.TrackingWebsite = item["TRACKING_WEBSITE"].ToString();

            // Both process-day bounds are optional: NULL leaves the default, and text is parsed as
            // an int.
            if (item["MIN_PROCESSDAY"].ToString() != "")
            {
                l.MinProcessDay = int.Parse(item["MIN_PROCESSDAY"].ToString());
            }
            if (item["MAX_PROCESSDAY"].ToString() != "")
            {
                l.MaxProcessDay = int.Parse(item["MAX_PROCESSDAY"].ToString());
            }
            l.TrackingNoRegex = item["TRACKINGNO_REGEX"].ToString();

            l.RecommendOrder = item["RECOMMEND_ORDER"].ToString();


            // IS_SERVER accepts "1" or "true" in any case as true. For example "True" lowercases
            // to "true" and gives true, while "0" gives false. NULL leaves Is_Server at its
            // default.
            if (item["IS_SERVER"].ToString() != "")
            {
                if ((item["IS_SERVER"].ToString() == "1") || (item["IS_SERVER"].ToString().ToLower() == "true"))
                {
                    l.Is_Server = true;
                }
                else
                {
                    l.Is_Server = false;
                }
            }

            l.Remark = item["REMARK"].ToString();

            return l;
        }

        /// <summary>
        /// 删除所有服务器端返回的物流方式
        /// </summary>
        public void DelServerLogisticses()
        {
            // Removes only rows flagged as server-supplied and leaves locally added methods in
            // place.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_LOGISTICS ");
                strSql.Append(" where IS_SERVER=@IS_SERVER");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IS_SERVER", DbType.Boolean){Value=true}};
                SqliteHelper.ExecuteNonQuery(this.CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加一个物流方式记录
        /// </summary>
        /// <param name="logistics">物流方式实体</param>
        /// <returns>成功返回true，不成功返回false</returns>
        public bool AddLogistics(Logistics logistics)
        {
            // ID is not among the inserted columns, so the database assigns it.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_LOGISTICS(");
                strSql.Append("LOGISTICS_COMPANY,DISPLAY_NAME,SERVICE_NAME,MIN_PROCESSDAY,MAX_PROCESSDAY,TRACKINGNO_REGEX,RECOMMEND_ORDER,IS_SERVER,REMARK,TRACKING_WEBSITE");
                strSql.Append(") values (");
                strSql.Append("@LOGISTICS_COMPANY,@DISPLAY_NAME,@SERVICE_NAME,@MIN_PROCESSDAY,@MAX_PROCESSDAY,@TRACKINGNO_REGEX,@RECOMMEND_ORDER,@IS_SERVER,@REMARK,@TRACKING_WEBSITE");
                strSql.Append("); ");
                // last_insert_rowid() is evaluated on the same connection right after the insert.
                // Selecting it from the table repeats the same value on every row, and
                // ExecuteScalar reads the first one.
                strSql.Append("select last_insert_rowid() from ALI_LOGISTICS");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@LOGISTICS_COMPANY", DbType.String,500){Value = logistics.Logistics_Company},
					new SQLiteParameter("@DISPLAY_NAME", DbType.String,500){Value = logistics.Display_Name},
					new SQLiteParameter("@SERVICE_NAME", DbType.String,500){Value = logistics.Service_Name},
					new SQLiteParameter("@MIN_PROCESSDAY", DbType.Int32,8){Value = logistics.MinProcessDay},
					new SQLiteParameter("@MAX_PROCESSDAY", DbType.Int32,8){Value = logistics.MaxProcessDay},
					new SQLiteParameter("@TRACKINGNO_REGEX", DbType.String,500){Value = logistics.TrackingNoRegex},
					new SQLiteParameter("@RECOMMEND_ORDER", DbType.String){Value = logistics.RecommendOrder},
					new SQLiteParameter("@IS_SERVER", DbType.Boolean){Value = logistics.Is_Server},
					new SQLiteParameter("@REMARK", DbType.String,500){Value = logistics.Remark},
                    new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,500){Value = logistics.TrackingWebsite}
                };

                object obj = SqliteHelper.ExecuteScalar(this.CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);

                // A null scalar reports failure without touching logistics.ID.
                if (obj == null)
                {
                    return false;
                }
                // The rowid is narrowed to int and stored on the caller's object, so a later
                // UpdateLogistics or SetDefault with this object addresses the new row.
                int id = Convert.ToInt32(obj);
                logistics.ID = id;
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取或设置当前链接数据库。
        /// </summary>
        /// <value>当前链接数据库。</value>
        public ONLINE_SHOP CurrentShop { get; set; }

        /// <summary>
        /// 更新物流方式表
        /// </summary>
        /// <param name="logistics">新的物流方式数据</param>
        /// <returns>成功返回true，不成功返回false</returns>
        public bool UpdateLogistics(Logistics logistics)
        {
            // Overwrites the row that has logistics.ID using REPLACE; if no row conflicts, a new
            // row is inserted instead.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("REPLACE into ALI_LOGISTICS(");
                // IS_DEFAULT is not among these columns, so the replaced row takes whatever that
                // column's default gives instead of keeping its previous flag.
                strSql.Append("ID,LOGISTICS_COMPANY,DISPLAY_NAME,SERVICE_NAME,MIN_PROCESSDAY,MAX_PROCESSDAY,TRACKINGNO_REGEX,RECOMMEND_ORDER,IS_SERVER,REMARK,TRACKING_WEBSITE");
                strSql.Append(") values (");
                strSql.Append("@ID,@LOGISTICS_COMPANY,@DISPLAY_NAME,@SERVICE_NAME,@MIN_PROCESSDAY,@MAX_PROCESSDAY,@TRACKINGNO_REGEX,@RECOMMEND_ORDER,@IS_SERVER,@REMARK,@TRACKING_WEBSITE");
                strSql.Append("); ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ID", DbType.Int32){Value = logistics.ID},
					new SQLiteParameter("@LOGISTICS_COMPANY", DbType.String,500){Value = logistics.Logistics_Company},
					new SQLiteParameter("@DISPLAY_NAME", DbType.String,500){Value = logistics.Display_Name},
					new SQLiteParameter("@SERVICE_NAME", DbType.String,500){Value = logistics.Service_Name},
					new SQLiteParameter("@MIN_PROCESSDAY", DbType.Int32,8){Value = logistics.MinProcessDay},
					new SQLiteParameter("@MAX_PROCESSDAY", DbType.Int32,8){Value = logistics.MaxProcessDay},
					new SQLiteParameter("@TRACKINGNO_REGEX", DbType.String,500){Value = logistics.TrackingNoRegex},
					new SQLiteParameter("@RECOMMEND_ORDER", DbType.String){Value = logistics.RecommendOrder},
					new SQLiteParameter("@IS_SERVER", DbType.Boolean){Value = logistics.Is_Server},
					new SQLiteParameter("@REMARK", DbType.String,500){Value = logistics.Remark},
                    new SQLiteParameter("@TRACKING_WEBSITE", DbType.String,500){Value = logistics.TrackingWebsite}
                };

                object obj = SqliteHelper.ExecuteNonQuery(this.CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);

                if (obj == null)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从数据库中删除一个物流方式
        /// </summary>
        /// <param name="ID">要删除的物流方式的ID</param>
        /// <returns>成功返回true，不成功返回false</returns>
        public bool DeleteLogistics(int ID)
        {
            // Returns true whenever the statement runs, even if no row had this ID.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_LOGISTICS ");
                strSql.Append(" where ID=@ID");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@ID", DbType.Int32){Value = ID}
				};
                SqliteHelper.ExecuteNonQuery(this.CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取物流方式
        /// </summary>
        /// <param name="display_name">发货地</param>
        /// <param name="service_name">物流服务英文名</param>
        /// <returns>匹配发货地和物流服务的物流实体，没有匹配的返回null</returns>
        public Logistics GetLogistics(string display_name, string service_name) {

        // select * supplies every column GetEntity reads by name. Both names must match exactly,
        // and only the first matching row is returned.
        string sqlCmd = "select * from  ali_logistics where DISPLAY_NAME=@DISPLAY_NAME and SERVICE_NAME=@SERVICE_NAME";
        SQLiteParameter[] parameters = {
					new SQLiteParameter("@DISPLAY_NAME", DbType.String){Value = display_name},
					new SQLiteParameter("@SERVICE_NAME", DbType.String){Value = service_name}
				};
        // Unlike the other queries here, the two string parameters carry no size.
        DataSet ds = SqliteHelper.ExecuteDataSet(this.CurrentShop.CommonDBConnStr, CommandType.Text, sqlCmd, parameters);

        DataTable dt = ds.Tables[0];
            if(dt!=null && dt.Rows.Count>0) {
            return GetEntity(dt.Rows[0]);
        }
        return null;
    }

        /// <summary>
        /// 设置默认物流方式
        /// </summary>
        /// <param name="value">新物流方式的id</param>
        public void SetDefault(Logistics value)
        {
            // Moves the default flag within one transaction, so the clear and the set are
            // committed together.
            using (SQLiteConnection cn = new SQLiteConnection(this.CurrentShop.CommonDBConnStr))
            {
                cn.Open();
                using (SQLiteTransaction myTrans = cn.BeginTransaction())
                {
                    try
                    {
                        // value.ID is formatted into the SQL text as a number, and a null value
                        // throws before anything runs. For example, if row 3 is the default and
                        // value.ID is 7, row 3 becomes 0 and row 7 becomes 1. If no row has ID 7,
                        // no default remains after commit.
                        SqliteHelper.ExecuteNonQuery(cn, CommandType.Text, string.Format(@"UPDATE ALI_LOGISTICS SET IS_DEFAULT=0 WHERE IS_DEFAULT=1; UPDATE ALI_LOGISTICS SET IS_DEFAULT=1 WHERE ID ={0};", value.ID));
                        myTrans.Commit();
                    }
                    catch
                    {
                        // A failure rolls back both updates, so the previous default stays set,
                        // and then the exception is rethrown.
                        myTrans.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Closing here runs after Commit or Rollback, so the connection never ends
                        // with the transaction open.
                        cn.Close();
                    }
                }
            }
        }
    }
}
