/*
 * Provides an editable order with change notification that copies its fields from a
 * LogisticsOrder2 and can be restored from it at any time. Reset, called by the constructor,
 * refills every editable field from Source, chooses default return and web-page options, and
 * rebuilds the product list. Each property setter raises PropertyChanged only when the value
 * actually changes. MyTypes pairs a display name with a code, and the option arrays compare
 * against that code. IDataErrorInfo is implemented but reports no errors, so any error text is
 * shown through ErrorMessage and HasErrorMessage instead.
 */
using JSON.GTA.Entity;
using System;
using System.Linq;

namespace JSON.GTA.Logistics.Dordara
{
    class DordaraOrder : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Return-handling options; Reset picks the one with Value "N" by default.
        /// </summary>
        public static readonly MyTypes[] IsReturns = { new MyTypes("不退回", "N"), new MyTypes("退回", "Y") };

        /// <summary>
        /// Web-page category options; Reset picks the one with Value "A" by default.
        /// </summary>
        public static readonly MyTypes[] WebPages = { new MyTypes("Gift", "A"), new MyTypes("sample", "B"), new MyTypes("Printed Matter", "C"), new MyTypes("Other", "D") };

        /// <summary>
        /// NonSerialized keeps subscribed handlers out of any serialized form of the order.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying is not needed here because handlers are only added or removed through the
            // accessor; with no subscribers nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public DordaraOrder(LogisticsOrder2 order)
        {
            // A null order is rejected before Reset runs, since Reset reads Source immediately.
            if (order == null) { throw new ArgumentNullException("data"); }

            Source = order;

            this.Reset();
        }

        /// <summary>
        /// Overwrites every user edit with the values from Source. It reads Source.Receiver and its
        /// Country without null checks, so the receiver and its country must be set. ServCode,
        /// ErrorMessage and IsSubmitted are left unchanged.
        /// </summary>
        public void Reset()
        {
            this.HaswbNo = Source.Number;
            this.Caddress1 = Source.Receiver.Street;
            // Looks up the country by code in the shared country list; if no code matches, Country
            // becomes null.
            this.Country = Country2Collection.Current.FirstOrDefault(p => p.Code == Source.Receiver.Country.Code);
            this.City = Source.Receiver.City;
            this.Cstate = Source.Receiver.Province;
            this.CName = Source.Receiver.Name;
            this.CTel = Source.Receiver.Tel;
            this.Wt = Source.DeclareWeight;
            this.Ccode = Source.Receiver.Postcode;
            this.Name1 = Source.TradeName;
            this.SValue = Source.DeclareValue;
            this.Remark = Source.Remark;
            this.WebPage = WebPages.FirstOrDefault(s => s.Value == "A");
            this.NameCn = Source.TradeNameCN;
            this.Phone = Source.Receiver.Mobile;
            this.IsRetrun = IsReturns.FirstOrDefault(s => s.Value == "N");

            // When Source has no products, the existing ContainProduct is kept as it is; on first
            // construction that means null.
            if (Source.Products != null && Source.Products.Count() > 0)
            {
                // Each product is wrapped in a new OrderProduct, so edits made in the dialog go to
                // these copies.
                this.ContainProduct = new System.Collections.ObjectModel.ObservableCollection<OrderProduct>(
                    Source.Products.Select(p => new OrderProduct(p)).ToArray());
            }
        }

        /// <summary>
        /// The original order that Reset copies from.
        /// </summary>
        public LogisticsOrder2 Source { get; set; }

        private System.Collections.ObjectModel.ObservableCollection<OrderProduct> _containProduct;

        public System.Collections.ObjectModel.ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set
            {
                // The compare-then-notify pattern in these setters means assigning an equal value
                // raises no event; for reference types such as MyTypes and Country2 that means the
                // same instance.
                if (_containProduct != value)
                {
                    _containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }

        private MyTypes isRetrun;

        public MyTypes IsRetrun
        {
            get { return isRetrun; }
            set
            {
                if (isRetrun != value)
                {
                    isRetrun = value;
                    this.OnPropertyChanged("IsRetrun");
                }
            }
        }


        string phone;

        public string Phone
        {
            get { return phone; }
            set
            {
                if (phone != value) { phone = value; this.OnPropertyChanged("Phone"); }
            }
        }

        string haswbNo;

        public string HaswbNo
        {
            get { return haswbNo; }
            set
            {
                if (haswbNo != value) { haswbNo = value; this.OnPropertyChanged("HaswbNo"); }
            }
        }

        public string caddress1;

        public string Caddress1
        {
            get { return caddress1; }
            set
            {
                if (caddress1 != value) { caddress1 = value; this.OnPropertyChanged("Caddress1"); }
            }
        }

        Country2 country;

        public Country2 Country
        {
            get { return country; }
            set
            {
                if (country != value) { country = value; this.OnPropertyChanged("Country"); }
            }
        }

        string city;

        public string City
        {
            get { return city; }
            set
            {
                if (city != value) { city = value; this.OnPropertyChanged("City"); }
            }
        }

        string cstate;

        public string Cstate
        {
            get { return cstate; }
            set
            {
                if (cstate != value) { cstate = value; this.OnPropertyChanged("Cstate"); }
            }
        }

        string cName;

        public string CName
        {
            get { return cName; }
            set
            {
                if (cName != value) { cName = value; this.OnPropertyChanged("CName"); }
            }
        }

        string cTel;

        public string CTel
        {
            get { return cTel; }
            set
            {
                if (cTel != value) { cTel = value; this.OnPropertyChanged("CTel"); }
            }
        }

        double wt;

        /// <summary>
        /// Weight edited by the dialog's bulk weight operations; starts from Source.DeclareWeight.
        /// </summary>
        public double Wt
        {
            get { return wt; }
            set
            {
                if (wt != value) { wt = value; this.OnPropertyChanged("Wt"); }
            }
        }

        string ccode;

        public string Ccode
        {
            get { return ccode; }
            set
            {
                if (ccode != value) { ccode = value; this.OnPropertyChanged("Ccode"); }
            }
        }

        string name1;

        public string Name1
        {
            get { return name1; }
            set
            {
                if (name1 != value) { name1 = value; this.OnPropertyChanged("Name1"); }
            }
        }

        double sValue;

        /// <summary>
        /// Starts from Source.DeclareValue; the bulk price edits in CreateOrder change product
        /// DeclareValue, not this field.
        /// </summary>
        public double SValue
        {
            get { return sValue; }
            set
            {
                if (sValue != value) { sValue = value; this.OnPropertyChanged("SValue"); }
            }
        }

        string remark;

        public string Remark
        {
            get { return remark; }
            set
            {
                if (remark != value) { remark = value; this.OnPropertyChanged("Remark"); }
            }
        }

        MyTypes webPage;

        public MyTypes WebPage
        {
            get { return webPage; }
            set
            {
                if (webPage != value) { webPage = value; this.OnPropertyChanged("WebPage"); }
            }
        }

        /// <summary>
        /// Reset never sets this, so it stays null until the UI or other code assigns it.
        /// </summary>
        MyTypes servCode;

        public MyTypes ServCode
        {
            get { return servCode; }
            set
            {
                if (servCode != value) { servCode = value; this.OnPropertyChanged("ServCode"); }
            }
        }

        string nameCn;

        public string NameCn
        {
            get { return nameCn; }
            set { if (nameCn != value) { nameCn = value; this.OnPropertyChanged("NameCn"); } }
        }

        private bool _hasErrorMessage;

        /// <summary>
        /// Read-only from outside; it follows ErrorMessage.
        /// </summary>
        public bool HasErrorMessage
        {
            get { return _hasErrorMessage; }
            private set
            {
                if (_hasErrorMessage != value)
                {
                    _hasErrorMessage = value;
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    // Whitespace-only text counts as no error, so HasErrorMessage stays false.
                    this.HasErrorMessage = !String.IsNullOrWhiteSpace(value);
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// CreateOrder removes orders with this flag set when the user confirms removing submitted
        /// items.
        /// </summary>
        private bool _isSubmitted;

        /// <summary>
        /// 是否已经提交
        /// </summary>
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        public string Error
        {
            // Always null, so data binding never sees an object-level validation error.
            get { return null; }
        }

        public string this[string columnName]
        {
            // Always null, so no property is ever marked invalid through IDataErrorInfo.
            get { return null; }
        }
    }

    /// <summary>
    /// Pairs display text (Name) with a code (Value); lookups such as FirstOrDefault match on
    /// Value.
    /// </summary>
    class MyTypes
    {
        public MyTypes(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
