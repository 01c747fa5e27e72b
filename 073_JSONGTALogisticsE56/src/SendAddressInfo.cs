/*
 * Holds a sender's address fields for data binding. Each setter stores a new value and raises
 * PropertyChanged with the property's name, but only when the value differs. Validation through
 * IDataErrorInfo checks the postal code alone: the indexer returns the error text for one column,
 * and Error joins the texts of the listed columns with newlines. A bound view can therefore show
 * both per-field and whole-object errors.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.E56.Properties;

namespace JSON.GTA.Logistics.E56
{
    class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The event has an explicit backing field so that NonSerialized can be applied to it; a
        /// formatter that honours that attribute then leaves subscribers out.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// The property name is passed as a plain string, so renaming a property without updating
        /// its string makes bindings miss the change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        string _sendpostCode;
        public string SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // String inequality compares text by value, so setting the same text again raises
                // no notification and causes no extra binding update.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    this.OnPropertyChanged("SendPostCode");
                }
            }
        }

        string _sendCompany;
        public string SendCompany
        {
            get { return _sendCompany; }
            set
            {
                if (_sendCompany != value)
                {
                    _sendCompany = value;
                    this.OnPropertyChanged("SendCompany");
                }
            }
        }

        string _sendContact;
        public string SendContact
        {
            get { return _sendContact; }
            set
            {
                if (_sendContact != value)
                {
                    _sendContact = value;
                    this.OnPropertyChanged("SendContact");
                }
            }
        }

        string _sendTel;
        public string SendTel
        {
            get { return _sendTel; }
            set
            {
                if (_sendTel != value)
                {
                    _sendTel = value;
                    this.OnPropertyChanged("SendTel");
                }
            }
        }

        string _sendMobile;
        public string SendMobile
        {
            get { return _sendMobile; }
            set
            {
                if (_sendMobile != value)
                {
                    _sendMobile = value;
                    this.OnPropertyChanged("SendMobile");
                }
            }
        }

        string _sendAddress;
        public string SendAddress
        {
            get { return _sendAddress; }
            set
            {
                if (_sendAddress != value)
                {
                    _sendAddress = value;
                    this.OnPropertyChanged("SendAddress");
                }
            }
        }

        string _sendCounty;
        public string SendCounty
        {
            get { return _sendCounty; }
            set
            {
                if (_sendCounty != value)
                {
                    _sendCounty = value;
                    this.OnPropertyChanged("SendCounty");
                }
            }
        }

        /// <summary>
        /// SendCountry is separate from SendCounty above, with its own field.
        /// </summary>
        string _sendCountry;
        public string SendCountry
        {
            get { return _sendCountry; }
            set
            {
                if (_sendCountry != value)
                {
                    _sendCountry = value;
                    this.OnPropertyChanged("SendCountry");
                }
            }
        }

        string _sendCity;
        public string SendCity
        {
            get { return _sendCity; }
            set
            {
                if (_sendCity != value)
                {
                    _sendCity = value;
                    this.OnPropertyChanged("SendCity");
                }
            }
        }

        string _sendProvince;
        public string SendProvince
        {
            get { return _sendProvince; }
            set
            {
                if (_sendProvince != value)
                {
                    _sendProvince = value;
                    this.OnPropertyChanged("SendProvince");
                }
            }
        }

        /// <summary>
        /// Only SendPostCode is listed; a newly validated property needs its name here as well as a
        /// case in the indexer. Blank results are dropped, so a valid object gives an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                string[] names = new[] { "SendPostCode" };
                return string.Join(Environment.NewLine, names.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the resource message when SendPostCode is null, empty or whitespace. Every other
        /// column name, and a filled postcode, give an empty string, which WPF binding treats as no
        /// error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SendPostCode":
                        if (string.IsNullOrWhiteSpace(SendPostCode))
                            return Resources.SendPostCodeNotNull;
                        break;
                }

                return string.Empty;
            }
        }
    }
}
