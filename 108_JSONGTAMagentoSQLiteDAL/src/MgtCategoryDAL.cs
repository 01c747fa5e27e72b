/*
 * Saves a category tree to SQLite and rebuilds it from there. Save and Remove each open their own
 * connection from CurrentShop.ProductConnectionString and start a transaction. They then hand the
 * work to the recursive SaveItem or RemoveItem, so a whole subtree is written or deleted as one
 * unit and rolled back on an exception. GetTree loads the table once and assembles the hierarchy
 * in memory through GetChildren and GetInfo, linking rows by ParentId. CurrentShop must be set
 * before any public method runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using JSON.GTA.Utilities;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Magento.SQLiteDAL
{
    public class MgtCategoryDAL : IMgtCategoryDAL
    {
        public void Save(MgtCategory value)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                SQLiteTransaction tran = conn.BeginTransaction();
                try
                {
                    // SaveItem recurses through value.Children, so passing the root saves its full
                    // subtree. An exception at any level reaches the catch and undoes the partial
                    // writes.
                    SaveItem(value, conn);
                    tran.Commit();
                }
                catch
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 删除指定分类及其下级分类
        /// </summary>
        /// <param name="value">分类</param>
        /// <returns></returns>
        public bool Remove(MgtCategory value)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        // Deletes depth-first through ParentId, so every descendant goes inside
                        // this one transaction. The method returns true or throws; it never
                        // returns false.
                        RemoveItem(value.CategoryId, conn);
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

        public MgtCategory GetTree()
        {
            string sql = "select * from MgtCategory Order By ParentId";


            using (DataTable dtSource = SqliteHelper.ExecuteDataTable(CurrentShop.ProductConnectionString, CommandType.Text, sql))
            {
                if (dtSource != null && dtSource.Rows.Count > 0)
                {
                    // Roots are rows with ParentId 0. A tree is returned only when there is
                    // exactly one root. With no root, two or more roots, or an empty table, the
                    // result is null.
                    MgtCategory[] items = GetChildren(dtSource, 0);
                    if (items != null && items.Length == 1)
                    {
                        return items[0];
                    }
                }
                return null;
            }
        }

        public ONLINE_SHOP CurrentShop { get; set; }

        #region private method


        /// <summary>
        /// 递归保存分类
        /// </summary>
        /// <param name="value"></param>
        private static void SaveItem(MgtCategory value, SQLiteConnection connection)
        {
            StringBuilder sb = new StringBuilder();
            using (SQLiteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // 删除所有多余的分类
                sb.Append("select CategoryId from MgtCategory Where ParentId=");
                // Before this node is written, existing rows under this category that are absent
                // from value.Children are deleted with their subtrees. Example: the table holds
                // children 5, 6 and 7 under category 3, and value.Children has ids 5 and 7. The
                // query becomes ParentId=3 And CategoryId Not In (5,7) and returns 6, and
                // RemoveItem drops 6 and everything below it. With no children, every existing
                // child is removed.
                sb.Append(value.CategoryId);
                if (value.Children != null && value.Children.Length > 0)
                {
                    sb.AppendFormat(" And CategoryId Not In ({0})", string.Join(",", value.Children.Select(i => i.CategoryId)));
                }

                using (DataTable dt = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sb.ToString()))
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        RemoveItem(int.Parse(row["CategoryId"].ToString()), connection);
                    }
                }
            }

            // The builder is reused for the upsert. Replace into inserts the row, or replaces an
            // existing row that clashes with its key.
            sb.Clear();
            sb.Append("Replace into MgtCategory(");
            sb.Append("CategoryId,ParentId, IsActive, Name,Postion, Level");
            sb.Append(")values(");
            sb.Append("@CategoryId,@ParentId,@IsActive,@Name,@Postion,@Level)");

            // ParentId comes from the Parent reference, not from the tree walk. A node whose
            // Parent is null is therefore stored with ParentId 0, and GetTree reads it back as a
            // root.
            SQLiteParameter[] para = {
					new SQLiteParameter("@CategoryId", DbType.Int32){Value = value.CategoryId},
					new SQLiteParameter("@ParentId", DbType.Int32){Value = value.Parent == null ? 0 : value.Parent.CategoryId},
					new SQLiteParameter("@IsActive", DbType.Boolean){Value = value.IsActive},
					new SQLiteParameter("@Name", DbType.String,200){Value = value.Name},
					new SQLiteParameter("@Postion",DbType.Int32){Value = value.Postion},
					new SQLiteParameter("@Level",DbType.Int32){Value = value.Level}
					};

            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, sb.ToString(), para);
            if (value.Children != null)
            {
                foreach (MgtCategory child in value.Children)
                {
                    SaveItem(child, connection);
                }
            }
        }

        /// <summary>
        /// 删除指定分类
        /// </summary>
        /// <param name="categoryId">需要删除的分类标识</param>
        private static void RemoveItem(int categoryId, SQLiteConnection connection)
        {
            // Children are removed before the category itself, so leaves go first and no row is
            // left pointing at a deleted parent.
            using (DataTable dt = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, "select CategoryId from MgtCategory where ParentId=" + categoryId))
            {
                foreach (DataRow row in dt.Rows)
                {
                    RemoveItem(int.Parse(row["CategoryId"].ToString()), connection);
                }
            }

            string sql = "delete from MgtCategory where CategoryId=" + categoryId;
            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, sql);
        }

        /// <summary>
        /// 获取数据源指定的父级标识对应的子分类
        /// </summary>
        /// <param name="dataSource">数据源</param>
        /// <param name="parentId">父级标识</param>
        /// <returns></returns>
        private MgtCategory[] GetChildren(DataTable dataSource, int parentId)
        {
            if (dataSource != null)
            {
                // Each call filters the full table again, once per node, so building the tree
                // scans the table once for every category.
                DataRow[] drs = dataSource.Select("ParentId = " + parentId);
                if (drs != null && drs.Length > 0)
                {
                    MgtCategory[] items = new MgtCategory[drs.Length];
                    for (int i = 0; i < drs.Length; ++i)
                    {
                        items[i] = GetInfo(drs[i]);
                        // Recursing with this item's id attaches its subtree. A leaf gets null
                        // Children, not an empty array, because no row matches its id.
                        items[i].Children = GetChildren(dataSource, items[i].CategoryId);
                    }
                    return items;
                }
                else
                {
                    return null;
                }
            }
            throw new ArgumentNullException("dataSource");
        }

        private MgtCategory GetInfo(DataRow dr)
        {
            if (dr != null)
            {
                // The nullable results of ToInt32 and ToBoolean are unwrapped with .Value, so an
                // empty value in any of these columns throws. Parent is not set here; only
                // Children are linked, by GetChildren.
                return new MgtCategory()
                {
                    CategoryId = dr.ToInt32("CategoryId").Value,
                    IsActive = dr.ToBoolean("IsActive").Value,
                    Name = dr.GetString("Name"),
                    Postion = dr.ToInt32("Postion").Value,
                    Level = dr.ToInt32("Level").Value,
                };
            }
            throw new ArgumentNullException("dr");
        }
        #endregion
    }
}
