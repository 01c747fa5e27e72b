/*
 * Routes PMS products to the importers of the target shops' platforms. Platforms register one
 * factory per ShopType in a shared dictionary guarded by a lock. CreateProductManager groups the
 * non-null target shops by ShopType and creates one importer per group from the group's first
 * shop. It hands that importer the whole group, then merges each returned dictionary into one
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.PMS.IConvert;

namespace JSON.GTA
{
    /// <summary>
    /// 把产品库（PMS）的产品导出到其他平台的店铺（017 ProductsManage “导出到店铺”的任务）：目标店铺按平台分组，
    /// 每个平台交给它登记的产品导入（IProductManagerPMS.ImportProduct）
    /// </summary>
    public static class ProductImportToShop
    {
        private static readonly Dictionary<ShopType, Func<OnlineShop, IProductManagerPMS>> _managers = new Dictionary<ShopType, Func<OnlineShop, IProductManagerPMS>>();

        /// <summary>
        /// 平台登记它的产品导入（由目标店铺创建）
        /// </summary>
        public static void Register(ShopType shopType, Func<OnlineShop, IProductManagerPMS> create)
        {
            // Registering the same ShopType again replaces the earlier factory.
            lock (_managers)
                _managers[shopType] = create;
        }

        /// <summary>
        /// 产品导入到各目标店铺；返回以产品标识为键的导入结果（各平台的合在一起）。没有登记产品导入的平台不能导出
        /// </summary>
        public static Dictionary<string, string> CreateProductManager(PMSProduct[] products, OnlineShop sourceShop, IEnumerable<OnlineShop> toShops, bool isDirectImport)
        {
            var result = new Dictionary<string, string>();
            // With nothing to import, an empty result is returned rather than an exception.
            if (products == null || products.Length == 0 || toShops == null)
                return result;
            foreach (var group in toShops.Where(s => s != null).GroupBy(s => s.ShopType))
            {
                Func<OnlineShop, IProductManagerPMS> create;
                lock (_managers)
                    _managers.TryGetValue(group.Key, out create);
                // An unregistered platform aborts the whole call, so results already gathered for
                // earlier groups are not returned.
                if (create == null)
                    throw new NotSupportedException(string.Format("暂不支持导出产品到{0}店铺", group.Key));
                var imported = create(group.First()).ImportProduct(products, sourceShop, isDirectImport, group.ToArray());
                if (imported != null)
                {
                    // Results are keyed by product identity, so a later platform's entry for the
                    // same product overwrites the earlier one.
                    foreach (var item in imported)
                        result[item.Key] = item.Value;
                }
            }
            return result;
        }
    }
}
