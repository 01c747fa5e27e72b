/*
 * Holds delivery settings as bindable properties: a set of on/off switches, a chosen scanning
 * type, and the name, id, text and image of a selected template. Each setter stores the value and
 * raises PropertyChanged with the property's own name only when the value differs. Bound views
 * therefore refresh on real changes, and repeated assignments stay silent. No setter here checks a
 * value or ties one setting to another.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Every property follows one pattern: compare, store, then notify with a string that must
    /// match the property's name exactly, since bindings match on that string.
    /// </summary>
    public class DeliveryConfig : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization; the explicit accessors
        /// below let this field carry the attribute.
        /// </summary>
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Without subscribers the field is null and nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Every boolean switch here starts false until assigned.
        /// </summary>
        private bool _leaveAmessage;

        public bool LeaveAmessage
        {
            get
            {
                return _leaveAmessage;
            }
            set
            {
                if (_leaveAmessage != value)
                {
                    _leaveAmessage = value;
                    OnPropertyChanged("LeaveAmessage");
                }
            }
        }

        private bool _inventory;

        public bool Inventory
        {
            get
            {
                return _inventory;
            }
            set
            {
                if (_inventory != value)
                {
                    _inventory = value;
                    OnPropertyChanged("Inventory");
                }
            }
        }

        private bool _isCheckQuantity;

        public bool IsCheckQuantity
        {
            get
            {
                return _isCheckQuantity;
            }
            set
            {
                if (_isCheckQuantity != value)
                {
                    _isCheckQuantity = value;
                    OnPropertyChanged("IsCheckQuantity");
                }
            }
        }

        private bool _isMarkSham;

        public bool IsMarkSham
        {
            get
            {
                return _isMarkSham;
            }
            set
            {
                if (_isMarkSham != value)
                {
                    _isMarkSham = value;
                    OnPropertyChanged("IsMarkSham");
                }
            }
        }

        /// <summary>
        /// The field is _templateInfosContext while the property is TemplateInfoContext; the
        /// notification uses the property's spelling, which is the one bindings listen for.
        /// </summary>
        private string _templateInfosContext;

        public string TemplateInfoContext
        {
            get
            {
                return _templateInfosContext;
            }
            set
            {
                // String inequality compares text, not instances, so assigning equal text raises
                // nothing, while null and empty count as different values.
                if (_templateInfosContext != value)
                {
                    _templateInfosContext = value;
                    OnPropertyChanged("TemplateInfoContext");
                }
            }
        }

        private string _templateInfoImageUrl;

        public string TemplateInfoImageUrl
        {
            get
            {
                return _templateInfoImageUrl;
            }
            set
            {
                if (_templateInfoImageUrl != value)
                {
                    _templateInfoImageUrl = value;
                    OnPropertyChanged("TemplateInfoImageUrl");
                }
            }
        }

        /// <summary>
        /// Starts at 0 until a template id is assigned.
        /// </summary>
        private int _templateInfoSqlId;

        public int TemplateInfoSqlId
        {
            get
            {
                return _templateInfoSqlId;
            }
            set
            {
                if (_templateInfoSqlId != value)
                {
                    _templateInfoSqlId = value;
                    OnPropertyChanged("TemplateInfoSqlId");
                }
            }
        }

        private string _templateInfoName;

        public string TemplateInfoName
        {
            get
            {
                return _templateInfoName;
            }
            set
            {
                if (_templateInfoName != value)
                {
                    _templateInfoName = value;
                    OnPropertyChanged("TemplateInfoName");
                }
            }
        }

        private ScanningType _selectScanningType;

        public ScanningType SelectScanningType
        {
            get
            {
                return _selectScanningType;
            }
            set
            {
                if (_selectScanningType != value)
                {
                    _selectScanningType = value;
                    OnPropertyChanged("SelectScanningType");
                }
            }
        }

        private bool _isWeighing;

        public bool IsWeighing
        {
            get
            {
                return _isWeighing;
            }
            set
            {
                if (_isWeighing != value)
                {
                    _isWeighing = value;
                    OnPropertyChanged("IsWeighing");
                }
            }
        }

        private bool _isAutoSubmit;

        public bool IsAutoSubmit
        {
            get
            {
                return _isAutoSubmit;
            }
            set
            {
                if (_isAutoSubmit != value)
                {
                    _isAutoSubmit = value;
                    OnPropertyChanged("IsAutoSubmit");
                }
            }
        }

        private bool _useLocalState;

        public bool UseLocalState
        {
            get
            {
                return _useLocalState;
            }
            set
            {
                if (_useLocalState != value)
                {
                    _useLocalState = value;
                    OnPropertyChanged("UseLocalState");
                }
            }
        }


        private bool _isForecast;
        public bool IsForecast
        {
            get
            {
                return _isForecast;
            }
            set
            {
                if (_isForecast != value)
                {
                    _isForecast = value;
                    OnPropertyChanged("IsForecast");
                }
            }
        }

        private bool _isMin;
        public bool IsMin
        {
            get
            {
                return _isMin;
            }
            set
            {
                if (_isMin != value)
                {
                    _isMin = value;
                    OnPropertyChanged("IsMin");
                }
            }
        }
    }
}
