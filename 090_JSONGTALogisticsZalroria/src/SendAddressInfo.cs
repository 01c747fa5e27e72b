/*
 * Bindable holder for the sender's address and contact fields. Each property setter stores the new
 * value and raises PropertyChanged with the property's name, but only when the value differs, so
 * repeated assignments of the same text are silent. IDataErrorInfo validation is minimal: the
 * indexer checks only the postal code, and Error gathers the non-blank results into one message.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Zalroria
{
    public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Handlers for the PropertyChanged event live in this field, reached through the explicit
        /// add and remove accessors below. The attribute asks formatter-based serialization to skip
        /// the delegate.
        /// </summary>
        [NonSerialized()]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when no handler is attached.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #region 发件方
        /// <summary>
        /// 发件方邮政编码
        /// </summary>
        private string _sendpostCode;
        /// <summary>
        /// 发件方邮政编码
        /// </summary>
        public string SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // String comparison here is by value. Changing null to an empty string counts as a
                // change and raises the event, while assigning an equal string does not.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    // The name passed must match the property name exactly, or bindings to it will
                    // not refresh; the same holds for every setter below.
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        /// <summary>
        /// The remaining properties follow the same compare, store and notify pattern as
        /// SendPostCode.
        /// </summary>
        private string _sendCompany;
        /// <summary>
        /// 发件公司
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
        private string _sendContact;
        /// <summary>
        /// 发件方姓名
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
        private string _sendTel;
        /// <summary>
        /// 发件方固定电话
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
        private string _sendMobile;
        /// <summary>
        /// 发件方手机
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
        private string _sendAddress;
        /// <summary>
        /// 发件方街道门牌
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
        /// SendCounty and SendCountry are separate properties whose names differ by one letter.
        /// </summary>
        private string _sendCounty;
        /// <summary>
        /// 发件方区县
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
        private string _sendCountry;
        /// <summary>
        /// 发件方国家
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
        private string _sendCity;
        /// <summary>
        /// 发件方城市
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
        private string _sendProvince;
        /// <summary>
        /// 发件方省份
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
        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                // Only SendPostCode is listed, so Error is either empty or that single message.
                string[] properties = 
                {
                    this["SendPostCode"],
                };
                // Blank entries are dropped before joining, so a valid object yields an empty
                // string rather than stray newlines.
                return string.Join(
                Environment.NewLine,
                properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }


        public string this[string columnName]
        {
            get
            {
                // Any column name other than SendPostCode falls through to the empty string, which
                // IDataErrorInfo treats as valid.
                switch (columnName)
                {
                    case "SendPostCode":
                        // Whitespace counts as missing: "  " returns the resource message just as
                        // null does.
                        if (string.IsNullOrWhiteSpace(this.SendPostCode))
                        {
                            return Properties.Resources.SendPostCodeNotNull;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
