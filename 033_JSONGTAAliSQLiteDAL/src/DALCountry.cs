/*
 * Stores and reads country code and full-name pairs in the ALI_COUNTRY table of the SQLite
 * database named by CurrentShop.CommonDBConnStr, so CurrentShop must be set before any call.
 * DelAll, Update and both Add overloads take the per-shop wait handle from
 * CommonDAL.GetCurrentDBLock, wait on it, and signal it in a finally block, so writes for one shop
 * name run one at a time. Exist, Get and GetAll read without taking that handle. Rows become
 * AliCountry objects through GetEntity. Failures are handled differently per method: DelAll and
 * both Add overloads return false, while Update rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.DAL;
using System.Data.SQLite;
using System.Data;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// 速动王专用数据库访问类
    /// </summary>
    public class DALCountry : ICountryDAL
    {
        /// <summary>
        /// 获取或设置当前链接数据库。
        /// </summary>
        /// <value>当前链接数据库。</value>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }

        /// <summary>
        /// 删除表中的全部记录
        /// </summary>
        /// <returns>指示操作执行是否成功的值</returns>
        public bool DelAll()
        {
            // The handle is looked up by shop name, so every writer for the same shop shares it;
            // WaitOne blocks until another writer signals it.
            var autoResetEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();
            try
            {
                //定义变量
                StringBuilder strSql = new StringBuilder();
                // There is no where clause, so every country row is removed.
                strSql.Append("delete from ALI_COUNTRY ");
                // The affected-row count is ignored, so an already empty table still gives true.
                SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString());
                return true;
            }
            catch
            {
                // Any exception is swallowed here, so the caller learns only that the delete
                // failed and not why.
                return false;
            }
            finally
            {
                // Set runs even after an exception; without it the next writer for this shop would
                // block in WaitOne forever.
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// 是否在表中
        /// </summary>
        /// <param name="country">对象实体</param>
        /// <returns>指示操作执行是否成功的值</returns>
        public bool Exist(AliCountry country)
        {
            // Counts rows whose CODE equals the entity's code. No lock is taken, so a concurrent
            // write can change the answer right after it is read.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_COUNTRY");
            strSql.Append(" where ");
            strSql.Append(" CODE = @CODE  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CODE", DbType.String,15)			};
            // Only Code is used. A null country throws NullReferenceException before any query
            // runs.
            parameters[0].Value = country.Code;
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            // A count of 0 gives false and a count of 1 or more gives true. A null scalar is also
            // treated as false.
            return obj != null && Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="country">对象实体</param>
        /// <returns>指示操作执行是否成功的值</returns>
        public bool Update(AliCountry country)
        {
            // Takes the same per-shop handle as DelAll and Add, so an update cannot interleave
            // with them.
            var autoResetEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update ALI_COUNTRY set ");
                strSql.Append(" CODE = @CODE , ");
                strSql.Append(" FULLNAME = @FULLNAME  ");
                // CODE is both the key and a value set to itself, so in effect only FULLNAME
                // changes for the matching row.
                strSql.Append(" where CODE=@CODE  ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@CODE", DbType.String,15){Value = country.Code},
					new SQLiteParameter("@FULLNAME", DbType.String,200){Value = country.FullName}};

                int rows = SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                // When no row has this code, 0 rows are affected and the method returns false; it
                // never inserts.
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // The exception is rethrown unchanged, and the finally block still releases the
                // lock first.
                throw;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        /// <param name="country">对象实体</param>
        /// <returns>指示操作执行是否成功的值</returns>
        public bool Add(AliCountry country)
        {
            var autoResetEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();
            try
            {
                StringBuilder strSql = new StringBuilder();
                // In SQLite, REPLACE removes any existing row that conflicts on a unique key
                // before inserting. Add therefore also overwrites an existing entry instead of
                // failing, if CODE is such a key.
                strSql.Append("REPLACE into ALI_COUNTRY(");
                strSql.Append("CODE,FULLNAME");
                strSql.Append(") values (");
                strSql.Append("@CODE,@FULLNAME");
                strSql.Append(") ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@CODE", DbType.String,15){Value = country.Code},
					new SQLiteParameter("@FULLNAME", DbType.String,200){Value = country.FullName}};
                int rows = SqliteHelper.ExecuteNonQuery(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
                // A successful REPLACE affects at least one row, so true means the row is now
                // stored.
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Unlike Update, failures here are turned into false rather than rethrown.
                return false;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// 得到一个对象
        /// </summary>
        /// <param name="code">编码</param>
        /// <returns>指定编码的实体对象</returns>
        public AliCountry Get(string code)
        {
            // Looks up a single country by code, without the lock.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select CODE, FULLNAME  ");
            strSql.Append("  from ALI_COUNTRY ");
            strSql.Append(" where CODE=@CODE ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CODE", DbType.String,15)			};
            parameters[0].Value = code;

            // This placeholder is discarded: the method returns either the mapped row or null.
            AliCountry model = new AliCountry();
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString(), parameters);
            // Only the first matching row is used if more than one exists.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model = GetEntity(ds.Tables[0].Rows[0]);
                return model;
            }
            else
            {
                // A missing code yields null rather than an empty entity, so callers must check
                // for it.
                return null;
            }
        }

        /// <summary>
        /// Maps one row to an AliCountry and returns null for a null row. A database NULL arrives
        /// as DBNull.Value, which is not null, so it passes the checks and becomes an empty string
        /// through ToString.
        /// </summary>
        private AliCountry GetEntity(DataRow dr)
        {
            AliCountry model = new AliCountry();
            if (dr != null)
            {
                if (dr["CODE"] != null)
                {
                    model.Code = dr["CODE"].ToString();
                }
                if (dr["FULLNAME"] != null)
                {
                    model.FullName = dr["FULLNAME"].ToString();
                }
                return model;
            }
            return null;
        }

        /// <summary>
        /// 得到所有的对象实体
        /// </summary>
        /// <returns>返回所有的对象实体</returns>
        public IList<AliCountry> GetAll()
        {
            // An empty table gives an empty list, never null.
            IList<AliCountry> countryList = new List<AliCountry>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select CODE, FULLNAME  ");
            strSql.Append("  from ALI_COUNTRY ");
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, strSql.ToString());
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    // Rows keep the order in which the query returned them; no ORDER BY is
                    // applied.
                    countryList.Add(GetEntity(item));
                }
            }
            return countryList;
        }

        /// <summary>
        /// 增加一批记录
        /// </summary>
        /// <param name="countryList">实体列表</param>
        /// <returns>成功返回true，失败返回false,共用数据库句柄</returns>
        public bool Add(IList<AliCountry> countryList)
        {
            // The per-shop handle is held for the whole batch, so other writers for this shop wait
            // until every row is committed or rolled back.
            var autoResetEvent = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            autoResetEvent.WaitOne();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("REPLACE into ALI_COUNTRY(");
            strSql.Append("CODE,FULLNAME");
            strSql.Append(") values (");
            strSql.Append("@CODE,@FULLNAME");
            strSql.Append(") ");

            // A dedicated connection is opened here so that every insert can share one
            // transaction.
            using (SQLiteConnection cn = new SQLiteConnection(this.CurrentShop.CommonDBConnStr))
            {
                cn.Open();
                using (SQLiteTransaction myTrans = cn.BeginTransaction())
                {
                    try
                    {
                        // An empty list inserts nothing, commits an empty transaction and returns
                        // true.
                        foreach (AliCountry item in countryList)
                        {
                            SQLiteParameter[] parameters = {
					new SQLiteParameter("@CODE", DbType.String,15){Value = item.Code},
					new SQLiteParameter("@FULLNAME", DbType.String,200){Value = item.FullName}};
                            // This overload runs the statement on the transaction, so the row
                            // becomes visible only after Commit.
                            SqliteHelper.ExecuteNonQuery(myTrans, CommandType.Text, strSql.ToString(), parameters);
                        }

                        // Commit is reached only after every row succeeded. For example, with
                        // three countries the third is written and then all three are committed
                        // together.
                        myTrans.Commit();

                        return true;
                    }
                    catch
                    {
                        // Any failing row undoes the whole batch, so no partial set of countries
                        // is left behind.
                        myTrans.Rollback();
                        return false;
                    }
                    finally
                    {
                        // The connection is closed and the lock released whether the batch
                        // committed or rolled back.
                        cn.Close();
                        autoResetEvent.Set();
                    }
                }
            }
        }
    } // Class DALCountry End
}
