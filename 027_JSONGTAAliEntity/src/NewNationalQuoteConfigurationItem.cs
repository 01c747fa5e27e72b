/*
 * Represents one priced SKU row of a regional quote: up to seven SKU attributes, a country code,
 * the current prices and the adjusted prices derived from a quote entry. Setting QuotePrice calls
 * SetNewPrice, which reads the owner's ConfigurationType to turn the entry into NewPrice,
 * NewMaxPrice and NewMinPrice. NewPrice in turn sets NationalPriceColor by comparing with
 * OldPrice, and MaxPrice or MinPrice keep IsIdentica in step. The IDataErrorInfo members check the
 * entry's format through the validation handler and reject results below half the original prices.
 * The owner given to the constructor must be non-null before QuotePrice is set or errors are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Validate;
using JSON.GTA.ValidateHandler;
using JSON.GTA.API.Contract;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class NewNationalQuoteConfigurationItem : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Occurs when a mapped property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The owner is fixed here and is only readable afterwards. SetNewPrice and the indexer
        /// both dereference it, so a null owner makes both throw NullReferenceException.
        /// </summary>
        public NewNationalQuoteConfigurationItem(NationalQuoteConfiguration owner)
        {
            OwnerNationQuote = owner;
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        private SkuAttribute _skuProperty1;
        public SkuAttribute SkuProperty1
        {
            get
            {
                return _skuProperty1;
            }
            set
            {
                // Uses ReferenceEquals, so assigning a different SkuAttribute object with the same
                // content still raises the event; the same holds for all seven slots.
                if (!ReferenceEquals(_skuProperty1, value))
                {
                    _skuProperty1 = value;
                    OnPropertyChanged("SkuProperty1");
                }
            }
        }
        private SkuAttribute _skuProperty2;
        public SkuAttribute SkuProperty2
        {
            get
            {
                return _skuProperty2;
            }
            set
            {
                if (!ReferenceEquals(_skuProperty2, value))
                {
                    _skuProperty2 = value;
                    OnPropertyChanged("SkuProperty2");
                }
            }
        }
        private SkuAttribute _skuProperty3;
        public SkuAttribute SkuProperty3
        {
            get
            {
                return _skuProperty3;
            }
            set
            {
                if (!ReferenceEquals(_skuProperty3, value))
                {
                    _skuProperty3 = value;
                    OnPropertyChanged("SkuProperty3");
                }
            }
        }
        private SkuAttribute _skuProperty4;
        public SkuAttribute SkuProperty4
        {
            get
            {
                return _skuProperty4;
            }
            set
            {
                if (!ReferenceEquals(_skuProperty4, value))
                {
                    _skuProperty4 = value;
                    OnPropertyChanged("SkuProperty4");
                }
            }
        }
        private SkuAttribute _skuProperty5;
        public SkuAttribute SkuProperty5
        {
            get
            {
                return _skuProperty5;
            }
            set
            {
                if (!ReferenceEquals(_skuProperty5, value))
                {
                    _skuProperty5 = value;
                    OnPropertyChanged("SkuProperty5");
                }
            }
        }
        private SkuAttribute _skuProperty6;
        public SkuAttribute SkuProperty6
        {
            get
            {
                return _skuProperty6;
            }
            set
            {
                if (!ReferenceEquals(_skuProperty6, value))
                {
                    _skuProperty6 = value;
                    OnPropertyChanged("SkuProperty6");
                }
            }
        }
        private SkuAttribute _skuProperty7;
        public SkuAttribute SkuProperty7
        {
            get
            {
                return _skuProperty7;
            }
            set
            {
                if (!ReferenceEquals(_skuProperty7, value))
                {
                    _skuProperty7 = value;
                    OnPropertyChanged("SkuProperty7");
                }
            }
        }
        /// <summary>
        /// Scratch field rewritten by both SkuPropertys and SkuPropertyIds on every read, so its
        /// value reflects only whichever getter ran last.
        /// </summary>
        private string _skuPropertys;
        public string SkuPropertys
        {
            get
            {
                var tempList = new List<SkuAttribute>
                {
                   SkuProperty1,
                   SkuProperty2,
                   SkuProperty3,
                   SkuProperty4,
                   SkuProperty5,
                   SkuProperty6,
                   SkuProperty7
                };
                // Keeps only the slots that are set, formats each as AttributeId:AttributeValueId
                // and sorts those strings, so slot order does not matter. Sorting is by text
                // rather than by number, so attributes 14:200 and 5:100 come out as
                // "14:200;5:100".
                _skuPropertys = string.Join(";", tempList
                    .Where(s => s != null)
                    .Select(t => t.AttributeId + ":" + t.AttributeValueId)
                    .OrderBy(o => o));

                // The upper-cased country code is appended with no separator, giving
                // "14:200;5:100US" for CountryCode "us". A null CountryCode throws here.
                _skuPropertys += CountryCode.ToUpper();
                return _skuPropertys;
            }
        }

        public string SkuPropertyIds
        {
            get
            {
                var tempList = new List<SkuAttribute>
                {
                   SkuProperty1,
                   SkuProperty2,
                   SkuProperty3,
                   SkuProperty4,
                   SkuProperty5,
                   SkuProperty6,
                   SkuProperty7
                };
                // Produces the same pairs in the same order as SkuPropertys, but one per line and
                // without the country code. The return adds a final \r\n after the last pair.
                _skuPropertys = string.Join(Environment.NewLine, tempList
                    .Where(s => s != null)
                    .Select(t => t.AttributeId + ":" + t.AttributeValueId)
                    .OrderBy(o => o));
                return _skuPropertys + "\r\n";
            }
        }
        public string CountryCode { get; set; }
        private double _maxPrice;
        public double MaxPrice
        {
            get
            {
                return _maxPrice;
            }
            set
            {
                // Compares the raw value before the ToRound(2) result is stored, then recomputes
                // IsIdentica, so MaxPrice 12.5 with MinPrice 12.5 sets it true. Setting MaxPrice
                // or MinPrice does not call SetNewPrice, so NewMaxPrice and NewMinPrice keep their
                // earlier values until QuotePrice changes or SetNewPrice is called.
                if (_maxPrice != value)
                {
                    _maxPrice = value.ToRound(2);
                    OnPropertyChanged("MaxPrice");
                    IsIdentica = MaxPrice == MinPrice;
                }
            }
        }
        private double _minPrice;
        public double MinPrice
        {
            get
            {
                return _minPrice;
            }
            set
            {
                if (_minPrice != value)
                {
                    _minPrice = value.ToRound(2);
                    OnPropertyChanged("MinPrice");
                    IsIdentica = MaxPrice == MinPrice;
                }
            }
        }
        private double _newMaxPrice;
        public double NewMaxPrice
        {
            get { return _newMaxPrice; }
            set
            {
                if (_newMaxPrice != value)
                {
                    _newMaxPrice = value.ToRound(2);
                    OnPropertyChanged("NewMaxPrice");
                }
            }
        }
        private double _newMinPrice;
        public double NewMinPrice
        {
            get { return _newMinPrice; }
            set
            {
                if (_newMinPrice != value)
                {
                    _newMinPrice = value.ToRound(2);
                    OnPropertyChanged("NewMinPrice");
                }
            }
        }
        private string _quotePrice;
        public string QuotePrice
        {
            get { return _quotePrice; }
            set
            {
                if (_quotePrice != value)
                {
                    _quotePrice = value;
                    OnPropertyChanged("QuotePrice");
                    // Raises QuotePrice first and then recomputes the new prices from the new
                    // text; SetNewPrice raises QuotePrice again at its end.
                    SetNewPrice();
                }
            }
        }
        public NationalQuoteConfiguration OwnerNationQuote { get; private set; }
        private bool _isIdentica;
        /// <summary>
        /// 是否定价一致
        /// </summary>
        public bool IsIdentica
        {
            get
            {
                return _isIdentica;
            }
            set
            {
                if (_isIdentica != value)
                {
                    _isIdentica = value;
                    OnPropertyChanged("IsIdentica");
                }
            }
        }
        private double _oldPrice;
        /// <summary>
        /// 零售价
        /// </summary>
        public double OldPrice
        {
            get
            {
                return _oldPrice;
            }
            set
            {
                if (_oldPrice != value)
                {
                    _oldPrice = value.ToRound(2);
                    OnPropertyChanged("OldPrice");
                }
            }
        }
        private double _newPrice;
        /// <summary>
        /// 新价格
        /// </summary>
        public double NewPrice
        {
            get
            {
                return _newPrice;
            }
            set
            {
                if (_newPrice != value)
                {
                    _newPrice = value.ToRound(2);
                    OnPropertyChanged("NewPrice");
                    // The color flag is decided from the unrounded value that was assigned: above
                    // OldPrice gives true, below gives false and equal gives null. With OldPrice
                    // 20, assigning 25 gives true and 15 gives false. This runs only when the
                    // stored price changes, so reassigning the same price leaves the flag as it
                    // was.
                    if (value > OldPrice)
                    {
                        NationalPriceColor = true;
                    }
                    else if (value < OldPrice)
                    {
                        NationalPriceColor = false;
                    }
                    else
                    {
                        NationalPriceColor = null;
                    }
                }
            }
        }
        private bool? _nationPriceColor;
        /// <summary>
        /// true为Black，false为Red
        /// </summary>
        public bool? NationalPriceColor
        {
            get
            {
                return _nationPriceColor;
            }
            set
            {
                if (_nationPriceColor != value)
                {
                    _nationPriceColor = value;
                    OnPropertyChanged("NationalPriceColor");
                }
            }
        }
        /// <summary>
        /// 设置零售价
        /// </summary>
        public void SetNewPrice()
        {
            // Each branch falls back to the current OldPrice, MaxPrice and MinPrice when
            // QuotePrice is blank or "0". A ConfigurationType outside these three cases changes no
            // price.
            switch (OwnerNationQuote.ConfigurationType)
            {
                case NationalQuoteConfigurationType.Percentage:
                    if (!String.IsNullOrWhiteSpace(QuotePrice) && QuotePrice != "0")
                    {
                        // In Percentage mode QuotePrice is a percent change applied to all three
                        // prices. ToRound(2) is applied to the factor, and each setter rounds the
                        // product again. OldPrice 20 with "50" gives a factor of 1.5 and NewPrice
                        // 30, while "-50" gives a factor of 0.5 and NewPrice 10.
                        double tempPercentage = QuotePrice.ToDouble(0);
                        NewPrice = OldPrice * (1 + (tempPercentage / 100)).ToRound(2);
                        NewMaxPrice = MaxPrice * (1 + (tempPercentage / 100)).ToRound(2);
                        NewMinPrice = MinPrice * (1 + (tempPercentage / 100)).ToRound(2);
                    }
                    else
                    {
                        NewPrice = OldPrice.ToRound(2);
                        NewMaxPrice = MaxPrice.ToRound(2);
                        NewMinPrice = MinPrice.ToRound(2);
                    }
                    break;
                case NationalQuoteConfigurationType.Relative:
                    if (!String.IsNullOrWhiteSpace(QuotePrice) && QuotePrice != "0")
                    {
                        // In Relative mode QuotePrice is an amount added to each price, so
                        // OldPrice 20 with "5" gives 25 and "-5" gives 15.
                        NewPrice = OldPrice + QuotePrice.ToDouble(0).ToRound(2);
                        NewMaxPrice = MaxPrice + QuotePrice.ToDouble(0).ToRound(2);
                        NewMinPrice = MinPrice + QuotePrice.ToDouble(0).ToRound(2);
                    }
                    else
                    {
                        NewPrice = OldPrice.ToRound(2);
                        NewMaxPrice = MaxPrice.ToRound(2);
                        NewMinPrice = MinPrice.ToRound(2);
                    }
                    break;
                case NationalQuoteConfigurationType.Absolute:
                    if (!String.IsNullOrWhiteSpace(QuotePrice) && QuotePrice != "0")
                    {
                        // In Absolute mode the entered value replaces all three prices, so "18"
                        // sets NewPrice, NewMaxPrice and NewMinPrice to 18 whatever the old range
                        // was.
                        NewPrice = QuotePrice.ToDouble(0).ToRound(2);
                        NewMaxPrice = QuotePrice.ToDouble(0).ToRound(2);
                        NewMinPrice = QuotePrice.ToDouble(0).ToRound(2);
                    }
                    else
                    {
                        NewPrice = OldPrice.ToRound(2);
                        NewMaxPrice = MaxPrice.ToRound(2);
                        NewMinPrice = MinPrice.ToRound(2);
                    }
                    break;
            }
            // Raises QuotePrice again after the new prices are set, so a bound view re-reads the
            // QuotePrice error, which depends on NewPrice and NewMinPrice.
            OnPropertyChanged("QuotePrice");
        }
        /// <summary>
        /// 整体错误
        /// </summary>
        public string Error
        {
            get
            {
                var tempError = new List<String>();
                tempError.Add(this["QuotePrice"]);
                tempError.Add(this["NewPrice"]);
                return String.Join(Environment.NewLine, tempError.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                IValidateHandler tempValidateHandler = new ValidateHandler.ValidateHandler();
                ValidateResult tempValidateResult = null;
                // Only QuotePrice and NewPrice are checked, and only when QuotePrice is not blank.
                // Any other column, or a blank entry, returns an empty string.
                if (columnName == "NewPrice" || columnName == "QuotePrice")
                {
                    if (!String.IsNullOrWhiteSpace(QuotePrice))
                    {
                        tempValidateResult = tempValidateHandler.Validate(ShopType.Ali, PropertyType.BasePriceValue, QuotePrice);
                        // In Percentage mode the percentage rule replaces the value-rule result
                        // rather than adding to it, so only one format check decides the message.
                        if (OwnerNationQuote.ConfigurationType == NationalQuoteConfigurationType.Percentage)
                        {
                            tempValidateResult = tempValidateHandler.Validate(ShopType.Ali, PropertyType.BasePricePercentage, QuotePrice);
                        }
                        // The half-price checks run before the format result is looked at, so they
                        // take precedence when both fail. With OldPrice 20 the floor is 10, so
                        // NewPrice 9.99 is rejected and 10 passes. A zero OldPrice or MinPrice
                        // skips its own check.
                        if (NewPrice < (OldPrice * 0.5).ToRound(2) && OldPrice != 0)
                        {
                            return "区域定价--调整后价格不能低于零售价50%";
                        }

                        if (NewMinPrice < (MinPrice * 0.5).ToRound(2) && MinPrice != 0)
                        {
                            return "区域定价--调整后价格不能低于零售价50%";
                        }
                    }
                }
                // Reached only when both half-price checks pass; a failed format check then
                // returns the handler's own message.
                if (tempValidateResult != null)
                {
                    if (!tempValidateResult.IsMatch)
                    {
                        return tempValidateResult.ErrorMessage;
                    }
                }
                return String.Empty;
            }
        }

    }
}
