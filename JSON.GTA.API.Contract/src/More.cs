using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 批量评价的设置：按国家的评价内容，以及用于哪些店铺
    /// </summary>
    public class SmtOrderEvaluationMsg
    {
        public int MsgId { get; set; }

        public int MemberId { get; set; }

        public List<SmtOrderEvaluationMsgDetail> SmtOrderEvaluationMsgDetails { get; set; }

        public List<SmtOrderEvaluation> SmtOrderEvaluations { get; set; }
    }

    public class SmtOrderEvaluationMsgDetail
    {
        public int MsgId { get; set; }

        /// <summary>
        /// 国家代码
        /// </summary>
        public string Country { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// 一个店铺的评价设置
    /// </summary>
    public class SmtOrderEvaluation
    {
        public int ShopId { get; set; }

        public byte Score { get; set; }

        public EvaluationKinds EvaluationKind { get; set; }
    }

    /// <summary>
    /// 何时评价（按位组合）
    /// </summary>
    [Flags]
    public enum EvaluationKinds
    {
        None = 0,
        Logistics = 1,
        UseDefaultEvaluation = 2,
    }

    public class SmtOrderEvaluationRecord
    {
        public int ShopId { get; set; }

        public long OrderId { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public enum ExecuteType
    {
        [Display(Name = "上架")]
        Up = 0,
        [Display(Name = "下架")]
        Down = 1,
    }

    public enum ExecuteStatus
    {
        /// <summary>
        /// 等待执行
        /// </summary>
        [Display(Name = "等待执行")]
        W = 0,
        [Display(Name = "执行成功")]
        S = 1,
        [Display(Name = "执行失败")]
        F = 2,
    }

    /// <summary>
    /// 定时上下架产品的任务
    /// </summary>
    public class SmtProductOnlineOrOffline
    {
        public long SeqId { get; set; }

        public int ShopId { get; set; }

        public ExecuteType ExecuteType { get; set; }

        public ExecuteStatus ExecuteStatus { get; set; }

        public DateTime ExecuteTime { get; set; }

        public int ProductQtd { get; set; }

        public int SuccessQtd { get; set; }

        public List<SmtProductOnlineOrOfflineDetail> SmtProductOnlineOrOfflineDetails { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public class SmtProductOnlineOrOfflineDetail
    {
        public long smtProductOnlineOrOfflineId { get; set; }

        public long ProductId { get; set; }

        public ExecuteStatus ExecuteStatus { get; set; }

        public DateTime? ExecuteTime { get; set; }
    }

    public enum ReportReasonsType
    {
        None = 0,
        Other = 1,
    }

    /// <summary>
    /// 库存预警的处理方式
    /// </summary>
    public enum ShortageWarningEnum
    {
        Defalut = 0,
        NoPurchase = 1,
    }

    public enum SendPlaceKinds
    {
        ShangHai = 0,
        Shenzhen = 1,
    }

    /// <summary>
    /// 产品库（PMS）中的产品
    /// </summary>
    public class PMSProduct
    {
        public string ProductIdentity { get; set; }

        public string OnlineProductId { get; set; }

        public ShopType ImportSoure { get; set; }

        public string Subject { get; set; }

        public string Detail { get; set; }

        public string[] Images { get; set; }

        public string CategoryId { get; set; }

        public string CategoryNameEn { get; set; }

        public decimal? Price { get; set; }

        public string Currency { get; set; }

        public decimal? PackageLength { get; set; }

        public decimal? PackageWidth { get; set; }

        public decimal? PackageHeight { get; set; }

        public decimal? PackageWeight { get; set; }

        public string Expand1 { get; set; }

        public string Expand7 { get; set; }

        public List<PMSProductProperty> CagegoryProperty { get; set; }

        public List<PMSSkuPriceProperty> PriceSkuList { get; set; }
    }

    public class PMSProductProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class PMSSkuPriceProperty
    {
        public string Sku { get; set; }

        public decimal Price { get; set; }

        public int Stock { get; set; }

        public string Properties { get; set; }
    }

    public enum ImageTpye
    {
        Waiting = 0,
        Successful = 1,
        Failed = 2,
    }

    /// <summary>
    /// 白底图处理的结果
    /// </summary>
    public class PicturesOfWhiteEntity
    {
        public string ImageUrl { get; set; }

        /// <summary>
        /// 处理后（去背景）的图片地址
        /// </summary>
        public string OpaqueUrl { get; set; }

        public ImageTpye Type { get; set; }
    }

    /// <summary>
    /// 类目树中的一个类目（类目映射用）
    /// </summary>
    public class CategoryMapClass
    {
        public string CategoryID { get; set; }

        public string CategoryName { get; set; }

        public string CategoryDisplayName { get; set; }

        public ShopSite[] ShopSites { get; set; }

        public List<CategoryMapClass> Categorys { get; set; }
    }

    /// <summary>
    /// 买家（客户管理）
    /// </summary>
    public class SmtBuyer
    {
        public string BuyerLoginId { get; set; }

        public string BuyerName { get; set; }

        public string BuyerEmail { get; set; }

        public string BuyerCountry { get; set; }

        public string BuyerLevel { get; set; }
    }

    /// <summary>
    /// 采购单打印的一行
    /// </summary>
    public class PurchaseEntity
    {
        public string Sku { get; set; }

        public string ProductName { get; set; }

        public string ImageUrl { get; set; }

        public string Url { get; set; }

        public string Property { get; set; }

        public string Positions { get; set; }

        public string Remark { get; set; }

        public bool OnSale { get; set; }

        public decimal? UnitCost { get; set; }

        public int InventoryQuantity { get; set; }

        public int? MinQuantity { get; set; }

        public int? PurchaseQuantity { get; set; }

        public int? PurchaseForecast { get; set; }

        public decimal WeekAvgSale { get; set; }

        public decimal MonthAvgSale { get; set; }

        public decimal SixtyDaysAvgSale { get; set; }
    }

    #region 营销模块的样式

    /// <summary>
    /// 营销模块的样式内容（模块的 Content 等字段中保存的 JSON）
    /// </summary>
    public class MarketingModuleData
    {
        public string DataTemplateKey { get; set; }

        public int Type { get; set; }

        public int RowShowNumber { get; set; }

        public int DefaultRowShowNumber { get; set; }

        public bool IsDisplayPrice { get; set; }

        public bool IsDisplayDiscount { get; set; }

        public bool IsDisplayDiscountPrice { get; set; }

        public bool LoaderRandomProduct { get; set; }

        public TitleProperties TitleProperties { get; set; }

        public BorderProperties WholeProductProperties { get; set; }

        public BorderProperties ProductBackground { get; set; }

        public BorderProperties ProductImage { get; set; }

        public TextBlockProperties ProductTitle { get; set; }

        public TextBlockProperties ProductPrice { get; set; }

        public TextBlockProperties ProductDiscountPrice { get; set; }

        public TextBlockProperties ProducDiscount { get; set; }

        public List<MarketingProductNew> ProductDatas { get; set; }

        /// <summary>
        /// 由 JSON 得到样式，空内容得到空
        /// </summary>
        public static MarketingModuleData ToDeserializeObject(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<MarketingModuleData>(json);
        }

        public string ToSerializeObject()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class TitleProperties
    {
        public BorderProperties Properties { get; set; }

        public TextBlockProperties TextBlock { get; set; }
    }

    /// <summary>
    /// 一块区域的尺寸、边距和背景（尺寸以字符串保存）
    /// </summary>
    public class BorderProperties
    {
        public string Width { get; set; }

        public string Height { get; set; }

        public Thickness Margin { get; set; }

        public Thickness Padding { get; set; }

        public string Background { get; set; }

        public int BackgroundType { get; set; }
    }

    public class Thickness
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    /// <summary>
    /// 一段文字的内容和字体
    /// </summary>
    public class TextBlockProperties
    {
        public string Text { get; set; }

        public string StringFormat { get; set; }

        public string Color { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public string FontStyle { get; set; }

        public string FontWeight { get; set; }

        public string TextDecorations { get; set; }

        public string HorizontalAlignment { get; set; }

        public Thickness Margin { get; set; }

        public bool IsDisplayPrice { get; set; }

        public TextBlockProperties LeftText { get; set; }

        public TextBlockProperties RightText { get; set; }
    }

    #endregion

    /// <summary>
    /// 中国邮政（国际小包）大客户账号
    /// </summary>
    public class ChinaPostAccount
    {
        public int SeqId { get; set; }

        public string AccountId { get; set; }

        public string AccountKey { get; set; }

        public string AccountName { get; set; }

        public string AccountAddress { get; set; }

        /// <summary>
        /// 退件局
        /// </summary>
        public string ReturnPostOffice { get; set; }
    }

    /// <summary>
    /// 中国邮政分配给账号的一个邮件号
    /// </summary>
    public class ChinaPostNumber
    {
        public string Number { get; set; }

        public ChinaPostNumberType NumberType { get; set; }

        public DateTime CreateTime { get; set; }
    }
}

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 产品标题优化建议的一项
    /// </summary>
    public class ProductSuggestionsInfo
    {
        public int LocalId { get; set; }

        public long OnlineId { get; set; }

        public string Locale { get; set; }

        public string Language { get; set; }

        public long CategoryId { get; set; }

        public string ImageUrl { get; set; }

        public string Title { get; set; }

        public string Attributes { get; set; }

        public string TitleDiagnosis { get; set; }

        public string SuggestionsTitle { get; set; }

        public bool IsModified { get; set; }

        public string ErrorMessage { get; set; }
    }
}

namespace JSON.GTA.API.Contract.Entity
{
    /// <summary>
    /// 物流公司的账号（预报用）
    /// </summary>
    public class LogisticsCompanyAccount
    {
        public int SeqId { get; set; }

        public string Name { get; set; }
    }
}
