/*
 * Holds the feature settings of a category as a change-notifying object. Each setter writes its
 * backing field only when the new value differs, then raises PropertyChanged with the property's
 * name, so bound views react only to real changes. Values are bool flags, free-text strings, one
 * double price, and arrays of ListingDurations, EbayConditionValues, EbayFeatureDefinitions and
 * strings. Fields keep their defaults (false, null or 0) until assigned. No property reads or
 * updates another, so assignments can happen in any order.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayCategoryFeature : INotifyPropertyChanged
    {
        /// <summary>
        /// Handler list behind the explicit PropertyChanged accessors. OnPropertyChanged is the
        /// only place that invokes it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Fires only when a handler is attached. The supplied string is exactly what a listener
        /// filtering on PropertyName receives, so each setter passes its own property name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Arrays are compared by reference. Assigning a new array with the same elements raises a
        /// change, while editing elements of the stored array in place raises none, so a caller
        /// must assign a new array to notify listeners.
        /// </summary>
        private ListingDurations[] _listingDuration;
        public ListingDurations[] ListingDuration
        {
            get
            {
                return _listingDuration;
            }
            set
            {
                if (_listingDuration != value)
                {
                    _listingDuration = value;
                    OnPropertyChanged("ListingDuration");
                }
            }
        }


        /// <summary>
        /// GlobalShippingEnabled and the other bool flags default to false, so an instance whose
        /// flag was never set reads the same as one explicitly set to false.
        /// </summary>
        private bool _globalShippingEnabled;
        public bool GlobalShippingEnabled
        {
            get
            {
                return _globalShippingEnabled;
            }
            set
            {
                if (_globalShippingEnabled != value)
                {
                    _globalShippingEnabled = value;
                    OnPropertyChanged("GlobalShippingEnabled");
                }
            }
        }


        /// <summary>
        /// Setting a flag to its current value stores nothing and fires no event. For example,
        /// assigning false on a fresh instance raises nothing, while assigning true raises
        /// "FreePicturePackEnabled" once.
        /// </summary>
        private bool _freePicturePackEnabled;
        public bool FreePicturePackEnabled
        {
            get
            {
                return _freePicturePackEnabled;
            }
            set
            {
                if (_freePicturePackEnabled != value)
                {
                    _freePicturePackEnabled = value;
                    OnPropertyChanged("FreePicturePackEnabled");
                }
            }
        }

        /// <summary>
        /// FreeGalleryPlusEnabled is independent of FreePicturePackEnabled; setting one never
        /// notifies for the other.
        /// </summary>
        private bool _freeGalleryPlusEnabled;
        public bool FreeGalleryPlusEnabled
        {
            get
            {
                return _freeGalleryPlusEnabled;
            }
            set
            {
                if (_freeGalleryPlusEnabled != value)
                {
                    _freeGalleryPlusEnabled = value;
                    OnPropertyChanged("FreeGalleryPlusEnabled");
                }
            }
        }


        /// <summary>
        /// BestOfferEnabled and BestOfferCounterEnabled are independent flags, and nothing here
        /// keeps the counter flag consistent with the first.
        /// </summary>
        private bool _bestOfferEnabled;
        public bool BestOfferEnabled
        {
            get
            {
                return _bestOfferEnabled;
            }
            set
            {
                if (_bestOfferEnabled != value)
                {
                    _bestOfferEnabled = value;
                    OnPropertyChanged("BestOfferEnabled");
                }
            }
        }

        private bool _bestOfferCounterEnabled;
        public bool BestOfferCounterEnabled
        {
            get
            {
                return _bestOfferCounterEnabled;
            }
            set
            {
                if (_bestOfferCounterEnabled != value)
                {
                    _bestOfferCounterEnabled = value;
                    OnPropertyChanged("BestOfferCounterEnabled");
                }
            }
        }


        /// <summary>
        /// SafePaymentRequired is stored apart from PayPalRequired and PayPalRequiredForStoreOwner;
        /// no setter links them.
        /// </summary>
        private bool _safePaymentRequired;
        public bool SafePaymentRequired
        {
            get
            {
                return _safePaymentRequired;
            }
            set
            {
                if (_safePaymentRequired != value)
                {
                    _safePaymentRequired = value;
                    OnPropertyChanged("SafePaymentRequired");
                }
            }
        }


        /// <summary>
        /// BestOfferAutoAcceptEnabled can be true while BestOfferEnabled is false, because neither
        /// setter checks the other.
        /// </summary>
        private bool _bestOfferAutoAcceptEnabled;
        public bool BestOfferAutoAcceptEnabled
        {
            get
            {
                return _bestOfferAutoAcceptEnabled;
            }
            set
            {
                if (_bestOfferAutoAcceptEnabled != value)
                {
                    _bestOfferAutoAcceptEnabled = value;
                    OnPropertyChanged("BestOfferAutoAcceptEnabled");
                }
            }
        }

        /// <summary>
        /// Notifies under "UPCIdentifierEnabled", the property name, which differs in casing from
        /// the backing field.
        /// </summary>
        private bool _uPCIdentifierEnabled;
        public bool UPCIdentifierEnabled
        {
            get
            {
                return _uPCIdentifierEnabled;
            }
            set
            {
                if (_uPCIdentifierEnabled != value)
                {
                    _uPCIdentifierEnabled = value;
                    OnPropertyChanged("UPCIdentifierEnabled");
                }
            }
        }

  
        /// <summary>
        /// Unlike the flags, ItemSpecificsEnabled stores text. String inequality is ordinal and
        /// case-sensitive, so replacing "enabled" with "Enabled" counts as a change and raises the
        /// event.
        /// </summary>
        private string _itemSpecificsEnabled;

        public string ItemSpecificsEnabled
        {
            get
            {
                return _itemSpecificsEnabled;
            }
            set
            {
                if (_itemSpecificsEnabled != value)
                {
                    _itemSpecificsEnabled = value;
                    OnPropertyChanged("ItemSpecificsEnabled");
                }
            }
        }
   
        /// <summary>
        /// Starts as null. Assigning null on a fresh instance raises nothing, while assigning ""
        /// does, because null and "" are unequal.
        /// </summary>
        private string _itemCompatibilityEnabled;
        public string ItemCompatibilityEnabled
        {
            get
            {
                return _itemCompatibilityEnabled;
            }
            set
            {
                if (_itemCompatibilityEnabled != value)
                {
                    _itemCompatibilityEnabled = value;
                    OnPropertyChanged("ItemCompatibilityEnabled");
                }
            }
        }

        /// <summary>
        /// ConditionEnabled is free text, stored exactly as given with no trimming or case folding.
        /// </summary>
        private string _conditionEnabled;
        public string ConditionEnabled
        {
            get
            {
                return _conditionEnabled;
            }
            set
            {
                if (_conditionEnabled != value)
                {
                    _conditionEnabled = value;
                    OnPropertyChanged("ConditionEnabled");
                }
            }
        }

        /// <summary>
        /// ConditionHelpURL is stored as given, and nothing checks its format.
        /// </summary>
        private string _conditionHelpURL;
        public string ConditionHelpURL
        {
            get
            {
                return _conditionHelpURL;
            }
            set
            {
                if (_conditionHelpURL != value)
                {
                    _conditionHelpURL = value;
                    OnPropertyChanged("ConditionHelpURL");
                }
            }
        }

        /// <summary>
        /// ConditionValue follows the same reference rule as ListingDuration: only a different
        /// array instance triggers the event.
        /// </summary>
        private EbayConditionValues[] _conditionValue;
        public EbayConditionValues[] ConditionValue
        {
            get
            {
                return _conditionValue;
            }
            set
            {
                if (_conditionValue != value)
                {
                    _conditionValue = value;
                    OnPropertyChanged("ConditionValue");
                }
            }
        }

        /// <summary>
        /// FeatureDefinitions is null until assigned and compares by reference like the other
        /// arrays.
        /// </summary>
        private EbayFeatureDefinitions[] _featureDefinitions;

        public EbayFeatureDefinitions[] FeatureDefinitions
        {
            get
            {
                return _featureDefinitions;
            }
            set
            {
                if (_featureDefinitions != value)
                {
                    _featureDefinitions = value;
                    OnPropertyChanged("FeatureDefinitions");
                }
            }
        }
   
        /// <summary>
        /// ShippingTermsRequired and UserConsentRequired follow the same store-then-notify rule as
        /// every other flag.
        /// </summary>
        private bool _shippingTermsRequired;

        public bool ShippingTermsRequired
        {
            get
            {
                return _shippingTermsRequired;
            }
            set
            {
                if (_shippingTermsRequired != value)
                {
                    _shippingTermsRequired = value;
                    OnPropertyChanged("ShippingTermsRequired");
                }
            }
        }
  
        private bool _userConsentRequired;

        public bool UserConsentRequired
        {
            get
            {
                return _userConsentRequired;
            }
            set
            {
                if (_userConsentRequired != value)
                {
                    _userConsentRequired = value;
                    OnPropertyChanged("UserConsentRequired");
                }
            }
        }

        /// <summary>
        /// HomePageFeaturedEnabled, ProPackEnabled, ValuePackEnabled and ProPackPlusEnabled are
        /// separate flags; setting one never changes or notifies for the others.
        /// </summary>
        private bool _homePageFeaturedEnabled;
        public bool HomePageFeaturedEnabled
        {
            get
            {
                return _homePageFeaturedEnabled;
            }
            set
            {
                if (_homePageFeaturedEnabled != value)
                {
                    _homePageFeaturedEnabled = value;
                    OnPropertyChanged("HomePageFeaturedEnabled");
                }
            }
        }
   
        private bool _proPackEnabled;
        public bool ProPackEnabled
        {
            get
            {
                return _proPackEnabled;
            }
            set
            {
                if (_proPackEnabled != value)
                {
                    _proPackEnabled = value;
                    OnPropertyChanged("ProPackEnabled");
                }
            }
        }

       
        private bool _valuePackEnabled;
        public bool ValuePackEnabled
        {
            get
            {
                return _valuePackEnabled;
            }
            set
            {
                if (_valuePackEnabled != value)
                {
                    _valuePackEnabled = value;
                    OnPropertyChanged("ValuePackEnabled");
                }
            }
        }

        private bool _proPackPlusEnabled;
        public bool ProPackPlusEnabled
        {
            get
            {
                return _proPackPlusEnabled;
            }
            set
            {
                if (_proPackPlusEnabled != value)
                {
                    _proPackPlusEnabled = value;
                    OnPropertyChanged("ProPackPlusEnabled");
                }
            }
        }

        /// <summary>
        /// AdFormatEnabled is a string, not a bool, and is compared by ordinal string value like
        /// ItemSpecificsEnabled.
        /// </summary>
        private string _adFormatEnabled;
        public string AdFormatEnabled
        {
            get
            {
                return _adFormatEnabled;
            }
            set
            {
                if (_adFormatEnabled != value)
                {
                    _adFormatEnabled = value;
                    OnPropertyChanged("AdFormatEnabled");
                }
            }
        }
 
        /// <summary>
        /// Compared with exact double equality, so going from 9.99 to 9.990000001 counts as a
        /// change. NaN is unequal to itself, so assigning NaN raises the event every time, even
        /// when NaN is already stored. The default is 0.
        /// </summary>
        private double _minimumReservePrice;
        /// <summary>
        /// 商品起价
        /// </summary>
        public double MinimumReservePrice
        {
            get
            {
                return _minimumReservePrice;
            }
            set
            {
                if (_minimumReservePrice != value)
                {
                    _minimumReservePrice = value;
                    OnPropertyChanged("MinimumReservePrice");
                }
            }
        }
   
        /// <summary>
        /// StoreInventoryEnabled defaults to false and notifies only when it flips.
        /// </summary>
        private bool _storeInventoryEnabled;
        public bool StoreInventoryEnabled
        {
            get
            {
                return _storeInventoryEnabled;
            }
            set
            {
                if (_storeInventoryEnabled != value)
                {
                    _storeInventoryEnabled = value;
                    OnPropertyChanged("StoreInventoryEnabled");
                }
            }
        }
   
        /// <summary>
        /// PayPalRequired and PayPalRequiredForStoreOwner are independent flags; neither setter
        /// touches the other.
        /// </summary>
        private bool _payPalRequired;
        public bool PayPalRequired
        {
            get
            {
                return _payPalRequired;
            }
            set
            {
                if (_payPalRequired != value)
                {
                    _payPalRequired = value;
                    OnPropertyChanged("PayPalRequired");
                }
            }
        }
  
        private bool _payPalRequiredForStoreOwner;
        public bool PayPalRequiredForStoreOwner
        {
            get
            {
                return _payPalRequiredForStoreOwner;
            }
            set
            {
                if (_payPalRequiredForStoreOwner != value)
                {
                    _payPalRequiredForStoreOwner = value;
                    OnPropertyChanged("PayPalRequiredForStoreOwner");
                }
            }
        }
  
        /// <summary>
        /// ReviseQuantityAllowed and RevisePriceAllowed are separate flags, each notifying only
        /// under its own name.
        /// </summary>
        private bool _reviseQuantityAllowed;
        /// <summary>
        /// 是否允许更改数量
        /// </summary>
        public bool ReviseQuantityAllowed
        {
            get
            {
                return _reviseQuantityAllowed;
            }
            set
            {
                if (_reviseQuantityAllowed != value)
                {
                    _reviseQuantityAllowed = value;
                    OnPropertyChanged("ReviseQuantityAllowed");
                }
            }
        }

        private bool _revisePriceAllowed;
        /// <summary>
        /// 是否允许更改价格
        /// </summary>
        public bool RevisePriceAllowed
        {
            get
            {
                return _revisePriceAllowed;
            }
            set
            {
                if (_revisePriceAllowed != value)
                {
                    _revisePriceAllowed = value;
                    OnPropertyChanged("RevisePriceAllowed");
                }
            }
        }
 
        /// <summary>
        /// ReturnPolicyEnabled holds just the flag; no return terms are stored on this type.
        /// </summary>
        private bool _returnPolicyEnabled;
        /// <summary>
        /// 退货政策
        /// </summary>
        public bool ReturnPolicyEnabled
        {
            get
            {
                return _returnPolicyEnabled;
            }
            set
            {
                if (_returnPolicyEnabled != value)
                {
                    _returnPolicyEnabled = value;
                    OnPropertyChanged("ReturnPolicyEnabled");
                }
            }
        }
  
        /// <summary>
        /// HandlingTimeEnabled is only a flag; the number of days is not held here.
        /// </summary>
        private bool _handlingTimeEnabled;
        /// <summary>
        /// 处理时间
        /// </summary>
        public bool HandlingTimeEnabled
        {
            get
            {
                return _handlingTimeEnabled;
            }
            set
            {
                if (_handlingTimeEnabled != value)
                {
                    _handlingTimeEnabled = value;
                    OnPropertyChanged("HandlingTimeEnabled");
                }
            }
        }
   
        /// <summary>
        /// MaxFlatShippingCostCBTExempt is a plain flag; no cost amount is stored alongside it.
        /// </summary>
        private bool _maxFlatShippingCostCBTExempt;
        public bool MaxFlatShippingCostCBTExempt
        {
            get
            {
                return _maxFlatShippingCostCBTExempt;
            }
            set
            {
                if (_maxFlatShippingCostCBTExempt != value)
                {
                    _maxFlatShippingCostCBTExempt = value;
                    OnPropertyChanged("MaxFlatShippingCostCBTExempt");
                }
            }
        }
  
        /// <summary>
        /// Holds an array of strings compared by reference, so replacing one entry inside the
        /// stored array raises no event.
        /// </summary>
        private String[] _paymentMethod;
        /// <summary>
        /// 付款方式
        /// </summary>
        public String[] PaymentMethod
        {
            get
            {
                return _paymentMethod;
            }
            set
            {
                if (_paymentMethod != value)
                {
                    _paymentMethod = value;
                    OnPropertyChanged("PaymentMethod");
                }
            }
        }
   
        /// <summary>
        /// The backing field is _categoryVariationEnabled, while the notified name is the
        /// property's own name, "CategoryVariationsEnabled", which is what listeners receive.
        /// </summary>
        private bool _categoryVariationEnabled;
        public bool CategoryVariationsEnabled
        {
            get
            {
                return _categoryVariationEnabled;
            }
            set
            {
                if (_categoryVariationEnabled != value)
                {
                    _categoryVariationEnabled = value;
                    OnPropertyChanged("CategoryVariationsEnabled");
                }
            }
        }
   
        /// <summary>
        /// VariationsEnabled is stored apart from CategoryVariationsEnabled; setting one leaves the
        /// other and its listeners untouched.
        /// </summary>
        private bool _variationsEnabled;
        public bool VariationsEnabled
        {
            get
            {
                return _variationsEnabled;
            }
            set
            {
                if (_variationsEnabled != value)
                {
                    _variationsEnabled = value;
                    OnPropertyChanged("VariationsEnabled");
                }
            }
        }

        /// <summary>
        /// ValueCategory is the last flag and defaults to false like the rest.
        /// </summary>
        private bool _valueCategory;
        public bool ValueCategory
        {
            get
            {
                return _valueCategory;
            }
            set
            {
                if (_valueCategory != value)
                {
                    _valueCategory = value;
                    OnPropertyChanged("ValueCategory");
                }
            }
        }
    }
}
