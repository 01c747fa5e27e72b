/*
 * Wraps one LogisticsOrder2 as an editable, bindable shipment record and fills its fields from it.
 * The constructor stores the source and calls reset. reset stamps fixed event and mail codes,
 * copies the receiver's address and phone numbers, picks default choices from the static option
 * lists, and builds one OrderProduct per source product with a back-reference to this order. When
 * a product's quantity, weight or price changes, it calls UpdatePrice, which recomputes the order
 * totals from ContainProduct. Setters raise PropertyChanged only when the value changes, and
 * IDataErrorInfo reports per-field presence and length rules through the indexer, with Error
 * joining them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.ChinaPost;
using JSON.GTA.Logistics.ChinaPostInformation.Properties;

namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// Change notification plus IDataErrorInfo lets a binding view re-read a field's validation
    /// message whenever that field raises PropertyChanged.
    /// </summary>
    public class Order : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 各种属性变动通知
        /// <summary>
        /// Holds the subscribed handlers. The attribute keeps them out of field-based serialization
        /// of the order, which is why the event below uses explicit accessors over this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name. With no subscribers it does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Option lists for the MyTypes properties, each pairing a display Name with a Value code.
        /// reset selects its defaults from these by Value ("1", "false", "1", "1", "2"), so those
        /// codes must stay in the lists or FirstOrDefault leaves the property null.
        /// </summary>
        public static readonly MyTypes[] ForeCastShuts = new MyTypes[] { new MyTypes { Name = "无预报关信息", Value = "0" }, new MyTypes { Name = "有预报关信息", Value = "1" } };
        public static readonly MyTypes[] HasBatterys = new MyTypes[] { new MyTypes { Name = "有电池", Value = "true" }, new MyTypes { Name = "无电池", Value = "false" } };
        public static readonly MyTypes[] MailKinds = new MyTypes[] { new MyTypes { Name = "礼品", Value = "1" }, new MyTypes { Name = "商品货样", Value = "2" }, new MyTypes { Name = "文件", Value = "3" }, new MyTypes { Name = "其它", Value = "4" }, new MyTypes { Name = "信函", Value = "5" }, new MyTypes { Name = "物品", Value = "6" }, new MyTypes { Name = "包裹", Value = "7" } };
        public static readonly MyTypes[] FaceTypes = new MyTypes[] { new MyTypes { Name = "预报", Value = "1" }, new MyTypes { Name = "物流信息", Value = "2" } };
        public static readonly MyTypes[] UndeliveryOptions = new MyTypes[] { new MyTypes { Name = "丢弃", Value = "1" }, new MyTypes { Name = "退回", Value = "2" } };

        #region 常量
        /// <summary>
        /// reset never sets shipWay, logisticsCompany or receiveAgentCode, so they stay null until
        /// chosen; the first two then fail their NotNull checks. reset fills forecastshut,
        /// logisticsBiz and phone from defaults or from the source.
        /// </summary>
        private MyTypes shipWay;
        private MyTypes logisticsCompany;
        private MyTypes receiveAgentCode;
        private MyTypes forecastshut;
        private String logisticsBiz;
        private String phone;
        #endregion

        #region 接口传来的各种参数

        /// <summary>
        /// Backing fields for the request values. reset fills most of them, but it leaves WhCode,
        /// TradeId, Address, InsureValue, InsuranceValue and Remark unchanged.
        /// </summary>
        private string _eventType;
        private string _eventTime;
        private string _eventSource;
        private string _eventTarget;
        private string _whCode;
        private string _logisticsOrderId;
        private string _tradeId;
        private string _mailNo;
        private string _rcountry;
        private string _rprovince;
        private string _rcity;
        private string _raddress;
        private string _rpostcode;
        private string _rname;
        private string _rphone;
        private SenderAddress _address;
        private double? _insureValue;
        private double? _insuranceValue;
        private string _remark;
        private string _channel;
        private double _itotleweight;
        private double _itotlevalue;
        private double _totleweight;
        private MyTypes _hasBattery;
        private string _country;
        private MyTypes _mailKind;
        private string _mailClass;
        private string _batchNo;
        private string _mailType;
        private MyTypes _faceType;
        private MyTypes _undeliveryOption;

        /// <summary>
        /// Products of this order. Each item holds this order as OwnerOrder and calls UpdatePrice
        /// on it when its quantity, weight or price changes. It stays null when the source has no
        /// products.
        /// </summary>
        private ObservableCollection<OrderProduct> _containProduct;

        #endregion

        /// <summary>
        /// Source must be assigned before reset runs, because reset reads every copied value from
        /// it. A null source is rejected before anything is set.
        /// </summary>
        public Order(LogisticsOrder2 data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Source = data;
            reset();
        }

        /// <summary>
        /// Can be called again at any time to refill the fields from Source. Every field it sets is
        /// overwritten, including user edits, while fields it does not touch (ShipWay,
        /// LogisticsCompany, WhCode, Remark and the like) keep their current values.
        /// </summary>
        public void reset()
        {

            EventType = "LOGISTICS_BATCH_SEND";
            // EventTime and BatchNo come from two separate reads of the local clock, formatted
            // differently: one with separators, one as a compact digit string.
            EventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            EventSource = "JIAOYIZHUSHOU";
            EventTarget = "CPG";
            MailType = "JIAOYIZHUSHOU";
            Country = "CN";
            MailClass = "L";
            BatchNo = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The source order number becomes the logistics order id, and the previous logistics
            // tracking number becomes the mail number.
            LogisticsOrderId = Source.Number;
            MailNo = Source.OldLogistics.TrackingNumber;
            // Country codes are compared ignoring case. "SRB" becomes "RS", "NC" becomes "DF", and
            // any other code is copied unchanged, so "srb" also maps to "RS".
            if (string.Compare(Source.Receiver.Country.Code, "SRB", true) == 0)
            {
                Rcountry = "RS";
            }
            else if (string.Compare(Source.Receiver.Country.Code, "NC", true) == 0)
            {
                Rcountry = "DF";
            }
            else
            {
                Rcountry = Source.Receiver.Country.Code;
            }
            Rprovince = Source.Receiver.Province;
            Rcity = Source.Receiver.City;
            // Both street lines go through Helper.GetStreet to produce the single address field.
            // The postcode is trimmed before it is stored and validated.
            Raddress = Helper.GetStreet(Source.Receiver.Street1, Source.Receiver.Street2);
            Rpostcode = Source.Receiver.Postcode.Trim();
            Rname = Source.Receiver.Name;
            // Rphone prefers Tel and falls back to Mobile when Tel is blank or shorter than 4
            // characters; Phone prefers Mobile and falls back to Tel by the same rule. Example: a
            // 3-character Tel and a full Mobile give the Mobile number to both.
            Rphone = string.IsNullOrWhiteSpace(Source.Receiver.Tel) || Source.Receiver.Tel.Length < 4 ? Source.Receiver.Mobile : Source.Receiver.Tel;
            Phone = string.IsNullOrWhiteSpace(Source.Receiver.Mobile) || Source.Receiver.Mobile.Length < 4 ? Source.Receiver.Tel : Source.Receiver.Mobile;
            // Both weights start from the source's declared weight. Itotlevalue starts from the
            // declared value and is replaced below when products exist.
            Itotleweight = Source.DeclareWeight;
            Itotlevalue = Source.DeclareValue;
            Totleweight = Source.DeclareWeight;
            LogisticsBiz = Source.OldLogistics.ShippingWay;
            // Channel starts as "HK"; choosing a ShipWay later switches it by the chosen code.
            Channel = "HK";
            // Defaults are picked by code from the option lists above.
            MailKind = MailKinds.FirstOrDefault(s => s.Value == "1");
            HasBattery = HasBatterys.FirstOrDefault(s => s.Value == "false");
            FaceType = FaceTypes.FirstOrDefault(s => s.Value == "1");
            ForeCastShut = ForeCastShuts.FirstOrDefault(s => s.Value == "1");
            UndeliveryOption = UndeliveryOptions.FirstOrDefault(s => s.Value == "2");
            // Products are rebuilt only when the source has at least one. Otherwise ContainProduct
            // keeps its previous value, which is null on the first reset.
            if (Source.Products != null && Source.Products.Count() > 0)
            {
                var temp = new OrderProduct[Source.Products.Count];
                for (int i = 0; i < Source.Products.Count(); i++)
                {
                    // Each product id is the order number plus the product index. When the number
                    // is longer than 15 characters, only its characters from index 14 on are kept.
                    // Example: a 12-character number N gives N+"0", N+"1"; a 20-character number
                    // gives its last 6 characters followed by the index.
                    temp[i] = new OrderProduct(Source.Products[i],this, Source.Number.Length>15 ? (Source.Number.Substring(14) + i.ToString()):(Source.Number + i.ToString()));
                }
                // ContainProduct is assigned only after every item exists. The items' setters ran
                // with OwnerOrder still unset, so no UpdatePrice call reached this order before
                // this point.
                ContainProduct = new ObservableCollection<OrderProduct>(temp);
                // The declared value becomes the raw sum of price times quantity, e.g. 2.0×3 +
                // 5.0×1 = 11.0. Unlike UpdatePrice, this sum is not passed through the declare
                // settings, and the weights keep the source's declared figure.
                Itotlevalue = Convert.ToDouble(ContainProduct.Sum(s => (s.ProductPrice * s.ProductQantity)));
            }
        }

        /// <summary>
        /// Requires a non-null ContainProduct. The raw sums of price×quantity and weight×quantity
        /// go through the DeclareSetterInfo instance's GetDeclareValue and GetDeclareWeight, and
        /// Totleweight is then made equal to the resulting Itotleweight. OrderProduct calls this
        /// whenever a product's quantity, weight or price changes.
        /// </summary>
        public void UpdatePrice()
        {
            var declareSetting = DeclareSetterInfo.GetInstance();
            Itotlevalue = declareSetting.GetDeclareValue( Convert.ToDouble(ContainProduct.Sum(s => (s.ProductPrice * s.ProductQantity))));
            Itotleweight = declareSetting.GetDeclareWeight( Convert.ToDouble(ContainProduct.Sum(s => (s.ProductWeight * s.ProductQantity))));
            Totleweight = Itotleweight;
        } 

        /// <summary>
        /// Choosing a ship way also sets Channel: "SLL" for the codes "66" and "251610", and "HK"
        /// for any other code or for null. Channel is updated only when the selection itself
        /// changes, so a Channel set by hand survives until the next different choice.
        /// </summary>
        public MyTypes ShipWay
        {
            get
            {
                return shipWay;
            }

            set
            {
                if (shipWay != value)
                {
                    shipWay = value;
                    OnPropertyChanged("ShipWay");
                    if (value != null && (value.Value == "66" || value.Value == "251610"))
                    {
                        Channel = "SLL";
                    }
                    else
                    {
                        Channel = "HK";
                    }
                }
            }
        }

        public MyTypes LogisticsCompany
        {
            get
            {
                return logisticsCompany;
            }

            set
            {
                if (logisticsCompany != value)
                {
                    logisticsCompany = value;
                    OnPropertyChanged("LogisticsCompany");
                }

            }
        }

        /// <summary>
        /// Error lists this name, but the indexer has no rule for it, so it never produces a
        /// message.
        /// </summary>
        public MyTypes ReceiveAgentCode
        {
            get
            {
                return receiveAgentCode;
            }

            set
            {
                if (receiveAgentCode != value)
                {
                    receiveAgentCode = value;
                    OnPropertyChanged("ReceiveAgentCode");
                }
            }
        }
        public MyTypes ForeCastShut
        {
            get
            {
                return forecastshut;
            }

            set
            {
                if (forecastshut != value)
                {
                    forecastshut = value;
                    OnPropertyChanged("ForeCastShut");
                }

            }
        }
        /// <summary>
        /// reset fills this from the shipping way of the source's previous logistics.
        /// </summary>
        public String LogisticsBiz
        {
            get
            {
                return logisticsBiz;
            }

            set
            {
                if (logisticsBiz != value)
                {
                    logisticsBiz = value;
                    OnPropertyChanged("LogisticsBiz");
                }

            }
        }
        /// <summary>
        /// Second contact number, chosen by reset with Mobile preferred over Tel.
        /// </summary>
        public String Phone
        {
            get
            {
                return phone;
            }

            set
            {
                if (phone != value)
                {
                    phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }
        /// <summary>
        /// Each setter from here on assigns the value and raises PropertyChanged with its own name
        /// only when the new value differs, so assigning an equal value is silent.
        /// </summary>
        public string EventType
        {
            get
            {
                return _eventType;
            }
            set
            {
                if (_eventType != value)
                {
                    _eventType = value;
                    OnPropertyChanged("EventType");
                }
            }
        }
        public string EventTime
        {
            get
            {
                return _eventTime;
            }
            set
            {
                if (_eventTime != value)
                {
                    _eventTime = value;
                    OnPropertyChanged("EventTime");
                }
            }
        }
        public string EventSource
        {
            get
            {
                return _eventSource;
            }
            set
            {
                if (_eventSource != value)
                {
                    _eventSource = value;
                    OnPropertyChanged("EventSource");
                }
            }
        }
        public string EventTarget
        {
            get
            {
                return _eventTarget;
            }
            set
            {
                if (_eventTarget != value)
                {
                    _eventTarget = value;
                    OnPropertyChanged("EventTarget");
                }
            }
        }
        public string WhCode
        {
            get
            {
                return _whCode;
            }
            set
            {
                if (_whCode != value)
                {
                    _whCode = value;
                    OnPropertyChanged("WhCode");
                }
            }
        }
        public string LogisticsOrderId
        {
            get
            {
                return _logisticsOrderId;
            }
            set
            {
                if (_logisticsOrderId != value)
                {
                    _logisticsOrderId = value;
                    OnPropertyChanged("LogisticsOrderId");
                }
            }
        }
        public string TradeId
        {
            get
            {
                return _tradeId;
            }
            set
            {
                if (_tradeId != value)
                {
                    _tradeId = value;
                    OnPropertyChanged("TradeId");
                }
            }
        }
        public string MailNo
        {
            get
            {
                return _mailNo;
            }
            set
            {
                if (_mailNo != value)
                {
                    _mailNo = value;
                    OnPropertyChanged("MailNo");
                }
            }
        }
        /// <summary>
        /// Validated as required and at most 32 characters. The US postcode rule reads this value
        /// with a case-sensitive "US" comparison.
        /// </summary>
        public string Rcountry
        {
            get
            {
                return _rcountry;
            }
            set
            {
                if (_rcountry != value)
                {
                    _rcountry = value;
                    OnPropertyChanged("Rcountry");
                }
            }
        }
        public string Rprovince
        {
            get
            {
                return _rprovince;
            }
            set
            {
                if (_rprovince != value)
                {
                    _rprovince = value;
                    OnPropertyChanged("Rprovince");
                }
            }
        }
        public string Rcity
        {
            get
            {
                return _rcity;
            }
            set
            {
                if (_rcity != value)
                {
                    _rcity = value;
                    OnPropertyChanged("Rcity");
                }
            }
        }
        public string Raddress
        {
            get
            {
                return _raddress;
            }
            set
            {
                if (_raddress != value)
                {
                    _raddress = value;
                    OnPropertyChanged("Raddress");
                }
            }
        }
        /// <summary>
        /// Only checked when non-blank. Its format rule depends on Rcountry, so changing the
        /// country can change this field's message without any change to the postcode.
        /// </summary>
        public string Rpostcode
        {
            get
            {
                return _rpostcode;
            }
            set
            {
                if (_rpostcode != value)
                {
                    _rpostcode = value;
                    OnPropertyChanged("Rpostcode");
                }
            }
        }
        public string Rname
        {
            get
            {
                return _rname;
            }
            set
            {
                if (_rname != value)
                {
                    _rname = value;
                    OnPropertyChanged("Rname");
                }
            }
        }
        public string Rphone
        {
            get
            {
                return _rphone;
            }
            set
            {
                if (_rphone != value)
                {
                    _rphone = value;
                    OnPropertyChanged("Rphone");
                }
            }
        }

        public SenderAddress Address
        {
            get
            {
                return _address;
            }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// reset does not set either insurance field and no rule validates them, so both stay null
        /// unless assigned.
        /// </summary>
        public double? InsureValue
        {
            get
            {
                return _insureValue;
            }
            set
            {
                if (_insureValue != value)
                {
                    _insureValue = value;
                    OnPropertyChanged("InsureValue");
                }
            }
        }
        public double? InsuranceValue
        {
            get
            {
                return _insuranceValue;
            }
            set
            {
                if (_insuranceValue != value)
                {
                    _insuranceValue = value;
                    OnPropertyChanged("InsuranceValue");
                }
            }
        }
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }
        /// <summary>
        /// Required by validation. reset sets it to "HK", and the ShipWay setter switches it
        /// between "SLL" and "HK".
        /// </summary>
        public string Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }
        /// <summary>
        /// Private setter: only reset and UpdatePrice change the declared weight and value.
        /// </summary>
        public double Itotleweight
        {
            get
            {
                return _itotleweight;
            }
            private set
            {
                if (_itotleweight != value)
                {
                    _itotleweight = value;
                    OnPropertyChanged("Itotleweight");
                }
            }
        }
        public double Itotlevalue
        {
            get
            {
                return _itotlevalue;
            }
            private set
            {
                if (_itotlevalue != value)
                {
                    _itotlevalue = value;
                    OnPropertyChanged("Itotlevalue");
                }
            }
        }
        /// <summary>
        /// Public counterpart of Itotleweight. reset and UpdatePrice set both to the same figure,
        /// but a direct assignment changes only this one.
        /// </summary>
        public double Totleweight
        {
            get
            {
                return _totleweight;
            }
            set
            {
                if (_totleweight != value)
                {
                    _totleweight = value;
                    OnPropertyChanged("Totleweight");
                }
            }
        }
        public MyTypes HasBattery
        {
            get
            {
                return _hasBattery;
            }
            set
            {
                if (_hasBattery != value)
                {
                    _hasBattery = value;
                    OnPropertyChanged("HasBattery");
                }
            }
        }
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }
        public MyTypes MailKind
        {
            get
            {
                return _mailKind;
            }
            set
            {
                if (_mailKind != value)
                {
                    _mailKind = value;
                    OnPropertyChanged("MailKind");
                }
            }
        }
        public string MailClass
        {
            get
            {
                return _mailClass;
            }
            set
            {
                if (_mailClass != value)
                {
                    _mailClass = value;
                    OnPropertyChanged("MailClass");
                }
            }
        }
        /// <summary>
        /// Private setter: only reset sets it, from the current local time in compact form.
        /// </summary>
        public string BatchNo
        {
            get
            {
                return _batchNo;
            }
            private set
            {
                if (_batchNo != value)
                {
                    _batchNo = value;
                    OnPropertyChanged("BatchNo");
                }
            }
        }
        public string MailType
        {
            get
            {
                return _mailType;
            }
            set
            {
                if (_mailType != value)
                {
                    _mailType = value;
                    OnPropertyChanged("MailType");
                }
            }
        }
        public MyTypes FaceType
        {
            get
            {
                return _faceType;
            }
            set
            {
                if (_faceType != value)
                {
                    _faceType = value;
                    OnPropertyChanged("FaceType");
                }
            }
        }
        public MyTypes UndeliveryOption
        {
            get
            {
                return _undeliveryOption;
            }
            set
            {
                if (_undeliveryOption != value)
                {
                    _undeliveryOption = value;
                    OnPropertyChanged("UndeliveryOption");
                }
            }
        }

        public ObservableCollection<OrderProduct> ContainProduct
        {
            get
            {
                return _containProduct;
            }
            set
            {
                if (_containProduct != value)
                {
                    _containProduct = value;
                    OnPropertyChanged("ContainProduct");
                }
            }
        }

        /// <summary>
        /// The wrapped order, fixed by the constructor. reset reads all of its copied values from
        /// here.
        /// </summary>
        public LogisticsOrder2 Source
        {
            get;
            private set;
        }

        #region 物流信息
        private string _errorMessage;
        /// <summary>
        /// Changing the message also notifies HasErrorMessage, because that value is derived from
        /// this one and has no setter of its own.
        /// </summary>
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
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// True when ErrorMessage contains any non-whitespace text.
        /// </summary>
        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ErrorMessage);
            }
        }

        private bool _isSubmitted;
        /// <summary>
        /// A flag with change notification; nothing in this class reads it.
        /// </summary>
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
        #endregion

        #region 数据验证
        /// <summary>
        /// Collects the indexer's message for each listed name and joins the non-empty ones with
        /// newlines, giving an empty string when all pass. Names with no case in the indexer
        /// (UndeliveryOption, FaceType, MailKind, ReceiveAgentCode) always yield an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                var list = new List<string> {
                    this["LogisticsOrderId"],
                    this["Rcountry"],
                    this["Rprovince"],
                    this["Rcity"],
                    this["Raddress"],
                    this["Rpostcode"],
                    this["Rname"],
                    this["Rphone"],
                    this["Remark"],
                    this["UndeliveryOption"],
                    this["FaceType"],
                    this["MailKind"],
                    this["WhCode"],
                    this["LogisticsCompany"],
                    this["ReceiveAgentCode"],
                    this["ShipWay"],
                    this["Channel"]
                };
                return string.Join(Environment.NewLine, list.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns one validation message for a property name, or an empty string when the value
        /// passes or the name has no rule. Required fields report a not-null resource text;
        /// optional text fields are only length-checked when non-blank. Each case stops at its
        /// first failing rule.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                switch (columnName)
                {
                    case "LogisticsOrderId":
                        if (string.IsNullOrWhiteSpace(this.LogisticsOrderId))
                        {
                            result = Resources.OrderID;
                        }
                        break;
                    case "Rcountry":
                        if (string.IsNullOrWhiteSpace(this.Rcountry))
                        {
                            result = Resources.RCoutryNotNull;
                        }
                        else if (this.Rcountry.Length > 32)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "Rprovince":
                        // Optional: a blank province passes, and only a non-blank value over 64
                        // characters fails.
                        if (!string.IsNullOrWhiteSpace(this.Rprovince) && this.Rprovince.Length > 64)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "Rcity":
                        if (string.IsNullOrWhiteSpace(this.Rcity))
                        {
                            result = Properties.Resources.RCityNotNull;
                        }
                        else if (this.Rcity.Length > 64)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "Raddress":
                        if (!string.IsNullOrWhiteSpace(this.Raddress) && this.Raddress.Length > 512)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "Rpostcode":
                        // Blank postcodes pass. For "US", the code must be five digits, optionally
                        // followed by four more with or without a hyphen: "12345", "12345-1234"
                        // and "123451234" pass, while "1234" or "12345-12" fail. The 32-character
                        // limit is checked only when the US rule has not already failed.
                        if (!string.IsNullOrWhiteSpace(this.Rpostcode))
                        {
                            //美国路向订单邮编长度至少五位
                            if (this.Rcountry == "US" && !Regex.IsMatch(Rpostcode, @"^\d{5}([\-]?\d{4})?$"))
                            {
                                result = "美国路向订单邮编长度至少五位 如:'12345'或'12345-1234',否则导致无法收寄!";
                            }
                            else if (this.Rpostcode.Length > 32)
                            {
                                result = Properties.Resources.OverLength;
                            }
                        }
                        break;
                    case "Rname":
                        if (!string.IsNullOrWhiteSpace(this.Rname) && this.Rname.Length > 128)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "Rphone":
                        if (!string.IsNullOrWhiteSpace(this.Rphone) && this.Rphone.Length > 64)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "Remark":
                        // Remark allows at most 20 characters, the tightest limit in this indexer.
                        if (!string.IsNullOrWhiteSpace(this.Remark) && this.Remark.Length > 20)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "WhCode":
                        if (!string.IsNullOrWhiteSpace(this.WhCode) && this.WhCode.Length > 32)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "LogisticsCompany":
                        // LogisticsCompany and ShipWay start null because reset never sets them,
                        // so both checks fail until a choice is made.
                        if (this.LogisticsCompany == null)
                        {
                            result = Properties.Resources.NotNull;
                        }
                        break;
                    case "ShipWay":
                        if (this.ShipWay == null)
                        {
                            result = Properties.Resources.NotNull;
                        }
                        break;
                    case "Channel":
                        // Blank only if assigned so directly, since reset and the ShipWay setter
                        // always assign "HK" or "SLL".
                        if (string.IsNullOrWhiteSpace(this.Channel))
                        {
                            result = Properties.Resources.NotNull;
                        }
                        break;
                }
                return result;
            }
        }
        #endregion
    }
}
