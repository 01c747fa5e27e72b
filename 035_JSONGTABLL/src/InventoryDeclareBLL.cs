/*
 * Caches product declaration data by normalized SKU and writes product edits back through the
 * inventory API client. Lookups fetch from the API with GetProductBySkuNoCache, and
 * SetDeclareProduct turns the record into an InventoryDeclareProduct stored in the dictionary. A
 * null is stored for an unknown SKU, so that miss is cached too. GetDelareProduct serves a cached
 * entry when one exists; GetRfreshDelareProduct and GetProductBySku always refetch and overwrite.
 * ClearCache empties the dictionary, and one shared instance comes from EnsureInstance.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

using System.Collections.Generic;
namespace JSON.GTA.BLL
{
    public class InventoryDeclareBLL
    {
        /// <summary>
        /// Created on first EnsureInstance call; creation is not locked.
        /// </summary>
        private static InventoryDeclareBLL instance;

        public static InventoryDeclareBLL EnsureInstance()
        {
            if (instance == null)
            {
                instance = new InventoryDeclareBLL();
            }
            return instance;
        }
        private readonly InventoryClient _client;
        /// <summary>
        /// Keyed by SKU upper-cased and trimmed; a null value records that the API had no product
        /// for that SKU.
        /// </summary>
        private readonly Dictionary<string, InventoryDeclareProduct> _declareProductMap;

        private InventoryDeclareBLL()
        {
            _declareProductMap = new Dictionary<string, InventoryDeclareProduct>();
            _client = ApiClient.GetInventoryClient();
        }

        public void ClearCache() { _declareProductMap.Clear(); }

        /// <summary>
        /// 添加或编辑产品
        /// </summary>
        /// <param name="skuCode">sku编码</param>
        /// <param name="inventoryProduct">要添加或编辑的产品信息</param>
        public bool AddOrUpdateProduct(string skuCode,InventoryDeclareProduct inventoryProduct)
        {
            // Categories must be loaded first, because a new product takes the first category.
            if (InventoryCategoryBLL.Current.Categories == null)
              InventoryCategoryBLL.Current.GetCategories();

            // An existing product is fetched so that fields this edit does not set keep their
            // server values.
            Product product = this._client.GetProductBySku2(skuCode);
            if (product == null)
            {
                product = new Product();
                product.Sku = skuCode;
                //因为是新加，这些属性应该是默认的值不会有修改的情况，无需获取所以给上默认值
                product.Quantity = 100;
                // New products get quantity 100 and the first category in Sort order, so at least
                // one category must exist.
                product.CategoryId = InventoryCategoryBLL.Current.Categories[0].Id;
            }

            //编辑显示内容拿到之后赋值，传下去
            product.Name = inventoryProduct.Name;
            product.ENDeclareName = inventoryProduct.DeclaredNameEn;
            product.CHDeclareName = inventoryProduct.DeclaredNameCn;
            product.Property =inventoryProduct.Property;
            product.DeclaredValue = inventoryProduct.DeclaredValue;
            product.Weight = inventoryProduct.Weight;
            product.UnitCost = inventoryProduct.UnitCost;
            product.Remark = inventoryProduct.Remark;
           // The API's result is returned as is; the declaration cache is not updated here.
           return _client.AddOrUpdateProduct(product);
        }




        /// <summary>
        /// 预报单录入获取缓存报关品名
        /// </summary>
        /// <param name="skuCode"></param>
        /// <returns></returns>
        public InventoryDeclareProduct GetDelareProduct(string skuCode)
        {
            if (string.IsNullOrWhiteSpace(skuCode))
                return null;
            // Normalized key, e.g. " ab-1 " becomes "AB-1".
            var sku = skuCode.ToUpper().Trim();
            InventoryDeclareProduct product;
            lock (_declareProductMap)
            {
                // TryGetValue also succeeds for a cached null, so a SKU known to be missing
                // returns null without another API call.
                if (_declareProductMap.TryGetValue(sku, out product))
                    return product;
            }
       
                // The fetch runs outside the lock, so two concurrent misses may both fetch and the
                // later write wins; the raw SKU is normalized again inside SetDeclareProduct,
                // giving the same key.
                this.SetDeclareProduct(skuCode, this.GetProductBySkuNoCache(skuCode));
           

            _declareProductMap.TryGetValue(sku, out product);
            return product;
        }

        /// <summary>
        /// 永远不来自缓存获取最新数据
        /// </summary>
        /// <param name="skuCode"></param>
        /// <returns></returns>
        public InventoryDeclareProduct GetRfreshDelareProduct(string skuCode)
        {
            if (string.IsNullOrWhiteSpace(skuCode))
                return null;
            var sku = skuCode.ToUpper().Trim();
           
                // Always fetched from the API; the cached entry is overwritten, or set to null if
                // the product is gone.
                this.SetDeclareProduct(skuCode, this.GetProductBySkuNoCache(skuCode));


            this._declareProductMap.TryGetValue(sku, out var product);
            return product;
        }

        /// <summary>
        /// Same steps as GetRfreshDelareProduct: always fetches and overwrites the cache.
        /// </summary>
        public InventoryDeclareProduct GetProductBySku(string skuCode)
        {

            if (string.IsNullOrWhiteSpace(skuCode))
                return null;
            var sku = skuCode.ToUpper().Trim();
          
                this.SetDeclareProduct(skuCode, this.GetProductBySkuNoCache(skuCode));
            


            this._declareProductMap.TryGetValue(sku, out var product);
            return product;
        }

        public Product2 GetProductBySkuNoCache(string skuCode)
        {
            if (string.IsNullOrWhiteSpace(skuCode))
                return null;

            // Returns the raw API record; nothing is cached here.
            return this._client.GetDeclareProduct(skuCode);
        }

        /// <summary>
        /// 缓存报关品名
        /// </summary>
        public void SetDeclareProduct(string skuCode, Product2 product)
        {
            if (string.IsNullOrWhiteSpace(skuCode))
                return;

            var sku = skuCode.ToUpper().Trim();
            lock (_declareProductMap)
            {
                // Storing null marks the SKU as absent, so GetDelareProduct will not fetch it
                // again until the cache is cleared or refreshed.
                if (product == null)
                    this._declareProductMap[sku] = null;
                else
                {
                    // Only the declaration-related fields are copied into the cached value.
                    var inventoryProduct = new InventoryDeclareProduct(product.CHDeclareName, product.ENDeclareName,
                                                                    product.DeclaredValue, product.Weight,
                                                                    product.Battery, product.CustomsCode, product.IsLiquid,
                                                                    product.IsPureBattery, product.Name, product.Positions,
                                                                    product.UnitCost);
                    //获取报关信息
                    this._declareProductMap[sku] = inventoryProduct;
                }
            }
        }
    }
}
