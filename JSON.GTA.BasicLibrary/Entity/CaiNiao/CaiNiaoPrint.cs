/*
 * Data types for CaiNiao cloud printing. Enums cover print status and the picking list, detail,
 * barcode, ordering, merging and PDF choices, and a settings object keeps the user's last choices.
 * CaiNiaoPrintOrder and PrintOrderProduct describe what is printed; CaiNiaoPrintData groups one
 * package's labels for the print component, and CaiNiaoPrintResult holds the outcome of one
 * request. The order and product types take their values in the constructor; TrackingNumber,
 * TotalQuantity and PrintStatus are the only members left publicly settable.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract;

// 菜鸟云打印：打印的订单与设置、发给打印组件的数据及其结果
namespace JSON.GTA.Entity.CaiNiao
{
    /// <summary>
    /// Waiting is the first member, so a PrintStatus field that was never assigned reads as
    /// Waiting.
    /// </summary>
    public enum PrintStatus
    {
        Waiting,
        Pending,
        PreviewSuccess,
        PreviewFailed,
        PrinterSuccessful,
        PrinterFailure,
        Cancel,
    }

    /// <summary>
    /// 拣货单的样式
    /// </summary>
    public enum PickingTemplate
    {
        None,
        ProductAndQuantity,
        ProductAndQuantityAndMerge,
        ProductAndInventory,
        ProductAndRemark,
        Doctor,
    }

    /// <summary>
    /// 发货明细的样式
    /// </summary>
    public enum CaiNiaoPrintTempl
    {
        DesignA,
        DesignB,
        DesignC,
        DesignD,
        DesignE,
        Doctor,
    }

    /// <summary>
    /// Sort order of the printed orders: by creation time or by product location.
    /// </summary>
    public enum CaiNiaoOrderBy
    {
        OrderByCreateTime,
        OrderByProductLocation,
    }

    /// <summary>
    /// Merge rule for printing, by buyer or by seller.
    /// </summary>
    public enum CaiNiaoPrintMergeBy
    {
        MergeByBuyer,
        MergeBySeller,
    }

    /// <summary>
    /// 面单上印的条码
    /// </summary>
    public enum CaiNiaoBarcode
    {
        None,
        Trade,
        Package,
        OrderIDAndTrackingNumberBarcode,
    }

    /// <summary>
    /// 生成的 PDF 的内容与版式
    /// </summary>
    public enum PdfGenerationType
    {
        PrintLables,
        PrintLablesAndInvoice,
        PrintLablesAndInvoicePartly,
        DownloadForPrintLables,
        DownloadForLablesAndInvoice,
        Invoice,
        Label105,
        Label472,
        LabelA4,
        LabelWithSku,
        PhahaSpectrum,
        PhahaSpectrum2,
        Sort,
        Taobao,
        TaobaoWithImage,
        TaobaoWithImage2,
        TaobaoWithSku,
    }

    /// <summary>
    /// 用户上次的云打印选择（Settings\CaiNiaoSelectedPrints.txt）
    /// </summary>
    public class CaiNiaoPrintSetting
    {
        /// <summary>
        /// Name of the printer chosen last time.
        /// </summary>
        public string Printer { get; set; }

        /// <summary>
        /// "true" 为预览（另存 PDF），"false" 为直接打印
        /// </summary>
        public string Priew { get; set; }

        public string PdfPath { get; set; }

        /// <summary>
        /// Chooses which of the PdfGenerationType layouts is produced.
        /// </summary>
        public PdfGenerationType PdfGenerationType { get; set; }

        public bool IsMergeProduct { get; set; }

        public bool IsPrint { get; set; }

        /// <summary>
        /// None is the first member, so an unset PickingTemplate reads as None.
        /// </summary>
        public PickingTemplate PickingTemplate { get; set; }

        public bool IsPrintDetail { get; set; }

        public CaiNiaoPrintTempl PrintDetailFormat { get; set; }

        /// <summary>
        /// 自定义内容模板
        /// </summary>
        public string TmplContent { get; set; }

        public bool IsPrintImage { get; set; }

        public bool PrintTrack { get; set; }

        public bool PrintOrderId { get; set; }

        public bool IsPrintOrderRemark { get; set; }

        /// <summary>
        /// SelectOrderBy, SelectBarcode and SelectMergeBy default to the first member of their
        /// enums when not set.
        /// </summary>
        public CaiNiaoOrderBy SelectOrderBy { get; set; }

        public CaiNiaoBarcode SelectBarcode { get; set; }

        public CaiNiaoPrintMergeBy SelectMergeBy { get; set; }

        /// <summary>
        /// 打印后给订单加的标记（SetTag 时）
        /// </summary>
        public MemberMark[] Marks { get; set; }

        public bool SetTag { get; set; }
    }

    /// <summary>
    /// 打印单上的一个产品
    /// </summary>
    public class PrintOrderProduct
    {
        /// <summary>
        /// Each argument is stored unchanged with a private setter. TotalQuantity is not a
        /// parameter and starts at 0; Price may be null.
        /// </summary>
        public PrintOrderProduct(string productId, string imageUrl, string sku, string analyzeSku, int quantity, string unit, string remark,
            string inventoryPositions, string inventoryName, string productName, string tradeNameCN, string tradeNameEN, double? price, string logistics)
        {
            ProductId = productId;
            ImageUrl = imageUrl;
            Sku = sku;
            AnalyzeSku = analyzeSku;
            Quantity = quantity;
            Unit = unit;
            Remark = remark;
            InventoryPositions = inventoryPositions;
            InventoryName = inventoryName;
            ProductName = productName;
            TradeNameCN = tradeNameCN;
            TradeNameEN = tradeNameEN;
            Price = price;
            Logistics = logistics;
        }

        public string ProductId { get; private set; }

        public string ImageUrl { get; private set; }

        public string Sku { get; private set; }

        /// <summary>
        /// 规格（每行 “属性 = 值”）
        /// </summary>
        public string AnalyzeSku { get; private set; }

        public int Quantity { get; private set; }

        /// <summary>
        /// 本批打印中同一商品的总数量，0 为不计
        /// </summary>
        public int TotalQuantity { get; set; }

        public string Unit { get; private set; }

        public string Remark { get; private set; }

        public string InventoryPositions { get; private set; }

        public string InventoryName { get; private set; }

        public string ProductName { get; private set; }

        public string TradeNameCN { get; private set; }

        public string TradeNameEN { get; private set; }

        public double? Price { get; private set; }

        public string Logistics { get; private set; }
    }

    /// <summary>
    /// 要用菜鸟云打印的一个包裹
    /// </summary>
    public class CaiNiaoPrintOrder
    {
        /// <summary>
        /// The last three parameters are optional and default to null.
        /// </summary>
        public CaiNiaoPrintOrder(string orderId, string shopIdentity, string shopName, string lpNumber, string packageID, string trackingNumber,
            PrintOrderProduct[] orderProducts, string orderRemark, OnlineShop currentShop = null, string orderMemo = null, string orderType = null)
        {
            OrderId = orderId;
            ShopIdentity = shopIdentity;
            ShopName = shopName;
            LpNumber = lpNumber;
            PackageID = packageID;
            TrackingNumber = trackingNumber;
            // A null product array is replaced by an empty one, so OrderProducts is never null
            // after construction.
            OrderProducts = orderProducts ?? new PrintOrderProduct[0];
            OrderRemark = orderRemark;
            CurrentShop = currentShop;
            OrderMemo = orderMemo;
            OrderType = orderType;
        }

        /// <summary>
        /// 订单号（合并订单为各子单号以逗号相连）
        /// </summary>
        public string OrderId { get; private set; }

        /// <summary>
        /// 订单号：扫描打印时按它查找订单（MSOrderManage.ShowPrintPrompt），即 OrderId
        /// </summary>
        public string JosOrderNo
        {
            get { return OrderId; }
        }

        public string ShopIdentity { get; private set; }

        public string ShopName { get; private set; }

        /// <summary>
        /// 物流单号（LP 号）
        /// </summary>
        public string LpNumber { get; private set; }

        public string PackageID { get; private set; }

        /// <summary>
        /// Unlike the other constructor values, TrackingNumber has a public setter and can be
        /// replaced after construction.
        /// </summary>
        public string TrackingNumber { get; set; }

        public PrintOrderProduct[] OrderProducts { get; private set; }

        public string OrderRemark { get; private set; }

        public OnlineShop CurrentShop { get; private set; }

        public string OrderMemo { get; private set; }

        public string OrderType { get; private set; }

        /// <summary>
        /// Not set by the constructor, so a new order starts as Waiting.
        /// </summary>
        public PrintStatus PrintStatus { get; set; }
    }

    /// <summary>
    /// 发给打印组件的一个包裹：LP 号与各张面单的数据
    /// </summary>
    public class CaiNiaoPrintData
    {
        public string LpNumber { get; set; }

        /// <summary>
        /// One entry per label of the package identified by LpNumber.
        /// </summary>
        public List<CaiNiaoPrintDocument> PrintData { get; set; }
    }

    /// <summary>
    /// 一张面单的打印数据（JSON 对象）
    /// </summary>
    public class CaiNiaoPrintDocument
    {
        /// <summary>
        /// One label's data as a JSON object in string form.
        /// </summary>
        public string PrintData { get; set; }
    }

    /// <summary>
    /// 一次打印请求的结果（按请求编号记下）
    /// </summary>
    public class CaiNiaoPrintResult
    {
        /// <summary>
        /// Uses the same PrintStatus values as the orders.
        /// </summary>
        public PrintStatus Status { get; set; }

        /// <summary>
        /// 预览时 PDF 的保存位置
        /// </summary>
        public string PreviewURL { get; set; }

        public byte[] PrintByteData { get; set; }

        public string Msg { get; set; }

        public string Detail { get; set; }
    }
}
