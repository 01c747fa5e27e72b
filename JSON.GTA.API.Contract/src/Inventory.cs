using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 分页查询的一页结果
    /// </summary>
    public class ListResult<T>
    {
        public ListResult()
        { }

        public ListResult(T[] items, int pageIndex, int pageSize, int totalCount)
        {
            Items = items;
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = totalCount;
        }

        public T[] Items { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get { return PageSize <= 0 ? 0 : (TotalCount + PageSize - 1) / PageSize; }
        }
    }

    /// <summary>
    /// 库存产品（界面的 ControlLibrary.ProductInfo 在它之上通知属性变化）
    /// </summary>
    public class Product : NotifyEntity
    {
        public long Id { get; set; }

        public int SkuId { get; set; }

        public int MemberId { get; set; }

        public string Sku { get; set; }

        /// <summary>
        /// 其它商家编码
        /// </summary>
        public List<MoreSkuInfo> MoreSku { get; set; }

        public bool IsCombinationSku { get; set; }

        public string Name { get; set; }

        public int? CategoryId { get; set; }

        public int Quantity { get; set; }

        public decimal? UnitCost { get; set; }

        public decimal? Weight { get; set; }

        public decimal? DeclaredValue { get; set; }

        public string CHDeclareName { get; set; }

        public string ENDeclareName { get; set; }

        public string CustomsCode { get; set; }

        public string Property { get; set; }

        public string Url { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>
        /// 仓位
        /// </summary>
        public string Positions { get; set; }

        public string Remark { get; set; }

        public bool? OnSale { get; set; }

        public bool? Battery { get; set; }

        public bool? IsPureBattery { get; set; }

        public bool? IsLiquid { get; set; }

        public bool? IsBreakable { get; set; }

        public bool? ContainsSpecialGoods { get; set; }

        /// <summary>
        /// 最低库存（库存预警）
        /// </summary>
        public int? MinQuantity { get; set; }

        /// <summary>
        /// 库存预警的处理方式
        /// </summary>
        public ShortageWarningEnum ShortageWarning { get; set; }

        /// <summary>
        /// 建议采购数量
        /// </summary>
        public int BuyQuantity { get; set; }

        public double AvgQuantity7 { get; set; }

        public double AvgQuantity30 { get; set; }

        public double AvgQuantity60 { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    public class MoreSkuInfo
    {
        public string SkuName { get; set; }
    }

    /// <summary>
    /// 产品的报关信息
    /// </summary>
    public class Product2
    {
        /// <summary>
        /// 库存数量
        /// </summary>
        public int Quantity { get; set; }

        public string Sku { get; set; }

        public string Name { get; set; }

        public string CHDeclareName { get; set; }

        public string ENDeclareName { get; set; }

        public string CustomsCode { get; set; }

        public decimal? DeclaredValue { get; set; }

        public decimal? Weight { get; set; }

        public decimal? UnitCost { get; set; }

        public string Positions { get; set; }

        public bool Battery { get; set; }

        public bool IsPureBattery { get; set; }

        public bool IsLiquid { get; set; }

        public bool IsBreakable { get; set; }

        public bool ContainsSpecialGoods { get; set; }
    }

    /// <summary>
    /// 库存产品的分类
    /// </summary>
    public class Category
    {
        public Category()
        {
        }

        public Category(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public int? Sort { get; set; }
    }

    /// <summary>
    /// 发货出库：一个包裹及其所属订单
    /// </summary>
    public class ShipModel
    {
        public Package Package { get; set; }

        public Order[] ShipOrders { get; set; }
    }

    /// <summary>
    /// 出库的订单
    /// </summary>
    public class Order
    {
        public string OrderNumber { get; set; }

        public int EShopId { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal BuyerLogisticsCosts { get; set; }

        public decimal SellerLogisticsCosts { get; set; }

        public decimal DisCount { get; set; }

        public decimal EscrowFee { get; set; }

        public decimal Rate { get; set; }

        public string CountryCode { get; set; }

        public Customer Customer { get; set; }

        public OrderProduct[] Products { get; set; }
    }

    /// <summary>
    /// 订单的买家
    /// </summary>
    public class Customer
    {
        public string EShopType { get; set; }

        public string CustomerOnlineId { get; set; }

        public string CustomerName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string CountryCode { get; set; }
    }

    public class OrderProduct
    {
        public string OnlineId { get; set; }

        public string Sku { get; set; }

        public int Quantity { get; set; }

        public int ConversionRatio { get; set; }

        public decimal UnitPrice { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal EscrowFee { get; set; }

        public decimal SellerLogisticsCost { get; set; }
    }

    /// <summary>
    /// 出库的包裹
    /// </summary>
    public class Package
    {
        public long Id { get; set; }

        public string PackageNo { get; set; }

        public int? EShopId { get; set; }

        public int LogisticsCompany { get; set; }

        public string LogisticsChannel { get; set; }

        public string LogisticsNo { get; set; }

        public decimal? LogisticsCosts { get; set; }

        public decimal? Weight { get; set; }

        /// <summary>
        /// 订单币种对人民币的汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 是否预出库
        /// </summary>
        public bool IsPre { get; set; }

        public PackageDetail[] PackageDetails { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 包裹中的一个产品
    /// </summary>
    public class PackageDetail
    {
        public long Id { get; set; }

        public long PackageId { get; set; }

        public long ProductId { get; set; }

        public string Sku { get; set; }

        public string OnlineId { get; set; }

        public string OrderNumber { get; set; }

        public int Quantity { get; set; }

        public int ConversionRatio { get; set; }

        public decimal UnitPrice { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal EscrowFee { get; set; }

        public decimal LogisticsCost { get; set; }

        public bool IsPre { get; set; }

        public int? EShopId { get; set; }

        public string EShopName { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 入库、出库、盘点的记录
    /// </summary>
    public class InventoryEntity
    {
        public long Id { get; set; }

        public string Sku { get; set; }

        public Product ProductInfo { get; set; }

        /// <summary>
        /// 变动数量（出库为负）
        /// </summary>
        public int Quantity { get; set; }

        public int ConversionRatio { get; set; }

        public decimal? UnitCost { get; set; }

        public ImportType RefOrderType { get; set; }

        public long RefOrderProductId { get; set; }

        /// <summary>
        /// 导入批次编号
        /// </summary>
        public string ImportNo { get; set; }

        public string Remark { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 库存变动的来源
    /// </summary>
    public enum ImportType
    {
        Normal = 0,
        Import = 1,
        ManInventory = 2,
        InvetoryCheck = 3,
        API = 4,
        CaptureProductImport = 5,
        Csv = 6,
        /// <summary>
        /// 手工修改库存
        /// </summary>
        MANUAL = ManInventory,
    }

    /// <summary>
    /// 入库时哪些已有的产品信息被覆盖
    /// </summary>
    public class StorageConditions
    {
        public bool IsCoverNullData { get; set; }

        public bool isReplaceQuantity { get; set; }

        public bool IsCoverName { get; set; }

        public bool IsCoverImageUrl { get; set; }

        public bool IsCoverProperty { get; set; }

        public bool IsCoverCHDeclareName { get; set; }

        public bool IsCoverENDeclareName { get; set; }

        public bool IsCoverUrl { get; set; }

        public bool IsCoverPositions { get; set; }

        public bool IsCoverRemark { get; set; }

        public bool IsCoverCustomsCode { get; set; }
    }

    public class InventoryRecordFilter
    {
        public string SearchText { get; set; }

        public OrderBy OrderByType { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }

    public class InventorySummary
    {
        public long ProductId { get; set; }

        public string Sku { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }

        public int InQuantity { get; set; }

        public int OutQuantity { get; set; }

        public int Quantity { get; set; }
    }

    /// <summary>
    /// 组合 SKU（一个虚拟编码对应若干产品）
    /// </summary>
    public class VirtualSku
    {
        public long Id { get; set; }

        public int MemberId { get; set; }

        public long ProductId { get; set; }

        public string Sku { get; set; }

        public List<MoreSkuInfo> MoreSku { get; set; }

        public int ConversionRatio { get; set; }

        public bool IsPrimarySku { get; set; }

        public string ImageUrl { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 采购单入库时，导入的单价是否覆盖产品原有的采购成本
    /// </summary>
    public enum CoverUnitCostType
    {
        [Display(Name = "不处理")]
        NotProcessing = 0,
        [Display(Name = "覆盖")]
        Cover = 1,
    }

    public enum InvertoryPurchaseOrderStatus
    {
        No = 0,
        Open = 1,
        Processing = 2,
        InPurchase = 3,
        PurchaseCompleted = 4,
        CancelOfPurchase = 5,
    }

    /// <summary>
    /// 采购单
    /// </summary>
    public class InvertoryPurchaseOrder
    {
        public long SeqId { get; set; }

        public long ProductId { get; set; }

        public string Sku { get; set; }

        public string Name { get; set; }

        public int? Category { get; set; }

        public string ImageUrl { get; set; }

        public string Url { get; set; }

        public string Property { get; set; }

        public string Positions { get; set; }

        public string Remark { get; set; }

        public decimal? UnitCost { get; set; }

        /// <summary>
        /// 计划采购数量
        /// </summary>
        public int? PredictQuantity { get; set; }

        /// <summary>
        /// 实际到货数量
        /// </summary>
        public int? PracticalQuantity { get; set; }

        public int StockDays { get; set; }

        public decimal WeekAvgSale { get; set; }

        public decimal MonthAvgSale { get; set; }

        public decimal SixtyDaysAvgSale { get; set; }

        public InvertoryPurchaseOrderStatus Status { get; set; }

        public string Error { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public class InvertoryPurchaseOrderCondition
    {
        /// <summary>
        /// 空为全部状态
        /// </summary>
        public InvertoryPurchaseOrderStatus? Status { get; set; }

        public string FilterName { get; set; }

        public string OrderByName { get; set; }

        /// <summary>
        /// asc 或 desc
        /// </summary>
        public string OrderByType { get; set; }

        public FilterInfo Filter { get; set; }
    }

    /// <summary>
    /// 盘点任务的状态（显示名称各不相同：界面按显示名称取回状态）
    /// </summary>
    public enum TaskStatusType
    {
        [Display(Name = "等待盘点")]
        Waiting = 0,
        [Display(Name = "正在盘点")]
        Liquidating = 1,
        [Display(Name = "盘点完成")]
        Liquidated = 2,
        [Display(Name = "订单已取消")]
        Canceled = 3,
        [Display(Name = "已驳回")]
        Rejected = 4,
    }

    /// <summary>
    /// 盘点任务
    /// </summary>
    public class LiquidationTask
    {
        public long SeqId { get; set; }

        public TaskStatusType TaskStatus { get; set; }

        /// <summary>
        /// 盘点人（会员 Id）
        /// </summary>
        public int LiquidationOperator { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 盘点的产品
    /// </summary>
    public class LiquidationProducts
    {
        public long SeqId { get; set; }

        public long ProductId { get; set; }

        public Product ProductInfo { get; set; }

        public int OriginalQuantity { get; set; }

        public int RealityProductQuantity { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public class SalesReport
    {
        public long ProductId { get; set; }

        public string Sku { get; set; }

        /// <summary>
        /// 发货日期（销售按它汇总）
        /// </summary>
        public DateTime DeliverDate { get; set; }

        public int Quantity { get; set; }

        public decimal TotalAmount { get; set; }

        public decimal Profit { get; set; }

        public decimal EscrowFee { get; set; }

        public decimal SellerLogisticsCost { get; set; }

        public decimal UnitCost { get; set; }
    }

    /// <summary>
    /// 库存产品的搜索条件（保存在本地）
    /// </summary>
    public class FilterInfo
    {
        public Guid Id { get; set; }

        public string FileName { get; set; }

        public int FilterType { get; set; }

        /// <summary>
        /// 是否为默认的空条件
        /// </summary>
        public bool? IsItem { get; set; }

        public int? CategoryId { get; set; }

        public decimal? MinUnitCost { get; set; }

        public decimal? MaxUnitCost { get; set; }

        public decimal? MinWeight { get; set; }

        public decimal? MaxWeight { get; set; }

        public int? MinQuantity { get; set; }

        public int? MaxQuantity { get; set; }

        public DateTime? MinUpdateTime { get; set; }

        public DateTime? MaxUpdateTime { get; set; }

        public DateTime? MinCreateDateTime { get; set; }

        public DateTime? MaxCreateDateTime { get; set; }

        public DateTime? MinPurchaseCreateTime { get; set; }

        public DateTime? MaxPurchaseCreateTime { get; set; }

        public bool? OnSale { get; set; }

        public bool? IsBattery { get; set; }

        public bool? IsLiquid { get; set; }

        public bool? IsPureBattery { get; set; }

        public int? MinBuyQuantity { get; set; }

        public int? MaxBuyQuantity { get; set; }

        public double? MinAvgQuantity7 { get; set; }

        public double? MaxAvgQuantity7 { get; set; }

        public double? MinAvgQuantity30 { get; set; }

        public double? MaxAvgQuantity30 { get; set; }

        public double? MinAvgQuantity60 { get; set; }

        public double? MaxAvgQuantity60 { get; set; }

        /// <summary>
        /// 是否为空条件（Empty 的 Id）
        /// </summary>
        public bool IsEmpty
        {
            get { return Id == Guid.Empty; }
        }

        /// <summary>
        /// 空条件（每次取一个新的）
        /// </summary>
        public static FilterInfo Empty
        {
            get { return new FilterInfo { Id = Guid.Empty, FileName = string.Empty, IsItem = true }; }
        }
    }

    public enum OrderBy
    {
        NONE = 0,
        ASC = 1,
        DESC = 2,
        Asc = ASC,
        Desc = DESC,
        Descending = DESC,
        /// <summary>
        /// 按创建时间倒序
        /// </summary>
        CreateDate_DESC = DESC,
    }

    /// <summary>
    /// 库存产品的排序字段
    /// </summary>
    public enum ProductSortField
    {
        ID = 0,
        Sku = 1,
        Category = 2,
        Quantity = 3,
        Cost = 4,
        Weight = 5,
        Name = 6,
        EnglishName = 7,
        ImageUrl = 8,
        CreatedTime = 9,
        UpdatedTime = 10,
        SalesCount = 11,
        SevenDaysSalesCount = 12,
        ThirtyDaysSalesCount = 13,
        SixtyDaysSalesCount = 14,
        IsOnSale = 15,
        IsOnline = 16,
        IsStockout = 17,
        IsAddedWeight = 18,
        IsBackup = 19,
        VirtualSku = 20,
        PurchaseNumber = 21,
        SKU = Sku,
        UpdateTime = UpdatedTime,
        UpdatedTimeUtc = UpdatedTime,
    }

    /// <summary>
    /// 搜索值匹配的字段
    /// </summary>
    public enum ProductFilterType
    {
        Sku = 0,
        Name = 1,
    }

    public enum PackageOrderType
    {
        CreateTime = 0,
        LogisticsCosts = 1,
    }

    public enum PackageFilterType
    {
        All = 0,
        PackageNo = 1,
        LogisticsNo = 2,
        Sku = 3,
    }

    public enum InventorySearchType
    {
        All = 0,
        In = 1,
        Out = 2,
    }

    public enum SummaryType
    {
        Sku = 0,
        ProductId = 1,
    }

    /// <summary>
    /// 销售报表的汇总方式
    /// </summary>
    public enum ReportType
    {
        Day = 0,
        Product = 1,
    }
}
