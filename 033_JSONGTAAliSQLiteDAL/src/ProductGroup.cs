/*
 * Reads and writes product groups in the SQLite table ALI_PRODUCT_GROUP. Each call goes through
 * SqliteHelper on the first connection string of CurrentShop, so CurrentShop must be set before
 * any call. Every read turns its rows into entities through GetEntity. Add and Update queue their
 * writes behind a per-shop AutoResetEvent from CommonDAL: they take it with WaitOne and give it
 * back in a finally block. Add first calls Exist and gives up when the id is already stored, so
 * its REPLACE only inserts new rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Ali.IDAL;

namespace JSON.GTA.Ali.SQLiteDAL
{
    public class ProductGroup : IProductGroupDAL
    {
        #region IProductGroupDAL 成员
        /// <summary>
        /// Returns null when no row matches. Otherwise returns GetEntity's result, which is
        /// AliProductGroup.Empty when the stored id is zero or negative.
        /// </summary>
        public AliProductGroup GetGroup(long groupId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select GROUP_ID, GROUP_GMTCREATE, GROUP_DESCRIPTION, GROUP_NAME, GROUP_MEMBERSEQ, GROUP_COMPANYID, GROUP_TYPE, GROUP_INDBY  ");
            strSql.Append("  from ALI_PRODUCT_GROUP ");
            strSql.Append(" where GROUP_ID=@GROUP_ID ");
            SQLiteParameter[] param = new[] {
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8)};
            param[0].Value = groupId;

            AliProductGroup model = new AliProductGroup();
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), param);
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                return this.GetEntity(dr);
            }
            return null;
        }

        /// <summary>
        /// Copies a column only when it is non-null and its string form is non-empty. A database
        /// NULL comes in as DBNull, whose ToString() is "", so NULL columns leave the entity's
        /// defaults unchanged. Example: GROUP_ID "0" parses to 0, and 0 &lt;= 0, so the shared
        /// Empty instance comes back instead of a new object.
        /// </summary>
        private AliProductGroup GetEntity(DataRow dr)
        {
            if (dr["GROUP_ID"] != null && dr["GROUP_ID"].ToString() != "" && int.Parse(dr["GROUP_ID"].ToString()) <= 0)
            {
                return AliProductGroup.Empty;
            }
            AliProductGroup group = new AliProductGroup();
            if (dr == null)
            {
                return null;
            }
            if ((dr["GROUP_ID"] != null) && (dr["GROUP_ID"].ToString() != ""))
            {
                group.ID = int.Parse(dr["GROUP_ID"].ToString());
            }
            if ((dr["GROUP_GMTCREATE"] != null) && (dr["GROUP_GMTCREATE"].ToString() != ""))
            {
                // This is a direct cast, not a parse, so the provider must already return this
                // column as a DateTime.
                group.CreateTime = (DateTime)dr["GROUP_GMTCREATE"];
            }
            if ((dr["GROUP_DESCRIPTION"] != null) && (dr["GROUP_DESCRIPTION"].ToString() != ""))
            {
                group.Description = dr["GROUP_DESCRIPTION"].ToString();
            }
            if ((dr["GROUP_NAME"] != null) && (dr["GROUP_NAME"].ToString() != ""))
            {
                group.Name = dr["GROUP_NAME"].ToString();
            }
            if ((dr["GROUP_TYPE"] != null) && (dr["GROUP_TYPE"].ToString() != ""))
            {

                group.Type = dr["GROUP_TYPE"].ToString();
            }
            if ((dr["GROUP_COMPANYID"] != null) && (dr["GROUP_COMPANYID"].ToString() != ""))
            {
                // The value goes through its string form, so any numeric column type converts as
                // long as its text parses as an Int64.
                group.CompanyId = Convert.ToInt64(dr["GROUP_COMPANYID"].ToString());
            }
            if ((dr["GROUP_MEMBERSEQ"] != null) && (dr["GROUP_MEMBERSEQ"].ToString() != ""))
            {
                group.MemberSeq = Convert.ToInt64(dr["GROUP_MEMBERSEQ"].ToString());
            }
            if ((dr["GROUP_INDBY"] != null) && (dr["GROUP_INDBY"].ToString() != ""))
            {
                group.IndByAll =Convert.ToDouble(dr["GROUP_INDBY"].ToString());
            }
            return group;
        }


        public bool Add(AliProductGroup group)
        {
            // A duplicate id returns false with no write at all. This check runs before the lock
            // is taken.
            if (this.Exist(group.ID))

            {
                return false;
            }

            // The lock is keyed by shop name. WaitOne blocks until the current holder calls Set,
            // so only one Add or Update per shop runs at a time.
            System.Threading.AutoResetEvent event2 = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            event2.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("REPLACE into ALI_PRODUCT_GROUP(");
                strSql.Append("GROUP_ID,GROUP_GMTCREATE,GROUP_DESCRIPTION,GROUP_NAME,GROUP_MEMBERSEQ,GROUP_COMPANYID,GROUP_TYPE,GROUP_INDBY");
                strSql.Append(") values (");
                strSql.Append("@GROUP_ID,@GROUP_GMTCREATE,@GROUP_DESCRIPTION,@GROUP_NAME,@GROUP_MEMBERSEQ,@GROUP_COMPANYID,@GROUP_TYPE,@GROUP_INDBY");
                strSql.Append(") ");

                SQLiteParameter[] param = new[] {
					new SQLiteParameter("@GROUP_ID", DbType.Int32,20)       { Value = group.ID},	
					new SQLiteParameter("@GROUP_GMTCREATE", DbType.DateTime){ Value = group.CreateTime},
					new SQLiteParameter("@GROUP_DESCRIPTION", DbType.String,200){ Value = group.Description},
					new SQLiteParameter("@GROUP_NAME", DbType.String,50)    { Value = group.Name},
					new SQLiteParameter("@GROUP_MEMBERSEQ", DbType.Int64,4)  { Value = group.MemberSeq},
					new SQLiteParameter("@GROUP_COMPANYID", DbType.Int64,4)  { Value = group.CompanyId},
					new SQLiteParameter("@GROUP_TYPE", DbType.String,20)     { Value = group.Type},
					new SQLiteParameter("@GROUP_INDBY", DbType.Double,8)    { Value = group.IndByAll}};




                // Returns true when at least one row was inserted or replaced.
                return SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), param) > 0;

            }
            catch
            {
                throw;
            }
            finally
            {
                // The lock is released on success and on error alike. Without this, the next
                // writer for the shop would wait forever.
                event2.Set();
            }
        }

        /// <summary>
        /// Runs count(1) for the id and converts the scalar to an int. Any count of one or more
        /// means the id exists.
        /// </summary>
        public bool Exist(long groupId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_PRODUCT_GROUP");
            strSql.Append(" where ");
            strSql.Append(" GROUP_ID = @GROUP_ID  ");
            SQLiteParameter[] param = new[] {
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8)};
            param[0].Value = groupId;


            object obj1 = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), param);
            return (Convert.ToInt32(obj1) > 0);
        }

        /// <summary>
        /// Rows come back ordered by GROUP_ID, highest first. An empty table gives null rather than
        /// an empty list. A row with an id of zero or less adds the shared Empty instance.
        /// </summary>
        public IList<AliProductGroup> GetProductGroups()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select GROUP_ID, GROUP_GMTCREATE, GROUP_DESCRIPTION, GROUP_NAME, GROUP_MEMBERSEQ, GROUP_COMPANYID, GROUP_TYPE, GROUP_INDBY  ");
            strSql.Append("  from ALI_PRODUCT_GROUP order  by GROUP_ID desc");
            IList<AliProductGroup> list = new List<AliProductGroup>();
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString());
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    list.Add(GetEntity(dr));
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when at least one row with that id was deleted. Unlike Add and Update,
        /// this method does not take the shop lock.
        /// </summary>
        public bool Del(long groupId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from ALI_PRODUCT_GROUP ");
            strSql.Append(" where GROUP_ID=@GROUP_ID ");
            SQLiteParameter[] param = new[] {
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8)};
            param[0].Value = groupId;

            int rows = SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), param);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Changes only an existing row. GROUP_ID is set to the same value it is matched on, so the
        /// id itself never changes. Returns false when no row has that id.
        /// </summary>
        public bool Update(AliProductGroup group)
        {
            System.Threading.AutoResetEvent event2 = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            event2.WaitOne();

            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update ALI_PRODUCT_GROUP set ");
                strSql.Append(" GROUP_ID = @GROUP_ID , ");
                strSql.Append(" GROUP_GMTCREATE = @GROUP_GMTCREATE , ");
                strSql.Append(" GROUP_DESCRIPTION = @GROUP_DESCRIPTION , ");
                strSql.Append(" GROUP_NAME = @GROUP_NAME , ");
                strSql.Append(" GROUP_MEMBERSEQ = @GROUP_MEMBERSEQ , ");
                strSql.Append(" GROUP_COMPANYID = @GROUP_COMPANYID , ");
                strSql.Append(" GROUP_TYPE = @GROUP_TYPE , ");
                strSql.Append(" GROUP_INDBY = @GROUP_INDBY  ");
                strSql.Append(" where GROUP_ID=@GROUP_ID  ");
                // The values are matched by parameter name, so the array's order does not need to
                // follow the SET clause.
                SQLiteParameter[] param = new[] {


					new SQLiteParameter("@GROUP_ID", DbType.Int32,8)      { Value = group.ID},
					new SQLiteParameter("@GROUP_GMTCREATE", DbType.DateTime){ Value = group.CreateTime},
					new SQLiteParameter("@GROUP_DESCRIPTION", DbType.String,200){ Value = group.Description},
					new SQLiteParameter("@GROUP_NAME", DbType.String,50)    { Value = group.Name},
					new SQLiteParameter("@GROUP_MEMBERSEQ", DbType.Int64,4)  { Value = group.MemberSeq},
					new SQLiteParameter("@GROUP_COMPANYID", DbType.Int64,4)  { Value = group.CompanyId},
					new SQLiteParameter("@GROUP_TYPE", DbType.String,20)     { Value = group.Type},
					new SQLiteParameter("@GROUP_INDBY", DbType.Double,8)    { Value = group.IndByAll}};


                int rows =SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), param);
                if (rows > 0)
                {
                    return true;
                }
                return false;

            }
            catch
            {
                throw;
            }
            finally
            {
                event2.Set();
            }
        }

        /// <summary>
        /// Removes every row. Returns true even when the table was already empty. Any exception is
        /// caught and reported as false.
        /// </summary>
        public bool DelAllGroups()
        {
            try
            {
                string strSql = "delete from ALI_PRODUCT_GROUP";
                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql);
                return true;

            }
            catch
            {
                return false;
            }

        }

        #endregion      

        /// <summary>
        /// Must be set before any call. DBS[0].DBConnString picks the database, and SHOP_NAME picks
        /// the write lock used by Add and Update.
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }
    }
}
