/*
 * Models one order being prepared for submission as an editable, bindable object. The constructor
 * keeps the host's LogisticsOrder2 as Source and copies receiver, weight, country and product data
 * from it through reset. reset can be called again to discard edits to those fields. Each property
 * setter raises PropertyChanged only when the value actually changes. IDataErrorInfo is served by
 * the string indexer, which checks one field at a time, and by Error, which gathers those messages
 * into one text; an empty result means the order passes the checks.
 */
using System;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.BLL;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.E56
{
    public class Order : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing store for the explicitly implemented event; [NonSerialized] keeps the subscriber
        /// list out of field-based serialization.
        /// </summary>
        [NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

        /// <summary>
        /// Does nothing when no handler is attached; derived classes can override it to observe
        /// every change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _sellerAccountName;
        private string _orderId;
        private string _salesOrderId;
        private string _buyerId;
        private string _receiverName;
        private string _ddressLine1;
        private string _addressLine2;
        private Country2 _country;
        private string _state;
        private string _city;
        private string _postCode;
        private string _phoneNumber;
        private string _email;
        private TransportWay _shipWayCode;
        private int _quantitys;
        private string _sku;
        private string _title;
        private string _imgUrl;
        private string _currency;
        private TransportWay _customsType;
        private int _quantity;
        private string _discriptionEn;
        private string _descriptionCn;
        private float _weight;
        private float _price;
        private bool _isSubmitted;
        private ObservableCollection<OrderProduct> _containProduct;

        /// <summary>
        /// A null source is rejected at once, because reset dereferences Source and its Receiver
        /// without checks.
        /// </summary>
        public Order(LogisticsOrder2 data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // Source must be set before reset runs, since reset reads every value from it.
            this.Source = data;
            reset();
        }
        /// <summary>
        /// Overwrites only the fields taken from Source. ShipWayCode, CustomsType, SalesOrderId,
        /// SellerAccountName and the other user-entered fields keep their current values. Each
        /// assignment goes through its setter, so bound views see every field that changed.
        /// </summary>
        public void reset()
        {
            this.OrderId = Source.Number; //订单编号
            this.ReceiverName = Source.Receiver.Name;
            this.City = Source.Receiver.City;
            this.Email = Source.Receiver.Email;
            this.PhoneNumber = Source.Receiver.Mobile;
            // Falls back to the landline only when the mobile is null or empty. A whitespace-only
            // mobile is kept, and the PhoneNumber rule then reports it as missing.
            if (PhoneNumber == null || PhoneNumber == "")
                PhoneNumber = Source.Receiver.Tel;
            this.State = Source.Receiver.Province;
            this.PostCode = Source.Receiver.Postcode;
            this.AddressLine1 = Source.Receiver.Street1;
            this.AddressLine2 = Source.Receiver.Street2;
            // Converts through the value's text form, parsed with the current culture.
            this.Weight = float.Parse(Source.DeclareWeight.ToString());
            // Matched by country code against the shared list. With no match, Country becomes null
            // and the Country check reports it as required.
            this.Country = Country2Collection.Current.FirstOrDefault(p => p.Code == Source.Receiver.Country.Code);
            // With no products, the existing collection is left untouched: it stays null on first
            // construction, or keeps the previous list when reset is called again.
            if (Source.Products != null && Source.Products.Count > 0)
            {
                this.ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)).ToArray());
            }
            
        }
        public string SellerAccountName
        {
            get { return _sellerAccountName; }
            set
            {
                if (_sellerAccountName != value)
                {
                    _sellerAccountName = value;
                    OnPropertyChanged("SellerAccountName");
                }
            }
        }
        public string OrderId
        {
            get { return _orderId; }
            set
            {
                if (_orderId != value)
                {
                    _orderId = value;
                    OnPropertyChanged("OrderId");
                }
            }
        }
        public string SalesOrderId
        {
            get { return _salesOrderId; }
            set
            {
                if (_salesOrderId != value)
                {
                    _salesOrderId = value;
                    OnPropertyChanged("SalesOrderId");
                }
            }
        }
        public string BuyerId
        {
            get { return _buyerId; }
            set
            {
                if (_buyerId != value)
                {
                    _buyerId = value;
                    OnPropertyChanged("BuyerId");
                }
            }
        }
        public string ReceiverName
        {
            get { return _receiverName; }
            set
            {
                if (_receiverName != value)
                {
                    _receiverName = value;
                    OnPropertyChanged("ReceiverName");
                }
            }
        }

        public string AddressLine1
        {
            get { return _ddressLine1; }
            set
            {
                if (_ddressLine1 != value)
                {
                    _ddressLine1 = value;
                    OnPropertyChanged("AddressLine1");
                }
            }
        }
        public string AddressLine2
        {
            get { return _addressLine2; }
            set
            {
                if (_addressLine2 != value)
                {
                    _addressLine2 = value;
                    OnPropertyChanged("AddressLine2");
                }
            }
        }
        public Country2 Country
        {
            get { return _country; }
            set
            {
                // Compared as object references, so any == overload on Country2 is bypassed and a
                // different but equal instance still counts as a change.
                if ((object)_country != (object)value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }
        public string State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }
        public string PostCode
        {
            get { return _postCode; }
            set
            {
                if (_postCode != value)
                {
                    _postCode = value;
                    OnPropertyChanged("PostCode");
                }
            }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    OnPropertyChanged("PhoneNumber");
                }
            }
        }
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public TransportWay ShipWayCode
        {
            get { return _shipWayCode; }
            set
            {
                // Same reference comparison as Country, so re-selecting an equal but distinct
                // TransportWay still raises the event.
                if ((object)_shipWayCode != (object)value)
                {
                    _shipWayCode = value;
                    OnPropertyChanged("ShipWayCode");
                }
            }
        }
        /// <summary>
        /// Quantitys and Quantity are separate fields, and reset sets neither of them.
        /// </summary>
        public int Quantitys
        {
            get { return _quantitys; }
            set
            {
                if (_quantitys != value)
                {
                    _quantitys = value;
                    OnPropertyChanged("Quantitys");
                }
            }
        }
        public string Sku
        {
            get { return _sku; }
            set
            {
                if (_sku != value)
                {
                    _sku = value;
                    OnPropertyChanged("Sku");
                }
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string ImgUrl
        {
            get { return _imgUrl; }
            set
            {
                if (_imgUrl != value)
                {
                    _imgUrl = value;
                    OnPropertyChanged("ImgUrl");
                }
            }
        }
        public string Currency
        {
            get { return _currency; }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged("Currency");
                }
            }
        }

        public TransportWay CustomsType
        {
            get { return _customsType; }
            set
            {
                // Reference comparison again, independent of ShipWayCode even though both hold a
                // TransportWay.
                if ((object)_customsType != (object)value)
                {
                    _customsType = value;
                    OnPropertyChanged("CustomsType");
                }
            }
        }

        /// <summary>品类数</summary>
        public int Quantity
        {
            get { return _quantity; }
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }
        public string DiscriptionEn
        {
            get { return _discriptionEn; }
            set
            {
                if (_discriptionEn != value)
                {
                    _discriptionEn = value;
                    OnPropertyChanged("DiscriptionEn");
                }
            }
        }
        public string DescriptionCn
        {
            get { return _descriptionCn; }
            set
            {
                if (_descriptionCn != value)
                {
                    _descriptionCn = value;
                    OnPropertyChanged("DescriptionCn");
                }
            }
        }
        /// <summary>
        /// Single-precision weight for the whole order, set in reset from the declared weight; it
        /// is separate from the per-product weights in ContainProduct.
        /// </summary>
        public float Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
        public float Price
        {
            get { return _price; }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
        }
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises ContainProduct here; adding or removing items inside it
        /// is reported by the collection itself, not by this class.
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set
            {
                if (_containProduct != value)
                {
                    _containProduct = value;
                    OnPropertyChanged("ContainProduct");
                }
            }
        }

        /// <summary>
        /// Set only by the constructor; reset reads from it every time it runs.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        /// <summary>
        /// Joins the messages for the eight checked fields in the listed order, one per line,
        /// skipping empty ones. The product list is not validated here.
        /// </summary>
        public string Error
        {
            get
            {
                string[] str =new string[] { 
                    this["ReceiverName"],
                    this["AddressLine1"],
                    this["Country"],
                    this["State"],
                    this["City"],
                    this["PostCode"],
                    this["PhoneNumber"],
                    this["ShipWayCode"]
                };
                return string.Join(Environment.NewLine, str.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        /// <summary>
        /// Returns an empty string both for a valid field and for any column name without a rule,
        /// so unlisted properties always count as valid. Receiver name, state and city are limited
        /// to 60 characters, the first address line to 200 and the phone to 32. Postcode is
        /// required with no length limit, and country and shipping way only need to be set. For
        /// example, a 61-character City returns CityLength, while an all-space City returns
        /// NotNull.
        /// </summary>
        public string this[string columnName]
        {
            get 
            {
                switch (columnName)
                {
                    case "ReceiverName":
                        if (string.IsNullOrWhiteSpace(ReceiverName))
                        {
                            return Properties.Resources.NotNull;
                        }
                        else if (ReceiverName.Length > 60)
                        {
                            return Properties.Resources.ContactLength;  
                        }
                        break;
                    case "AddressLine1":
                        if (string.IsNullOrWhiteSpace(AddressLine1))
                        {
                            return Properties.Resources.NotNull;
                        }
                        else if (AddressLine1.Length > 200)
                        {
                            return Properties.Resources.AddressLength;  
                        }
                        break;
                    case "Country":
                        if ((object)Country == null)
                        {
                            return Properties.Resources.NotNull; 
                        }
                        break;
                    case "State":
                        if (string.IsNullOrWhiteSpace(State))
                        {
                            return Properties.Resources.NotNull; 
                        }
                        else if (State.Length > 60)
                        {
                            return Properties.Resources.ProvinceLength;
                        }
                        break;
                    case "City":
                        if (string.IsNullOrWhiteSpace(City))
                        {
                            return Properties.Resources.NotNull; 
                        }
                        else if (City.Length > 60)
                        {
                            return Properties.Resources.CityLength; 
                        }
                        break;
                    case "PostCode":
                        if (string.IsNullOrWhiteSpace(PostCode))
                        {
                            return Properties.Resources.NotNull; 
                        }
                        break;
                    case "PhoneNumber":
                        if (string.IsNullOrWhiteSpace(PhoneNumber))
                        {
                            return Properties.Resources.NotNull; 
                        }
                        else if (PhoneNumber.Length > 32)
                        {
                            return Properties.Resources.TelLength;
                        }
                        break;
                    case "ShipWayCode":
                        // Uses == here, unlike the reference comparison in the setter, so any
                        // operator overload on TransportWay applies.
                        if (ShipWayCode == null)
                        {
                            return Properties.Resources.NotNull; 
                        }
                        break;
                }
                return string.Empty;
            }
        }
        private string _errorMessage;
        /// <summary>用来显示错误信息</summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from ErrorMessage and has no setter, so its
                    // change is announced here.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// False for null, empty or whitespace-only text.
        /// </summary>
        public bool HasErrorMessage { get { return !string.IsNullOrWhiteSpace(ErrorMessage); } }

    }
}
