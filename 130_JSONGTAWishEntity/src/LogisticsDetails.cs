/*
 * Holds per-variant stock and customs data for data-bound editing. Inventories pairs a stock count
 * with a warehouse id, and LogisticsDetails carries customs declaration values, package
 * dimensions, origin, restricted flags and piece count. Most setters store a new value only when
 * it differs from the old one and then raise PropertyChanged with the property's name, so bound
 * views refresh once per real change. LogisticsDetails also implements IDataErrorInfo: the indexer
 * validates one property by name, and Error gathers the indexer's non-blank results, with only the
 * customs code checked. Copy produces a separate LogisticsDetails that can be edited without
 * changing the source.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// One stock entry per warehouse. Only Inventory raises change notifications.
    /// </summary>
    public class Inventories : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Inventories"/> class.
        /// </summary>
        public static Inventories Create(int inventory, string warehouseId)
        {
            // Built with an object initializer, so the Inventory setter runs before any handler
            // can be attached and no event is observed. A count of 0 equals the field default and
            // skips the setter's notification branch.
            return new Inventories()
            {
                Inventory = inventory,
                WarehouseId = warehouseId
            };
        }

        /// <summary>
        /// The handler delegate is excluded from field-based serialization, so subscribers are not
        /// written out with the data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit accessors route subscriptions into the backing delegate field that
        /// OnPropertyChanged reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // A null delegate means no subscribers, in which case nothing is raised.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private int _inventory;
        public int Inventory
        {
            get { return _inventory; }
            set
            {
                // Equal values return early, so assigning the same count twice raises at most one
                // event.
                if (_inventory != value)
                {
                    _inventory = value;
                    OnPropertyChanged("Inventory");
                }
            }
        }
        /// <summary>
        /// Changes here raise no PropertyChanged, so a bound view will not refresh when only the
        /// warehouse changes.
        /// </summary>
        public string WarehouseId { get; set; }
    }
    public class LogisticsDetails : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Returns a new instance with the customs, dimension, origin, restricted-flag and piece
        /// values. TemplateName and SeqID are not carried over and stay at their defaults.
        /// RestrictedFlags is an array, so the copy refers to the same array object as the source.
        /// The new object starts with no PropertyChanged subscribers.
        /// </summary>
        public LogisticsDetails Copy()
        {
            return new LogisticsDetails()
            {

                CustomsDeclaredValue = this.CustomsDeclaredValue,
                CustomsHsCode = this.CustomsHsCode,
                DeclaredLocalName = this.DeclaredLocalName,
                DeclaredName = this.DeclaredName,
                Height = this.Height,
                Length = this.Length,
                Weight = this.Weight,
                Width = this.Width,
                OriginCountry = this.OriginCountry,
                RestrictedFlags = this.RestrictedFlags,
                Pieces = this.Pieces
            };
        }
        private string _templateName;
        public string TemplateName
        {
            get { return _templateName; }
            set
            {
                if (_templateName != value)
                {
                    _templateName = value;
                    OnPropertyChanged("TemplateName");
                }
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification.
        /// </summary>
        public int SeqID { get; set; }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Null means the value is not set. Assigning null over null compares equal under the
        /// lifted != operator and raises no event.
        /// </summary>
        private double? _customsDeclaredValue;
        public double? CustomsDeclaredValue
        {
            get { return _customsDeclaredValue; }
            set
            {
                if (_customsDeclaredValue != value)
                {
                    _customsDeclaredValue = value;
                    OnPropertyChanged("CustomsDeclaredValue");
                }
            }
        }
        private string _customsHsCode;
        public string CustomsHsCode
        {
            get { return _customsHsCode; }
            set
            {
                if (_customsHsCode != value)
                {
                    _customsHsCode = value;
                    OnPropertyChanged("CustomsHsCode");
                }
            }
        }
        private string _declaredLocalName;
        public string DeclaredLocalName
        {
            get { return _declaredLocalName; }
            set
            {
                if (_declaredLocalName != value)
                {
                    _declaredLocalName = value;
                    OnPropertyChanged("DeclaredLocalName");
                }
            }
        }
        private string _declaredName;
        public string DeclaredName
        {
            get { return _declaredName; }
            set
            {
                if (_declaredName != value)
                {
                    _declaredName = value;
                    OnPropertyChanged("DeclaredName");
                }
            }
        }
        private double? _height;
        public double? Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }
        private double? _length;
        public double? Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                }
            }
        }
        private double? _weight;
        public double? Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
        private double? _width;
        public double? Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        private string _originCountry;
        public string OriginCountry
        {
            get { return _originCountry; }
            set
            {
                if (_originCountry != value)
                {
                    _originCountry = value;
                    OnPropertyChanged("OriginCountry");
                }
            }
        }
        /// <summary>
        /// The setter compares array references, not contents. A different array holding identical
        /// flags still raises a change, and editing elements in place raises none.
        /// </summary>
        private RestrictedFlagsEnum[] _restrictedFlags;
        public RestrictedFlagsEnum[] RestrictedFlags
        {
            get { return _restrictedFlags; }
            set
            {
                if (_restrictedFlags != value)
                {
                    _restrictedFlags = value;
                    OnPropertyChanged("RestrictedFlags");
                }
            }
        }
        private int? _pieces;
        public int? Pieces
        {
            get { return _pieces; }
            set
            {
                if (_pieces != value)
                {
                    _pieces = value;
                    OnPropertyChanged("Pieces");
                }
            }
        }

        #region IDataErrorInfo 成员

        /// <summary>
        /// Runs the indexer for each listed name and joins the non-blank messages with CRLF.
        /// Because only CustomsHsCode is listed, the result is either empty or that single message.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Join("\r\n", (from o in new[] { this["CustomsHsCode"] } where !string.IsNullOrWhiteSpace(o) select o));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // A null or blank code passes. Otherwise only the length is tested: "1234" (4
                    // characters) fails, "12345678" (8) passes, and an 11-character code fails.
                    case "CustomsHsCode": return !string.IsNullOrWhiteSpace(this.CustomsHsCode) && (this.CustomsHsCode.Length < 6 || this.CustomsHsCode.Length > 10) ? "海关编码无效：需为4-10的数字" : string.Empty;
                    default:
                        break;
                }
                // Any other property name reports no error.
                return string.Empty;
            }
        }
        #endregion
    }
}
