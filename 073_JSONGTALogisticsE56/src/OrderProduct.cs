/*
 * Models one product line of an order as a bindable, editable row. The constructor copies names,
 * SKU, title and image from the host's LogisticsProduct2. It derives line totals from the per-unit
 * declared weight and value, substituting 0.1 and 2 when those are missing. The per-unit figures
 * are kept, so changing Count later recomputes both totals. Validation through IDataErrorInfo only
 * requires the English name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.BLL;

namespace JSON.GTA.Logistics.E56
{
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {

        [NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public OrderProduct(LogisticsProduct2 data) 
        { 
            CnName = data.TradeNameCn;
            EnName = data.TradeNameEn;
            // At this point wweight and ddeclarevalue are still 0, so the Count setter sets both
            // totals to 0; the next two lines overwrite them with the real totals. If Quantity is
            // 0, the setter does nothing because _count is already 0.
            Count = data.Quantity;
            // Line total weight is the declared unit weight times the quantity, rounded to 3
            // places; for example, 0.25 × 3 = 0.75. With no declared weight it is 0.1 per unit and
            // left unrounded, so 3 units give 0.30000000000000004.
            this.Weigth = data.DeclareWeight == null ? 0.1 * data.Quantity : Math.Round(data.DeclareWeight.Value * data.Quantity, 3);
            // Line total value, worked out the same way and rounded to 2 places. A missing
            // declared value counts as 2 per unit, so 3 units give 6.
            this.DelcareValue = data.DeclareValue == null ? 2 * data.Quantity : Math.Round(data.DeclareValue.Value * data.Quantity, 2);
            this.Sku = data.SkuCode;
            this.Title = data.Title;
            this.ImagUrl = data.ImageUri;
            // Per-unit values kept for the Count setter; they are rounded the same way as the
            // totals above, but before multiplying.
            wweight = data.DeclareWeight == null ? 0.1 : Math.Round(data.DeclareWeight.Value, 3);
            ddeclarevalue = data.DeclareValue == null ? 2 : Math.Round(data.DeclareValue.Value, 2);
        }
        
        /// <summary>
        /// Private and never raise change notifications; they only feed the Count setter.
        /// </summary>
        private   double wweight { get; set; }
        private   double ddeclarevalue { get; set; }

        private string _enName;
        private string _cnName;
        private int _count;
        private string _unit;
        /// <summary>
        /// Nullable, but every path here assigns it a number.
        /// </summary>
        private double? _weigth;
        private double _delcareValue;
        private string _origin;
        private string _description;
        private string _taxationID;
        private string _sku;
        private string _title;
        private string _imagUrl;
        
        public string EnName
        {
            get { return _enName; }
            set
            {
                if (_enName != value)
                {
                    _enName = value;
                    OnPropertyChanged("EnName");
                }
            }
        }
        public string CnName
        {
            get { return _cnName; }
            set
            {
                if (_cnName != value)
                {
                    _cnName = value;
                    OnPropertyChanged("CnName");
                }
            }
        }
        public int Count
        {
            get { return _count; }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    // Recomputed without rounding; for example, a unit weight of 0.25 and a Count
                    // of 4 give 1.0. Both totals raise their own notifications before Count does.
                    Weigth = _count * wweight;
                    DelcareValue = _count * ddeclarevalue;
                    OnPropertyChanged("Count");
                }
            }
        }
        public string Unit
        {
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }
        public double? Weigth
        {
            get { return _weigth; }
            set
            {
                if (_weigth != value)
                {
                    _weigth = value;
                    OnPropertyChanged("Weigth");
                }
            }
        }
        public double DelcareValue
        {
            get { return _delcareValue; }
            set
            {
                if (_delcareValue != value)
                {
                    _delcareValue = value;
                    OnPropertyChanged("DelcareValue");
                }
            }
        }
        public string Origin
        {
            get { return _origin; }
            set
            {
                if (_origin != value)
                {
                    _origin = value;
                    OnPropertyChanged("Origin");
                }
            }
        }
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
        public string TaxationID
        {
            get { return _taxationID; }
            set
            {
                if (_taxationID != value)
                {
                    _taxationID = value;
                    OnPropertyChanged("TaxationID");
                }
            }
        }
        public string Sku
        {
            get { return _sku; }
            set
            {
                if (_sku != value)
                {
                    _sku = value;
                    OnPropertyChanged("Sku");
                }
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }
        public string ImagUrl
        {
            get { return _imagUrl; }
            set
            {
                if (_imagUrl != value)
                {
                    _imagUrl = value;
                    OnPropertyChanged("ImagUrl");
                }
            }
        }
        
        /// <summary>
        /// Only EnName is checked, so an empty result means the English name is filled in.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> str = new List<string>();
                str.Add(this["EnName"]);
                return string.Join(Environment.NewLine, str.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        /// <summary>
        /// Any column other than EnName returns an empty string and so counts as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "EnName":
                        if (string.IsNullOrWhiteSpace(EnName))
                        {
                            return Properties.Resources.NotNull;
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }
}
