/*
 * Stores and reads trade-term templates in the SQLite table ALI_PROMISETEMPLATE, keeping only each
 * template's ID and NAME. Every method reaches the database through SqliteHelper with the
 * connection string of the first entry in CurrentShop.DBS, so CurrentShop and its DBS list must be
 * set before any call. Reads turn each DataRow into an AliPromiseTemplate through GetEntity.
 * Writes build SQL text with named parameters and report success from the count the helper
 * returns. Errors raised by the helper reach the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.Entity;
using JSON.GTA.Ali.IDAL;

namespace JSON.GTA.Ali.SQLiteDAL {
    /// <summary>
    /// 交易条款操作对象SQLite方式
    /// </summary>
    public class DALPromiseTemplate : IPromiseTemplateDAL, IBaseDAL {
        /// <summary>
		/// 当前所有要操作的店铺
		/// </summary>
		public ONLINE_SHOP CurrentShop { get; set; }
        /// <summary>
        /// 获取全部的交易条款信息
        /// </summary>
        /// <returns>交易条款列表</returns>
        public IList<AliPromiseTemplate> GetAllPromiseTemplates() {
            // The list is created up front, so callers get an empty list rather than null when the
            // table has no rows.
            IList<AliPromiseTemplate> list = new List<AliPromiseTemplate>();
            
            string sql = "select * FROM ALI_PROMISETEMPLATE";
            // The DataSet is disposed after the loop, which does no harm because GetEntity has
            // already moved the row values into new entity objects.
            using (DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, sql)) {
                DataTable ptTable = ds.Tables[0];
                if (ptTable != null && ptTable.Rows.Count > 0) {
                    foreach (DataRow row in ptTable.Rows) {
                        list.Add(this.GetEntity(row));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取单个交易条款信息
        /// </summary>
        /// <param name="templateID">交易条款</param>
        /// <returns>交易条款</returns>
        public AliPromiseTemplate GetByID(long templateID) {
            // The ID is written straight into the SQL text, so templateID 42 gives "where ID=42".
            string sql = string.Format("select * FROM ALI_PROMISETEMPLATE where ID={0}", templateID);
            using (DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, sql)) {
                DataTable ptTable = ds.Tables[0];
                if (ptTable != null && ptTable.Rows.Count > 0) {
                    // Only the first matching row is mapped, and the method returns null when
                    // nothing matches.
                    return this.GetEntity(ptTable.Rows[0]);
                }
            }
            return null;
        }

        /// <summary>
        /// 从DataRow得到交易条款对象
        /// </summary>
        /// <param name="dr">DataRow数据</param>
        /// <returns>交易条款对象</returns>
        private AliPromiseTemplate GetEntity(DataRow dr) {
            AliPromiseTemplate entity = new AliPromiseTemplate();
            // A DBNull ID becomes an empty string through ToString, so this check leaves OnineID
            // at its default instead of letting Convert.ToInt64 throw on a null column.
            if (dr["ID"].ToString() != "") {
                entity.OnineID = Convert.ToInt64(dr["ID"]);
            }
            entity.Name = dr["NAME"].ToString();

            return entity;
        }

        /// <summary>
        /// 删除所有下载下来的模板
        /// </summary>
        /// <returns></returns>
        public bool DelAllPromiseTemplates() {
            try {
                StringBuilder delstrSql = new StringBuilder();
                // There is no WHERE clause, so every row in the table is removed.
                delstrSql.Append("delete from ALI_PROMISETEMPLATE ");

                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, delstrSql.ToString());
                return true;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// 判断是否存在该记录
        /// </summary>
        public bool Exist(long onlineID) {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_PROMISETEMPLATE");
            strSql.Append(" where ");
            strSql.Append(" ID = @ID  ");
            SQLiteParameter[] parameters = {
				    new SQLiteParameter("@ID", DbType.Int32,8)			};
            parameters[0].Value = onlineID;
            object obj = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            // The count(1) scalar is converted to int, and any value above zero means a row with
            // this ID is present.
            return Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// 增加或替换商品交易模板到数据库
        /// </summary>
        /// <param name="template">交易条款</param>
        /// <returns>成功与否</returns>
        public bool Update(AliPromiseTemplate template) {
            try {
                StringBuilder strSql = new StringBuilder();
                // In SQLite, REPLACE INTO deletes any row that conflicts on a unique key before
                // inserting, so one call can both add and overwrite.
                strSql.Append("REPLACE into ALI_PROMISETEMPLATE(");
                strSql.Append("ID,NAME");
                strSql.Append(") values (");
                strSql.Append("@ID,@NAME");
                strSql.Append("); ");
                SQLiteParameter[] Param = new SQLiteParameter[]{
                    new SQLiteParameter("@ID",DbType.Int32,8){Value=template.OnineID},
                    new SQLiteParameter("@NAME",DbType.String,200){Value=template.Name}
                };

                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), Param) > 0;
            } catch {
                throw;
            }
        }


        /// <summary>
        /// 增加商品交易模板到数据库
        /// </summary>
        /// <param name="template">交易条款</param>
        /// <returns>成功与否</returns>
        public bool Add(AliPromiseTemplate template) {
            try {
                StringBuilder strSql = new StringBuilder();
                // Unlike the REPLACE in Update, a plain INSERT does not overwrite a row that
                // conflicts on a unique key.
                strSql.Append("insert into ALI_PROMISETEMPLATE(");
                strSql.Append("ID,NAME");
                strSql.Append(") values (");
                strSql.Append("@ID,@NAME");
                strSql.Append("); ");
                SQLiteParameter[] Param = new SQLiteParameter[]{
                    new SQLiteParameter("@ID",DbType.Int32,8){Value=template.OnineID},
                    new SQLiteParameter("@NAME",DbType.String,200){Value=template.Name}
                };

                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), Param) > 0;
            } catch {
                throw;
            }
        }

    }
}
