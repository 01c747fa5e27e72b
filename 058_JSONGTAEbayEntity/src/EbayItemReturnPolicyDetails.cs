/*
 * Holds the return-policy and warranty choices of an eBay item as bindable strings, and raises
 * PropertyChanged whenever a setter receives a different value. Four option properties are checked
 * through IDataErrorInfo: RefundOption, ReturnsWithinOption, ShippingCostPaidByOption and
 * ReturnsAcceptedOption. Each has a private flag that is switched by its Verify method, and the
 * indexer reports a required-value message only when that flag is set and the option is blank.
 * Three of those checks also apply only while ReturnsAcceptedOption equals "ReturnsAccepted", and
 * Error gathers all four results into one newline-separated text.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayItemReturnPolicyDetails : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, kept as an explicit field so it can carry
        /// NonSerialized, which keeps the subscriber list out of serialization by formatters that
        /// honor the attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged = null;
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
        /// Raises PropertyChanged with the given name and does nothing while there are no
        /// subscribers. The names passed by the setters are string literals and must match the
        /// property names exactly, or a listener keyed on the property will not see the change.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _returnPolicyName;

        public string ReturnPolicyName
        {
            get { return _returnPolicyName; }
            set
            {
                // Strings compare by value and case here, so assigning an equal string raises
                // nothing, while going from null to an empty string counts as a change and raises
                // the event.
                if (_returnPolicyName != value)
                {
                    _returnPolicyName = value;
                    OnPropertyChanged("ReturnPolicyName");
                }
            }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private string _eAN;

        public string EAN
        {
            get { return _eAN; }
            set
            {
                if (_eAN != value)
                {
                    _eAN = value;
                    OnPropertyChanged("EAN");
                }
            }
        }

        private string _refund;

        /// <summary>
        /// 退款
        /// </summary>
        public string Refund
        {
            get { return _refund; }
            set
            {
                if (_refund != value)
                {
                    _refund = value;
                    OnPropertyChanged("Refund");
                }
            }
        }

        private string _refundOption;
        public string RefundOption
        {
            get { return _refundOption; }
            set
            {
                if (_refundOption != value)
                {
                    _refundOption = value;
                    OnPropertyChanged("RefundOption");
                }
            }
        }

        /// <summary>
        /// Off by default, so a blank RefundOption is not reported until VerifyRefundOption(true)
        /// is called.
        /// </summary>
        private bool _isVerifyRefundOption;
        /// <summary>
        /// 设置是否需要验证RefundOption的值
        /// </summary>
        /// <param name="isVerifyRefundOption"></param>
        public void VerifyRefundOption(bool isVerifyRefundOption)
        {
            _isVerifyRefundOption = isVerifyRefundOption;
            // The value itself is unchanged. Raising the RefundOption name makes a listener
            // re-read this["RefundOption"], so turning the check on or off shows or clears its
            // message at once.
            OnPropertyChanged("RefundOption");
        }

        private string _returnsWithin;
        /// <summary>
        /// 退货持续时间
        /// </summary>
        public string ReturnsWithin
        {
            get { return _returnsWithin; }
            set
            {
                if (_returnsWithin != value)
                {
                    _returnsWithin = value;
                    OnPropertyChanged("ReturnsWithin");
                }
            }
        }

        private string _returnsWithinOption;
        public string ReturnsWithinOption
        {
            get { return _returnsWithinOption; }
            set
            {
                if (_returnsWithinOption != value)
                {
                    _returnsWithinOption = value;
                    OnPropertyChanged("ReturnsWithinOption");
                }
            }
        }

        /// <summary>
        /// Off by default; when on, it enables the blank check on ReturnsWithinOption, which still
        /// only applies while ReturnsAcceptedOption is "ReturnsAccepted".
        /// </summary>
        private bool _isVerifyReturnsWithinOption;

        /// <summary>
        /// 设置是否需要验证ReturnsWithinOption的值
        /// </summary>
        /// <param name="isVerifyReturnsWithinOption"></param>
        public void VerifyReturnsWithinOption(bool isVerifyReturnsWithinOption)
        {
            _isVerifyReturnsWithinOption = isVerifyReturnsWithinOption;
            OnPropertyChanged("ReturnsWithinOption");
        }

        private string _shippingCostPaidBy;

        /// <summary>
        /// 谁支付运输成本
        /// </summary>
        public string ShippingCostPaidBy
        {
            get { return _shippingCostPaidBy; }
            set
            {
                if (_shippingCostPaidBy != value)
                {
                    _shippingCostPaidBy = value;
                    OnPropertyChanged("ShippingCostPaidBy");
                }
            }
        }

        private string _shippingCostPaidByOption;
        /// <summary>
        /// 谁支付运输成本
        /// </summary>
        public string ShippingCostPaidByOption
        {
            get { return _shippingCostPaidByOption; }
            set
            {
                if (_shippingCostPaidByOption != value)
                {
                    _shippingCostPaidByOption = value;
                    OnPropertyChanged("ShippingCostPaidByOption");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the refund flag: off by default, and gated on
        /// ReturnsAcceptedOption in the indexer.
        /// </summary>
        private bool _isVerifyShippingCostPaidByOption;
        public void VerifyShippingCostPaidByOption(bool isVerifyShippingCostPaidByOption)
        {
            _isVerifyShippingCostPaidByOption = isVerifyShippingCostPaidByOption;
            OnPropertyChanged("ShippingCostPaidByOption");
        }

        private string _restockingFeeValue;

        /// <summary>
        /// 重新库存费
        /// </summary>
        public string RestockingFeeValue
        {
            get { return _restockingFeeValue; }
            set
            {
                if (_restockingFeeValue != value)
                {
                    _restockingFeeValue = value;
                    OnPropertyChanged("RestockingFeeValue");
                }
            }
        }

        private string _restockingFeeValueOption;
        public string RestockingFeeValueOption
        {
            get { return _restockingFeeValueOption; }
            set
            {
                if (_restockingFeeValueOption != value)
                {
                    _restockingFeeValueOption = value;
                    OnPropertyChanged("RestockingFeeValueOption");
                }
            }
        }

        private string _returnsAccepted;

        /// <summary>
        /// 是否允许退货
        /// </summary>
        public string ReturnsAccepted
        {
            get { return _returnsAccepted; }
            set
            {
                if (_returnsAccepted != value)
                {
                    _returnsAccepted = value;
                    OnPropertyChanged("ReturnsAccepted");
                }
            }
        }

        private string _returnsAcceptedOption;
        /// <summary>
        /// Its value decides whether the refund, returns-within and shipping-cost checks run.
        /// Setting it raises only "ReturnsAcceptedOption", so a listener re-reads the messages for
        /// those three options when their own names are raised, for example by the Verify methods.
        /// </summary>
        public string ReturnsAcceptedOption
        {
            get { return _returnsAcceptedOption; }
            set
            {
                if (_returnsAcceptedOption != value)
                {
                    _returnsAcceptedOption = value;
                    OnPropertyChanged("ReturnsAcceptedOption");
                }
            }
        }

        /// <summary>
        /// This is the only flag whose check does not depend on another property: with it on, a
        /// blank ReturnsAcceptedOption is reported by itself.
        /// </summary>
        private bool _isVerifyReturnsAcceptedOption;
        public void VerifyReturnsAcceptedOption(bool isVerifyReturnsAcceptedOption)
        {
            _isVerifyReturnsAcceptedOption = isVerifyReturnsAcceptedOption;
            OnPropertyChanged("ReturnsAcceptedOption");
        }

        /// <summary>
        /// The warranty options take part in no check below; they only store their values and
        /// notify.
        /// </summary>
        private string _warrantyTypeOption;
        public string WarrantyTypeOption
        {
            get { return _warrantyTypeOption; }
            set
            {
                if (_warrantyTypeOption != value)
                {
                    _warrantyTypeOption = value;
                    OnPropertyChanged("WarrantyTypeOption");
                }
            }
        }

        private string _warrantyOfferedOption;
        public string WarrantyOfferedOption
        {
            get { return _warrantyOfferedOption; }
            set
            {
                if (_warrantyOfferedOption != value)
                {
                    _warrantyOfferedOption = value;
                    OnPropertyChanged("WarrantyOfferedOption");
                }
            }
        }

        private string _warrantyDurationOption;
        public string WarrantyDurationOption
        {
            get { return _warrantyDurationOption; }
            set
            {
                if (_warrantyDurationOption != value)
                {
                    _warrantyDurationOption = value;
                    OnPropertyChanged("WarrantyDurationOption");
                }
            }
        }

        /// <summary>
        /// Calls the indexer for the four checked names in a fixed order and joins the non-blank
        /// messages with Environment.NewLine; when nothing fails it is an empty string. Example:
        /// ReturnsAcceptedOption is "ReturnsAccepted", the refund and shipping-cost flags are on,
        /// and both options are blank, so Error is the refund message, a newline, then the
        /// shipping-cost message.
        /// </summary>
        public string Error
        {
            get
            {
                string[] errors = new[] { this["RefundOption"], this["ReturnsWithinOption"], this["ReturnsAcceptedOption"], this["ShippingCostPaidByOption"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the message for one property name, or an empty string for any name not listed or
        /// any check that passes. The switch matches names case-sensitively, and values that are
        /// only whitespace count as blank.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "RefundOption":
                        // Example: with ReturnsAcceptedOption set to "ReturnsAccepted", the flag
                        // set and RefundOption "  ", all three conditions hold and
                        // Lang.RefundOptionNotNull is returned. With any other
                        // ReturnsAcceptedOption, including "returnsaccepted" in different casing,
                        // nothing is reported.
                        if (ReturnsAcceptedOption == "ReturnsAccepted" && _isVerifyRefundOption && string.IsNullOrWhiteSpace(RefundOption)) return Lang.RefundOptionNotNull;
                        break;
                    case "ReturnsWithinOption":
                        if (ReturnsAcceptedOption == "ReturnsAccepted" && _isVerifyReturnsWithinOption && string.IsNullOrWhiteSpace(ReturnsWithinOption)) return Lang.ReturnsWithinOptionNotNull;
                        break;
                    case "ReturnsAcceptedOption":
                        // There is no ReturnsAcceptedOption gate here, so this check runs whenever
                        // its flag is on.
                        if (_isVerifyReturnsAcceptedOption && string.IsNullOrWhiteSpace(ReturnsAcceptedOption)) return Lang.ReturnsAcceptedOptionNotNull;
                        break;
                    case "ShippingCostPaidByOption":
                        if (ReturnsAcceptedOption == "ReturnsAccepted" && _isVerifyShippingCostPaidByOption && string.IsNullOrWhiteSpace(ShippingCostPaidByOption)) return Lang.ShippingCostPaidByOptionNotNull;
                        break;
                }
                return string.Empty;
            }
        }
    }
}
