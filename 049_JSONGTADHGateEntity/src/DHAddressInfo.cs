/*
 * A sender-address entity for data binding: each Send* property setter stores its value and raises
 * PropertyChanged with the property's own name, but only when the new string differs from the old
 * one. Validation follows the IDataErrorInfo pattern. The string indexer returns a message for a
 * few blank required fields, and Error runs that indexer over those same fields and joins the
 * messages. Values are checked when they are read, so a binding or caller sees the current state
 * without any separate validate call.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// Implements both binding interfaces, so a UI can both refresh on change and show per-field
    /// and whole-object errors from the same instance.
    /// </summary>
    public class DHAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Applying NonSerialized to the event's backing field keeps the subscriber delegates out
        /// of any serialized form of the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed in must match a property name exactly, because listeners use it to
        /// decide which bound value to re-read; a misspelled name would leave that field stale.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 邮编
        /// </summary>
        private string _sendpostCode;
        public string SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // String inequality compares contents, so assigning identical text, or null over
                // null, raises no event. This avoids needless refreshes and loops between two-way
                // bindings.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        /// <summary>
        /// 公司
        /// </summary>
        private string _sendCompany;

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
        /// <summary>
        /// 联系人
        /// </summary>
        private string _sendContact;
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
        /// 电话
        /// </summary>
        private string _sendTel;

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

        /// <summary>
        /// 手机
        /// </summary>
        private string _sendMobile;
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
        /// 详细地址
        /// </summary>
        private string _sendAddress;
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
        /// 地区
        /// </summary>
        private string _sendCounty;
        /// <summary>
        /// SendCounty is not checked by the indexer, so it may stay blank without producing an
        /// error; SendPostCode, SendCompany and SendCountry are likewise unchecked.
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

        /// <summary>
        /// 国家
        /// </summary>
        private string _sendCountry;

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

        /// <summary>
        /// 城市
        /// </summary>
        private string _sendCity;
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
        /// 发货地（省份）
        /// </summary>
        private string _sendProvince;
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

        /// <summary>
        /// The whole-object error is the six per-field messages in the fixed order of the array,
        /// with empty ones dropped and the rest joined by newlines. For example, if only SendTel
        /// and SendCity are blank, the result is two lines, the phone message then the city
        /// message, and it is empty when all six have text.
        /// </summary>
        public string Error
        {
            get
            {
                string[] validationProperties = { this["SendContact"], this["SendTel"], this["SendMobile"], this["SendAddress"], this["SendCity"], this["SendProvince"] };
                return String.Join(Environment.NewLine, validationProperties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns an error message when the named field is null, empty or whitespace only. Any
        /// other column name, including the unchecked properties, reaches the end and yields an
        /// empty string, which IDataErrorInfo treats as no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SendContact":
                        if (string.IsNullOrWhiteSpace(this.SendContact))
                            return "寄件人名不能为空!";
                        break;
                    case "SendTel":
                        if (string.IsNullOrWhiteSpace(this.SendTel))
                            return "寄件人电话不能为空!";
                        break;
                    case "SendMobile":
                        if (string.IsNullOrWhiteSpace(this.SendMobile))
                            return "寄件人手机不能为空!";
                        break;
                    case "SendAddress":
                        if (string.IsNullOrWhiteSpace(this.SendAddress))
                            return "寄件人地址不能为空!";
                        break;
                    case "SendCity":
                        if (string.IsNullOrWhiteSpace(this.SendCity))
                            return "寄件人城市不能为空!";
                        break;
                    case "SendProvince":
                        if (string.IsNullOrWhiteSpace(this.SendProvince))
                            return "寄件人省份不能为空!";
                        break;
                }

                // An empty string here signals a valid field; Error depends on this and filters
                // out these empties before joining.
                return string.Empty;
            }
        }
    }

}
