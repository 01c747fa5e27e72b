/*
 * Keeps the platform's category tree for the current shop as flat rows in ProductCategorys, one
 * row per node linked by ParentId. SaveProductCategory flattens a nested tree into rows inside one
 * transaction. The read methods all go through Select, which builds plain objects with no Child
 * links. GetCategroyPaths loads every row and links only the chain from one category up to its
 * root, so each call works on fresh objects and changes nothing stored.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.IDAL;
using Newtonsoft.Json;

namespace JSON.GTA.Wish.SqliteDAL
{
    /// <summary>
    /// 产品类目：平台的类目树逐条存在店铺产品库的 ProductCategorys 表
    /// </summary>
    public class ProductCategoryDAL : IProductCategoryDAL
    {
        public ProductCategoryDAL(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 类目及其上级：返回最上级类目，Child 逐级向下直到所求的类目；找不到时为 null
        /// </summary>
        public ProductCategory GetCategroyPaths(long categoryId)
        {
            // Each call reloads the whole table, and the dictionary turns each step up the chain
            // into a lookup by id.
            Dictionary<long, ProductCategory> all = SelectProductCategory().ToDictionary(c => c.CategoryId);
            ProductCategory current;
            if (!all.TryGetValue(categoryId, out current))
                return null;
            ProductCategory top = current;
            ProductCategory parent;
            // Climbing stops when the parent id is not in the table, as for a root whose ParentId
            // is 0, or when a row names itself as parent. Example: rows 1 (parent 0), 5 (parent 1)
            // and 9 (parent 5) with categoryId 9 give 5.Child=[9], then 1.Child=[5], and 1 is
            // returned.
            while (all.TryGetValue(top.ParentId, out parent) && parent != top)
            {
                // Child is replaced by a one-element array, so the result holds only the path and
                // not the siblings along it.
                parent.Child = new[] { top };
                top = parent;
            }
            return top;
        }

        public bool CheckIsExistCagetory()
        {
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select count(*) from ProductCategorys;";
                    return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        public ProductCategory[] SelectProductCategoryName(long[] categoryIds)
        {
            // The ids are bound as one JSON array text and expanded by SQLite's json_each, so any
            // number of ids needs a single parameter. A null array becomes "[]" and yields an
            // empty result.
            return Select("where CategoryId in (select value from json_each(@Ids))", JsonConvert.SerializeObject(categoryIds ?? new long[0]));
        }

        public ProductCategory[] SelectProductCategory()
        {
            return Select(string.Empty, null);
        }

        /// <summary>
        /// 以新的类目树替换全部类目
        /// </summary>
        public void SaveProductCategory(ProductCategory[] categories)
        {
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction tr = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = tr;
                    // The delete and every insert share the transaction. If an insert throws
                    // before Commit, the transaction is disposed uncommitted and the old rows
                    // stay.
                    cmd.CommandText = "delete from ProductCategorys;";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "insert or replace into ProductCategorys(CategoryId,ParentId,CategroyName,IsLeaf) values(@CategoryId,@ParentId,@CategroyName,@IsLeaf);";
                    foreach (ProductCategory category in Flatten(categories))
                    {
                        // The one command is reused for every row, so the previous row's
                        // parameters are cleared before this row's are added.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@CategoryId", category.CategoryId);
                        cmd.Parameters.AddWithValue("@ParentId", category.ParentId);
                        cmd.Parameters.AddWithValue("@CategroyName", category.CategroyName);
                        cmd.Parameters.AddWithValue("@IsLeaf", category.IsLeaf);
                        cmd.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
            }
        }

        private static IEnumerable<ProductCategory> Flatten(IEnumerable<ProductCategory> categories)
        {
            // Walks depth first, each node before its children, and a null list, including a null
            // Child, yields nothing. ParentId is saved as set on each node and is not derived from
            // the node's place in the tree.
            foreach (ProductCategory category in categories ?? new ProductCategory[0])
            {
                yield return category;
                foreach (ProductCategory child in Flatten(category.Child))
                    yield return child;
            }
        }

        private ProductCategory[] Select(string where, string ids)
        {
            List<ProductCategory> list = new List<ProductCategory>();
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The where text is concatenated into the SQL and is only ever one of the
                    // fixed strings passed in this class; the ids themselves are bound as a
                    // parameter.
                    cmd.CommandText = "select CategoryId,ParentId,CategroyName,IsLeaf from ProductCategorys " + where + " order by CategoryId;";
                    if (ids != null)
                        cmd.Parameters.AddWithValue("@Ids", ids);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL ParentId becomes 0 and a NULL IsLeaf becomes false, and Child
                            // is left unset.
                            list.Add(new ProductCategory
                            {
                                CategoryId = reader.GetInt64(0),
                                ParentId = reader.IsDBNull(1) ? 0 : reader.GetInt64(1),
                                CategroyName = reader[2] as string,
                                IsLeaf = !reader.IsDBNull(3) && Convert.ToBoolean(reader[3])
                            });
                        }
                    }
                }
            }
            return list.ToArray();
        }
    }
}
