/*
 * Holds the editable shipping details of one order package and reports edits to listeners. Each
 * property with a backing field stores the new value and then raises PropertyChanged with its own
 * name, but only when the value actually differs. ShippingWay is the one property whose getter can
 * return something other than what was stored. PackageId is a plain auto-property and raises no
 * notification, so listeners are not told when it changes.
 */
namespace JSON.GTA.Magento.Entity
{
    using System.ComponentModel;

    /// <summary>
     /// The item for shipping part of order.
     /// </summary>
    [System.Serializable]
    public class MgtOrderPackage : INotifyPropertyChanged
    {
        /// <summary>
        /// Returned by ShippingWay whenever the stored way is null, empty or only whitespace.
        /// </summary>
        public const string DefaultShippingWay = "EMS";

        /// <summary>
        /// Marked NonSerialized so subscribed listeners are not written out with the package; a
        /// deserialized copy starts with this field null and no handlers attached.
        /// </summary>
        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _trackingNumber;
        private string _shippingWay;
        private string _logisticsCompany;
        private string _tradeName;
        private double _declareValue;
        private double _declareWeight;
        private string _remark;
        private string _postAccountId;
        private string _postAccountName;
        private string _postAccountAddress;
        private string _returnPostOffice;

        /// <summary>
        /// Explicit accessors keep all subscriptions in the non-serialized field above rather than
        /// in serialized state.
        /// </summary>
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
        /// Called by each setter after its field is assigned, so a handler that reads the property
        /// back sees the new value; with no subscribers the null check makes it a no-op.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets or sets the package ID.
        /// When null, it is a new created package.
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the tracking number.
        /// </summary>
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }

            set
            {
                // String inequality compares text, not references, so assigning equal text raises
                // nothing, while a change from null to "" counts as a change and does raise the
                // event.
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    this.OnPropertyChanged("TrackingNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the shipping way.
        /// </summary>
        public string ShippingWay
        {
            get
            {
                // A blank stored value falls back to the default, so a stored "  " reads back as
                // "EMS" while the field keeps the spaces.
                if (string.IsNullOrWhiteSpace(_shippingWay))
                {
                    return DefaultShippingWay;
                }

                return _shippingWay;
            }

            set
            {
                // The check uses the raw field, not the getter's result, so setting "" after null,
                // or "EMS" after null, still raises ShippingWay even though the getter returns
                // "EMS" before and after.
                if (_shippingWay != value)
                {
                    _shippingWay = value;
                    this.OnPropertyChanged("ShippingWay");
                }
            }
        }

        /// <summary>
        /// Gets or sets the logistics company name.
        /// </summary>
        public string LogisticsCompany
        {
            get
            {
                return _logisticsCompany;
            }

            set
            {
                if (_logisticsCompany != value)
                {
                    _logisticsCompany = value;
                    this.OnPropertyChanged("LogisticsCompany");
                }
            }
        }

        /// <summary>
        /// Gets or sets the trade name.
        /// </summary>
        public string TradeName
        {
            get
            {
                return _tradeName;
            }

            set
            {
                if (_tradeName != value)
                {
                    _tradeName = value;
                    this.OnPropertyChanged("TradeName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the declare value.
        /// </summary>
        public double DeclareValue
        {
            get
            {
                return _declareValue;
            }

            set
            {
                // Double inequality is exact, so tiny rounding differences count as changes;
                // because NaN != NaN is true, setting NaN again raises the event every time.
                if (_declareValue != value)
                {
                    _declareValue = value;
                    this.OnPropertyChanged("DeclareValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the declare weight value.
        /// </summary>
        public double DeclareWeight
        {
            get
            {
                return _declareWeight;
            }

            set
            {
                // Same exact comparison as DeclareValue: 1.0 then 1.0 raises nothing, 1.0 then
                // 1.0000001 raises DeclareWeight.
                if (_declareWeight != value)
                {
                    _declareWeight = value;
                    this.OnPropertyChanged("DeclareWeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets the remark.
        /// </summary>
        public string Remark
        {
            get
            {
                return _remark;
            }

            set
            {
                if (_remark != value)
                {
                    // Assigned before notifying, so listeners observe the updated remark.
                    _remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// Gets or sets the post account ID.
        /// </summary>
        public string PostAccountId
        {
            get
            {
                return _postAccountId;
            }

            set
            {
                // The post account fields are independent; changing the ID raises only
                // PostAccountId, not the name or address.
                if (_postAccountId != value)
                {
                    _postAccountId = value;
                    this.OnPropertyChanged("PostAccountId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the post account name.
        /// </summary>
        public string PostAccountName
        {
            get
            {
                return _postAccountName;
            }

            set
            {
                if (_postAccountName != value)
                {
                    _postAccountName = value;
                    this.OnPropertyChanged("PostAccountName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the post account address.
        /// </summary>
        public string PostAccountAddress
        {
            get
            {
                return _postAccountAddress;
            }

            set
            {
                if (_postAccountAddress != value)
                {
                    _postAccountAddress = value;
                    this.OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the return post office.
        /// </summary>
        public string ReturnPostOffice
        {
            get
            {
                return _returnPostOffice;
            }

            set
            {
                // Like the other string setters, reassigning the current return post office is
                // ignored and raises no event.
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    this.OnPropertyChanged("ReturnPostOffice");
                }
            }
        }
    }
}
