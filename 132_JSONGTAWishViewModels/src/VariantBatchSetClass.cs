/*
 * Holds the text of the batch-edit fields for variants and validates it through IDataErrorInfo.
 * The fields are strings so that invalid input can be kept and shown as an error instead of
 * failing a binding conversion. ProductViewModel.SetVarsBatchSet reads Error first and parses
 * fields only when no field reports a problem. It treats a blank field as "leave unchanged".
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 变体批量设置数据类
    /// </summary>
    public class VariantBatchSetClass : INotifyPropertyChanged, IDataErrorInfo 
    {
        #region 正则验证
        /// <summary>
        /// 验证价格的Double的正则
        /// </summary>
        static string doubleReg = @"^[+-]?([0-9]*\.?[0-9]+|[0-9]+\.?[0-9]*)([eE][+-]?[0-9]+)?$";

        /// <summary>
        /// 验证数量的正则。
        /// </summary>
        static string intReg = @"^\d+$";
        #endregion

        #region propertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 私有变量 private variable

        /// <summary>
        /// Backing text for each batch field; null or whitespace means "not set".
        /// </summary>
        private string _suggestedPrice;

        private string _price;

        private string _number;

        private string _minTime;

        private string _maxTime;

        private string _shippingCost;

        /// <summary>
        /// Holds the text of the selected enable or disable choice; no rule checks it, and it is
        /// compared as a string when applied.
        /// </summary>
        private string _enabled;
        #endregion

        #region 公开属性 Public  property

        public string SuggestedPrice
        {
            get
            {
                return _suggestedPrice;
            }
            set
            {
                // Raises PropertyChanged only on an actual change, which is what makes a bound
                // view ask the indexer again for that field's error.
                if (_suggestedPrice != value)
                {
                    _suggestedPrice = value;
                    OnPropertyChanged("SuggestedPrice");
                }
            }
        }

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

        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        public string MinTime
        {
            get
            {
                return _minTime;
            }
            set
            {
                if (_minTime != value)
                {
                    _minTime = value;
                    OnPropertyChanged("MinTime");
                }
            }
        }

        public string MaxTime
        {
            get
            {
                return _maxTime;
            }
            set
            {
                if (_maxTime != value)
                {
                    _maxTime = value;
                    OnPropertyChanged("MaxTime");
                }
            }
        }

        public string ShippingCost
        {
            get
            {
                return _shippingCost;
            }
            set
            {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    OnPropertyChanged("ShippingCost");
                }
            }
        }

        public string Enabled
        {
            get
            {
                return _enabled;
            }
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

        #region IDataErrorInfo implementation

        public string Error
        {
            get
            {
                // Collects the messages of all six validated fields and joins the non-blank ones
                // with newlines; Enabled is left out, so it can never block a batch apply. An
                // empty result means every field is valid or blank.
                var list = new[] { this["SuggestedPrice"], this["Price"], this["Number"], this["MinTime"], this["MaxTime"], this["ShippingCost"] };
                return string.Join(Environment.NewLine, list.Where(s => !String.IsNullOrWhiteSpace(s)));
            }
        }

        public String this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SuggestedPrice":
                        // A blank field is valid by design and only filled text is matched against
                        // the pattern, so clearing a field removes its error.
                        if (!String.IsNullOrWhiteSpace(SuggestedPrice) && !Regex.IsMatch(SuggestedPrice, doubleReg))
                        {
                            return WishLang.InputError;
                        }
                        break;
                    case "Price":
                        if (!String.IsNullOrWhiteSpace(Price) && !Regex.IsMatch(Price, doubleReg))
                        {
                            return WishLang.InputError;
                        }
                        break;
                    case "Number":
                        if (!String.IsNullOrWhiteSpace(Number) && !Regex.IsMatch(Number, intReg))
                        {
                            return WishLang.InputError;
                        }
                        break;
                    case "MinTime":
                        if (!String.IsNullOrWhiteSpace(MinTime) && !Regex.IsMatch(MinTime, intReg))
                        {
                            return WishLang.InputError;
                        }
                        break;
                    case "MaxTime":
                        if (!String.IsNullOrWhiteSpace(MaxTime) && !Regex.IsMatch(MaxTime, intReg))
                        {
                            return WishLang.InputError;
                        }
                        break;
                    case "ShippingCost":
                        if (!String.IsNullOrWhiteSpace(ShippingCost) && !Regex.IsMatch(ShippingCost, doubleReg))
                        {
                            return WishLang.InputError;
                        }
                        break;
                    default:
                        break;
                }
                // Null means no error, for valid fields and for any property name not listed here.
                return null;
            }
        }

        #endregion
    }
}
