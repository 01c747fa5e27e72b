/*
 * Finds the Excel template files (*.xls) kept in a shop platform's folders and caches what it
 * reads. GetByShop(OnlineShop) keeps one list per shop type in a static dictionary for the life of
 * the process, while RefreshByShop and RefreshByShopType rescan the folder without touching that
 * dictionary. The parameterless GetByShop reads a separate MSExcelTemplates folder belonging to
 * the first displayed AliExpress shop. GetTemplateColumns parses a template's columns once and
 * keeps the result in a memory cache keyed by file path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Caching;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    public class ExcelTemplate
    {
        /// <summary>
        /// Filled only by GetByShop(OnlineShop). Entries are never replaced or removed, so later
        /// file changes are seen only through the Refresh methods.
        /// </summary>
        private static Dictionary<API.Contract.ShopType, IList<ExcelTemplateInfo>> excelTemplates = new Dictionary<API.Contract.ShopType, IList<ExcelTemplateInfo>>();

        //缓存机制
        static System.Runtime.Caching.ObjectCache columnsCache;

        static System.Runtime.Caching.ObjectCache ColumnsCache
        {
            // When no cache has been assigned, the process-wide MemoryCache.Default is used.
            get { return columnsCache ?? System.Runtime.Caching.MemoryCache.Default; }
            set { columnsCache = value; }
        }

        /// <summary>
        /// Sliding expiry keeps an entry alive as long as it is read at least once every five
        /// minutes.
        /// </summary>
        static System.Runtime.Caching.CacheItemPolicy _cacheItemPolicy = new System.Runtime.Caching.CacheItemPolicy()
        {
            SlidingExpiration = TimeSpan.FromMinutes(5)
        };

        public static IList<ExcelTemplateInfo> GetByShop(OnlineShop shop)
        {
            // A shop type whose folder is missing is not cached and gets null, so the folder is
            // checked again on the next call.
            if (excelTemplates.ContainsKey(shop.ShopType)) return excelTemplates[shop.ShopType];
            string dir = System.IO.Path.Combine(shop.PlatformPath, "ExcelTemplates");
            if (System.IO.Directory.Exists(dir))
            {
                // Because the pattern has a three-character extension, Directory.GetFiles also
                // matches longer extensions such as .xlsx.
                var files = System.IO.Directory.GetFiles(dir, "*.xls");
                IList<ExcelTemplateInfo> list = new List<ExcelTemplateInfo>();
                foreach (var file in files)
                {
                    list.Add(new ExcelTemplateInfo(file, (int)shop.ShopType));
                }
                excelTemplates.Add(shop.ShopType, list);
                return list;
            }
            return null;
        }

        public static IList<ExcelTemplateInfo> RefreshByShop(OnlineShop shop)
        {
            return RefreshByShopType(shop.ShopType);
        }

        public static IList<ExcelTemplateInfo> RefreshByShopType(API.Contract.ShopType styp)
        {
            string dir = System.IO.Path.Combine(OnlineShop.GetPlatformPath(styp), "ExcelTemplates");
            if (System.IO.Directory.Exists(dir))
            {
                return GetByPath(dir);
            }
            return null;
        }

        public static IList<ExcelTemplateInfo> GetByPath(string directory)
        {
            var files = System.IO.Directory.GetFiles(directory, "*.xls");
            IList<ExcelTemplateInfo> list = new List<ExcelTemplateInfo>();
            foreach (var file in files)
            {
                // Templates read by path carry shop type 0 rather than a shop's type.
                list.Add(new ExcelTemplateInfo(file, 0));
            }
            return list;
        }

        /// <summary>
        /// Uses the first displayed AliExpress shop; with none, or with a new empty folder, the result is
        /// an empty array, never null.
        /// </summary>
        public static ExcelTemplateInfo[] GetByShop()
        {
            //加载自定义格式
            var temps = new List<ExcelTemplateInfo>();
            var shop = AppContext.AssociatedShops.Where(i => i.IsDisplay && i.ShopType == API.Contract.ShopType.Ali);
            if (shop != null && shop.Any())
            {
                var dir = System.IO.Path.Combine(shop.FirstOrDefault().PlatformPath, "MSExcelTemplates");
                if (System.IO.Directory.Exists(dir))
                {
                    var files = System.IO.Directory.GetFiles(dir, "*.xls");
                    foreach (var file in files)
                    {
                        temps.Add(new ExcelTemplateInfo(file, (int)API.Contract.ShopType.Ali));
                    }
                    return temps.ToArray();
                }
                else
                {
                    // A missing folder is created, and the empty array is still returned.
                    System.IO.Directory.CreateDirectory(dir);
                    return temps.ToArray();
                }
            }
            return temps.ToArray();
        }

        public static JSON.Libraries.ExcelTemplate.TemplateInfo GetTemplateColumns(ExcelTemplateInfo templates)
        {
            // The template file path is the cache key, so two ExcelTemplateInfo objects for the
            // same file share one parsed result.
            var file = ColumnsCache.Get(templates.TemplateFile) as Libraries.ExcelTemplate.TemplateInfo;
            if (file == null)
            {
                file = JSON.Libraries.ExcelTemplate.ExcelTemplates.GetTemplateColumns(templates.TemplateFile);
                ColumnsCache.Add(templates.TemplateFile, file,_cacheItemPolicy);

                return file;
            }
            else
            {
                return file;
            }
        }
    }
}
