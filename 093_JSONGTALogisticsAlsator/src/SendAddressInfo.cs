/*
 * Holds the sender's address details for binding to a form. Every property follows one pattern:
 * the setter compares against the stored value and raises PropertyChanged with the property's own
 * name only on a change. IDataErrorInfo validation requires just the postal code. Company,
 * contact, phone numbers and the address fields are all accepted blank.
 */
using JSON.GTA.Logistics.Alsator.Properties;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Alsator
{
    /// <summary>
    /// Internal to this assembly, so only code here can create or bind it.
    /// </summary>
    class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// The handler list is excluded from binary serialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy guards against the last handler being removed between the null check
            // and the call.
            var handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        string _sendpostCode;
        /// <summary>
        /// 寄件人邮编
        /// </summary>
        public string SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // String inequality is ordinal, so a change of case alone still counts as a change
                // and raises the event.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    // The name passed here must match the property name exactly, or bindings will
                    // not refresh or re-validate this field.
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        string _sendCompany;
        /// <summary>
        /// 寄件人公司
        /// </summary>
        public string SendCompany
        {
            get { return _sendCompany; }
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
        /// <summary>
        /// 寄件人联系人
        /// </summary>
        public string SendContact
        {
            get { return _sendContact; }
            set
            {
                if (_sendContact != value)
                {
                    _sendContact = value;
                    OnPropertyChanged("SendContact");
                }
            }
        }

        /// <summary>
        /// SendTel and SendMobile are separate fields, and neither has a format check.
        /// </summary>
        string _sendTel;
        /// <summary>
        /// 寄件人电话
        /// </summary>
        public string SendTel
        {
            get { return _sendTel; }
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
        /// <summary>
        /// 寄件人手机
        /// </summary>
        public string SendMobile
        {
            get { return _sendMobile; }
            set
            {
                if (_sendMobile != value)
                {
                    _sendMobile = value;
                    OnPropertyChanged("SendMobile");
                }
            }
        }

        /// <summary>
        /// Free text with no validation; null and empty are both allowed.
        /// </summary>
        string _sendAddress;
        /// <summary>
        /// 发件人地址
        /// </summary>
        public string SendAddress
        {
            get { return _sendAddress; }
            set
            {
                if (_sendAddress != value)
                {
                    _sendAddress = value;
                    OnPropertyChanged("SendAddress");
                }
            }
        }

        /// <summary>
        /// SendCounty and SendCountry differ by one letter, so keep each OnPropertyChanged string
        /// matched to its own property.
        /// </summary>
        string _sendCounty;
        /// <summary>
        /// 寄件人区
        /// </summary>
        public string SendCounty
        {
            get { return _sendCounty; }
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
        /// <summary>
        /// 寄件人国家
        /// </summary>
        public string SendCountry
        {
            get { return _sendCountry; }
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
        /// <summary>
        /// 寄件人城市
        /// </summary>
        public string SendCity
        {
            get { return _sendCity; }
            set
            {
                if (_sendCity != value)
                {
                    _sendCity = value;
                    OnPropertyChanged("SendCity");
                }
            }
        }

        /// <summary>
        /// The province, city, county and address fields are independent; setting one never clears
        /// or updates another.
        /// </summary>
        string _sendProvince;
        /// <summary>
        /// 寄件人省份
        /// </summary>
        public string SendProvince
        {
            get { return _sendProvince; }
            set
            {
                if (_sendProvince != value)
                {
                    _sendProvince = value;
                    OnPropertyChanged("SendProvince");
                }
            }
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                // Only the postal code feeds Error, so a new rule has to be added both here and in
                // the indexer below.
                var errors = new string[] { this["SendPostCode"] };
                // Blank messages are filtered out, so a valid object yields an empty string.
                // Several errors would be separated by line breaks.
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Null, empty or whitespace-only postal codes fail. Any other non-blank text
                // passes, with no format check.
                if (columnName == "SendPostCode" && string.IsNullOrWhiteSpace(SendPostCode))
                {
                    return Resources.SendPostCodeNotNull;
                }
                // Any other column name, including a misspelled one, reports no error.
                return string.Empty;
            }
        }
        #endregion
    }
}
