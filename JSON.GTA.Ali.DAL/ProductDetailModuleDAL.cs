/*
 * Lists, writes and deletes product detail modules in ALI_PRODUCT_MODULEINFO for one shop. Add and
 * Update share Write, differing only in the flag passed to Db.InsertRow, and report success from
 * the connection's change count. Del runs a delete by MODULE_ID. Writes take the store's lock from
 * Db.GetLock; reads do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 店铺的产品详情模块（店铺商品库的 ALI_PRODUCT_MODULEINFO，033 的 DALProductDetailModule 的表）
    /// </summary>
    public interface IProductDetailModuleDAL
    {
        IEnumerable<ProductDetailModuleInfo> GetAllModules();

        bool Add(ProductDetailModuleInfo newModule);

        bool Update(ProductDetailModuleInfo newModule);

        bool Del(ProductDetailModuleInfo delModule);
    }

    internal class ProductDetailModuleDAL : IProductDetailModuleDAL
    {
        /// <summary>
        /// Every call opens this shop's ProductConnectionString, and the constructor rejects null.
        /// </summary>
        private readonly OnlineShop _shop;

        public ProductDetailModuleDAL(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            _shop = shop;
        }

        public IEnumerable<ProductDetailModuleInfo> GetAllModules()
        {
            using (var connection = Db.Open(_shop.ProductConnectionString, Db.ProductScript))
            {
                // Db.Enum is given Relation and tbd as fallbacks for type and status, and NULL
                // dates become default(DateTime).
                return Db.Query(connection, "SELECT [MODULE_ID],[MODULE_NAME],[MODULE_TYPE],[MODULE_STATUS],[MODULE_CONTENTS],[DISPLAY_CONTENT],[MODIFIED_DATE],[CREATEDDATE] FROM [ALI_PRODUCT_MODULEINFO]")
                    .Rows.Cast<System.Data.DataRow>().Select(r => new ProductDetailModuleInfo
                    {
                        Id = Db.Long(r, "MODULE_ID"),
                        Name = Db.Str(r, "MODULE_NAME"),
                        Type = Db.Enum(r, "MODULE_TYPE", ModuleType.Relation),
                        Status = Db.Enum(r, "MODULE_STATUS", DetailModuleState.tbd),
                        ModuleContents = Db.Str(r, "MODULE_CONTENTS"),
                        DisplayContent = Db.Str(r, "DISPLAY_CONTENT"),
                        ModifiedDate = Db.Date(r, "MODIFIED_DATE") ?? default(DateTime),
                        CreatedDate = Db.Date(r, "CREATEDDATE") ?? default(DateTime),
                    }).ToList();
            }
        }

        /// <summary>
        /// Writes all eight columns keyed by MODULE_ID. The replace flag goes straight to
        /// Db.InsertRow: Add passes false and Update passes true.
        /// </summary>
        private bool Write(ProductDetailModuleInfo module, bool replace)
        {
            var values = new Dictionary<string, object>
            {
                { "MODULE_ID", module.Id }, { "MODULE_NAME", module.Name }, { "MODULE_TYPE", module.Type }, { "MODULE_STATUS", module.Status },
                { "MODULE_CONTENTS", module.ModuleContents }, { "DISPLAY_CONTENT", module.DisplayContent },
                { "MODIFIED_DATE", module.ModifiedDate }, { "CREATEDDATE", module.CreatedDate },
            };
            lock (Db.GetLock(_shop.ProductConnectionString))
            {
                using (var connection = Db.Open(_shop.ProductConnectionString, Db.ProductScript))
                {
                    Db.InsertRow(connection, "ALI_PRODUCT_MODULEINFO", values, null, replace);
                    // Success means the insert reported at least one changed row on this
                    // connection.
                    return connection.Changes > 0;
                }
            }
        }

        public bool Add(ProductDetailModuleInfo newModule)
        {
            return Write(newModule, false);
        }

        public bool Update(ProductDetailModuleInfo newModule)
        {
            return Write(newModule, true);
        }

        public bool Del(ProductDetailModuleInfo delModule)
        {
            lock (Db.GetLock(_shop.ProductConnectionString))
            {
                using (var connection = Db.Open(_shop.ProductConnectionString, Db.ProductScript))
                    Db.Execute(connection, "DELETE FROM [ALI_PRODUCT_MODULEINFO] WHERE [MODULE_ID] = @id", new { id = delModule.Id });
            }
            // Returns true whether or not a row with that MODULE_ID existed.
            return true;
        }
    }
}
