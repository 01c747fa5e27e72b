/*
 * Holds the text typed into a batch-edit form for product variants and checks it through
 * IDataErrorInfo. Every field is stored as a raw string, so invalid text can stay in the box while
 * the indexer reports it, and blank fields always pass. Prices and shipping cost must match a
 * decimal pattern, and the quantity and time fields must match a non-negative integer pattern.
 * Enabled is not validated.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 变种批量设置窗口使用的类
    /// </summary>
    public class VariantBatchSetClass : INotifyPropertyChanged, IDataErrorInfo
    {
        
        #region INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invoked only when a handler is attached; each setter calls it only when the value
        /// actually changes.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region SuggestedPrice

        private string _suggestedPrice;

        public string SuggestedPrice
        {
            get { return _suggestedPrice; }
            set
            {
                if (_suggestedPrice != value)
                {
                    _suggestedPrice = value;
                    OnPropertyChanged("SuggestedPrice");
                }
            }
        }
        #endregion
        #region Price
        private string _price;

        public string Price
        {
            get { return _price; }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
        }
        #endregion
        #region Number
        private string _number;

        public string Number
        {
            get { return _number; }
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged("Number");
                }
            }
        }
        #endregion
        #region MinTime
        private string _minTime;

        public string MinTime
        {
            get { return _minTime; }
            set
            {
                if (_minTime != value)
                {
                    _minTime = value;
                    OnPropertyChanged("MinTime");
                }
            }
        }
        #endregion
        #region MaxTime
        private string _maxTime;

        public string MaxTime
        {
            get { return _maxTime; }
            set
            {
                if (_maxTime != value)
                {
                    _maxTime = value;
                    OnPropertyChanged("MaxTime");
                }
            }
        }
        #endregion
        #region ShippingCost
        private string _shippingCost;

        public string ShippingCost
        {
            get { return _shippingCost; }
            set
            {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    OnPropertyChanged("ShippingCost");
                }
            }
        }
        #endregion
        #region Enabled
        /// <summary>
        /// Enabled has no rule in the indexer and is not part of Error.
        /// </summary>
        private string _enabled;
        /// <summary>
        /// 可用性
        /// </summary>
        public string Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }
        #endregion
        
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error
        {
            get 
            {
                // Six properties are validated here; Enabled is left out.
                string[] validationProperties =
                {
                    this["SuggestedPrice"],this["Price"],this["Number"],this["MinTime"],
                    this["MaxTime"],this["ShippingCost"]
                };
                // Messages are joined with newlines; an empty string means all fields passed.
                return String.Join(Environment.NewLine, validationProperties.Where(s => !String.IsNullOrWhiteSpace(s)));
            }
        }

        /// <summary>
        /// 索引器
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SuggestedPrice":
                        // Blank text passes; anything else must match doubleReg.
                        if (!(String.IsNullOrWhiteSpace(SuggestedPrice)) && !Regex.IsMatch(SuggestedPrice, doubleReg))
                        {
                            return lang.InputError;
                        }
                        break;
                    case "Price":
                        if (!String.IsNullOrWhiteSpace(Price) && !Regex.IsMatch(Price, doubleReg))
                        {
                            return lang.InputError;
                        }
                        break;
                    case "Number":
                        // Integer fields use intReg, so "5" passes while "-5", "5.0" and "+5"
                        // fail.
                        if (!String.IsNullOrWhiteSpace(Number) && !Regex.IsMatch(Number, intReg))
                        {
                            return lang.InputError;
                        }
                        break;
                    case "MinTime":
                        if (!String.IsNullOrWhiteSpace(MinTime) && !Regex.IsMatch(MinTime, intReg))
                        {
                            return lang.InputError;
                        }
                        break;
                    case "MaxTime":
                        if (!String.IsNullOrWhiteSpace(MaxTime) && !Regex.IsMatch(MaxTime, intReg))
                        {
                            return lang.InputError;
                        }
                        break;
                    case "ShippingCost":
                        if (!String.IsNullOrWhiteSpace(ShippingCost) && !Regex.IsMatch(ShippingCost, doubleReg))
                        {
                            return lang.InputError;
                        }
                        break;
                }
                // Null is returned for valid values and unknown names; Error filters it out with
                // its blank check.
                return null;
            }
        }

        /// <summary>
        /// Optional sign, digits with at most one decimal point, then an optional exponent: "12",
        /// "-1.5", ".5", "3." and "2.5e-3" match, while "1,5", "1.2.3" and "e5" do not; only ASCII
        /// digits count.
        /// </summary>
        static string doubleReg = @"^[+-]?([0-9]*\.?[0-9]+|[0-9]+\.?[0-9]*)([eE][+-]?[0-9]+)?$";
        /// <summary>
        /// One or more digits and nothing else, so no sign, decimal point or spaces; in .NET \d
        /// also matches other Unicode decimal digits.
        /// </summary>
        static string intReg = @"^\d+$";
    }
}
