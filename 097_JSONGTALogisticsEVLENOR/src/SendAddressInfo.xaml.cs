/*
 * Holds a sender's address details as a bindable model for WPF. Each property setter raises
 * PropertyChanged only when the value actually changes, so bound controls refresh without
 * redundant notifications. Validation goes through IDataErrorInfo, and only the postal code has a
 * rule. The indexer returns a resource message when that code is blank and an empty string for
 * every other column. Error joins whichever of those messages are not blank.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.EVLENOR.Properties;
using System.ComponentModel;

namespace JSON.GTA.Logistics.EVLENOR
{
    public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The event is backed by this explicit field so that NonSerialized can apply to the
        /// delegate list, keeping subscribers out of any serialized copy of the object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// Nothing is raised when there are no subscribers. The name passed must match the property
        /// name exactly for bindings to notice the change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        string _sendpostCode;
        public string SendPostCode
        {
            get
            {
                return _sendpostCode;
            }
            set
            {
                // String != compares content, so assigning an equal string raises no event, while
                // going from null to an empty string does count as a change. The other setters
                // below follow the same pattern.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        string _sendCompany;
        public string SendCompany
        {
            get
            {
                return _sendCompany;
            }
            set
            {
                if (_sendCompany != value)
                {
                    _sendCompany = value;
                    OnPropertyChanged("SendCompany");
                }
            }
        }
        string _sendContact;
        public string SendContact
        {
            get
            {
                return _sendContact;
            }
            set
            {
                if (_sendContact != value)
                {
                    _sendContact = value;
                    OnPropertyChanged("SendContact");
                }
            }
        }
        string _sendTel;
        public string SendTel
        {
            get
            {
                return _sendTel;
            }
            set
            {
                if (_sendTel != value)
                {
                    _sendTel = value;
                    OnPropertyChanged("SendTel");
                }
            }
        }
        string _sendMobile;
        public string SendMobile
        {
            get
            {
                return _sendMobile;
            }
            set
            {
                if (_sendMobile != value)
                {
                    _sendMobile = value;
                    OnPropertyChanged("SendMobile");
                }
            }
        }
        string _sendAddress;
        public string SendAddress
        {
            get
            {
                return _sendAddress;
            }
            set
            {
                if (_sendAddress != value)
                {
                    _sendAddress = value;
                    OnPropertyChanged("SendAddress");
                }
            }
        }
        string _sendCounty;
        public string SendCounty
        {
            get
            {
                return _sendCounty;
            }
            set
            {
                if (_sendCounty != value)
                {
                    _sendCounty = value;
                    OnPropertyChanged("SendCounty");
                }
            }
        }
        string _sendCountry;
        public string SendCountry
        {
            get
            {
                return _sendCountry;
            }
            set
            {
                if (_sendCountry != value)
                {
                    _sendCountry = value;
                    OnPropertyChanged("SendCountry");
                }
            }
        }
        string _sendCity;
        public string SendCity
        {
            get
            {
                return _sendCity;
            }
            set
            {
                if (_sendCity != value)
                {
                    _sendCity = value;
                    OnPropertyChanged("SendCity");
                }
            }
        }
        string _sendProvince;
        public string SendProvince
        {
            get
            {
                return _sendProvince;
            }
            set
            {
                if (_sendProvince != value)
                {
                    _sendProvince = value;
                    OnPropertyChanged("SendProvince");
                }
            }
        }

        #region IDataErrorInfo

        public string Error
        {
            get
            {
                // Only SendPostCode is listed, and blank messages are filtered out, so Error is an
                // empty string whenever a postal code is present. A rule added to the indexer also
                // needs its column name added to this array before Error reports it.
                return string.Join(Environment.NewLine, new[] { this["SendPostCode"] }.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Bindings that validate through IDataErrorInfo call this for each bound property name,
        /// and a non-empty result marks that field invalid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SendPostCode":
                        // Whitespace-only input such as "   " counts as missing, the same as null
                        // or an empty string.
                        if (string.IsNullOrWhiteSpace(this.SendPostCode))
                        {
                            return Resources.SendPostCodeNotNull;
                        }
                        break;
                }

                // An empty string means no error; it is returned for a filled postal code and for
                // every column name without a rule.
                return string.Empty;
            }
        }
        #endregion
    }
}
