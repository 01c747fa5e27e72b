/*
 * Holds one international shipping service option, with its costs, priority, destinations and
 * global-shipping flag, and supports data-binding validation. Each setter stores its value and
 * raises PropertyChanged with the property's name only when the new value differs, so bound views
 * refresh without redundant notifications. The indexer validates by property name: ShippingService
 * must not be blank and ShippingServiceCost must not be negative, and any other name returns an
 * empty string. Error combines the messages for those two properties into one newline-separated
 * string, dropping the empty ones.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayItemInternationalShippingServiceOptions : INotifyPropertyChanged, IDataErrorInfo
    {

        /// <summary>
        /// Kept in an explicit field so it can carry NonSerialized. No handler runs while it is
        /// null, because OnPropertyChanged checks for null first.
        /// </summary>
        [field: NonSerialized]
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
        /// Nullable, so an option can exist without a sequence ID. Assigning null over null, or an
        /// equal number, raises nothing.
        /// </summary>
        private int? _seqID;
        public int? SeqID
        {
            get { return _seqID; }
            set
            {
                if (_seqID != value)
                {
                    _seqID = value;
                    OnPropertyChanged("SeqID");
                }
            }
        }

        /// <summary>
        /// Non-nullable, so it reads 0 until set, and setting it to 0 at that point raises nothing.
        /// </summary>
        private int _templateSeqID;
        public int TemplateSeqID
        {
            get { return _templateSeqID; }
            set
            {
                if (_templateSeqID != value)
                {
                    _templateSeqID = value;
                    OnPropertyChanged("TemplateSeqID");
                }
            }
        }

        private double _importCharge;
        public double ImportCharge
        {
            get { return _importCharge; }
            set
            {
                // Exact comparison of doubles, so assigning NaN raises the notification every time
                // because NaN never equals itself.
                if (_importCharge != value)
                {
                    _importCharge = value;
                    OnPropertyChanged("ImportCharge");
                }
            }
        }

        private double _shippingInsuranceCost;
        public double ShippingInsuranceCost
        {
            get { return _shippingInsuranceCost; }
            set
            {
                if (_shippingInsuranceCost != value)
                {
                    _shippingInsuranceCost = value;
                    OnPropertyChanged("ShippingInsuranceCost");
                }
            }
        }

        private string _shippingService;
        public string ShippingService
        {
            get { return _shippingService; }
            set
            {
                if (_shippingService != value)
                {
                    _shippingService = value;
                    OnPropertyChanged("ShippingService");
                }
            }
        }

        private double _shippingServiceAdditionalCost;
        public double ShippingServiceAdditionalCost
        {
            get { return _shippingServiceAdditionalCost; }
            set
            {
                if (_shippingServiceAdditionalCost != value)
                {
                    _shippingServiceAdditionalCost = value;
                    OnPropertyChanged("ShippingServiceAdditionalCost");
                }
            }
        }

        private double _shippingServiceCost;
        public double ShippingServiceCost
        {
            get { return _shippingServiceCost; }
            set
            {
                if (_shippingServiceCost != value)
                {
                    _shippingServiceCost = value;
                    OnPropertyChanged("ShippingServiceCost");
                }
            }
        }

        private int _shippingServicePriority;
        public int ShippingServicePriority
        {
            get { return _shippingServicePriority; }
            set
            {
                if (_shippingServicePriority != value)
                {
                    _shippingServicePriority = value;
                    OnPropertyChanged("ShippingServicePriority");
                }
            }
        }

        private EbayShippingLocationDetails[] _shipToLocation;
        public EbayShippingLocationDetails[] ShipToLocation
        {
            get { return _shipToLocation; }
            set
            {
                // Compared by reference, so changing elements inside the same array raises no
                // notification. Only assigning a different array, or null, does.
                if (_shipToLocation != value)
                {
                    _shipToLocation = value;
                    OnPropertyChanged("ShipToLocation");
                }
            }
        }

        private bool _globalShipping;
        public bool GlobalShipping
        {
            get { return _globalShipping; }
            set
            {
                if (_globalShipping != value)
                {
                    _globalShipping = value;
                    OnPropertyChanged("GlobalShipping");
                }
            }
        }

        public string Error
        {
            // For example, a blank ShippingService and a cost of -1 yield both messages on two
            // lines. With both values valid, the Where filter removes everything and the result is
            // an empty string.
            get
            {
                var strings = new List<string>();
                strings.Add(this["ShippingService"]);
                strings.Add(this["ShippingServiceCost"]);
                return string.Join(Environment.NewLine, strings.Where(e => string.IsNullOrWhiteSpace(e) == false));
            }
        }

        /// <summary>
        /// This is the IDataErrorInfo indexer, where an empty return means the named property is
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ShippingService":
                        // Whitespace-only text counts as missing, just like null or empty text.
                        if (string.IsNullOrWhiteSpace(ShippingService))
                            return Lang.InternationalShippingServiceNotNull;
                        break;
                    case "ShippingServiceCost":
                        // Zero passes; only a negative cost, for example -0.01, returns the
                        // message.
                        if (ShippingServiceCost < 0)
                            return Lang.InternationalShippingServiceCost;
                        break;
                }
                // Reached for valid values and for every column name other than the two that are
                // checked.
                return string.Empty;
            }
        }
    }
}
