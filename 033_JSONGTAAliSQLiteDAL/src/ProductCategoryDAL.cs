/*
 * Reads and rewrites the product category tree kept in the shop's common database. The tree is
 * split across a category table (id, leaf flag, multi-language name) and a level table (parent id
 * and position among siblings). SaveCategoryList replaces both tables in one transaction by
 * walking the tree depth-first, giving each node its parent's id and a running sibling index.
 * GetCategoryList joins the two tables back into a flat list ordered by parent and position, and
 * GetLeafCategoryListByIds reads leaf rows from the category table alone. Names pass through
 * MultiLanguage in both directions.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;

namespace JSON.GTA.Ali.SQLiteDAL
{
    public class ProductCategoryDAL : IProductCategoryDAL, IBaseDAL
    {
        public ProductCategoryDAL(ONLINE_SHOP currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public List<AliProductCategory> GetLeafCategoryListByIds(params long[] categoryIds)
        {
            // Null or empty input returns an empty list without opening a connection, which also
            // keeps the IN clause from being empty.
            if (categoryIds == null || categoryIds.Length == 0)
                return new List<AliProductCategory>();

            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.CommonDBConnStr))
            {
                conn.Open();
                try
                {
                    // The ids are longs, so joining them gives a plain numeric list: {5, 9}
                    // becomes IN (5,9). A repeated id still matches its row once. Non-leaf rows
                    // are dropped, and the result order is whatever SQLite returns.
                    string sql = string.Format("select * from ALI_PRODUCT_CATEGORY where CATEGORY_ISLEAF = 1 and CATEGORY_ID in ({0})", string.Join(",", categoryIds));
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            return this.getLeafCategoryList(reader);
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public List<AliProductCategory> GetCategoryList()
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.CommonDBConnStr))
            {
                conn.Open();
                try
                {
                    // The join drops any category without a level row. Sorting by parent and then
                    // ORDER_NUM groups siblings together in the order SaveCategoryList assigned
                    // them.
                    string sql = "select C.[CATEGORY_ID],C.[NAME],C.[CATEGORY_ISLEAF],L.[CATEGORY_PARENTID],L.[ORDER_NUM] from ALI_PRODUCT_CATEGORY C,ALI_PRODUCT_CATEGORY_LEVEL L where C.CATEGORY_ID=L.CATEGORY_ID order by L.[CATEGORY_PARENTID],L.[ORDER_NUM]";
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // The result is flat: each item carries ParentCategoryId and OrderNum,
                            // and this method does not fill ChildCategories.
                            return this.getCategoryList(reader);
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public void SaveCategoryList(AliProductCategory[] categoryList)
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.CurrentShop.CommonDBConnStr))
            {
                conn.Open();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Connection = conn;
                            cmd.Transaction = trans;
                            // Both tables are emptied first so that categories absent from the new
                            // list do not survive. Everything below runs on the same transaction.
                            cmd.CommandText = "delete from ALI_PRODUCT_CATEGORY_LEVEL";
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = "delete from ALI_PRODUCT_CATEGORY";
                            cmd.ExecuteNonQuery();
                            // 0 is the parent id stored for top-level categories.
                            this.SaveCategoryList(0, categoryList, cmd);
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        // Any exception from the deletes or inserts undoes all of them, leaving
                        // the previous tree in place.
                        trans.Rollback();
                    }
                }
            }
        }
        /// <summary>
        /// Walks the tree depth-first, writing each node to both tables before its children.
        /// orderNum restarts at 0 for each sibling list. For example, top-level [A, B], where A has
        /// child C, writes (A, parent 0, 0), then (C, parent A, 0), then (B, parent 0, 1). The
        /// order number is also written back into each item.
        /// </summary>
        private void SaveCategoryList(long parentCategoryId, AliProductCategory[] categoryList, SQLiteCommand command)
        {
            if (categoryList == null) return;
            int orderNum = 0;
            foreach (AliProductCategory item in categoryList)
            {
                command.CommandText = string.Format("REPLACE  INTO ALI_PRODUCT_CATEGORY (CATEGORY_ID ,CATEGORY_ISLEAF ,NAME ) VALUES ({0},{1},@NAME);\r\n",
                     item.ID, item.Isleaf ? 1 : 0);
                // Clearing removes the @NAME binding left from the previous item before the new
                // one is added. The level statement that follows takes no parameters.
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@NAME", MultiLanguage.ConvertDicToString(item.Names));
                command.ExecuteNonQuery();
                command.Parameters.Clear();
                item.OrderNum = orderNum;
                command.CommandText = string.Format("REPLACE INTO ALI_PRODUCT_CATEGORY_LEVEL (CATEGORY_ID ,CATEGORY_PARENTID ,ORDER_NUM ) VALUES ({0},{1},{2});\r\n",
                    item.ID, parentCategoryId, item.OrderNum);
                command.ExecuteNonQuery();
                this.SaveCategoryList(item.ID, item.ChildCategories, command);
                orderNum++;
            }
        }
        public ONLINE_SHOP CurrentShop { get; set; }

        #region 实体绑定

        private List<AliProductCategory> getLeafCategoryList(SQLiteDataReader dataReader)
        {
            List<AliProductCategory> modelList = new List<AliProductCategory>();
            while (dataReader.Read())
            {
                AliProductCategory obj = new AliProductCategory();
                obj.ID = dataReader.GetInt64("CATEGORY_ID");
                obj.Isleaf = dataReader.GetBoolean("CATEGORY_ISLEAF", true);
                obj.Names = MultiLanguage.ConvertStringToDic(dataReader.GetString("NAME"));
                modelList.Add(obj);
            }
            return modelList;
        }

        /// <summary>
        /// Uses the same mapping as getLeafCategoryList, plus the two level columns, which only the
        /// joined query in GetCategoryList selects.
        /// </summary>
        private List<AliProductCategory> getCategoryList(SQLiteDataReader dataReader)
        {
            List<AliProductCategory> modelList = new List<AliProductCategory>();
            while (dataReader.Read())
            {
                AliProductCategory obj = new AliProductCategory();
                obj.ID = dataReader.GetInt64("CATEGORY_ID");
                obj.Isleaf = dataReader.GetBoolean("CATEGORY_ISLEAF", true);
                obj.Names = MultiLanguage.ConvertStringToDic(dataReader.GetString("NAME"));
                obj.ParentCategoryId = dataReader.GetInt64("CATEGORY_PARENTID");
                // ORDER_NUM is read as a 64-bit value and narrowed to the int the entity holds.
                obj.OrderNum = (int)dataReader.GetInt64("ORDER_NUM");
                modelList.Add(obj);
            }
            return modelList;
        }

        #endregion
    }
}
