/*
 * Wraps one LogisticsOrder2 as an editable form model for this carrier's order, with validation.
 * The constructor stores the source and calls Reset. Reset fills the form properties from the
 * source, picks default options from the static lists, turns the products into OrderProduct rows
 * and sets the tax fields from the order's taxed type. Setters store a value only when it differs
 * and then raise PropertyChanged; ErrorMessage also updates HasErrorMessage. Validation applies
 * only to the receiver name, city, postcode and province.
 */
namespace JSON.GTA.Logistics.ylexp
{
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics.ylexp.Properties;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Reset never sets EMSKIND, RSMS, RuinitName, MD5, IsSubmitted or ErrorMessage, so they keep
    /// their defaults until something else assigns them.
    /// </summary>
    public class ylexpOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Handler list behind PropertyChanged, filled by the event's explicit add/remove accessors
        /// and marked NonSerialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private ObservableCollection<OrderProduct> _containProducts;
        /// <summary>
        /// Shared option lists for the selection properties. Reset picks entries from them by Name,
        /// so its lookups of "0", "1", "EIO" and "EOT" depend on these entries. The fields are
        /// read-only but the lists are not, so a change to a list affects every instance.
        /// </summary>
        public static readonly List<MyType> ItemTypes = new List<MyType> { new MyType("0", "文件"), new MyType("1", "包裹"), new MyType("2", "防水袋") };
        public static readonly List<MyType> NLanguages = new List<MyType> { new MyType("0", "中国大陆"), new MyType("1", "华语"), new MyType("2", "其它地域") };
        public static readonly List<MyType> NPayWays = new List<MyType> { new MyType("0", "月结"), new MyType("1", "现付"), new MyType("2", "到付") };
        public static readonly List<MyType> CPayDirs = new List<MyType> { new MyType("EIO", "IOSS"), new MyType("ENO", "no-IOSS"), new MyType("EOT", "other") };
        private Country2 _rcountry;
        private MyType _itemType;
        private MyType _nLanuage;
        private MyType _npayWay;
        private string _trackingNumber;
        private string _num;
        private string _emskind;
        private string _receiver;
        private string _street1;
        private string _street2;
        private string _rsms;
        private string _rphone;
        private string _ruinitName;
        private string _rPostCode;
        private string _rCity;
        private string _rProvince;
        private string _rEmail;
        private string _cRIDCard;
        private string _cSIDCard;
        private MyType _cPayDir;
        private string _memo;
        private string _md5;
        private bool _isSubmitted;
        private bool _hasErrorMessage;
        private string _errorMessage;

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
        /// Virtual, so a derived class can hook every change notification; with no subscribers it
        /// does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The null check runs before Source is assigned, so Reset never starts with a null order;
        /// the exception reports the parameter as "data".
        /// </summary>
        public ylexpOrder(LogisticsOrder2 order)
        {
            if (order == null)
            {
                throw new ArgumentNullException("data");
            }
            this.Source = order;
            this.Reset();
        }

        /// <summary>
        /// Calling Reset again throws away edits by reassigning each property from Source; only
        /// values that differ raise PropertyChanged. It dereferences Source.Receiver,
        /// Receiver.Country, OldLogistics and CurrentShop, so all of them must be non-null.
        /// </summary>
        public void Reset()
        {
            // FirstOrDefault returns null when no entry has that Name, so the property becomes
            // null instead of the call throwing.
            this.ItemType = Enumerable.FirstOrDefault<MyType>(ItemTypes, s => s.Name == "1");
            this.NLanguage = Enumerable.FirstOrDefault<MyType>(NLanguages, s => s.Name == "0");
            this.NpayWay = Enumerable.FirstOrDefault<MyType>(NPayWays, s => s.Name == "0");
            this.NUM = this.Source.Number;
            this.Receiver = this.Source.Receiver.Name;
            // Takes the Country2Collection.Current entry whose Code matches the receiver's country
            // code, or null when none matches.
            this.Rcountry = Enumerable.FirstOrDefault<Country2>(Country2Collection.Current, p => p.Code == this.Source.Receiver.Country.Code);
            this.Street1 = this.Source.Receiver.Street1;
            this.Street2 = this.Source.Receiver.Street2;
            this.RPhone = this.Source.Receiver.TelAndMobile;
            this.RCity = this.Source.Receiver.City;
            this.RProvince = this.Source.Receiver.Province;
            this.REmail = this.Source.Receiver.Email;
            this.RPostCode = this.Source.Receiver.Postcode;
            this.Memo = this.Source.Remark;
            this.TrackingNumber = this.Source.OldLogistics.TrackingNumber;
            this.CRIDCard = this.Source.DutyCpf;
            // With no products, the existing ContainProducts is kept. That is null on the first
            // Reset, and after a later Reset it holds the rows from before.
            if ((this.Source.Products != null) && (this.Source.Products.Count > 0))
            {
                // Every product becomes a new OrderProduct, so edits to earlier rows are lost when
                // Reset rebuilds the collection.
                this.ContainProducts = new ObservableCollection<OrderProduct>(Enumerable.ToArray<OrderProduct>(Enumerable.Select<LogisticsProduct2, OrderProduct>(this.Source.Products, P => new OrderProduct(P))));
            }
            // EIO is set as the default before the switch; only the NoTax case replaces it, with
            // EOT.
            this.CPayDir = Enumerable.FirstOrDefault<MyType>(CPayDirs, o => o.Name == "EIO");
            // The shop's stored tax value is read for every order, although only the ShopIoss and
            // ShopVat cases use it.
            string strtax = SettingBLL.CreateInstance().GetTax(this.Source.CurrentShop.ShopId);
            // NoTax clears CSIDCard, PlatformIoss copies the order's IossNum, and ShopIoss and
            // ShopVat both use the shop setting. Any other AlreadyTaxedType leaves CSIDCard
            // unchanged. Example: a ShopVat order keeps CPayDir at EIO and gets the shop's tax
            // value as CSIDCard.
            switch (this.Source.AlreadyTaxedType)
            {
                case EUOrderType.NoTax:
                    this.CSIDCard = "";
                    this.CPayDir = Enumerable.FirstOrDefault<MyType>(CPayDirs, o => o.Name == "EOT");
                    break;

                case EUOrderType.PlatformIoss:
                    this.CSIDCard = this.Source.IossNum;
                    break;

                case EUOrderType.ShopIoss:
                    this.CSIDCard = strtax;
                    break;

                case EUOrderType.ShopVat:
                    this.CSIDCard = strtax;
                    break;
            }
        }

        /// <summary>
        /// Public and settable. Reset always reads the current Source, so assigning another order
        /// and then calling Reset reloads the form from it.
        /// </summary>
        public LogisticsOrder2 Source { get; set; }

        /// <summary>
        /// Only replacing the whole collection raises ContainProducts; the ObservableCollection
        /// reports rows added or removed inside it.
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProducts
        {
            get
            {
                return this._containProducts;
            }
            set
            {
                if (this._containProducts != value)
                {
                    this._containProducts = value;
                    this.OnPropertyChanged("ContainProducts");
                }
            }
        }

        public MyType ItemType
        {
            get
            {
                return this._itemType;
            }
            set
            {
                if (this._itemType != value)
                {
                    this._itemType = value;
                    this.OnPropertyChanged("ItemType");
                }
            }
        }

        public MyType NLanguage
        {
            get
            {
                return this._nLanuage;
            }
            set
            {
                if (this._nLanuage != value)
                {
                    this._nLanuage = value;
                    this.OnPropertyChanged("NLanguage");
                }
            }
        }

        public MyType NpayWay
        {
            get
            {
                return this._npayWay;
            }
            set
            {
                if (this._npayWay != value)
                {
                    this._npayWay = value;
                    this.OnPropertyChanged("NpayWay");
                }
            }
        }

        public string TrackingNumber
        {
            get
            {
                return this._trackingNumber;
            }
            set
            {
                if (this._trackingNumber != value)
                {
                    this._trackingNumber = value;
                    this.OnPropertyChanged("TrackingNumber");
                }
            }
        }

        public string NUM
        {
            get
            {
                return this._num;
            }
            set
            {
                if (this._num != value)
                {
                    this._num = value;
                    this.OnPropertyChanged("NUM");
                }
            }
        }

        public string EMSKIND
        {
            get
            {
                return this._emskind;
            }
            set
            {
                if (this._emskind != value)
                {
                    this._emskind = value;
                    this.OnPropertyChanged("EMSKIND");
                }
            }
        }

        public string Receiver
        {
            get
            {
                return this._receiver;
            }
            set
            {
                if (this._receiver != value)
                {
                    this._receiver = value;
                    this.OnPropertyChanged("Receiver");
                }
            }
        }

        public Country2 Rcountry
        {
            get
            {
                return this._rcountry;
            }
            set
            {
                if (this._rcountry != value)
                {
                    this._rcountry = value;
                    this.OnPropertyChanged("Rcountry");
                }
            }
        }

        public string Street1
        {
            get
            {
                return this._street1;
            }
            set
            {
                if (this._street1 != value)
                {
                    this._street1 = value;
                    this.OnPropertyChanged("Street1");
                }
            }
        }

        public string Street2
        {
            get
            {
                return this._street2;
            }
            set
            {
                if (this._street2 != value)
                {
                    this._street2 = value;
                    this.OnPropertyChanged("Street2");
                }
            }
        }

        public string RSMS
        {
            get
            {
                return this._rsms;
            }
            set
            {
                if (this._rsms != value)
                {
                    this._rsms = value;
                    this.OnPropertyChanged("RSMS");
                }
            }
        }

        public string RPhone
        {
            get
            {
                return this._rphone;
            }
            set
            {
                if (this._rphone != value)
                {
                    this._rphone = value;
                    this.OnPropertyChanged("RPhone");
                }
            }
        }

        public string RuinitName
        {
            get
            {
                return this._ruinitName;
            }
            set
            {
                if (this._ruinitName != value)
                {
                    this._ruinitName = value;
                    this.OnPropertyChanged("RuinitName");
                }
            }
        }

        public string RPostCode
        {
            get
            {
                return this._rPostCode;
            }
            set
            {
                if (this._rPostCode != value)
                {
                    this._rPostCode = value;
                    this.OnPropertyChanged("RPostCode");
                }
            }
        }

        public string RCity
        {
            get
            {
                return this._rCity;
            }
            set
            {
                if (this._rCity != value)
                {
                    this._rCity = value;
                    this.OnPropertyChanged("RCity");
                }
            }
        }

        public string RProvince
        {
            get
            {
                return this._rProvince;
            }
            set
            {
                if (this._rProvince != value)
                {
                    this._rProvince = value;
                    this.OnPropertyChanged("RProvince");
                }
            }
        }

        public string REmail
        {
            get
            {
                return this._rEmail;
            }
            set
            {
                if (this._rEmail != value)
                {
                    this._rEmail = value;
                    this.OnPropertyChanged("REmail");
                }
            }
        }

        public string CRIDCard
        {
            get
            {
                return this._cRIDCard;
            }
            set
            {
                if (this._cRIDCard != value)
                {
                    this._cRIDCard = value;
                    this.OnPropertyChanged("CRIDCard");
                }
            }
        }

        public string CSIDCard
        {
            get
            {
                return this._cSIDCard;
            }
            set
            {
                if (this._cSIDCard != value)
                {
                    this._cSIDCard = value;
                    this.OnPropertyChanged("CSIDCard");
                }
            }
        }

        public MyType CPayDir
        {
            get
            {
                return this._cPayDir;
            }
            set
            {
                if (this._cPayDir != value)
                {
                    this._cPayDir = value;
                    this.OnPropertyChanged("CPayDir");
                }
            }
        }

        public string Memo
        {
            get
            {
                return this._memo;
            }
            set
            {
                if (this._memo != value)
                {
                    this._memo = value;
                    this.OnPropertyChanged("Memo");
                }
            }
        }

        public string MD5
        {
            get
            {
                return this._md5;
            }
            set
            {
                if (this._md5 != value)
                {
                    this._md5 = value;
                    this.OnPropertyChanged("MD5");
                }
            }
        }

        public bool IsSubmitted
        {
            get
            {
                return this._isSubmitted;
            }
            set
            {
                if (this._isSubmitted != value)
                {
                    this._isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        public bool HasErrorMessage
        {
            get
            {
                return this._hasErrorMessage;
            }
            // The setter is private, so HasErrorMessage changes only through the ErrorMessage
            // setter.
            private set
            {
                if (this._hasErrorMessage != value)
                {
                    this._hasErrorMessage = value;
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }
            set
            {
                if (this._errorMessage != value)
                {
                    this._errorMessage = value;
                    // The flag is updated and raised before ErrorMessage raises its own event, so
                    // a handler for ErrorMessage already sees the matching flag. Text that is only
                    // whitespace counts as no error.
                    this.HasErrorMessage = !string.IsNullOrWhiteSpace(value);
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// Runs the four receiver checks in order, skips blank results and puts one message per
        /// line; with no failures it returns an empty string. Example: a blank city and a
        /// 16-character postcode give two lines, city first.
        /// </summary>
        public string Error
        {
            get
            {
                string[] values = new string[] { this["Receiver"], this["RCity"], this["RPostCode"], this["RProvince"] };
                return string.Join(Environment.NewLine, Enumerable.Where<string>(values, e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns a Resources message for Receiver, RCity, RPostCode and RProvince. For every
        /// other name, and for null, it returns string.Empty, so street, phone, email and tax
        /// fields are never flagged.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string str;
                if ((str = columnName) != null)
                {
                    if (str != "Receiver")
                    {
                        if (str == "RCity")
                        {
                            if (string.IsNullOrWhiteSpace(this.RCity))
                            {
                                return Resources.NotNull;
                            }
                        }
                        else if (str != "RPostCode")
                        {
                            if (str == "RProvince")
                            {
                                if (string.IsNullOrWhiteSpace(this.RProvince))
                                {
                                    return Resources.NotNull;
                                }
                                // 0x3f is 63, so a province of 64 or more characters returns
                                // Overlength; Receiver uses the same limit.
                                if (this.RProvince.Length > 0x3f)
                                {
                                    return Resources.Overlength;
                                }
                            }
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(this.RPostCode))
                            {
                                return Resources.NotNull;
                            }
                            // At most 15 characters are allowed, so 16 returns Overlength. The
                            // blank check runs first, so text that is only whitespace reports
                            // NotNull even when it is longer than 15.
                            if (this.RPostCode.Length > 15)
                            {
                                return Resources.Overlength;
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(this.Receiver))
                        {
                            return Resources.NotNull;
                        }
                        // A blank name reports NotNull before the length is checked, and a
                        // 63-character name still passes.
                        if (this.Receiver.Length > 0x3f)
                        {
                            return Resources.Overlength;
                        }
                    }
                }
                return string.Empty;
            }
        }
    }
}
