/*
 * Models one SKU's national pricing: its attribute combination, a base price, and a bindable list
 * of per-country prices. NationalQuotePrice derives AttrsKey from Attrs whenever Attrs is
 * replaced, giving a string that identifies the combination. SkuAttribute holds one attribute and
 * its value together with their IDs. CountryPrice keeps a country code and the raw price text,
 * which its partial IDataErrorInfo half validates. Attrs, CountryPrices and Price notify on
 * change; the auto-properties do not.
 */
using JSON.GTA.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// sku 到国家定价关系
    /// </summary>
    public class NationalQuotePrice : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// The Attrs setter normally rewrites this key, but it also has a public setter, so a
        /// direct assignment lasts until Attrs is next replaced.
        /// </summary>
        public string AttrsKey { get; set; } = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NationalQuotePrice()
        {
            // Starting with an empty array and an empty collection means Attrs and CountryPrices
            // are non-null on a new instance. The Attrs assignment also runs the AttrsKey logic,
            // which leaves the key empty.
            Attrs = new SkuAttribute[] { };
            CountryPrices = new ObservableCollection<CountryPrice>();
        }
        /// <summary>
        /// sku价格
        /// </summary>
        public double SkuPrice { get; set; }
        private SkuAttribute[] _attrs;
        /// <summary>
        /// 属性
        /// </summary>
        public SkuAttribute[] Attrs
        {
            get
            {
                return _attrs;
            }
            set
            {
                // This compares references, so replacing the array with an equal copy still counts
                // as a change. Editing elements in place updates neither AttrsKey nor listeners.
                if (_attrs != value)
                {
                    _attrs = value;
                    OnPropertyChanged("Attrs");
                    if (value != null && value.Any())
                    {
                        // Pairs are joined in array order. For example, attributes (14, 175) and
                        // (5, 361) give "14:175;5:361", and a null or empty array gives an empty
                        // key.
                        AttrsKey = string.Join(";", value.Select(s => string.Format("{0}:{1}", s.AttributeId, s.AttributeValueId)));
                    }
                    else
                    {
                        AttrsKey = string.Empty;
                    }
                }
            }
        }
        private ObservableCollection<CountryPrice> _countryPrices;
        /// <summary>
        /// 国家定价
        /// </summary>
        public ObservableCollection<CountryPrice> CountryPrices
        {
            get
            {
                return _countryPrices;
            }
            set
            {
                // Only replacing the whole collection notifies here; adding or removing items is
                // reported by the ObservableCollection itself.
                if (_countryPrices != value)
                {
                    _countryPrices = value;
                    OnPropertyChanged("CountryPrices");
                }
            }
        }
    }
    /// <summary>
    /// SKU属性
    /// </summary>
    public class SkuAttribute
    {
        /// <summary>
        /// 属性名
        /// </summary>
        public string AttributeName { get; set; }
        /// <summary>
        /// 属性ID
        /// </summary>
        public long AttributeId { get; set; }
        /// <summary>
        /// 属性值
        /// </summary>
        public string AttributeValue { get; set; }
        /// <summary>
        /// 属性值ID
        /// </summary>
        public long AttributeValueId { get; set; }
        public override string ToString()
        {
            // Shows the value text, or an empty string when it is null.
            return AttributeValue ?? "";
        }
    }
    /// <summary>
    /// 国家价格
    /// </summary>
    public partial class  CountryPrice : INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {   
        #region INotifyPropertyChanged 成员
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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 国家代码
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// The price is held as text, so any input is accepted on assignment; the IDataErrorInfo
        /// indexer then reports text that does not parse as a number.
        /// </summary>
        private string _price;
        /// <summary>
        /// 国家价格
        /// </summary>
        public string Price
        {
            get
            {
                return _price;
            }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
        }
    }
}
