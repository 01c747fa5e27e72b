// Stand-in for the eBay .NET SDK (eBay.Service.Core.Soap): the listing calls (add, verify, revise, relist, end,
// get) and the item types they carry, sent as XML like every call of the stand-in (see XmlCall).
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    public enum GalleryTypeCodeType { None, Featured, Gallery, Plus, CustomCode }
    public enum HitCounterCodeType { NoHitCounter, HonestyStyle, GreenLED, Hidden, BasicStyle, RetroStyle, HiddenStyle, CustomCode }
    public enum ListingEnhancementsCodeType { Border, BoldTitle, Featured, Highlight, HomePageFeatured, ProPackBundle, ValuePackBundle, ProPackPlusBundle, CustomCode }
    public enum ListingTypeCodeType { Chinese, Dutch, Live, Auction, AdType, StoresFixedPrice, PersonalOffer, FixedPriceItem, Half, LeadGeneration, Express, Shopping, CustomCode, Multiattribute }
    public enum MeasurementSystemCodeType { English, Metric, CustomCode }
    public enum MinimumAdvertisedPriceExposureCodeType { CustomCode, DuringCheckout, None, PreCheckout }
    public enum PhotoDisplayCodeType { None, PicturePack, SuperSize, SuperSizePictureShow, CustomCode }
    public enum QuantityAvailableHintCodeType { Limited, MoreThan, CustomCode }
    public enum SkypeContactOptionCodeType { Chat, CustomCode, Voice }
    public enum EndReasonCodeType { Incorrect, LostOrBroken, NotAvailable, OtherListingError, SellToHighBidder, Sold, CustomCode }
    public enum ListingStatusCodeType { None, Active, Completed, Ended, Custom, CustomCode }
    public enum BuyerPaymentMethodCodeType { None, PayPal, CCAccepted, MoneyXferAccepted, CashOnPickup, COD, Other, CustomCode }
    public enum InsuranceOptionCodeType { Optional, Required, NotOffered, IncludedInShippingHandling, NotOfferedOnSite, CustomCode }
    public enum PictureSourceCodeType { EPS, Vendor, CustomCode }

    public class AmountType
    {
        [XmlText]
        public double Value { get; set; }

        [XmlAttribute]
        public CurrencyCodeType currencyID { get; set; }
    }

    public class MeasureType
    {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute]
        public string unit { get; set; }

        [XmlAttribute]
        public string measurementSystem { get; set; }
    }

    public class StringCollection : List<string>
    {
        public string ItemAt(int index)
        {
            return this[index];
        }
    }

    public class PaginationType
    {
        public int EntriesPerPage { get; set; }
        public int PageNumber { get; set; }
    }

    public class PaginationResultType
    {
        public int TotalNumberOfPages { get; set; }
        public int TotalNumberOfEntries { get; set; }
    }

    public partial class CategoryType
    {
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
    }

    public class NameValueListType
    {
        public string Name { get; set; }
        [XmlElement("Value")] public StringCollection Value { get; set; }
    }

    public class NameValueListTypeCollection : List<NameValueListType> { }

    public class ListingDetailsType
    {
        public AmountType BestOfferAutoAcceptPrice { get; set; }
        public AmountType MinimumBestOfferPrice { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ViewItemURL { get; set; }
    }

    public class BestOfferDetailsType
    {
        public bool BestOfferEnabled { get; set; }
    }

    public class MaximumBuyerPolicyViolationsType
    {
        public int Count { get; set; }
        public PeriodCodeType Period { get; set; }
    }

    public class MaximumUnpaidItemStrikesInfoType
    {
        public int Count { get; set; }
        public PeriodCodeType Period { get; set; }
    }

    public class MaximumItemRequirementsType
    {
        public int MaximumItemCount { get; set; }
        public int MinimumFeedbackScore { get; set; }
    }

    public class VerifiedUserRequirementsType
    {
        public int MinimumFeedbackScore { get; set; }
        public bool VerifiedUser { get; set; }
    }

    public class BuyerRequirementDetailsType
    {
        public bool LinkedPayPalAccount { get; set; }
        public MaximumBuyerPolicyViolationsType MaximumBuyerPolicyViolations { get; set; }
        public MaximumItemRequirementsType MaximumItemRequirements { get; set; }
        public MaximumUnpaidItemStrikesInfoType MaximumUnpaidItemStrikesInfo { get; set; }
        public int MinimumFeedbackScore { get; set; }
        public bool ShipToRegistrationCountry { get; set; }
        public VerifiedUserRequirementsType VerifiedUserRequirements { get; set; }
        public bool ZeroFeedbackScore { get; set; }
    }

    public class PaymentDetailsType
    {
        public int DaysToFullPayment { get; set; }
    }

    public class PictureDetailsType
    {
        [XmlElement("ExternalPictureURL")] public StringCollection ExternalPictureURL { get; set; }
        public string GalleryDuration { get; set; }
        public string GalleryErrorInfo { get; set; }
        public GalleryStatusCodeType GalleryStatus { get; set; }
        public GalleryTypeCodeType GalleryType { get; set; }
        public string GalleryURL { get; set; }
        public PhotoDisplayCodeType PhotoDisplay { get; set; }
        public PictureSourceCodeType PictureSource { get; set; }
        [XmlElement("PictureURL")] public StringCollection PictureURL { get; set; }
    }

    public enum GalleryStatusCodeType { Success, Pending, InvalidUrl, InvalidProtocol, InvalidFile, ServerDown, ImageNonExistent, ImageReadTimeOut, InvalidFileFormat, ImageProcessingError, CustomCode }

    public class BrandMPNType
    {
        public string Brand { get; set; }
        public string MPN { get; set; }
    }

    public class ProductListingDetailsType
    {
        public BrandMPNType BrandMPN { get; set; }
        [XmlElement("Copyright")] public StringCollection Copyright { get; set; }
        public string EAN { get; set; }
        public string ISBN { get; set; }
        public string ProductID { get; set; }
        public string UPC { get; set; }
        public string StockPhotoURL { get; set; }
        public bool IncludePrefilledItemInformation { get; set; }
        public bool IncludeStockPhotoURL { get; set; }
        public bool UseStockPhotoURLAsGallery { get; set; }
    }

    public class QuantityInfoType
    {
        public int MinimumRemnantSet { get; set; }
    }

    public class QuantityRestrictionPerBuyerInfoType
    {
        public int MaximumQuantity { get; set; }
    }

    public class ReturnPolicyType
    {
        public string Description { get; set; }
        public string EAN { get; set; }
        public string Refund { get; set; }
        public string RefundOption { get; set; }
        public string RestockingFeeValue { get; set; }
        public string RestockingFeeValueOption { get; set; }
        public string ReturnsAccepted { get; set; }
        public string ReturnsAcceptedOption { get; set; }
        public string ReturnsWithin { get; set; }
        public string ReturnsWithinOption { get; set; }
        public string ShippingCostPaidBy { get; set; }
        public string ShippingCostPaidByOption { get; set; }
        public string WarrantyDurationOption { get; set; }
        public string WarrantyOfferedOption { get; set; }
        public string WarrantyTypeOption { get; set; }
    }

    public class ReviseStatusType
    {
        public bool ItemRevised { get; set; }
    }

    public class SellerPaymentProfileType
    {
        public long PaymentProfileID { get; set; }
        public string PaymentProfileName { get; set; }
    }

    public class SellerReturnProfileType
    {
        public long ReturnProfileID { get; set; }
        public string ReturnProfileName { get; set; }
    }

    public class SellerShippingProfileType
    {
        public long ShippingProfileID { get; set; }
        public string ShippingProfileName { get; set; }
    }

    public class SellerProfilesType
    {
        public SellerPaymentProfileType SellerPaymentProfile { get; set; }
        public SellerReturnProfileType SellerReturnProfile { get; set; }
        public SellerShippingProfileType SellerShippingProfile { get; set; }
    }

    public class UserType
    {
        public string UserID { get; set; }
    }

    public class PromotionalSaleDetailsType
    {
        public AmountType OriginalPrice { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class SellingStatusType
    {
        public bool AdminEnded { get; set; }
        public int BidCount { get; set; }
        public AmountType BidIncrement { get; set; }
        public int BidderCount { get; set; }
        public AmountType ConvertedCurrentPrice { get; set; }
        public AmountType CurrentPrice { get; set; }
        public AmountType FinalValueFee { get; set; }
        public UserType HighBidder { get; set; }
        public int LeadCount { get; set; }
        public ListingStatusCodeType ListingStatus { get; set; }
        public AmountType MinimumToBid { get; set; }
        public PromotionalSaleDetailsType PromotionalSaleDetails { get; set; }
        public int QuantitySold { get; set; }
        public int QuantitySoldByPickupInStore { get; set; }
        public bool ReserveMet { get; set; }
        public bool SecondChanceEligible { get; set; }
        public bool SoldAsBin { get; set; }
    }

    public class CalculatedShippingRateType
    {
        public AmountType InternationalPackagingHandlingCosts { get; set; }
        public AmountType PackagingHandlingCosts { get; set; }
        public MeasurementSystemCodeType MeasurementUnit { get; set; }
        public string OriginatingPostalCode { get; set; }
        public MeasureType PackageDepth { get; set; }
        public MeasureType PackageLength { get; set; }
        public MeasureType PackageWidth { get; set; }
        public MeasureType WeightMajor { get; set; }
        public MeasureType WeightMinor { get; set; }
        public bool ShippingIrregular { get; set; }
        public ShippingPackageCodeType ShippingPackage { get; set; }
    }

    public class ShipPackageDetailsType
    {
        public MeasurementSystemCodeType MeasurementUnit { get; set; }
        public MeasureType PackageDepth { get; set; }
        public MeasureType PackageLength { get; set; }
        public MeasureType PackageWidth { get; set; }
        public MeasureType WeightMajor { get; set; }
        public MeasureType WeightMinor { get; set; }
        public bool ShippingIrregular { get; set; }
        public ShippingPackageCodeType ShippingPackage { get; set; }
    }

    public class RateTableDetailsType
    {
        public string DomesticRateTable { get; set; }
        public string InternationalRateTable { get; set; }
    }

    public class SalesTaxType
    {
        public float SalesTaxPercent { get; set; }
        public string SalesTaxState { get; set; }
        public bool ShippingIncludedInTax { get; set; }
    }

    public class ShippingServiceOptionsType
    {
        public bool ExpeditedService { get; set; }
        public bool FreeShipping { get; set; }
        public bool LocalPickup { get; set; }
        public AmountType ImportCharge { get; set; }
        public AmountType ShippingInsuranceCost { get; set; }
        public AmountType ShippingServiceAdditionalCost { get; set; }
        public AmountType ShippingServiceCost { get; set; }
        public AmountType ShippingSurcharge { get; set; }
        public string ShippingService { get; set; }
        public int ShippingServicePriority { get; set; }
        public int ShippingTimeMax { get; set; }
        public int ShippingTimeMin { get; set; }
    }

    public class ShippingServiceOptionsTypeCollection : List<ShippingServiceOptionsType> { }

    public class InternationalShippingServiceOptionsType
    {
        public AmountType ImportCharge { get; set; }
        public AmountType ShippingInsuranceCost { get; set; }
        public AmountType ShippingServiceAdditionalCost { get; set; }
        public AmountType ShippingServiceCost { get; set; }
        [XmlElement("ShipToLocation")] public StringCollection ShipToLocation { get; set; }
        public string ShippingService { get; set; }
        public int ShippingServicePriority { get; set; }
    }

    public class InternationalShippingServiceOptionsTypeCollection : List<InternationalShippingServiceOptionsType> { }

    public class ShippingDetailsType
    {
        public bool ApplyShippingDiscount { get; set; }
        public AmountType CODCost { get; set; }
        public CalculatedShippingRateType CalculatedShippingRate { get; set; }
        [XmlElement("ExcludeShipToLocation")] public StringCollection ExcludeShipToLocation { get; set; }
        public bool GlobalShipping { get; set; }
        public AmountType InsuranceFee { get; set; }
        public InsuranceOptionCodeType InsuranceOption { get; set; }
        public bool InternationalPromotionalShippingDiscount { get; set; }
        [XmlElement("InternationalShippingServiceOption")] public InternationalShippingServiceOptionsTypeCollection InternationalShippingServiceOption { get; set; }
        public string PaymentInstructions { get; set; }
        public bool PromotionalShippingDiscount { get; set; }
        public RateTableDetailsType RateTableDetails { get; set; }
        public SalesTaxType SalesTax { get; set; }
        public bool SellerExcludeShipToLocationsPreference { get; set; }
        public string ShippingDiscountProfileID { get; set; }
        [XmlElement("ShippingServiceOptions")] public ShippingServiceOptionsTypeCollection ShippingServiceOptions { get; set; }
        public ShippingTypeCodeType ShippingType { get; set; }
    }

    public class StorefrontType
    {
        public long StoreCategoryID { get; set; }
        public long StoreCategory2ID { get; set; }
        public string StoreURL { get; set; }
    }

    public class VariationSpecificPictureSetType
    {
        [XmlElement("PictureURL")] public StringCollection PictureURL { get; set; }
        public string VariationSpecificValue { get; set; }
    }

    public class VariationSpecificPictureSetTypeCollection : List<VariationSpecificPictureSetType> { }

    public class PicturesType
    {
        public string VariationSpecificName { get; set; }
        [XmlElement("VariationSpecificPictureSet")] public VariationSpecificPictureSetTypeCollection VariationSpecificPictureSet { get; set; }
    }

    public class PicturesTypeCollection : List<PicturesType> { }

    public class DiscountPriceInfoType
    {
        public AmountType MadeForOutletComparisonPrice { get; set; }
        public bool SoldOffeBay { get; set; }
        public bool SoldOneBay { get; set; }
        public AmountType OriginalRetailPrice { get; set; }
        public AmountType MinimumAdvertisedPrice { get; set; }
        public MinimumAdvertisedPriceExposureCodeType MinimumAdvertisedPriceExposure { get; set; }
    }

    public class SellingManagerProductInventoryStatusType
    {
        public int QuantitySold { get; set; }
        public int QuantityActive { get; set; }
    }

    public class VariationProductListingDetailsType
    {
        public string EAN { get; set; }
        public string ISBN { get; set; }
        public string UPC { get; set; }
        public string ProductReferenceID { get; set; }
    }

    public class VariationType
    {
        public bool Delete { get; set; }
        public DiscountPriceInfoType DiscountPriceInfo { get; set; }
        public int Quantity { get; set; }
        public string SKU { get; set; }
        public SellingManagerProductInventoryStatusType SellingManagerProductInventoryStatus { get; set; }
        public SellingStatusType SellingStatus { get; set; }
        public AmountType StartPrice { get; set; }
        public VariationProductListingDetailsType VariationProductListingDetails { get; set; }
        [XmlArrayItem("NameValueList")] public NameValueListTypeCollection VariationSpecifics { get; set; }
    }

    public class VariationTypeCollection : List<VariationType> { }

    public class VariationsType
    {
        [XmlElement("Pictures")] public PicturesTypeCollection Pictures { get; set; }
        [XmlElement("Variation")] public VariationTypeCollection Variation { get; set; }
        [XmlArrayItem("NameValueList")] public NameValueListTypeCollection VariationSpecificsSet { get; set; }
    }

    public class FeeType
    {
        public string Name { get; set; }
        public AmountType Fee { get; set; }
        public AmountType PromotionalDiscount { get; set; }
    }

    public class FeeTypeCollection : List<FeeType> { }

    public class BuyerPaymentMethodCodeTypeCollection : List<BuyerPaymentMethodCodeType> { }
    public class ListingEnhancementsCodeTypeCollection : List<ListingEnhancementsCodeType> { }
    public class SkypeContactOptionCodeTypeCollection : List<SkypeContactOptionCodeType> { }

    public class ItemType
    {
        public bool AutoPay { get; set; }
        public BestOfferDetailsType BestOfferDetails { get; set; }
        public AmountType BuyItNowPrice { get; set; }
        public BuyerRequirementDetailsType BuyerRequirementDetails { get; set; }
        public AmountType CeilingPrice { get; set; }
        public string ConditionDescription { get; set; }
        public string ConditionDisplayName { get; set; }
        public int ConditionID { get; set; }
        public CountryCodeType Country { get; set; }
        public CurrencyCodeType Currency { get; set; }
        public string Description { get; set; }
        public bool DisableBuyerRequirements { get; set; }
        public int DispatchTimeMax { get; set; }
        public AmountType FloorPrice { get; set; }
        public bool GetItFast { get; set; }
        public long HitCount { get; set; }
        public HitCounterCodeType HitCounter { get; set; }
        public bool IntegratedMerchantCreditCardEnabled { get; set; }
        public string ItemID { get; set; }
        [XmlArrayItem("NameValueList")] public NameValueListTypeCollection ItemSpecifics { get; set; }
        public ListingDetailsType ListingDetails { get; set; }
        public string ListingDuration { get; set; }
        [XmlElement("ListingEnhancement")] public ListingEnhancementsCodeTypeCollection ListingEnhancement { get; set; }
        public ListingTypeCodeType ListingType { get; set; }
        public string Location { get; set; }
        public int LotSize { get; set; }
        public string PayPalEmailAddress { get; set; }
        public PaymentDetailsType PaymentDetails { get; set; }
        [XmlElement("PaymentMethods")] public BuyerPaymentMethodCodeTypeCollection PaymentMethods { get; set; }
        public PictureDetailsType PictureDetails { get; set; }
        public string PostalCode { get; set; }
        public CategoryType PrimaryCategory { get; set; }
        public bool PrivateListing { get; set; }
        public ProductListingDetailsType ProductListingDetails { get; set; }
        public int Quantity { get; set; }
        public int QuantityAvailable { get; set; }
        public QuantityAvailableHintCodeType QuantityAvailableHint { get; set; }
        public QuantityInfoType QuantityInfo { get; set; }
        public QuantityRestrictionPerBuyerInfoType QuantityRestrictionPerBuyer { get; set; }
        public AmountType ReservePrice { get; set; }
        public ReturnPolicyType ReturnPolicy { get; set; }
        public ReviseStatusType ReviseStatus { get; set; }
        public string SKU { get; set; }
        public DateTime ScheduleTime { get; set; }
        public CategoryType SecondaryCategory { get; set; }
        public SellerProfilesType SellerProfiles { get; set; }
        public string SellerProvidedTitle { get; set; }
        public SellingStatusType SellingStatus { get; set; }
        [XmlElement("ShipToLocations")] public StringCollection ShipToLocations { get; set; }
        public ShippingDetailsType ShippingDetails { get; set; }
        public ShipPackageDetailsType ShippingPackageDetails { get; set; }
        public SiteCodeType Site { get; set; }
        [XmlElement("SkypeContactOption")] public SkypeContactOptionCodeTypeCollection SkypeContactOption { get; set; }
        public bool SkypeEnabled { get; set; }
        public string SkypeID { get; set; }
        public AmountType StartPrice { get; set; }
        public StorefrontType Storefront { get; set; }
        public string SubTitle { get; set; }
        public string TaxCategory { get; set; }
        public string TimeLeft { get; set; }
        public string Title { get; set; }
        public bool TopRatedListing { get; set; }
        public string UUID { get; set; }
        public bool UpdateReturnPolicy { get; set; }
        public bool UseRecommendedProduct { get; set; }
        public bool UseTaxTable { get; set; }
        public VariationsType Variations { get; set; }
        public long WatchCount { get; set; }
    }

    public class ItemTypeCollection : List<ItemType> { }

    public class AddItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class AddItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class AddFixedPriceItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class AddFixedPriceItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class VerifyAddItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class VerifyAddItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class VerifyAddFixedPriceItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class VerifyAddFixedPriceItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class ReviseItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class ReviseItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class ReviseFixedPriceItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class ReviseFixedPriceItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class RelistItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class RelistItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class RelistFixedPriceItemRequestType : AbstractRequestType
    {
        public ItemType Item { get; set; }
    }

    public class RelistFixedPriceItemResponseType : AbstractResponseType
    {
        public string ItemID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [XmlArrayItem("Fee")] public FeeTypeCollection Fees { get; set; }
    }

    public class EndItemRequestType : AbstractRequestType
    {
        public string ItemID { get; set; }
        public EndReasonCodeType EndingReason { get; set; }
    }

    public class EndItemResponseType : AbstractResponseType
    {
        public DateTime EndTime { get; set; }
        [XmlIgnore] public bool EndTimeSpecified { get; set; }
    }

    public class EndFixedPriceItemRequestType : AbstractRequestType
    {
        public string ItemID { get; set; }
        public EndReasonCodeType EndingReason { get; set; }
    }

    public class EndFixedPriceItemResponseType : AbstractResponseType
    {
        public DateTime EndTime { get; set; }
        [XmlIgnore] public bool EndTimeSpecified { get; set; }
    }

    public class EndItemRequestContainerType
    {
        public string MessageID { get; set; }
        public string ItemID { get; set; }
        public EndReasonCodeType EndingReason { get; set; }
    }

    public class EndItemRequestContainerTypeCollection : List<EndItemRequestContainerType> { }

    public class EndItemResponseContainerType
    {
        public string CorrelationID { get; set; }
        public DateTime EndTime { get; set; }
        [XmlIgnore] public bool EndTimeSpecified { get; set; }
        [XmlElement("Errors")] public ErrorTypeCollection Errors { get; set; }
    }

    public class EndItemResponseContainerTypeCollection : List<EndItemResponseContainerType> { }

    public class EndItemsRequestType : AbstractRequestType
    {
        [XmlElement("EndItemRequestContainer")] public EndItemRequestContainerTypeCollection EndItemRequestContainer { get; set; }
    }

    public class EndItemsResponseType : AbstractResponseType
    {
        [XmlElement("EndItemResponseContainer")] public EndItemResponseContainerTypeCollection EndItemResponseContainer { get; set; }
    }

    public class GetItemRequestType : AbstractRequestType
    {
        public string ItemID { get; set; }
        public bool IncludeItemSpecifics { get; set; }
        public bool IncludeTaxTable { get; set; }
        public bool IncludeWatchCount { get; set; }
    }

    public class GetItemResponseType : AbstractResponseType
    {
        public ItemType Item { get; set; }
    }

    public class GetSellerListRequestType : AbstractRequestType
    {
        public DateTime StartTimeFrom { get; set; }
        public DateTime StartTimeTo { get; set; }
        public PaginationType Pagination { get; set; }
    }

    public class GetSellerListResponseType : AbstractResponseType
    {
        public PaginationResultType PaginationResult { get; set; }
        [XmlArrayItem("Item")] public ItemTypeCollection ItemArray { get; set; }
    }

    public class ItemListCustomizationType
    {
        public bool Include { get; set; }
        public PaginationType Pagination { get; set; }
    }

    public class PaginatedItemArrayType
    {
        [XmlArrayItem("Item")] public ItemTypeCollection ItemArray { get; set; }
        public PaginationResultType PaginationResult { get; set; }
    }

    public class GetMyeBaySellingRequestType : AbstractRequestType
    {
        public ItemListCustomizationType ActiveList { get; set; }
    }

    public class GetMyeBaySellingResponseType : AbstractResponseType
    {
        public PaginatedItemArrayType ActiveList { get; set; }
    }

    public partial class eBayAPIInterfaceService
    {
        public AddItemResponseType AddItem(AddItemRequestType request)
        {
            return Call<AddItemResponseType>("AddItem", request);
        }

        public AddFixedPriceItemResponseType AddFixedPriceItem(AddFixedPriceItemRequestType request)
        {
            return Call<AddFixedPriceItemResponseType>("AddFixedPriceItem", request);
        }

        public VerifyAddItemResponseType VerifyAddItem(VerifyAddItemRequestType request)
        {
            return Call<VerifyAddItemResponseType>("VerifyAddItem", request);
        }

        public VerifyAddFixedPriceItemResponseType VerifyAddFixedPriceItem(VerifyAddFixedPriceItemRequestType request)
        {
            return Call<VerifyAddFixedPriceItemResponseType>("VerifyAddFixedPriceItem", request);
        }

        public ReviseItemResponseType ReviseItem(ReviseItemRequestType request)
        {
            return Call<ReviseItemResponseType>("ReviseItem", request);
        }

        public ReviseFixedPriceItemResponseType ReviseFixedPriceItem(ReviseFixedPriceItemRequestType request)
        {
            return Call<ReviseFixedPriceItemResponseType>("ReviseFixedPriceItem", request);
        }

        public RelistItemResponseType RelistItem(RelistItemRequestType request)
        {
            return Call<RelistItemResponseType>("RelistItem", request);
        }

        public RelistFixedPriceItemResponseType RelistFixedPriceItem(RelistFixedPriceItemRequestType request)
        {
            return Call<RelistFixedPriceItemResponseType>("RelistFixedPriceItem", request);
        }

        public EndItemResponseType EndItem(EndItemRequestType request)
        {
            return Call<EndItemResponseType>("EndItem", request);
        }

        public EndFixedPriceItemResponseType EndFixedPriceItem(EndFixedPriceItemRequestType request)
        {
            return Call<EndFixedPriceItemResponseType>("EndFixedPriceItem", request);
        }

        public EndItemsResponseType EndItems(EndItemsRequestType request)
        {
            return Call<EndItemsResponseType>("EndItems", request);
        }

        public GetItemResponseType GetItem(GetItemRequestType request)
        {
            return Call<GetItemResponseType>("GetItem", request);
        }

        public GetSellerListResponseType GetSellerList(GetSellerListRequestType request)
        {
            return Call<GetSellerListResponseType>("GetSellerList", request);
        }

        public GetMyeBaySellingResponseType GetMyeBaySelling(GetMyeBaySellingRequestType request)
        {
            return Call<GetMyeBaySellingResponseType>("GetMyeBaySelling", request);
        }
    }
}
