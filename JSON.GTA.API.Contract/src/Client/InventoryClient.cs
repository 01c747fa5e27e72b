/*
 * Client for the Inventory service. Every method forwards to Invoke with a service method name and
 * an anonymous object whose property names become the JSON keys, then converts the returned Data.
 * Some C# names differ from the service method they call: GetProductBySku2, MultiDeposit1 and
 * AddOrUpddateVirtualSku. Several service methods are reached by more than one C# method with
 * different key sets: GetPackageList, GetInventoryRecord, FindMixSkus and GetSalesReport.
 * IInventory exposes a subset of these methods: the short product list, combination SKUs, purchase
 * orders and stock counting.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract.Client;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 会员的库存：产品、分类、包裹（出库）、入库记录、组合 SKU、采购单、盘点与报表
    /// </summary>
    public class InventoryClient : ApiClientBase, IInventory
    {
        /// <summary>
        /// Every call goes to api/Inventory/ with the member given here.
        /// </summary>
        public InventoryClient(MemberInfo member)
            : base("Inventory", member)
        { }

        #region 产品

        public ListResult<Product> GetProductList(int pageIndex, int pageSize)
        {
            // Defaults: no search text, newest update first (UpdatedTime, DESC), no filter, and
            // filter type Sku.
            return GetProductList(pageIndex, pageSize, null, ProductSortField.UpdatedTime, OrderBy.DESC, null, ProductFilterType.Sku);
        }

        public ListResult<Product> GetProductList(int pageIndex, int pageSize, string searchValue, ProductSortField sortField, OrderBy orderBy, FilterInfo filter, ProductFilterType filterType)
        {
            // All seven values are sent even when null, e.g.
            // {"pageIndex":1,"pageSize":20,"searchValue":null,...}.
            return Invoke<ListResult<Product>>("GetProductList", new { pageIndex, pageSize, searchValue, sortField, orderBy, filter, filterType });
        }

        public Product GetProductBySku2(string sku)
        {
            // Calls the service method GetProductBySku, and returns null when Data is missing.
            return Invoke<Product>("GetProductBySku", new { sku });
        }

        public Product GetProductBySkuId(int skuId)
        {
            return Invoke<Product>("GetProductBySkuId", new { skuId });
        }

        public Product[] GetProductsBySku(string[] skus)
        {
            // skus is sent as a JSON array, and the result is null when Data is missing.
            return Invoke<Product[]>("GetProductsBySku", new { skus });
        }

        public Product2 GetDeclareProduct(string sku)
        {
            // Returns Product2, a different type from the Product that the other lookups return.
            return Invoke<Product2>("GetDeclareProduct", new { sku });
        }

        public bool AddOrUpdateProduct(Product product)
        {
            return Invoke<bool>("AddOrUpdateProduct", new { product });
        }

        public bool DelProduct(long productId)
        {
            // productId is a long here, while categoryId and skuId are int.
            return Invoke<bool>("DelProduct", new { productId });
        }

        public bool DelAllProduct()
        {
            // Takes no parameters, so the body is {}.
            return Invoke<bool>("DelAllProduct");
        }

        public bool MoveToCategory(int categoryId, long[] productIds)
        {
            // Example: MoveToCategory(3, new[] {10L, 11L}) sends
            // {"categoryId":3,"productIds":[10,11]}.
            return Invoke<bool>("MoveToCategory", new { categoryId, productIds });
        }

        public List<Product> GetAllProductExport(bool isSale)
        {
            return Invoke<List<Product>>("GetAllProductExport", new { isSale });
        }

        public bool IsExistSku(string sku)
        {
            return Invoke<bool>("IsExistSku", new { sku });
        }

        #endregion

        #region 分类

        public Category[] GetCategoryList()
        {
            return Invoke<Category[]>("GetCategoryList");
        }

        /// <summary>
        /// Returns the service's int result, which is 0 when Data is missing. A null sort is sent
        /// as JSON null.
        /// </summary>
        public int AddCategory(string name, int? sort)
        {
            return Invoke<int>("AddCategory", new { name, sort });
        }

        public bool UpdateCategory(int categoryId, string name, int? sort)
        {
            return Invoke<bool>("UpdateCategory", new { categoryId, name, sort });
        }

        public bool DelCategory(int categoryId)
        {
            return Invoke<bool>("DelCategory", new { categoryId });
        }

        #endregion

        #region 包裹（出库）

        /// <summary>
        /// 发货出库，isCheckQuantity 为真时库存不足则失败
        /// </summary>
        public bool Delivery(ShipModel model, bool isCheckQuantity)
        {
            return Invoke<bool>("Delivery", new { model, isCheckQuantity });
        }

        public Package GetPackage(long packageId)
        {
            return Invoke<Package>("GetPackage", new { packageId });
        }

        public ListResult<Package> GetPackageList(int pageIndex, int pageSize, string searchValue, OrderBy orderBy)
        {
            return Invoke<ListResult<Package>>("GetPackageList", new { pageIndex, pageSize, searchValue, orderBy });
        }

        public ListResult<Package> GetPackageList2(int pageIndex, int pageSize, PackageOrderType orderType, OrderBy orderBy, PackageFilterType filterType, string searchValue)
        {
            // Calls the same service method as GetPackageList, but this key set carries orderType
            // and filterType, so the server receives different parameters under one method name.
            return Invoke<ListResult<Package>>("GetPackageList", new { pageIndex, pageSize, orderType, orderBy, filterType, searchValue });
        }

        public ListResult<PackageDetail> GetPackageProductsByProductId(int pageIndex, int pageSize, long productId, OrderBy orderBy)
        {
            return Invoke<ListResult<PackageDetail>>("GetPackageProductsByProductId", new { pageIndex, pageSize, productId, orderBy });
        }

        public bool UpdatePackageCost(string logisticsNo, decimal? logisticsCosts)
        {
            // A null logisticsCosts is sent as JSON null.
            return Invoke<bool>("UpdatePackageCost", new { logisticsNo, logisticsCosts });
        }

        public bool DelPackage(long packageId)
        {
            // Wraps the single id in an array for DelPackages, so 42 sends {"packageIds":[42]}.
            return Invoke<bool>("DelPackages", new { packageIds = new[] { packageId } });
        }

        public bool DelPackages(long[] packageIds)
        {
            return Invoke<bool>("DelPackages", new { packageIds });
        }

        public bool DelPackageByPackageNo(string[] packageNos)
        {
            // Deletes by package number strings rather than by ids.
            return Invoke<bool>("DelPackageByPackageNo", new { packageNos });
        }

        public bool DelPackageProduct(long packageId, long packageProductId)
        {
            // Needs both the package id and the id of the product line inside that package.
            return Invoke<bool>("DelPackageProduct", new { packageId, packageProductId });
        }

        #endregion

        #region 入库记录

        /// <summary>
        /// 批量入库，返回入库的条数
        /// </summary>
        public int MultiDeposit1(InventoryEntity[] inventorys, StorageConditions storageConditions)
        {
            // Calls the service method MultiDeposit, and returns 0 when Data is missing.
            return Invoke<int>("MultiDeposit", new { inventorys, storageConditions });
        }

        public bool ManualInventory(InventoryEntity inventory)
        {
            return Invoke<bool>("ManualInventory", new { inventory });
        }

        public bool ExistImportNo(string importNo)
        {
            return Invoke<bool>("ExistImportNo", new { importNo });
        }

        public ListResult<InventoryEntity> GetInventoryRecord2(int pageIndex, int pageSize, string searchValue, OrderBy orderBy, string sku, long? productId, InventorySearchType searchType)
        {
            // GetInventoryRecord2 and GetInventoryRecord3 both call GetInventoryRecord. This one
            // sends search text, sort, sku, productId and searchType.
            return Invoke<ListResult<InventoryEntity>>("GetInventoryRecord", new { pageIndex, pageSize, searchValue, orderBy, sku, productId, searchType });
        }

        public ListResult<InventoryEntity> GetInventoryRecord3(int pageIndex, int pageSize, long? productId, InventoryRecordFilter recordFilter)
        {
            // Sends only paging, productId and a recordFilter object.
            return Invoke<ListResult<InventoryEntity>>("GetInventoryRecord", new { pageIndex, pageSize, productId, recordFilter });
        }

        public ListResult<InventorySummary> GetInventorySummary(int pageIndex, int pageSize, long productId, string sku, SummaryType type)
        {
            return Invoke<ListResult<InventorySummary>>("GetInventorySummary", new { pageIndex, pageSize, productId, sku, type });
        }

        /// <summary>
        /// 新的采购单号
        /// </summary>
        public string GetPurchaseOrder()
        {
            // Takes no arguments and returns the string the service produces, or null when Data is
            // missing.
            return Invoke<string>("GetPurchaseOrder");
        }

        #endregion

        #region 组合 SKU

        public VirtualSku[] GetVirtualSkuList(long productId)
        {
            return Invoke<VirtualSku[]>("GetVirtualSkuList", new { productId });
        }

        public bool AddOrUpddateVirtualSku(VirtualSku sku)
        {
            // Calls the service method AddOrUpdateVirtualSku.
            return Invoke<bool>("AddOrUpdateVirtualSku", new { sku });
        }

        public bool DelVirtualSku(long id)
        {
            return Invoke<bool>("DelVirtualSku", new { id });
        }

        public VirtualSku[] FindMixSkus(long id)
        {
            // FindMixSkus and FindMixSkusBySku both call the service method FindMixSkus. This one
            // sends {"id":n} and the other sends {"sku":"..."}.
            return Invoke<VirtualSku[]>("FindMixSkus", new { id });
        }

        public VirtualSku[] FindMixSkusBySku(string sku)
        {
            return Invoke<VirtualSku[]>("FindMixSkus", new { sku });
        }

        public ListResult<VirtualSku> GetPrimarySkus(int pageIndex, int pageSize)
        {
            return Invoke<ListResult<VirtualSku>>("GetPrimarySkus", new { pageIndex, pageSize });
        }

        public bool SaveMixSkuInfo(VirtualSku virtualSku, InventoryEntity[] inventorys, bool isReplaceQuantity)
        {
            // Sends the SKU, its inventory entries and isReplaceQuantity together in one request.
            return Invoke<bool>("SaveMixSkuInfo", new { virtualSku, inventorys, isReplaceQuantity });
        }

        #endregion

        #region 采购单

        public ListResult<InvertoryPurchaseOrder> GetInvertoryPurchaseOrder(int pageIndex, int pageSize, InvertoryPurchaseOrderCondition condition)
        {
            return Invoke<ListResult<InvertoryPurchaseOrder>>("GetInvertoryPurchaseOrder", new { pageIndex, pageSize, condition });
        }

        public bool InsertInvertoryPurchaseOrder(InvertoryPurchaseOrder order)
        {
            return Invoke<bool>("InsertInvertoryPurchaseOrder", new { order });
        }

        public bool UpdateInvertoryPurchaseOrder(InvertoryPurchaseOrder order, CoverUnitCostType isCoverUnitCost)
        {
            // isCoverUnitCost is a CoverUnitCostType value sent under that key, not a bool.
            return Invoke<bool>("UpdateInvertoryPurchaseOrder", new { order, isCoverUnitCost });
        }

        public bool ImportInvertoryPurchaseOrder(InvertoryPurchaseOrder order, CoverUnitCostType isCoverUnitCost)
        {
            // Sends the same arguments as UpdateInvertoryPurchaseOrder, but to
            // ImportInvertoryPurchaseOrder.
            return Invoke<bool>("ImportInvertoryPurchaseOrder", new { order, isCoverUnitCost });
        }

        public bool ContinueInvertoryPurchaseOrder(InvertoryPurchaseOrder order)
        {
            return Invoke<bool>("ContinueInvertoryPurchaseOrder", new { order });
        }

        public bool AgainInvertoryPurchaseOrder(long seqId)
        {
            // Takes only a seqId rather than an order object.
            return Invoke<bool>("AgainInvertoryPurchaseOrder", new { seqId });
        }

        #endregion

        #region 预警、盘点与报表

        public ListResult<Product> GetPurchaseQuantity(int pageIndex, int pageSize, int avgDay, int procurementDay, string searchValue, ShortageWarningEnum category, FilterInfo filter)
        {
            // avgDay and procurementDay are sent as plain integers alongside the paging, search
            // text, category and filter.
            return Invoke<ListResult<Product>>("GetPurchaseQuantity", new { pageIndex, pageSize, avgDay, procurementDay, searchValue, category, filter });
        }

        public bool SetPurchaseQuantity(long productId, ShortageWarningEnum shortageWarning)
        {
            return Invoke<bool>("SetPurchaseQuantity", new { productId, shortageWarning });
        }

        public bool IsCountingInventory()
        {
            // Also returns false when Data is missing.
            return Invoke<bool>("IsCountingInventory");
        }

        public bool SwitchIsCountingInventory(bool isCounting)
        {
            return Invoke<bool>("SwitchIsCountingInventory", new { isCounting });
        }

        public bool AddLiquidationTask(LiquidationProducts task)
        {
            return Invoke<bool>("AddLiquidationTask", new { task });
        }

        public ListResult<LiquidationProducts> GetLiquidationProducts(int pageIndex, int pageSize)
        {
            // Defaults: no time, no search text, and isTask false.
            return GetLiquidationProducts(pageIndex, pageSize, null, null, false);
        }

        public ListResult<LiquidationProducts> GetLiquidationProducts(int pageIndex, int pageSize, DateTime? time, string searchValue, bool isTask)
        {
            // A null time is sent as JSON null.
            return Invoke<ListResult<LiquidationProducts>>("GetLiquidationProducts", new { pageIndex, pageSize, time, searchValue, isTask });
        }

        /// <summary>
        /// 从进行中的盘点里删除一个已盘点的产品
        /// </summary>
        public bool DeleteLiquidationProduct(long productId)
        {
            return Invoke<bool>("DeleteLiquidationProduct", new { productId });
        }

        public List<LiquidationProducts> GetLiquidationProductsById(long seqId)
        {
            return Invoke<List<LiquidationProducts>>("GetLiquidationProductsById", new { seqId });
        }

        public ListResult<SalesReport> GetSalesReport(ReportType type, DateTime timeStart, DateTime timeEnd, int pageIndex, int pageSize)
        {
            // Sends a report type. GetSalesReportByProduct calls the same service method with
            // productId in its place.
            return Invoke<ListResult<SalesReport>>("GetSalesReport", new { type, timeStart, timeEnd, pageIndex, pageSize });
        }

        public ListResult<SalesReport> GetSalesReportByProduct(long productId, DateTime timeStart, DateTime timeEnd, int pageIndex, int pageSize)
        {
            return Invoke<ListResult<SalesReport>>("GetSalesReport", new { productId, timeStart, timeEnd, pageIndex, pageSize });
        }

        #endregion
    }

    /// <summary>
    /// 盘点、组合 SKU、采购单界面用到的库存服务
    /// </summary>
    public interface IInventory
    {
        /// <summary>
        /// InventoryClient implements this overload with the defaults in its own
        /// GetProductList(int, int).
        /// </summary>
        ListResult<Product> GetProductList(int pageIndex, int pageSize);

        VirtualSku[] FindMixSkus(long id);

        VirtualSku[] FindMixSkusBySku(string sku);

        ListResult<VirtualSku> GetPrimarySkus(int pageIndex, int pageSize);

        bool SaveMixSkuInfo(VirtualSku virtualSku, InventoryEntity[] inventorys, bool isReplaceQuantity);

        ListResult<InvertoryPurchaseOrder> GetInvertoryPurchaseOrder(int pageIndex, int pageSize, InvertoryPurchaseOrderCondition condition);

        bool InsertInvertoryPurchaseOrder(InvertoryPurchaseOrder order);

        bool UpdateInvertoryPurchaseOrder(InvertoryPurchaseOrder order, CoverUnitCostType isCoverUnitCost);

        bool ImportInvertoryPurchaseOrder(InvertoryPurchaseOrder order, CoverUnitCostType isCoverUnitCost);

        bool ContinueInvertoryPurchaseOrder(InvertoryPurchaseOrder order);

        bool AgainInvertoryPurchaseOrder(long seqId);

        bool SwitchIsCountingInventory(bool isCounting);

        bool AddLiquidationTask(LiquidationProducts task);

        /// <summary>
        /// Both GetLiquidationProducts overloads belong to the interface, so an implementer must
        /// supply the short one too.
        /// </summary>
        ListResult<LiquidationProducts> GetLiquidationProducts(int pageIndex, int pageSize);

        ListResult<LiquidationProducts> GetLiquidationProducts(int pageIndex, int pageSize, DateTime? time, string searchValue, bool isTask);

        bool DeleteLiquidationProduct(long productId);

        List<LiquidationProducts> GetLiquidationProductsById(long seqId);
    }
}
