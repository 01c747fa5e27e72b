/*
 * Validation helpers and bindable models for Ali product editing. ProductValidate's static methods
 * have the shape CustomValidationAttribute expects; each casts context.ObjectInstance to
 * AliProduct and checks rules that span several of its properties, returning
 * ValidationResult.Success or a message. ValidateLotNum checks the value it is given, while the
 * others ignore theirs and read everything from the product. AliProductCustomProperty normalizes
 * its Name and Value as they are set and reports their errors through IDataErrorInfo by running a
 * ValidateHandler, and VideoInfo is a change-notifying holder of video details.
 */
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.ValidateHandler;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Verification;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 阿里陈列检测验证
    /// </summary>
    public class ProductValidate
    {
        /// <summary>
        /// 每盒件数
        /// </summary>
        public static ValidationResult ValidateLotNum(uint value, ValidationContext context)
        {
            AliProduct product = context.ObjectInstance as AliProduct;
            // The rule depends on the product's PackageType flag: when true the value must be at
            // least 2, so 1 fails; when false it must be exactly 1, so 3 fails; both report the
            // same range message.
            if (product.PackageType && value < 2)
            {
                return (new ValidationResult(RSEntity.ProductLotNumRange));
            }
            if (!product.PackageType && value != 1)
            {
                return (new ValidationResult(RSEntity.ProductLotNumRange));
            }
            return (ValidationResult.Success);
        }
         
        /// <summary>
        /// 长+2*（宽+高) < 2700
        /// </summary>
        public static ValidationResult ValidatePackage(object value, ValidationContext context)
        {
            AliProduct product = context.ObjectInstance as AliProduct;
            // Copies the three dimensions into a local array, so sorting leaves the product
            // untouched and puts the largest side last.
            int[] temps = { product.PackageLength, product.PackageWidth, product.PackageHeight }; 
            Array.Sort(temps);

            // The largest side serves as the length and the other two as width and height: 1000,
            // 600 and 300 give 1000 + 2 * 900 = 2800, which fails, while 100, 50 and 30 give 260;
            // a total of exactly 2700 passes.
            if (((temps[2] + 2 * (temps[1] + temps[0]))) > 2700)
            {
                return (new ValidationResult(RSEntity.ProductPackage));
            }
            return (ValidationResult.Success);
        }

        /// <summary>
        /// 新版宝贝描述
        /// </summary>
        public static ValidationResult ValidateDetailSourceList(object value, ValidationContext context)
        {
            AliProduct product = context.ObjectInstance as AliProduct;
            // When the extension check on the whole list is false the description is rejected
            // outright; otherwise only a list of exactly one locale is checked further, failing
            // when the check is false for both its web and mobile details, so either one passing
            // is enough.
            if (!(product.DetailSourceList.IsEmptyAndGreaterThanZero<DeTailLocale>()))
            {
                return (new ValidationResult("新版描述不能为空"));
            }
            else if (product.DetailSourceList.Count() == 1 && !product.DetailSourceList[0].WebDetail.IsEmptyAndGreaterThanZero<ProductDetailNew>()
                && !product.DetailSourceList[0].MobileDetail.IsEmptyAndGreaterThanZero<ProductDetailNew>())
            {
                return (new ValidationResult("新版描述手机描述和pc描述不能都为空"));
            }
            return (ValidationResult.Success);
        }

        /// <summary>
        /// 区域调价 国内
        /// </summary>
        public static ValidationResult ValidateNationalQuoteConfiguration(object value, ValidationContext context)
        {
            AliProduct product = context.ObjectInstance as AliProduct;
            // Without a configuration there is nothing to check and the product passes.
            if (product.NationalQuoteConfiguration != null)
            {
                string errorMsg = "区域调价范围必须大于-30%";
                double tempvalue = 0.0;
                switch (product.NationalQuoteConfiguration.ConfigurationType)
                {
                    // Percentage mode rejects any item below -30; -30 itself passes, and the first
                    // offending item ends the loop with the shared message.
                    case NationalQuoteConfigurationType.Percentage:
                        foreach (NationalQuoteConfigurationItem item1 in product.NationalQuoteConfiguration.ConfigurationData)
                        {
                            if (item1.Percentage < -30)
                            {
                                return (new ValidationResult(errorMsg));
                            }
                        }
                        break;
                    case NationalQuoteConfigurationType.Relative:
                        // Relative mode turns the 30% floor into an absolute amount from the
                        // lowest price: MinPrice 20 gives -6, so a relative adjustment of -6.5
                        // fails and -6 passes.
                        tempvalue = 0 - (product.MinPrice * 0.3);
                        foreach (NationalQuoteConfigurationItem item2 in product.NationalQuoteConfiguration.ConfigurationData)
                        {
                            if (item2.Relative < tempvalue)
                            {
                                return (new ValidationResult(errorMsg));
                            }
                        }
                        break;
                    // Any other configuration type is accepted without checks.
                    default:
                        break;
                }
            } 
            return (ValidationResult.Success);
        }

    }

    /// <summary>
    /// Event data carrying a changed value as object; handlers must cast NewValue to the type they
    /// expect.
    /// </summary>
    public class ValueChangeEventArgs : EventArgs
    {
        public ValueChangeEventArgs(object newValue)
        {
            this.NewValue = newValue;
        }

        public object NewValue { get; set; }
    }

    public class AliProductCustomProperty : NotifyPropertyBase, IDataErrorInfo, ITranslate
    {
        private string _name;
        [StringValidationAttribute("自定义属性名称", 1, 40, RegexKinds.ScriptWithoutCharForSingle)]
        [TranslateAble]
        public string Name
        {
            get
            {
                // The getter turns the stored null into an empty string, so readers and the
                // validator never receive null.
                if (this._name == null)
                {
                    return string.Empty;
                }
                return this._name;
            }
            set
            {
                // The incoming raw text is compared with the cleaned stored text, so setting " abc
                // " over "abc" still runs cleanup and raises Name even when the stored result ends
                // up the same.
                if (this._name != value)
                {
                    // Blank or whitespace-only input is stored as null and reads back as empty;
                    // other input has RemoveInvalidCharForSingle applied and is then trimmed.
                    if (string.IsNullOrWhiteSpace(value))
                        this._name = null;
                    else
                        this._name = value.RemoveInvalidCharForSingle().Trim();
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private string _nameList;
        [StringValidationAttribute("验证重复错误", 1, 40, RegexKinds.ScriptWithoutCharForSingle)]
        [TranslateAble]
        public string NameList
        {
            get
            {
                return this._nameList;
            }
            set
            {
                if (this._nameList != value)
                {
                    this._nameList = value;
                    // Raising Name as well makes bindings re-read Name, and bindings validating
                    // through IDataErrorInfo re-query its error, whenever NameList changes.
                    this.OnPropertyChanged("NameList");
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private string _value;
        /// <summary>
        /// 属性值
        /// </summary>
        [TranslateAble]
        [StringValidationAttribute("自定义属性值", 1, 70, RegexKinds.ScriptWithoutCharForValue)]
        public string Value
        {
            get
            {
                if (this._value == null)
                {
                    return string.Empty;
                }
                return this._value;
            }
            set
            {
                if (this._value != value)
                {
                    // Same normalization as Name: whitespace-only input becomes null and reads
                    // back as an empty string, other input is cleaned with
                    // RemoveInvalidCharForSingle and trimmed.
                    if (string.IsNullOrWhiteSpace(value))
                        this._value = null;
                    else
                        this._value = value.RemoveInvalidCharForSingle().Trim();
                    this.OnPropertyChanged("Value");
                }
            }
        }

        public string Error
        {
            get
            {
                return this.GetError();
            }
        }

        public string this[string columnName]
        {
            get
            {
                // A new handler is created on every lookup; only Name and Value are checked, with
                // the AliPruductNameCode and AliPruductNameValue property types, and every other
                // column, NameList included, reports no error.
                IValidateHandler validateHandler = new JSON.GTA.ValidateHandler.ValidateHandler();
                Validate.ValidateResult validateResult = null;
                switch (columnName)
                {
                    case "Name":
                        validateResult = validateHandler.Validate(ShopType.Ali, Validate.PropertyType.AliPruductNameCode, this.Name);
                        break;
                    case "Value":
                        validateResult = validateHandler.Validate(ShopType.Ali, Validate.PropertyType.AliPruductNameValue, this.Value);
                        break;
                }
                // A null result for an unchecked column, or a matching result, yields the empty
                // string that marks the column valid.
                if (validateResult != null && !validateResult.IsMatch)
                {
                    return validateResult.ErrorMessage;
                }
                return string.Empty;
            }
        }
    }

 

    /// <summary>
    /// 云视频
    /// </summary>
    public class VideoInfo : INotifyPropertyChanged
    {
        #region property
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
        /// Left out by serializers that honor NonSerialized, so subscribed handlers are not saved
        /// with the video data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion 

        private string _mediaId;
        public string MediaId
        {
            get
            {
                return this._mediaId;
            }
            set
            {
                // Each setter notifies only on an actual change; the string properties compare by
                // content.
                if (this._mediaId != value)
                {
                    this._mediaId = value;
                    OnPropertyChanged("MediaId");
                }
            }
        }

        private string _posterUrl;
        public string PosterUrl
        {
            get
            {
                return this._posterUrl;
            }
            set
            {
                if (this._posterUrl != value)
                {
                    this._posterUrl = value;
                    OnPropertyChanged("PosterUrl");
                }
            }
        }

        private string _mediaStatus;  
        public string MediaStatus
        {
            get
            {
                return this._mediaStatus;
            }
            set
            {
                if (this._mediaStatus != value)
                {
                    this._mediaStatus = value;
                    OnPropertyChanged("MediaStatus");
                }
            }
        }

        private string _mediatype;
        public string MediaType
        {
            get
            {
                return this._mediatype;
            }
            set
            {
                if (this._mediatype != value)
                {
                    this._mediatype = value;
                    OnPropertyChanged("MediaType");
                }
            }
        }

        private long _aliMemberId;
        public long AliMemberId
        {
            get
            {
                return this._aliMemberId;
            }
            set
            {
                if (this._aliMemberId != value)
                {
                    this._aliMemberId = value;
                    OnPropertyChanged("AliMemberId");
                }
            }
        }
    }
}
