/*
 * Holds one order recipient as a bindable object: each property setter stores the value and raises
 * PropertyChanged only when the new value differs. Address builds display text from the street,
 * city, state and country parts. Clone copies all fields from one receiver into another through
 * the setters, and CompareTo orders receivers field by field while treating blank and null text as
 * equal. The IDataErrorInfo members report missing recipient name and country for data-bound
 * forms.
 */
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    public class WishReceiver : INotifyPropertyChanged, System.IComparable<WishReceiver>, IDataErrorInfo
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// The delegate holding subscribers is excluded from serialization, so handlers attached by
        /// views are never written out with the data.
        /// </summary>
        [field: System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Explicit accessors route subscriptions to the private field, which lets the
        /// NonSerialized attribute apply to the storage.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, and this check skips raising the event.
            if (this._propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        private string _receiverName;

        public string ReceiverName
        {
            get => _receiverName;
            set
            {
                // String != is an ordinal comparison: assigning the same text raises nothing,
                // while changing case or adding a space does raise PropertyChanged. Every setter
                // below follows this pattern.
                if (_receiverName != value)
                {
                    _receiverName = value;
                    OnPropertyChanged(nameof(ReceiverName));
                }
            }
        }

        private string _street1;

        public string Street1
        {
            get => _street1;
            set
            {
                if (_street1 != value)
                {
                    _street1 = value;
                    OnPropertyChanged(nameof(Street1));
                }
            }
        }

        private string _street2;

        public string Street2
        {
            get => _street2;
            set
            {
                if (_street2 != value)
                {
                    _street2 = value;
                    OnPropertyChanged(nameof(Street2));
                }
            }
        }

        private string _city;

        public string City
        {
            get => _city;
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged(nameof(City));
                }
            }
        }

        private string _state;

        public string State
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        private string _country;

        public string Country
        {
            get => _country;
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged(nameof(Country));
                }
            }
        }

        /// <summary>
        /// English country name; Address prefers it over the Country code when it is not blank.
        /// </summary>
        private string _countryName;

        public string CountryName
        {
            get => _countryName;
            set
            {
                if (_countryName != value)
                {
                    _countryName = value;
                    OnPropertyChanged(nameof(CountryName));
                }
            }
        }

        private string _countryCnName;

        public string CountryCnName
        {
            get => _countryCnName;
            set
            {
                if (_countryCnName != value)
                {
                    _countryCnName = value;
                    OnPropertyChanged(nameof(CountryCnName));
                }
            }
        }

        private string _zipCode;

        public string ZipCode
        {
            get => _zipCode;
            set
            {
                if (_zipCode != value)
                {
                    _zipCode = value;
                    OnPropertyChanged(nameof(ZipCode));
                }
            }
        }

        private string _phoneNumber;

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    OnPropertyChanged(nameof(PhoneNumber));
                }
            }
        }

        /// <summary>
        /// Street lines joined by CRLF, then a CRLF, then the non-blank parts of city, state and
        /// country joined by commas. Example: Street1 "1 Main St", blank Street2, City "Austin",
        /// State "TX", CountryName null, Country "US" gives "1 Main St\r\nAustin,TX,US". With both
        /// streets blank the text starts with CRLF. No PropertyChanged is raised for Address when
        /// its parts change.
        /// </summary>
        public string Address
        {
            get
            {
                return string.Join("\r\n", new[]
                    {
                        this.Street1, this.Street2
                    }.Where(val => !string.IsNullOrWhiteSpace(val)))
                    + "\r\n" +
                    string.Join(",", new[] {
                            this.City,
                            this.State,
                            !string.IsNullOrWhiteSpace(this.CountryName)
                                ? this.CountryName
                                : this.Country
                    }.Where(val => !string.IsNullOrWhiteSpace(val)));
            }
        }

        /// <summary>
        /// Assigns all ten properties from source to target through the setters, so the target
        /// raises PropertyChanged for each property whose value actually changes. Note the argument
        /// order: target first, source second.
        /// </summary>
        public static void Clone(WishReceiver targetReceiver, WishReceiver sourceReceiver)
        {
            targetReceiver.City = sourceReceiver.City;
            targetReceiver.Country = sourceReceiver.Country;
            targetReceiver.PhoneNumber = sourceReceiver.PhoneNumber;
            targetReceiver.ReceiverName = sourceReceiver.ReceiverName;
            targetReceiver.State = sourceReceiver.State;
            targetReceiver.Street1 = sourceReceiver.Street1;
            targetReceiver.Street2 = sourceReceiver.Street2;
            targetReceiver.ZipCode = sourceReceiver.ZipCode;
            targetReceiver.CountryName = sourceReceiver.CountryName;
            targetReceiver.CountryCnName = sourceReceiver.CountryCnName;
        }

        /// <summary>
        /// Compares field by field in a fixed order: City, Country, PhoneNumber, ReceiverName,
        /// State, Street1, Street2, ZipCode, CountryName, CountryCnName. The first non-zero result
        /// wins. A result of 0 means every field matches once blanks are normalised, so callers can
        /// use it as an equality test. string.Compare is culture-sensitive, and null sorts before
        /// any text.
        /// </summary>
        public int CompareTo(WishReceiver other)
        {
            int result = 0;
            // Example: City "" on this receiver and null on the other both become null and compare
            // as 0, so the comparison moves on to Country.
            result = string.Compare(ClearEmpty(City), ClearEmpty(other.City));
            if (result == 0)
            {
                result = string.Compare(ClearEmpty(Country), ClearEmpty(other.Country));
                if (result == 0)
                {
                    result = string.Compare(ClearEmpty(PhoneNumber), ClearEmpty(other.PhoneNumber));
                    if (result == 0)
                    {
                        result = string.Compare(ClearEmpty(ReceiverName), ClearEmpty(other.ReceiverName));
                        if (result == 0)
                        {
                            result = string.Compare(ClearEmpty(State), ClearEmpty(other.State));
                            if (result == 0)
                            {
                                result = string.Compare(ClearEmpty(Street1), ClearEmpty(other.Street1));
                                if (result == 0)
                                {
                                    result = string.Compare(ClearEmpty(Street2), ClearEmpty(other.Street2));
                                    if (result == 0)
                                    {
                                        result = string.Compare(ClearEmpty(ZipCode), ClearEmpty(other.ZipCode));
                                        if (result == 0)
                                        {
                                            result = string.Compare(ClearEmpty(CountryName), ClearEmpty(other.CountryName));
                                            if (result == 0)
                                            {
                                                result = string.Compare(ClearEmpty(CountryCnName), ClearEmpty(other.CountryCnName));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps null, empty and whitespace-only text to null so all three compare equal. Non-blank
        /// text is returned unchanged, so " A" and "A" still differ.
        /// </summary>
        private string ClearEmpty(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
                return name;
            else
                return null;
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Joins the messages for ReceiverName and Country with newlines, skipping empty ones. An
        /// empty result means the receiver passes validation.
        /// </summary>
        public string Error
        {
            get
            {
                string[] columnNames = new string[] { this["ReceiverName"], this["Country"] };
                return string.Join(System.Environment.NewLine, columnNames.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Only ReceiverName and Country are checked, and both must be non-blank. Any other column
        /// name returns an empty string, which binding treats as valid. Both messages use the
        /// CountryNotNull format, filled with the field label.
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
                            return string.Format(WishLang.CountryNotNull, "收件人");
                        }
                        break;

                    case "Country":
                        if (string.IsNullOrWhiteSpace(Country))
                        {
                            return string.Format(WishLang.CountryNotNull, "国家");
                        }
                        break;
                }

                return string.Empty;
            }
        }
        #endregion


    }
}
