/*
 * Editable shipping order for the CNE service, built from a source logistics order and validated
 * for data binding. The constructor calls Reset, which copies the receiver address, tracking
 * number, shop type, product lines and an IOSS code from the source. Calling Reset again
 * overwrites edited fields with those values. Some setters normalise their input, and every setter
 * raises a change event only when the value differs. Error combines the indexer's messages for the
 * number, address, phone and products; product errors come from each CneOrderProduct. IsSubmitted
 * and ErrorMessage track the submit state, and HasErrorMessage is derived from the message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;

namespace JSON.GTA.Logistics.Cnexps
{
    /// <summary>
    /// CNE 物流创建订单模型
    /// </summary>
    public class CneOrder : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        [field: NonSerializedAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        public CneOrder(LogisticsOrder2 source, ShopType shopType)
        {
            // The null check must come before Reset, which reads Source on every line.
            if (source == null)
                throw new ArgumentNullException("source");
            this.Source = source;
            this.Reset();
        }

        public void Reset()
        {
            // Assignments go through the setters, so bound views are notified and the normalising
            // rules apply. Country is trimmed; CountryCN and TrackingNumber are trimmed and
            // uppercased.
            this.ContactName = Source.Receiver.Name;
            this.Street1 = Source.Receiver.Street1;
            this.Street2 = Source.Receiver.Street2;
            this.City = Source.Receiver.City;
            this.Province = Source.Receiver.Province;
            // Receiver.Country must be set, since both of its names are read here.
            this.Country = Source.Receiver.Country.NameEN;
            this.CountryCN = Source.Receiver.Country.NameCN;
            this.Tel = Source.Receiver.Tel;
            this.Mobile = Source.Receiver.Mobile;
            this.Email = Source.Receiver.Email;
            this.Postcode = Source.Receiver.Postcode;
            // A fixed reserve text is written on each reset, replacing any edit.
            this.cReserve = "全球交易助手";
            this.TrackingNumber = Source.OldLogistics.TrackingNumber;
            // Cleared on each reset, so the indexer reports the shipping type as missing until one
            // is chosen again.
            this.ShippingType = null;
            // Without a shop on the order, the application's current shop supplies the shop type.
            // The same fallback picks the shop id for the tax lookup below.
            if (Source.CurrentShop == null)
            {
                this.ShopType = GTA.AppContext.CurrentShop.ShopType;
            }
            else
            {
                this.ShopType = Source.CurrentShop.ShopType;
            }

            // With no products on the source, ContainProducts keeps its previous value, which is
            // null for a newly built order.
            if (Source.Products != null && Source.Products.Count > 0)
            {
                this.ContainProducts = new ObservableCollection<CneOrderProduct>(
                    Source.Products.Select(p => new CneOrderProduct(p)).ToArray());
            }

            // The shop's tax setting is looked up before the switch, though only types B and C use
            // it.
            string tax = SettingBLL.CreateInstance().GetTax(Source.CurrentShop == null ? GTA.AppContext.CurrentShop.ShopId : Source.CurrentShop.ShopId);
            // Chooses the IOSS code by the source's taxed type: A uses the order's own IossNum, B
            // and C use the shop's tax setting, and F3 clears it. Any other type leaves the
            // current value, which is null for a new order.
            switch (Source.AlreadyTaxedType)
            {
                case GTA.Entity.EUOrderType.A:
                    this.IossCode = Source.IossNum;
                    break;
                case GTA.Entity.EUOrderType.B:
                    this.IossCode = tax;
                    break;
                case GTA.Entity.EUOrderType.C:
                    this.IossCode = tax;
                    break;
                case JSON.GTA.Entity.EUOrderType.F3:
                    this.IossCode = "";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 订单对应的原始实体对象
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        /// <summary>
        /// 货件号
        /// </summary>
        [Display(Name = "Number", ResourceType = typeof(Keywords))]
        public string Number
        {
            // Taken straight from the source order, so it cannot be edited and raises no change
            // event.
            get { return Source.Number; }
        }

        string _cReserve;
        public string cReserve
        {
            get { return _cReserve; }
            set
            {
                if (_cReserve != value)
                {
                    _cReserve = value;
                    OnPropertyChanged("cReserve");
                }
            }
        }

        ShopType _shopType;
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
        
        string _contactName;
        /// <summary>
        /// 联系人
        /// </summary>
        [Display(Name = "ContactName", ResourceType = typeof(Keywords))]
        public string ContactName
        {
            get { return _contactName; }
            set
            {
                if (_contactName != value)
                {
                    _contactName = value;
                    OnPropertyChanged("ContactName");
                }
            }
        }

        string _street1;
        /// <summary>
        /// 街道一
        /// </summary>
        [Display(Name = "Street", ResourceType = typeof(Keywords))]
        public string Street1
        {
            get { return _street1; }
            set
            {
                if (_street1 != value)
                {
                    _street1 = value;
                    OnPropertyChanged("Street1");
                }
            }
        }

        string _street2;
        /// <summary>
        /// 街道二
        /// </summary>
        public string Street2
        {
            get { return _street2; }
            set
            {
                if (_street2 != value)
                {
                    _street2 = value;
                    OnPropertyChanged("Street2");
                }
            }
        }

        string _city;
        /// <summary>
        /// 城市
        /// </summary>
        [Display(Name = "City", ResourceType = typeof(Keywords))]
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

        string _province;
        /// <summary>
        /// 省份
        /// </summary>
        [Display(Name = "Province", ResourceType = typeof(Keywords))]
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

        string _country;
        /// <summary>
        /// 国家英文名称
        /// </summary>
        [Display(Name = "Country", ResourceType = typeof(Keywords))]
        public string Country
        {
            get { return _country; }
            set
            {
                if (_country != value)
                {
                    // Blank values are stored as given and others are trimmed, so " US " is stored
                    // as "US". The check above compares the raw value, so assigning " US " again
                    // still passes it and raises another change event.
                    if (string.IsNullOrWhiteSpace(value))
                        _country = value;
                    else
                        _country = value.Trim();
                    OnPropertyChanged("Country");
                }
            }
        }

        string _countryCN;
        /// <summary>
        /// 国家中文名称
        /// </summary>
        [Display(Name = "CountryCN", ResourceType = typeof(Keywords))]
        public string CountryCN
        {
            get { return _countryCN; }
            set
            {
                if (_countryCN != value)
                {
                    // Non-blank values are trimmed and uppercased, so " cn " becomes "CN"; blank
                    // values are kept as given.
                    if (string.IsNullOrWhiteSpace(value))
                        _countryCN = value;
                    else
                        _countryCN = value.Trim().ToUpper();
                    OnPropertyChanged("CountryCN");
                }
            }
        }

        string _tel;
        /// <summary>电话
        /// 
        /// </summary>
        [Display(Name = "Phone", ResourceType = typeof(Keywords))]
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

        string _mobile;
        /// <summary>
        /// 手机
        /// </summary>
        [Display(Name = "Mobile", ResourceType = typeof(Keywords))]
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

        string _postcode;
        /// <summary>
        /// 邮编
        /// </summary>
        [Display(Name = "Postcode", ResourceType = typeof(Keywords))]
        public string Postcode
        {
            get { return _postcode; }
            set
            {
                if (_postcode != value)
                {
                    _postcode = value;
                    OnPropertyChanged("Postcode");
                }
            }
        }

        string _cRTaxCode;
        /// <summary>
        /// 增值税税号
        /// </summary>
        [Display(Name = "CRTaxCode", ResourceType = typeof(Keywords))]
        public string CRTaxCode
        {
            get { return _cRTaxCode; }
            set
            {
                if (_cRTaxCode != value)
                {
                    _cRTaxCode = value;
                    OnPropertyChanged("CRTaxCode");
                }
            }
        }

        string _cSTaxCode;
        /// <summary>
        /// 消费税税号
        /// </summary>
        [Display(Name = "CSTaxCode", ResourceType = typeof(Keywords))]
        public string CSTaxCode
        {
            get { return _cSTaxCode; }
            set
            {
                if (_cSTaxCode != value)
                {
                    _cSTaxCode = value;
                    OnPropertyChanged("CSTaxCode");
                }
            }
        }

        string _vatCode;
        /// <summary>
        /// VAT Code
        /// </summary>
        [Display(Name = "VatCode", ResourceType = typeof(Keywords))]
        public string VatCode
        {
            get { return _vatCode; }
            set
            {
                if (_vatCode != value)
                {
                    _vatCode = value;
                    OnPropertyChanged("VatCode");
                }
            }
        }

        string _iossCode;
        /// <summary>
        /// Ioss Code
        /// </summary>
        [Display(Name = "IossCode", ResourceType = typeof(Keywords))]
        public string IossCode
        {
            get { return _iossCode; }
            set
            {
                if (_iossCode != value)
                {
                    _iossCode = value;
                    OnPropertyChanged("IossCode");
                }
            }
        }

        string _email;
        /// <summary>
        /// Email
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(Keywords))]
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        string _trackingNumber;
        /// <summary>
        /// 跟踪号
        /// </summary>
        [Display(Name = "TrackingNumber", ResourceType = typeof(Keywords))]
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (_trackingNumber != value)
                {
                    // Normalised like CountryCN, so " ab12 " is stored as "AB12".
                    if (string.IsNullOrWhiteSpace(value))
                        _trackingNumber = value;
                    else
                        _trackingNumber = value.Trim().ToUpper();
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        string _shippingType;
        /// <summary>
        /// 物流类型
        /// </summary>
        [Display(Name = "ShippingType", ResourceType = typeof(Keywords))]
        public string ShippingType
        {
            get { return _shippingType; }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }

        ObservableCollection<CneOrderProduct> _containProducts;
        /// <summary>
        /// 商品明细
        /// </summary>
        public ObservableCollection<CneOrderProduct> ContainProducts
        {
            get { return _containProducts; }
            set
            {
                if (_containProducts != value)
                {
                    // Replacing the whole collection raises this event; adding or removing items
                    // is reported by the collection itself, not through this setter.
                    _containProducts = value;
                    OnPropertyChanged("ContainProducts");
                }
            }
        }

        bool _isSubmitted;
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                    // Marking an order as submitted clears any earlier error message, which also
                    // sets HasErrorMessage to false. Setting false leaves the message as it is.
                    if (value)
                        this.ErrorMessage = string.Empty;
                }
            }
        }

        bool _hasErrorMessage;
        public bool HasErrorMessage
        {
            get { return _hasErrorMessage; }
            // Private so the flag stays in step with ErrorMessage, whose setter is the only place
            // it is assigned.
            private set
            {
                if (_hasErrorMessage != value)
                {
                    _hasErrorMessage = value;
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    // HasErrorMessage is updated before the ErrorMessage event, so handlers of
                    // that event see the matching flag. Whitespace-only text counts as no message.
                    HasErrorMessage = !string.IsNullOrWhiteSpace(value);
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        public string Error
        {
            get
            {
                // Tel's rule also covers Mobile, so Mobile is not listed. ShippingType is checked
                // only when a binding asks the indexer for it, not here.
                List<string> list = new List<string>(new string[] {
                    this["Number"],
                    this["ContactName"],
                    this["Street1"],
                    this["Street2"],
                    this["City"],
                    this["Province"],
                    this["Country"],
                    this["Tel"],
                    this["ContainProducts"]
                });
                // Empty entries are dropped. With a missing city and no phone the result is the
                // two messages joined by "、"; with no errors it is null rather than an empty
                // string.
                list.RemoveAll(e => string.IsNullOrEmpty(e));
                if (list.Count > 0)
                    return string.Join("、", list);
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Number":
                        // Number comes from the source order, so this fails only when the source
                        // has no number.
                        if (string.IsNullOrEmpty(this.Number))
                            return string.Format(Formats.NotNull, Keywords.Number);
                        break;
                    case "ShippingType":
                        if (string.IsNullOrEmpty(this.ShippingType))
                            return string.Format(Formats.NotNull, Keywords.ShippingType);
                        break;
                    case "ContactName":
                        if (string.IsNullOrEmpty(this.ContactName))
                            return string.Format(Formats.NotNull, Keywords.ContactName);
                        break;
                    case "Street1":
                    case "Street2":
                        // Either street line is enough; both fields report the street message only
                        // when both are empty.
                        if (string.IsNullOrEmpty(this.Street1) && string.IsNullOrEmpty(this.Street2))
                            return string.Format(Formats.NotNull, Keywords.Street);
                        break;
                    case "City":
                        if (string.IsNullOrEmpty(this.City))
                            return string.Format(Formats.NotNull, Keywords.City);
                        break;
                    case "Province":
                        if (string.IsNullOrEmpty(this.Province))
                            return string.Format(Formats.NotNull, Keywords.Province);
                        break;
                    case "Country":
                        if (string.IsNullOrEmpty(this.Country))
                            return string.Format(Formats.NotNull, Keywords.Country);
                        break;
                    case "Tel":
                    case "Mobile":
                        // Either phone number is enough. Tel counts as missing only when null or
                        // empty, while Mobile also counts as missing when it holds only
                        // whitespace.
                        if (string.IsNullOrEmpty(this.Tel) && string.IsNullOrWhiteSpace(this.Mobile))
                            return Lang.MustCompleteATelOrMobile;
                        break;
                    case "ContainProducts":
                        // Only the first failing product's error is returned, so later products
                        // are reported once that one is corrected. A null or empty product list
                        // passes.
                        if (this.ContainProducts != null)
                        {
                            foreach (var product in this.ContainProducts)
                            {
                                var error = product.Error;
                                if (!string.IsNullOrWhiteSpace(error))
                                    return error;
                            }
                        }
                        break;
                }
                // Unknown names and passing fields give an empty string, which IDataErrorInfo
                // treats as no error.
                return string.Empty;
            }
        }
    }
}
