/*
 * Wraps one LogisticsOrder2 as an editable, bindable shipment order. The constructor stores the
 * source order, and reset copies the receiver, value, weight, tracking and tax fields from it,
 * then fills fixed defaults for service type, payment method, currency and flags. Each property
 * setter raises PropertyChanged only when the value actually changes, and setting Country also
 * refreshes the DeliveryDode display text from the CountryOptions enum. Validation comes from
 * IDataErrorInfo: the indexer checks length limits and required fields by property name, and Error
 * joins the messages into one newline-separated string. ProudctDeclaredData recomputes the
 * declared value and weight from the product lines through DeclareSetterInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Controls;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;
using JSON.GTA.Logistics.SFExpress.Properties;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.BLL;


namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// 顺丰订单类
    /// </summary>
    public class SFOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 属性定义
        /// <summary>
        /// Backing field for ShopType, which reset sets first, from the order's shop or, if the
        /// order has none, from the application's current shop.
        /// </summary>
        private ShopType _shopType;
        public ShopType ShopType
        {
            get { return _shopType; }
            set
            {
                if (_shopType != value)
                {
                    _shopType = value;
                    OnPropertyChanged("ShopType");
                }
            }
        }

        /// <summary>
        /// A static list of two options, with Values "0" and "1". Every instance shares it, so any
        /// change to this public list is seen by all orders.
        /// </summary>
        public static List<MyTypes> MyTypes = new List<MyTypes>() { new MyTypes() { Name = "以顺丰单号填充运单号", Value = "0" }, new MyTypes() { Name = "以代理单号填充运单号", Value = "1" } };
        private string email;
        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        /// <summary>
        /// NonSerialized keeps the subscriber list out of binary serialization. The custom event
        /// accessors below store their handlers here.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private ObservableCollection<OrderProduct> _containProduct;
        private string _orderID;/// <summary>
        /// LogisticsOrder 订单编号
        /// </summary>
        private DateTime? _sendStarttime;/// <summary>
        /// 要求上门取件开始时间
        /// </summary>
        ///
        private ExpressType _expressType;/// < summary >
        /// 快件产品类别
        /// </summary>
        private string _company;/// <summary>
        /// 收件人公司
        /// </summary>
        private string _contact;/// <summary>
        /// 收件人姓名
        /// </summary>
        private string _country;/// <summary>
        /// 收件国家二字码
        /// </summary>
        private string _tel;/// <summary>
        /// 收件人电话
        /// </summary>
        private string _mobile;/// <summary>
        /// 收件人手机
        /// </summary>
        private string _gstExemptionCode; /// <summary>
        /// GST/VAT豁免代码比如ＧＳＴ
        /// </summary>
        private string _taxnumber;/// <summary>
        /// 欧盟税号取LogisticsOrder的DutyCpf
        /// </summary>
        private string _abn;/// <summary>
        /// 从设置页面取消丰默认账号的税号AlreadyTaxedType为3、4时候取用户设置的欧盟税号 type为2时取IossNum
        /// </summary>
        private string _passportid;/// <summary>
        /// 收件人护照号
        /// </summary>
        private string _address; /// <summary>
        /// 收件人具体地址
        /// </summary>
        private string _receiverPostCode;/// <summary>
        /// 邮编
        /// </summary>
        private PayMethod _payMethod;/// < summary >
        /// 费用类型
        /// </summary>
        private string _province;/// <summary>
        /// 收件省份
        /// </summary>
        private string _city;/// <summary>
        /// 收件市
        /// </summary>
        private double _declaredValue;/// <summary>
        ///  报关总价值发往对应运输公司需转换
        /// </summary>
        private CurrencyCode _declaredCurrency;/// <summary>
        /// 货物价值币别代码
        /// </summary>
        private string _shipperCode;/// <summary>
        /// 发件人代码
        /// </summary>
        private string _deliveryCode;/// <summary>
        /// 国家展示 收件国家统一配送区域   
        /// </summary>
        private double _totalWeight;/// <summary>
        /// 总重量
        /// </summary>
        private string _mailno;/// <summary>
        /// 运单号
        /// </summary>
        private string _remark;/// <summary>
        /// 备注
        /// </summary>
        private string _returnTrackingNo;/// <summary>
        /// 是否返回路单条码
        /// </summary>
        private string _waybillSize;/// <summary>
        /// 性能测试
        /// </summary>
        private string _errorMessage;/// <summary>
        /// 错误信息
        /// </summary>
        private bool _isSubmitted;/// <summary>
        /// 是否已提交
        /// </summary>
        private string _isBat; /// <summary>
        ///订单类型
        /// </summary>
        #endregion
        private Dictionary<OnlineShop, string> IossTaxs = new Dictionary<OnlineShop, string>();
        #region 构造函数
        /// <summary>
        /// A null order is rejected before any field is set. reset then dereferences
        /// Source.Receiver, Receiver.Country, Source.OldLogistics and Source.CurrentShop (for the
        /// tax lookup), so these must also be present.
        /// </summary>
        public SFOrder(LogisticsOrder2 order)
        {
            if (order == null)
            {
                throw new ArgumentNullException("data");
            }
            Source = order;
            reset();
        }
        #endregion
        /// <summary>
        /// Overwrites every editable field from Source, including the fixed defaults, so it
        /// discards all user edits. It is public, so it can be called again to revert an order.
        /// </summary>
        public void reset()
        {
            if (Source.CurrentShop == null)
            {
                ShopType = AppContext.CurrentShop.ShopType;
            }
            else
            {
                ShopType = Source.CurrentShop.ShopType;
            }
            OrderID = Source.Number;
            Contact = Source.Receiver.Name;
            // Company starts as the receiver's name, the same value as Contact.
            Company = Source.Receiver.Name;
            Tel = Source.Receiver.Tel;
            Mobile = Source.Receiver.Mobile;
            // Joins street, city and province with commas, so street S, city C and province P give
            // "S,C,P". string.Join renders null parts as empty, so a missing province leaves a
            // trailing comma.
            Address = string.Join(",", Source.Receiver.Street, Source.Receiver.City, Source.Receiver.Province);
            Province = Source.Receiver.Province;
            City = Source.Receiver.City;
            // The Country setter calls SetDeliveryDode only when the value changes. The explicit
            // call below also refreshes the display text when reset runs again with the same
            // country.
            Country = Source.Receiver.Country.Code;
            SetDeliveryDode();
            ReceiverPostCode = Source.Receiver.Postcode;
            // When the order's declared value is zero or negative, it falls back to the sum of
            // unit prices, ignoring quantities. For example, DeclareValue 0 with prices 3.5 and 6
            // gives 9.5.
            DeclaredValue = Source.DeclareValue <= 0 ? Source.Products.Sum(t => t.UnitPrice) : Source.DeclareValue;
            // The weight fallback is 0.1 per product line, so three lines with DeclareWeight 0
            // give 0.3. With no products the result is 0, which fails TotalWeight validation.
            TotalWeight = Source.DeclareWeight <= 0 ? 0.1 * Source.Products.Count : Source.DeclareWeight;            
            Mailno = Source.OldLogistics.TrackingNumber;
            Remark = Source.Remark;
            Taxnumber = Source.DutyCpf;
            // These defaults are written on every reset, whatever was chosen before.
            ExpressType = ExpressType.顺丰全球国际小包挂号;  //寄出去的类型
            ReturnTrackingNo = "N";
            IsBat = "0";
            PayMethod = PayMethod.寄方付;
            DeclaredCurrency = CurrencyCode.USD;
            Email = Source.Receiver.Email;
            // ContainProduct is replaced only when products exist, and each OrderProduct receives
            // this order as its owner. With no products, the previous collection, or null on first
            // construction, stays in place.
            if (Source.Products != null && Source.Products.Count() > 0)
                ContainProduct = new ObservableCollection<OrderProduct>((Source.Products.Select(p => new OrderProduct(p, this))).ToArray());
            // The shop's stored tax number is read on every reset, but only the Ddu and Dap
            // branches below use it.
            string abnNum = SettingBLL.CreateInstance().GetTax(Source.CurrentShop.ShopId);//abn号
            // Ioss takes the order's IossNum, Ddu and Dap share the shop's tax number, and
            // Customer clears Abn to an empty string. Any other type leaves Abn as it was, which
            // is null on first construction.
            switch (Source.AlreadyTaxedType)
            {
                case EUOrderType.Ioss:
                    Abn = Source.IossNum;
                    break;                
                case EUOrderType.Ddu: //不用完税
                case EUOrderType.Dap:
                    Abn = abnNum;
                    break;
                case EUOrderType.Customer:
                    Abn = "";
                    break;
                default: break;
            }
            
        }
        #region 核心方法
        /// <summary>
        /// Opens the tax settings window modally, then checks again through GetAddress. The two
        /// methods recurse until a tax number is saved or the user answers No.
        /// </summary>
        private bool ConfigAddress()
        {
            BaseWindow e = new EUVTATaxManager();
            e.ShowDialog();
            return GetAddress();
        }

        /// <summary>
        /// Returns true as soon as the current shop has a non-blank tax number. Otherwise it asks
        /// whether to edit, and a No returns false.
        /// </summary>
        private bool GetAddress()
        {
            if (!String.IsNullOrWhiteSpace(SettingBLL.CreateInstance().GetTax(Source.CurrentShop.ShopId)))
            {
                return true;
            }
            else
            {
                if (MessageBoxHelper.ConfirmYesNo("欧盟税号为空，是否编辑"))
                {
                    return ConfigAddress();
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
        /// <summary>
        /// Maps Country only when it exactly matches an enum member name; the match and the parse
        /// are both case-sensitive. An unknown or null Country leaves DeliveryDode at its previous
        /// value rather than clearing it.
        /// </summary>
        private void SetDeliveryDode()
        {
            if (Enum.GetNames(typeof(CountryOptions)).Contains(Country))
            {
                DeliveryDode = DisplayHelper.GetDisplayName((CountryOptions)Enum.Parse(typeof(CountryOptions), Country));
            }
        }
        /// <summary>
        /// Requires ContainProduct to be set. The raw value is the sum of Amount × Count over all
        /// lines, so lines (2, 3) and (5, 1) give 11; the raw weight sums Weight without
        /// multiplying by Count. DeclareSetterInfo then turns each raw figure into the assigned
        /// value.
        /// </summary>
        public void ProudctDeclaredData()
        {
            DeclareSetterInfo info=DeclareSetterInfo.GetInstance();
            DeclaredValue = info.GetDeclareValue(ContainProduct.Sum(s => s.Amount * s.Count));
            TotalWeight = info.GetDeclareWeight(ContainProduct.Sum(s => s.Weight));
        }
        #region 属性设置
        #region INotifyPropertyChanged 成员

        /// <summary>
        /// 用户属性改变时
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Custom accessors route subscriptions into the NonSerialized field above.
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// 提示用户指定属性改变时
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the change passes silently.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        /// <summary>
        /// 提供原始数据
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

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

        public string OrderID
        {
            get { return _orderID; }
            set
            {
                if (_orderID != value)
                {
                    _orderID = value;
                    OnPropertyChanged("OrderID");
                }
            }
        }


        public DateTime? SendStartTime
        {
            get { return _sendStarttime; }
            set
            {
                if (_sendStarttime != value)
                {
                    _sendStarttime = value;
                    OnPropertyChanged("SendStartTime");
                }
            }
        }

        public ExpressType ExpressType
        {
            get { return _expressType; }
            set
            {
                if (_expressType != value)
                {
                    _expressType = value;
                    OnPropertyChanged("ExpressType");
                }
            }
        }

        public string Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    _company = value;
                    OnPropertyChanged("Company ");
                }
            }
        }

        public string Contact
        {
            get { return _contact; }
            set
            {
                if (_contact != value)
                {
                    _contact = value;
                    OnPropertyChanged("Contact");
                }
            }
        }

        public string Country
        {
            get { return _country; }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                    // Keeps the display text in step with the country. SetDeliveryDode raises its
                    // own DeliveryDode notification after the Country one.
                    SetDeliveryDode();
                }
            }
        }

        public string Tel
        {
            get { return _tel; }
            set
            {
                if (_tel != value)
                {
                    _tel = value;
                    OnPropertyChanged("Tel");
                }
            }
        }

        public string Mobile
        {
            get { return _mobile; }
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged("Mobile");
                }
            }
        }

        public string GstExemptionCode
        {
            get { return _gstExemptionCode; }
            set
            {
                if (_gstExemptionCode != value)
                {
                    _gstExemptionCode = value;
                    OnPropertyChanged("GstExemptionCode");
                }
            }
        }

        public string Taxnumber
        {
            get { return _taxnumber; }
            set
            {
                if (_taxnumber != value)
                {
                    _taxnumber = value;
                    OnPropertyChanged("Taxnumber");
                }
            }
        }

        public string Abn
        {
            get { return _abn; }
            set
            {
                if (_abn != value)
                {
                    _abn = value;
                    OnPropertyChanged("Abn");
                }
            }
        }

        public string Passportid
        {
            get { return _passportid; }
            set
            {
                if (_passportid != value)
                {
                    _passportid = value;
                    OnPropertyChanged("Passportid");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        public string ReceiverPostCode
        {
            get { return _receiverPostCode; }
            set
            {
                if (_receiverPostCode != value)
                {
                    _receiverPostCode = value;
                    OnPropertyChanged("ReceiverPostCode");
                }
            }
        }

        public PayMethod PayMethod
        {
            get { return _payMethod; }
            set
            {
                if (_payMethod != value)
                {
                    _payMethod = value;
                    OnPropertyChanged("PayMethod");
                }
            }
        }

        public string Province
        {
            get { return _province; }
            set
            {
                if (_province != value)
                {
                    _province = value;
                    OnPropertyChanged("Province");
                }
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        public double DeclaredValue
        {
            get { return _declaredValue; }
            set
            {
                if (_declaredValue != value)
                {
                    _declaredValue = value;
                    OnPropertyChanged("DeclaredValue");
                }
            }
        }

        public CurrencyCode DeclaredCurrency
        {
            get { return _declaredCurrency; }
            set
            {
                if (_declaredCurrency != value)
                {
                    _declaredCurrency = value;
                    OnPropertyChanged("DeclaredCurrency");
                }
            }
        }

        public string ShipperCode
        {
            get { return _shipperCode; }
            set
            {
                if (_shipperCode != value)
                {
                    _shipperCode = value;
                    OnPropertyChanged("ShipperCode");
                }
            }
        }

        public string DeliveryDode
        {
            get { return _deliveryCode; }
            set
            {
                if (_deliveryCode != value)
                {
                    _deliveryCode = value;
                    OnPropertyChanged("DeliveryDode");
                }
            }
        }

        public double TotalWeight
        {
            get { return _totalWeight; }
            set
            {
                if (_totalWeight != value)
                {
                    _totalWeight = value;
                    OnPropertyChanged("TotalWeight");
                }
            }
        }

        public string Mailno
        {
            get { return _mailno; }
            set
            {
                if (_mailno != value)
                {
                    _mailno = value;
                    OnPropertyChanged("Mailno");
                }
            }
        }

        public string Remark
        {
            get { return _remark; }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }


        public string ReturnTrackingNo
        {
            get { return _returnTrackingNo; }
            set
            {
                if (_returnTrackingNo != value)
                {
                    _returnTrackingNo = value;
                    OnPropertyChanged("ReturnTrackingNo");
                }
            }
        }

        public string WaybillSize
        {
            get { return _waybillSize; }
            set
            {
                if (_waybillSize != value)
                {
                    _waybillSize = value;
                    OnPropertyChanged("WaybillSize");
                }
            }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from ErrorMessage, so both notifications are
                    // raised together to update bindings on either property.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            // An error message made only of whitespace counts as no error.
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }
        public string IsBat
        {
            get { return _isBat; }
            set
            {
                if (_isBat != value)
                {
                    _isBat = value;
                    OnPropertyChanged("IsBat");
                }
            }
        }

        #region IDataErrorInfo
        /// <summary>
        /// Country is listed here but has no case in the indexer, so it never adds a message. Blank
        /// results are skipped, so an empty string means every check passed.
        /// </summary>
        public string Error
        {
            get
            {
                var props = new[] { this["Remark"], this["Tel"], this["Mobile"], this["Contact"], this["Address"],  this["Province"], this["City"], this["ReceiverPostCode"], this["Country"], this["TotalWeight"], this["DeclaredValue"] };
                return string.Join(Environment.NewLine, props.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Remark, Tel, Mobile, Province and City fail only when too long. Contact, Address and
        /// ReceiverPostCode also fail when blank, and the two numbers fail at zero or below. Any
        /// unknown name returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Remark": //订单备注
                        if (!string.IsNullOrWhiteSpace(Remark))
                            if (Remark.Length > 100)
                                return Resources.RemarkLength;
                        break;
                    case "Tel":
                        if (!string.IsNullOrWhiteSpace(Tel))
                            if (Tel.Length > 20)
                                return Resources.TelLength;
                        break;
                    case "Mobile":
                        if (!string.IsNullOrWhiteSpace(Mobile))
                            if (Mobile.Length > 20)
                                return Resources.MobileLength;
                        break;
                    case "Contact":
                        if (!string.IsNullOrWhiteSpace(Contact))
                        {
                            // The limits are inclusive: a 101-character contact fails, while
                            // exactly 100 characters passes.
                            if (Contact.Length > 100)
                                return Resources.ContactLength;
                        }
                        else
                            return Resources.NotNull;
                        break;
                    case "Address":
                        if (!string.IsNullOrWhiteSpace(Address))
                        {
                            // Address allows 200 characters, twice the 100 allowed for Contact,
                            // Province and City.
                            if (Address.Length > 200)
                                return Resources.AddressLength;
                        }
                        else
                            return Resources.NotNull;
                        break;
                    case "Province":
                        if (!string.IsNullOrWhiteSpace(Province))
                            if (Province.Length > 100)
                                return Resources.ProvinceLength;
                        break;
                    case "City":
                        if (!string.IsNullOrWhiteSpace(City))
                            if (City.Length > 100)
                                return Resources.CityLength;
                        break;
                    case "ReceiverPostCode":
                        if (!string.IsNullOrWhiteSpace(ReceiverPostCode))
                        {
                            // Postcodes allow up to 25 characters, so a 26-character code fails
                            // and a blank one fails as missing.
                            if (ReceiverPostCode.Length > 25)
                                return Resources.PostCodeLength;
                        }
                        else
                            return Resources.NotNull;
                        break;
                    case "TotalWeight":
                        // Weight and value are checked only for being positive. There is no upper
                        // bound.
                        if (TotalWeight <= 0)
                            return Resources.WeightNouNull;
                        break;
                    case "DeclaredValue":
                        if (DeclaredValue <= 0)
                            return Resources.DeclaredValueNotNull;
                        break;
                }
                return string.Empty;
            }
        }
        #endregion
        #endregion
    }
}
