/*
 * Holds the editable model of one outgoing order and of its customs products, both raising change
 * notifications and reporting validation through IDataErrorInfo for data binding. An order is
 * built from a source order and copies receiver fields and products in Reset, which can be called
 * again to discard edits. Validation in the indexer depends on the company, with city, province
 * and phone rules relaxed for EmsHKGPost, and the order's product check forwards to each product's
 * own Error. Submission state lives in IsSubmitted and ErrorMessage, and HasErrorMessage is
 * derived from ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Ems
{
    /// <summary>
    /// Editable copy of a LogisticsOrder2; Number and Source stay tied to the source, while every
    /// other field can be changed without touching it.
    /// </summary>
    internal class EmsOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _contactName;
        private string _street1;
        private string _street2;
        private string _city;
        private string _province;
        private string _country;
        private string _tel;
        private string _mobile;
        private string _postcode;
        private string _email;
        private string _trackingNumber;
        private string _shippingType;
        private ObservableCollection<EmsOrderProduct> _containProducts;
        private bool _isSubmitted;
        private bool _hasErrorMessage;
        private string _errorMessage;
        /// <summary>
        /// The shop type argument is not stored; only the source and company are kept before Reset
        /// fills the fields.
        /// </summary>
        public EmsOrder(LogisticsOrder2 source, ShopType shopType, LogisticsCompany companay)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            Source = source;
            Companay = companay;
            Reset();
        }

        /// <summary>
        /// Copies the receiver fields from the source again, overwriting any edits. Country takes
        /// the English name and is normalised by its setter. ShippingType is cleared, so a kind
        /// must be chosen again after a reset.
        /// </summary>
        public void Reset()
        {
            ContactName = Source.Receiver.Name;
            Street1 = Source.Receiver.Street1;
            Street2 = Source.Receiver.Street2;
            City = Source.Receiver.City;
            Province = Source.Receiver.Province;
            Country = Source.Receiver.Country.NameEN;
            Tel = Source.Receiver.Tel;
            Mobile = Source.Receiver.Mobile;
            Email = Source.Receiver.Email;
            Postcode = Source.Receiver.Postcode;
            TrackingNumber = Source.OldLogistics.TrackingNumber;
            ShippingType = null;
            // Products are replaced only when the source has some; otherwise the current
            // collection is kept, which stays null on first construction.
            if (Source.Products != null && Source.Products.Count > 0)
            {
                // Each source product is wrapped in a new EmsOrderProduct, so edits to customs
                // values never reach the source products.
                ContainProducts = new System.Collections.ObjectModel.ObservableCollection<EmsOrderProduct>(Source.Products.Select(p => new EmsOrderProduct(p)).ToArray());
            }
        }

        public LogisticsCompany Companay { get; private set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Shared by all setters to raise PropertyChanged with the given name; nothing is raised
        /// when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Properties

        public LogisticsOrder2 Source { get; private set; }

        [Display(Name = "Number", ResourceType = typeof(Keywords))]
        public string Number
        {
            get
            {
                return Source.Number;
            }
        }

        [Display(Name = "ContactName", ResourceType = typeof(Keywords))]
        public string ContactName
        {
            get
            {
                return _contactName;
            }
            set
            {
                if (_contactName != value)
                {
                    _contactName = value;
                    OnPropertyChanged("ContactName");
                }
            }
        }

        [Display(Name = "Street", ResourceType = typeof(Keywords))]
        public string Street1
        {
            get
            {
                return _street1;
            }
            set
            {
                if (_street1 != value)
                {
                    _street1 = value;
                    OnPropertyChanged("Street1");
                }
            }
        }

        public string Street2
        {
            get
            {
                return _street2;
            }
            set
            {
                if (_street2 != value)
                {
                    _street2 = value;
                    OnPropertyChanged("Street2");
                }
            }
        }

        [Display(Name = "City", ResourceType = typeof(Keywords))]
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        [Display(Name = "Province", ResourceType = typeof(Keywords))]
        public string Province
        {
            get
            {
                return _province;
            }
            set
            {
                if (_province != value)
                {
                    _province = value;
                    OnPropertyChanged("Province");
                }
            }
        }

        [Display(Name = "Country", ResourceType = typeof(Keywords))]
        public string Country
        {
            get
            {
                return _country;
            }
            // Non-blank values are stored trimmed and upper-cased, e.g. " us " becomes "US"; null
            // or whitespace is stored as given.
            set
            {
                if (_country != value)
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        _country = value;
                    }
                    else
                    {
                        _country = value.Trim().ToUpper();
                    }
                    OnPropertyChanged("Country");
                }
            }
        }

        [Display(Name = "Phone", ResourceType = typeof(Keywords))]
        public string Tel
        {
            get
            {
                return _tel;
            }
            set
            {
                if (_tel != value)
                {
                    _tel = value;
                    OnPropertyChanged("Tel");
                }
            }
        }

        [Display(Name = "Mobile", ResourceType = typeof(Keywords))]
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged("Mobile");
                }
            }
        }

        [Display(Name = "Postcode", ResourceType = typeof(Keywords))]
        public string Postcode
        {
            get
            {
                return _postcode;
            }
            set
            {
                if (_postcode != value)
                {
                    _postcode = value;
                    OnPropertyChanged("Postcode");
                }
            }
        }

        [Display(Name = "Email", ResourceType = typeof(Keywords))]
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        [Display(Name = "TrackingNumber", ResourceType = typeof(Keywords))]
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            // Normalised like Country: trimmed and upper-cased unless blank, e.g. " ee123cn "
            // becomes "EE123CN".
            set
            {
                if (_trackingNumber != value)
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        _trackingNumber = value;
                    }
                    else
                    {
                        _trackingNumber = value.Trim().ToUpper();
                    }
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        [Display(Name = "ShippingType", ResourceType = typeof(Keywords))]
        public string ShippingType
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

        public ObservableCollection<EmsOrderProduct> ContainProducts
        {
            get
            {
                return _containProducts;
            }
            set
            {
                if (_containProducts != value)
                {
                    _containProducts = value;
                    OnPropertyChanged("ContainProducts");
                }
            }
        }

        /// <summary>
        /// Becoming true clears ErrorMessage, which in turn resets HasErrorMessage; setting it back
        /// to false leaves the message alone.
        /// </summary>
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                    if (value)
                    {
                        ErrorMessage = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Derived from ErrorMessage and set only by its setter, so the two never disagree.
        /// </summary>
        public bool HasErrorMessage
        {
            get { return _hasErrorMessage; }
            private set
            {
                if (_hasErrorMessage != value)
                {
                    _hasErrorMessage = value;
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // HasErrorMessage is updated before ErrorMessage is announced, so a handler for either
            // change already sees both values consistent.
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    HasErrorMessage = !string.IsNullOrWhiteSpace(value);
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Collects the messages of the listed columns and joins them with "、"; returns null, not
        /// an empty string, when all pass. ShippingType is not in the list, so it is checked only
        /// when it is asked for by name through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>(new string[]
                {
                    this["Number"],
                    this["ContactName"],
                    this["Street1"],
                    this["Street2"],
                    this["City"],
                    this["Province"],
                    this["Country"],
                    this["Postcode"],
                    this["Tel"],
                    this["ContainProducts"]
                });
                errors.RemoveAll((e) => string.IsNullOrEmpty(e));
                if (errors.Count > 0)
                {
                    return string.Join("、", errors);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the message for one column, or an empty string when it passes or the name is
        /// unknown. Paired columns share a rule: Street1 and Street2 fail only when both are empty,
        /// and Tel and Mobile fail only when both are missing.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Number":
                        {
                            if (string.IsNullOrEmpty(Number))
                            {
                                return string.Format(Formats.NotNull, Keywords.Number);
                            }
                        }
                        break;
                    case "ShippingType":
                        {
                            if (string.IsNullOrEmpty(ShippingType))
                            {
                                return string.Format(Formats.NotNull, Keywords.ShippingType);
                            }
                        }
                        break;
                    case "ContactName":
                        {
                            if (string.IsNullOrEmpty(ContactName))
                            {
                                return string.Format(Formats.NotNull, Keywords.ContactName);
                            }
                        }
                        break;
                    case "Street1":
                    case "Street2":
                        {
                            if (string.IsNullOrEmpty(Street1) && string.IsNullOrEmpty(Street2))
                            {
                                return string.Format(Formats.NotNull, Keywords.Street);
                            }
                        }
                        break;
                    // City, Province and the phone pair are required for every company except
                    // EmsHKGPost.
                    case "City":
                        {
                            if (Companay != LogisticsCompany.EmsHKGPost && string.IsNullOrEmpty(City))
                            {
                                return string.Format(Formats.NotNull, Keywords.City);
                            }
                        }
                        break;
                    case "Province":
                        {
                            if (Companay != LogisticsCompany.EmsHKGPost && string.IsNullOrEmpty(Province))
                            {
                                return string.Format(Formats.NotNull, Keywords.Province);
                            }
                        }
                        break;
                    case "Country":
                        {
                            if (string.IsNullOrEmpty(Country))
                            {
                                return string.Format(Formats.NotNull, Keywords.Country);
                            }
                        }
                        break;
                    case "Tel":
                    case "Mobile":
                        {
                            // Tel counts as missing only when null or empty, while Mobile counts
                            // as missing when whitespace too, so a single space in Tel satisfies
                            // the rule.
                            if (Companay != LogisticsCompany.EmsHKGPost && string.IsNullOrEmpty(Tel) && string.IsNullOrWhiteSpace(Mobile))
                            {
                                return Lang.MustCompleteATelOrMobile;
                            }
                        }
                        break;
                    case "Postcode":
                        {
                            if (string.IsNullOrEmpty(Postcode))
                            {
                                return string.Format(Formats.NotNull, Keywords.Postcode);
                            }
                        }
                        break;
                    // Returns the first product's error only; products after it are not reported
                    // until that one is fixed.
                    case "ContainProducts":
                        {
                            if (ContainProducts != null)
                            {
                                foreach (var item in ContainProducts)
                                {
                                    var err = item.Error;
                                    if (!string.IsNullOrWhiteSpace(err))
                                        return err;
                                }
                            }
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }

    /// <summary>
    /// Customs declaration line for one product, edited in the customs list and written into the
    /// order XML.
    /// </summary>
    public class EmsOrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _declareNameEn;
        private string _declareNameCn;
        private double _declarePrice;
        private int _declareQuantity;
        private double _declareWeight;

        /// <summary>
        /// DeclarePrice is the line total, the unit declared value times quantity: value 2.5 with
        /// quantity 4 gives 10. Without a declared value the price is 0, which then fails the
        /// greater-than-zero check. A missing weight defaults to 0.3 per unit.
        /// </summary>
        public EmsOrderProduct(LogisticsProduct2 source)
        {
            DeclareNameEn = source.TradeNameEn;
            DeclareNameCn = source.TradeNameCn;
            if (source.DeclareValue.HasValue)
            {
                DeclarePrice = source.DeclareValue.Value * source.Quantity;
            }
            else
            {
                DeclarePrice = 0;
            }
            DeclareQuantity = source.Quantity;
            DeclareWeight = source.DeclareWeight.HasValue ? source.DeclareWeight.Value : 0.3;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Property

        [Display(Name = "DeclareNameEn", ResourceType = typeof(Keywords))]
        public string DeclareNameEn
        {
            get
            {
                return _declareNameEn;
            }
            set
            {
                if (_declareNameEn != value)
                {
                    _declareNameEn = value;
                    OnPropertyChanged("DeclareNameEn");
                }
            }
        }

        [Display(Name = "DeclareNameCn", ResourceType = typeof(Keywords))]
        public string DeclareNameCn
        {
            get
            {
                return _declareNameCn;
            }
            set
            {
                if (_declareNameCn != value)
                {
                    _declareNameCn = value;
                    OnPropertyChanged("DeclareNameCn");
                }
            }
        }

        [Display(Name = "DeclarePrice", ResourceType = typeof(Keywords))]
        public double DeclarePrice
        {
            get
            {
                return _declarePrice;
            }
            set
            {
                if (_declarePrice != value)
                {
                    _declarePrice = value;
                    OnPropertyChanged("DeclarePrice");
                }
            }
        }

        [Display(Name = "DeclareQuantity", ResourceType = typeof(Keywords))]
        public int DeclareQuantity
        {
            get
            {
                return _declareQuantity;
            }
            set
            {
                if (_declareQuantity != value)
                {
                    _declareQuantity = value;
                    OnPropertyChanged("DeclareQuantity");
                }
            }
        }

        [Display(Name = "DeclareWeight", ResourceType = typeof(Keywords))]
        public double DeclareWeight
        {
            get
            {
                return _declareWeight;
            }
            set
            {
                if (_declareWeight != value)
                {
                    _declareWeight = value;
                    OnPropertyChanged("DeclareWeight");
                }
            }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Same pattern as the order's Error: messages joined with "、", or null when none.
        /// DeclareNameCn and DeclareWeight are not validated.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>(new string[]
                {
                    this["DeclareNameEn"],
                    this["DeclarePrice"],
                    this["DeclareQuantity"]
                });
                errors.RemoveAll((e) => string.IsNullOrEmpty(e));
                if (errors.Count > 0)
                {
                    return string.Join("、", errors);
                }
                return null;
            }
        }

        /// <summary>
        /// Price and quantity must be strictly positive and the English name non-empty; any other
        /// column name passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DeclareNameEn":
                        {
                            if (string.IsNullOrEmpty(DeclareNameEn))
                            {
                                return string.Format(Formats.NotNull, Keywords.DeclareNameEn);
                            }
                        }
                        break;
                    case "DeclarePrice":
                        {
                            if (DeclarePrice <= 0)
                            {
                                return string.Format(Formats.GreaterThanZero, Keywords.DeclarePrice);
                            }
                        }
                        break;
                    case "DeclareQuantity":
                        {
                            if (DeclareQuantity <= 0)
                            {
                                return string.Format(Formats.GreaterThanZero, Keywords.DeclareQuantity);
                            }
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
