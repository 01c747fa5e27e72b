/*
 * Serves platform categories from a shop's common database. ProductCategoryDAL passes
 * CommonDBConnStr with no script to CategoryStore, which holds all SQL for the
 * ALI_PRODUCT_CATEGORY and ALI_PRODUCT_CATEGORY_LEVEL tables; ProductDAL uses the same store for
 * the shop's own categories. A static cache, keyed by connection string and shared by every
 * instance, holds the loaded list until SaveCategoryList through this class removes the entry. A
 * save replaces the whole tree in one transaction, and reads return a flat list from which
 * GetCategroyPaths rebuilds a single branch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 平台发布类目，存在公共库（CommonDBConnStr，表由 044 的 AliCommon 维护）中；SQL 同 033 的 ProductCategoryDAL
    /// </summary>
    public class ProductCategoryDAL : IProductCategoryDAL
    {
        /// <summary>
        /// Shared by all instances and compared without regard to case, so shops that have the same
        /// common connection string share one entry. Every access takes a lock on the dictionary
        /// itself. Callers get the cached list object itself, so a change made by one caller is
        /// seen by the others.
        /// </summary>
        private static readonly Dictionary<string, List<AliProductCategory>> _cache = new Dictionary<string, List<AliProductCategory>>(StringComparer.OrdinalIgnoreCase);

        public ProductCategoryDAL(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public List<AliProductCategory> GetLeafCategoryListByIds(params long[] categoryIds)
        {
            return CategoryStore.GetLeafCategoryListByIds(CurrentShop.CommonDBConnStr, null, categoryIds);
        }

        public List<AliProductCategory> GetCategoryList()
        {
            return CategoryStore.GetCategoryList(CurrentShop.CommonDBConnStr, null);
        }

        /// <summary>
        /// The language switcher is not used; the stored names carry every language.
        /// </summary>
        public List<AliProductCategory> GetCategoryList(LanguageSwitcher languageSwitcher)
        {
            return GetCategoryList();
        }

        /// <summary>
        /// The first call for a key loads the list from the database while holding the lock, so
        /// other callers wait. Later calls return that same list until this class's
        /// SaveCategoryList removes the entry. A write made directly through CategoryStore does not
        /// clear it.
        /// </summary>
        public List<AliProductCategory> GetCategoryCacheList()
        {
            string key = CurrentShop.CommonDBConnStr;
            lock (_cache)
            {
                List<AliProductCategory> list;
                if (!_cache.TryGetValue(key, out list))
                    _cache[key] = list = GetCategoryList();
                return list;
            }
        }

        public int GetCategoryCount()
        {
            return CategoryStore.GetCategoryCount(CurrentShop.CommonDBConnStr, null);
        }

        public void SaveCategoryList(AliProductCategory[] categoryList)
        {
            CategoryStore.SaveCategoryList(CurrentShop.CommonDBConnStr, null, categoryList);
            // Removing the entry after the commit makes the next GetCategoryCacheList call load
            // the new tree.
            lock (_cache)
                _cache.Remove(CurrentShop.CommonDBConnStr);
        }

        /// <summary>
        /// Indexes a freshly loaded flat list by ID, keeping the first of any duplicates. It then
        /// climbs from the category to its root, setting each ancestor's ChildCategories to the
        /// single child on the path, and returns the root. For example, 30 under 20 under 10 (whose
        /// parent is 0) gives 10 → [20] → [30]. It returns null for an unknown id. Because the list
        /// is not the cached one, setting ChildCategories leaves the cache untouched.
        /// </summary>
        public AliProductCategory GetCategroyPaths(long categoryId)
        {
            Dictionary<long, AliProductCategory> all = GetCategoryList().GroupBy(c => c.ID).ToDictionary(g => g.Key, g => g.First());
            AliProductCategory top;
            if (!all.TryGetValue(categoryId, out top))
                return null;
            AliProductCategory parent;
            // The climb stops at parent 0, at a parent that is not in the list, or at a category
            // that is its own parent.
            while (top.ParentCategoryId != 0 && all.TryGetValue(top.ParentCategoryId, out parent) && parent != top)
            {
                parent.ChildCategories = new[] { top };
                top = parent;
            }
            return top;
        }

        public long GetInitialCategoryID(long categoryId)
        {
            var top = GetCategroyPaths(categoryId);
            // An id that is not found is returned unchanged.
            return top == null ? categoryId : top.ID;
        }

        /// <summary>
        /// Returns true only when the category's Features JSON has car_cascade equal to "1" or to
        /// "true" in any case. A blank Features value, a missing key or text that does not parse
        /// gives false.
        /// </summary>
        public bool IsCarCascade(long categoryId)
        {
            string features;
            using (var connection = Db.Open(CurrentShop.CommonDBConnStr, null))
                features = Db.Scalar(connection, "SELECT [Features] FROM [ALI_PRODUCT_CATEGORY] WHERE [CATEGORY_ID] = @id", new { id = categoryId }) as string;
            if (string.IsNullOrWhiteSpace(features))
                return false;
            try
            {
                string value = (string)JObject.Parse(features)["car_cascade"];
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 类目两表（ALI_PRODUCT_CATEGORY：编号、末级、名称 JSON、特性；ALI_PRODUCT_CATEGORY_LEVEL：上级、次序）的读写，
    /// 公共库的平台类目与店铺库的店铺类目共用
    /// </summary>
    internal static class CategoryStore
    {
        public static List<AliProductCategory> GetLeafCategoryListByIds(string connectionString, string script, long[] categoryIds)
        {
            if (categoryIds == null || categoryIds.Length == 0)
                return new List<AliProductCategory>();
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i < categoryIds.Length; i++)
                parameters["p" + i] = categoryIds[i];
            string sql = string.Format("SELECT C.*, L.[CATEGORY_PARENTID], L.[ORDER_NUM] FROM [ALI_PRODUCT_CATEGORY] C LEFT JOIN [ALI_PRODUCT_CATEGORY_LEVEL] L ON C.[CATEGORY_ID] = L.[CATEGORY_ID] WHERE C.[CATEGORY_ISLEAF] = 1 AND C.[CATEGORY_ID] IN ({0})",
                string.Join(",", parameters.Keys.Select(k => "@" + k)));
            using (var connection = Db.Open(connectionString, script))
                return Read(Db.Query(connection, sql, parameters));
        }

        public static List<AliProductCategory> GetCategoryList(string connectionString, string script)
        {
            // The inner join leaves out categories that have no level row. Rows are sorted by
            // parent, then by order within that parent.
            using (var connection = Db.Open(connectionString, script))
                return Read(Db.Query(connection, "SELECT C.*, L.[CATEGORY_PARENTID], L.[ORDER_NUM] FROM [ALI_PRODUCT_CATEGORY] C, [ALI_PRODUCT_CATEGORY_LEVEL] L WHERE C.[CATEGORY_ID] = L.[CATEGORY_ID] ORDER BY L.[CATEGORY_PARENTID], L.[ORDER_NUM]"));
        }

        public static int GetCategoryCount(string connectionString, string script)
        {
            using (var connection = Db.Open(connectionString, script))
                return Convert.ToInt32(Db.Scalar(connection, "SELECT COUNT(1) FROM [ALI_PRODUCT_CATEGORY]") ?? 0);
        }

        /// <summary>
        /// Deletes all rows of both tables and writes the tree again inside one transaction, so a
        /// null list ends with both tables empty. Features is written only when the table has that
        /// column, which is checked once per save.
        /// </summary>
        public static void SaveCategoryList(string connectionString, string script, AliProductCategory[] categoryList)
        {
            lock (Db.GetLock(connectionString))
            {
                using (var connection = Db.Open(connectionString, script))
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    Db.Execute(connection, "DELETE FROM [ALI_PRODUCT_CATEGORY_LEVEL]", null, transaction);
                    Db.Execute(connection, "DELETE FROM [ALI_PRODUCT_CATEGORY]", null, transaction);
                    bool hasFeatures = Db.GetColumns(connection, "ALI_PRODUCT_CATEGORY").Contains("Features");
                    Save(connection, transaction, 0, categoryList, hasFeatures);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// 先写类目再写其子类目；同一上级下的次序从 0 起
        /// </summary>
        private static void Save(SQLiteConnection connection, SQLiteTransaction transaction, long parentId, AliProductCategory[] categories, bool hasFeatures)
        {
            // Writes depth-first: each category comes before its children, roots have parent 0,
            // and the order number restarts at 0 for each group of siblings. For example, roots A
            // and B, with C under A, give A(0,0), C(A,0), B(0,1).
            if (categories == null)
                return;
            int orderNum = 0;
            foreach (var item in categories)
            {
                // The names dictionary is stored as JSON text and read back by ReadNames.
                var values = new Dictionary<string, object> { { "CATEGORY_ID", item.ID }, { "CATEGORY_ISLEAF", item.Isleaf }, { "NAME", JsonConvert.SerializeObject(item.Names) } };
                if (hasFeatures)
                    values["Features"] = item.Features;
                Db.InsertRow(connection, "ALI_PRODUCT_CATEGORY", values, transaction, true);
                Db.InsertRow(connection, "ALI_PRODUCT_CATEGORY_LEVEL", new Dictionary<string, object> { { "CATEGORY_ID", item.ID }, { "CATEGORY_PARENTID", parentId }, { "ORDER_NUM", orderNum++ } }, transaction, true);
                Save(connection, transaction, item.ID, item.ChildCategories, hasFeatures);
            }
        }

        /// <summary>
        /// Produces a flat list: ChildCategories is not filled, and ORDER_NUM is selected but not
        /// mapped.
        /// </summary>
        private static List<AliProductCategory> Read(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => new AliProductCategory
            {
                ID = Db.Long(r, "CATEGORY_ID"),
                Isleaf = Db.Bool(r, "CATEGORY_ISLEAF"),
                Names = ReadNames(Db.Str(r, "NAME")),
                ParentCategoryId = Db.Long(r, "CATEGORY_PARENTID"),
                Features = Db.Str(r, "Features"),
            }).ToList();
        }

        private static Dictionary<string, string> ReadNames(string text)
        {
            // Blank text gives an empty dictionary. The JSON literal null would deserialize to
            // null.
            if (string.IsNullOrWhiteSpace(text))
                return new Dictionary<string, string>();
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
            }
            catch (JsonException)
            {
                // 不是 JSON 的名称当作中文名
                return new Dictionary<string, string> { { "zh", text } };
            }
        }
    }
}
