/*
 * Editable form of one logistics order for the carrier submission window. The constructor keeps
 * the source order and calls reset, which copies the receiver address, contact details, declared
 * weight and value, remark and products into change-notifying properties. Reset can be called
 * again later to discard edits. Submission state is kept in IsSubmitted, HasLabel and
 * ErrorMessage, and validation through IDataErrorInfo checks only that FullName is not blank.
 */
using JSON.GTA.Logistics.Sunyou.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Sunyou
{
    public class SunyouOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A null order throws before anything else is read, since reset dereferences Source
        /// throughout.
        /// </summary>
        public SunyouOrder(LogisticsOrder2 order)
        {
            if (order == null) throw new ArgumentNullException("data");
            Source = order;
            reset();
        }

        /// <summary>
        /// Overwrites every editable field from Source, so calling it again throws away user edits,
        /// and ThirdParty and HasLabel return to false. TypeCode, ErrorMessage and IsSubmitted are
        /// not touched.
        /// </summary>
        public void reset()
        {
            SaleNo = Source.Number;
            ThirdParty = false;
            // Source.OldLogistics, Source.Receiver and Receiver.Country are dereferenced directly,
            // so each must be present.
            TrNum = Source.OldLogistics.TrackingNumber;
            FullName = Source.Receiver.Name;
            Tel = Source.Receiver.Tel;
            Phone = Source.Receiver.Mobile;
            Addr1 = Source.Receiver.Street1;
            Addr2 = Source.Receiver.Street2;
            // Looks up the receiver's country code in the shared country list; when no entry
            // matches, Country becomes null.
            Country = Country2Collection.Current.FirstOrDefault(s => s.Code == Source.Receiver.Country.Code);
            State = Source.Receiver.Province;
            City = Source.Receiver.City;
            Zip = Source.Receiver.Postcode;
            // The declared weight and value pass through float before landing in double
            // properties, so they keep only single precision; for example 0.1 comes back as
            // 0.100000001490116.
            Weight = (float)Source.DeclareWeight;
            DecValue = (float)Source.DeclareValue;
            Memo = Source.Remark;
            HasLabel = false;
            Email = Source.Receiver.Email;
            // Products are replaced only when the source has at least one. With none,
            // ContainProduct keeps its previous collection, which is null on first construction.
            if (Source.Products != null && Source.Products.Count() > 0)
            {
                // A new collection is built each time, so reset drops products the user removed or
                // edited and raises a ContainProduct change.
                ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)).ToArray());
            }
        }

        private ObservableCollection<OrderProduct> _containProduct;

        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set { if (_containProduct != value) { _containProduct = value; OnPropertyChanged("ContainProduct"); } }
        }

        /// <summary>
        /// The setter is private, so the source order is fixed for the life of this object and
        /// reset always rereads the same order.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        private bool thirdParty;

        public bool ThirdParty
        {
            get { return thirdParty; }
            set { if (thirdParty != value) { thirdParty = value; OnPropertyChanged("ThirdParty"); } }
        }

        /// <summary>
        /// Holds the chosen shipping type as a name and value pair; nothing in this class sets it,
        /// so it starts null.
        /// </summary>
        private MyTypes typeCode;

        public MyTypes TypeCode
        {
            get { return typeCode; }
            set { if (typeCode != value) { typeCode = value; OnPropertyChanged("TypeCode"); } }
        }

        private string saleNo;

        public string SaleNo
        {
            get { return saleNo; }
            set { if (saleNo != value) { saleNo = value; OnPropertyChanged("SaleNo"); } }
        }

        private string trNum;

        public string TrNum
        {
            get { return trNum; }
            set { if (trNum != value) { trNum = value; OnPropertyChanged("TrNum"); } }
        }

        private string fullName;

        public string FullName
        {
            get { return fullName; }
            set { if (fullName != value) { fullName = value; OnPropertyChanged("FullName"); } }
        }

        private string phone;

        public string Phone
        {
            get { return phone; }
            set { if (phone != value) { phone = value; OnPropertyChanged("Phone"); } }
        }

        private string tel;

        public string Tel
        {
            get { return tel; }
            set { if (tel != value) { tel = value; OnPropertyChanged("Tel"); } }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { if (email != value) { email = value; OnPropertyChanged("Email"); } }
        }

        private string addr1;

        public string Addr1
        {
            get { return addr1; }
            set { if (addr1 != value) { addr1 = value; OnPropertyChanged("Addr1"); } }
        }

        private string addr2;

        public string Addr2
        {
            get { return addr2; }
            set { if (addr2 != value) { addr2 = value; OnPropertyChanged("Addr2"); } }
        }

        private Country2 country;

        public Country2 Country
        {
            get { return country; }
            set { if (country != value) { country = value; OnPropertyChanged("Country"); } }
        }

        private string state;

        public string State
        {
            get { return state; }
            set { if (state != value) { state = value; OnPropertyChanged("State"); } }
        }

        private string city;

        public string City
        {
            get { return city; }
            set { if (city != value) { city = value; OnPropertyChanged("City"); } }
        }

        private string zip;

        public string Zip
        {
            get { return zip; }
            set { if (zip != value) { zip = value; OnPropertyChanged("Zip"); } }
        }

        private double weight;

        public double Weight
        {
            get { return weight; }
            set { if (weight != value) { weight = value; OnPropertyChanged("Weight"); } }
        }

        private double decValue;

        public double DecValue
        {
            get { return decValue; }
            set { if (decValue != value) { decValue = value; OnPropertyChanged("DecValue"); } }
        }

        private string memo;

        public string Memo
        {
            get { return memo; }
            set { if (memo != value) { memo = value; OnPropertyChanged("Memo"); } }
        }

        private bool hasLabel;

        public bool HasLabel
        {
            get { return hasLabel; }
            set { if (hasLabel != value) { hasLabel = value; OnPropertyChanged("HasLabel"); } }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // A new message also raises HasErrorMessage, because that property is computed
                // from this one and has no setter of its own to notify.
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage { get { return !string.IsNullOrWhiteSpace(ErrorMessage); } }

        private bool _isSubmitted;
        /// <summary>
        /// The creation window removes rows with this flag set from its list after a successful
        /// submission.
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
                }
            }
        }

        public string Error
        {
            get
            {
                // Only FullName is validated, so Error is either empty or the single not-null
                // message.
                return string.Join(Environment.NewLine, (new[] { this["FullName"] }).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the not-null message for a blank FullName and the empty string for every other
        /// column.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "FullName": if (string.IsNullOrWhiteSpace(FullName)) return Resources.NotNull; break;
                }
                return string.Empty;
            }
        }

    }

    /// <summary>
    /// Plain name and value pair, used here as the type of TypeCode.
    /// </summary>
    public class MyTypes
    {
        public MyTypes(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
