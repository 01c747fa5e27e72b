/*
 * Holds one shipping template's settings for change-notifying, self-validating use: domestic and
 * international service option arrays, excluded locations, handling costs, and package size and
 * weight. Every property setter compares the new value with the stored one and, only when they
 * differ, stores it and raises PropertyChanged through a privately held delegate. Validation runs
 * through IDataErrorInfo: the indexer checks the name and both option arrays, delegating to each
 * option's own Error text, and the Error property joins those results. Copy builds a new template
 * from a source, copying scalar settings and cloning option elements while sharing the Site object
 * and the excluded-locations array.
 */
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    /// <summary>
    /// The only constructor takes a site, so every instance starts with Site set to the value it
    /// was given.
    /// </summary>
    public class ShipPingTemplate : global::System.ComponentModel.IDataErrorInfo, global::System.ComponentModel.INotifyPropertyChanged
    {
        private int? _templateSeqID;

        private string _templateName;

        private EbaySiteDetails _site;

        private EbayShippingTypeCode _shippingType;

        /// <summary>
        /// Whenever a non-empty array is assigned through the property, its first element gets
        /// SupportFree set to true; writing this field directly skips that step.
        /// </summary>
        private EbayItemShippingServiceOptions[] _shippingServiceOptions;

        private EbayItemInternationalShippingServiceOptions[] _internationalShippingServiceOption;

        private bool _sellerExcludeShipToLocationsPreference;

        /// <summary>
        /// Compared and copied by reference; Copy hands this same array to the new template, so
        /// editing its elements shows in both.
        /// </summary>
        private string[] _excludeShipToLocation;

        private bool _globalShipping;

        /// <summary>
        /// Handling costs are double while dimensions and weights are decimal; the double setters
        /// compare exactly, so values that differ only by rounding still count as changes.
        /// </summary>
        private double _internationalPackagingHandlingCosts;

        private double _packagingHandlingCosts;

        private string _originatingPostalCode;

        private decimal _packageDepth;

        private decimal _packageLength;

        private decimal _packageWidth;

        private bool _shippingIrregular;

        private string _shippingPackage;

        private decimal _weightMajor;

        private decimal _weightMinor;

        /// <summary>
        /// Holds the event's subscribers. NonSerialized keeps them out of binary serialization, and
        /// because that attribute applies only to fields, the event below uses explicit add and
        /// remove accessors over this field instead of a field-like event.
        /// </summary>
        [global::System.NonSerialized]
        private global::System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Sets Site through its setter, but no handler can be attached yet, so no event is raised;
        /// a null site leaves the field null without entering the change branch.
        /// </summary>
        public ShipPingTemplate(EbaySiteDetails site)
        {
            this.Site = site;
        }

        public int? TemplateSeqID
        {
            get
            {
                return _templateSeqID;
            }
            set
            {
                int? a = _templateSeqID;
                int? c = value;
                // Spells out int? inequality: two values are equal only when both have or both
                // lack a value and the numbers match. Example: old null and new 0 give
                // GetValueOrDefault 0 and 0, but HasValue false and true, so the value is stored
                // and the event fires.
                if ((a.GetValueOrDefault() == c.GetValueOrDefault() & a.HasValue == c.HasValue) == false)
                {
                    _templateSeqID = value;
                    OnPropertyChanged("TemplateSeqID");
                }
            }
        }

        public string TemplateName
        {
            get
            {
                return _templateName;
            }
            set
            {
                // String != compares contents, so going from null to an empty string counts as a
                // change, while a new string instance with the same text does not.
                if (_templateName != value)
                {
                    _templateName = value;
                    OnPropertyChanged("TemplateName");
                }
            }
        }

        public EbaySiteDetails Site
        {
            get
            {
                return _site;
            }
            set
            {
                // Uses the != operator of EbaySiteDetails, which compares references unless that
                // type overloads it; in that case an equal but separate object still raises the
                // event.
                if (_site != value)
                {
                    _site = value;
                    OnPropertyChanged("Site");
                }
            }
        }

        public EbayShippingTypeCode ShippingType
        {
            get
            {
                return _shippingType;
            }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }

        public EbayItemShippingServiceOptions[] ShippingServiceOptions
        {
            get
            {
                return _shippingServiceOptions;
            }
            set
            {
                // Compares array references, not contents: editing elements of the current array
                // and assigning it back raises nothing and does not touch SupportFree again.
                if (_shippingServiceOptions != value)
                {
                    _shippingServiceOptions = value;
                    // Changes the caller's first element in place. If that element is null, this
                    // throws NullReferenceException after the field has already been stored, so no
                    // event is raised.
                    if (_shippingServiceOptions != null && _shippingServiceOptions.Length > 0)
                        _shippingServiceOptions[0].SupportFree = true;

                    OnPropertyChanged("ShippingServiceOptions");
                }
            }
        }

        public EbayItemInternationalShippingServiceOptions[] InternationalShippingServiceOption
        {
            get
            {
                return _internationalShippingServiceOption;
            }
            set
            {
                if (_internationalShippingServiceOption != value)
                {
                    // Unlike the domestic options, no element is adjusted here.
                    _internationalShippingServiceOption = value;
                    OnPropertyChanged("InternationalShippingServiceOption");
                }
            }
        }

        public bool SellerExcludeShipToLocationsPreference
        {
            get
            {
                return _sellerExcludeShipToLocationsPreference;
            }
            set
            {
                if (_sellerExcludeShipToLocationsPreference != value)
                {
                    _sellerExcludeShipToLocationsPreference = value;
                    OnPropertyChanged("SellerExcludeShipToLocationsPreference");
                }
            }
        }

        public string[] ExcludeShipToLocation
        {
            get
            {
                return _excludeShipToLocation;
            }
            set
            {
                if (_excludeShipToLocation != value)
                {
                    _excludeShipToLocation = value;
                    OnPropertyChanged("ExcludeShipToLocation");
                }
            }
        }

        public bool GlobalShipping
        {
            get
            {
                return _globalShipping;
            }
            set
            {
                if (_globalShipping != value)
                {
                    _globalShipping = value;
                    OnPropertyChanged("GlobalShipping");
                }
            }
        }

        public double InternationalPackagingHandlingCosts
        {
            get
            {
                return _internationalPackagingHandlingCosts;
            }
            set
            {
                // A double NaN never equals itself, so assigning NaN raises the event every time,
                // even when the field already holds NaN.
                if (_internationalPackagingHandlingCosts != value)
                {
                    _internationalPackagingHandlingCosts = value;
                    OnPropertyChanged("InternationalPackagingHandlingCosts");
                }
            }
        }

        public double PackagingHandlingCosts
        {
            get
            {
                return _packagingHandlingCosts;
            }
            set
            {
                if (_packagingHandlingCosts != value)
                {
                    _packagingHandlingCosts = value;
                    OnPropertyChanged("PackagingHandlingCosts");
                }
            }
        }

        public string OriginatingPostalCode
        {
            get
            {
                return _originatingPostalCode;
            }
            set
            {
                if (_originatingPostalCode != value)
                {
                    _originatingPostalCode = value;
                    OnPropertyChanged("OriginatingPostalCode");
                }
            }
        }

        public decimal PackageDepth
        {
            get
            {
                return _packageDepth;
            }
            set
            {
                // decimal equality ignores trailing zeros: with 1.0m stored, assigning 1.00m
                // compares equal, so nothing is stored and the field keeps 1.0m with its original
                // scale.
                if (_packageDepth != value)
                {
                    _packageDepth = value;
                    OnPropertyChanged("PackageDepth");
                }
            }
        }

        public decimal PackageLength
        {
            get
            {
                return _packageLength;
            }
            set
            {
                if (_packageLength != value)
                {
                    _packageLength = value;
                    OnPropertyChanged("PackageLength");
                }
            }
        }

        public decimal PackageWidth
        {
            get
            {
                return _packageWidth;
            }
            set
            {
                if (_packageWidth != value)
                {
                    _packageWidth = value;
                    OnPropertyChanged("PackageWidth");
                }
            }
        }

        public bool ShippingIrregular
        {
            get
            {
                return _shippingIrregular;
            }
            set
            {
                if (_shippingIrregular != value)
                {
                    _shippingIrregular = value;
                    OnPropertyChanged("ShippingIrregular");
                }
            }
        }

        public string ShippingPackage
        {
            get
            {
                return _shippingPackage;
            }
            set
            {
                if (_shippingPackage != value)
                {
                    _shippingPackage = value;
                    OnPropertyChanged("ShippingPackage");
                }
            }
        }

        public decimal WeightMajor
        {
            get
            {
                return _weightMajor;
            }
            set
            {
                if (_weightMajor != value)
                {
                    _weightMajor = value;
                    OnPropertyChanged("WeightMajor");
                }
            }
        }

        public decimal WeightMinor
        {
            get
            {
                return _weightMinor;
            }
            set
            {
                if (_weightMinor != value)
                {
                    _weightMinor = value;
                    OnPropertyChanged("WeightMinor");
                }
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // The accessors forward to the NonSerialized field, so subscriptions live only on this
            // instance.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached; it is protected so derived classes can
            // raise the event for their own property names.
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public string Error
        {
            get
            {
                // Evaluates the indexer for the three validated names in this fixed order.
                // Example: a blank TemplateName and null ShippingServiceOptions each yield
                // Lang.LocalShippingServiceNotNull, joined by a newline, while the passing
                // international check yields an empty string that the filter drops.
                var errors = new[] { this["TemplateName"], this["ShippingServiceOptions"], this["InternationalShippingServiceOption"] };
                // Returns an empty string when every check passes.
                return string.Join(System.Environment.NewLine, errors.Where(e => string.IsNullOrWhiteSpace(e) == false));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Handled before the switch. A valid name falls into the switch's default branch
                // and ends with an empty string; blank means null, empty or whitespace only.
                if (columnName == "TemplateName")
                {
                    if (string.IsNullOrWhiteSpace(TemplateName))
                        return Lang.LocalShippingServiceNotNull;
                }

                switch (columnName)
                {
                    case "ShippingServiceOptions":
                        {
                            // Domestic options are required: null or zero length returns the same
                            // message used for a blank name.
                            if (ShippingServiceOptions == null || ShippingServiceOptions.Count() <= 0)
                                return Lang.LocalShippingServiceNotNull;

                            var errors = new List<string>();
                            // Collects each option's own Error text, reading it twice per element,
                            // and joins the non-blank ones with newlines. A null element throws
                            // NullReferenceException, and options that all pass give an empty
                            // string.
                            foreach (var it in ShippingServiceOptions)
                            {
                                if (!string.IsNullOrWhiteSpace(it.Error))
                                    errors.Add(it.Error);
                            }
                            return string.Join(System.Environment.NewLine, errors);
                        }
                    case "InternationalShippingServiceOption":
                        // International options are optional: null or empty breaks out of the
                        // switch and returns an empty string, and only the elements present are
                        // checked.
                        if (InternationalShippingServiceOption != null && InternationalShippingServiceOption.Count() > 0)
                        {
                            var errors = new List<string>();
                            foreach (var it in InternationalShippingServiceOption)
                            {
                                if (!string.IsNullOrWhiteSpace(it.Error))
                                    errors.Add(it.Error);
                            }
                            return string.Join(System.Environment.NewLine, errors);
                        }
                        break;
                    default:
                        break;
                }

                // Any other column name, including the remaining properties, reports no error.
                return string.Empty;
            }
        }

        public static ShipPingTemplate Copy(ShipPingTemplate source)
        {
            // Starts from the source's Site, sharing that object, and a null source throws here.
            // The setters below raise events, but the new target has no subscribers yet.
            var target = new ShipPingTemplate(source.Site);
            target.TemplateSeqID = source.TemplateSeqID;
            target.TemplateName = source.TemplateName;
            // Scalars are assigned directly, and this array is shared by reference rather than
            // copied.
            target.ExcludeShipToLocation = source.ExcludeShipToLocation;
            target.GlobalShipping = source.GlobalShipping;
            target.InternationalPackagingHandlingCosts = source.InternationalPackagingHandlingCosts;
            target.OriginatingPostalCode = source.OriginatingPostalCode;
            target.PackageDepth = source.PackageDepth;
            target.PackageLength = source.PackageLength;
            target.PackageWidth = source.PackageWidth;
            target.PackagingHandlingCosts = source.PackagingHandlingCosts;
            target.SellerExcludeShipToLocationsPreference = source.SellerExcludeShipToLocationsPreference;
            target.ShippingIrregular = source.ShippingIrregular;
            target.ShippingPackage = source.ShippingPackage;
            target.ShippingType = source.ShippingType;
            target.WeightMajor = source.WeightMajor;
            target.WeightMinor = source.WeightMinor;
            // Option arrays are rebuilt with new element objects whose properties are copied one
            // by one. A null or empty source array leaves the target's field null, so an empty
            // array becomes null in the copy.
            if (source.InternationalShippingServiceOption != null && source.InternationalShippingServiceOption.Length > 0)
            {
                var list = new List<EbayItemInternationalShippingServiceOptions>();
                foreach (var si in source.InternationalShippingServiceOption)
                {
                    var t = new EbayItemInternationalShippingServiceOptions();
                    t.GlobalShipping = si.GlobalShipping;
                    t.ImportCharge = si.ImportCharge;
                    t.SeqID = si.SeqID;
                    t.ShippingInsuranceCost = si.ShippingInsuranceCost;
                    t.ShippingService = si.ShippingService;
                    t.ShippingServiceAdditionalCost = si.ShippingServiceAdditionalCost;
                    t.ShippingServiceCost = si.ShippingServiceCost;
                    t.ShippingServicePriority = si.ShippingServicePriority;
                    t.ShipToLocation = si.ShipToLocation;
                    t.TemplateSeqID = si.TemplateSeqID;
                    list.Add(t);
                }
                target.InternationalShippingServiceOption = list.ToArray();
            }
            if (source.ShippingServiceOptions != null && source.ShippingServiceOptions.Length > 0)
            {
                var list = new List<EbayItemShippingServiceOptions>();
                foreach (var si in source.ShippingServiceOptions)
                {
                    EbayItemShippingServiceOptions t = new EbayItemShippingServiceOptions();
                    t.ExpeditedService = si.ExpeditedService;
                    t.FreeShipping = si.FreeShipping;
                    t.ImportCharge = si.ImportCharge;
                    t.LocalPickup = si.LocalPickup;
                    t.SeqID = si.SeqID;
                    t.ShippingInsuranceCost = si.ShippingInsuranceCost;
                    t.ShippingService = si.ShippingService;
                    t.ShippingServiceAdditionalCost = si.ShippingServiceAdditionalCost;
                    t.ShippingServiceCost = si.ShippingServiceCost;
                    t.ShippingServicePriority = si.ShippingServicePriority;
                    t.ShippingSurcharge = si.ShippingSurcharge;
                    t.ShippingTimeMax = si.ShippingTimeMax;
                    t.ShippingTimeMin = si.ShippingTimeMin;
                    t.SupportFree = si.SupportFree;
                    t.TemplateSeqID = si.TemplateSeqID;
                    list.Add(t);
                }

                // Goes through the setter, which sets SupportFree to true on the first new
                // element; a source whose first option has SupportFree false produces a copy where
                // it is true.
                target.ShippingServiceOptions = list.ToArray();

            }
            return target;
        }
    }
}

#pragma warning restore 1591
