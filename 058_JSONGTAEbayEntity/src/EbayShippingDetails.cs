/*
 * Describes one shipping service offered for a listing: its name, id, cost, handling cost,
 * delivery window in days, alias and selection flags. Most setters raise PropertyChanged only on a
 * real change. ToString and CompareTo both work on ShippingServiceName, so lists display and sort
 * the services by name.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    [Serializable]
    public class EbayShippingDetails : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Lists and combo boxes show the service name. The result is null when no name has been
        /// set.
        /// </summary>
        public override string ToString()
        {
            return this.ShippingServiceName;
        }

        private string _shippingServiceName;
        /// <summary>
        /// 配送名称
        /// </summary>
        public string ShippingServiceName
        {
            get { return _shippingServiceName; }
            set {
                if (_shippingServiceName != value)
                {
                    _shippingServiceName = value;
                    OnPropertyChanged("ShippingServiceName");
                }
            }
        }


        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }


        private bool _isUserDefined;
        public bool IsUserDefined
        {
            get { return _isUserDefined; }
            set {
                if (_isUserDefined != value)
                {
                    _isUserDefined = value;
                    OnPropertyChanged("IsUserDefined");
                }

            }
        }

        private int _shippingServiceId;
        public int ShippingServiceId
        {
            get { return _shippingServiceId; }
            set {
                if (_shippingServiceId != value)
                {
                    _shippingServiceId = value;
                    OnPropertyChanged("ShippingServiceId");
                }
            }
        }


        private string _description;
        /// <summary>
        /// 配送描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }


        private double _shippingCost;
        /// <summary>
        /// 配送费用
        /// </summary>
        public double ShippingCost
        {
            get { return _shippingCost; }
            set {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    OnPropertyChanged("ShippingCost");
                }
            }
        }


        private double _packagingHandlingCosts;
        public double PackagingHandlingCosts
        {
            get { return _packagingHandlingCosts; }
            set
            {
                // Unlike the other setters, this one raises no PropertyChanged, so a bound view is
                // not told when the handling cost changes.
                if (_packagingHandlingCosts != value)
                {
                    _packagingHandlingCosts = value;
                }
            }
        }


        private int _shippingTimeMin;
        /// <summary>
        /// 配送时长起址（天）
        /// </summary>
        public int ShippingTimeMin
        {
            get { return _shippingTimeMin; }
            set {
                if (_shippingTimeMin != value)
                {
                    _shippingTimeMin = value;
                    OnPropertyChanged("ShippingTimeMin");
                }
            }
        }


        private int _shippingTimeMax;
        /// <summary>
        /// 配送时长结束（天）
        /// </summary>
        public int ShippingTimeMax
        {
            get { return _shippingTimeMax; }
            set {
                if (_shippingTimeMax != value)
                {
                    _shippingTimeMax = value;
                    OnPropertyChanged("ShippingTimeMax");
                }
            }
        }

        private string _shippingAlias;
        /// <summary>
        /// 渠道编码
        /// </summary>
        public string ShippingAlias
        {
            get
            {
                // A null, empty or whitespace alias is always read back as null, so callers only
                // need to test for null.
                return string.IsNullOrWhiteSpace(_shippingAlias) ? null : _shippingAlias;
            }
            set
            {
                if (_shippingAlias != value)
                {
                    _shippingAlias = value;
                    OnPropertyChanged("ShippingAlias");
                }
            }
        }



        [field: NonSerializedAttribute()]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The other object's name is compared against this one's, ignoring case, so sorting with
        /// this method puts names in descending order. For example, with this "air" and other
        /// "Boat", the result is positive and "air" sorts after "Boat". Passing any object of a
        /// different type makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                return string.Compare(((EbayShippingDetails)obj).ShippingServiceName, this.ShippingServiceName, true);
            }
            else
            {
                // When compared to null, an item with a null or empty name counts as equal (0),
                // while any named item counts as greater (1).
                if (string.IsNullOrEmpty(this.ShippingServiceName))
                    return 0;
                else
                    return 1;
            }
        }
    }
}
