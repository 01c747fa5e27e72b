/*
 * Holds a set of detail arrays (shipping, tax, listing feature, dispatch time, currency, buyer
 * requirement, site and country data) plus one text value, and reports each change to listeners
 * through INotifyPropertyChanged. Every setter compares the incoming value with the stored one. It
 * stores the value only when they differ, then calls OnPropertyChanged with the property's name so
 * bound views can refresh. The dispatch-time setter also sorts its array before storing it. The
 * event accessors and OnPropertyChanged share one private delegate field that holds all subscribed
 * handlers.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace JSON.GTA.Ebay.Entity
{
    [System.SerializableAttribute()]
    public class EbayGeteBayDetails : INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so that serializing the object through SerializableAttribute does
        /// not write out the subscribed handlers or the objects behind them. After such
        /// deserialization the field is null, and listeners must subscribe again.
        /// </summary>
        [System.NonSerializedAttribute]
        private PropertyChangedEventHandler _propertyChanged;

        #region properties

        /// <summary>
        /// The explicit add and remove accessors send every subscription into the NonSerialized
        /// field above, so the attribute covers the handlers that the event collects.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. Otherwise it passes this object as the
        /// sender along with the given name, which must match the property name exactly for binding
        /// code to react.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private EbayShippingLocationDetails[] _shippingLocationDetails;

        private EbayShippingServiceDetails[] _shippingServiceDetails;

        private EbayExcludeShippingLocationDetails[] _excludeShippingLocationDetails;

        private EbayReturnPolicyDetailsType _returnPolicyDetails;

        private EbayShippingCarrierDetailsType[] _shippingCarrierDetails;

        private EbayShippingCategoryDetailsType[] _shippingCategoryDetails;

        private EbayShippingPackageDetailsType[] _shippingPackageDetails;

        private EbayTaxJurisdictionType[] _taxJurisdiction;

        private EbayListingFeatureDetailsType[] _listingFeatureDetails;

        private EbayDispatchTimeMaxDetailsType[] _dispatchTimeMaxDetails;

        private EbayCurrencyDetailsType[] _currencyDetails;

        private EbaySiteBuyerRequirementDetailsType[] _buyerRequirementDetails;

        private EbaySiteDetails[] _ebaySiteCountry;

        private EbayCountryDetails[] _countryDetails;

        private string _productIdentifierUnavailableText;



        /// <summary>
        /// For the array properties, != compares references, not contents. Assigning a new array
        /// with the same elements still raises the event, and assigning the same instance again
        /// does not. Changing elements inside the stored array raises nothing.
        /// </summary>
        public EbayShippingLocationDetails[] ShippingLocationDetails
        {
            get
            {
                // The getter returns the stored array itself, so a caller that edits its elements
                // changes this object's state without any notification.
                return this._shippingLocationDetails;
            }
            set
            {
                if (_shippingLocationDetails != value)
                {
                    _shippingLocationDetails = value;
                    OnPropertyChanged("ShippingLocationDetails");
                }
            }
        }

        public EbayShippingServiceDetails[] ShippingServiceDetails
        {
            get
            {
                return this._shippingServiceDetails;
            }
            set
            {
                if (_shippingServiceDetails != value)
                {
                    _shippingServiceDetails = value;
                    OnPropertyChanged("ShippingServiceDetails");
                }
            }
        }

        public EbayExcludeShippingLocationDetails[] ExcludeShippingLocationDetails
        {
            get
            {
                return this._excludeShippingLocationDetails;
            }
            set
            {
                if (_excludeShippingLocationDetails != value)
                {
                    _excludeShippingLocationDetails = value;
                    OnPropertyChanged("ExcludeShippingLocationDetails");
                }
            }
        }

        public EbayReturnPolicyDetailsType ReturnPolicyDetails
        {
            get
            {
                return this._returnPolicyDetails;
            }
            set
            {
                // ReferenceEquals forces an identity check. Even if the return policy type defines
                // its own equality or == operator, only assigning a different instance or null
                // raises the event.
                if (!ReferenceEquals(_returnPolicyDetails, value))
                {
                    _returnPolicyDetails = value;
                    OnPropertyChanged("ReturnPolicyDetails");
                }
            }
        }

        public EbayShippingCarrierDetailsType[] ShippingCarrierDetails
        {
            get
            {
                return this._shippingCarrierDetails;
            }
            set
            {
                if (_shippingCarrierDetails != value)
                {
                    _shippingCarrierDetails = value;
                    OnPropertyChanged("ShippingCarrierDetails");
                }
            }
        }

        public EbayShippingCategoryDetailsType[] ShippingCategoryDetails
        {
            get
            {
                return this._shippingCategoryDetails;
            }
            set
            {
                if (_shippingCategoryDetails != value)
                {
                    _shippingCategoryDetails = value;
                    OnPropertyChanged("ShippingCategoryDetails");
                }
            }
        }

        public EbayShippingPackageDetailsType[] ShippingPackageDetails
        {
            get
            {
                return this._shippingPackageDetails;
            }
            set
            {
                if (_shippingPackageDetails != value)
                {
                    _shippingPackageDetails = value;
                    OnPropertyChanged("ShippingPackageDetails");
                }
            }
        }

        public EbayTaxJurisdictionType[] TaxJurisdiction
        {
            get
            {
                return this._taxJurisdiction;
            }
            set
            {
                if (_taxJurisdiction != value)
                {
                    _taxJurisdiction = value;
                    OnPropertyChanged("TaxJurisdiction");
                }
            }
        }

        public EbayListingFeatureDetailsType[] ListingFeatureDetails
        {
            get
            {
                return this._listingFeatureDetails;
            }
            set
            {
                if (_listingFeatureDetails != value)
                {
                    _listingFeatureDetails = value;
                    OnPropertyChanged("ListingFeatureDetails");
                }
            }
        }

        public EbayDispatchTimeMaxDetailsType[] DispatchTimeMaxDetails
        {
            get
            {
                return this._dispatchTimeMaxDetails;
            }
            set
            {
                // A non-null value is stored as a fresh sorted copy, so passing the same caller
                // array again still raises the event. The update is skipped only when the caller
                // passes back the exact array the getter returned, or null while the field is
                // already null.
                if (_dispatchTimeMaxDetails != value)
                {
                    // Sorts ascending by DispatchTimeMax into a new array and leaves the caller's
                    // array untouched; for example, values 3, 1, 2 are stored as 1, 2, 3. OrderBy
                    // is stable, so entries with equal values keep their input order. An empty
                    // array stays empty, and null skips sorting and is stored as null.
                    if (value != null)
                        value = value.OrderBy(val => val.DispatchTimeMax).ToArray();
                    _dispatchTimeMaxDetails = value;
                    OnPropertyChanged("DispatchTimeMaxDetails");
                }
            }
        }

        public EbayCurrencyDetailsType[] CurrencyDetails
        {
            get
            {
                return this._currencyDetails;
            }
            set
            {
                if (_currencyDetails != value)
                {
                    _currencyDetails = value;
                    OnPropertyChanged("CurrencyDetails");
                }
            }
        }

        public EbaySiteBuyerRequirementDetailsType[] BuyerRequirementDetails
        {
            get
            {
                return this._buyerRequirementDetails;
            }
            set
            {
                if (_buyerRequirementDetails != value)
                {
                    _buyerRequirementDetails = value;
                    OnPropertyChanged("BuyerRequirementDetails");
                }
            }
        }

        public EbaySiteDetails[] EbaySiteCountry
        {
            get
            {
                return this._ebaySiteCountry;
            }
            set
            {
                if (_ebaySiteCountry != value)
                {
                    _ebaySiteCountry = value;
                    OnPropertyChanged("EbaySiteCountry");
                }
            }
        }

        public EbayCountryDetails[] CountryDetails
        {
            get
            {
                return this._countryDetails;
            }
            set
            {
                if (_countryDetails != value)
                {
                    _countryDetails = value;
                    OnPropertyChanged("CountryDetails");
                }
            }
        }

        public string ProductIdentifierUnavailableText
        {
            get
            {
                return this._productIdentifierUnavailableText;
            }
            set
            {
                // For strings, != compares the text, so assigning equal text raises nothing. Null
                // and an empty string count as different values, so switching between them raises
                // the event.
                if (_productIdentifierUnavailableText != value)
                {
                    _productIdentifierUnavailableText = value;
                    OnPropertyChanged("ProductIdentifierUnavailableText");
                }
            }
        }

        #endregion
    }

}
