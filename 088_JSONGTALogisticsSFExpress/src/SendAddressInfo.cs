/*
 * Holds the sender's address and contact details as a bindable object whose setters raise
 * PropertyChanged only when the value actually changes. SendCountry starts as "CN", and every
 * other field starts as null. Validation through IDataErrorInfo applies a single rule, that
 * SendPostCode must not be blank, so Error reports either that one message or an empty string.
 */
using JSON.GTA.Logistics.SFExpress.Properties;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// 提供顺丰用户个性化信息
    /// </summary>
    public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized keeps event subscribers out of binary serialization. The event accessors
        /// below add and remove handlers here.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private string _sendpostCode;/// 邮编
        private string _sendCompany;/// <summary>
        /// 寄件人公司
        /// </summary>
        private string _sendContact;// <summary>
        /// 寄件人姓名
        /// </summary>
        private string _sendTel;/// <summary>
        /// 寄件人电话/区号-电话号码/分机号
        /// </summary>
        private string _sendMobile;// <summary>
        /// 寄件人手机
        /// </summary> 
        private string _sendAddress;// <summary>
        /// 寄件人具体地址
        /// </summary>
        private string _sendCounty;// <summary>
        /// 寄件人区/镇
        /// </summary>
        private string _sendCountry = "CN";// <summary>
        /// 寄件人国家
        /// </summary>
        private string _sendCity;// <summary>
        /// 寄件人城市
        /// </summary>
        private string _sendProvince;// <summary>
        /// 寄件人省份
        /// </summary>
        private string j_shippercode;//发件人代码

        /// <summary>
        /// 用户属性改变时
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Custom accessors route subscriptions into the NonSerialized backing field instead of
            // a compiler-generated one.
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// 提示用户指定属性改变时
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, a change raises nothing.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // String inequality is ordinal, so a change of case alone, such as "ab" to "AB",
                // counts as a change and notifies.
                if (this._sendpostCode != value)
                {
                    _sendpostCode = value;
                    OnPropertyChanged("SendPostCode");
                }
            }
        }
        
        public string SendCompany
        {
            get { return _sendCompany; }
            set
            {
                if (this._sendCompany != value)
                {
                    _sendCompany = value;
                    OnPropertyChanged("SendCompany");
                }
            }
        }
       
        public string SendContact
        {
            get { return _sendContact; }
            set
            {
                if (this._sendContact != value)
                {
                    _sendContact = value;
                    OnPropertyChanged("SendContact");
                }
            }
        }
        
        public string SendTel
        {
            get { return _sendTel; }
            set
            {
                if (this._sendTel != value)
                {
                    _sendTel = value;
                    OnPropertyChanged("SendTel");
                }
            }
        }
        
        public string SendMobile
        {
            get { return _sendMobile; }
            set
            {
                if (this._sendMobile != value)
                {
                    _sendMobile = value;
                    OnPropertyChanged("SendMobile");
                }
            }
        }
        
        public string SendAddress
        {
            get { return _sendAddress; }
            set
            {
                if (this._sendAddress != value)
                {
                    _sendAddress = value;
                    OnPropertyChanged("SendAddress");
                }
            }
        }
        
        public string SendCounty
        {
            get { return _sendCounty; }
            set
            {
                if (this._sendCounty != value)
                {
                    _sendCounty = value;
                    OnPropertyChanged("SendCounty");
                }
            }
        }
        
        /// <summary>
        /// Returns "CN" until it is set. Assigning null is accepted and is not validated.
        /// </summary>
        public string SendCountry
        {
            get { return _sendCountry; }
            set
            {
                if (this._sendCountry != value)
                {
                    _sendCountry = value;
                    OnPropertyChanged("SendCountry");
                }
            }
        }
        
        public string SendCity
        {
            get { return _sendCity; }
            set
            {
                if (this._sendCity != value)
                {
                    _sendCity = value;
                    OnPropertyChanged("SendCity");
                }
            }
        }
        
        public string SendProvince
        {
            get { return _sendProvince; }
            set
            {
                if (this._sendProvince != value)
                {
                    _sendProvince = value;
                    OnPropertyChanged("SendProvince");
                }
            }
        }
        
        public string J_shippercode
        {
            get { return j_shippercode; }
            set
            {
                if (this.j_shippercode != value)
                {
                    j_shippercode = value;
                    OnPropertyChanged("j_shippercode");
                }
            }
        }

        #region IDataErrorInfo

        public string Error
        {
            get
            {
                // Only SendPostCode is checked, so the joined result has at most one line.
                var props = new[] { this["SendPostCode"] };

                return string.Join(Environment.NewLine, props.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Every other column name, including all the other Send properties, is valid
                // whatever its value. A whitespace-only postcode fails just like an empty one.
                if (columnName == "SendPostCode")
                {
                    if (string.IsNullOrWhiteSpace(SendPostCode))
                        return Resources.SendPostCodeNotNull;
                }
                return string.Empty;
            }
        }

        #endregion
    }

}
