using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Entity
{
    [Serializable]
    public class EbayItemBusinessProduct : INotifyPropertyChanged, IDataErrorInfo, IPlatformProduct
    {
        /// <summary>
        /// The handler field is marked NonSerialized so that binary serialization of a listing does
        /// not also try to serialize every bound view that subscribed to PropertyChanged. After
        /// deserialization the field is null until a view subscribes again.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="EbayItemBusinessProduct" /> class.
        /// </summary>
        public EbayItemBusinessProduct()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="EbayItemBusinessProduct" /> class.
        /// </summary>
        /// <param name="currentShop">The current shop.</param>
        public EbayItemBusinessProduct(OnlineShop currentShop)
        {
            Country = "CN";
            ShippingDetails = new EbayItemShippingDetails();
            // The international options start as an empty array rather than null. The
            // "ShippingDetails" validation can then walk both option arrays without failing.
            ShippingDetails.InternationalShippingServiceOption = new EbayItemInternationalShippingServiceOptions[] { };
            // Exactly one blank domestic shipping option is created, so a new listing opens with
            // one editable row and any error in that row is reported.
            ShippingDetails.ShippingServiceOptions = new EbayItemShippingServiceOptions[]
                {
                    new EbayItemShippingServiceOptions()
                };
            PictureDetails = new EbayItemPictureDetails();
            ReturnPolicy = new EbayItemReturnPolicyDetails();
            ShippingPackageDetails = new EbayItemPackageDetails();
            ProductListingDetails = new EbayProductListingDetails();
            ListingType = EbayListingTypeCode.FixedPriceItem;
            PaymentMethods = new string[] { };
            Quantity = 1;
            DispatchTimeMax = 3;
            // This must follow the ReturnPolicy assignment above, because it writes into the
            // object created there.
            ReturnPolicy.ReturnsAcceptedOption = "ReturnsAccepted";
            CurrentShop = currentShop;
        }
        /// <summary>
        /// Gets the current shop.
        /// </summary>
        /// <value>
        /// The current shop.
        /// </value>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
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

        /// <summary>
        /// Raises PropertyChanged only when someone is subscribed. Bound views then also re-query
        /// the IDataErrorInfo indexer for the named property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _proLoadSeqID;

        /// <summary>
        /// 程序生成的序列ID
        /// </summary>
        public int ProLoadSeqID
        {
            get
            {
                return _proLoadSeqID;
            }
            set
            {
                if (_proLoadSeqID != value)
                {
                    _proLoadSeqID = value;
                    this.OnPropertyChanged("ProLoadSeqID");
                }
            }
        }

        private string _itemName;
        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        /// <value>
        /// The name of the item.
        /// </value>
        public string ItemName
        {
            get
            {
                return _itemName;
            }
            set
            {
                if (_itemName != value)
                {
                    _itemName = value;
                    this.OnPropertyChanged("ItemName");
                }
            }
        }

        private string _itemID;
        /// <summary>
        /// Gets or sets the item ID.
        /// </summary>
        /// <value>
        /// The item ID.
        /// </value>
        public string ItemID
        {
            get
            {
                return _itemID;
            }
            set
            {
                if (_itemID != value)
                {
                    _itemID = value;
                    this.OnPropertyChanged("ItemID");
                }
            }
        }

        private string _eAN;
        /// <summary>
        /// Gets or sets the EAN.
        /// </summary>
        /// <value>
        /// The EAN.
        /// </value>
        public string EAN
        {
            get
            {
                return _eAN;
            }
            set
            {
                if (_eAN != value)
                {
                    _eAN = value;
                    this.OnPropertyChanged("EAN");
                }
            }
        }
        private string _iSBN;
        /// <summary>
        /// Gets or sets the ISBN.
        /// </summary>
        /// <value>
        /// The ISBN.
        /// </value>
        public string ISBN
        {
            get
            {
                return _iSBN;
            }
            set
            {
                if (_iSBN != value)
                {
                    _iSBN = value;
                    this.OnPropertyChanged("ISBN");
                }
            }
        }
        private string _uPC;
        /// <summary>
        /// Gets or sets the UPC.
        /// </summary>
        /// <value>
        /// The UPC.
        /// </value>
        public string UPC
        {
            get
            {
                return _uPC;
            }
            set
            {
                if (_uPC != value)
                {
                    _uPC = value;
                    this.OnPropertyChanged("UPC");
                }
            }
        }
        private bool _bestOfferEnabled;
        /// <summary>
        /// Gets or sets a value indicating whether [best offer enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [best offer enabled]; otherwise, <c>false</c>.
        /// </value>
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
                    this.OnPropertyChanged("BestOfferEnabled");
                }
            }
        }
        private string _title;
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        private string _subTitle;
        /// <summary>
        /// Gets or sets the sub title.
        /// </summary>
        /// <value>
        /// The sub title.
        /// </value>
        public string SubTitle
        {
            get
            {
                return _subTitle;
            }
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    this.OnPropertyChanged("SubTitle");
                }
            }
        }
        private string _currency;
        /// <summary>
        /// Gets or sets the currency.
        /// </summary>
        /// <value>
        /// The currency.
        /// </value>
        public string Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    this.OnPropertyChanged("Currency");
                }
            }
        }
        private bool _autoPay;
        /// <summary>
        /// Gets or sets a value indicating whether [automatic pay].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [automatic pay]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoPay
        {
            get
            {
                return _autoPay;
            }
            set
            {
                if (_autoPay != value)
                {
                    _autoPay = value;
                    this.OnPropertyChanged("AutoPay");
                }
            }
        }
        private bool _linkedPayPalAccount;
        /// <summary>
        /// Gets or sets a value indicating whether [linked pay pal account].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [linked pay pal account]; otherwise, <c>false</c>.
        /// </value>
        public bool LinkedPayPalAccount
        {
            get
            {
                return _linkedPayPalAccount;
            }
            set
            {
                if (_linkedPayPalAccount != value)
                {
                    _linkedPayPalAccount = value;
                    this.OnPropertyChanged("LinkedPayPalAccount");
                }
            }
        }
        private bool _disableBuyerRequirements;
        /// <summary>
        /// Gets or sets a value indicating whether [disable buyer requirements].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable buyer requirements]; otherwise, <c>false</c>.
        /// </value>
        public bool DisableBuyerRequirements
        {
            get
            {
                return _disableBuyerRequirements;
            }
            set
            {
                if (_disableBuyerRequirements != value)
                {
                    _disableBuyerRequirements = value;
                    this.OnPropertyChanged("DisableBuyerRequirements");
                }
            }
        }
        private int _maximumBuyerPolicyViolationsCount;
        /// <summary>
        /// Gets or sets the maximum buyer policy violations count.
        /// </summary>
        /// <value>
        /// The maximum buyer policy violations count.
        /// </value>
        public int MaximumBuyerPolicyViolationsCount
        {
            get
            {
                return _maximumBuyerPolicyViolationsCount;
            }
            set
            {
                if (_maximumBuyerPolicyViolationsCount != value)
                {
                    _maximumBuyerPolicyViolationsCount = value;
                    this.OnPropertyChanged("MaximumBuyerPolicyViolationsCount");
                }
            }
        }
        private EbayPeriodCode _maximumBuyerPolicyViolationsPeriod;
        /// <summary>
        /// Gets or sets the maximum buyer policy violations period.
        /// </summary>
        /// <value>
        /// The maximum buyer policy violations period.
        /// </value>
        public EbayPeriodCode MaximumBuyerPolicyViolationsPeriod
        {
            get
            {
                return _maximumBuyerPolicyViolationsPeriod;
            }
            set
            {
                if (_maximumBuyerPolicyViolationsPeriod != value)
                {
                    _maximumBuyerPolicyViolationsPeriod = value;
                    this.OnPropertyChanged("MaximumBuyerPolicyViolationsPeriod");
                }
            }
        }
        private int _maximumItemCount;
        /// <summary>
        /// Gets or sets the maximum item count.
        /// </summary>
        /// <value>
        /// The maximum item count.
        /// </value>
        public int MaximumItemCount
        {
            get
            {
                return _maximumItemCount;
            }
            set
            {
                if (_maximumItemCount != value)
                {
                    _maximumItemCount = value;
                    this.OnPropertyChanged("MaximumItemCount");
                }
            }
        }
        private int _maximumItemMinimumFeedbackScore;
        /// <summary>
        /// Gets or sets the maximum item minimum feedback score.
        /// </summary>
        /// <value>
        /// The maximum item minimum feedback score.
        /// </value>
        public int MaximumItemMinimumFeedbackScore
        {
            get
            {
                return _maximumItemMinimumFeedbackScore;
            }
            set
            {
                if (_maximumItemMinimumFeedbackScore != value)
                {
                    _maximumItemMinimumFeedbackScore = value;
                    this.OnPropertyChanged("MaximumItemMinimumFeedbackScore");
                }
            }
        }
        private int _maximumUnpaidItemStrikesInfoCount;
        /// <summary>
        /// Gets or sets the maximum unpaid item strikes info count.
        /// </summary>
        /// <value>
        /// The maximum unpaid item strikes info count.
        /// </value>
        public int MaximumUnpaidItemStrikesInfoCount
        {
            get
            {
                return _maximumUnpaidItemStrikesInfoCount;
            }
            set
            {
                if (_maximumUnpaidItemStrikesInfoCount != value)
                {
                    _maximumUnpaidItemStrikesInfoCount = value;
                    this.OnPropertyChanged("MaximumUnpaidItemStrikesInfoCount");
                }
            }
        }
        private EbayPeriodCode _maximumUnpaidItemStrikesInfoPeriod;
        /// <summary>
        /// Gets or sets the maximum unpaid item strikes info period.
        /// </summary>
        /// <value>
        /// The maximum unpaid item strikes info period.
        /// </value>
        public EbayPeriodCode MaximumUnpaidItemStrikesInfoPeriod
        {
            get
            {
                return _maximumUnpaidItemStrikesInfoPeriod;
            }
            set
            {
                if (_maximumUnpaidItemStrikesInfoPeriod != value)
                {
                    _maximumUnpaidItemStrikesInfoPeriod = value;
                    this.OnPropertyChanged("MaximumUnpaidItemStrikesInfoPeriod");
                }
            }
        }
        private int _minimumFeedbackScore;
        /// <summary>
        /// Gets or sets the minimum feedback score.
        /// </summary>
        /// <value>
        /// The minimum feedback score.
        /// </value>
        public int MinimumFeedbackScore
        {
            get
            {
                return _minimumFeedbackScore;
            }
            set
            {
                if (_minimumFeedbackScore != value)
                {
                    _minimumFeedbackScore = value;
                    this.OnPropertyChanged("MinimumFeedbackScore");
                }
            }
        }
        private bool _shipToRegistrationCountry;
        /// <summary>
        /// Gets or sets a value indicating whether [ship to registration country].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ship to registration country]; otherwise, <c>false</c>.
        /// </value>
        public bool ShipToRegistrationCountry
        {
            get
            {
                return _shipToRegistrationCountry;
            }
            set
            {
                if (_shipToRegistrationCountry != value)
                {
                    _shipToRegistrationCountry = value;
                    this.OnPropertyChanged("ShipToRegistrationCountry");
                }
            }
        }
        private int _verifiedMinimumFeedbackScore;
        /// <summary>
        /// Gets or sets the verified minimum feedback score.
        /// </summary>
        /// <value>
        /// The verified minimum feedback score.
        /// </value>
        public int VerifiedMinimumFeedbackScore
        {
            get
            {
                return _verifiedMinimumFeedbackScore;
            }
            set
            {
                if (_verifiedMinimumFeedbackScore != value)
                {
                    _verifiedMinimumFeedbackScore = value;
                    this.OnPropertyChanged("VerifiedMinimumFeedbackScore");
                }
            }
        }
        private bool _verifiedUser;
        /// <summary>
        /// Gets or sets a value indicating whether [verified user].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [verified user]; otherwise, <c>false</c>.
        /// </value>
        public bool VerifiedUser
        {
            get
            {
                return _verifiedUser;
            }
            set
            {
                if (_verifiedUser != value)
                {
                    _verifiedUser = value;
                    this.OnPropertyChanged("VerifiedUser");
                }
            }
        }
        private bool _zeroFeedbackScore;
        /// <summary>
        /// Gets or sets a value indicating whether [zero feedback score].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [zero feedback score]; otherwise, <c>false</c>.
        /// </value>
        public bool ZeroFeedbackScore
        {
            get
            {
                return _zeroFeedbackScore;
            }
            set
            {
                if (_zeroFeedbackScore != value)
                {
                    _zeroFeedbackScore = value;
                    this.OnPropertyChanged("ZeroFeedbackScore");
                }
            }
        }
        private double _buyItNowPrice;
        /// <summary>
        /// Gets or sets the buy it now price.
        /// </summary>
        /// <value>
        /// The buy it now price.
        /// </value>
        public double BuyItNowPrice
        {
            get
            {
                return _buyItNowPrice;
            }
            set
            {
                if (_buyItNowPrice != value)
                {
                    _buyItNowPrice = value;
                    this.OnPropertyChanged("BuyItNowPrice");
                }
            }
        }
        private double _ceilingPrice;
        /// <summary>
        /// Gets or sets the ceiling price.
        /// </summary>
        /// <value>
        /// The ceiling price.
        /// </value>
        public double CeilingPrice
        {
            get
            {
                return _ceilingPrice;
            }
            set
            {
                if (_ceilingPrice != value)
                {
                    _ceilingPrice = value;
                    this.OnPropertyChanged("CeilingPrice");
                }
            }
        }
        private double _floorPrice;
        /// <summary>
        /// Gets or sets the floor price.
        /// </summary>
        /// <value>
        /// The floor price.
        /// </value>
        public double FloorPrice
        {
            get
            {
                return _floorPrice;
            }
            set
            {
                if (_floorPrice != value)
                {
                    _floorPrice = value;
                    this.OnPropertyChanged("FloorPrice");
                }
            }
        }
        private int _conditionID;
        /// <summary>
        /// Gets or sets the condition ID.
        /// </summary>
        /// <value>
        /// The condition ID.
        /// </value>
        public int ConditionID
        {
            get
            {
                return _conditionID;
            }
            set
            {
                if (_conditionID != value)
                {
                    _conditionID = value;
                    this.OnPropertyChanged("ConditionID");
                }
            }
        }

        /// <summary>
        /// Turns the ConditionID check on or off. The flag is not a bindable property, so the
        /// method raises PropertyChanged for "ConditionID" itself. That makes bound views re-run
        /// the indexer and show or clear the condition error at once.
        /// </summary>
        private bool _isVerifyConditionID;
        /// <summary>
        /// Verifies the condition ID.
        /// </summary>
        /// <param name="isVerifyConditionID">if set to <c>true</c> [is verify condition ID].</param>
        public void VerifyConditionID(bool isVerifyConditionID)
        {
            _isVerifyConditionID = isVerifyConditionID;
            OnPropertyChanged("ConditionID");
        }
        private string _conditionDisplayName;
        /// <summary>
        /// Gets or sets the condition display name.
        /// </summary>
        public string ConditionDisplayName
        {
            get
            {
                return _conditionDisplayName;
            }
            set
            {
                if (_conditionDisplayName != value)
                {
                    _conditionDisplayName = value;
                    this.OnPropertyChanged("ConditionDisplayName");
                }
            }
        }
        private string _conditionDescription;
        /// <summary>
        /// Gets or sets the condition description.
        /// </summary>
        /// <value>
        /// The condition description.
        /// </value>
        public string ConditionDescription
        {
            get
            {
                return _conditionDescription;
            }
            set
            {
                if (_conditionDescription != value)
                {
                    _conditionDescription = value;
                    this.OnPropertyChanged("ConditionDescription");
                }
            }
        }
        private string _country;
        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }
        private string _description;
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private int? _dispatchTimeMax;
        /// <summary>
        /// Gets or sets the dispatch time max.
        /// </summary>
        /// <value>
        /// The dispatch time max.
        /// </value>
        public int? DispatchTimeMax
        {
            get
            {
                return _dispatchTimeMax;
            }
            set
            {
                if (_dispatchTimeMax != value)
                {
                    _dispatchTimeMax = value;
                    this.OnPropertyChanged("DispatchTimeMax");
                }
            }
        }
        private long _hitCount;
        /// <summary>
        /// Gets or sets the hit count.
        /// </summary>
        /// <value>
        /// The hit count.
        /// </value>
        public long HitCount
        {
            get
            {
                return _hitCount;
            }
            set
            {
                if (_hitCount != value)
                {
                    _hitCount = value;
                    this.OnPropertyChanged("HitCount");
                }
            }
        }
        private EbayHitCounterCodeType _hitCounter;
        /// <summary>
        /// Gets or sets the hit counter.
        /// </summary>
        /// <value>
        /// The hit counter.
        /// </value>
        public EbayHitCounterCodeType HitCounter
        {
            get
            {
                return _hitCounter;
            }
            set
            {
                if (_hitCounter != value)
                {
                    _hitCounter = value;
                    this.OnPropertyChanged("HitCounter");
                }
            }
        }
        private bool _integratedMerchantCreditCardEnabled;
        /// <summary>
        /// Gets or sets a value indicating whether [integrated merchant credit card enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [integrated merchant credit card enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IntegratedMerchantCreditCardEnabled
        {
            get
            {
                return _integratedMerchantCreditCardEnabled;
            }
            set
            {
                if (_integratedMerchantCreditCardEnabled != value)
                {
                    _integratedMerchantCreditCardEnabled = value;
                    this.OnPropertyChanged("IntegratedMerchantCreditCardEnabled");
                }
            }
        }
        private EbayItemAttr[] _itemSpecifics;
        /// <summary>
        /// Gets or sets the item specifics.
        /// </summary>
        /// <value>
        /// The item specifics.
        /// </value>
        public EbayItemAttr[] ItemSpecifics
        {
            get
            {
                return _itemSpecifics;
            }
            set
            {
                if (_itemSpecifics != value)
                {
                    _itemSpecifics = value;
                    this.OnPropertyChanged("ItemSpecifics");
                }
            }
        }
        private bool _adult;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="EbayItemBusinessProduct"/> is adult.
        /// </summary>
        /// <value>
        ///   <c>true</c> if adult; otherwise, <c>false</c>.
        /// </value>
        public bool Adult
        {
            get
            {
                return _adult;
            }
            set
            {
                if (_adult != value)
                {
                    _adult = value;
                    this.OnPropertyChanged("Adult");
                }
            }
        }
        private double _bestOfferAutoAcceptPrice;
        /// <summary>
        /// Gets or sets the best offer automatic accept price.
        /// </summary>
        /// <value>
        /// The best offer automatic accept price.
        /// </value>
        public double BestOfferAutoAcceptPrice
        {
            get
            {
                return _bestOfferAutoAcceptPrice;
            }
            set
            {
                if (_bestOfferAutoAcceptPrice != value)
                {
                    _bestOfferAutoAcceptPrice = value;
                    this.OnPropertyChanged("BestOfferAutoAcceptPrice");
                }
            }
        }
        private double _minimumBestOfferPrice;
        /// <summary>
        /// Gets or sets the minimum best offer price.
        /// </summary>
        /// <value>
        /// The minimum best offer price.
        /// </value>
        public double MinimumBestOfferPrice
        {
            get
            {
                return _minimumBestOfferPrice;
            }
            set
            {
                if (_minimumBestOfferPrice != value)
                {
                    _minimumBestOfferPrice = value;
                    this.OnPropertyChanged("MinimumBestOfferPrice");
                }
            }
        }
        private DateTime? _startTime;
        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    this.OnPropertyChanged("StartTime");
                }
            }
        }
        private DateTime? _endTime;
        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    this.OnPropertyChanged("EndTime");
                }
            }
        }
        private string _viewItemURL;
        /// <summary>
        /// Gets or sets the view item URL.
        /// </summary>
        /// <value>
        /// The view item URL.
        /// </value>
        public string ViewItemURL
        {
            get
            {
                return _viewItemURL;
            }
            set
            {
                if (_viewItemURL != value)
                {
                    _viewItemURL = value;
                    this.OnPropertyChanged("ViewItemURL");
                }
            }
        }

        private const string DefaultUri = "http://cgi.ebay.com/ws/eBayISAPI.dll?ViewItem&item={0}";

        /// <summary>
        /// Builds the item link from ItemID each time it is read. A null or empty ItemID gives a
        /// link with an empty item number, not an exception.
        /// </summary>
        public string ItemUri { get { return string.Format(DefaultUri, ItemID); } }

        private string _listingDuration;
        /// <summary>
        /// Gets or sets the listing duration.
        /// </summary>
        /// <value>
        /// The listing duration.
        /// </value>
        public string ListingDuration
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
                    this.OnPropertyChanged("ListingDuration");
                }
            }
        }
        private EbayListingEnhancementsCode[] _listingEnhancement;
        /// <summary>
        /// Gets or sets the listing enhancement.
        /// </summary>
        /// <value>
        /// The listing enhancement.
        /// </value>
        public EbayListingEnhancementsCode[] ListingEnhancement
        {
            get
            {
                return _listingEnhancement;
            }
            set
            {
                if (_listingEnhancement != value)
                {
                    _listingEnhancement = value;
                    this.OnPropertyChanged("ListingEnhancement");
                }
            }
        }
        private EbayListingTypeCode _listingType;
        /// <summary>
        /// Gets or sets the type of the listing.
        /// </summary>
        /// <value>
        /// The type of the listing.
        /// </value>
        public EbayListingTypeCode ListingType
        {
            get
            {
                return _listingType;
            }
            set
            {
                if (_listingType != value)
                {
                    _listingType = value;
                    this.OnPropertyChanged("ListingType");
                }
            }
        }
        private string _location;
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }
        private string _postalCode;
        /// <summary>
        /// Gets or sets the postal code.
        /// </summary>
        /// <value>
        /// The postal code.
        /// </value>
        public string PostalCode
        {
            get
            {
                return _postalCode;
            }
            set
            {
                if (_postalCode != value)
                {
                    _postalCode = value;
                    this.OnPropertyChanged("PostalCode");
                }
            }
        }
        private int _lotSize;
        /// <summary>
        /// Gets or sets the size of the lot.
        /// </summary>
        /// <value>
        /// The size of the lot.
        /// </value>
        public int LotSize
        {
            get
            {
                return _lotSize;
            }
            set
            {
                if (_lotSize != value)
                {
                    _lotSize = value;
                    this.OnPropertyChanged("LotSize");
                }
            }
        }
        private string[] _paymentMethods;
        /// <summary>
        /// Gets or sets the payment methods.
        /// </summary>
        /// <value>
        /// The payment methods.
        /// </value>
        public string[] PaymentMethods
        {
            get
            {
                return _paymentMethods;
            }
            set
            {
                if (_paymentMethods != value)
                {
                    _paymentMethods = value;
                    this.OnPropertyChanged("PaymentMethods");
                }
            }
        }
        private string _payPalEmailAddress;
        /// <summary>
        /// Gets or sets the pay pal email address.
        /// </summary>
        /// <value>
        /// The pay pal email address.
        /// </value>
        public string PayPalEmailAddress
        {
            get
            {
                return _payPalEmailAddress;
            }
            set
            {
                if (_payPalEmailAddress != value)
                {
                    _payPalEmailAddress = value;
                    this.OnPropertyChanged("PayPalEmailAddress");
                }
            }
        }
        private string _primaryCategoryId;
        /// <summary>
        /// Gets or sets the primary category.
        /// </summary>
        /// <value>
        /// The primary category.
        /// </value>
        public string PrimaryCategoryId
        {
            get
            {
                return _primaryCategoryId;
            }
            set
            {
                if (_primaryCategoryId != value)
                {
                    _primaryCategoryId = value;
                    this.OnPropertyChanged("PrimaryCategory");
                }
            }
        }

        public string _primaryCategoryName;
        /// <summary>
        /// Gets or sets the name of the primary category.
        /// </summary>
        /// <value>
        /// The name of the primary category.
        /// </value>
        public string PrimaryCategoryName
        {
            get
            {
                return _primaryCategoryName;
            }
            set
            {
                if (_primaryCategoryName != value)
                {
                    _primaryCategoryName = value;
                    this.OnPropertyChanged("PrimaryCategoryName");
                }
            }
        }
        private string _secondaryCategoryID;
        /// <summary>
        /// Gets or sets the secondary category ID.
        /// </summary>
        /// <value>
        /// The secondary category ID.
        /// </value>
        public string SecondaryCategoryID
        {
            get
            {
                return _secondaryCategoryID;
            }
            set
            {
                if (_secondaryCategoryID != value)
                {
                    _secondaryCategoryID = value;
                    this.OnPropertyChanged("SecondaryCategoryID");
                }
            }
        }
        private string _secondaryCategoryName;
        /// <summary>
        /// Gets or sets the name of the secondary category.
        /// </summary>
        /// <value>
        /// The name of the secondary category.
        /// </value>
        public string SecondaryCategoryName
        {
            get
            {
                return _secondaryCategoryName;
            }
            set
            {
                if (_secondaryCategoryName != value)
                {
                    _secondaryCategoryName = value;
                    this.OnPropertyChanged("SecondaryCategoryName");
                }
            }
        }
        private bool _privateListing;
        /// <summary>
        /// Gets or sets a value indicating whether [private listing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [private listing]; otherwise, <c>false</c>.
        /// </value>
        public bool PrivateListing
        {
            get
            {
                return _privateListing;
            }
            set
            {
                if (_privateListing != value)
                {
                    _privateListing = value;
                    this.OnPropertyChanged("PrivateListing");
                }
            }
        }
        private string _privateNotes;

        public string PrivateNotes
        {
            get
            {
                return _privateNotes;
            }
            set
            {
                if (_privateNotes != value)
                {
                    _privateNotes = value;
                    this.OnPropertyChanged("PrivateNotes");
                }
            }
        }

        private string _sellerVacationNote;

        public string SellerVacationNote
        {
            get
            {
                return _sellerVacationNote;
            }
            set
            {
                if (_sellerVacationNote != value)
                {
                    _sellerVacationNote = value;
                    this.OnPropertyChanged("SellerVacationNote");
                }
            }
        }

        private EbayItemPictureDetails _pictureDetails;
        /// <summary>
        /// Gets or sets the picture details.
        /// </summary>
        /// <value>
        /// The picture details.
        /// </value>
        public EbayItemPictureDetails PictureDetails
        {
            get
            {
                return _pictureDetails;
            }
            set
            {
                if (_pictureDetails != value)
                {
                    _pictureDetails = value;
                    this.OnPropertyChanged("PictureDetails");
                }
            }
        }
        private int _quantity;
        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>
        /// The quantity.
        /// </value>
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    this.OnPropertyChanged("Quantity");
                }
            }
        }
        private int _quantityAvailable;
        /// <summary>
        /// Gets or sets the quantity available.
        /// </summary>
        /// <value>
        /// The quantity available.
        /// </value>
        public int QuantityAvailable
        {
            get
            {
                return _quantityAvailable;
            }
            set
            {
                if (_quantityAvailable != value)
                {
                    _quantityAvailable = value;
                    this.OnPropertyChanged("QuantityAvailable");
                }
            }
        }
        private int _minimumRemnantSet;
        /// <summary>
        /// Gets or sets the minimum remnant set.
        /// </summary>
        /// <value>
        /// The minimum remnant set.
        /// </value>
        public int MinimumRemnantSet
        {
            get
            {
                return _minimumRemnantSet;
            }
            set
            {
                if (_minimumRemnantSet != value)
                {
                    _minimumRemnantSet = value;
                    this.OnPropertyChanged("MinimumRemnantSet");
                }
            }
        }
        private int _maximumQuantity;
        /// <summary>
        /// Gets or sets the maximum quantity.
        /// </summary>
        /// <value>
        /// The maximum quantity.
        /// </value>
        public int MaximumQuantity
        {
            get
            {
                return _maximumQuantity;
            }
            set
            {
                if (_maximumQuantity != value)
                {
                    _maximumQuantity = value;
                    this.OnPropertyChanged("MaximumQuantity");
                }
            }
        }
        private EbayQuantityAvailableHintCode _quantityAvailableHint;
        /// <summary>
        /// Gets or sets the quantity available hint.
        /// </summary>
        /// <value>
        /// The quantity available hint.
        /// </value>
        public EbayQuantityAvailableHintCode QuantityAvailableHint
        {
            get
            {
                return _quantityAvailableHint;
            }
            set
            {
                if (_quantityAvailableHint != value)
                {
                    _quantityAvailableHint = value;
                    this.OnPropertyChanged("QuantityAvailableHint");
                }
            }
        }
        private double _startPrice;
        /// <summary>
        /// Gets or sets the start price.
        /// </summary>
        /// <value>
        /// The start price.
        /// </value>
        public double StartPrice
        {
            get
            {
                return _startPrice;
            }
            set
            {
                if (_startPrice != value)
                {
                    _startPrice = value;
                    this.OnPropertyChanged("StartPrice");
                }
            }
        }
        private double _reservePrice;
        /// <summary>
        /// Gets or sets the reserve price.
        /// </summary>
        /// <value>
        /// The reserve price.
        /// </value>
        public double ReservePrice
        {
            get
            {
                return _reservePrice;
            }
            set
            {
                if (_reservePrice != value)
                {
                    _reservePrice = value;
                    this.OnPropertyChanged("ReservePrice");
                }
            }
        }
        private EbayItemReturnPolicyDetails _returnPolicy;
        /// <summary>
        /// Gets or sets the return policy.
        /// </summary>
        /// <value>
        /// The return policy.
        /// </value>
        public EbayItemReturnPolicyDetails ReturnPolicy
        {
            get
            {
                return _returnPolicy;
            }
            set
            {
                if (_returnPolicy != value)
                {
                    _returnPolicy = value;
                    this.OnPropertyChanged("ReturnPolicy");
                }
            }
        }
        private bool _reviseStatus;
        /// <summary>
        /// Gets or sets a value indicating whether [revise status].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [revise status]; otherwise, <c>false</c>.
        /// </value>
        public bool ReviseStatus
        {
            get
            {
                return _reviseStatus;
            }
            set
            {
                if (_reviseStatus != value)
                {
                    _reviseStatus = value;
                    this.OnPropertyChanged("ReviseStatus");
                }
            }
        }
        private DateTime? _scheduleTime;
        /// <summary>
        /// Gets or sets the schedule time.
        /// </summary>
        /// <value>
        /// The schedule time.
        /// </value>
        public DateTime? ScheduleTime
        {
            get
            {
                return _scheduleTime;
            }
            set
            {
                if (_scheduleTime != value)
                {
                    _scheduleTime = value;
                    this.OnPropertyChanged("ScheduleTime");
                }
            }
        }
        private bool _adminEnded;
        /// <summary>
        /// Gets or sets a value indicating whether [admin ended].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [admin ended]; otherwise, <c>false</c>.
        /// </value>
        public bool AdminEnded
        {
            get
            {
                return _adminEnded;
            }
            set
            {
                if (_adminEnded != value)
                {
                    _adminEnded = value;
                    this.OnPropertyChanged("AdminEnded");
                }
            }
        }
        private int _bidCount;
        /// <summary>
        /// Gets or sets the bid count.
        /// </summary>
        /// <value>
        /// The bid count.
        /// </value>
        public int BidCount
        {
            get
            {
                return _bidCount;
            }
            set
            {
                if (_bidCount != value)
                {
                    _bidCount = value;
                    this.OnPropertyChanged("BidCount");
                }
            }
        }
        private long _bidderCount;
        /// <summary>
        /// Gets or sets the bidder count.
        /// </summary>
        /// <value>
        /// The bidder count.
        /// </value>
        public long BidderCount
        {
            get
            {
                return _bidderCount;
            }
            set
            {
                if (_bidderCount != value)
                {
                    _bidderCount = value;
                    this.OnPropertyChanged("BidderCount");
                }
            }
        }
        private double _bidIncrement;
        /// <summary>
        /// Gets or sets the bid increment.
        /// </summary>
        /// <value>
        /// The bid increment.
        /// </value>
        public double BidIncrement
        {
            get
            {
                return _bidIncrement;
            }
            set
            {
                if (_bidIncrement != value)
                {
                    _bidIncrement = value;
                    this.OnPropertyChanged("BidIncrement");
                }
            }
        }
        private double _convertedCurrentPrice;
        /// <summary>
        /// Gets or sets the converted current price.
        /// </summary>
        /// <value>
        /// The converted current price.
        /// </value>
        public double ConvertedCurrentPrice
        {
            get
            {
                return _convertedCurrentPrice;
            }
            set
            {
                if (_convertedCurrentPrice != value)
                {
                    _convertedCurrentPrice = value;
                    this.OnPropertyChanged("ConvertedCurrentPrice");
                }
            }
        }
        private double _currentPrice;
        /// <summary>
        /// Gets or sets the current price.
        /// </summary>
        /// <value>
        /// The current price.
        /// </value>
        public double CurrentPrice
        {
            get
            {
                return _currentPrice;
            }
            set
            {
                if (_currentPrice != value)
                {
                    _currentPrice = value;
                    this.OnPropertyChanged("CurrentPrice");
                }
            }
        }
        private double _finalValueFee;
        /// <summary>
        /// Gets or sets the final value fee.
        /// </summary>
        /// <value>
        /// The final value fee.
        /// </value>
        public double FinalValueFee
        {
            get
            {
                return _finalValueFee;
            }
            set
            {
                if (_finalValueFee != value)
                {
                    _finalValueFee = value;
                    this.OnPropertyChanged("FinalValueFee");
                }
            }
        }
        private string _highBidder;
        /// <summary>
        /// Gets or sets the high bidder.
        /// </summary>
        /// <value>
        /// The high bidder.
        /// </value>
        public string HighBidder
        {
            get
            {
                return _highBidder;
            }
            set
            {
                if (_highBidder != value)
                {
                    _highBidder = value;
                    this.OnPropertyChanged("HighBidder");
                }
            }
        }
        private int _leadCount;
        /// <summary>
        /// Gets or sets the lead count.
        /// </summary>
        /// <value>
        /// The lead count.
        /// </value>
        public int LeadCount
        {
            get
            {
                return _leadCount;
            }
            set
            {
                if (_leadCount != value)
                {
                    _leadCount = value;
                    this.OnPropertyChanged("LeadCount");
                }
            }
        }
        private double _minimumToBid;
        /// <summary>
        /// Gets or sets the minimum to bid.
        /// </summary>
        /// <value>
        /// The minimum to bid.
        /// </value>
        public double MinimumToBid
        {
            get
            {
                return _minimumToBid;
            }
            set
            {
                if (_minimumToBid != value)
                {
                    _minimumToBid = value;
                    this.OnPropertyChanged("MinimumToBid");
                }
            }
        }
        private double _promotionalOriginalPrice;
        /// <summary>
        /// Gets or sets the promotional original price.
        /// </summary>
        /// <value>
        /// The promotional original price.
        /// </value>
        public double PromotionalOriginalPrice
        {
            get
            {
                return _promotionalOriginalPrice;
            }
            set
            {
                if (_promotionalOriginalPrice != value)
                {
                    _promotionalOriginalPrice = value;
                    this.OnPropertyChanged("PromotionalOriginalPrice");
                }
            }
        }
        private DateTime? _promotionalStartTime;
        /// <summary>
        /// Gets or sets the promotional start time.
        /// </summary>
        /// <value>
        /// The promotional start time.
        /// </value>
        public DateTime? PromotionalStartTime
        {
            get
            {
                return _promotionalStartTime;
            }
            set
            {
                if (_promotionalStartTime != value)
                {
                    _promotionalStartTime = value;
                    this.OnPropertyChanged("PromotionalStartTime");
                }
            }
        }
        private DateTime? _promotionalEndTime;
        /// <summary>
        /// Gets or sets the promotional end time.
        /// </summary>
        /// <value>
        /// The promotional end time.
        /// </value>
        public DateTime? PromotionalEndTime
        {
            get
            {
                return _promotionalEndTime;
            }
            set
            {
                if (_promotionalEndTime != value)
                {
                    _promotionalEndTime = value;
                    this.OnPropertyChanged("PromotionalEndTime");
                }
            }
        }
        private int _quantitySold;
        /// <summary>
        /// Gets or sets the quantity sold.
        /// </summary>
        /// <value>
        /// The quantity sold.
        /// </value>
        public int QuantitySold
        {
            get
            {
                return _quantitySold;
            }
            set
            {
                if (_quantitySold != value)
                {
                    _quantitySold = value;
                    this.OnPropertyChanged("QuantitySold");
                }
            }
        }
        private bool _soldAsBin;
        /// <summary>
        /// Gets or sets a value indicating whether [sold as bin].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [sold as bin]; otherwise, <c>false</c>.
        /// </value>
        public bool SoldAsBin
        {
            get
            {
                return _soldAsBin;
            }
            set
            {
                if (_soldAsBin != value)
                {
                    _soldAsBin = value;
                    this.OnPropertyChanged("SoldAsBin");
                }
            }
        }
        private int _quantitySoldByPickupInStore;
        /// <summary>
        /// Gets or sets the quantity sold by pickup in store.
        /// </summary>
        /// <value>
        /// The quantity sold by pickup in store.
        /// </value>
        public int QuantitySoldByPickupInStore
        {
            get
            {
                return _quantitySoldByPickupInStore;
            }
            set
            {
                if (_quantitySoldByPickupInStore != value)
                {
                    _quantitySoldByPickupInStore = value;
                    this.OnPropertyChanged("QuantitySoldByPickupInStore");
                }
            }
        }
        private bool _reserveMet;
        /// <summary>
        /// Gets or sets a value indicating whether [reserve met].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [reserve met]; otherwise, <c>false</c>.
        /// </value>
        public bool ReserveMet
        {
            get
            {
                return _reserveMet;
            }
            set
            {
                if (_reserveMet != value)
                {
                    _reserveMet = value;
                    this.OnPropertyChanged("ReserveMet");
                }
            }
        }
        private bool _secondChanceEligible;
        /// <summary>
        /// Gets or sets a value indicating whether [second chance eligible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [second chance eligible]; otherwise, <c>false</c>.
        /// </value>
        public bool SecondChanceEligible
        {
            get
            {
                return _secondChanceEligible;
            }
            set
            {
                if (_secondChanceEligible != value)
                {
                    _secondChanceEligible = value;
                    this.OnPropertyChanged("SecondChanceEligible");
                }
            }
        }
        private bool _getItFast;
        /// <summary>
        /// Gets or sets a value indicating whether [get it fast].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [get it fast]; otherwise, <c>false</c>.
        /// </value>
        public bool GetItFast
        {
            get
            {
                return _getItFast;
            }
            set
            {
                if (_getItFast != value)
                {
                    _getItFast = value;
                    this.OnPropertyChanged("GetItFast");
                }
            }
        }
        private EbayItemShippingDetails _shippingDetails;
        /// <summary>
        /// Gets or sets the shipping details.
        /// </summary>
        /// <value>
        /// The shipping details.
        /// </value>
        public EbayItemShippingDetails ShippingDetails
        {
            get
            {
                return _shippingDetails;
            }
            set
            {
                if (_shippingDetails != value)
                {
                    _shippingDetails = value;
                    this.OnPropertyChanged("ShippingDetails");
                }
            }
        }

        private EbayItemPackageDetails _shippingPackageDetails;
        /// <summary>
        /// Gets or sets the shipping package details.
        /// </summary>
        /// <value>
        /// The shipping package details.
        /// </value>
        public EbayItemPackageDetails ShippingPackageDetails
        {
            get
            {
                return _shippingPackageDetails;
            }
            set
            {
                if (_shippingPackageDetails != value)
                {
                    _shippingPackageDetails = value;
                    this.OnPropertyChanged("ShippingPackageDetails");
                }
            }
        }

        private string[] _shipToLocations;
        /// <summary>
        /// Gets or sets the ship to locations.
        /// </summary>
        /// <value>
        /// The ship to locations.
        /// </value>
        public string[] ShipToLocations
        {
            get
            {
                return _shipToLocations;
            }
            set
            {
                if (_shipToLocations != value)
                {
                    _shipToLocations = value;
                    this.OnPropertyChanged("ShipToLocations");
                }
            }
        }
        private EbaySiteCodeType _site;
        /// <summary>
        /// Gets or sets the site.
        /// </summary>
        /// <value>
        /// The site.
        /// </value>
        public EbaySiteCodeType Site
        {
            get
            {
                return _site;
            }
            set
            {
                if (_site != value)
                {
                    _site = value;
                    this.OnPropertyChanged("Site");
                }
            }
        }
        private string _sKU;
        /// <summary>
        /// Gets or sets the SKU.
        /// </summary>
        /// <value>
        /// The SKU.
        /// </value>
        public string SKU
        {
            get
            {
                return _sKU;
            }
            set
            {
                if (_sKU != value)
                {
                    _sKU = value;
                    this.OnPropertyChanged("SKU");
                }
            }
        }
        private string _timeLeft;
        /// <summary>
        /// Gets or sets the time left.
        /// </summary>
        /// <value>
        /// The time left.
        /// </value>
        public string TimeLeft
        {
            get
            {
                return _timeLeft;
            }
            set
            {
                if (_timeLeft != value)
                {
                    _timeLeft = value;
                    this.OnPropertyChanged("TimeLeft");
                }
            }
        }
        private bool _topRatedListing;
        /// <summary>
        /// Gets or sets a value indicating whether [top rated listing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [top rated listing]; otherwise, <c>false</c>.
        /// </value>
        public bool TopRatedListing
        {
            get
            {
                return _topRatedListing;
            }
            set
            {
                if (_topRatedListing != value)
                {
                    _topRatedListing = value;
                    this.OnPropertyChanged("TopRatedListing");
                }
            }
        }
        private bool _updateReturnPolicy;
        /// <summary>
        /// Gets or sets a value indicating whether [update return policy].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [update return policy]; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateReturnPolicy
        {
            get
            {
                return _updateReturnPolicy;
            }
            set
            {
                if (_updateReturnPolicy != value)
                {
                    _updateReturnPolicy = value;
                    this.OnPropertyChanged("UpdateReturnPolicy");
                }
            }
        }
        private string _uUID;
        /// <summary>
        /// Gets or sets the uuid.
        /// </summary>
        /// <value>
        /// The uuid.
        /// </value>
        public string UUID
        {
            get
            {
                return _uUID;
            }
            set
            {
                if (_uUID != value)
                {
                    _uUID = value;
                    this.OnPropertyChanged("UUID");
                }
            }
        }
        private EbayItemVariationSpecificPicture[] _variationSpecificPicture;
        /// <summary>
        /// Gets or sets the variation specific picture.
        /// </summary>
        /// <value>
        /// The variation specific picture.
        /// </value>
        public EbayItemVariationSpecificPicture[] VariationSpecificPicture
        {
            get
            {
                return _variationSpecificPicture;
            }
            set
            {
                if (_variationSpecificPicture != value)
                {
                    _variationSpecificPicture = value;
                    this.OnPropertyChanged("VariationSpecificPicture");
                }
            }
        }
        private EbayItemVariation[] _variation;
        /// <summary>
        /// Gets or sets the variation.
        /// </summary>
        /// <value>
        /// The variation.
        /// </value>
        public EbayItemVariation[] Variation
        {
            get
            {
                return _variation;
            }
            // Besides raising the change, every new variation is told whether the listing has no
            // ItemID yet. Each variation can then validate as a new listing or as a revision.
            // Setting the same array instance again does not re-run this.
            set
            {
                if (_variation != value)
                {
                    _variation = value;
                    OnPropertyChanged("Variation");
                    if (_variation != null && _variation.Count() > 0)
                    {
                        foreach (EbayItemVariation item in _variation)
                        {
                            // Uses ItemID as it is at this moment. Set ItemID before Variation, or
                            // the variations are verified with the wrong mode.
                            item.Verify(string.IsNullOrWhiteSpace(this.ItemID));
                        }
                    }
                }
            }
        }
        private EbayItemAttr[] _variationSpecificsSet;
        /// <summary>
        /// Gets or sets the variation specifics set.
        /// </summary>
        /// <value>
        /// The variation specifics set.
        /// </value>
        public EbayItemAttr[] VariationSpecificsSet
        {
            get
            {
                return _variationSpecificsSet;
            }
            set
            {
                if (_variationSpecificsSet != value)
                {
                    _variationSpecificsSet = value;
                    this.OnPropertyChanged("VariationSpecificsSet");
                }
            }
        }
        private long _watchCount;
        /// <summary>
        /// Gets or sets the watch count.
        /// </summary>
        /// <value>
        /// The watch count.
        /// </value>
        public long WatchCount
        {
            get
            {
                return _watchCount;
            }
            set
            {
                if (_watchCount != value)
                {
                    _watchCount = value;
                    this.OnPropertyChanged("WatchCount");
                }
            }
        }
        private long _paymentProfileID;
        /// <summary>
        /// Gets or sets the payment profile ID.
        /// </summary>
        /// <value>
        /// The payment profile ID.
        /// </value>
        public long PaymentProfileID
        {
            get
            {
                return _paymentProfileID;
            }
            set
            {
                if (_paymentProfileID != value)
                {
                    _paymentProfileID = value;
                    this.OnPropertyChanged("PaymentProfileID");
                }
            }
        }
        private string _paymentProfileName;
        /// <summary>
        /// Gets or sets the name of the payment profile.
        /// </summary>
        /// <value>
        /// The name of the payment profile.
        /// </value>
        public string PaymentProfileName
        {
            get
            {
                return _paymentProfileName;
            }
            set
            {
                if (_paymentProfileName != value)
                {
                    _paymentProfileName = value;
                    this.OnPropertyChanged("PaymentProfileName");
                }
            }
        }
        private long _returnProfileID;
        /// <summary>
        /// Gets or sets the return profile ID.
        /// </summary>
        /// <value>
        /// The return profile ID.
        /// </value>
        public long ReturnProfileID
        {
            get
            {
                return _returnProfileID;
            }
            set
            {
                if (_returnProfileID != value)
                {
                    _returnProfileID = value;
                    this.OnPropertyChanged("ReturnProfileID");
                }
            }
        }
        private string _returnProfileName;
        /// <summary>
        /// Gets or sets the name of the return profile.
        /// </summary>
        /// <value>
        /// The name of the return profile.
        /// </value>
        public string ReturnProfileName
        {
            get
            {
                return _returnProfileName;
            }
            set
            {
                if (_returnProfileName != value)
                {
                    _returnProfileName = value;
                    this.OnPropertyChanged("ReturnProfileName");
                }
            }
        }
        private long _shippingProfileID;
        /// <summary>
        /// Gets or sets the shipping profile ID.
        /// </summary>
        /// <value>
        /// The shipping profile ID.
        /// </value>
        public long ShippingProfileID
        {
            get
            {
                return _shippingProfileID;
            }
            set
            {
                if (_shippingProfileID != value)
                {
                    _shippingProfileID = value;
                    this.OnPropertyChanged("ShippingProfileID");
                }
            }
        }
        private string _shippingProfileName;
        /// <summary>
        /// Gets or sets the name of the shipping profile.
        /// </summary>
        /// <value>
        /// The name of the shipping profile.
        /// </value>
        public string ShippingProfileName
        {
            get
            {
                return _shippingProfileName;
            }
            set
            {
                if (_shippingProfileName != value)
                {
                    _shippingProfileName = value;
                    this.OnPropertyChanged("ShippingProfileName");
                }
            }
        }

        private DateTime _localUpdateTime;
        /// <summary>
        /// Gets or sets the local update time.
        /// </summary>
        /// <value>
        /// The local update time.
        /// </value>
        public DateTime LocalUpdateTime
        {
            get
            {
                return _localUpdateTime;
            }
            set
            {
                if (_localUpdateTime != value)
                {
                    _localUpdateTime = value;
                    this.OnPropertyChanged("LocalUpdateTime");
                }
            }
        }
        private UploadMessageType _uploadMessage;
        /// <summary>
        /// Gets or sets the upload message.
        /// </summary>
        /// <value>
        /// The upload message.
        /// </value>
        public UploadMessageType UploadMessage
        {
            get
            {
                return _uploadMessage;
            }
            set
            {
                if (_uploadMessage != value)
                {
                    _uploadMessage = value;
                    this.OnPropertyChanged("UploadMessage");
                }
            }
        }
        private EbayErrorMessage[] _errors;
        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        public EbayErrorMessage[] Errors
        {
            get
            {
                return _errors;
            }
            set
            {
                if (_errors != value)
                {
                    _errors = value;
                    this.OnPropertyChanged("Errors");
                }
            }
        }
        private bool _outOfStockControl;
        /// <summary>
        /// Gets or sets a value indicating whether [out of stock control].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [out of stock control]; otherwise, <c>false</c>.
        /// </value>
        public bool OutOfStockControl
        {
            get
            {
                return _outOfStockControl;
            }
            set
            {
                if (_outOfStockControl != value)
                {
                    _outOfStockControl = value;
                    this.OnPropertyChanged("OutOfStockControl");
                }
            }
        }
        private int _daysToFullPayment;
        /// <summary>
        /// Gets or sets the days to full payment.
        /// </summary>
        /// <value>
        /// The days to full payment.
        /// </value>
        public int DaysToFullPayment
        {
            get
            {
                return _daysToFullPayment;
            }
            set
            {
                if (_daysToFullPayment != value)
                {
                    _daysToFullPayment = value;
                    this.OnPropertyChanged("DaysToFullPayment");
                }
            }
        }
        private EbayProductListingDetails _productListingDetails;
        /// <summary>
        /// Gets or sets the product listing details.
        /// </summary>
        /// <value>
        /// The product listing details.
        /// </value>
        public EbayProductListingDetails ProductListingDetails
        {
            get
            {
                return _productListingDetails;
            }
            set
            {
                if (_productListingDetails != value)
                {
                    _productListingDetails = value;
                    this.OnPropertyChanged("ProductListingDetails");
                }
            }
        }
        private string _sellerProvidedTitle;
        /// <summary>
        /// Gets or sets the seller provided title.
        /// </summary>
        /// <value>
        /// The seller provided title.
        /// </value>
        public string SellerProvidedTitle
        {
            get
            {
                return _sellerProvidedTitle;
            }
            set
            {
                if (_sellerProvidedTitle != value)
                {
                    _sellerProvidedTitle = value;
                    this.OnPropertyChanged("SellerProvidedTitle");
                }
            }
        }
        private EbaySkypeContactOptionCode[] _skypeContactOption;
        /// <summary>
        /// Gets or sets the skype contact option.
        /// </summary>
        /// <value>
        /// The skype contact option.
        /// </value>
        public EbaySkypeContactOptionCode[] SkypeContactOption
        {
            get
            {
                return _skypeContactOption;
            }
            set
            {
                if (_skypeContactOption != value)
                {
                    _skypeContactOption = value;
                    this.OnPropertyChanged("SkypeContactOption");
                }
            }
        }
        private bool _skypeEnabled;
        /// <summary>
        /// Gets or sets a value indicating whether [skype enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [skype enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool SkypeEnabled
        {
            get
            {
                return _skypeEnabled;
            }
            set
            {
                if (_skypeEnabled != value)
                {
                    _skypeEnabled = value;
                    this.OnPropertyChanged("SkypeEnabled");
                }
            }
        }
        private string _skypeID;
        /// <summary>
        /// Gets or sets the skype ID.
        /// </summary>
        /// <value>
        /// The skype ID.
        /// </value>
        public string SkypeID
        {
            get
            {
                return _skypeID;
            }
            set
            {
                if (_skypeID != value)
                {
                    _skypeID = value;
                    this.OnPropertyChanged("SkypeID");
                }
            }
        }
        private string _taxCategory;
        /// <summary>
        /// Gets or sets the tax category.
        /// </summary>
        /// <value>
        /// The tax category.
        /// </value>
        public string TaxCategory
        {
            get
            {
                return _taxCategory;
            }
            set
            {
                if (_taxCategory != value)
                {
                    _taxCategory = value;
                    this.OnPropertyChanged("TaxCategory");
                }
            }
        }
        private bool _useRecommendedProduct;
        /// <summary>
        /// Gets or sets a value indicating whether [use recommended product].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use recommended product]; otherwise, <c>false</c>.
        /// </value>
        public bool UseRecommendedProduct
        {
            get
            {
                return _useRecommendedProduct;
            }
            set
            {
                if (_useRecommendedProduct != value)
                {
                    _useRecommendedProduct = value;
                    this.OnPropertyChanged("UseRecommendedProduct");
                }
            }
        }
        private bool _useTaxTable;
        /// <summary>
        /// Gets or sets a value indicating whether [use tax table].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use tax table]; otherwise, <c>false</c>.
        /// </value>
        public bool UseTaxTable
        {
            get
            {
                return _useTaxTable;
            }
            set
            {
                if (_useTaxTable != value)
                {
                    _useTaxTable = value;
                    this.OnPropertyChanged("UseTaxTable");
                }
            }
        }
        private double _totalFee;
        /// <summary>
        /// Gets or sets the total fee.
        /// </summary>
        /// <value>
        /// The total fee.
        /// </value>
        public double TotalFee
        {
            get
            {
                return _totalFee;
            }
            set
            {
                if (_totalFee != value)
                {
                    _totalFee = value;
                    this.OnPropertyChanged("TotalFee");
                }
            }
        }
        private EbayUploadFee[] _fee;
        /// <summary>
        /// Gets or sets the fee.
        /// </summary>
        /// <value>
        /// The fee.
        /// </value>
        public EbayUploadFee[] Fee
        {
            get
            {
                return _fee;
            }
            set
            {
                if (_fee != value)
                {
                    _fee = value;
                    this.OnPropertyChanged("Fee");
                }
            }
        }
        private long _storeCategory2ID;
        /// <summary>
        /// Gets or sets the store category2 ID.
        /// </summary>
        /// <value>
        /// The store category2 ID.
        /// </value>
        public long StoreCategory2ID
        {
            get
            {
                return _storeCategory2ID;
            }
            set
            {
                if (_storeCategory2ID != value)
                {
                    _storeCategory2ID = value;
                    this.OnPropertyChanged("StoreCategory2ID");
                }
            }
        }
        private long _storeCategoryID;
        /// <summary>
        /// Gets or sets the store category ID.
        /// </summary>
        /// <value>
        /// The store category ID.
        /// </value>
        public long StoreCategoryID
        {
            get
            {
                return _storeCategoryID;
            }
            set
            {
                if (_storeCategoryID != value)
                {
                    _storeCategoryID = value;
                    this.OnPropertyChanged("StoreCategoryID");
                }
            }
        }
        private int _siteID;
        /// <summary>
        /// Gets or sets the site ID.
        /// </summary>
        /// <value>
        /// The site ID.
        /// </value>
        public int SiteID
        {
            get
            {
                return _siteID;
            }
            set
            {
                if (_siteID != value)
                {
                    _siteID = value;
                    this.OnPropertyChanged("SiteID");
                }
            }
        }

        private ProductOnLineStatus _listingStatus;
        /// <summary>
        /// 产品在线状态
        /// </summary>
        public ProductOnLineStatus ListingStatus
        {
            get
            {
                return _listingStatus;
            }
            set
            {
                if (_listingStatus != value)
                {
                    _listingStatus = value;
                    this.OnPropertyChanged("ListingStatus");
                }
            }
        }

        private ProductLocalStatus _localStatus;

        public ProductLocalStatus LocalStatus
        {
            get
            {
                return _localStatus;
            }
            set
            {
                if (_localStatus != value)
                {
                    _localStatus = value;
                    OnPropertyChanged("LocalStatus");
                }
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        private ObservableCollection<EbayItemAttr> _customAttributes;
        /// <summary>
        /// Gets or sets the custom attributes.
        /// </summary>
        /// <value>
        /// The custom attributes.
        /// </value>
        public ObservableCollection<EbayItemAttr> CustomAttributes
        {
            get
            {
                return _customAttributes;
            }
            // Unlike the other setters, this one raises the change even when the same collection
            // is assigned again. Reassigning the same instance therefore still makes bound views
            // refresh and re-validate the attributes.
            set
            {
                if (_customAttributes != value)
                {
                    _customAttributes = value;
                }
                OnPropertyChanged("CustomAttributes");
            }
        }

        /// <summary>
        /// Merges an item's chosen attribute values into a name recommendation. Each value in
        /// itemAttr becomes a selected entry, and the selected entries are placed ahead of the
        /// recommendation's existing suggestions. The recommendation object passed in is changed in
        /// place and also returned through data. Example: if itemAttr holds ["Red"] and the
        /// recommendation already suggests ["Blue","Red"], the result is [Red(selected), Blue,
        /// Red]; duplicates are not removed.
        /// </summary>
        public static EbayValueRecommendationType[] ItemAtrrConversionValueRecommendation(EbayNameRecommendationType oneAttr, EbayItemAttr itemAttr, List<EbayValueRecommendationType> lsValueRecommendation, out EbayNameRecommendationType data)
        {
            data = oneAttr;
            data.Name = itemAttr.Name;
            // itemAttr.Value and data.ValueRecommendation must not be null, or this throws.
            // lsValueRecommendation is the caller's list, so the added entries stay in it after
            // the call.
            foreach (var value in itemAttr.Value)
            {
                lsValueRecommendation.Add(new EbayValueRecommendationType(data) { Value = value, IsSelect = true });
            }
            List<EbayValueRecommendationType> lsItems = new List<EbayValueRecommendationType>();
            lsItems.AddRange(lsValueRecommendation);
            lsItems.AddRange(data.ValueRecommendation);
            data.ValueRecommendation = lsItems.ToArray();
            return data.ValueRecommendation;
        }

        /// <summary>
        /// The reverse of the conversion above. Each recommendation becomes one attribute that
        /// holds only its selected values and points back to the product. A recommendation with
        /// nothing selected still yields an attribute with an empty value array. A null or empty
        /// input gives an empty array, never null.
        /// </summary>
        public static EbayItemAttr[] ValueRecommendationConversionItemAtrr(EbayNameRecommendationType[] lsNameRecommendation, EbayItemBusinessProduct product)
        {
            List<EbayItemAttr> lsAttrs = new List<EbayItemAttr>();
            if (lsNameRecommendation != null && lsNameRecommendation.Length > 0)
            {
                foreach (var recommendation in lsNameRecommendation)
                {
                    EbayItemAttr attr = new EbayItemAttr();
                    List<string> lsItems = new List<string>();
                    // Where always returns a sequence, so the array is never null. The check below
                    // never skips the loop. A null ValueRecommendation throws here.
                    var values = recommendation.ValueRecommendation.Where(val => val.IsSelect).ToArray();
                    if (values != null)
                    {
                        foreach (var item in values)
                        {
                            lsItems.Add(item.Value);
                        }
                    }
                    attr.Value = lsItems.ToArray();
                    attr.Name = recommendation.Name;
                    attr.Product = product;
                    lsAttrs.Add(attr);
                }
            }
            return lsAttrs.ToArray();
        }

        /// <summary>
        /// Appends the custom attributes after the item specifics and keeps only attributes that
        /// have at least one value. The result replaces ItemSpecifics and raises its change. It
        /// does nothing when CustomAttributes is null. ItemSpecifics must not be null when
        /// CustomAttributes is set. Example: 3 specifics plus 2 custom attributes, where one custom
        /// attribute has no values, gives 4.
        /// </summary>
        public void AttributesMerge()
        {
            if (this.CustomAttributes != null)
            {
                var lsAttr = new EbayItemAttr[this.ItemSpecifics.Length + this.CustomAttributes.Count()];
                this.ItemSpecifics.CopyTo(lsAttr, 0);
                this.CustomAttributes.ToArray().CopyTo(lsAttr, this.ItemSpecifics.Length);
                // This filter also drops empty item specifics, not only empty custom attributes.
                // Calling the method twice appends the custom attributes a second time.
                ItemSpecifics = lsAttr.Where(a => a.Value != null && a.Value.Length > 0).Select(a => a).ToArray();
            }
        }

        /// <summary>
        /// Copies the package size, weight and type from ShippingPackageDetails into
        /// ShippingDetails. Call it before ShippingDetails is sent or validated, because edits go
        /// into ShippingPackageDetails. Both objects must be non-null.
        /// </summary>
        public void SetShippingDetails()
        {
            ShippingDetails.PackageDepth = ShippingPackageDetails.PackageDepth;
            ShippingDetails.PackageLength = ShippingPackageDetails.PackageLength;
            ShippingDetails.PackageWidth = ShippingPackageDetails.PackageWidth;
            ShippingDetails.ShippingPackage = ShippingPackageDetails.ShippingPackage;
            ShippingDetails.ShippingIrregular = ShippingPackageDetails.ShippingIrregular;
            ShippingDetails.MeasurementUnit = ShippingPackageDetails.MeasurementUnit;
            ShippingDetails.WeightMajor = ShippingPackageDetails.WeightMajor;
            ShippingDetails.WeightMinor = ShippingPackageDetails.WeightMinor;
        }

        /// <summary>
        /// Collects the result of every per-property check into one text, one message per line,
        /// leaving out empty results. It is empty when all listed checks pass. A property left out
        /// of this list is never part of the overall error, even if the indexer has a case for it.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> msg = new List<string>();
                msg.Add(this["Title"]);
                msg.Add(this["SubTitle"]);
                msg.Add(this["Description"]);
                msg.Add(this["ConditionDescription"]);
                msg.Add(this["StartPrice"]);
                msg.Add(this["BestOfferAutoAcceptPrice"]);
                msg.Add(this["MinimumBestOfferPrice"]);
                msg.Add(this["BuyItNowPrice"]);
                msg.Add(this["ListingDuration"]);
                msg.Add(this["Location"]);
                msg.Add(this["VariationSpecificsSet"]);
                msg.Add(this["LotSize"]);
                msg.Add(this["PaymentMethods"]);
                msg.Add(this["PayPalEmailAddress"]);
                msg.Add(this["Quantity"]);
                msg.Add(this["ReservePrice"]);
                msg.Add(this["DispatchTimeMax"]);
                msg.Add(this["ConditionID"]);
                msg.Add(this["ShippingDetails"]);
                msg.Add(this["Variation"]);
                msg.Add(this["ReturnPolicy"]);
                msg.Add(this["SKU"]);
                msg.Add(this["CustomAttributes"]);
                return string.Join(System.Environment.NewLine, msg.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Checks the address against the pattern only; it does not check that the account exists.
        /// The top-level domain must be 2 or 3 letters, so an address ending in a longer domain is
        /// rejected. A null argument throws, so callers check for blank first.
        /// </summary>
        public static bool VerifyPaypalEmail(string paypalEmail)
        {
            return Regex.IsMatch(paypalEmail, "^([a-zA-Z0-9]+[_|\\-|\\.]?)*[a-zA-Z0-9]+@([a-zA-Z0-9]+[_|\\-|\\.]?)*[a-zA-Z0-9]+\\.[a-zA-Z]{2,3}$");
        }
        /// <summary>
        /// The per-property rule used by bound views and by Error. An unknown or null name gives an
        /// empty string, which means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName != null)
                {
                    switch (columnName)
                    {
                        case "Title":
                            if (string.IsNullOrWhiteSpace(this.Title))
                            {
                                return Lang.ProductTitleNotNull;
                            }
                            else if (this.Title.Length > 80)
                            {
                                return string.Format(Lang.ProductTitleMaxLength, "商品标题", 80);
                            }
                            break;
                        case "SubTitle":
                            if (!string.IsNullOrWhiteSpace(SubTitle) && SubTitle.Length > 55)
                            {
                                return Lang.PooductSubTitleMaxLength;
                            }
                            break;
                        case "Description":
                            if (string.IsNullOrWhiteSpace(Description))
                            {
                                return Lang.productDescriptionNotNull;
                            }
                            else if (Description.Length > 500000)
                            {
                                return Lang.ProductDescriptionMaxLength;
                            }
                            break;
                        case "ConditionDescription":
                            if (!string.IsNullOrWhiteSpace(ConditionDescription) && ConditionDescription.Length > 1000)
                            {
                                return Lang.ConditionDescriptionMaxLength;
                            }
                            break;
                        case "StartPrice":
                            // A start price is required only for auction and fixed-price listings.
                            // Other listing types may keep zero.
                            if ((this.ListingType == EbayListingTypeCode.Chinese || this.ListingType == EbayListingTypeCode.FixedPriceItem) && this.StartPrice <= 0)
                            {
                                return Lang.StartPriceNotNull;
                            }
                            break;
                        case "BestOfferAutoAcceptPrice":
                            // Zero means no auto-accept price. Any positive value must be strictly
                            // below the start price.
                            if (this.BestOfferAutoAcceptPrice > 0 && this.BestOfferAutoAcceptPrice >= this.StartPrice)
                            {
                                return Lang.BestOfferAutoAcceptPriceNoAboveStartPrice;
                            }
                            break;
                        case "MinimumBestOfferPrice":
                            // When set, the minimum offer must be below both the start price and
                            // the auto-accept price. If no auto-accept price is set (0), any
                            // positive minimum fails the second test. Example: a start price of
                            // 10, an auto-accept price of 0 and a minimum of 5 is rejected.
                            if (this.MinimumBestOfferPrice > 0)
                            {
                                if (this.MinimumBestOfferPrice >= this.StartPrice)
                                {
                                    return Lang.BestOfferAutoAcceptPriceNoAboveStartPrice;
                                }
                                else if (this.MinimumBestOfferPrice >= this.BestOfferAutoAcceptPrice)
                                {
                                    return Lang.MinimumBestOfferPriceNoAboveBastPrice;
                                }
                            }
                            break;
                        case "BuyItNowPrice":
                            // Zero means no Buy It Now price. A positive value must be strictly
                            // above both the start price and the reserve price.
                            if (this.BuyItNowPrice > 0)
                            {

                                if (this.BuyItNowPrice <= this.StartPrice)
                                {
                                    return Lang.BuyItNowPriceNoBelowStartPrice;
                                }
                                else if (this.BuyItNowPrice <= this.ReservePrice)
                                {
                                    return Lang.BuyItNowPriceNoBelowReserPrice;
                                }
                            }
                            break;
                        case "ListingDuration":
                            if (string.IsNullOrWhiteSpace(ListingDuration))
                            {
                                return Lang.ListingDurationNotNull;
                            }
                            break;
                        case "Location":
                            if (string.IsNullOrWhiteSpace(Location))
                            {
                                return Lang.LocationNotNull;
                            }
                            break;
                        case "LotSize":
                            if (LotSize > 100000)
                            {
                                return Lang.LotSize;
                            }
                            break;
                        case "PaymentMethods":
                            if (PaymentMethods == null || PaymentMethods.Length == 0)
                            {
                                return Lang.PaymentMethodsNotNull;
                            }
                            break;
                        case "PayPalEmailAddress":
                            if (!string.IsNullOrWhiteSpace(PayPalEmailAddress) && !VerifyPaypalEmail(PayPalEmailAddress))
                            {
                                return Lang.PayPalEmailAddressNotNull;
                            }
                            break;
                        case "Quantity":
                            // An auction listing must have exactly one item. A fixed-price listing
                            // needs at least one. Other listing types are not checked.
                            if (this.ListingType == EbayListingTypeCode.Chinese)
                            {
                                if (Quantity != 1)
                                {
                                    return Lang.AuctionOnlyOne;
                                }
                            }
                            else if (this.ListingType == EbayListingTypeCode.FixedPriceItem)
                            {
                                if (this.Quantity <= 0)
                                {
                                    return Lang.QuantityNotNull;
                                }
                            }
                            break;
                        case "ReservePrice":
                            // Zero means no reserve. A positive reserve must be strictly above the
                            // start price.
                            if (this.ReservePrice > 0 && this.ReservePrice <= this.StartPrice)
                            {
                                return Lang.ReservePriceNoBelowStartPrice;
                            }
                            break;
                        case "VariationSpecificsSet":
                            // Variation specifics are required only for Multiattribute listings.
                            if (this.ListingType == EbayListingTypeCode.Multiattribute)
                            {
                                if (VariationSpecificsSet == null || VariationSpecificsSet.Length == 0)
                                {
                                    return Lang.VariationSpecificsSetNotNull;
                                }
                            }
                            break;
                        case "DispatchTimeMax":
                            if (!DispatchTimeMax.HasValue)
                            {
                                return Lang.DispatchTimeMaxNotNull;
                            }
                            break;
                        case "ConditionID":
                            // The condition is checked only after VerifyConditionID(true), so a
                            // zero ConditionID passes until then.
                            if (this._isVerifyConditionID && this.ConditionID <= 0)
                            {
                                return Lang.ConditionIDNotNull;
                            }
                            break;
                        case "ShippingDetails":
                            // Gathers the errors of the shipping details and of each domestic and
                            // international option. It returns an empty string when none of them
                            // report an error. A null ShippingDetails passes.
                            if (ShippingDetails != null)
                            {
                                List<string> msg = new List<string>();
                                if (!string.IsNullOrWhiteSpace(ShippingDetails.Error))
                                {
                                    msg.Add(ShippingDetails.Error);
                                }

                                if (ShippingDetails.ShippingServiceOptions != null && ShippingDetails.ShippingServiceOptions.Count() > 0)
                                {
                                    foreach (EbayItemShippingServiceOptions item in ShippingDetails.ShippingServiceOptions)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.Error))
                                        {
                                            msg.Add(item.Error);
                                        }
                                    }
                                }
                                if (ShippingDetails.InternationalShippingServiceOption != null && ShippingDetails.InternationalShippingServiceOption.Count() > 0)
                                {
                                    foreach (EbayItemInternationalShippingServiceOptions item in ShippingDetails.InternationalShippingServiceOption)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.Error))
                                        {
                                            msg.Add(item.Error);
                                        }
                                    }
                                }
                                return string.Join(System.Environment.NewLine, msg);
                            }
                            break;
                        case "Variation":
                            // Variations are validated only for a listing that is not active and
                            // has no ItemID yet. Listings already online skip these checks.
                            if (ListingStatus != ProductOnLineStatus.Active && string.IsNullOrWhiteSpace(ItemID) && Variation != null && Variation.Count() > 0)
                            {
                                List<string> msg = new List<string>();
                                foreach (EbayItemVariation item in Variation)
                                {
                                    if (!string.IsNullOrWhiteSpace(item.Error))
                                    {
                                        msg.Add(item.Error);
                                    }
                                }
                                return string.Join(System.Environment.NewLine, msg);
                            }
                            break;
                        case "ReturnPolicy":
                            if (ReturnPolicy != null && !string.IsNullOrWhiteSpace(ReturnPolicy.Error))
                            {
                                return ReturnPolicy.Error;
                            }
                            break;
                        case "SKU":
                            if (!string.IsNullOrWhiteSpace(SKU) && SKU.Length > 50)
                            {
                                return string.Format(Lang.ProductTitleMaxLength, "SKU", 50);
                            }
                            break;
                        case "CustomAttributes":
                            if (CustomAttributes != null && CustomAttributes.Count() > 0)
                            {
                                List<string> msg = new List<string>();
                                foreach (var item in CustomAttributes)
                                {
                                    if (!string.IsNullOrWhiteSpace(item.Error))
                                    {
                                        msg.Add(item.Error);
                                    }
                                }
                                return string.Join(System.Environment.NewLine, msg);
                            }
                            break;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefers the marketplace ItemID. A listing that has not been uploaded falls back to
        /// ProductIdentity, which may itself be null.
        /// </summary>
        public string GetProductOnlineId()
        {
            if (!string.IsNullOrWhiteSpace(ItemID))
                return ItemID;
            else
                return ProductIdentity;
        }


        public int ShopId
        {
            get;
            set;
        }

        public string ProductIdentity
        {
            get;
            set;
        }

        /// <summary>
        /// This explicit implementation always reports ShopCommon, whatever ImportSoure holds.
        /// </summary>
        ShopType IPlatformProduct.FromShopType
        {
            get { return ShopType.Ebay; }
        }

        public ShopType ImportSoure { get; set; }
        public bool IsImport { get; set; }

        /// <summary>
        /// Subject is another name for Title. The setter ignores assigned values, so set Title
        /// instead.
        /// </summary>
        public string Subject
        {
            get
            {
                return Title;
            }
            set { }
        }


        public string Image
        {
            // Joins the picture URLs with commas. PictureDetails must be non-null, and its URL
            // list must be non-null too, or this throws.
            get { return string.Join(",", this.PictureDetails.ExternalPictureURL); }
        }

        public object Source
        {
            get;
            set;
        }
        public int? MutualCount
        {
            get;
            set;
        }
    }
}
