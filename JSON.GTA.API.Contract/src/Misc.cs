/*
 * Holds data contracts passed to and from the service: saved templates, error help entries,
 * per-product custom and source data, product and order marks, category and attribute maps between
 * shops, Chinese category names, blacklisted buyers and barcode label templates. The types are
 * plain property bags with no shared state. Only BarcodePrintingData has behavior, a validation
 * property and a shallow clone. Nested data links by reference: ProductCustom holds an array of
 * ProductCustomSource, OrderCustom an array of OrderCustomMark, CategoryMap an array of AttrMap,
 * and BlackList one address object and one reason object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Entity;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 服务上保存的模板的种类
    /// </summary>
    public enum TemplateType
    {
        /// <summary>
        /// Numbering starts at 1, so a TemType of 0, the default for a new GtaTemplateInfo, matches
        /// no member and has no display name.
        /// </summary>
        [Display(Name = "详情模板")]
        Details = 1,
        [Display(Name = "产品区域定价")]
        产品区域定价 = 2,
        [Display(Name = "国家模板")]
        国家模板 = 3,
    }

    /// <summary>
    /// 服务上保存的模板（内容为 JSON 或 HTML）
    /// </summary>
    public class GtaTemplateInfo
    {
        public int Id { get; set; }

        public int MemberId { get; set; }

        public int ShopId { get; set; }

        public ShopType ShopType { get; set; }

        public TemplateType TemType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Holds the template body as a single string and parses nothing here, so an empty or
        /// malformed body only fails where it is read.
        /// </summary>
        public string TemContext { get; set; }

        /// <summary>
        /// 效果图地址
        /// </summary>
        public string DisplaySurfacePlot { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// 错误信息的帮助
    /// </summary>
    public class ErrorHelp
    {
        public int Id { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorMessageEn { get; set; }

        public string HelpUrl { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 产品的自定义信息（来源、报关、成本、备注）
    /// </summary>
    public class ProductCustom
    {
        public long ProductId { get; set; }

        public string TradeName { get; set; }

        public string TradeNameCN { get; set; }

        /// <summary>
        /// Declared price and weight are nullable doubles while CostPrice is a nullable decimal, so
        /// null stays distinct from zero, and arithmetic that mixes them needs an explicit
        /// conversion.
        /// </summary>
        public double? DeclarePrice { get; set; }

        public double? DeclareWeight { get; set; }

        public decimal? CostPrice { get; set; }

        public string LocalRemark { get; set; }

        public string HsCode { get; set; }

        public bool IsBattery { get; set; }

        public bool IsPureBattery { get; set; }

        public bool IsLiquid { get; set; }

        public bool IsBreakable { get; set; }

        public bool ContainsSpecialGoods { get; set; }

        /// <summary>
        /// Can be null as well as empty; each entry carries its own SortIndex, and nothing in this
        /// type keeps the array sorted by it.
        /// </summary>
        public ProductCustomSource[] SourceList { get; set; }

        public DateTime? UpdateTime { get; set; }
    }

    /// <summary>
    /// 产品的来源链接
    /// </summary>
    public class ProductCustomSource
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }

        public string Remark { get; set; }

        public int SortIndex { get; set; }
    }

    /// <summary>
    /// 产品的标签
    /// </summary>
    public class ProductMark
    {
        public int ShopId { get; set; }

        public long ProductId { get; set; }

        public int[] MarkItems { get; set; }
    }

    /// <summary>
    /// 订单的自定义信息：本地状态、备注、标签（合并的订单带所有子订单号）
    /// </summary>
    public class OrderCustom
    {
        public OrderCustom()
        { }

        /// <summary>
        /// Stores the caller's array itself rather than a copy, so later changes to that array show
        /// up in OrderIds.
        /// </summary>
        public OrderCustom(long[] orderIds)
        {
            OrderIds = orderIds;
        }

        public long[] OrderIds { get; set; }

        public byte LocalStatus { get; set; }

        public string LocalRemark { get; set; }

        public OrderCustomMark[] MarkList { get; set; }
    }

    public class OrderCustomMark
    {
        public OrderCustomMark()
        { }

        public OrderCustomMark(string shortName, DateTime? markTime)
        {
            ShortName = shortName;
            MarkTime = markTime;
        }

        /// <summary>
        /// 标签的简称
        /// </summary>
        public string ShortName { get; set; }

        public DateTime? MarkTime { get; set; }
    }

    /// <summary>
    /// 两个店铺之间的类目映射
    /// </summary>
    public class CategoryMap
    {
        /// <summary>
        /// The source and target sides are each fixed by shop type, site, category name and
        /// category ID, so one map links exactly one category pair.
        /// </summary>
        public ShopType SourceShopType { get; set; }

        public ShopSite SourceOnlineShopSite { get; set; }

        public string SourceCategory { get; set; }

        public string SourceCategoryID { get; set; }

        public ShopType TargetShopType { get; set; }

        public ShopSite TargetOnlineShopSite { get; set; }

        public string TargetCategory { get; set; }

        public string TargetCategoryID { get; set; }

        public AttrMap[] Attrs { get; set; }
    }

    public class AttrMap
    {
        public string SourceAttrName { get; set; }

        /// <summary>
        /// 是否为 SKU 属性
        /// </summary>
        public bool IsSku { get; set; }

        public string TargetAttrName { get; set; }
    }

    /// <summary>
    /// 类目的中文名称
    /// </summary>
    public class ChineseCategory
    {
        public string CategoryName { get; set; }

        public string CategoryCnName { get; set; }

        public ShopSite Language { get; set; }

        public bool IsUploadSuccess { get; set; }
    }

    /// <summary>
    /// 加入黑名单的买家
    /// </summary>
    public class BlackList
    {
        public ShopType ShopType { get; set; }

        public string BuyerId { get; set; }

        /// <summary>
        /// Address and reason are separate objects and either may be null, while BuyerId with
        /// ShopType names the buyer.
        /// </summary>
        public BlackAddressInfo _blackAddressInfo { get; set; }

        public BlackListRelate _blackListRelate { get; set; }
    }

    /// <summary>
    /// 黑名单买家的收货地址
    /// </summary>
    public class BlackAddressInfo
    {
        public string Contact { get; set; }

        public string BuyerName { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Tel { get; set; }

        public string Phone { get; set; }

        public string Postcode { get; set; }
    }

    /// <summary>
    /// 加入黑名单的原因
    /// </summary>
    public class BlackListRelate
    {
        public ReportReasonsType ReportReasons { get; set; }

        public string OtherReasons { get; set; }

        /// <summary>
        /// 是否计入统计
        /// </summary>
        public bool IsStatistics { get; set; }
    }

    /// <summary>
    /// 条码打印模板
    /// </summary>
    public class BarcodePrintingData
    {
        public int Id { get; set; }

        public string TemplateName { get; set; }

        /// <summary>
        /// Paper and barcode sizes are doubles with no unit fixed here; Error only checks that
        /// paper width and height are above zero.
        /// </summary>
        public double PaperWidth { get; set; }

        public double PaperHeight { get; set; }

        public double BarcodeHeight { get; set; }

        public float FontSize { get; set; }

        /// <summary>
        /// Row and column counts are not checked by Error, so zero or negative values pass
        /// validation.
        /// </summary>
        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public bool IsSkuCode { get; set; }

        public bool IsProductName { get; set; }

        public bool IsShelves { get; set; }

        public bool IsCurrentTime { get; set; }

        public bool IsCustomText { get; set; }

        public string CustomText { get; set; }

        /// <summary>
        /// Returns the first problem found, or null when the template is usable. The name is
        /// checked before the size, so a blank name with a zero width reports only the name
        /// message, and a whitespace-only name counts as blank. Example: TemplateName "A",
        /// PaperWidth 50, PaperHeight 0 returns the paper size message.
        /// </summary>
        public string Error
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TemplateName)) return "请输入模板名称";
                if (PaperWidth <= 0 || PaperHeight <= 0) return "请输入纸张大小";
                return null;
            }
        }

        public BarcodePrintingData Clone()
        {
            // MemberwiseClone copies every property value. All of them are value types or
            // immutable strings, so editing the copy cannot change the original.
            return (BarcodePrintingData)MemberwiseClone();
        }
    }
}
