/*
 * Holds the sender address used when orders are submitted, bound to the UI with change
 * notification and validation. Each property setter stores the new string and raises
 * PropertyChanged only when the value actually differs, so bindings refresh once per real change.
 * Validation through IDataErrorInfo covers only the postal code: the indexer reports a message
 * when it is blank, and Error gathers the per-field messages. ViewModels.GetAddress fills an
 * instance from the shop's default address, and GetPostData reads the sender fields from it.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.JH852ex
{
    public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged的成员
        /// <summary>
        /// The field: target puts the attribute on the event's backing delegate field, so
        /// subscribed handlers are left out if the object is binary-serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first because invoking an event with no handlers would
        /// dereference null; the name passed must match the property name exactly for bindings to
        /// refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private string _sendpostCode;

        /// <summary>
        /// 寄件人邮编
        /// </summary>
        public string SendPostCode
        {
            get
            {
                return _sendpostCode;
            }
            set
            {
                // Strings compare by value here, so assigning an equal string, or null over null,
                // raises no notification.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    // Bindings and the validation indexer match on this literal; renaming the
                    // property means changing the literal and the indexer's check as well.
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        private string _sendCompany;
        /// <summary>
        /// 寄件人公司名
        /// </summary>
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
        private string _sendContact;

        /// <summary>
        /// 寄件人
        /// </summary>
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
        private string _sendTel;

        /// <summary>
        /// 寄件人联系电话
        /// </summary>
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
                    // GetPostData sends this as from_tel, alongside SendMobile as from_mobile.
                    OnPropertyChanged("SendTel");
                }
            }
        }
        private string _sendMobile;

        /// <summary>
        /// 寄件人联系手机
        /// </summary>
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
        private string _sendAddress;

        /// <summary>
        /// 寄件人地址
        /// </summary>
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
        private string _sendCounty;

        /// <summary>
        /// 寄件人县区
        /// </summary>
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
        private string _sendCountry;

        /// <summary>
        /// 寄件人国家
        /// </summary>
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
        private string _sendCity;

        /// <summary>
        /// 寄件人城市
        /// </summary>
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
                    // GetPostData sends this as from_city, and SendProvince as from_province.
                    OnPropertyChanged("SendCity");
                }
            }
        }
        private string _sendProvince;

        /// <summary>
        /// 寄件人省份
        /// </summary>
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

        /// <summary>
        /// Builds one entry per validated field and joins the non-blank ones with line breaks; when
        /// a postal code is present the array holds a single empty string and the result is empty.
        /// Validating another field means adding its name to this array as well as a branch in the
        /// indexer.
        /// </summary>
        public string Error
        {
            get
            {
                var msgs = new string[] { this["SendPostCode"] };
                return string.Join(Environment.NewLine, msgs.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Any column other than SendPostCode falls through to the empty string, meaning no
                // error; a postal code made only of spaces counts as missing.
                if (columnName == "SendPostCode")
                {
                    if (string.IsNullOrWhiteSpace(this.SendPostCode))
                    {
                        return Properties.Resources.SendPostCodeNotNull;
                    }
                }
                return string.Empty;
            }
        }
    }
}
