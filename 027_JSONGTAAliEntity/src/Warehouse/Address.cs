/*
 * Holds a receiver address for a warehouse shipment as validated string properties. Each setter
 * raises a change notification only when the value really changes. Most fields use the same
 * full-match pattern that allows only characters U+0000 to U+00FF, so Chinese text is rejected.
 * Phone and Mobile are linked: the custom rule on Phone needs at least one of them to be
 * non-blank. For that reason the Mobile setter also notifies Phone, so the Phone error is checked
 * again. GetPhoneOrMobile picks one of the two for callers that need a single contact number.
 */
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Verification;

namespace JSON.GTA.Ali.Entity.Warehouse
{
    /// <summary>
    /// 仓储服务地址对象
    /// </summary>
    public class Address : VerifyObject<Address>
    {
        #region country
        /// <summary>
        /// Backing field for Country, which is the only field here that is both required and
        /// limited to U+0000 to U+00FF.
        /// </summary>
        string _country;
        /// <summary>
        /// 国家代码
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressCountryMustEnglishCharacters")]
        [Required(ErrorMessageResourceName = "WarehouseAddressCountryRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string Country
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
        #endregion country

        #region province
        /// <summary>
        /// The length attribute is given bounds 1 to 48 with IgnoreSpace set.
        /// </summary>
        string _province;

        /// <summary>
        /// 收件地址一级地区,省
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressProvinceMustEnglishCharacters")]
        [CustomStringLength(1, 48, typeof(RSEntity), "WarehouseAddressProvince", IgnoreSpace = true)]
        public string Province
        {
            get
            {
                return _province;
            }
            set
            {
                if (_province != value)
                {
                    _province = value;
                    OnPropertyChanged("Province");
                }
            }
        }
        #endregion province

        #region city
        /// <summary>
        /// Same 1 to 48 bounds and IgnoreSpace as Province.
        /// </summary>
        string _city;

        /// <summary>
        /// 收件二级地区,市
        /// </summary>
        [CustomStringLength(1, 48, typeof(RSEntity), "WarehouseAddressCity", IgnoreSpace = true)]
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressCityMustEnglishCharacters")]
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }
        #endregion city


        #region postcode
        /// <summary>
        /// Required, unlike Province and City, which carry only length bounds.
        /// </summary>
        string _postcode;

        /// <summary>
        /// 收件地址邮编，或邮政编码
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressPostcodeMustEnglishCharacters")]
        [Required(ErrorMessageResourceName = "WarehouseAddressPostcodeRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string Postcode
        {
            get
            {
                return _postcode;
            }
            set
            {
                if (_postcode != value)
                {
                    _postcode = value;
                    OnPropertyChanged("Postcode");
                }
            }
        }
        #endregion postcode

        #region streetAddress 
        /// <summary>
        /// Allows up to 256 by its length attribute, the largest bound in this class.
        /// </summary>
        string _streetAddress;

        /// <summary>
        /// 地址
        /// 如：湖畔大学北门
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressStreetMustEnglishCharacters")]
        [CustomStringLength(1, 256, typeof(RSEntity), "WarehouseAddressStreetAddress", IgnoreSpace = true)]
        public string StreetAddress
        {
            get
            {
                return _streetAddress;
            }
            set
            {
                if (_streetAddress != value)
                {
                    _streetAddress = value;
                    OnPropertyChanged("StreetAddress");
                }
            }
        }
        #endregion streetAddress 

        #region name
        /// <summary>
        /// Bounds 1 to 90, without the IgnoreSpace flag that Province, City and StreetAddress set.
        /// </summary>
        string _name;

        /// <summary>
        /// 收件人全名(中文/英文)
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressNameMustEnglishCharacters")]
        [CustomStringLength(1, 90, typeof(RSEntity), "WarehouseAddressName")]
        public string Name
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
        #endregion Name

        #region phone
        /// <summary>
        /// The custom rule placed on this property reads both Phone and Mobile from the validated
        /// instance.
        /// </summary>
        string _phone;

        /// <summary>
        /// 收件人固定电话
        /// </summary>
        [CustomValidation(typeof(Validation), "ValidationAddressPhoneAndMobile")]
        [CustomStringLength(0, 54, typeof(RSEntity), "WarehouseAddressPhone")]
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressPhoneMustEnglishCharacters")]
        public string Phone
        {
            get
            {
                return _phone;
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
        #endregion phone

        #region mobile
        /// <summary>
        /// Minimum bound 0, so a blank mobile passes its own length rule; the one-of-two check is
        /// on Phone.
        /// </summary>
        string _mobile;

        /// <summary>
        /// 收件人手机
        /// </summary>
        [CustomStringLength(0, 30, typeof(RSEntity), "WarehouseAddressMobile")]
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressMobileMustEnglishCharacters")]
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    // Phone is notified first because its cross-field rule depends on Mobile.
                    // Without this, an error saying both are empty would stay on Phone after a
                    // mobile number is entered.
                    OnPropertyChanged("Phone");
                    OnPropertyChanged("Mobile");
                }
            }
        }

        /// <summary>
        /// 获取手机或电话
        /// </summary>
        /// <returns>手机或电话</returns>
        public string GetPhoneOrMobile()
        {
            // A Phone that is null, empty or only whitespace falls back to Mobile, which may
            // itself be null.
            if (string.IsNullOrWhiteSpace(Phone))
            {
                return Mobile;
            }
            else
            {
                return Phone;
            }
        }
        #endregion Mobile

        #region Email
        string _email;
        /// <summary>
        /// 收件人的邮箱地址
        /// </summary>
        [CustomStringLength(0, 64, typeof(RSEntity), "WarehouseAddressEmail")]
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressEmailMustEnglishCharacters")]
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        #endregion

        #region TrademanageId
        /// <summary>
        /// Bounds 0 to 32, so this ID is optional.
        /// </summary>
        string _trademanageId;

        /// <summary>
        /// 物流宝交易订单ID
        /// </summary>
        [CustomStringLength(0, 32, typeof(RSEntity), "WarehouseAddressTrademanageId")]
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressTrademanageIdMustEnglishCharacters")]
        public string TrademanageId
        {
            get
            {
                return _trademanageId;
            }
            set
            {
                if (_trademanageId != value)
                {
                    _trademanageId = value;
                    OnPropertyChanged("TrademanageId");
                }
            }
        }
        #endregion TrademanageId

        #region fax
        /// <summary>
        /// Fax has only the character-range rule and no length or required rule.
        /// </summary>
        string _fax;

        /// <summary>
        /// 收件人传真
        /// </summary>
        [RegularExpression(@"[\x00-\xff]*", ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "WarehouseAddressFaxMustEnglishCharacters")]
        public string Fax
        {
            get
            {
                return _fax;
            }
            set
            {
                if (_fax != value)
                {
                    _fax = value;
                    OnPropertyChanged("Fax");
                }
            }
        }
        #endregion fax
    }
}
