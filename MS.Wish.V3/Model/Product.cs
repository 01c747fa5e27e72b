/*
 * Defines the product models for ProductsAPI: enums for condition, restricted flags, SKU status
 * and review status, the option name constants, the GetProductRes tree read from replies, and
 * CreateProductReq and the variation requests sent on create and update. Request and reply classes
 * share building blocks such as Variation, ProductImage and WarehouseToShipping, so changing one
 * reshapes both directions. Enums travel as their member names through WishApiBase.JsonSettings,
 * and unset nullable members are left out of request bodies.
 */
using System;
using System.Collections.Generic;
using MS.Wish.V3.Model.Enum.Product;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Product;

namespace MS.Wish.V3.Model.Enum.Product
{
    public enum ProductConditionEnum
    {
        New,
        Refurbished,
        Used
    }

    /// <summary>
    /// 限运标签
    /// </summary>
    public enum RestrictedFlagsEnum
    {
        LithiumBattery,
        Food,
        Liquid,
        Powder
    }

    public enum ProductSkuStatusEnum
    {
        Enabled,
        Disabled,
        Deleted
    }

    /// <summary>
    /// 产品审核状态（Area：未提交审核）
    /// </summary>
    public enum ProductStatusEnum
    {
        /// <summary>
        /// As the first member, Area is also what Status holds when a reply has no status field.
        /// </summary>
        Area,
        Pending,
        Approved,
        Rejected
    }

    /// <summary>
    /// 变体选项的名称
    /// </summary>
    public static class ProductSkuOptionNameEnum
    {
        /// <summary>
        /// These are plain string constants rather than an enum, so they are written as is, e.g. an
        /// Option with Name Color and Value Red.
        /// </summary>
        public const string Color = "Color";

        public const string Size = "Size";
    }
}

namespace MS.Wish.V3.Model.Response.Product
{
    public class DefaultShippingPrices
    {
        public string WarehouseId { get; set; }

        public CurrencyPrice DefaultShippingPrice { get; set; }
    }

    public class WishAttribute
    {
        public string Name { get; set; }

        /// <summary>
        /// A list, so one attribute can hold several values.
        /// </summary>
        public List<string> Value { get; set; }
    }

    public class WarehouseToShipping
    {
        public string WarehouseId { get; set; }

        public List<ShippingDetail> ShippingDetails { get; set; }
    }

    /// <summary>
    /// Not the ShippingDetail of the order models. This one is per destination, and Overrides
    /// repeats the same fields per destination.
    /// </summary>
    public class ShippingDetail
    {
        public string Destination { get; set; }

        public bool IsEnabled { get; set; }

        public int? MaxDeliveryDays { get; set; }

        public CurrencyPrice Price { get; set; }

        public List<Overrides> Overrides { get; set; }
    }

    public class Overrides
    {
        public string Destination { get; set; }

        public bool IsEnabled { get; set; }

        public int? MaxDeliveryDays { get; set; }

        public CurrencyPrice Price { get; set; }
    }

    public class Video
    {
        public string Url { get; set; }
    }

    public class ProductImage
    {
        public string Url { get; set; }

        public bool IsCleanImage { get; set; }

        public List<string> VaariationSkus { get; set; }
    }

    public class LogisticsDetails
    {
        public CurrencyPrice CustomsDeclaredValue { get; set; }

        public string CustomsHsCode { get; set; }

        public string DeclaredName { get; set; }

        public string DeclaredLocalName { get; set; }

        public string OriginCountry { get; set; }

        public int? Pieces { get; set; }

        /// <summary>
        /// Written as a JSON array of flag names, such as ["Liquid","Powder"].
        /// </summary>
        public RestrictedFlagsEnum[] RestrictedFlags { get; set; }

        /// <summary>
        /// Nullable, like the size fields, so any that are unset stay out of the request.
        /// </summary>
        public decimal? Weight { get; set; }

        public decimal? Length { get; set; }

        public decimal? Width { get; set; }

        public decimal? Height { get; set; }
    }

    public class Inventories
    {
        public string WarehouseId { get; set; }

        public int Inventory { get; set; }
    }

    public class Option
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 产品的一个变体（SKU）
    /// </summary>
    public class Variation
    {
        public string Id { get; set; }

        public string Sku { get; set; }

        public string Gtin { get; set; }

        /// <summary>
        /// Not nullable: a variation built for a request is sent with Status Enabled unless set,
        /// because Enabled is the first member.
        /// </summary>
        public ProductSkuStatusEnum Status { get; set; }

        public CurrencyPrice Price { get; set; }

        public CurrencyPrice Cost { get; set; }

        public decimal? QuantityValue { get; set; }

        public List<Option> Options { get; set; }

        /// <summary>
        /// Holds stock per warehouse as pairs of WarehouseId and Inventory.
        /// </summary>
        public List<Inventories> Inventories { get; set; }

        public LogisticsDetails LogisticsDetails { get; set; }
    }

    public class FirstMileShipping
    {
        public string WarehouseId { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Not nullable, so it stays DateTime.MinValue if the reply omits it.
        /// </summary>
        public DateTime EffectiveDate { get; set; }

        public CurrencyPrice CalculatedFirstMileShipping { get; set; }

        public CurrencyPrice EffectiveFirstMileShipping { get; set; }
    }

    /// <summary>
    /// 产品（查询、创建、修改的回复；批量下载文件的每一行）
    /// </summary>
    public class GetProductRes
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ProductStatusEnum Status { get; set; }

        public long? SubcategoryId { get; set; }

        public string Category { get; set; }

        public string ParentSku { get; set; }

        public string BrandId { get; set; }

        public ProductConditionEnum? Condition { get; set; }

        public List<string> Tags { get; set; }

        public List<WishAttribute> Attributes { get; set; }

        public ProductImage MainImage { get; set; }

        public List<ProductImage> ExtraImages { get; set; }

        public Video Video { get; set; }

        public List<Variation> Variations { get; set; }

        public string Unit { get; set; }

        public int? ReferenceValue { get; set; }

        /// <summary>
        /// These counters and IsPromoted are non-nullable, so a reply missing them reads as 0 or
        /// false.
        /// </summary>
        public int NumSold { get; set; }

        public int NumSaves { get; set; }

        public long? MaxQuantity { get; set; }

        public bool IsPromoted { get; set; }

        public CurrencyPrice Msrp { get; set; }

        public List<DefaultShippingPrices> DefaultShippingPrices { get; set; }

        public List<FirstMileShipping> FirstMileShippings { get; set; }

        public List<WarehouseToShipping> WarehouseToShippings { get; set; }
    }

    public class CreateVariationRes
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// 类目及其子类目
    /// </summary>
    public class GetCategoriesRes
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public bool IsLeaf { get; set; }

        /// <summary>
        /// Holds the same type nested inside, so the categories form a tree of any depth.
        /// </summary>
        public List<GetCategoriesRes> Subcategories { get; set; }
    }

    public class GetAttributesRes
    {
        public List<Attribute> Attributes { get; set; }
    }

    /// <summary>
    /// Named like System.Attribute. Inside this namespace the name resolves to this class, but code
    /// that imports both this namespace and System must qualify it.
    /// </summary>
    public class Attribute
    {
        public string Name { get; set; }

        public string[] AcceptedValues { get; set; }

        public AttributeConstraint Constraint { get; set; }
    }

    public class AttributeConstraint
    {
        public bool IsVariationAttribute { get; set; }

        public string EntryMode { get; set; }

        public string DataType { get; set; }

        public string DataTypeFormat { get; set; }

        public string Usage { get; set; }
    }
}

namespace MS.Wish.V3.Model.Request.Product
{
    /// <summary>
    /// 新建、修改产品
    /// </summary>
    public class CreateProductReq
    {
        /// <summary>
        /// Also the body of UpdateProduct. Null properties are omitted there, so only the fields
        /// that are set get sent.
        /// </summary>
        public string Name { get; set; }

        public string Description { get; set; }

        public long? SubcategoryId { get; set; }

        public string ParentSku { get; set; }

        public string BrandId { get; set; }

        public ProductConditionEnum? Condition { get; set; }

        public List<string> Tags { get; set; }

        public List<WishAttribute> Attributes { get; set; }

        public ProductImage MainImage { get; set; }

        public List<ProductImage> ExtraImages { get; set; }

        public Video Video { get; set; }

        /// <summary>
        /// Uses CreateProductVariation, so each variation carries the full Variation shape; its Id
        /// is included but dropped when null.
        /// </summary>
        public List<CreateProductVariation> Variations { get; set; }

        public string Unit { get; set; }

        public int? ReferenceValue { get; set; }

        public long? MaxQuantity { get; set; }

        public CurrencyPrice Msrp { get; set; }

        public List<DefaultShippingPrices> DefaultShippingPrices { get; set; }

        public List<WarehouseToShipping> WarehouseToShippings { get; set; }
    }

    /// <summary>
    /// Adds nothing to Variation, so it serializes exactly like a Variation read from a reply.
    /// </summary>
    public class CreateProductVariation : Variation
    {
    }

    /// <summary>
    /// 给已有产品新增变体
    /// </summary>
    public class CreateVariationReq : Variation
    {
    }

    public class GetAttributesReq
    {
        /// <summary>
        /// Sent as a query string, so CategoryId 12 gives ?CategoryId=12. Because it is a long, 0
        /// is sent when it is unset.
        /// </summary>
        public long CategoryId { get; set; }
    }
}
