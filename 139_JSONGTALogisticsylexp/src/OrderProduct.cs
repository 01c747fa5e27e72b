/*
 * Holds one declared product line of an order as an editable record that reports its own changes.
 * The constructor copies declaration data from a LogisticsProduct2, using a price of 0 and a
 * weight of 0.3 when those values are missing. It also leaves CxGCodeA as an empty string. Each
 * property setter stores a value only when it differs from the current one, then raises
 * PropertyChanged through OnPropertyChanged. Validation goes through IDataErrorInfo: the indexer
 * checks three properties by name, and Error gathers their messages into one string.
 */
namespace JSON.GTA.Logistics.ylexp
{
    using JSON.GTA;
    using JSON.GTA.Entity;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Validation covers only DeclareNameEn, DeclarePrice and DeclareQuantity; the other five
    /// properties accept any value, including null.
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing delegate for the PropertyChanged event; the explicit add/remove accessors
        /// combine handlers into this field, which carries the NonSerialized attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _declareNameEn;
        private string _declareNameCn;
        private double _declarePrice;
        private string _productUrl;
        private int _declareQuantity;
        private string _cxGCodeA;
        private string _cxGCodeB;
        private double _declareWeight;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// When there are no subscribers the field is null and nothing is raised. Callers pass the
        /// property name as a string literal, so renaming a property means changing that literal as
        /// well.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Values are assigned through the setters, so each one raises PropertyChanged, but no
        /// handler can be attached yet. Example: a source with DeclareValue null and DeclareWeight
        /// null gives DeclarePrice 0.0 and DeclareWeight 0.3. The zero price then fails the
        /// indexer's DeclarePrice check.
        /// </summary>
        public OrderProduct(LogisticsProduct2 source)
        {
            if (source.DeclareValue.HasValue)
            {
                this.DeclarePrice = source.DeclareValue.Value;
            }
            else
            {
                this.DeclarePrice = 0.0;
            }
            this.DeclareNameCn = source.TradeNameCn;
            this.DeclareNameEn = source.TradeNameEn;
            this.DeclareQuantity = source.Quantity;
            double? declareWeight = source.DeclareWeight;
            // A declared weight of exactly 0 is kept as 0; only a missing value is replaced with
            // 0.3.
            this.DeclareWeight = declareWeight.HasValue ? declareWeight.GetValueOrDefault() : 0.3;
            this.CxGCodeA = "";
            this.CxGCodeB = source.SkuCode;
            this.ProductUrl = source.ProductUrl;
        }

        public string DeclareNameEn
        {
            get
            {
                return this._declareNameEn;
            }
            set
            {
                if (this._declareNameEn != value)
                {
                    this._declareNameEn = value;
                    this.OnPropertyChanged("DeclareNameEn");
                }
            }
        }

        public string DeclareNameCn
        {
            get
            {
                return this._declareNameCn;
            }
            set
            {
                if (this._declareNameCn != value)
                {
                    this._declareNameCn = value;
                    this.OnPropertyChanged("DeclareNameCn");
                }
            }
        }

        public double DeclarePrice
        {
            get
            {
                return this._declarePrice;
            }
            set
            {
                if (this._declarePrice != value)
                {
                    this._declarePrice = value;
                    this.OnPropertyChanged("DeclarePrice");
                }
            }
        }

        public string ProductUrl
        {
            get
            {
                return this._productUrl;
            }
            set
            {
                if (this._productUrl != value)
                {
                    this._productUrl = value;
                    this.OnPropertyChanged("ProductUrl");
                }
            }
        }

        public int DeclareQuantity
        {
            get
            {
                return this._declareQuantity;
            }
            set
            {
                if (this._declareQuantity != value)
                {
                    this._declareQuantity = value;
                    this.OnPropertyChanged("DeclareQuantity");
                }
            }
        }

        public string CxGCodeA
        {
            get
            {
                return this._cxGCodeA;
            }
            set
            {
                if (this._cxGCodeA != value)
                {
                    this._cxGCodeA = value;
                    this.OnPropertyChanged("CxGCodeA");
                }
            }
        }

        public string CxGCodeB
        {
            get
            {
                return this._cxGCodeB;
            }
            set
            {
                if (this._cxGCodeB != value)
                {
                    this._cxGCodeB = value;
                    this.OnPropertyChanged("CxGCodeB");
                }
            }
        }

        public double DeclareWeight
        {
            get
            {
                return this._declareWeight;
            }
            set
            {
                if (this._declareWeight != value)
                {
                    this._declareWeight = value;
                    this.OnPropertyChanged("DeclareWeight");
                }
            }
        }

        /// <summary>
        /// Asks the indexer about the three checked properties, drops empty results and joins the
        /// rest with the "、" separator, in the order name, price, quantity. Example: an empty
        /// English name plus a quantity of 0 gives two messages joined once. With no failures the
        /// result is null, not an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                string[] source = new string[] { this["DeclareNameEn"], this["DeclarePrice"], this["DeclareQuantity"] };
                source = ((IEnumerable<string>) source).ToList<string>().FindAll(e => !string.IsNullOrEmpty(e)).ToArray<string>();
                if (source.Length > 0)
                {
                    return string.Join("、", source);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns string.Empty for a property that passes, for names it does not check, and for a
        /// null name. Price and quantity share the GreaterThanZero template, filled with their
        /// Keywords entry.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string str;
                if ((str = columnName) != null)
                {
                    if (str == "DeclareNameEn")
                    {
                        if (string.IsNullOrEmpty(this.DeclareNameEn))
                        {
                            return string.Format(Formats.NotNull, Keywords.DeclareNameEn);
                        }
                    }
                    else if (str == "DeclarePrice")
                    {
                        // Zero counts as invalid, so the 0.0 fallback from the constructor fails
                        // this check; negative prices fail too.
                        if (this.DeclarePrice <= 0.0)
                        {
                            return string.Format(Formats.GreaterThanZero, Keywords.DeclarePrice);
                        }
                    }
                    else if ((str == "DeclareQuantity") && (this.DeclareQuantity <= 0))
                    {
                        return string.Format(Formats.GreaterThanZero, Keywords.DeclareQuantity);
                    }
                }
                return string.Empty;
            }
        }
    }
}
