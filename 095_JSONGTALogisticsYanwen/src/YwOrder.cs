/*
 * Adapts a LogisticsOrder2 into an editable, bindable order for the Yanwen channel. The
 * constructor calls Reset, which copies receiver, product, declared-value and tax fields from the
 * source. Each change-notifying setter raises PropertyChanged only when the value actually
 * differs. IDataErrorInfo supplies per-field messages for Channel and Receiver, so bound editors
 * can flag missing input. YwOrderProduct does the same copying for each source product line,
 * YWType holds one stored account for service calls, and NumberWays names two kinds of number with
 * display labels.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Yanwen.Properties;


namespace JSON.GTA.Logistics.Yanwen
{
    public class YwOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Marking the handler field NonSerialized keeps subscriber delegates out of any serialized
        /// copy of the order.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _epcode;

        private YwChannel _channel;
        private int _quantity;
        private string _memo;
        private string _mRP;
        private string _nationalId;
        private DateTime _expiryDate;
        private string _company;
        private string _taxNumber;
        private UntreadType _hasBattery;
        /// <summary>
        /// Orders start with "USD" as the declared currency; Reset does not change it.
        /// </summary>
        private string _declareCurrency = "USD";
        private string _errorMessage;
        private bool _isSubmitted;

        /// <summary>
        /// Stored as a byte; HasBattery uses it, and Reset sets it to 否 (0).
        /// </summary>
        public enum UntreadType : byte
        {
            否 = 0,
            是 = 1,
        }
        /// <summary>
        /// Receiver must exist before Reset runs, because Reset writes straight into its
        /// properties.
        /// </summary>
        public YwOrder(LogisticsOrder2 source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            this.Source = source;
            Receiver = new YwReceiver();
            this.Reset();
        }

        /// <summary>
        /// Can be called again to throw away edits and re-copy everything from Source. It needs
        /// Source.OldLogistics and Source.Receiver to be non-null.
        /// </summary>
        public void Reset()
        {
            if (!string.IsNullOrWhiteSpace(this.Source.OldLogistics.TrackingNumber))
            {
                this.Epcode = this.Source.OldLogistics.TrackingNumber;
            }
            else
            {
                this.Epcode = string.Empty;
            }
            // Channel is cleared on every reset, so the indexer reports the channel as missing
            // until one is chosen.
            this.Channel = null;
            Memo = Source.Remark;
            Receiver.Name = Source.Receiver.Name;
            Receiver.Mobile = Source.Receiver.Mobile;
            // A telephone of four characters or fewer counts as unusable. For example, a Tel of
            // "1234" makes Phone take the mobile number instead.
            if (string.IsNullOrWhiteSpace(Source.Receiver.Tel) || Source.Receiver.Tel.Length <= 4)
            {
                this.Receiver.Phone = this.Source.Receiver.Mobile;
            }
            else
            {
                Receiver.Phone = Source.Receiver.Tel;
            }

           
            Receiver.Email = Source.Receiver.Email;
            Receiver.Country = Source.Receiver.Country;
            // SourceCountry holds the source country's Chinese name, or an empty string when there
            // is no country.
            Receiver.SourceCountry = (Source.Receiver.Country != null ? Source.Receiver.Country.NameCN : string.Empty);
            Receiver.City = Source.Receiver.City;
            Receiver.Postcode = Source.Receiver.Postcode;
            Receiver.State = Source.Receiver.Province;
            Receiver.Street1 = Source.Receiver.Street;
            Receiver.Street2 = Source.Receiver.Street2;
            Receiver.TaxNumber = Source.Receiver.Duty;
            Quantity = Source.Quantity;
            // MRP is the declared value per unit, stored as text. A declared value of 30 with a
            // quantity of 3 gives "10".
            MRP = (Source.DeclareValue / Source.Quantity).ToString();
            ExpiryDate = DateTime.Now;
            HasBattery = UntreadType.否;
            // The product list is replaced only when the source has products; otherwise the
            // earlier collection stays, which is null on the first call.
            if (this.Source.Products != null && this.Source.Products.Count > 0)
            {
                this.OrderProduct = new ObservableCollection<YwOrderProduct>((from p in this.Source.Products
                                                                             select new YwOrderProduct(p)).ToArray());
            }
            StringBuilder productStr = new StringBuilder();
            foreach (var p in Source.Products)
            {
                productStr.AppendLine(string.Format("{0}*{1}", p.SkuCode + " | " + p.SkuProperties, p.Quantity));
            }
            // The shop's tax setting is read once here and used below for two of the order types.
            var value = SettingBLL.CreateInstance().GetTax(Source.CurrentShop.ShopId);
            // The first case uses the order's own IossNum, 销售性质 and 赠品 use the shop tax setting,
            // and Other clears the value. Any other type leaves NationalId as it was.
            switch (this.Source.AlreadyTaxedType)
            {
                case EUOrderType.英国modssssssssssssssss消费税:
                    this.NationalId = this.Source.IossNum;
                    break;
                case EUOrderType.销售性质:
                    this.NationalId = value;
                    break;
                case EUOrderType.赠品:
                    this.NationalId = value;
                    // This case is the last step of Reset, so returning here has the same effect
                    // as the breaks in the other cases.
                    return;
                case EUOrderType.Other:
                    this.NationalId = "";
                    break;
            }

        }
        /// <summary>
        /// Subscriptions go through explicit accessors onto the NonSerialized backing field
        /// declared above.
        /// </summary>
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
        /// Takes a copy-free null check of the handler field, so raising with no subscribers does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public LogisticsOrder2 Source { get; private set; }
        /// <summary>
        /// Read straight from the source order on each access, so it never raises PropertyChanged.
        /// </summary>
        public string Number
        {
            get
            {
                return this.Source.Number;
            }
        }
        /// <summary>
        /// Reset starts it from the previous tracking number, and BuildDataForCreateOrder writes it
        /// only when it is not blank.
        /// </summary>
        public string Epcode
        {
            get
            {
                return this._epcode;
            }
            set
            {
                if (this._epcode != value)
                {
                    this._epcode = value;
                    this.OnPropertyChanged("Epcode");
                }
            }
        }

        /// <summary>
        /// Left null by Reset; the indexer returns Resources.ChannelNotNull while it stays null.
        /// </summary>
        public YwChannel Channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                if (this._channel != value)
                {
                    this._channel = value;
                    this.OnPropertyChanged("Channel");
                }
            }
        }



        public int Quantity
        {
            get
            {
                return this._quantity;
            }
            set
            {
                if (this._quantity != value)
                {
                    this._quantity = value;
                    this.OnPropertyChanged("Quantity");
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
        /// <summary>
        /// Kept as text because Reset formats the per-unit value with ToString.
        /// </summary>
        public string MRP
        {
            get
            {
                return this._mRP;
            }
            set
            {
                if (this._mRP != value)
                {
                    this._mRP = value;
                    this.OnPropertyChanged("MRP");
                }
            }
        }


        /// <summary>
        /// Filled by the tax switch in Reset according to the source order's AlreadyTaxedType.
        /// </summary>
        public string NationalId
        {
            get
            {
                return this._nationalId;
            }
            set
            {
                if (this._nationalId != value)
                {
                    this._nationalId = value;
                    this.OnPropertyChanged("NationalId");
                }
            }
        }
        public string DeclaredCurrency
        {
            get
            {
                return this._declareCurrency;
            }
            set
            {
                if (this._declareCurrency != value)
                {
                    this._declareCurrency = value;
                    this.OnPropertyChanged("DeclaredCurrency");
                }
            }
        }

        public DateTime ExpiryDate
        {
            get
            {
                return this._expiryDate;
            }
            set
            {
                if (this._expiryDate != value)
                {
                    this._expiryDate = value;
                    this.OnPropertyChanged("ExpiryDate");
                }
            }
        }
        /// <summary>
        /// Reset never sets this, so it stays null until an editor assigns it.
        /// </summary>
        public string Company
        {
            get
            {
                return this._company;
            }
            set
            {
                if (this._company != value)
                {
                    this._company = value;
                    this.OnPropertyChanged("Company");
                }
            }
        }

        /// <summary>
        /// Separate from Receiver.TaxNumber, which Reset fills from the source's Duty; this one is
        /// not set by Reset.
        /// </summary>
        public string TaxNumber
        {
            get
            {
                return this._taxNumber;
            }
            set
            {
                if (this._taxNumber != value)
                {
                    this._taxNumber = value;
                    this.OnPropertyChanged("TaxNumber");
                }
            }
        }

        public UntreadType HasBattery
        {
            get
            {
                return this._hasBattery;
            }
            set
            {
                if (this._hasBattery != value)
                {
                    this._hasBattery = value;
                    this.OnPropertyChanged("HasBattery");
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and only refilled by Reset, so bindings to it stay
        /// attached to the same object.
        /// </summary>
        public YwReceiver Receiver { get; private set; }

        /// <summary>
        /// Assigning a new collection raises no PropertyChanged, unlike the other settable
        /// properties.
        /// </summary>
        public ObservableCollection<YwOrderProduct> OrderProduct { get; set; }

        /// <summary>
        /// The submission code writes the service's rejection reason here.
        /// </summary>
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
                    this.OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from ErrorMessage and has no setter, so its
                    // change notice must be raised here.
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }
        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.ErrorMessage);
            }
        }
        /// <summary>
        /// This flag is separate from Source.IsSubmited, which is the flag the submission code
        /// checks and sets.
        /// </summary>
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

        /// <summary>
        /// There is no object-level error; only the indexer reports per-field problems.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Checks only the "Channel" and "Receiver" fields; any other column name gets an empty
        /// string, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Channel":
                        {
                            if (this.Channel == null)
                            {
                                return Resources.ChannelNotNull;
                            }
                        }
                        // A selected channel falls through to the empty result below.
                        break;
                    case "Receiver":
                        {

                            if (this.Receiver == null)
                            {
                                return "收件人不能为空";
                            }
                            // A present receiver passes on whatever its own Error property
                            // returns.
                            return this.Receiver.Error;
                        }
                }
                return string.Empty;
            }
        }

    }
    /// <summary>
    /// A bindable copy of one source product line, created by YwOrder.Reset for each product.
    /// </summary>
    public class YwOrderProduct : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _productLink;
        private string _productMaterial;
        private string _nameCn;
        private string _nameEn;
        private int _weight;
        private string _declareCurrency = "USD";
        private double _declareValue;
        private string _hsCode;
        private string _moreName;
        private int _productQuantity;
        /// <summary>
        /// The product's Chinese and English trade names must be non-null, because Replace is
        /// called on both.
        /// </summary>
        public YwOrderProduct(LogisticsProduct2 product)
        {
            // Every "&" is removed from both names before they are stored.
            this.NameCn = product.TradeNameCn.Replace("&","");
            this.NameEn = product.TradeNameEn.Replace("&", "");
            this.ProductLink = product.ProductUrl;
            this.DeclaredValue = product.UnitPrice;
            this.DeclaredCurrency = "USD";
            // The declared weight is multiplied by 1000 and truncated to an int; for example,
            // 0.2567 becomes 256. Weight stays 0 when no declared weight is given.
            if (product.DeclareWeight != null)
            {
                this.Weight = (int)(product.DeclareWeight * 1000).Value;
            }

            this.HsCode = product.HsCode;
            this.ProductQuantity = product.Quantity;
        }

        public string ProductLink
        {
            get
            {
                return this._productLink;
            }
            set
            {
                if (this._productLink != value)
                {
                    this._productLink = value;
                    this.OnPropertyChanged("ProductLink");
                }
            }
        }
        /// <summary>
        /// Not filled by the constructor, so it stays null until edited.
        /// </summary>
        public string ProductMaterial
        {
            get
            {
                return this._productMaterial;
            }
            set
            {
                if (this._productMaterial != value)
                {
                    this._productMaterial = value;
                    this.OnPropertyChanged("ProductMaterial");
                }
            }
        }
        public string NameCn
        {
            get
            {
                return this._nameCn;
            }
            set
            {
                if (this._nameCn != value)
                {
                    this._nameCn = value;
                    this.OnPropertyChanged("NameCn");
                }
            }
        }
        public string NameEn
        {
            get
            {
                return this._nameEn;
            }
            set
            {
                if (this._nameEn != value)
                {
                    this._nameEn = value;
                    this.OnPropertyChanged("NameEn");
                }
            }
        }
        public int Weight
        {
            get
            {
                return this._weight;
            }
            set
            {
                if (this._weight != value)
                {
                    this._weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }
        public double DeclaredValue
        {
            get
            {
                return this._declareValue;
            }
            set
            {
                if (this._declareValue != value)
                {
                    this._declareValue = value;
                    this.OnPropertyChanged("DeclaredValue");
                }
            }
        }
        public string DeclaredCurrency
        {
            get
            {
                return this._declareCurrency;
            }
            set
            {
                if (this._declareCurrency != value)
                {
                    this._declareCurrency = value;
                    this.OnPropertyChanged("DeclaredCurrency");
                }
            }
        }
        public string HsCode
        {
            get
            {
                return this._hsCode;
            }
            set
            {
                if (this._hsCode != value)
                {
                    this._hsCode = value;
                    this.OnPropertyChanged("HsCode");
                }
            }
        }
        /// <summary>
        /// Like ProductMaterial, this starts as null and is only set by an editor.
        /// </summary>
        public string MoreName
        {
            get
            {
                return this._moreName;
            }
            set
            {
                if (this._moreName != value)
                {
                    this._moreName = value;
                    this.OnPropertyChanged("MoreName");
                }
            }
        }
        public int ProductQuantity
        {
            get
            {
                return this._productQuantity;
            }
            set
            {
                if (this._productQuantity != value)
                {
                    this._productQuantity = value;
                    this.OnPropertyChanged("ProductQuantity");
                }
            }
        }
    }

    /// <summary>
    /// One stored account. Submission sends AccountName in the URL and AccountPwd in the
    /// Authorization header, and IsOpen marks the account chosen by default.
    /// </summary>
    public class YWType
    {
        public YWType(string accountName, string accountPwd, bool isOpen)
        {
            AccountName = accountName;
            AccountPwd = accountPwd;
            IsOpen = isOpen;
        }
        public string AccountName { get; set; }

        public string AccountPwd { get; set; }

        public bool IsOpen { get; set; }
    }

    /// <summary>
    /// The Display names give the text shown for each choice; the numeric values are fixed at 0 and
    /// 1.
    /// </summary>
    public enum NumberWays : int
    {
        [Display(Name = "获取燕文内部单号")]
        Epcode = 0,
        [Display(Name = "获取邮政单号")]
        ReferenceNo = 1
    }
}
