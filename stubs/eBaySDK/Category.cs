// Stand-in for the eBay .NET SDK (eBay.Service.Core.Soap): the category calls (GetCategories, GetCategoryFeatures,
// GetCategorySpecifics) and their types, sent as XML like every call of the stand-in (see XmlCall).
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    public enum ItemSpecificsEnabledCodeType { Disabled, Enabled, CustomCode }
    public enum ItemCompatibilityEnabledCodeType { Disabled, ByApplication, BySpecification, CustomCode }
    public enum ConditionEnabledCodeType { Disabled, Enabled, Required, CustomCode }
    public enum AdFormatEnabledCodeType { Disabled, Enabled, Only, ClassifiedAdEnabled, ClassifiedAdOnly, LocalMarketBestOfferOnly, CustomCode }
    public enum SelectionModeCodeType { Automatic, CustomCode, FreeText, Manual, Prefilled, SelectionOnly }
    public enum ValueFormatCodeType { CustomCode, FullDate, PartialDate, Year }
    public enum ValueTypeCodeType { CustomCode, Date, Decimal, EAN, ISBN, Text, UPC }
    public enum VariationPictureRuleCodeType { CustomCode, Disabled, Enabled, Required }
    public enum VariationSpecificsRuleCodeType { CustomCode, Disabled, Enabled }

    public partial class CategoryType
    {
        public bool AutoPayEnabled { get; set; }
        public bool BestOfferEnabled { get; set; }
        public int CategoryLevel { get; set; }
        [XmlElement("CategoryParentID")]
        public StringCollection CategoryParentID { get; set; }
        public bool Expired { get; set; }
        public bool IntlAutosFixedCat { get; set; }
        public bool LeafCategory { get; set; }
        public bool LSD { get; set; }
        public bool ORPA { get; set; }
        public bool ORRA { get; set; }
        public bool Virtual { get; set; }
    }

    public class CategoryTypeCollection : List<CategoryType> { }

    public class GetCategoriesRequestType : AbstractRequestType
    {
        public string CategorySiteID { get; set; }
    }

    public class GetCategoriesResponseType : AbstractResponseType
    {
        [XmlArrayItem("Category")]
        public CategoryTypeCollection CategoryArray { get; set; }
    }

    public class ListingDurationReferenceType
    {
        [XmlText]
        public int Value { get; set; }
        [XmlAttribute]
        public ListingTypeCodeType type { get; set; }
    }

    public class ConditionType
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
    }

    public class ConditionValuesType
    {
        [XmlElement("Condition")]
        public List<ConditionType> Condition { get; set; }
        public string ConditionHelpURL { get; set; }
    }

    public class CategoryFeatureType
    {
        public string CategoryID { get; set; }
        [XmlElement("ListingDuration")]
        public List<ListingDurationReferenceType> ListingDuration { get; set; }
        public ConditionValuesType ConditionValues { get; set; }
        public bool GlobalShippingEnabled { get; set; }
        public bool FreePicturePackEnabled { get; set; }
        public bool FreeGalleryPlusEnabled { get; set; }
        public bool BestOfferEnabled { get; set; }
        public bool BestOfferCounterEnabled { get; set; }
        public bool SafePaymentRequired { get; set; }
        public bool BestOfferAutoAcceptEnabled { get; set; }
        public bool UPCIdentifierEnabled { get; set; }
        public ItemSpecificsEnabledCodeType ItemSpecificsEnabled { get; set; }
        public ItemCompatibilityEnabledCodeType ItemCompatibilityEnabled { get; set; }
        public ConditionEnabledCodeType ConditionEnabled { get; set; }
        public bool VariationsEnabled { get; set; }
    }

    public class ListingDurationDefinitionType
    {
        [XmlAttribute]
        public int durationSetID { get; set; }
        [XmlElement("Duration")]
        public StringCollection Duration { get; set; }
    }

    public class ListingDurationDefinitionsType
    {
        [XmlElement("ListingDuration")]
        public List<ListingDurationDefinitionType> ListingDuration { get; set; }
    }

    public class FeatureDefinitionsType
    {
        public ListingDurationDefinitionsType ListingDurations { get; set; }
    }

    public class SiteDefaultsType
    {
        public bool ShippingTermsRequired { get; set; }
        public bool UserConsentRequired { get; set; }
        public bool HomePageFeaturedEnabled { get; set; }
        public bool ProPackEnabled { get; set; }
        public bool ValuePackEnabled { get; set; }
        public bool ProPackPlusEnabled { get; set; }
        public double MinimumReservePrice { get; set; }
        public bool StoreInventoryEnabled { get; set; }
        public bool PayPalRequired { get; set; }
        public bool PayPalRequiredForStoreOwner { get; set; }
        public AdFormatEnabledCodeType AdFormatEnabled { get; set; }
        public bool ReviseQuantityAllowed { get; set; }
        public bool RevisePriceAllowed { get; set; }
        public bool ReturnPolicyEnabled { get; set; }
        public bool HandlingTimeEnabled { get; set; }
        public bool MaxFlatShippingCostCBTExempt { get; set; }
        [XmlElement("PaymentMethod")]
        public BuyerPaymentMethodCodeTypeCollection PaymentMethod { get; set; }
        public bool VariationsEnabled { get; set; }
        public bool ValueCategory { get; set; }
    }

    public class GetCategoryFeaturesRequestType : AbstractRequestType
    {
        public string CategoryID { get; set; }
        public bool ViewAllNodes { get; set; }
    }

    public class GetCategoryFeaturesResponseType : AbstractResponseType
    {
        [XmlElement("Category")]
        public List<CategoryFeatureType> Category { get; set; }
        public SiteDefaultsType SiteDefaults { get; set; }
        public FeatureDefinitionsType FeatureDefinitions { get; set; }
    }

    public class NameValueRelationshipType
    {
        public string ParentName { get; set; }
        public string ParentValue { get; set; }
    }

    public class RecommendationValidationRulesType
    {
        public int Confidence { get; set; }
        public int MaxValues { get; set; }
        public int MinValues { get; set; }
        public SelectionModeCodeType SelectionMode { get; set; }
        public ValueFormatCodeType ValueFormat { get; set; }
        public ValueTypeCodeType ValueType { get; set; }
        public VariationPictureRuleCodeType VariationPicture { get; set; }
        public VariationSpecificsRuleCodeType VariationSpecifics { get; set; }
        [XmlElement("Relationship")]
        public List<NameValueRelationshipType> Relationship { get; set; }
    }

    public class ValueRecommendationType
    {
        public string Value { get; set; }
        public RecommendationValidationRulesType ValidationRules { get; set; }
    }

    public class NameRecommendationType
    {
        public string Name { get; set; }
        public RecommendationValidationRulesType ValidationRules { get; set; }
        [XmlElement("ValueRecommendation")]
        public List<ValueRecommendationType> ValueRecommendation { get; set; }
    }

    public class RecommendationsType
    {
        public string CategoryID { get; set; }
        [XmlElement("NameRecommendation")]
        public List<NameRecommendationType> NameRecommendation { get; set; }
        public bool Updated { get; set; }
    }

    public class GetCategorySpecificsRequestType : AbstractRequestType
    {
        [XmlElement("CategoryID")]
        public StringCollection CategoryID { get; set; }
    }

    public class GetCategorySpecificsResponseType : AbstractResponseType
    {
        [XmlElement("Recommendations")]
        public List<RecommendationsType> Recommendations { get; set; }
    }

    public partial class eBayAPIInterfaceService
    {
        public GetCategoriesResponseType GetCategories(GetCategoriesRequestType request)
        {
            return Call<GetCategoriesResponseType>("GetCategories", request);
        }

        public GetCategoryFeaturesResponseType GetCategoryFeatures(GetCategoryFeaturesRequestType request)
        {
            return Call<GetCategoryFeaturesResponseType>("GetCategoryFeatures", request);
        }

        public GetCategorySpecificsResponseType GetCategorySpecifics(GetCategorySpecificsRequestType request)
        {
            return Call<GetCategorySpecificsResponseType>("GetCategorySpecifics", request);
        }
    }
}
