/*
 * Editable copy of a source order for the create-order window. Reset fills every field from the
 * source, and property changes raise PropertyChanged through Set, but only when a value actually
 * changes. EPackType pairs a display name with the value that is sent, and the static arrays
 * supply the choices for package type and prepaid VAT. Error gathers the order-level checks and
 * each product's own check into one newline-separated text, where empty means the order is ready
 * to submit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Flytexpress.Entity
{
    /// <summary>
    /// 名称与提交给飞特的值（包装类型、是否预缴VAT）
    /// </summary>
    public class EPackType
    {
        /// <summary>
        /// Name is what lists show, through ToString, and Value is the text placed in the request.
        /// </summary>
        public EPackType(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// 创建订单窗口中可编辑的一个飞特订单
    /// </summary>
    public class FlyOrder : INotifyPropertyChanged
    {
        /// <summary>
        /// 包装类型
        /// </summary>
        public static readonly EPackType[] EpackTypes = { new EPackType("包裹", "1"), new EPackType("文件", "2") };

        /// <summary>
        /// 是否使用vat增值税付款方式
        /// </summary>
        public static readonly EPackType[] PrepaidVats = { new EPackType("是", "true"), new EPackType("否", "false") };

        /// <summary>
        /// Kept so that every Reset can write the shop type's name into SalesPlat.
        /// </summary>
        private readonly ShopType _shopType;

        /// <summary>
        /// A null source is rejected here. Reset then fills every editable field.
        /// </summary>
        public FlyOrder(LogisticsOrder2 source, ShopType type)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            Source = source;
            _shopType = type;
            Reset();
        }

        public LogisticsOrder2 Source { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value is assigned and PropertyChanged is raised only when the default equality
        /// comparer sees a change. Strings compare by content, and EPackType compares by reference,
        /// so choosing the same array entry again does not notify.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 从原订单重新填写，所选物流方式清空
        /// </summary>
        public void Reset()
        {
            var receiver = Source.Receiver;
            // 国家为飞特国家列表中的中文名
            var country = receiver.Country == null ? null : Common.Current.CountryList[receiver.Country.Code];
            // Every field is assigned again through its property, so bound controls refresh.
            CustomerOrderNo = Source.Number;
            ReceiverName = receiver.Name;
            Address1 = receiver.Street1;
            Address2 = receiver.Street2;
            City = receiver.City;
            State = receiver.Province;
            // The carrier's Chinese name from the country list is preferred. With no country
            // object, the raw SourceCountry text is used. With a country that has no list entry,
            // the country's own NameCN is used.
            Country = country != null ? country.NameCN : receiver.Country == null ? receiver.SourceCountry : receiver.Country.NameCN;
            Zip = receiver.Postcode;
            // Tel is used when it is filled in; when it is blank, Mobile is used instead.
            Phone = string.IsNullOrWhiteSpace(receiver.Tel) ? receiver.Mobile : receiver.Tel;
            Email = receiver.Email;
            // The order-level DutyCpf takes precedence over the receiver's Duty.
            TaxNumber = string.IsNullOrWhiteSpace(Source.DutyCpf) ? receiver.Duty : Source.DutyCpf;
            IossNumber = Source.IossNum;
            VatNumber = string.Empty;
            Remark = Source.Remark;
            SalesPlat = _shopType.ToString();
            TrackNum = string.Empty;
            // PostType is cleared so Error asks for a shipping method again. The package type
            // defaults to the first choice and prepaid VAT to the second.
            PostType = null;
            EpackType = EpackTypes[0];
            PrepaidVat = PrepaidVats[1];
            ErrorMessage = string.Empty;
            // Each source product is wrapped for editing. Null Products gives an empty list, which
            // Error then reports.
            ProductList = new ObservableCollection<FlyOrderProduct>((Source.Products ?? Enumerable.Empty<LogisticsProduct2>()).Select(p => new FlyOrderProduct(p)));
        }

        private string _customerOrderNo, _receiverName, _address1, _address2, _city, _state, _country, _zip, _phone, _email,
            _taxNumber, _iossNumber, _vatNumber, _remark, _salesPlat, _trackNum, _errorMessage;
        private FlyPostType _postType;
        private EPackType _epackType, _prepaidVat;
        private bool _isSubmitted;
        private ObservableCollection<FlyOrderProduct> _productList;

        public string CustomerOrderNo { get { return _customerOrderNo; } set { Set(ref _customerOrderNo, value, "CustomerOrderNo"); } }
        public string ReceiverName { get { return _receiverName; } set { Set(ref _receiverName, value, "ReceiverName"); } }
        public string Address1 { get { return _address1; } set { Set(ref _address1, value, "Address1"); } }
        public string Address2 { get { return _address2; } set { Set(ref _address2, value, "Address2"); } }
        public string City { get { return _city; } set { Set(ref _city, value, "City"); } }
        public string State { get { return _state; } set { Set(ref _state, value, "State"); } }
        public string Country { get { return _country; } set { Set(ref _country, value, "Country"); } }
        public string Zip { get { return _zip; } set { Set(ref _zip, value, "Zip"); } }
        public string Phone { get { return _phone; } set { Set(ref _phone, value, "Phone"); } }
        public string Email { get { return _email; } set { Set(ref _email, value, "Email"); } }
        public string TaxNumber { get { return _taxNumber; } set { Set(ref _taxNumber, value, "TaxNumber"); } }
        public string IossNumber { get { return _iossNumber; } set { Set(ref _iossNumber, value, "IossNumber"); } }
        public string VatNumber { get { return _vatNumber; } set { Set(ref _vatNumber, value, "VatNumber"); } }
        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }
        public string SalesPlat { get { return _salesPlat; } set { Set(ref _salesPlat, value, "SalesPlat"); } }
        public string TrackNum { get { return _trackNum; } set { Set(ref _trackNum, value, "TrackNum"); } }
        public FlyPostType PostType { get { return _postType; } set { Set(ref _postType, value, "PostType"); } }
        public EPackType EpackType { get { return _epackType; } set { Set(ref _epackType, value, "EpackType"); } }
        public EPackType PrepaidVat { get { return _prepaidVat; } set { Set(ref _prepaidVat, value, "PrepaidVat"); } }
        /// <summary>
        /// The setter is private, so only Reset replaces the collection. A new collection always
        /// differs by reference and therefore always notifies.
        /// </summary>
        public ObservableCollection<FlyOrderProduct> ProductList { get { return _productList; } private set { Set(ref _productList, value, "ProductList"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }
        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        /// <summary>
        /// 提交前的检查：空为通过，否则逐行列出问题
        /// </summary>
        public string Error
        {
            get
            {
                // Order-level messages come first. For example, no shipping method and no products
                // give two lines joined by Environment.NewLine.
                var errors = new List<string>();
                if (PostType == null)
                    errors.Add("请选择物流方式");
                if (string.IsNullOrWhiteSpace(ReceiverName))
                    errors.Add("收件人不能为空");
                if (string.IsNullOrWhiteSpace(Address1))
                    errors.Add("收件人地址不能为空");
                if (string.IsNullOrWhiteSpace(Country))
                    errors.Add("国家不能为空");
                if (ProductList.Count == 0)
                    errors.Add("订单中没有物品");
                // Each product's non-blank Error is added after the order-level checks.
                errors.AddRange(ProductList.Select(p => p.Error).Where(e => !string.IsNullOrWhiteSpace(e)));
                return string.Join(Environment.NewLine, errors);
            }
        }
    }
}
