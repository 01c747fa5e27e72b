/*
 * Wraps one LogisticsOrder2 as an editable, bindable shipment request. The constructor keeps the
 * source order, and Reset copies receiver, tracking and tax data into change-notifying properties
 * and picks defaults from the shared option lists. Each product of the source becomes an
 * OrderProduct in ContainProduct. IDataErrorInfo reports a blank ReceiverName. Helper.Submit reads
 * Error, ShipWayCode and the other properties to build its request, then writes the outcome back
 * through Source, ErrorMessage and IsSubmitted. Reset never fills ShipWayCode, SalesOrderId or
 * BuyerId, so they keep whatever a caller set.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics;
    using JSON.GTA.Logistics.Ecshipper.Properties;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class EcshipperOrders : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Reset replaces this only when the source has at least one product. Otherwise it keeps
        /// its earlier value, which is null after construction, and Submit then sends an empty
        /// items array.
        /// </summary>
        private ObservableCollection<OrderProduct> _containProduct;
        /// <summary>
        /// Backing store for the PropertyChanged event. The explicit accessors add and remove
        /// handlers here, and OnPropertyChanged invokes it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _trackingNo;
        private string _orderId;
        private string _salesOrderId;
        private string _buyerId;
        private string _receiverName;
        private string _addressLine1;
        private string _addressLine2;
        private Country2 _country;
        private string _state;
        private string _city;
        private string _postCode;
        private string _phoneNumber;
        private string _email;
        private string _taxId;
        private string _senderTaxNo;
        /// <summary>
        /// Sent as insurance_amount. Every Reset puts it back to 0.
        /// </summary>
        private int _insuranceAmount;
        /// <summary>
        /// Submit refuses the order while this is null. It sends the Value as product_code and
        /// passes the Name into the stored logistics result.
        /// </summary>
        private MyType _shipWayCode;
        private string _currency;
        private MyType _customsType;
        private MyType _prepaymentOfVat;
        private MyType _batteryFlag;
        /// <summary>
        /// Submit sets this after a successful request. While it is true, Submit returns at once
        /// without sending again.
        /// </summary>
        private bool _isSubmitted;
        /// <summary>
        /// Holds the message from the last failed validation or request. Submit clears it on
        /// success.
        /// </summary>
        private string _errorMessage;

        public EcshipperOrders(LogisticsOrder2 order)
        {
            // Reset dereferences Source right away, so a null order is rejected before it is
            // stored.
            if (order == null)
            {
                throw new ArgumentNullException("data");
            }
            this.Source = order;
            this.Reset();
        }

        /// <summary>
        /// Recomputes the editable fields from Source and the option lists, overwriting any user
        /// edits. Each assignment goes through its setter, so PropertyChanged is raised only for
        /// values that actually change.
        /// </summary>
        public void Reset()
        {
            this.OrderId = this.Source.Number;
            this.ReceiverName = this.Source.Receiver.Name;
            this.AddressLine1 = this.Source.Receiver.Street1;
            this.AddressLine2 = this.Source.Receiver.Street2;
            // Matches the receiver's country code against the shared country collection. With no
            // match, Country becomes null and Submit sends a null country.
            this.Country = Country2Collection.Current.FirstOrDefault<Country2>(p => (p.Code == this.Source.Receiver.Country.Code));
            this.State = this.Source.Receiver.Province;
            this.City = this.Source.Receiver.City;
            this.PostCode = this.Source.Receiver.Postcode;
            // The tracking number comes from the order's OldLogistics record and is sent back as
            // tracking_no.
            this.TrackingNo = this.Source.OldLogistics.TrackingNumber;
            this.TaxId = this.Source.DutyCpf;
            // Mobile wins whenever it has non-blank text. An empty or spaces-only mobile falls
            // back to Tel, even when Tel is blank too.
            if (!string.IsNullOrWhiteSpace(this.Source.Receiver.Mobile))
            {
                this.PhoneNumber = this.Source.Receiver.Mobile;
            }
            else
            {
                this.PhoneNumber = this.Source.Receiver.Tel;
            }
            this.Email = this.Source.Receiver.Email;
            // Each LogisticsProduct2 becomes its own OrderProduct. A new collection is created
            // each time, so earlier edits to product rows are dropped.
            if ((this.Source.Products != null) && (this.Source.Products.Count<LogisticsProduct2>() > 0))
            {
                this.ContainProduct = new ObservableCollection<OrderProduct>((from p in this.Source.Products
                              select new OrderProduct(p)).ToArray<OrderProduct>());
            }
            // Defaults are taken from the static lists rather than built anew, so they are the
            // very instances held in those lists. MyType has no equality override, so a fresh
            // MyType with the same Value would count as a different item.
            this.Currency = Currentcys.FirstOrDefault<string>(s => (s == "USD"));
            this.CustomsType = CustomsTypes.FirstOrDefault<MyType>(s => (s.Value == "1"));
            this.BatteryFlag = BatteryFlags.FirstOrDefault<MyType>(s => (s.Value == "0"));
            // Insurance always returns to 0, and PrepaymentOfVat starts at the entry with Value
            // "0" before the tax-type switch below may override it.
            this.InsuranceAmount = 0;
            this.PrepaymentOfVat = PrepaymentOfVats.FirstOrDefault<MyType>(o => (o.Value == "0"));
            // The shop's tax number is fetched on every Reset, though only the UkToEcshipper and
            // XiSihipper cases use it.
            string tax = SettingBLL.CreateInstance().GetTax(this.Source.CurrentShop.ShopId);
            // Picks the sender tax number by how the order is taxed. Any type not listed leaves
            // SenderTaxNo unchanged, which is null on the first Reset.
            switch (this.Source.AlreadyTaxedType)
            {
                case EUOrderType.IossToEcshipper:
                    this.SenderTaxNo = this.Source.IossNum;
                    break;

                case EUOrderType.UkToEcshipper:
                    this.SenderTaxNo = tax;
                    break;

                case EUOrderType.XiSihipper:
                    this.SenderTaxNo = tax;
                    break;

                // This type sends an empty sender tax number and moves PrepaymentOfVat from the
                // Value "0" entry to the Value "2" entry.
                case EUOrderType.CommonBuChuShui:
                    this.SenderTaxNo = "";
                    this.PrepaymentOfVat = PrepaymentOfVats.FirstOrDefault<MyType>(o => (o.Value == "2"));
                    break;
            }
        }

        /// <summary>
        /// The setter raises only when a different collection instance is assigned. Adds and
        /// removes inside the collection are reported by the collection itself, not here.
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get
            {
                return this._containProduct;
            }
            set
            {
                if (this._containProduct != value)
                {
                    this._containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }

        /// <summary>
        /// These option lists are shared by all instances. Reset picks its defaults from them by
        /// Value: "USD" here, and "1", "0" and "0" from the lists below. Without those entries, the
        /// defaults become null.
        /// </summary>
        public static readonly List<string> Currentcys = new List<string> { "RMB", "HKD", "AUD", "EUR", "GBP", "USD" };
        /// <summary>
        /// Each entry pairs the code sent to the service as Value with a display Name.
        /// </summary>
        public static readonly List<MyType> CustomsTypes = new List<MyType> { new MyType("1", "基本"), new MyType("2", "保价"), new MyType("3", "保险") };
        public static readonly List<MyType> PrepaymentOfVats = new List<MyType> { new MyType("0", "IOSS"), new MyType("1", "no-IOSS"), new MyType("2", "other") };
        public static readonly List<MyType> BatteryFlags = new List<MyType> { new MyType("0", "无电池"), new MyType("1", "有电池") };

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
        /// Raises PropertyChanged with the given name and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The order this instance was built from. Reset reads it, and Submit stores the service
        /// result in its NewLogistics.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        public string TrackingNo
        {
            get
            {
                return this._trackingNo;
            }
            set
            {
                // Like every setter here, this one compares before assigning, so an unchanged
                // value raises no notification. Strings compare by content.
                if (this._trackingNo != value)
                {
                    this._trackingNo = value;
                    this.OnPropertyChanged("TrackingNo");
                }
            }
        }

        public string OrderId
        {
            get
            {
                return this._orderId;
            }
            set
            {
                if (this._orderId != value)
                {
                    this._orderId = value;
                    this.OnPropertyChanged("OrderId");
                }
            }
        }

        public string SalesOrderId
        {
            get
            {
                return this._salesOrderId;
            }
            set
            {
                if (this._salesOrderId != value)
                {
                    this._salesOrderId = value;
                    this.OnPropertyChanged("SalesOrderId");
                }
            }
        }

        public string BuyerId
        {
            get
            {
                return this._buyerId;
            }
            set
            {
                if (this._buyerId != value)
                {
                    this._buyerId = value;
                    this.OnPropertyChanged("BuyerId");
                }
            }
        }

        public string ReceiverName
        {
            get
            {
                return this._receiverName;
            }
            set
            {
                if (this._receiverName != value)
                {
                    this._receiverName = value;
                    this.OnPropertyChanged("ReceiverName");
                }
            }
        }

        public string AddressLine1
        {
            get
            {
                return this._addressLine1;
            }
            set
            {
                if (this._addressLine1 != value)
                {
                    this._addressLine1 = value;
                    this.OnPropertyChanged("AddressLine1");
                }
            }
        }

        public string AddressLine2
        {
            get
            {
                return this._addressLine2;
            }
            set
            {
                if (this._addressLine2 != value)
                {
                    this._addressLine2 = value;
                    this.OnPropertyChanged("AddressLine2");
                }
            }
        }

        public Country2 Country
        {
            get
            {
                return this._country;
            }
            set
            {
                if (this._country != value)
                {
                    this._country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        public string State
        {
            get
            {
                return this._state;
            }
            set
            {
                if (this._state != value)
                {
                    this._state = value;
                    this.OnPropertyChanged("State");
                }
            }
        }

        public string City
        {
            get
            {
                return this._city;
            }
            set
            {
                if (this._city != value)
                {
                    this._city = value;
                    this.OnPropertyChanged("City");
                }
            }
        }

        public string PostCode
        {
            get
            {
                return this._postCode;
            }
            set
            {
                if (this._postCode != value)
                {
                    this._postCode = value;
                    this.OnPropertyChanged("PostCode");
                }
            }
        }

        public string PhoneNumber
        {
            get
            {
                return this._phoneNumber;
            }
            set
            {
                if (this._phoneNumber != value)
                {
                    this._phoneNumber = value;
                    this.OnPropertyChanged("PhoneNumber");
                }
            }
        }

        public string Email
        {
            get
            {
                return this._email;
            }
            set
            {
                if (this._email != value)
                {
                    this._email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        public string TaxId
        {
            get
            {
                return this._taxId;
            }
            set
            {
                if (this._taxId != value)
                {
                    this._taxId = value;
                    this.OnPropertyChanged("TaxId");
                }
            }
        }

        public string SenderTaxNo
        {
            get
            {
                return this._senderTaxNo;
            }
            set
            {
                if (this._senderTaxNo != value)
                {
                    this._senderTaxNo = value;
                    this.OnPropertyChanged("SenderTaxNo");
                }
            }
        }

        public int InsuranceAmount
        {
            get
            {
                return this._insuranceAmount;
            }
            set
            {
                if (this._insuranceAmount != value)
                {
                    this._insuranceAmount = value;
                    this.OnPropertyChanged("InsuranceAmount");
                }
            }
        }

        /// <summary>
        /// 物流渠道
        /// </summary>
        public MyType ShipWayCode
        {
            get
            {
                return this._shipWayCode;
            }
            set
            {
                // MyType compares by reference here, so assigning a different instance with the
                // same Value still raises ShipWayCode.
                if (this._shipWayCode != value)
                {
                    this._shipWayCode = value;
                    this.OnPropertyChanged("ShipWayCode");
                }
            }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string Currency
        {
            get
            {
                return this._currency;
            }
            set
            {
                if (this._currency != value)
                {
                    this._currency = value;
                    this.OnPropertyChanged("Currency");
                }
            }
        }

        /// <summary>
        /// 海关报关类型
        /// </summary>
        public MyType CustomsType
        {
            get
            {
                return this._customsType;
            }
            set
            {
                if (this._customsType != value)
                {
                    this._customsType = value;
                    this.OnPropertyChanged("CustomsType");
                }
            }
        }

        /// <summary>
        /// 增值税预付款类型
        /// </summary>
        public MyType PrepaymentOfVat
        {
            get
            {
                return this._prepaymentOfVat;
            }
            set
            {
                if (this._prepaymentOfVat != value)
                {
                    this._prepaymentOfVat = value;
                    this.OnPropertyChanged("PrepaymentOfVat");
                }
            }
        }

        /// <summary>
        /// 电池标识
        /// </summary>
        public MyType BatteryFlag
        {
            get
            {
                return this._batteryFlag;
            }
            set
            {
                if (this._batteryFlag != value)
                {
                    this._batteryFlag = value;
                    this.OnPropertyChanged("BatteryFlag");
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
                    // HasErrorMessage is computed from ErrorMessage, so its change must be raised
                    // here as well, or bindings to it would not refresh.
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            get
            {
                // Whitespace counts as no message: an ErrorMessage of two spaces gives false.
                return !string.IsNullOrWhiteSpace(this.ErrorMessage);
            }
        }

        /// <summary>
        /// Collects the messages of the columns listed in names, skips empty ones and joins the
        /// rest with line breaks. Only ReceiverName is listed, so the result is either empty or
        /// Resources.NotNull. Submit treats any non-blank result as a validation failure.
        /// </summary>
        public string Error
        {
            get
            {
                string[] names = new string[] { this["ReceiverName"] };
                return string.Join(Environment.NewLine, from e in names
                                                        where !string.IsNullOrWhiteSpace(e)
                                                        select e);
            }
        }

        /// <summary>
        /// Per-property validation for bindings. A blank ReceiverName yields Resources.NotNull, and
        /// every other column name, null included, yields an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string message = string.Empty;
                if (columnName == null)
                {
                }
                else if (columnName != "ReceiverName")
                {
                }
                else if (string.IsNullOrWhiteSpace(this.ReceiverName))
                {
                    message = Resources.NotNull;
                }
                return message;
            }
        }
    }
}
