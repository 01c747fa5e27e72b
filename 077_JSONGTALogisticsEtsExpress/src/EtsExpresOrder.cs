/*
 * Wraps one LogisticsOrder2 as an editable, bindable ETS Express shipment. The constructor keeps
 * the source order and calls reset, which copies receiver, weight, remark and product data into
 * change-notifying properties and picks defaults from the static code tables. Each setter raises
 * PropertyChanged only when the value really changes, so bound controls refresh without feedback
 * loops. Selected codes are MyType instances taken from the tables, and because MyType has no
 * equality override the setters compare them by reference. Helper.Submit reads these properties,
 * checks Error through IDataErrorInfo, and writes back ErrorMessage and IsSubmitted.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JSON.GTA.Logistics.EtsExpress
{
    public class EtsExpresOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The event accessors add handlers to and remove them from this delegate field. The
        /// attribute keeps the delegate out of binary serialization of the order.
        /// </summary>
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
        /// <summary>
        /// Raises PropertyChanged with this order as the sender. When no handler is attached,
        /// nothing happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The order must not be null. It becomes the read-only Source that reset and Submit read
        /// from.
        /// </summary>
        public EtsExpresOrder(LogisticsOrder2 order)
        {
            if (order == null)
                throw new ArgumentNullException("data");

            this.Source = order;
            // reset has to run after Source is assigned, because every value it sets is read from
            // Source.
            this.reset();
        }

        /// <summary>
        /// Overwrites the editable fields with values taken from Source, so any user edits are
        /// lost, and it can be called again to start over. It reads Source.OldLogistics,
        /// Source.Receiver and Receiver.Country without null checks, so all three must be present.
        /// ProductCode, InitialCountryCode, InsurValue, BuyerId, TransactionId, consignee company
        /// and fax, and the Shipper properties are not touched here and keep whatever they held.
        /// </summary>
        public void reset()
        {
            this.OrderNo = Source.Number;
            this.TrackingNumber = this.Source.OldLogistics.TrackingNumber;
            // Assigns the backing field, not the property, so no PaymentCode notification is
            // raised. The first entry is the 预付 option with code P.
            this.paymentCode = PaymentCodes.FirstOrDefault();
            // Matches the receiver's country code against the Countrys values. Any code other than
            // CN or RU leaves DestinationCountryCode null, and Submit then sends a null
            // destination.
            this.DestinationCountryCode = Countrys.FirstOrDefault(s => s.Value == Source.Receiver.Country.Code);
            this.Pieces = 1;
            this.IsInsure = false;
            // Defaults to the first insurance type, but IsInsure is false, so Submit leaves
            // insurType out unless insurance is switched on.
            this.InsurType = InsurTypes.FirstOrDefault();
            this.ReturnSign = false;
            // The declared weight of the source order becomes the customer weight. Submit sends it
            // and also stores it in the result written back on success.
            this.CustomerWeight = Source.DeclareWeight;
            this.ConsigneeName = Source.Receiver.Name;
            this.Street = Source.Receiver.Street;
            this.City = Source.Receiver.City;
            this.StateOrProvince = Source.Receiver.Province;
            this.ConsignPostCode = Source.Receiver.Postcode;
            // string.Join treats a null part as empty. For example, Tel "123" with Mobile "456"
            // gives "123/456", and Tel "123" with a null Mobile gives "123/".
            this.ConsingneeTelephone = string.Join("/", Source.Receiver.Tel, Source.Receiver.Mobile);
            this.ConsigneeEmail = Source.Receiver.Email;
            this.Note = Source.Remark;
            // The declaration type defaults to the table entry whose value is "5", the 其它 entry.
            this.MctCode = MctCodes.FirstOrDefault(s => s.Value == "5");
            // Each source product becomes its own OrderProduct line. On a null or empty product
            // list, ContainProduct keeps its current value, which is null right after
            // construction; Submit treats null as having no declare lines.
            if (Source.Products != null && Source.Products.Count() > 0)
                this.ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)).ToArray());
        }
        /// <summary>
        /// 送货名称
        /// </summary>
        public static readonly MyType[] ProductCodes = { new MyType("俄通收小包首 200 续 100", "AE"),
                                                         new MyType("俄通收小包 100 克起重 1 克续重 ", "A6"),
                                                         new MyType("俄通收小包 300 克起重 1 克续重", "AI"),
                                                         new MyType("俄通收大包 100 克起重 100 克续重", "AJ"),
                                                         new MyType("俄通收大包","AF"),
                                                         new MyType("俄通收超重包裹", "AC")
                                                       };
        /// <summary>
        /// 付款方式
        /// </summary>
        public static readonly MyType[] PaymentCodes = { new MyType("预付", "P"), 
                                                         new MyType("到付", "C")
                                                       };
        /// <summary>
        /// Only these two destination codes are known. reset maps the receiver's country onto them
        /// by Value.
        /// </summary>
        public static readonly MyType[] Countrys = { new MyType("中国", "CN"), 
                                                     new MyType("俄罗斯", "RU")
                                                   };
        /// <summary>
        /// 保险类别
        /// 重要提示：ETS还不支持保险和退回签收单服务。暂时不能选择保险服务和退回签收单服务
        /// </summary>
        public static readonly MyType[] InsurTypes = { new MyType("8 元每票", "8Y"), 
                                                       new MyType("5 元每票", "5Y"), 
                                                       new MyType("0.6%保费", "6P"), 
                                                       new MyType("1%保费", "1P")
                                                     };
        /// <summary>
        /// 退回签收单选择
        /// 重要提示：ETS还不支持保险和退回签收单服务。暂时不能选择保险服务和退回签收单服务
        /// </summary>
        public static readonly MyType[] ReturnSigns = { new MyType("发件人要求退回", "Y"), 
                                                        new MyType("无须退回", "N") 
                                                      };
        /// <summary>
        /// 申报种类
        /// </summary>
        public static readonly MyType[] MctCodes = { new MyType("礼品", "1"),
                                                     new MyType("文件", "2"),
                                                     new MyType("商品货样", "3"),
                                                     new MyType("其它", "5")
                                                   };


        /// <summary>
        /// Replacing the whole collection raises a notification here. Items added to or removed
        /// from the collection are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return this._containProduct; }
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
        /// The order this view-model was built from. Submit stores the new logistics result on it
        /// after a successful call.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }
        /// <summary>
        /// 客户订单号
        /// </summary>
        public string OrderNo { get; private set; }
        ObservableCollection<OrderProduct> _containProduct;
        /// <summary>
        /// 运单号
        /// </summary>
        public string TrackingNumber
        {
            get { return trackingNumber; }
            set
            {
                if (trackingNumber != value)
                {
                    trackingNumber = value;
                    this.OnPropertyChanged("TrackingNumber");
                }
            }
        }
        private string trackingNumber;
        /// <summary>
        /// 送货名称
        /// </summary>
        public MyType ProductCode
        {
            // Nothing assigns this by default, so it stays null until a ProductCodes entry is
            // chosen. Submit then sends a null productCode and stores a null product name in the
            // result.
            get { return productCode; }
            set
            {
                // This is a reference comparison, so choosing the same table entry again raises no
                // notification. A separately built MyType with equal text still counts as a
                // change.
                if (productCode != value)
                {
                    productCode = value;
                    this.OnPropertyChanged("ProductCode");
                }
            }
        }
        private MyType productCode;

        /// <summary>
        /// 付款方式
        /// </summary>
        public MyType PaymentCode
        {
            get { return paymentCode; }
            set
            {
                if (paymentCode != value)
                {
                    paymentCode = value;
                    this.OnPropertyChanged("PaymentCode");
                }
            }
        }
        private MyType paymentCode;
        /// <summary>
        /// Unlike the other properties, this setter raises no PropertyChanged, so bound controls
        /// are not refreshed when code changes it. Submit passes it through unchanged as
        /// initialCountryCode.
        /// </summary>
        public string InitialCountryCode
        {
            get { return initialCountryCode; }
            set
            {
                if (initialCountryCode != value)
                {
                    initialCountryCode = value;
                }
            }
        }
        private string initialCountryCode;
        /// <summary>
        /// 目的国
        /// </summary>
        public MyType DestinationCountryCode
        {
            get { return destinationCountryCode; }
            set
            {
                if (destinationCountryCode != value)
                {
                    destinationCountryCode = value;
                    this.OnPropertyChanged("DestinationCountryCode");
                }
            }
        }
        private MyType destinationCountryCode;
        /// <summary>
        /// reset sets this to 1. Submit sends it as text.
        /// </summary>
        public int Pieces
        {
            get { return pieces; }
            set
            {
                if (pieces != value)
                {
                    pieces = value;
                    this.OnPropertyChanged("Pieces");
                }
            }
        }
        private int pieces;
        /// <summary>
        /// 是否保险
        /// </summary>
        public bool IsInsure
        {
            get { return isInsure; }
            set
            {
                if (isInsure != value)
                {
                    isInsure = value;
                    this.OnPropertyChanged("IsInsure");
                }
            }
        }
        private bool isInsure;
        /// <summary>
        /// 保险价值
        /// </summary>
        public double InsurValue
        {
            // Submit sends this only while IsInsure is true and omits it otherwise.
            get { return insurValue; }
            set
            {
                if (insurValue != value)
                {
                    insurValue = value;
                    this.OnPropertyChanged("InsurValue");
                }
            }
        }
        private double insurValue;
        /// <summary>
        /// 保险类型
        /// </summary>
        public MyType InsurType
        {
            get { return insurType; }
            set
            {
                if (insurType != value)
                {
                    insurType = value;
                    this.OnPropertyChanged("InsurType");
                }
            }
        }
        private MyType insurType;
        /// <summary>
        /// Buyer’s ID can be identified from Customs (consignee) or Sender (shipper)
        /// </summary>
        public string BuyerId
        {
            get { return buyerId; }
            set
            {
                if (buyerId != value)
                {
                    buyerId = value;
                    this.OnPropertyChanged("BuyerId");
                }
            }
        }
        private string buyerId;

        /// <summary>
        /// 退回单
        /// </summary>
        public bool ReturnSign
        {
            // Submit maps true to "Y" and false to "N", the same codes that ReturnSigns lists.
            get { return returnSign; }
            set
            {
                if (returnSign != value)
                {
                    returnSign = value;
                    this.OnPropertyChanged("ReturnSign");
                }
            }
        }
        private bool returnSign;

        /// <summary>
        /// Copied from the source's DeclareWeight by reset. It goes out as text and is stored as
        /// the weight of the result on success.
        /// </summary>
        public double CustomerWeight
        {
            get { return customerWeight; }
            set
            {
                if (customerWeight != value)
                {
                    customerWeight = value;
                    this.OnPropertyChanged("CustomerWeight");
                }
            }
        }
        private double customerWeight;
        /// <summary>
        /// 商家可存放自已业务其它类型信息，传入单号反查时会返回该字段。
        /// </summary>
        public string TransactionId
        {
            get { return transactionId; }
            set
            {
                if (transactionId != value)
                {
                    transactionId = value;
                    this.OnPropertyChanged("TransactionId");
                }
            }
        }
        private string transactionId;

        /// <summary>
        /// Sender's Company Name
        /// </summary>
        public string ShipperCompanyName
        {
            // Submit fills the shipper part of the request from its SendAddressInfo argument.
            get { return shipperCompanyName; }
            set
            {
                if (shipperCompanyName != value)
                {
                    shipperCompanyName = value;
                    this.OnPropertyChanged("ShipperCompanyName");
                }
            }
        }
        private string shipperCompanyName;
        /// <summary>
        /// Sender's Name
        /// </summary>
        public string ShipperName
        {
            get { return shipperName; }
            set
            {
                if (shipperName != value)
                {
                    shipperName = value;
                    this.OnPropertyChanged("ShipperName");
                }
            }
        }
        private string shipperName;
        /// <summary>
        /// Sender's Area(State, Oblast )
        /// </summary>
        public string ShipperStateOrProvince
        {
            get { return shipperStateOrProvince; }
            set
            {
                if (shipperStateOrProvince != value)
                {
                    shipperStateOrProvince = value;
                    this.OnPropertyChanged("ShipperStateOrProvince");
                }
            }
        }
        private string shipperStateOrProvince;

        /// <summary>
        /// Sender's City (Город)
        /// </summary>
        public string ShipperCity
        {
            get { return shipperCity; }
            set
            {
                if (shipperCity != value)
                {
                    shipperCity = value;
                    this.OnPropertyChanged("ShipperCity");
                }
            }
        }
        private string shipperCity;
        /// <summary>
        /// Sender's street (Street)
        /// </summary>
        public string ShipperAddress
        {
            get { return shipperAddress; }
            set
            {
                if (shipperAddress != value)
                {
                    shipperAddress = value;
                    this.OnPropertyChanged("ShipperAddress");
                }
            }
        }
        private string shipperAddress;
        /// <summary>
        /// 收件人公司名称
        /// </summary>
        public string ConsigneeCompanyName
        {
            get { return consigneeCompanyName; }
            set
            {
                if (consigneeCompanyName != value)
                {
                    consigneeCompanyName = value;
                    this.OnPropertyChanged("ConsigneeCompanyName");
                }
            }
        }
        private string consigneeCompanyName;
        /// <summary>
        /// Consignee's Name
        /// </summary>
        public string ConsigneeName
        {
            get { return consigneeName; }
            set
            {
                if (consigneeName != value)
                {
                    consigneeName = value;
                    this.OnPropertyChanged("ConsigneeName");
                }
            }
        }
        private string consigneeName;
        public string Street
        {
            get { return street; }
            set
            {
                if (street != value)
                {
                    street = value;
                    this.OnPropertyChanged("Street");
                }
            }
        }
        private string street;
        public string City
        {
            get { return city; }
            set
            {
                if (city != value)
                {
                    city = value;
                    this.OnPropertyChanged("City");
                }
            }
        }
        private string city;

        public string StateOrProvince
        {
            get { return stateOrProvince; }
            set
            {
                if (stateOrProvince != value)
                {
                    stateOrProvince = value;
                    this.OnPropertyChanged("StateOrProvince");
                }
            }
        }
        private string stateOrProvince;
        /// <summary>
        /// reset fills this with the tel and mobile numbers joined by a slash. The property name is
        /// used as it stands in the notification, so bindings must use the same spelling.
        /// </summary>
        public string ConsingneeTelephone
        {
            get { return consingneeTelephone; }
            set
            {
                if (consingneeTelephone != value)
                {
                    consingneeTelephone = value;
                    this.OnPropertyChanged("ConsingneeTelephone");
                }
            }
        }
        private string consingneeTelephone;
        public string ConsigneeFax
        {
            get { return consigneeFax; }
            set
            {
                if (consigneeFax != value)
                {
                    consigneeFax = value;
                    this.OnPropertyChanged("ConsigneeFax");
                }
            }
        }
        private string consigneeFax;
        /// <summary>
        /// The notification names the property, ConsignPostCode, not the backing field, so bindings
        /// must target that name. Submit sends it as consigneePostCode.
        /// </summary>
        public string ConsignPostCode
        {
            get { return consigneePostCode; }
            set
            {
                if (consigneePostCode != value)
                {
                    consigneePostCode = value;
                    this.OnPropertyChanged("ConsignPostCode");
                }
            }
        }
        private string consigneePostCode;

        public string ConsigneeEmail
        {
            get { return consigneeEmail; }
            set
            {
                if (consigneeEmail != value)
                {
                    consigneeEmail = value;
                    this.OnPropertyChanged("ConsigneeEmail");
                }
            }
        }
        private string consigneeEmail;
        /// <summary>
        /// reset defaults this to the value "5" entry. Submit sends only its Value.
        /// </summary>
        public MyType MctCode
        {
            get { return mctCode; }
            set
            {
                if (mctCode != value)
                {
                    mctCode = value;
                    this.OnPropertyChanged("MctCode");
                }
            }
        }
        private MyType mctCode;
        /// <summary>
        /// 备注
        /// </summary>
        public string Note
        {
            get { return note; }
            set
            {
                if (note != value)
                {
                    note = value;
                    this.OnPropertyChanged("Note");
                }
            }
        }
        private string note;


        string _errorMessage;
        /// <summary>
        /// Submit sets this to a validation or service message on failure and to null on success.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (this._errorMessage != value)
                {
                    this._errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from ErrorMessage, so its change is announced
                    // here as well. Without this second call, bindings to HasErrorMessage would
                    // keep showing the old state.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }
        /// <summary>
        /// A null, empty or whitespace-only message counts as no error.
        /// </summary>
        public bool HasErrorMessage
        {
            get { return !string.IsNullOrWhiteSpace(this.ErrorMessage); }
        }

        bool _isSubmitted;
        /// <summary>
        /// Submit sets this after a successful call. Once it is true, Submit returns true at once
        /// and never sends the order again.
        /// </summary>
        public bool IsSubmitted
        {
            get { return this._isSubmitted; }
            set
            {
                if (this._isSubmitted != value)
                {
                    this._isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }


        #region IDataError Members

        /// <summary>
        /// Collects the per-column messages, drops blank ones and joins the rest with newlines.
        /// Since only ConsigneeName is checked, the result is either empty or that one message. A
        /// new rule needs a case in the indexer and an entry in this array.
        /// </summary>
        public string Error
        {
            get
            {
                string[] errors = new string[1];
                errors[0] = this["ConsigneeName"];

                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        /// <summary>
        /// Any column without a case returns an empty string, which IDataErrorInfo consumers read
        /// as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch (columnName)
                {
                    case "ConsigneeName":
                        if (string.IsNullOrWhiteSpace(this.ConsigneeName))
                            result = Properties.Resources.NotNull;
                        break;
                }

                return result;
            }
        }
        #endregion
    }
    /// <summary>
    /// Pairs a display name with the code sent to the service. The static tables here and
    /// OrderProduct.Units hold these, and the selection properties refer to the table instances.
    /// </summary>
    public class MyType
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public MyType(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
