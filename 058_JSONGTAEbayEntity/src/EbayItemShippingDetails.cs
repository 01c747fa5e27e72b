/*
 * Holds the full shipping setup of a listing: domestic and international service options, package
 * size and weight, handling costs, insurance, tax and discount settings. Every notifying setter
 * raises PropertyChanged only when the value differs, and two setters also rewrite what they
 * store. ShippingServiceOptions marks its first entry SupportFree, and ShippingPackage collapses
 * everything except "None" and the empty string to "Letter". Validation through IDataErrorInfo
 * checks only that at least one domestic service option exists. Copy turns a ShipPingTemplate into
 * a new instance by assigning through those same setters, so both rewrites apply to copied data
 * too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayItemShippingDetails : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// The subscriber list sits in a field marked NonSerialized, so formatters honouring that
        /// attribute write only data, and after such a round trip the event stays null until
        /// handlers are added again.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when nobody has subscribed, because the delegate field is then
            // null.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /** <summary>
        ebay是否使用的模板
        </summary>*/
        private int? _templateID;
        /** <summary>
        在ebay中使用的模板编号
        </summary>*/
        public int? TemplateID
        {
            get { return _templateID; }
            set
            {
                // The int? comparison is lifted, so null and 0 are different. Moving from no
                // template to template 0 raises "TemplateID", while null to null raises nothing.
                if (_templateID != value)
                {
                    _templateID = value;
                    OnPropertyChanged("TemplateID");
                }
            }
        }
        /// <summary>
        /// SeqID is a plain auto-property: it raises no PropertyChanged, and Copy does not set it,
        /// so a copied object keeps 0.
        /// </summary>
        public int SeqID { get; set; }
        private string _shippingName;
        public string ShippingName
        {
            get { return _shippingName; }
            set
            {
                if (_shippingName != value)
                {
                    _shippingName = value;
                    OnPropertyChanged("ShippingName");
                }
            }
        }
        private bool _applyShippingDiscount;
        public bool ApplyShippingDiscount
        {
            get { return _applyShippingDiscount; }
            set
            {
                if (_applyShippingDiscount != value)
                {
                    _applyShippingDiscount = value;
                    OnPropertyChanged("ApplyShippingDiscount");
                }
            }
        }
        private Double _cODCost;
        public Double CODCost
        {
            get { return _cODCost; }
            set
            {
                // In double comparison NaN never equals itself. Assigning double.NaN while NaN is
                // stored therefore enters the branch and raises "CODCost" every time, and the
                // other double setters behave the same way.
                if (_cODCost != value)
                {
                    _cODCost = value;
                    OnPropertyChanged("CODCost");
                }
            }
        }
        private string[] _excludeShipToLocation;
        public string[] ExcludeShipToLocation
        {
            get { return _excludeShipToLocation; }
            set
            {
                // Compared by reference: a different array raises "ExcludeShipToLocation", but
                // editing entries of the current array raises nothing.
                if (_excludeShipToLocation != value)
                {
                    _excludeShipToLocation = value;
                    OnPropertyChanged("ExcludeShipToLocation");
                }
            }
        }
        private bool _globalShipping;
        public bool GlobalShipping
        {
            get { return _globalShipping; }
            set
            {
                if (_globalShipping != value)
                {
                    _globalShipping = value;
                    OnPropertyChanged("GlobalShipping");
                }
            }
        }
        private int _internationalShippingTemplate;
        public int InternationalShippingTemplate
        {
            get { return _internationalShippingTemplate; }
            set
            {
                if (_internationalShippingTemplate != value)
                {
                    _internationalShippingTemplate = value;
                    OnPropertyChanged("InternationalShippingTemplate");
                }
            }
        }
        private EbayItemInternationalShippingServiceOptions[] _internationalShippingServiceOption;
        public EbayItemInternationalShippingServiceOptions[] InternationalShippingServiceOption
        {
            get { return _internationalShippingServiceOption; }
            set
            {
                // Compared by reference like the other arrays; unlike ShippingServiceOptions, this
                // setter leaves every element as given.
                if (_internationalShippingServiceOption != value)
                {
                    _internationalShippingServiceOption = value;
                    OnPropertyChanged("InternationalShippingServiceOption");
                }
            }
        }
        private bool _sellerExcludeShipToLocationsPreference;
        public bool SellerExcludeShipToLocationsPreference
        {
            get { return _sellerExcludeShipToLocationsPreference; }
            set
            {
                if (_sellerExcludeShipToLocationsPreference != value)
                {
                    _sellerExcludeShipToLocationsPreference = value;
                    OnPropertyChanged("SellerExcludeShipToLocationsPreference");
                }
            }
        }
        private EbayItemShippingServiceOptions[] _shippingServiceOptions;
        public EbayItemShippingServiceOptions[] ShippingServiceOptions
        {
            get { return _shippingServiceOptions; }
            set
            {
                if (_shippingServiceOptions != value)
                {
                    _shippingServiceOptions = value;
                    // A new non-empty array has its first element's SupportFree forced to true
                    // before listeners are told, so they already see the flag. The array is the
                    // caller's own, so the caller sees the change as well. Example: assigning {a,
                    // b} with both flags false leaves a true and b false. Null or {} changes only
                    // the field, and reassigning the same instance skips this step.
                    if (_shippingServiceOptions != null && _shippingServiceOptions.Length > 0)
                    {
                        _shippingServiceOptions[0].SupportFree = true;
                    }
                    OnPropertyChanged("ShippingServiceOptions");
                }
            }
        }
        private EbayShippingTypeCode _shippingType;
        public EbayShippingTypeCode ShippingType
        {
            get { return _shippingType; }
            set
            {
                // Enum values compare by their underlying number, so assigning the current member
                // again raises nothing.
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }
        private Double _insuranceFee;
        public Double InsuranceFee
        {
            get { return _insuranceFee; }
            set
            {
                if (_insuranceFee != value)
                {
                    _insuranceFee = value;
                    OnPropertyChanged("InsuranceFee");
                }
            }
        }
        private InsuranceOptionCodeType _insuranceOption;
        public InsuranceOptionCodeType InsuranceOption
        {
            get { return _insuranceOption; }
            set
            {
                if (_insuranceOption != value)
                {
                    _insuranceOption = value;
                    OnPropertyChanged("InsuranceOption");
                }
            }
        }
        private bool _internationalPromotionalShippingDiscount;
        public bool InternationalPromotionalShippingDiscount
        {
            get { return _internationalPromotionalShippingDiscount; }
            set
            {
                if (_internationalPromotionalShippingDiscount != value)
                {
                    _internationalPromotionalShippingDiscount = value;
                    OnPropertyChanged("InternationalPromotionalShippingDiscount");
                }
            }
        }
        private Double _internationalPackagingHandlingCosts;
        public Double InternationalPackagingHandlingCosts
        {
            get { return _internationalPackagingHandlingCosts; }
            set
            {
                if (_internationalPackagingHandlingCosts != value)
                {
                    _internationalPackagingHandlingCosts = value;
                    OnPropertyChanged("InternationalPackagingHandlingCosts");
                }
            }
        }
        private EbayMeasurementSystemCode _measurementUnit;
        /// <summary>
        /// Copy never assigns this, so a copied object keeps the enum's default member regardless
        /// of the template.
        /// </summary>
        public EbayMeasurementSystemCode MeasurementUnit
        {
            get { return _measurementUnit; }
            set
            {
                if (_measurementUnit != value)
                {
                    _measurementUnit = value;
                    OnPropertyChanged("MeasurementUnit");
                }
            }
        }
        private string _originatingPostalCode;
        public string OriginatingPostalCode
        {
            get { return _originatingPostalCode; }
            set
            {
                if (_originatingPostalCode != value)
                {
                    _originatingPostalCode = value;
                    OnPropertyChanged("OriginatingPostalCode");
                }
            }
        }
        private decimal _packageDepth;
        public decimal PackageDepth
        {
            get { return _packageDepth; }
            set
            {
                // Decimal equality ignores scale: 3.0m after 3m is no change, and the stored value
                // keeps its old scale. The same applies to the other decimal sizes and weights
                // here.
                if (_packageDepth != value)
                {
                    _packageDepth = value;
                    OnPropertyChanged("PackageDepth");
                }
            }
        }
        private decimal _packageLength;
        public decimal PackageLength
        {
            get { return _packageLength; }
            set
            {
                if (_packageLength != value)
                {
                    _packageLength = value;
                    OnPropertyChanged("PackageLength");
                }
            }
        }
        private decimal _packageWidth;
        public decimal PackageWidth
        {
            get { return _packageWidth; }
            set
            {
                if (_packageWidth != value)
                {
                    _packageWidth = value;
                    OnPropertyChanged("PackageWidth");
                }
            }
        }
        private Double _packagingHandlingCosts;
        public Double PackagingHandlingCosts
        {
            get { return _packagingHandlingCosts; }
            set
            {
                if (_packagingHandlingCosts != value)
                {
                    _packagingHandlingCosts = value;
                    OnPropertyChanged("PackagingHandlingCosts");
                }
            }
        }
        private bool _shippingIrregular;
        public bool ShippingIrregular
        {
            get { return _shippingIrregular; }
            set
            {
                if (_shippingIrregular != value)
                {
                    _shippingIrregular = value;
                    OnPropertyChanged("ShippingIrregular");
                }
            }
        }
        private string _shippingPackage;
        public string ShippingPackage
        {
            get { return _shippingPackage; }
            set
            {
                if (_shippingPackage != value)
                {
                    _shippingPackage = value;

                    // Any value except "None" and the empty string is replaced by "Letter", using
                    // an ordinal, case-sensitive test. "Box" and "none" both become "Letter". Once
                    // something else is stored, null also becomes "Letter", because null differs
                    // from both strings.
                    if (_shippingPackage != "None" && _shippingPackage != "")
                    {
                        _shippingPackage = "Letter";
                    }
                    // The change check runs on the raw input. With "Letter" stored, assigning
                    // "Box" still reaches this line and raises "ShippingPackage", even though the
                    // stored value stays "Letter".
                    OnPropertyChanged("ShippingPackage");
                }
            }
        }
        private Decimal _weightMajor;
        public Decimal WeightMajor
        {
            get { return _weightMajor; }
            set
            {
                if (_weightMajor != value)
                {
                    _weightMajor = value;
                    OnPropertyChanged("WeightMajor");
                }
            }
        }
        private Decimal _weightMinor;
        public Decimal WeightMinor
        {
            get { return _weightMinor; }
            set
            {
                if (_weightMinor != value)
                {
                    _weightMinor = value;
                    OnPropertyChanged("WeightMinor");
                }
            }
        }
        private string _paymentInstructions;
        public string PaymentInstructions
        {
            get { return _paymentInstructions; }
            set
            {
                if (_paymentInstructions != value)
                {
                    _paymentInstructions = value;
                    OnPropertyChanged("PaymentInstructions");
                }
            }
        }
        private bool _promotionalShippingDiscount;
        public bool PromotionalShippingDiscount
        {
            get { return _promotionalShippingDiscount; }
            set
            {
                if (_promotionalShippingDiscount != value)
                {
                    _promotionalShippingDiscount = value;
                    OnPropertyChanged("PromotionalShippingDiscount");
                }
            }
        }
        private string _domesticRateTable;
        public string DomesticRateTable
        {
            get { return _domesticRateTable; }
            set
            {
                if (_domesticRateTable != value)
                {
                    _domesticRateTable = value;
                    OnPropertyChanged("DomesticRateTable");
                }
            }
        }
        private string _internationalRateTable;
        public string InternationalRateTable
        {
            get { return _internationalRateTable; }
            set
            {
                if (_internationalRateTable != value)
                {
                    _internationalRateTable = value;
                    OnPropertyChanged("InternationalRateTable");
                }
            }
        }
        private double _salesTaxPercent;
        public double SalesTaxPercent
        {
            get { return _salesTaxPercent; }
            set
            {
                if (_salesTaxPercent != value)
                {
                    _salesTaxPercent = value;
                    OnPropertyChanged("SalesTaxPercent");
                }
            }
        }
        private string _salesTaxState;
        public string SalesTaxState
        {
            get { return _salesTaxState; }
            set
            {
                if (_salesTaxState != value)
                {
                    _salesTaxState = value;
                    OnPropertyChanged("SalesTaxState");
                }
            }
        }
        private bool _shippingIncludedInTax;
        public bool ShippingIncludedInTax
        {
            get { return _shippingIncludedInTax; }
            set
            {
                if (_shippingIncludedInTax != value)
                {
                    _shippingIncludedInTax = value;
                    OnPropertyChanged("ShippingIncludedInTax");
                }
            }
        }
        private string _ShippingDiscountProfileID;
        public string ShippingDiscountProfileID
        {
            get { return _ShippingDiscountProfileID; }
            set
            {
                if (_ShippingDiscountProfileID != value)
                {
                    _ShippingDiscountProfileID = value;
                    OnPropertyChanged("ShippingDiscountProfileID");
                }
            }
        }

        public string Error
        {
            get
            {
                // Only the domestic service list takes part in the object-level error; no other
                // property is ever checked.
                var errors = new string[] { this["ShippingServiceOptions"] };
                // Blank messages are dropped, so an object with at least one domestic option
                // reports an empty string.
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                { 
                    case "ShippingServiceOptions":
                        // Null and a zero-length array get the same message; the contents of the
                        // options are not inspected.
                        if (this.ShippingServiceOptions == null || this.ShippingServiceOptions.Length <= 0)
                        {
                            return Lang.LocalShippingServiceNotNull;
                        }
                        break;
                }                
                // Any other column name, including every other property, is treated as valid.
                return string.Empty;
            }
        }

        /** <summary>
        把本地的运输信息转换（拷贝）到当前对象中
        </summary>*/
        public static EbayItemShippingDetails Copy(ShipPingTemplate source)
        {
            // Requires a non-null source. Properties the template does not supply here keep their
            // default values: TemplateID, SeqID, ShippingName, CODCost, MeasurementUnit, and the
            // insurance, tax, rate-table and discount settings.
            EbayItemShippingDetails result = new EbayItemShippingDetails();
            result.ExcludeShipToLocation = source.ExcludeShipToLocation;
            result.GlobalShipping = source.GlobalShipping;
            result.InternationalPackagingHandlingCosts = source.InternationalPackagingHandlingCosts;
            result.OriginatingPostalCode = source.OriginatingPostalCode;
            result.PackageDepth = source.PackageDepth;
            result.PackageLength = source.PackageLength;
            result.PackageWidth = source.PackageWidth;
            result.PackagingHandlingCosts = source.PackagingHandlingCosts;
            result.SellerExcludeShipToLocationsPreference = source.SellerExcludeShipToLocationsPreference;
            result.ShippingIrregular = source.ShippingIrregular;
            // Goes through the normalising setter, so a template holding "Box" produces a result
            // holding "Letter", while "None" and "" pass through unchanged.
            result.ShippingPackage = source.ShippingPackage;
            result.ShippingType = source.ShippingType;
            result.WeightMajor = source.WeightMajor;
            result.WeightMinor = source.WeightMinor;
            // Each international option is rebuilt as a new object, field by field and in source
            // order. A null or empty source list leaves the result's array null rather than empty,
            // and each source element must be non-null because its fields are read directly.
            if (source.InternationalShippingServiceOption != null && source.InternationalShippingServiceOption.Length > 0)
            {
                List<EbayItemInternationalShippingServiceOptions> services = new List<EbayItemInternationalShippingServiceOptions>();
                foreach (var service in source.InternationalShippingServiceOption)
                {
                    // Only the fields listed below are carried over; any other field on the new
                    // option keeps its default.
                    EbayItemInternationalShippingServiceOptions item = new EbayItemInternationalShippingServiceOptions ();
                    item.GlobalShipping = service.GlobalShipping;
                    item.ImportCharge = service.ImportCharge;
                    item.SeqID = service.SeqID;
                    item.ShippingInsuranceCost = service.ShippingInsuranceCost;
                    item.ShippingService = service.ShippingService;
                    item.ShippingServiceAdditionalCost = service.ShippingServiceAdditionalCost;
                    item.ShippingServiceCost = service.ShippingServiceCost;
                    item.ShippingServicePriority = service.ShippingServicePriority;
                    item.ShipToLocation = service.ShipToLocation;
                    item.TemplateSeqID = service.TemplateSeqID;
                    services.Add(item);
                }
                result.InternationalShippingServiceOption = services.ToArray();
            }
            // Domestic options are rebuilt the same way and under the same rules: source order is
            // kept, a null or empty list leaves null, and elements must be non-null.
            if (source.ShippingServiceOptions != null && source.ShippingServiceOptions.Length > 0)
            {
                List<EbayItemShippingServiceOptions> services = new List<EbayItemShippingServiceOptions>();
                foreach (var service in source.ShippingServiceOptions)
                {
                    EbayItemShippingServiceOptions item = new EbayItemShippingServiceOptions();
                    item.ExpeditedService = service.ExpeditedService;
                    item.FreeShipping = service.FreeShipping;
                    item.ImportCharge = service.ImportCharge;
                    item.LocalPickup = service.LocalPickup;
                    item.SeqID = service.SeqID;
                    item.ShippingInsuranceCost = service.ShippingInsuranceCost;
                    item.ShippingService = service.ShippingService;
                    item.ShippingServiceAdditionalCost = service.ShippingServiceAdditionalCost;
                    item.ShippingServiceCost = service.ShippingServiceCost;
                    item.ShippingServicePriority = service.ShippingServicePriority;
                    item.ShippingSurcharge = service.ShippingSurcharge;
                    item.ShippingTimeMax = service.ShippingTimeMax;
                    item.ShippingTimeMin = service.ShippingTimeMin;
                    // SupportFree is copied here, but the array assignment below forces the first
                    // element's flag to true anyway, so only the later entries keep the template's
                    // value.
                    item.SupportFree = service.SupportFree;
                    item.TemplateSeqID = service.TemplateSeqID;
                    services.Add(item);
                }
                // Assigned through the setter: with services {a, b} from the template, the
                // result's first option ends up with SupportFree true whatever a's flag was.
                result.ShippingServiceOptions = services.ToArray();
            }
            // The result has no subscribers yet, so every notification raised while filling it
            // reached nobody.
            return result;
        }
    }
}
