/*
 * Persists product-detail modules in the ALI_PRODUCT_MODULEINFO table, using the connection string
 * of the first entry in CurrentShop.DBS, so CurrentShop must be set and DBS must not be empty. Add
 * inserts a row keyed by the caller-supplied module id, Update writes the same columns with
 * REPLACE, and Del removes a row by id. GetAllModules reads every row and maps it through
 * GetEntity, which parses numbers, enum bytes and dates from the column text. No lock is taken,
 * and every database exception reaches the caller.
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

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// 在线编辑模块数据持久层
    /// </summary>
    public class DALProductDetailModule : IProductDetailModuleDAL
    {
        /// <summary>
        /// 当前编辑用户模块分组。
        /// </summary>
        /// <returns>返回查询模块结果集。</returns>
        public IEnumerable<ProductDetailModuleInfo> GetAllModules()
        {
            // The list is built in full before returning, so the query runs once per call, not on
            // each enumeration.
            IList<ProductDetailModuleInfo> dml
                = new List<ProductDetailModuleInfo>();

            string sqlCmd = "select MODULE_ID,MODULE_NAME,MODULE_TYPE,MODULE_STATUS,MODULE_CONTENTS,DISPLAY_CONTENT,MODIFIED_DATE,CREATEDDATE from ALI_PRODUCT_MODULEINFO";
            DataTable dt = SqliteHelper.ExecuteDataSet(this.CurrentShop.DBS[0].DBConnString, CommandType.Text, sqlCmd).Tables[0];
            // An empty table leaves the list empty; the method never returns null.
            if (dt != null)
            {
                foreach (DataRow item in dt.Rows)
                {
                    dml.Add(this.GetEntity(item));
                }
            }
            return dml;
        }

        /// <summary>
        /// 删除在线编辑模块
        /// </summary>
        /// <param name="delModule">要删除的在线编辑模块</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool Del(ProductDetailModuleInfo delModule)
        {
            // Only delModule.Id is used, and the result is true even when no row had that id.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from ALI_PRODUCT_MODULEINFO ");
                strSql.Append(" where MODULE_ID=@MODULE_ID");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@MODULE_ID", DbType.Int32,4){Value = delModule.Id}		};
                SqliteHelper.ExecuteNonQuery(this.CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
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
        /// 增加一个新模块
        /// </summary>
        /// <param name="newModule">要添加的新模块</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool Add(ProductDetailModuleInfo newModule)
        {
            // MODULE_ID comes from newModule.Id, so the caller chooses the key. If the column is
            // unique, a duplicate id makes the insert throw, and that exception is rethrown.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into ALI_PRODUCT_MODULEINFO(");
                strSql.Append("MODULE_ID,MODULE_NAME,MODULE_TYPE,MODULE_STATUS,MODULE_CONTENTS,DISPLAY_CONTENT,MODIFIED_DATE,CREATEDDATE");
                strSql.Append(") values (");
                strSql.Append("@MODULE_ID,@MODULE_NAME,@MODULE_TYPE,@MODULE_STATUS,@MODULE_CONTENTS,@DISPLAY_CONTENT,@MODIFIED_DATE,@CREATEDDATE");
                strSql.Append("); ");
                // Type and Status are enums bound as Int32, and both dates are bound with
                // DbType.Date; GetEntity later parses them back from the stored text.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@MODULE_ID", DbType.Int32,8){Value = newModule.Id},
					new SQLiteParameter("@MODULE_NAME", DbType.String,100){Value = newModule.Name},
					new SQLiteParameter("@MODULE_TYPE", DbType.Int32,8){Value = newModule.Type},
					new SQLiteParameter("@MODULE_STATUS", DbType.Int32,8){Value = newModule.Status},
					new SQLiteParameter("@MODULE_CONTENTS", DbType.String){Value = newModule.ModuleContents},
					new SQLiteParameter("@DISPLAY_CONTENT", DbType.String,1000){Value = newModule.DisplayContent},
					new SQLiteParameter("@MODIFIED_DATE", DbType.Date){Value = newModule.ModifiedDate},
					new SQLiteParameter("@CREATEDDATE", DbType.Date){Value = newModule.CreatedDate}};

                // True means at least one row was inserted.
                return (SqliteHelper.ExecuteNonQuery(this.CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新一个新模块
        /// </summary>
        /// <param name="newModule">要更新的模块</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool Update(ProductDetailModuleInfo newModule)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // REPLACE overwrites a row that conflicts on a unique key and otherwise inserts,
                // so Update also adds a module that does not exist yet.
                strSql.Append("REPLACE into ALI_PRODUCT_MODULEINFO(");
                strSql.Append("MODULE_ID,MODULE_NAME,MODULE_TYPE,MODULE_STATUS,MODULE_CONTENTS,DISPLAY_CONTENT,MODIFIED_DATE,CREATEDDATE");
                strSql.Append(") values (");
                strSql.Append("@MODULE_ID,@MODULE_NAME,@MODULE_TYPE,@MODULE_STATUS,@MODULE_CONTENTS,@DISPLAY_CONTENT,@MODIFIED_DATE,@CREATEDDATE");
                strSql.Append(") ");

                SQLiteParameter[] parameters = {
					new SQLiteParameter("@MODULE_ID", DbType.Int32,8){Value = newModule.Id},
					new SQLiteParameter("@MODULE_NAME", DbType.String,100){Value = newModule.Name},
					new SQLiteParameter("@MODULE_TYPE", DbType.Int32,8){Value = newModule.Type},
					new SQLiteParameter("@MODULE_STATUS", DbType.Int32,8){Value = newModule.Status},
					new SQLiteParameter("@MODULE_CONTENTS", DbType.String){Value = newModule.ModuleContents},
					new SQLiteParameter("@DISPLAY_CONTENT", DbType.String,1000){Value = newModule.DisplayContent},
					new SQLiteParameter("@MODIFIED_DATE", DbType.Date){Value = newModule.ModifiedDate},
					new SQLiteParameter("@CREATEDDATE", DbType.Date){Value = newModule.CreatedDate}};

                // A successful REPLACE affects at least one row, so the result is true unless an
                // exception is thrown.
                return (SqliteHelper.ExecuteNonQuery(this.CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters) > 0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Maps a row to a module and returns null for a null row. Empty text, which is what a NULL
        /// column gives, leaves that property at its default. Type and Status are parsed as byte
        /// before the enum cast, so text such as "300" or "-1" throws OverflowException.
        /// </summary>
        private ProductDetailModuleInfo GetEntity(DataRow dr)
        {
            ProductDetailModuleInfo model = new ProductDetailModuleInfo();
            if (dr != null)
            {
                if (dr["MODULE_ID"].ToString() != "")
                {
                    // MODULE_ID is parsed as long, matching Id, although Add and Del bind it as
                    // Int32.
                    model.Id = long.Parse(dr["MODULE_ID"].ToString());
                }
                model.Name = dr["MODULE_NAME"].ToString();
                if (dr["MODULE_TYPE"].ToString() != "")
                {
                    model.Type = (ModuleType)(byte.Parse(dr["MODULE_TYPE"].ToString()));
                }
                if (dr["MODULE_STATUS"].ToString() != "")
                {
                    model.Status = (DetailModuleState)(byte.Parse(dr["MODULE_STATUS"].ToString()));
                }
                model.ModuleContents = dr["MODULE_CONTENTS"].ToString();
                model.DisplayContent = dr["DISPLAY_CONTENT"].ToString();
                if (dr["MODIFIED_DATE"].ToString() != "")
                {
                    // DateTime.Parse reads the stored text with the current culture's rules, and
                    // text it cannot read throws FormatException.
                    model.ModifiedDate = DateTime.Parse(dr["MODIFIED_DATE"].ToString());
                }
                if (dr["CREATEDDATE"].ToString() != "")
                {
                    model.CreatedDate = DateTime.Parse(dr["CREATEDDATE"].ToString());
                }
                return model;
            }
            return null;
        }

    }
}
