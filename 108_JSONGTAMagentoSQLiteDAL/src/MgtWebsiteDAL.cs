/*
 * Stores websites and their stores in SQLite and reads them back. Save upserts the website row in
 * one transaction. Only if that affects a row does it replace the website's stores through
 * AddMgtStore. Remove deletes the stores and then the website in the same way. GetList reads both
 * tables in one batch and joins stores to websites in memory by WebsiteId, and every connection
 * comes from CurrentShop.ProductConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IDAL;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;

namespace JSON.GTA.Magento.SQLiteDAL
{
    public class MgtWebsiteDAL : IMgtWebsiteDAL
    {
        /// <summary>
        /// 保存MgtWebsite
        /// </summary>
        /// <param name="value"></param>
        public bool Save(MgtWebsite value)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        // Replace into inserts the website or replaces the existing row with the
                        // same key, so Save covers both insert and update.
                        string sql = "Replace into MgtWebsite(WebsiteId,Name) values (@WebsiteId,@Name)";

                        SQLiteParameter[] para = {
					new SQLiteParameter("@WebsiteId", DbType.Int32){Value = value.WebsiteId},
					new SQLiteParameter("@Name", DbType.String,200){Value = value.Name}
					};

                        int iRes = SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, para);
                        // When no row is affected, the stores are left untouched, the transaction
                        // is rolled back and false is returned. Exceptions are rolled back and
                        // rethrown instead.
                        if (iRes > 0)
                        {
                            AddMgtStore(value.Stores, value.WebsiteId, conn);
                            trans.Commit();
                            return true;
                        }
                        else
                        {
                            trans.Rollback();
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }
        #region private method

        private void AddMgtStore(MgtStore[] store, int webId, SQLiteConnection conn)
        {
            // A null or empty array returns before anything is deleted, so the website's existing
            // stores stay as they are. An empty array cannot be used to clear them.
            if (store == null || store.Length == 0) { return; }

            MgtStore defaultStore = store.FirstOrDefault();
            // A null first element also ends the method here, again leaving the stored rows
            // unchanged.
            if (defaultStore == null) { return; }
            //To avoid redundancy i am clearing the stores and inserting the all 
            string sqlDelete = "delete from MgtStore where WebsiteId={0}";

            StringBuilder sbDelete = new StringBuilder();
            sbDelete.AppendFormat(sqlDelete, webId);

            // All current stores of the website are deleted first, then the whole array is
            // inserted. After a successful call, the table holds exactly the passed stores for
            // this website. Example: stored 1, 2 and 3, passed 2 and 4, leaves 2 and 4.
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sbDelete.ToString());

            StringBuilder sb = new StringBuilder();

            sb.Append("insert into MgtStore (");
            sb.Append("StoreId,WebsiteId,Code,GroupId,Name,SortOrder,IsActive");
            sb.Append(")values(");
            sb.Append("@StoreId,@WebsiteId,@Code,@GroupId,@Name,@SortOrder,@IsActive");
            // The same SQL text is built once and executed once per store, each time with fresh
            // parameters.
            sb.Append("); ");


            foreach (MgtStore item in store)
            {
                SQLiteParameter[] para = {
					new SQLiteParameter("@StoreId", DbType.Int32){Value = item.StoreId},
					new SQLiteParameter("@WebsiteId", DbType.Int32){Value = webId},
					new SQLiteParameter("@Code", DbType.String,200){Value = item.Code},
					new SQLiteParameter("@GroupId", DbType.Int32){Value = item.GroupId},
					new SQLiteParameter("@Name", DbType.String,200){Value = item.Name},
					new SQLiteParameter("@SortOrder",DbType.Int32){Value = item.SortOrder},
					new SQLiteParameter("@IsActive", DbType.Boolean){Value = item.IsActive}
					};
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sb.ToString(), para);
            }
        }

        private bool ExistWebsite(int websiteId)
        {
            string sql = "select count(1) from MgtWebsite where WebsiteId=@WebsiteId";

            SQLiteParameter[] para = {
					new SQLiteParameter("@WebsiteId", DbType.Int32){Value = websiteId}
					};

            // Runs on its own connection from the connection string, not on a connection a caller
            // may hold open. True means at least one matching row.
            object oRes = SqliteHelper.ExecuteScalar(CurrentShop.ProductConnectionString, CommandType.Text, sql, para);
            return Convert.ToInt32(oRes) > 0;
        }
        #endregion

        public bool Remove(MgtWebsite value)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        // Stores are deleted before the website, and both deletes share the
                        // transaction, so either both take effect or neither does. An unknown id
                        // deletes nothing and still returns true.
                        string sql = "delete from MgtStore where WebsiteId=@WebsiteId";
                        SQLiteParameter[] para = {
                                new SQLiteParameter("@WebsiteId", DbType.Int32){Value = value.WebsiteId}
                                };
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, para);


                        sql = "delete from MgtWebsite where WebsiteId=@WebsiteId";
                        para = new SQLiteParameter[] {
                                new SQLiteParameter("@WebsiteId", DbType.Int32){Value = value.WebsiteId}
                                };
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, para);


                        trans.Commit();
                        return true;
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        public MgtWebsite[] GetList()
        {
            // Two statements in one batch give two tables. Tables[0] holds the websites and
            // Tables[1] all stores, which are matched to websites below.
            string sql = "select WebsiteId, Name from MgtWebsite;" +
                            "select * from MgtStore;";

            using (DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.ProductConnectionString, CommandType.Text, sql))
            {
                // With no website rows, the method returns null, not an empty array.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    List<MgtWebsite> items = new List<MgtWebsite>();
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        MgtWebsite webModel = new MgtWebsite();
                        webModel.WebsiteId = dr.ToInt32("WebsiteId").Value;
                        webModel.Name = dr.GetString("Name");

                        // DataTable.Select returns an empty array when nothing matches, so a
                        // website without stores gets an empty Stores array rather than null.
                        DataRow[] rows = ds.Tables[1].Select("WebsiteId=" + webModel.WebsiteId);
                        if (rows != null)
                        {
                            webModel.Stores = new MgtStore[rows.Length];
                            for (int i = 0; i < rows.Length; i++)
                            {
                                webModel.Stores[i] = GetMgtStore(rows[i]);
                            }
                        }
                        items.Add(webModel);
                    }
                    return items.ToArray();
                }
            }
            return null;
        }

        private MgtStore GetMgtStore(DataRow dr)
        {
            if (dr != null)
            {
                // The store's WebsiteId is not read here. Its link to a website exists only
                // through the Stores array it is placed in.
                return new MgtStore()
                {
                    StoreId = dr.ToInt32("StoreId").Value,
                    Code = dr.GetString("Code"),
                    GroupId = dr.ToInt32("GroupId").Value,
                    Name = dr.GetString("Name"),
                    SortOrder = dr.ToInt32("SortOrder").Value,
                    IsActive = dr.ToBoolean("IsActive").Value
                };
            }
            throw new ArgumentNullException("dr");
        }

        /// <summary>
        /// Provides the connection string for every method in this class. It must be set before any
        /// of them is called.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }
    }
}
