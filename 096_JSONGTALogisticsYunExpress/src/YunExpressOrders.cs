/*
 * Wraps one source order as an editable YunExpress submission and maps order countries onto
 * YunExpress countries. Both classes raise PropertyChanged and report validation through
 * IDataErrorInfo, so a bound window can show errors per field. The constructor copies receiver,
 * number, tax and product data from the source order through reset. It fills the option fields
 * from the first entry of each static option list. Error then gathers the required-field checks
 * and every product's Error into one newline-separated message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// 一个国家映射：订单的国家(Source，中文名)对应云途的国家(Target)
    /// </summary>
    public class YunExpressCountryMapping : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing field for Target; it is null until a country is chosen, and the indexer reports
        /// that case as an error.
        /// </summary>
        private Country _target;

        public YunExpressCountryMapping(string source)
        {
            Source = source;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Source { get; private set; }

        public Country Target
        {
            get { return _target; }
            set
            {
                // Compares by reference, so assigning a different instance that holds the same
                // country still raises PropertyChanged.
                if (!ReferenceEquals(_target, value))
                {
                    _target = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Target"));
                }
            }
        }

        /// <summary>
        /// Routes through the indexer, so the whole-object error and the Target column error are
        /// always the same text.
        /// </summary>
        public string Error
        {
            get { return this["Target"]; }
        }

        public string this[string columnName]
        {
            // Only the Target column is validated; any other column name returns an empty string,
            // which means valid.
            get { return columnName == "Target" && Target == null ? "请选择对应的国家" : string.Empty; }
        }
    }

    /// <summary>
    /// 提交到云途的订单(窗口中逐单编辑；提交时写成CreateOrder的JSON)
    /// </summary>
    public class YunExpressOrders : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 申报类型
        /// </summary>
        public static readonly List<Types> ApplicationTypes = new List<Types> { new Types(1, "礼品"), new Types(2, "文件"), new Types(3, "商品货样"), new Types(4, "其它") };

        /// <summary>
        /// 是否退回
        /// </summary>
        public static readonly List<Types> IsReturns = new List<Types> { new Types(0, "否"), new Types(1, "是") };

        /// <summary>
        /// 保险类型
        /// </summary>
        public static readonly List<Types> InsuranceTypes = new List<Types> { new Types(0, "不参保"), new Types(1, "按件"), new Types(2, "按比例") };

        /// <summary>
        /// 关税预付
        /// </summary>
        public static readonly List<Types> TariffPrepays = new List<Types> { new Types(0, "否"), new Types(1, "是") };

        /// <summary>
        /// 附加服务
        /// </summary>
        public static readonly List<Types> OrderExtras = new List<Types> { new Types("V1", "云途预缴"), new Types("G0", "不预缴") };

        /// <summary>
        /// Backing fields for the notifying properties below. The Types fields hold entries picked
        /// from the static option lists.
        /// </summary>
        private Country _countryCode;
        private Types _sensitiveTypeId, _isReturn, _insuranceType, _applicationType, _tariffPrepay, _orderExtra;
        private Channels _shippingMethodCode;
        private string _shippingAddress, _shippingCompan, _trackingNumber, _shippingZip, _shippingState, _shippingPhone, _shippingLastName, _shippingCity;
        private string _orderNumber, _transactionNumber, _taxNumber, _iossCode, _errorMessage;
        private decimal _insureAmount;
        private bool _isSubmitted;
        private ObservableCollection<OrderProduct> _containProduct;

        /// <summary>
        /// The order is rejected when source is null, and this check runs before reset because
        /// reset reads Source.Receiver right away.
        /// </summary>
        public YunExpressOrders(LogisticsOrder2 source, ShopType shopType)
        {
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            ShopType = shopType;
            reset();
        }

        /// <summary>
        /// Rebuilds the editable fields from Source and discards manual edits. It leaves
        /// CountryCode, SensitiveTypeId, ShippingMethodCode, ShippingCompan, OrderExtra and
        /// IsSubmitted unchanged, so after construction these are still null or false and Error
        /// reports the missing country and shipping method.
        /// </summary>
        public void reset()
        {
            var receiver = Source.Receiver;
            ShippingLastName = receiver.Name;
            // When Street2 is present it is joined to Street with CRLF. For example Street "1 Main
            // St" and Street2 "Apt 2" give "1 Main St\r\nApt 2"; a blank Street2 gives just "1
            // Main St".
            ShippingAddress = string.IsNullOrWhiteSpace(receiver.Street2) ? receiver.Street : receiver.Street + "\r\n" + receiver.Street2;
            ShippingAddress1 = receiver.Street2;
            ShippingAddress2 = string.Empty;
            ShippingCity = receiver.City;
            ShippingState = receiver.Province;
            ShippingZip = receiver.Postcode;
            // The mobile number is preferred; Tel is used only when Mobile is null, empty or
            // whitespace.
            ShippingPhone = string.IsNullOrWhiteSpace(receiver.Mobile) ? receiver.Tel : receiver.Mobile;
            OrderNumber = Source.Number;
            // Both the order number and the transaction number start as the source order's number.
            TransactionNumber = Source.Number;
            IossCode = Source.IossNum;
            TaxNumber = Source.DutyCpf;
            TrackingNumber = string.Empty;
            // Each option defaults to the first entry of its static list. These are shared
            // instances, so a later selection from the same list compares against the same
            // objects.
            ApplicationType = ApplicationTypes[0];
            IsReturn = IsReturns[0];
            InsuranceType = InsuranceTypes[0];
            TariffPrepay = TariffPrepays[0];
            InsureAmount = 0;
            // A new collection replaces the old one on every reset, so bindings receive a
            // ContainProduct change and stop seeing edits made to the old product rows.
            ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)));
            ErrorMessage = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the field and raises PropertyChanged only when object.Equals reports a change.
        /// The check handles nulls, and assigning an equal value raises no event.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public LogisticsOrder2 Source { get; private set; }
        public ShopType ShopType { get; private set; }
        public Country CountryCode { get { return _countryCode; } set { Set(ref _countryCode, value, "CountryCode"); } }
        public Types SensitiveTypeId { get { return _sensitiveTypeId; } set { Set(ref _sensitiveTypeId, value, "SensitiveTypeId"); } }
        public Channels ShippingMethodCode { get { return _shippingMethodCode; } set { Set(ref _shippingMethodCode, value, "ShippingMethodCode"); } }
        public string ShippingAddress { get { return _shippingAddress; } set { Set(ref _shippingAddress, value, "ShippingAddress"); } }
        /// <summary>
        /// 地址的第二、三行(按单提交时分别发送)
        /// </summary>
        public string ShippingAddress1 { get; set; }
        public string ShippingAddress2 { get; set; }
        public string ShippingCompan { get { return _shippingCompan; } set { Set(ref _shippingCompan, value, "ShippingCompan"); } }
        public string TrackingNumber { get { return _trackingNumber; } set { Set(ref _trackingNumber, value, "TrackingNumber"); } }
        public string ShippingZip { get { return _shippingZip; } set { Set(ref _shippingZip, value, "ShippingZip"); } }
        public string ShippingState { get { return _shippingState; } set { Set(ref _shippingState, value, "ShippingState"); } }
        public string ShippingPhone { get { return _shippingPhone; } set { Set(ref _shippingPhone, value, "ShippingPhone"); } }
        public string ShippingLastName { get { return _shippingLastName; } set { Set(ref _shippingLastName, value, "ShippingLastName"); } }
        public string ShippingCity { get { return _shippingCity; } set { Set(ref _shippingCity, value, "ShippingCity"); } }
        public string OrderNumber { get { return _orderNumber; } set { Set(ref _orderNumber, value, "OrderNumber"); } }
        public string TransactionNumber { get { return _transactionNumber; } set { Set(ref _transactionNumber, value, "TransactionNumber"); } }
        public string TaxNumber { get { return _taxNumber; } set { Set(ref _taxNumber, value, "TaxNumber"); } }
        public string IossCode { get { return _iossCode; } set { Set(ref _iossCode, value, "IossCode"); } }
        public Types ApplicationType { get { return _applicationType; } set { Set(ref _applicationType, value, "ApplicationType"); } }
        public Types IsReturn { get { return _isReturn; } set { Set(ref _isReturn, value, "IsReturn"); } }
        public Types InsuranceType { get { return _insuranceType; } set { Set(ref _insuranceType, value, "InsuranceType"); } }
        public Types TariffPrepay { get { return _tariffPrepay; } set { Set(ref _tariffPrepay, value, "TariffPrepay"); } }
        public Types OrderExtra { get { return _orderExtra; } set { Set(ref _orderExtra, value, "OrderExtra"); } }
        public decimal InsureAmount { get { return _insureAmount; } set { Set(ref _insureAmount, value, "InsureAmount"); } }
        public ObservableCollection<OrderProduct> ContainProduct { get { return _containProduct; } set { Set(ref _containProduct, value, "ContainProduct"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }
        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        /// <summary>
        /// 收件人、地址、国家、运输方式必填，申报物品各项合格
        /// </summary>
        public string Error
        {
            get
            {
                // The four required fields are checked through the indexer, and each product's
                // Error is appended after them. This needs ContainProduct to be non-null, which
                // reset ensures.
                var errors = new[] { "ShippingLastName", "ShippingAddress", "CountryCode", "ShippingMethodCode" }.Select(c => this[c])
                    .Concat(ContainProduct.Select(p => p.Error));
                // Blank messages are dropped and the rest are joined with newlines. For example,
                // an empty recipient and no country give two lines, while a fully valid order
                // gives an empty string.
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only these four columns have rules; every other property name falls through to
                // an empty string.
                switch (columnName)
                {
                    case "ShippingLastName": if (string.IsNullOrWhiteSpace(ShippingLastName)) return "收件人不能为空"; break;
                    case "ShippingAddress": if (string.IsNullOrWhiteSpace(ShippingAddress)) return "收件地址不能为空"; break;
                    case "CountryCode": if (CountryCode == null) return "国家不能为空"; break;
                    case "ShippingMethodCode": if (ShippingMethodCode == null) return "运输方式不能为空"; break;
                }
                return string.Empty;
            }
        }
    }
}
