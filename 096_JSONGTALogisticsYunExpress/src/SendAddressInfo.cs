/*
 * Bindable sender address made of ten string fields, each exposed through a property that raises
 * PropertyChanged with its own name only when the value changes. Validation through IDataErrorInfo
 * checks just one field, the postal code, which must not be blank. Every other field, including
 * contact, phone and address lines, passes whatever it holds.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// No constructor is declared, so every field starts as null until a binding or caller assigns
    /// it.
    /// </summary>
    public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The handler list is kept in a NonSerialized field and combined through the explicit
        /// accessors below.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raising only when someone has subscribed avoids calling a null delegate before any
            // binding attaches.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region  属性
        /// <summary>
        /// Each field is read only by its own property; there is no cross-field rule, for instance
        /// between the fixed phone and the mobile.
        /// </summary>
        private string _sendpostCode;//发件人邮政编码
        private string _sendCompany;//发件人公司
        private string _sendContact;//发件人姓名
        private string _sendTel;//发件人固定电话
        private string _sendMobile;//发件人手机
        private string _sendAddress;//发件人地址
        private string _sendCounty;//发件人地址区或县
        private string _sendCountry;//发件人国家
        private string _sendCity;//发件人城市
        private string _sendProvince;//发件人省份
        #endregion
        #region 属性方法
        public string SendPostCode
        {
            get
            {
                return this._sendpostCode;
            }
            set
            {
                // String comparison is by value, so setting the same text again raises nothing,
                // while null to empty does raise SendPostCode.
                if (this._sendpostCode != value)
                {
                    this._sendpostCode = value;
                    this.OnPropertyChanged("SendPostCode");
                }
            }
        }

        public string SendCompany
        {
            get
            {
                return this._sendCompany;
            }
            set
            {
                // No trimming happens here; a value with surrounding spaces is stored and
                // announced as typed.
                if (this._sendCompany != value)
                {
                    this._sendCompany = value;
                    this.OnPropertyChanged("SendCompany");
                }
            }
        }


        public string SendContact
        {
            get
            {
                return this._sendContact;
            }
            set
            {
                if (this._sendContact != value)
                {
                    this._sendContact = value;
                    this.OnPropertyChanged("SendContact");
                }
            }
        }
        public string SendTel
        {
            get
            {
                return this._sendTel;
            }
            set
            {
                // Phone numbers are kept as plain strings with no format check.
                if (this._sendTel != value)
                {
                    this._sendTel = value;
                    this.OnPropertyChanged("SendTel");
                }
            }
        }
        public string SendMobile
        {
            get
            {
                return this._sendMobile;
            }
            set
            {
                if (this._sendMobile != value)
                {
                    this._sendMobile = value;
                    this.OnPropertyChanged("SendMobile");
                }
            }
        }

        public string SendAddress
        {
            get
            {
                return this._sendAddress;
            }
            set
            {
                // Address text of any length is accepted; this model does not split or limit it.
                if (this._sendAddress != value)
                {
                    this._sendAddress = value;
                    this.OnPropertyChanged("SendAddress");
                }
            }
        }
        public string SendCounty
        {
            get
            {
                return this._sendCounty;
            }
            set
            {
                if (this._sendCounty != value)
                {
                    this._sendCounty = value;
                    this.OnPropertyChanged("SendCounty");
                }
            }
        }
        public string SendCountry
        {
            get
            {
                return this._sendCountry;
            }
            set
            {
                // Free text, not checked against any list of codes.
                if (this._sendCountry != value)
                {
                    this._sendCountry = value;
                    this.OnPropertyChanged("SendCountry");
                }
            }
        }
        public string SendCity
        {
            get
            {
                return this._sendCity;
            }
            set
            {
                if (this._sendCity != value)
                {
                    this._sendCity = value;
                    this.OnPropertyChanged("SendCity");
                }
            }

        }

        public string SendProvince
        {
            get
            {
                return this._sendProvince;
            }
            set
            {
                // As in the other setters, the name passed to OnPropertyChanged must match the
                // property name exactly for bindings to refresh.
                if (this._sendProvince != value)
                {
                    this._sendProvince = value;
                    this.OnPropertyChanged("SendProvince");
                }
            }
        }
        #endregion

        public string Error
        {

            get
            {
                // Only SendPostCode is gathered, so Error is either empty or that one message.
                var properties = new[] { this["SendPostCode"] };
                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 获取错误这些特殊提示是在这里添加的
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {

            get
            {
                // Null or unknown column names fall through to the empty string, meaning valid.
                if (columnName != null)
                {
                    if (columnName == "SendPostCode")
                    {
                        // Whitespace-only postal codes fail as well as null or empty ones, the
                        // same rule as OrderProduct.Name.
                        if (string.IsNullOrWhiteSpace(this.SendPostCode))
                        {
                            return Properties.Resources.SendPostCodeNotNull;
                        }
                    }
                }
                return string.Empty;
            }
        }


    }
}
