/*
 * Keeps each product's customs-declaration data (trade names, declared price and weight, cost
 * price, special-goods flags, HS code, source links) in step across a remote product client, the
 * local product store, an in-memory cache and the on-screen product summary. Values are saved
 * locally through _productDAL or a factory-made DAL, and every successful local save also
 * refreshes the static _productRefrences cache. GetRefrence reads in the order cache, then local
 * store, then the online product API, filling the local store and cache as it goes. Batch upload
 * and download loops report progress and pause through a GTATask. GetDeclare picks inventory or
 * online data according to the declare settings and then applies trade-name templates.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : JSON.GTA.BLL.BaseBll
    {
        #region 从服务器获取自定义信息
        /// <summary>
        /// Merges the server's custom record into the local reference and source array, both passed
        /// by ref so the caller sees the merged objects, then saves the result locally. When
        /// isCoverLocal is true, each non-blank server value overwrites the local one; otherwise
        /// server values only fill local blanks or nulls. For example, with local TradeName "Cable"
        /// and server TradeName "USB Cable", cover mode gives "USB Cable" and fill mode keeps
        /// "Cable". Returns true whenever no exception escapes.
        /// </summary>
        private bool GetCustomInfoFromServer(long productId, ref JSON.GTA.Ali.Entity.AliProductSource[] sources, ref JSON.GTA.Ali.Entity.AliProductRefrence refrence, bool isCoverLocal)
        {
            ProductCustom proCustom = ApiClient.GetProductClient().GetCustom(base.CurrentShop.ShopId, productId);
            // A null server record skips all merging, but the local values are still saved below.
            if (proCustom != null)
            {
                if (isCoverLocal)
                {
                    if (!string.IsNullOrWhiteSpace(proCustom.LocalRemark))
                    {
                        refrence.Remark = proCustom.LocalRemark;
                    }

                    if (!string.IsNullOrWhiteSpace(proCustom.TradeName))
                    {
                        refrence.TradeName = proCustom.TradeName;
                    }

                    if (!string.IsNullOrWhiteSpace(proCustom.TradeNameCN))
                    {
                        refrence.TradeNameCN = proCustom.TradeNameCN;
                    }

                    if (proCustom.CostPrice != null)
                    {
                        refrence.CostPrice = proCustom.CostPrice;
                    }

                    if (proCustom.DeclareWeight != null)
                    {
                        refrence.DeclareWeight = proCustom.DeclareWeight;
                    }

                    if (proCustom.DeclarePrice != null)
                    {
                        refrence.DeclarePrice = proCustom.DeclarePrice;
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(refrence.Remark))
                    {
                        refrence.Remark = proCustom.LocalRemark;
                    }

                    if (string.IsNullOrWhiteSpace(refrence.TradeName))
                    {
                        refrence.TradeName = proCustom.TradeName;
                    }

                    if (string.IsNullOrWhiteSpace(refrence.TradeNameCN))
                    {
                        refrence.TradeNameCN = proCustom.TradeNameCN;
                    }

                    if (refrence.CostPrice == null)
                    {
                        refrence.CostPrice = proCustom.CostPrice;
                    }

                    if (refrence.DeclareWeight == null)
                    {
                        refrence.DeclareWeight = proCustom.DeclareWeight;
                    }

                    if (refrence.DeclarePrice == null)
                    {
                        refrence.DeclarePrice = proCustom.DeclarePrice;
                    }
                }

                // The update time, the special-goods flags and HsCode are always taken from the
                // server in both modes, even when the server values are empty or false.
                refrence.UpdateTime = proCustom.UpdateTime;
                refrence.IsBattery = proCustom.IsBattery;
                refrence.IsLiquid = proCustom.IsLiquid;
                refrence.IsPureBattery = proCustom.IsPureBattery;
                refrence.IsBreakable = proCustom.IsBreakable;
                refrence.ContainsSpecialGoods = proCustom.ContainsSpecialGoods;
                refrence.HsCode = proCustom.HsCode;

                // Source entries are matched by Id. A matching local entry is merged field by
                // field under the same cover or fill rule, and a server entry with no local match
                // is appended as a new source.
                if (proCustom.SourceList != null)
                {
                    System.Collections.Generic.List<AliProductSource> sourceList = new System.Collections.Generic.List<AliProductSource>();
                    // A null local array is treated as empty, so every server source becomes new.
                    if (sources != null)
                    {
                        sourceList.AddRange(sources);
                    }

                    foreach (ProductCustomSource sItem in proCustom.SourceList)
                    {
                        // Gives the position of the local source with the same Id as the server
                        // entry, or -1 when there is none.
                        int localIndex = sourceList.IndexOf((tmp) => { return tmp.Id == sItem.Id; });
                        if (localIndex != -1)
                        {
                            if (isCoverLocal)
                            {
                                if (!string.IsNullOrWhiteSpace(sItem.Title))
                                {
                                    sourceList[localIndex].Title = sItem.Title;
                                }

                                if (!string.IsNullOrWhiteSpace(sItem.Uri))
                                {
                                    sourceList[localIndex].Uri = sItem.Uri;
                                }

                                if (!string.IsNullOrWhiteSpace(sItem.Remark))
                                {
                                    sourceList[localIndex].Remark = sItem.Remark;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(sourceList[localIndex].Title))
                                {
                                    sourceList[localIndex].Title = sItem.Title;
                                }

                                if (string.IsNullOrWhiteSpace(sourceList[localIndex].Uri))
                                {
                                    sourceList[localIndex].Uri = sItem.Uri;
                                }

                                if (string.IsNullOrWhiteSpace(sourceList[localIndex].Remark))
                                {
                                    sourceList[localIndex].Remark = sItem.Remark;
                                }
                            }
                        }
                        else
                        {
                            JSON.GTA.Ali.Entity.AliProductSource source = new JSON.GTA.Ali.Entity.AliProductSource();
                            source.Id = sItem.Id;
                            source.Title = sItem.Title;
                            source.Uri = sItem.Uri;
                            source.Remark = sItem.Remark;
                            sourceList.Add(source);
                        }
                    }

                    // Replaces the caller's array only when the server sent a source list, so
                    // local sources are left as they are when the server has none.
                    sources = sourceList.ToArray();
                }

            }

            // Passes local id 0 to the save.
            SaveCustomInfo(productId, sources, refrence, 0);

            return true;
        }
        #endregion

        #region 保存自定义信息
        /// <summary>
        /// Writes the sources and reference to the local store, then caches the reference if it
        /// qualifies (see RefreshRefrenceMemory). proLocalId is passed through to the DAL
        /// unchanged.
        /// </summary>
        public void SaveCustomInfo(long productId, AliProductSource[] sources, AliProductRefrence refrence, int proLocalId = 0)
        {
            _productDAL.SaveProductRefrence(productId, proLocalId, sources, refrence);
            RefreshRefrenceMemory(productId, refrence);
        }

        /// <summary>
        /// Saves a full product's reference and sources, using 0 as the product id when ProductId
        /// is null and the product's ID as the local id. It then rebuilds its summary item and
        /// inserts or replaces it in SummaryProducts, matched by AliProductItem.Compare. Always
        /// returns true when no exception escapes.
        /// </summary>
        public bool SaveCustomInfo(AliProduct product)
        {
            SaveCustomInfo(product.ProductId.GetValueOrDefault(), product.SourceList, product.ProductRefrence, product.ID);

            AliProductItem item = new AliProductItem();
            item.UpdateProperty(product);

            #region 刷新界面，不做堵塞
            SummaryProducts.InsertOrReplaceForThread(item, AliProductItem.Compare);
            #endregion

            return true;
        }
        #endregion

        /// <summary>
        /// Uses this instance's DAL. When isUploadServer is true, a false reply from the server
        /// stops the local save and is returned.
        /// </summary>
        public bool SaveRefrence(long productId, JSON.GTA.Ali.Entity.AliProductRefrence refrence, bool isUploadServer = false)
        {
            return SaveRefrence(_productDAL, refrence, productId, isUploadServer);
        }

        public JSON.GTA.Ali.Entity.AliProductRefrence GetRefrenceFromLocal(long productId)
        {
            return GetProductRefrenceForLocal(_productDAL, productId);
        }

        /// <summary>
        /// Fills refrence from the online product API with a refreshed fetch. categoryId is used
        /// only when productId is not positive.
        /// </summary>
        public void GetProductRefrenceForOnline(long productId, long categoryId, JSON.GTA.Ali.Entity.AliProductRefrence refrence)
        {
            GetRefrenceFromOnline(_productAPI, refrence, productId, true, categoryId);
        }

        public JSON.GTA.Ali.Entity.AliProductSource[] GetProdcutSourceForLocal(long productId)
        {
            return _productDAL.GetProdcutSourceByProductId(productId);
        }

        /// <summary>
        /// Runs once per id in order, updating the task message before each item and letting the
        /// task pause between items. An id that is zero or negative counts as an error and is
        /// skipped. Any exception while reading, uploading or saving counts as a failure, and the
        /// id is added to a list such as "101;205;". That list, together with the total, success,
        /// failure and error counts, goes into the final message.
        /// </summary>
        public void UploadSelectByCustom(long[] productIds, JSON.GTA.Tasks.GTATask task)
        {
            int successcnt = 0, failcnt = 0, errorcnt = 0;
            string failProductIds = string.Empty;
            for (int i = 0; i < productIds.Length; i++)
            {
                task.Message = string.Format(JSON.GTA.Ali.BLL.RSBll.UploadSelectByCustomProgress, i + 1, productIds.Length, successcnt, failcnt, errorcnt);
                task.CheckIsPause();

                if (productIds[i] > 0)
                {
                    try
                    {
                        // A product with no stored reference starts from an empty one.
                        JSON.GTA.Ali.Entity.AliProductRefrence refrence = GetRefrenceFromLocal(productIds[i]);
                        if (refrence == null)
                        {
                            refrence = new JSON.GTA.Ali.Entity.AliProductRefrence();
                        }

                        JSON.GTA.Ali.Entity.AliProductSource[] sources = GetProdcutSourceForLocal(productIds[i]);

                        // The reference and sources are passed by ref, and whatever they hold
                        // after the call is what gets saved locally.
                        UploadCustomInfoToServer(productIds[i], ref sources, ref refrence, false);
                        SaveCustomInfo(productIds[i],sources,refrence);
                        successcnt++;
                    }
                    catch
                    {
                        failProductIds += string.Format("{0};", productIds[i]);
                        failcnt++;
                    }
                }
                else
                {
                    errorcnt++;
                }
            }

            task.Message = string.Format(RSBll.UploadSelectByCustomComplete, productIds.Length, successcnt, failcnt, errorcnt, failProductIds);
        }

        /// <summary>
        /// Downloads and merges server custom info for each id, using the same counters and
        /// progress and pause handling as the upload loop, but without a list of failed ids. After
        /// the merge, the product is loaded again through GetProductByOnlineIDForDAL with false,
        /// the merged reference and sources are put on it, and its summary row is inserted or
        /// replaced. An exception at any step, including a null product, counts as a failure for
        /// that id.
        /// </summary>
        public void DownloadSelectByCustom(long[] productIds, bool isCoverLocal, JSON.GTA.Tasks.GTATask task)
        {
            int successcnt = 0, failcnt = 0, errorcnt = 0;
            for (int i = 0; i < productIds.Length; i++)
            {
                task.Message = string.Format(JSON.GTA.Ali.BLL.RSBll.DownloadSelectByCustomProgress, i + 1, productIds.Length, successcnt, failcnt, errorcnt);
                task.CheckIsPause();

                if (productIds[i] > 0)
                {
                    try
                    {
                        JSON.GTA.Ali.Entity.AliProductRefrence refrence = GetRefrenceFromLocal(productIds[i]);
                        if (refrence == null)
                        {
                            refrence = new JSON.GTA.Ali.Entity.AliProductRefrence();
                        }

                        JSON.GTA.Ali.Entity.AliProductSource[] sources = GetProdcutSourceForLocal(productIds[i]);
                        GetCustomInfoFromServer(productIds[i], ref sources, ref refrence, isCoverLocal);
                        JSON.GTA.Ali.Entity.AliProduct item = GetProductByOnlineIDForDAL(productIds[i],false);
                        // Copies the merged values into the product's existing reference object
                        // rather than replacing the object.
                        item.ProductRefrence.Copy(refrence);
                        item.SourceList = sources;
                        JSON.GTA.Ali.Entity.AliProductItem citem = new AliProductItem();

                        citem.UpdateProperty(item);
                        SummaryProducts.InsertOrReplaceForThread(citem, AliProductItem.Compare);

                        successcnt++;
                    }
                    catch
                    {
                        failcnt++;
                    }
                }
                else
                {
                    errorcnt++;
                }
            }
            task.Message = string.Format(RSBll.DownloadSelectByCustomComplete, productIds.Length, successcnt, failcnt, errorcnt);
        }

        #region 静态方法
        /// <summary>
        /// Fills source from the online API. A positive productId fetches the product (refreshed
        /// when isRefresh is true), sets DeclareWeight from its gross weight, and sets DeclarePrice
        /// and CostPrice from its price through RateHelper using the shop currency, with CNY and
        /// true given for the cost price. Trade names then come from the product's category. With
        /// no positive productId, only a positive categoryId is used, for trade names alone. When
        /// neither applies, or no product comes back, source is left unchanged.
        /// </summary>
        private static void GetRefrenceFromOnline(JSON.GTA.Ali.API.IProductAPI api, JSON.GTA.Ali.Entity.AliProductRefrence source, long productId, bool isRefresh = false, long categoryId = 0)
        {
            if (source == null)
            {
                // The exception's parameter name is "refrence", not "source".
                throw new System.ArgumentNullException("refrence");
            }

            if (productId > 0)
            {
                JSON.GTA.Ali.Entity.AliProduct aProduct = api.GetProductCKG(productId, isRefresh);
                if (aProduct != null)
                {
                    source.DeclareWeight = aProduct.GrossWeight;
                    source.DeclarePrice = RateHelper.Current.GetRateConverPrice(aProduct.ProductPrice, api.CurrentShop.Currency);
                    source.CostPrice = (decimal)RateHelper.Current.GetRateConverPrice(aProduct.ProductPrice, api.CurrentShop.Currency, "CNY", true);

                    setCategoryInfo(api, source, aProduct.CategoryId);
                }
            }
            else if (categoryId > 0)
            {
                setCategoryInfo(api, source, categoryId);
            }
        }

        /// <summary>
        /// Looks up the category in three places, stopping at the first hit: the static _categories
        /// list, the shop's cached category list from the DAL factory, and then a remote request by
        /// id. A category found outside the static list is added to that list, so later calls for
        /// the same id skip the DAL and remote steps. Trade names are set from the category's
        /// English and Chinese names only when a category was found.
        /// </summary>
        private static void setCategoryInfo(JSON.GTA.Ali.API.IProductAPI api, JSON.GTA.Ali.Entity.AliProductRefrence source, long categoryId)
        {
            JSON.GTA.Ali.Entity.AliProductCategory category = _categories.FirstOrDefault((tmp) => { return tmp.ID == categoryId; });
            if (category == null)
            {
                category = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductCategoryDAL(api.CurrentShop).GetCategoryCacheList().FirstOrDefault((c) => { return c.ID == categoryId; });
                if (category == null)
                {
                    category = JSON.GTA.Ali.API.ProductCategoryQmApi.CreaceInstance(api.CurrentShop).GetPostCategoryById(categoryId);
                }

                _categories.Add(category);
            }

            if (category != null)
            {
                source.TradeName = category.EnName;
                source.TradeNameCN = category.CnName;
            }
        }

        private static JSON.GTA.Ali.Entity.AliProductRefrence GetProductRefrenceForLocal(JSON.GTA.Ali.DAL.IProductDAL dal, long productId)
        {
            return dal.GetProductRefrenceByProductId(productId);
        }

        /// <summary>
        /// Reads the reference through the order DAL, keyed by shop and child order id.
        /// </summary>
        private static JSON.GTA.Ali.Entity.AliProductRefrence GetProductRefrenceForLocalChildOrderId(JSON.GTA.Ali.DAL.IMSOrderDAL dal, JSON.GTA.Entity.OnlineShop currentShop, long childOrderId)
        {
            return dal.GetProductRefrenceByProductId(currentShop, childOrderId);
        }

        /// <summary>
        /// When isUploadServer is true, sends the reference fields and special-goods flags to the
        /// server without any source list before saving locally. A false reply returns false and
        /// skips the local save, so local data changes only after the server accepts it. Without
        /// upload, it always saves locally and returns true.
        /// </summary>
        private static bool SaveRefrence(JSON.GTA.Ali.DAL.IProductDAL dal, JSON.GTA.Ali.Entity.AliProductRefrence refrence, long productId, bool isUploadServer = false)
        {
            if (isUploadServer)
            {
                ProductCustom data = new ProductCustom
                {
                    CostPrice = refrence.CostPrice,
                    DeclarePrice = refrence.DeclarePrice,
                    DeclareWeight = refrence.DeclareWeight,
                    LocalRemark = refrence.Remark,
                    ProductId = productId,
                    TradeName = refrence.TradeName,
                    TradeNameCN = refrence.TradeNameCN,

                    IsBattery = refrence.IsBattery,
                    IsPureBattery = refrence.IsPureBattery,
                    IsLiquid = refrence.IsLiquid,
                    IsBreakable = refrence.IsBreakable,
                    ContainsSpecialGoods = refrence.ContainsSpecialGoods,
                    HsCode = refrence.HsCode,
                };

                bool ret_code = ApiClient.GetProductClient().UploadCustomWithoutSource(dal.CurrentShop.ShopId, data);

                if (ret_code == false)
                    return ret_code;
            }

            SaveRefrence(dal, refrence, productId);

            return true;
        }

        /// <summary>
        /// Writes to the local store first, then updates the memory cache, so the cache only holds
        /// values that have been passed to the DAL.
        /// </summary>
        private static void SaveRefrence(JSON.GTA.Ali.DAL.IProductDAL dal, JSON.GTA.Ali.Entity.AliProductRefrence refrence, long productId)
        {
            dal.SaveProductRefrence(productId, refrence);
            RefreshRefrenceMemory(productId, refrence);
        }

        /// <summary>
        /// Caches the reference only when productId is positive and at least one of TradeName or
        /// TradeNameCN is non-empty. It returns true when cached. A reference with both names empty
        /// is not cached, and any entry already held for that id is left in place. The lock guards
        /// the static dictionary, which GetRefrence also reads under the same lock.
        /// </summary>
        private static bool RefreshRefrenceMemory(long productId, JSON.GTA.Ali.Entity.AliProductRefrence refrence)
        {
            if (productId > 0 && refrence != null)
            {
                if (!string.IsNullOrEmpty(refrence.TradeName) || !string.IsNullOrEmpty(refrence.TradeNameCN))
                {
                    lock (_productRefrences)
                    {
                        _productRefrences[productId] = refrence;
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 保存阿里巴巴商品的报关属性
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="productId"></param>
        /// <param name="refrence"></param>
        /// <param name="isUploadServer"></param>
        /// <returns></returns>
        public static bool SaveRefrence(JSON.GTA.Entity.OnlineShop currentShop, long productId, JSON.GTA.Ali.Entity.AliProductRefrence refrence, bool isUploadServer)
        {
            // Creates a DAL for the given shop on each call.
            return SaveRefrence(JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDAL(currentShop), refrence, productId, isUploadServer);
        }

        /// <summary>
        /// 获取报关属性
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static JSON.GTA.Ali.Entity.AliProductRefrence GetProductRefrenceForLocal(JSON.GTA.Entity.OnlineShop currentShop, long productId)
        {
            return GetProductRefrenceForLocal(JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDAL(currentShop), productId);
        }

        /// <summary>
        /// 获取服务器的报关属性
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="productId"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool GetRefrenceFromServer(JSON.GTA.Entity.OnlineShop currentShop, long productId, JSON.GTA.Ali.Entity.AliProductRefrence source)
        {
            // Checks the arguments before any server call: a productId of zero or less and a null
            // source each throw ArgumentNullException.
            if (productId <= 0)
            {
                throw new System.ArgumentNullException("productId");
            }

            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            // Every field below is overwritten from the server reply without merging. When the
            // reply is null, the values and HsCode become null and the flags become false. The
            // method returns true whenever it does not throw.
            JSON.GTA.API.Contract.ProductCustom refrence = ApiClient.GetProductClient().GetCustomWithoutSource(currentShop.ShopId, productId);

            source.CostPrice = refrence?.CostPrice;
            source.DeclarePrice = refrence?.DeclarePrice;
            source.DeclareWeight = refrence?.DeclareWeight;
            source.Remark = refrence?.LocalRemark;
            source.TradeName = refrence?.TradeName;
            source.TradeNameCN = refrence?.TradeNameCN;
            source.UpdateTime = refrence?.UpdateTime;

            if (refrence == null)
            {
                source.IsBattery = false;
                source.IsBreakable = false;
                source.IsLiquid = false;
                source.IsPureBattery = false;
                source.ContainsSpecialGoods = false;
            }
            else
            {
                source.IsBattery = refrence.IsBattery;
                source.IsBreakable = refrence.IsBreakable;
                source.IsLiquid = refrence.IsLiquid;
                source.IsPureBattery = refrence.IsPureBattery;
                source.ContainsSpecialGoods = refrence.ContainsSpecialGoods;
            }

            source.HsCode = refrence?.HsCode;

            return true;
        }

        /// <summary>
        /// 从在线获取报关整套参数来源
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="productId"></param>
        /// <param name="refrence"></param>
        public static void GetRefrenceFromOnline(JSON.GTA.Entity.OnlineShop currentShop, long productId, JSON.GTA.Ali.Entity.AliProductRefrence refrence)
        {
            // Always asks for a refreshed fetch and passes no category id, so a productId of zero
            // or less leaves refrence unchanged.
            GetRefrenceFromOnline(JSON.GTA.Ali.API.ProductQmApi.EnsureInstance(currentShop), refrence, productId, true);
        }

        /// <summary>
        /// 获取报关整套参数来源
        /// </summary>
        /// <param name="skuCode"></param>
        /// <returns></returns>
        public static JSON.GTA.Ali.Entity.AliProductDeclare GetRefrenceFromInventory(string skuCode)
        {
            return GetAliProductDeclare(skuCode);
        }

        /// <summary>
        /// Builds the declare data from the inventory declare record for a SKU. Any exception from
        /// the lookup is swallowed, and with no record an empty declare object is returned rather
        /// than null. Declared value and weight are converted from decimal to double and set only
        /// when they have a value.
        /// </summary>
        private static JSON.GTA.Ali.Entity.AliProductDeclare GetAliProductDeclare(string skuCode)
        {
            JSON.GTA.Ali.Entity.AliProductDeclare refrence = new JSON.GTA.Ali.Entity.AliProductDeclare();
            JSON.GTA.Entity.InventoryDeclareProduct declareInfo = null;
            try
            {
                declareInfo = JSON.GTA.BLL.InventoryDeclareBLL.EnsureInstance().GetDelareProduct(skuCode);
            }
            catch (Exception)
            {
            }

            //设置商品报关参数
            if (declareInfo != null)
            {
                refrence.TradeName = declareInfo.DeclaredNameEn;
                refrence.TradeNameCN = declareInfo.DeclaredNameCn;
                refrence.IsBattery = declareInfo.Battery;
                refrence.CustomsCode = declareInfo.CustomsCode;

                if (declareInfo.DeclaredValue.HasValue)
                {
                    refrence.DeclarePrice = (double)declareInfo.DeclaredValue.Value;
                }

                if (declareInfo.Weight.HasValue)
                {
                    refrence.DeclareWeight = (double)declareInfo.Weight.Value;
                }

                refrence.InventoryName = declareInfo.Name;
                refrence.InventoryPositions = declareInfo.Positions;
                refrence.InventoryProperties = declareInfo.Property;
                refrence.InventoryRemark = declareInfo.Remark;
            }

            return refrence;
        }

        /// <summary>
        /// 获取报关整套参数来源
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="isDownloadOnline"></param>
        /// <returns></returns>
        public static JSON.GTA.Ali.Entity.AliProductDeclare GetRefrence(long productId, JSON.GTA.Entity.OnlineShop currentShop, bool isDownloadOnline = true)
        {
            // Returns null when productId is zero or less. It also returns null when the local
            // record has no trade name and isDownloadOnline is false.
            JSON.GTA.Ali.Entity.AliProductDeclare refrence = new JSON.GTA.Ali.Entity.AliProductDeclare();
            if (productId <= 0)
            {
                return null;
            }

            JSON.GTA.Ali.Entity.AliProductRefrence source;
            // The static cache is checked first under its lock. A hit returns the cached values
            // without touching the local store or the network, and the shop is not used.
            lock (_productRefrences)
            {
                if (!_productRefrences.TryGetValue(productId, out source))
                {
                    source = null;
                }
            }

            // Because refrence has just been created, the empty and non-positive checks below take
            // the cached values into the result.
            if (source != null)
            {
                if (string.IsNullOrEmpty(refrence.TradeName))
                {
                    refrence.TradeName = source.TradeName;
                }
                if (string.IsNullOrEmpty(refrence.TradeNameCN))
                {
                    refrence.TradeNameCN = source.TradeNameCN;
                }

                if (refrence.DeclarePrice == null || refrence.DeclarePrice <= 0)
                {
                    refrence.DeclarePrice = source.DeclarePrice;
                }

                if (refrence.DeclareWeight == null || refrence.DeclareWeight <= 0)
                {
                    refrence.DeclareWeight = source.DeclareWeight;
                }

                refrence.CostPrice = source.CostPrice;
                refrence.UpdateTime = source.UpdateTime;
                refrence.IsBreakable = source.IsBreakable;
                refrence.IsLiquid = source.IsLiquid;
                refrence.IsPureBattery = source.IsPureBattery;
                refrence.IsBattery = source.IsBattery;
                refrence.ContainsSpecialGoods = source.ContainsSpecialGoods;
                refrence.HsCode = source.HsCode;
            }
            else
            {
                // The shop is required only on a cache miss. A cache hit succeeds even with a null
                // shop.
                if (currentShop == null)
                {
                    throw new System.ArgumentNullException("currentShop");
                }

                JSON.GTA.Ali.DAL.IProductDAL dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDAL(currentShop);
                source = GetProductRefrenceForLocal(dal, productId);
                // A record counts as missing when it is null or has both trade names blank. For
                // example, a stored record with DeclarePrice 3.5 but no names is treated as
                // missing and is refilled online when allowed.
                if (source == null || (string.IsNullOrWhiteSpace(source.TradeName) && string.IsNullOrWhiteSpace(source.TradeNameCN)))
                {
                    if (isDownloadOnline)
                    {
                        JSON.GTA.Ali.API.IProductAPI api = JSON.GTA.Ali.API.ProductQmApi.EnsureInstance(currentShop);
                        if (source == null)
                        {
                            source = new JSON.GTA.Ali.Entity.AliProductRefrence();
                        }
                        // Online fetch and save errors are swallowed. The result then uses
                        // whatever source already held, which may be an empty reference.
                        try
                        {
                            GetRefrenceFromOnline(api, source, productId, false);
                            // Saving also caches the online result, so the next call for this id
                            // is a cache hit if a trade name came back.
                            SaveRefrence(dal, source, productId);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // A usable local record is put into the cache so that later calls skip the
                    // local store.
                    RefreshRefrenceMemory(productId, source);
                }

                if (string.IsNullOrEmpty(refrence.TradeName))
                {
                    refrence.TradeName = source.TradeName;
                }
                if (string.IsNullOrEmpty(refrence.TradeNameCN))
                {
                    refrence.TradeNameCN = source.TradeNameCN;
                }

                if (refrence.DeclarePrice == null || refrence.DeclarePrice <= 0)
                {
                    refrence.DeclarePrice = source.DeclarePrice;
                }

                if (refrence.DeclareWeight == null || refrence.DeclareWeight <= 0)
                {
                    refrence.DeclareWeight = source.DeclareWeight;
                }

                refrence.IsBreakable = source.IsBreakable;
                refrence.IsLiquid = source.IsLiquid;
                refrence.IsPureBattery = source.IsPureBattery;
                refrence.IsBattery = source.IsBattery;
                refrence.ContainsSpecialGoods = source.ContainsSpecialGoods;
                // In this path the source's HsCode is copied into CustomsCode.
                refrence.CustomsCode = source.HsCode;

                refrence.CostPrice = source.CostPrice;
                refrence.UpdateTime = source.UpdateTime;
            }

            return refrence;
        }

        /// <summary>
        /// (商品--库存--阿里巴巴API)
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="productId"></param>
        /// <param name="declareSetter"></param>
        /// <returns></returns>
        public static JSON.GTA.Ali.Entity.AliProductDeclare GetDeclare(JSON.GTA.Entity.OnlineShop currentShop, long productId, JSON.GTA.Entity.DeclareSetterInfo declareSetter,string storeCode=null)
        {
            // Picks the source from declareSetter.DecalreReadWay. Inventory reads by storeCode and
            // needs a non-blank storeCode. OnlineAPI goes through GetRefrence and needs a positive
            // productId. For any other way, or when these inputs are missing, the values stay
            // empty. The trade-name templates from the settings are applied afterwards in every
            // case.
            JSON.GTA.Ali.Entity.AliProductDeclare refrence = new JSON.GTA.Ali.Entity.AliProductDeclare();
            JSON.GTA.Ali.Entity.AliProductRefrence onlineSource = new JSON.GTA.Ali.Entity.AliProductRefrence();

            #region 直接从库存获取
            if (declareSetter.DecalreReadWay == JSON.GTA.Entity.DeclareSetterInfo.DecalreReadType.Inventory)
            {
                if (!string.IsNullOrWhiteSpace(storeCode))
                {
                    JSON.GTA.API.Contract.Product2 productDeclareInfo = null;
                    try
                    {
                        // Inventory lookup errors are swallowed and leave the declare empty.
                        productDeclareInfo = JSON.GTA.BLL.InventoryBLL.EnsureInstance().GetDeclareProduct(storeCode);
                    }
                    catch (Exception)
                    {
                    }

                    //设置商品报关参数
                    if (productDeclareInfo != null)
                    {
                        refrence.CostPrice = productDeclareInfo.UnitCost;
                        refrence.TradeName = productDeclareInfo.ENDeclareName;
                        refrence.TradeNameCN = productDeclareInfo.CHDeclareName;
                        refrence.InventoryPositions = productDeclareInfo.Positions;
                        refrence.IsBattery = productDeclareInfo.Battery;
                        refrence.IsLiquid = productDeclareInfo.IsLiquid;
                        refrence.IsPureBattery = productDeclareInfo.IsPureBattery;
                        refrence.IsBreakable = productDeclareInfo.IsBreakable;
                        refrence.ContainsSpecialGoods = productDeclareInfo.ContainsSpecialGoods;
                        refrence.HsCode = productDeclareInfo.CustomsCode;
                        refrence.CustomsCode = productDeclareInfo.CustomsCode;
                        refrence.InventoryName = productDeclareInfo.Name;
                        if (productDeclareInfo.DeclaredValue.HasValue)
                        {
                            refrence.DeclarePrice = (double)productDeclareInfo.DeclaredValue.Value;
                        }

                        if (productDeclareInfo.Weight.HasValue)
                        {
                            refrence.DeclareWeight = (double)productDeclareInfo.Weight.Value;
                        }
                    }
                }
            }
            #endregion

            #region 通过商品从阿里巴巴API获取
            else if (productId > 0 && declareSetter.DecalreReadWay == JSON.GTA.Entity.DeclareSetterInfo.DecalreReadType.OnlineAPI)
            {
                // Uses GetRefrence with online download enabled.
                onlineSource = GetRefrence(productId, currentShop);
                refrence.TradeName = onlineSource.TradeName;
                refrence.TradeNameCN = onlineSource.TradeNameCN;
                if (onlineSource.DeclarePrice != null)
                {
                    refrence.DeclarePrice = (double)onlineSource.DeclarePrice;
                }

                if (onlineSource.DeclareWeight != null)
                {
                    refrence.DeclareWeight = (double)onlineSource.DeclareWeight;
                }

                refrence.InventoryRemark = onlineSource.Remark;
                refrence.CostPrice = onlineSource.CostPrice;
                refrence.IsBattery = onlineSource.IsBattery;
                refrence.IsLiquid = onlineSource.IsLiquid;
                refrence.IsPureBattery = onlineSource.IsPureBattery;
                refrence.IsBreakable = onlineSource.IsBreakable;
                refrence.ContainsSpecialGoods = onlineSource.ContainsSpecialGoods;
                refrence.HsCode = onlineSource.HsCode;
            }
            #endregion

            // A non-blank template replaces the trade name. Its English-name and Chinese-name
            // placeholder tokens are substituted with onlineSource's names, and a null name
            // removes the token. For example, the template "[英文品名] parts" with online name "Cable"
            // gives "Cable parts". In the inventory path onlineSource stays empty, so the tokens
            // are dropped.
            if (!string.IsNullOrWhiteSpace(declareSetter.TradeName))
            {
                refrence.TradeName = declareSetter.TradeName.Replace("[英文品名]", onlineSource.TradeName).Replace("[中文品名]", onlineSource.TradeNameCN);
            }

            // The Chinese trade name uses the same token substitution, with the same onlineSource
            // values.
            if (!string.IsNullOrWhiteSpace(declareSetter.TradeNameCN))
            {
                refrence.TradeNameCN = declareSetter.TradeNameCN.Replace("[英文品名]", onlineSource.TradeName).Replace("[中文品名]", onlineSource.TradeNameCN);
            }


            return refrence;
        }
        #endregion
    }
}
