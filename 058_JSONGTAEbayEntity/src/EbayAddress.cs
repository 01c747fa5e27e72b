/*
 * Models a buyer address as a change-notifying object. Each setter stores a value only when it
 * differs from the field, then raises PropertyChanged with the property's name. Several text
 * getters turn blank or whitespace-only values into null. The read-only Address joins the
 * non-blank street, city, state and country-name parts, and the five setters that feed it also
 * raise "Address". CompareTo orders addresses across thirteen properties, and Clone copies a
 * subset of fields into another instance through its setters, so the target fires its own change
 * events.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 买家集运仓库地址
    /// </summary>
    public class EbayAddress : INotifyPropertyChanged,IComparable<EbayAddress>
    {
        #region INotifyPropertyChanged 成员


        /// <summary>
        /// Holds the subscribers of PropertyChanged. The explicit add and remove accessors below
        /// combine handlers into this delegate and remove them from it, and OnPropertyChanged
        /// invokes it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 比较两个对象是否相同
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(EbayAddress other)
        {
            // Orders first by BuyerUserID. Each later field is read only when every earlier one
            // tied, in this order: PostalCode, AddressOwner, CityName, Country, CountryName, Name,
            // Phone, StateOrProvince, Street, Street1, Street2, Currency. Example: two buyers "a"
            // with postal codes "100" and "200" give a negative result at the second test, and no
            // further field is read. A null other throws NullReferenceException here.
            int compareResult = string.Compare(BuyerUserID, other.BuyerUserID);

            if (compareResult == 0)
            {
                // string.Compare puts null before any string and treats two nulls as equal, and it
                // compares with the current culture's rules.
                compareResult = string.Compare(PostalCode, other.PostalCode);

                if (compareResult == 0) {
                    // Enum values compare by their ToString names, so the order follows the names'
                    // text, not the underlying numbers.
                    compareResult = string.Compare(AddressOwner.ToString(), other.AddressOwner.ToString());

                    if (compareResult == 0) {
                        // CityName is read through its getter, so null, "" and whitespace-only
                        // cities all compare as null and tie. Phone, StateOrProvince, Street,
                        // Street1 and Street2 behave the same way. PostalCode, Name, CountryName
                        // and Currency return their raw strings, so for them "" and null differ.
                        compareResult = string.Compare(CityName, other.CityName);
                        if (compareResult == 0) {
                            compareResult = string.Compare(Country.ToString(), other.Country.ToString());
                            if (compareResult == 0) {
                                compareResult = string.Compare(CountryName, other.CountryName);

                                if (compareResult == 0) {
                                    compareResult = string.Compare(Name, other.Name);

                                    if (compareResult == 0) {
                                        compareResult = string.Compare(Phone, other.Phone);

                                        if (compareResult == 0) {
                                            compareResult = string.Compare(StateOrProvince, other.StateOrProvince);
                                            if (compareResult == 0) {
                                                compareResult = string.Compare(Street, other.Street);

                                                if (compareResult == 0) {
                                                    compareResult = string.Compare(Street1, other.Street1);
                                                    if (compareResult == 0) {
                                                        compareResult = string.Compare(Street2, other.Street2);
                                                        if (compareResult == 0) {
                                                            // Currency is the last tiebreaker. FirstName,
                                                            // LastName, Email, AddressID, ExternalAddressID,
                                                            // CountryInfo and CountryCnName never take part, so
                                                            // addresses that differ only in those compare as 0.
                                                            compareResult = string.Compare(Currency, other.Currency);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return compareResult;
        }

        /// <summary>
        /// Copies fifteen properties from source to target through the target's setters, so the
        /// target raises PropertyChanged for each value that actually changes. AddressID,
        /// ExternalAddressID, CountryInfo, CountryCnName and Currency are not copied and keep the
        /// target's values. A null source or target throws NullReferenceException on the first
        /// assignment.
        /// </summary>
        public static void Clone(EbayAddress source, EbayAddress target)
        {
            target.BuyerUserID = source.BuyerUserID;
            target.FirstName = source.FirstName;
            target.AddressOwner = source.AddressOwner;
            target.LastName = source.LastName;
            target.Name = source.Name;
            target.Country = source.Country;
            // Reading source.CityName goes through the normalizing getter, so a whitespace-only
            // city in the source arrives in the target as null. Phone, StateOrProvince and the
            // three street fields are copied the same way.
            target.CityName = source.CityName;
            target.CountryName = source.CountryName;
            target.Phone = source.Phone;
            target.StateOrProvince = source.StateOrProvince;
            target.Street = source.Street;
            target.Street1 = source.Street1;
            target.Email = source.Email;
            target.PostalCode = source.PostalCode;
            target.Street2 = source.Street2;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name when at least one handler is attached. With
        /// none attached the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private String _buyerUserID;

        public String BuyerUserID
        {
            get
            {
                return _buyerUserID;
            }
            set
            {
                if (_buyerUserID != value)
                {
                    _buyerUserID = value;
                    // Notifies only after the field holds the new value, so a handler that reads
                    // the property back sees the updated value.
                    OnPropertyChanged("BuyerUserID");
                }
            }
        }


        /// <summary>
        /// CountryInfo is compared by reference, so assigning a different Country object with
        /// identical contents still raises a change.
        /// </summary>
        private Country _countryInfo;
        public Country CountryInfo
        {
            get
            {
                return _countryInfo;
            }
            set
            {
                if (_countryInfo != value)
                {
                    _countryInfo = value;
                    OnPropertyChanged("CountryInfo");
                }
            }
        }
        private String _firstName;

        public String FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }


        private String _lastName;

        public String LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }


        private String _addressID;

        public String AddressID
        {
            get
            {
                return _addressID;
            }
            set
            {
                if (_addressID != value)
                {
                    _addressID = value;
                    OnPropertyChanged("AddressID");
                }
            }
        }

        /// <summary>
        /// AddressOwner is an enum that starts at its zero value; assigning that same value to a
        /// fresh instance raises nothing.
        /// </summary>
        private AddressOwnerCode _addressOwner;

        public AddressOwnerCode AddressOwner
        {
            get
            {
                return _addressOwner;
            }
            set
            {
                if (_addressOwner != value)
                {
                    _addressOwner = value;
                    OnPropertyChanged("AddressOwner");
                }
            }
        }

        public String Address
        {
            get
            {
                // Example: Street1 "1 Main St", Street2 "  ", CityName "Springfield",
                // StateOrProvince null, CountryName "US" gives "1 Main St,Springfield,US". Parts
                // are joined with a bare comma, and if all five are blank the result is "". Street
                // is not one of the parts.
                return string.Join(",", new string[] { Street1, Street2, CityName, StateOrProvince, CountryName }.Where(val => !string.IsNullOrWhiteSpace(val)));
            }
        }

        private String _cityName;

        public String CityName
        {
            get
            {
                // Blank cities read as null, but the setter below compares against the raw field.
                // Changing the stored value from null to "" therefore raises CityName and Address
                // changes, although the getter returns null both times.
                if (!string.IsNullOrWhiteSpace(_cityName))
                    return _cityName;
                else
                    return null;
            }
            set
            {
                if (_cityName != value)
                {
                    _cityName = value;
                    OnPropertyChanged("CityName");
                    // Address is derived from this field, so listeners bound to Address are told
                    // to re-read it as well.
                    OnPropertyChanged("Address");
                }
            }
        }

        private String _postalCode;

        public String PostalCode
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
                    OnPropertyChanged("PostalCode");
                }
            }
        }


        private String _buyerEmail;

        public String Email
        {
            get
            {
                return _buyerEmail;
            }
            set
            {
                if (_buyerEmail != value)
                {
                    _buyerEmail = value;
                    OnPropertyChanged("Email");
                }
            }
        }


        /// <summary>
        /// Country holds an EbayCountryCodeType value, separate from the free-text CountryName and
        /// the CountryInfo object. No setter keeps the three in step.
        /// </summary>
        private EbayCountryCodeType _country;

        public EbayCountryCodeType Country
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
                    OnPropertyChanged("Country");
                }
            }
        }

        private String _countryName;
        public String CountryName
        {
            get
            {
                return _countryName;
            }
            set
            {
                if (_countryName != value)
                {
                    _countryName = value;
                    OnPropertyChanged("CountryName");
                    // CountryName is the last part joined into Address, hence the second
                    // notification.
                    OnPropertyChanged("Address");
                }
            }
        }


        /// <summary>
        /// CountryCnName takes no part in CompareTo, Clone or Address.
        /// </summary>
        private String _countryCnName;
        public String CountryCnName
        {
            get
            {
                return _countryCnName;
            }
            set
            {
                if (_countryCnName != value)
                {
                    _countryCnName = value;
                    OnPropertyChanged("CountryCnName");
                }
            }
        }

        private String _externalAddressID;

        public String ExternalAddressID
        {
            get
            {
                return _externalAddressID;
            }
            set
            {
                if (_externalAddressID != value)
                {
                    _externalAddressID = value;
                    OnPropertyChanged("ExternalAddressID");
                }
            }
        }


        private String _name;

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }


        private String _phone;

        public String Phone
        {
            get
            {
                // Phone is normalized like CityName but raises no Address change, because it is
                // not part of the joined address.
                if (!string.IsNullOrWhiteSpace(_phone))
                    return _phone;
                else
                    return null;
            }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }


        private String _stateOrProvince;

        public String StateOrProvince
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_stateOrProvince))
                    return _stateOrProvince;
                else
                    return null;
            }
            set
            {
                if (_stateOrProvince != value)
                {
                    _stateOrProvince = value;
                    OnPropertyChanged("StateOrProvince");
                    OnPropertyChanged("Address");
                }
            }
        }


        private String _street;

        public String Street
        {
            get
            {
                // Street is normalized like the other address lines, but it is not joined into
                // Address and raises no Address change. Only Street1 and Street2 feed Address.
                if (!string.IsNullOrWhiteSpace(_street))
                    return _street;
                else
                    return null;
            }
            set
            {
                if (_street != value)
                {
                    _street = value;
                    OnPropertyChanged("Street");
                }
            }
        }


        private String _street1;

        public String Street1
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_street1))
                    return _street1;
                else
                    return null;
            }
            set
            {
                if (_street1 != value)
                {
                    _street1 = value;
                    OnPropertyChanged("Street1");
                    OnPropertyChanged("Address");
                }
            }
        }


        private String _street2;

        public String Street2
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_street2))
                    return _street2;
                else
                    return null;
            }
            set
            {
                if (_street2 != value)
                {
                    _street2 = value;
                    OnPropertyChanged("Street2");
                    OnPropertyChanged("Address");
                }
            }

        }

        /// <summary>
        /// Currency is compared last in CompareTo but is not copied by Clone.
        /// </summary>
        private String _currency;

        public String Currency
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
                    OnPropertyChanged("Currency");
                }
            }
        }


    }
}
