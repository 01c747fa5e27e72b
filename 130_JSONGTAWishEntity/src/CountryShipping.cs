/*
 * Holds one shipping destination's settings, with optional nested per-warehouse entries of the
 * same type, and a `ShippingType` enum whose `Display` names label the choices. The five
 * properties with backing fields raise `PropertyChanged` only when the value actually changes. The
 * other properties do not. `Copy` clones an entry together with its warehouse list.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Wish.Entity
{
    [Serializable]
    public class CountryShipping : INotifyPropertyChanged
    {
        /// <summary>
        /// The handler field is marked `NonSerialized`, so subscribers are not serialized with the
        /// entity. After deserialization the field is null, and no notifications go out until
        /// handlers subscribe again.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// When no handler is attached, nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// `CountryCode`, `ApiCode`, `RegionalCode` and `Warehouses` are plain auto-properties, so
        /// changing them raises no notification.
        /// </summary>
        public ShippingCountryCode CountryCode { get; set; }

        /// <summary>
        /// 平台的目的地代码（国家二字码，或仓库的地区代码）
        /// </summary>
        public string ApiCode { get; set; }

        /// <summary>
        /// 地区代码（指定仓库的目的地）
        /// </summary>
        public string RegionalCode { get; set; }

        private bool _isEnabled;
        /// <summary>
        /// 是否运送到此目的地
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            // The guard compares before assigning, so setting `true` twice raises one
            // notification, not two.
            set { if (_isEnabled != value) { _isEnabled = value; this.OnPropertyChanged("IsEnabled"); } }
        }

        private int? _maxDeliveryDays;
        /// <summary>
        /// 最长运达天数
        /// </summary>
        public int? MaxDeliveryDays
        {
            get { return _maxDeliveryDays; }
            // Nullable comparison treats null as unequal to any number, so going from 5 to null
            // raises a notification, while null to null raises nothing.
            set { if (_maxDeliveryDays != value) { _maxDeliveryDays = value; this.OnPropertyChanged("MaxDeliveryDays"); } }
        }

        private double? _price;
        /// <summary>
        /// 运费（空则用产品的默认运费）
        /// </summary>
        public double? Price
        {
            get { return _price; }
            set { if (_price != value) { _price = value; this.OnPropertyChanged("Price"); } }
        }

        /// <summary>
        /// 此国家下指定仓库（地区）的运费
        /// </summary>
        public System.Collections.Generic.List<CountryShipping> Warehouses { get; set; }
        /// <summary>
        /// Because `ProductShipping` is 0, a new instance starts with `ProductShipping` selected.
        /// </summary>
        private ShippingType _selectShippingType;
        public ShippingType SelectShippingType
        {
            get { return _selectShippingType; }
            set
            {
                if (_selectShippingType != value)
                {
                    _selectShippingType = value;
                    this.OnPropertyChanged("SelectShippingType");
                }
            }
        }
        private Double _shippingPrice;
        public Double ShippingPrice
        {
            get { return _shippingPrice; }
            set
            {
                if (_shippingPrice != value)
                {
                    _shippingPrice = value;
                    this.OnPropertyChanged("ShippingPrice");
                }
            }
        }

        /// <summary>
        /// A new array is built on every read, in the order `CustomPrice`, `ProductShipping`,
        /// `DisabledCountry`, not in the enum's numeric order.
        /// </summary>
        public ShippingType[] ShippingTypes
        {
            get
            {
                return new ShippingType[] 
                { 
                    ShippingType.CustomPrice
                    ,ShippingType.ProductShipping
                    ,ShippingType.DisabledCountry
                };
            }
        }

        /// <summary>
        /// `Warehouses` is rebuilt by calling `Copy` on each entry, so nested entries are cloned at
        /// every depth. A null entry stays null, and a null list stays null. Event subscribers are
        /// not carried over.
        /// </summary>
        public CountryShipping Copy()
        {
            return new CountryShipping()
            {
                CountryCode = this.CountryCode
                , SelectShippingType = this.SelectShippingType
                , ShippingPrice = this.ShippingPrice
                , ApiCode = this.ApiCode
                , RegionalCode = this.RegionalCode
                , IsEnabled = this.IsEnabled
                , MaxDeliveryDays = this.MaxDeliveryDays
                , Price = this.Price
                , Warehouses = this.Warehouses?.ConvertAll(o => o?.Copy())
            };
        }
    }

    public enum ShippingType
    {
        [Display(Name = "使用产品运费")]
        ProductShipping = 0,
        [Display(Name = "自定义运费")]
        CustomPrice = 1,
        [Display(Name = "不运送此国家")]
        DisabledCountry = 2,

    }
}
