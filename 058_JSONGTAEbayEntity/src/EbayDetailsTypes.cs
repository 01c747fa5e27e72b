/*
 * Plain data classes for eBay site details and category features, filled from API results and read
 * by listing forms. Several override ToString to return their display text, so list controls that
 * show items through ToString display that text while the other properties keep the matching code.
 * No class here checks or converts its values; each only holds what it is given.
 */
using System;

namespace JSON.GTA.Ebay.Entity
{
    // GeteBayDetails 返回的站点数据（EbayGeteBayDetails 的各项），由 eBayDetailsAPI 从接口结果填写。

    /// <summary>
    /// 说明和选项（退货政策的各个选项：Option 是接口的选项值，Description 是显示的文字）
    /// </summary>
    public class DescriptionAndOption
    {
        public string Description { get; set; }

        public string Option { get; set; }

        /// <summary>
        /// Returns Description, not Option, so two items with the same text look alike in a list
        /// even when their Option differs.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// eBay 站点
    /// </summary>
    public class EbaySiteDetails
    {
        /// <summary>
        /// 站点名（SiteCodeType 的名字）
        /// </summary>
        public string Site { get; set; }

        public int SiteID { get; set; }

        /// <summary>
        /// 站点的默认币种
        /// </summary>
        public EbayCurrencyCodeType Currency { get; set; }

        public override string ToString()
        {
            // Only Site is shown; SiteID and Currency stay hidden in lists.
            return Site;
        }
    }

    /// <summary>
    /// 运送覆盖的地区
    /// </summary>
    public class EbayShippingLocationDetails
    {
        public string Description { get; set; }

        public string ShippingLocation { get; set; }

        public override string ToString()
        {
            // Displays Description; ShippingLocation holds the matching code.
            return Description;
        }
    }

    /// <summary>
    /// 可排除的运送地区
    /// </summary>
    public class EbayExcludeShippingLocationDetails
    {
        public string Description { get; set; }

        public string Location { get; set; }

        public string Region { get; set; }

        /// <summary>
        /// 在不运送地区窗口（ExcludeCountry）中选中
        /// </summary>
        public bool IsSelect { get; set; }
    }

    /// <summary>
    /// Unlike most classes here, carrier and package entries keep both an enum code and a numeric
    /// ID.
    /// </summary>
    public class EbayShippingCarrierDetailsType
    {
        public string Description { get; set; }

        public EbayShippingCarrierCodeType ShippingCarrier { get; set; }

        public int ShippingCarrierID { get; set; }
    }

    public class EbayShippingCategoryDetailsType
    {
        public string Description { get; set; }

        public string ShippingCategory { get; set; }
    }

    public class EbayShippingPackageDetailsType
    {
        /// <summary>
        /// DefaultValue and DimensionsSupported are per-package flags; the package itself is named
        /// by ShippingPackage.
        /// </summary>
        public bool DefaultValue { get; set; }

        public string Description { get; set; }

        public bool DimensionsSupported { get; set; }

        public int PackageID { get; set; }

        public EbayShippingPackageCode ShippingPackage { get; set; }
    }

    /// <summary>
    /// 税收信息
    /// </summary>
    public class EbayTaxJurisdictionType
    {
        public string JurisdictionID { get; set; }

        public string JurisdictionName { get; set; }

        /// <summary>
        /// Held as float, so a value such as 7.1 is stored only approximately.
        /// </summary>
        public float SalesTaxPercent { get; set; }

        public bool ShippingIncludedInTax { get; set; }
    }

    /// <summary>
    /// Two enum types are mixed: some features use CustomCode_Disabled_Enabled and others
    /// WhetherEnableFunctionsCode, so each property must be set from its own enum.
    /// </summary>
    public class EbayListingFeatureDetailsType
    {
        public CustomCode_Disabled_Enabled BoldTitle { get; set; }

        public CustomCode_Disabled_Enabled Border { get; set; }

        public WhetherEnableFunctionsCode FeaturedFirst { get; set; }

        public WhetherEnableFunctionsCode FeaturedPlus { get; set; }

        public CustomCode_Disabled_Enabled GiftIcon { get; set; }

        public CustomCode_Disabled_Enabled Highlight { get; set; }

        public CustomCode_Disabled_Enabled HomePageFeatured { get; set; }

        public WhetherEnableFunctionsCode ProPack { get; set; }
    }

    /// <summary>
    /// 可接受的处理时间
    /// </summary>
    public class EbayDispatchTimeMaxDetailsType
    {
        public string Description { get; set; }

        public int DispatchTimeMax { get; set; }

        public bool ExtendedHandling { get; set; }
    }

    /// <summary>
    /// eBay 接受的货币
    /// </summary>
    public class EbayCurrencyDetailsType
    {
        public EbayCurrencyCodeType Currency { get; set; }

        public string Description { get; set; }
    }

    public class EbayMaximumBuyerPolicyViolationsDetailsType
    {
        /// <summary>
        /// Count is an array, so one instance holds several counts rather than one.
        /// </summary>
        public int[] Count { get; set; }

        public EbayPolicyViolationDurationDetailsType[] PolicyViolationDuration { get; set; }
    }

    public class EbayPolicyViolationDurationDetailsType
    {
        public string Description { get; set; }

        public EbayPeriodCode Period { get; set; }
    }

    public class EbayMaximumItemRequirementsDetailsType
    {
        /// <summary>
        /// Count and FeedbackScore are separate arrays; nothing in this class links their entries
        /// by index.
        /// </summary>
        public int[] Count { get; set; }

        public int[] FeedbackScore { get; set; }
    }

    public class EbayVerifiedUserRequirementsDetailsType
    {
        public int[] FeedbackScore { get; set; }

        public bool VerifiedUser { get; set; }
    }

    // GetCategoryFeatures / GetCategorySpecifics 的数据

    /// <summary>
    /// 刊登类型（type）可用的刊登天数组（value = FeatureDefinitions 的 DurationSetID）
    /// </summary>
    public class ListingDurations
    {
        /// <summary>
        /// Join on this value: the EbayFeatureDefinitions whose DurationSetID equals it, e.g. 3,
        /// supplies the Duration strings for this type.
        /// </summary>
        public int value { get; set; }

        public string type { get; set; }
    }

    /// <summary>
    /// 物品状况
    /// </summary>
    public class EbayConditionValues
    {
        public int ConditionID { get; set; }

        public string ConditionName { get; set; }

        /// <summary>
        /// Only ConditionName is displayed; ConditionID is not shown in lists.
        /// </summary>
        public override string ToString()
        {
            return ConditionName;
        }
    }

    /// <summary>
    /// 刊登天数组
    /// </summary>
    public class EbayFeatureDefinitions
    {
        public int DurationSetID { get; set; }

        /// <summary>
        /// 刊登天数（Days_7、GTC ...）
        /// </summary>
        public string[] Duration { get; set; }
    }

    public class EbayRecommendationValidationRulesType
    {
        public int Confidence { get; set; }

        public int MaxValues { get; set; }

        public int MinValues { get; set; }

        public EbaySelectionModeCodeType SelectionMode { get; set; }

        public EbayValueFormatCodeType ValueFormat { get; set; }

        public EbayValueTypeCodeType ValueType { get; set; }

        public CustomCode_Disabled_Enabled_Required VariationPicture { get; set; }

        public CustomCode_Disabled_Enabled VariationSpecifics { get; set; }

        public EbayNameValueRelationshipType[] Relationship { get; set; }
    }

    /// <summary>
    /// 多属性的一个属性值的图片
    /// </summary>
    public class EbayVariationSpecificPictureSet
    {
        public string VariationSpecificValue { get; set; }

        /// <summary>
        /// Picture holds picture objects while URL holds local numbers as text, e.g. "3,7" for two
        /// stored pictures.
        /// </summary>
        public EbayPictures[] Picture { get; set; }

        /// <summary>
        /// 本地保存的图片序号（以逗号分隔，EbayPictures 表）
        /// </summary>
        public string URL { get; set; }
    }

    /// <summary>
    /// 刊登的一项费用
    /// </summary>
    public class EbayUploadFee
    {
        public string Name { get; set; }

        /// <summary>
        /// Fee and PromotionalDiscount are separate values; nothing here subtracts one from the
        /// other.
        /// </summary>
        public double Fee { get; set; }

        public double PromotionalDiscount { get; set; }
    }
}
