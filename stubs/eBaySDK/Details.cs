// Stand-in for the eBay .NET SDK (eBay.Service.Core.Soap): GeteBayDetails and the site data it returns.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    public enum DetailNameCodeType { CountryDetails, CurrencyDetails, PaymentOptionDetails, RegionDetails, ShippingLocationDetails, ShippingServiceDetails, SiteDetails, TaxJurisdiction, URLDetails, TimeZoneDetails, RegionOfOriginDetails, DispatchTimeMaxDetails, ItemSpecificDetails, UnitOfMeasurementDetails, ShippingPackageDetails, CustomCode, ShippingCarrierDetails, ListingStartPriceDetails, ReturnPolicyDetails, BuyerRequirementDetails, ListingFeatureDetails, VariationDetails, ExcludeShippingLocationDetails, RecoupmentPolicyDetails, ShippingCategoryDetails, ProductDetails }

    /// <summary>
    /// The state of a listing feature on a site.
    /// </summary>
    public enum FeatureCodeType { CustomCode, Disabled, Enabled, PowerSellerOnly, TopRatedSellerOnly }

    public class DetailNameCodeTypeCollection : List<DetailNameCodeType>
    {
        public DetailNameCodeTypeCollection()
        {
        }

        public DetailNameCodeTypeCollection(DetailNameCodeType[] items)
            : base(items)
        {
        }
    }

    public class GeteBayDetailsRequestType : AbstractRequestType
    {
        [XmlElement("DetailName")]
        public DetailNameCodeTypeCollection DetailName { get; set; }
    }

    public class GeteBayDetailsResponseType : AbstractResponseType
    {
        /// <summary>
        /// Each list here, and ReturnPolicyDetails, starts out as an empty object in this stub, so
        /// a response that lacks one of these elements leaves an empty list or object behind. The
        /// SDK's generated response types leave such properties null instead.
        /// </summary>
        public GeteBayDetailsResponseType()
        {
            CountryDetails = new List<CountryDetailsType>();
            SiteDetails = new List<SiteDetailsType>();
            ShippingServiceDetails = new List<ShippingServiceDetailsType>();
            ShippingLocationDetails = new List<ShippingLocationDetailsType>();
            ExcludeShippingLocationDetails = new List<ExcludeShippingLocationDetailsType>();
            ShippingCarrierDetails = new List<ShippingCarrierDetailsType>();
            ShippingCategoryDetails = new List<ShippingCategoryDetailsType>();
            ShippingPackageDetails = new List<ShippingPackageDetailsType>();
            TaxJurisdiction = new List<TaxJurisdictionType>();
            ListingFeatureDetails = new List<ListingFeatureDetailsType>();
            DispatchTimeMaxDetails = new List<DispatchTimeMaxDetailsType>();
            CurrencyDetails = new List<CurrencyDetailsType>();
            BuyerRequirementDetails = new List<SiteBuyerRequirementDetailsType>();
            ReturnPolicyDetails = new ReturnPolicyDetailsType();
        }

        public ProductDetailsType ProductDetails { get; set; }

        [XmlElement("CountryDetails")]
        public List<CountryDetailsType> CountryDetails { get; set; }

        [XmlElement("SiteDetails")]
        public List<SiteDetailsType> SiteDetails { get; set; }

        [XmlElement("ShippingServiceDetails")]
        public List<ShippingServiceDetailsType> ShippingServiceDetails { get; set; }

        [XmlElement("ShippingLocationDetails")]
        public List<ShippingLocationDetailsType> ShippingLocationDetails { get; set; }

        [XmlElement("ExcludeShippingLocationDetails")]
        public List<ExcludeShippingLocationDetailsType> ExcludeShippingLocationDetails { get; set; }

        public ReturnPolicyDetailsType ReturnPolicyDetails { get; set; }

        [XmlElement("ShippingCarrierDetails")]
        public List<ShippingCarrierDetailsType> ShippingCarrierDetails { get; set; }

        [XmlElement("ShippingCategoryDetails")]
        public List<ShippingCategoryDetailsType> ShippingCategoryDetails { get; set; }

        [XmlElement("ShippingPackageDetails")]
        public List<ShippingPackageDetailsType> ShippingPackageDetails { get; set; }

        [XmlElement("TaxJurisdiction")]
        public List<TaxJurisdictionType> TaxJurisdiction { get; set; }

        [XmlElement("ListingFeatureDetails")]
        public List<ListingFeatureDetailsType> ListingFeatureDetails { get; set; }

        [XmlElement("DispatchTimeMaxDetails")]
        public List<DispatchTimeMaxDetailsType> DispatchTimeMaxDetails { get; set; }

        [XmlElement("CurrencyDetails")]
        public List<CurrencyDetailsType> CurrencyDetails { get; set; }

        [XmlElement("BuyerRequirementDetails")]
        public List<SiteBuyerRequirementDetailsType> BuyerRequirementDetails { get; set; }
    }

    public class ProductDetailsType
    {
        public string ProductIdentifierUnavailableText { get; set; }
    }

    public class CountryDetailsType
    {
        public CountryCodeType Country { get; set; }
        public string Description { get; set; }
    }

    public class SiteDetailsType
    {
        public SiteCodeType Site { get; set; }
        public int SiteID { get; set; }
    }

    public class ShippingServiceDetailsType
    {
        public string Description { get; set; }
        public bool DimensionsRequired { get; set; }
        public bool ExpeditedService { get; set; }
        public bool InternationalService { get; set; }
        [XmlElement("ServiceType")]
        public List<ShippingTypeCodeType> ServiceType { get; set; }
        [XmlElement("ShippingCarrier")]
        public List<ShippingCarrierCodeType> ShippingCarrier { get; set; }
        [XmlElement("ShippingPackage")]
        public List<ShippingPackageCodeType> ShippingPackage { get; set; }
        public string ShippingCategory { get; set; }
        public string ShippingService { get; set; }
        public int ShippingServiceID { get; set; }
        public int ShippingTimeMax { get; set; }
        public int ShippingTimeMin { get; set; }
        public bool WeightRequired { get; set; }
        public bool SurchargeApplicable { get; set; }
        public bool ValidForSellingFlow { get; set; }

        public ShippingServiceDetailsType()
        {
            ServiceType = new List<ShippingTypeCodeType>();
            ShippingCarrier = new List<ShippingCarrierCodeType>();
            ShippingPackage = new List<ShippingPackageCodeType>();
        }
    }

    public class ShippingLocationDetailsType
    {
        public string Description { get; set; }
        public string ShippingLocation { get; set; }
    }

    public class ExcludeShippingLocationDetailsType
    {
        public string Description { get; set; }
        public string Location { get; set; }
        public string Region { get; set; }
    }

    public class ReturnPolicyDetailsType
    {
        public ReturnPolicyDetailsType()
        {
            Refund = new List<RefundDetailsType>();
            RestockingFeeValue = new List<RestockingFeeValueDetailsType>();
            ReturnsAccepted = new List<ReturnsAcceptedDetailsType>();
            ReturnsWithin = new List<ReturnsWithinDetailsType>();
            ShippingCostPaidBy = new List<ShippingCostPaidByDetailsType>();
            WarrantyDuration = new List<WarrantyDurationDetailsType>();
            WarrantyOffered = new List<WarrantyOfferedDetailsType>();
            WarrantyType = new List<WarrantyTypeDetailsType>();
        }

        public bool Description { get; set; }
        public bool EAN { get; set; }
        [XmlElement("Refund")]
        public List<RefundDetailsType> Refund { get; set; }
        [XmlElement("RestockingFeeValue")]
        public List<RestockingFeeValueDetailsType> RestockingFeeValue { get; set; }
        [XmlElement("ReturnsAccepted")]
        public List<ReturnsAcceptedDetailsType> ReturnsAccepted { get; set; }
        [XmlElement("ReturnsWithin")]
        public List<ReturnsWithinDetailsType> ReturnsWithin { get; set; }
        [XmlElement("ShippingCostPaidBy")]
        public List<ShippingCostPaidByDetailsType> ShippingCostPaidBy { get; set; }
        [XmlElement("WarrantyDuration")]
        public List<WarrantyDurationDetailsType> WarrantyDuration { get; set; }
        [XmlElement("WarrantyOffered")]
        public List<WarrantyOfferedDetailsType> WarrantyOffered { get; set; }
        [XmlElement("WarrantyType")]
        public List<WarrantyTypeDetailsType> WarrantyType { get; set; }
    }

    public class RefundDetailsType { public string Description { get; set; } public string RefundOption { get; set; } }
    public class RestockingFeeValueDetailsType { public string Description { get; set; } public string RestockingFeeValueOption { get; set; } }
    public class ReturnsAcceptedDetailsType { public string Description { get; set; } public string ReturnsAcceptedOption { get; set; } }
    public class ReturnsWithinDetailsType { public string Description { get; set; } public string ReturnsWithinOption { get; set; } }
    public class ShippingCostPaidByDetailsType { public string Description { get; set; } public string ShippingCostPaidByOption { get; set; } }
    public class WarrantyDurationDetailsType { public string Description { get; set; } public string WarrantyDurationOption { get; set; } }
    public class WarrantyOfferedDetailsType { public string Description { get; set; } public string WarrantyOfferedOption { get; set; } }
    public class WarrantyTypeDetailsType { public string Description { get; set; } public string WarrantyTypeOption { get; set; } }

    public class ShippingCarrierDetailsType
    {
        public string Description { get; set; }
        public ShippingCarrierCodeType ShippingCarrier { get; set; }
        public int ShippingCarrierID { get; set; }
    }

    public class ShippingCategoryDetailsType
    {
        public string Description { get; set; }
        public string ShippingCategory { get; set; }
    }

    public class ShippingPackageDetailsType
    {
        public bool DefaultValue { get; set; }
        public string Description { get; set; }
        public bool DimensionsSupported { get; set; }
        public int PackageID { get; set; }
        public ShippingPackageCodeType ShippingPackage { get; set; }
    }

    public class TaxJurisdictionType
    {
        public string JurisdictionID { get; set; }
        public string JurisdictionName { get; set; }
        public float SalesTaxPercent { get; set; }
        public bool ShippingIncludedInTax { get; set; }
    }

    public class ListingFeatureDetailsType
    {
        public FeatureCodeType BoldTitle { get; set; }
        public FeatureCodeType Border { get; set; }
        public FeatureCodeType FeaturedFirst { get; set; }
        public FeatureCodeType FeaturedPlus { get; set; }
        public FeatureCodeType GiftIcon { get; set; }
        public FeatureCodeType Highlight { get; set; }
        public FeatureCodeType HomePageFeatured { get; set; }
        public FeatureCodeType ProPack { get; set; }
    }

    public class DispatchTimeMaxDetailsType
    {
        public string Description { get; set; }
        public int DispatchTimeMax { get; set; }
        public bool ExtendedHandling { get; set; }
    }

    public class CurrencyDetailsType
    {
        public CurrencyCodeType Currency { get; set; }
        public string Description { get; set; }
    }

    public class SiteBuyerRequirementDetailsType
    {
        public bool LinkedPayPalAccount { get; set; }
        public MaximumBuyerPolicyViolationsDetailsType MaximumBuyerPolicyViolations { get; set; }
        public MaximumItemRequirementsDetailsType MaximumItemRequirements { get; set; }
        public MaximumUnpaidItemStrikesInfoDetailsType MaximumUnpaidItemStrikesInfo { get; set; }
        public MinimumFeedbackScoreDetailsType MinimumFeedbackScore { get; set; }
        public bool ShipToRegistrationCountry { get; set; }
        public VerifiedUserRequirementsDetailsType VerifiedUserRequirements { get; set; }
    }

    public class MaximumBuyerPolicyViolationsDetailsType
    {
        public NumberOfPolicyViolationsDetailsType NumberOfPolicyViolations { get; set; }
        [XmlElement("PolicyViolationDuration")]
        public List<PolicyViolationDurationDetailsType> PolicyViolationDuration { get; set; }
    }

    public class NumberOfPolicyViolationsDetailsType
    {
        [XmlElement("Count")]
        public List<int> Count { get; set; }
    }

    public class PolicyViolationDurationDetailsType
    {
        public PeriodCodeType Period { get; set; }
        public string Description { get; set; }
    }

    public class MaximumItemRequirementsDetailsType
    {
        [XmlElement("MaximumItemCount")]
        public List<int> MaximumItemCount { get; set; }
        [XmlElement("MinimumFeedbackScore")]
        public List<int> MinimumFeedbackScore { get; set; }
    }

    public class MaximumUnpaidItemStrikesInfoDetailsType
    {
        public MaximumUnpaidItemStrikesCountDetailsType MaximumUnpaidItemStrikesCount { get; set; }
        [XmlElement("MaximumUnpaidItemStrikesDuration")]
        public List<MaximumUnpaidItemStrikesDurationDetailsType> MaximumUnpaidItemStrikesDuration { get; set; }
    }

    public class MaximumUnpaidItemStrikesCountDetailsType
    {
        [XmlElement("Count")]
        public List<int> Count { get; set; }
    }

    public class MaximumUnpaidItemStrikesDurationDetailsType
    {
        public PeriodCodeType Period { get; set; }
        public string Description { get; set; }
    }

    public class MinimumFeedbackScoreDetailsType
    {
        [XmlElement("FeedbackScore")]
        public List<int> FeedbackScore { get; set; }
    }

    public class VerifiedUserRequirementsDetailsType
    {
        public bool VerifiedUser { get; set; }
        [XmlElement("FeedbackScore")]
        public List<int> FeedbackScore { get; set; }
    }

    public partial class eBayAPIInterfaceService
    {
        public GeteBayDetailsResponseType GeteBayDetails(GeteBayDetailsRequestType request)
        {
            return Call<GeteBayDetailsResponseType>("GeteBayDetails", request);
        }
    }
}
