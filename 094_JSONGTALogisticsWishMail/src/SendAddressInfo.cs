/*
 * Bindable sender-address model for the WishMail form. Each setter stores the value and raises
 * PropertyChanged only when the new string differs by ordinal comparison, so assigning an equal
 * string triggers no UI update. Validation goes through IDataErrorInfo: the indexer checks a
 * single column, SendPostCode, and Error gathers the non-blank indexer messages into one text.
 */
namespace JSON.GTA.Logistics.WishMail
{
	using System;
	using System.ComponentModel;
	using System.Linq;

	public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
		#region  Change Notification

        /// <summary>
        /// The backing delegate is marked NonSerialized so a formatter that honours the attribute
        /// does not write subscribed handlers with the object; the explicit add/remove accessors
        /// let the attribute target this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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
		/// Raises the event for one property name; with no subscribers it does nothing.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName) {
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        #endregion

        #region Properties

        private System.String _sendpostCode;

        public System.String SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // Null and empty string count as different values, so changing a null field to
                // empty still sends a notification.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        private System.String _sendCompany;

        public System.String SendCompany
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
        private System.String _sendContact;

        public System.String SendContact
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
        private System.String _sendTel;

        public System.String SendTel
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
        private System.String _sendMobile;

        public System.String SendMobile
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
        private System.String _sendAddress;

        public System.String SendAddress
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
        /// SendCounty and SendCountry are separate properties with separate notifications; their
        /// names differ by one letter.
        /// </summary>
        private System.String _sendCounty;

        public System.String SendCounty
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
        private System.String _sendCountry;

        public System.String SendCountry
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
        private System.String _sendCity;

        public System.String SendCity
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
        private System.String _sendProvince;

        public System.String SendProvince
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


        #endregion
        #region IDataErrorInfo
        /// <summary>
        /// Lists every property that is checked; with only SendPostCode, the text is either empty
        /// or that one resource message.
        /// </summary>
        public string Error
        {
            get
            {
                var results = new string[]
                {
                   this["SendPostCode"]
                };
                // Blank messages are filtered out before joining, so a valid object yields an
                // empty string rather than blank lines.
                return string.Join(Environment.NewLine, results.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Whitespace-only input, such as two spaces, counts as missing, just like null or
                // empty.
                if (columnName == "SendPostCode" && string.IsNullOrWhiteSpace(this.SendPostCode))
                {
                    return Properties.Resources.SendPostCodeNotNull;
                }
                // Any other column name is always reported as valid.
                return string.Empty;
            }
        }
        #endregion
    }
}
