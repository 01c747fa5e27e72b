/*
 * Wraps one `LogisticsOrder2` as an editable row for the order dialog. It copies the receiver
 * fields in `Reset` and raises `PropertyChanged` when a value actually changes, so bound controls
 * follow edits made in code. `IDataErrorInfo` checks three required fields. The static `Ctypes`
 * and `Electrles` lists hold the options that the dialog's menus match by `Value`. `Reset` runs in
 * the constructor and again whenever the dialog resets a row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.GardeVia.Properties;

namespace JSON.GTA.Logistics.GardeVia
{
    public class GardeViaOrder : INotifyPropertyChanged, IDataErrorInfo
    {



        /// <summary>
        /// Shared by every order; `Reset` selects the entry whose `Value` is "O", and the dialog's
        /// menu tags are matched against `Value`.
        /// </summary>
        public static readonly List<MyTypes> Ctypes = new List<MyTypes>() { new MyTypes { Name = "礼品", Value = "G" }, new MyTypes { Name = "文件", Value = "D" }, new MyTypes { Name = "商品货样", Value = "S" }, new MyTypes { Name = "其它", Value = "O" } };
        /// <summary>
        /// Here `Value` equals `Name`. `Reset` never sets `Electrle`, so a new order starts with
        /// null and fails the "Electrle" check until an option is chosen.
        /// </summary>
        public static readonly List<MyTypes> Electrles = new List<MyTypes>() { new MyTypes { Name = "有电", Value = "有电" }, new MyTypes { Name = "没电", Value = "没电" } };

        /// <summary>
        /// The explicit backing field lets `NonSerialized` apply to the handler list, which the
        /// custom event accessors below add to and remove from.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Kept so that `Reset` can recopy the original values at any time.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        public GardeViaOrder(LogisticsOrder2 data)
        {
            // Only `data` itself is checked. `Reset` reads `Receiver` and `Receiver.Country`
            // directly, so an order missing either throws `NullReferenceException` here.
            if (data == null) throw new ArgumentNullException("data");
            Source = data;
            this.Reset();

        }

        /// <summary>
        /// Overwrites only the fields listed below. `Raddr3`, `Rcontent`, `Pquantity`, `Ptvalue`,
        /// `Pcurrencycode`, `Cmemo`, `Electrle`, `Totalweight`, `Servercode`, `IsSubmitted` and
        /// `ErrorMessage` keep their current values.
        /// </summary>
        public void Reset()
        {
            this.Reference = Source.Number;
            this.Rname = Source.Receiver.Name;
            this.Raddr1 = Source.Receiver.Street1;
            this.Raddr2 = Source.Receiver.Street2;
            this.RTel = Source.Receiver.Tel;
            this.Rphone = Source.Receiver.Mobile;
            this.Rpostcode = Source.Receiver.Postcode;
            this.Rprovince = Source.Receiver.Province;
            this.Rccode = Source.Receiver.Country.Code;
            this.Rcity = Source.Receiver.City;
            // The origin country code is fixed, whatever the source order holds.
            this.Occode = "CHINA";
            this.Ctype = Ctypes.FirstOrDefault(s => s.Value == "O");
            // When the source has no products, `ContainProduct` is left as it was: null on a new
            // order, or the previous collection after a later reset.
            if (Source.Products != null && Source.Products.Count() > 0)
                this.ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)).ToArray());

        }
        ObservableCollection<OrderProduct> _containProduct;
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set
            {
                // Compares by reference, so assigning a new collection always notifies, even when
                // it has the same items.
                if (_containProduct != value)
                {
                    _containProduct = value;
                    OnPropertyChanged("ContainProduct");
                }
            }
        }
        string reference;
        public string Reference
        {
            get { return reference; }
            set
            {
                if (reference != value)
                {
                    reference = value;
                    OnPropertyChanged("Reference");
                }
            }
        }

        string rname;
        public string Rname
        {
            get { return rname; }
            // Unlike the other setters, this one neither compares nor raises `PropertyChanged`, so
            // a bound view is not told when `Reset` changes the name.
            set
            {
                
                    rname = value;
                
            }
        }
        string raddr1;
        public string Raddr1
        {
            get { return raddr1; }
            set
            {
                if (raddr1 != value)
                {
                    raddr1 = value;
                    OnPropertyChanged("Raddr1");
                }
            }
        }

        string raddr2;
        public string Raddr2
        {
            get { return raddr2; }
            set
            {
                if (raddr2 != value)
                {
                    raddr2 = value;
                    OnPropertyChanged("Raddr2");
                }
            }
        }
        string raddr3;
        public string Raddr3
        {
            get { return raddr3; }
            set
            {
                if (raddr3 != value)
                {
                    raddr3 = value;
                    OnPropertyChanged("Raddr3");
                }
            }
        }
        string rTel;
        public string RTel
        {
            get { return rTel; }
            set
            {
                if (rTel != value)
                {
                    rTel = value;
                    OnPropertyChanged("RTel");
                }
            }
        }

        string rphone;
        public string Rphone
        {
            get { return rphone; }
            set
            {
                if (rphone != value)
                {
                    rphone = value;
                    OnPropertyChanged("Rphone");
                }
            }
        }

        string rpostcode;
        public string Rpostcode
        {
            get { return rpostcode; }
            set
            {
                if (rpostcode != value)
                {
                    rpostcode = value;
                    OnPropertyChanged("Rpostcode");
                }
            }
        }

        string rprovince;
        public string Rprovince
        {
            get { return rprovince; }
            set
            {
                if (rprovince != value)
                {
                    rprovince = value;
                    OnPropertyChanged("Rprovince");
                }
            }
        }
        string rccode;
        public string Rccode
        {
            get { return rccode; }
            set
            {
                if (rccode != value)
                {
                    rccode = value;
                    OnPropertyChanged("Rccode");
                }
            }
        }
        string rcity;
        public string Rcity
        {
            get { return rcity; }
            set
            {
                if (rcity != value)
                {
                    rcity = value;
                    OnPropertyChanged("Rcity");
                }
            }
        }
        MyTypes ctype;
        public MyTypes Ctype
        {
            get { return ctype; }
            set
            {
                if (ctype != value)
                {
                    ctype = value;
                    OnPropertyChanged("Ctype");
                }
            }
        }


        string occode;
        public string Occode
        {
            get { return occode; }
            set
            {
                if (occode != value)
                {
                    occode = value;
                    OnPropertyChanged("Occode");
                }
            }
        }



        string rcontent;
        public string Rcontent
        {
            get { return rcontent; }
            set
            {
                if (rcontent != value)
                {
                    rcontent = value;
                    OnPropertyChanged("Rcontent");
                }
            }
        }

        /// <summary>
        /// Starts at 0 because `Reset` never sets it; the dialog's bulk edit never stores less than
        /// 1.
        /// </summary>
        int pquantity;
        public int Pquantity
        {
            get { return pquantity; }
            set
            {
                if (pquantity != value)
                {
                    pquantity = value;
                    OnPropertyChanged("Pquantity");
                }
            }
        }

        double ptvalue;
        public double Ptvalue
        {
            get { return ptvalue; }
            set
            {
                // An exact double comparison: any difference, however small, raises a
                // notification.
                if (ptvalue != value)
                {
                    ptvalue = value;
                    OnPropertyChanged("Ptvalue");
                }
            }
        }
        string pcurrencycode;
        public string Pcurrencycode
        {
            get { return pcurrencycode; }
            set
            {
                if (pcurrencycode != value)
                {
                    pcurrencycode = value;
                    OnPropertyChanged("Pcurrencycode");
                }
            }
        }
        string cmemo;
        public string Cmemo
        {
            get { return cmemo; }
            set
            {
                if (cmemo != value)
                {
                    cmemo = value;
                    OnPropertyChanged("Cmemo");
                }
            }
        }

        MyTypes electrle;
        public MyTypes Electrle
        {
            get { return electrle; }
            set
            {
                if (electrle != value)
                {
                    electrle = value;
                    OnPropertyChanged("Electrle");
                }
            }
        }

        double totalweight;
        public double Totalweight
        {
            get { return totalweight; }
            set
            {
                if (totalweight != value)
                {
                    totalweight = value;
                    OnPropertyChanged("Totalweight");
                }
            }
        }

        string servercode;
        public string Servercode
        {
            get { return servercode; }
            set
            {
                if (servercode != value)
                {
                    servercode = value;
                    OnPropertyChanged("Servercode");
                }
            }
        }

        /// <summary>
        /// The dialog's removal step drops every row where this is true.
        /// </summary>
        bool _isSubmitted = false;
        public bool IsSubmitted
        {
            get
            {
                return _isSubmitted;
            }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        string _errorMessage = null;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // `HasErrorMessage` is computed from this value, so its change is announced
                    // here as well.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// True when `ErrorMessage` holds any non-whitespace text.
        /// </summary>
        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ErrorMessage);
            }
        }


        #region IDataErrorInfo 成员

        /// <summary>
        /// Combines the three column checks, skipping empty results, one message per line. For
        /// example, a blank `Rname` and a blank `Servercode` give two `NotNull` texts joined by
        /// `NewLine`; when all three pass, the result is an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                var error = new[] { this["Rname"], this["Electrle"], this["Servercode"] };
                return string.Join(Environment.NewLine, error.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Only "Rname", "Electrle" and "Servercode" are validated; any other column name returns
        /// an empty string, which means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Rname":
                        if (string.IsNullOrWhiteSpace(Rname))
                        {
                            return Resources.NotNull;
                        }
                        break;
                    case "Electrle":
                        if (Electrle == null)
                        {
                            return Resources.NotNull;
                        }
                        break;
                    case "Servercode":
                        if (string.IsNullOrWhiteSpace(Servercode))
                        {
                            return Resources.NotNull;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
