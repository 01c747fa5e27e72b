/*
 * Models an order being edited for Alsator. AlsatorOrder copies receiver, tax and product data
 * from LogisticsOrder2, fills default cargo type, goods category and insurance codes, and raises
 * change notifications through one Set helper. CargoCode pairs a display name with a code and
 * compares by code. Validation goes through IDataErrorInfo, and Error combines the required-field
 * checks with each product's Error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.Alsator.Service;

namespace JSON.GTA.Logistics.Alsator
{
    /// <summary>
    /// 名称与代码(货物类型、物品类型、投保、预付增值税)
    /// </summary>
    public class CargoCode
    {
        public CargoCode(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }

        /// <summary>
        /// Returns Name, so the name is what appears when the object is shown as text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// 同一代码即同一项(订单的默认值与窗口列表中的项相同)
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CargoCode;
            // Names are ignored in the comparison: two CargoCode instances with Value "W" are
            // equal even if their Name texts differ.
            return other != null && other.Value == Value;
        }

        public override int GetHashCode()
        {
            // The hash follows Value, so equal codes hash alike, and a null Value hashes to 0.
            return Value == null ? 0 : Value.GetHashCode();
        }
    }

    /// <summary>
    /// 提交到Alsator的订单(窗口中逐单编辑；提交时写成createOrderRequest)
    /// </summary>
    public class AlsatorOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 预付增值税
        /// </summary>
        public static readonly List<CargoCode> PrePaymentOfVats = new List<CargoCode> { new CargoCode("否", "N"), new CargoCode("是", "Y") };

        /// <summary>
        /// These fields are written only through Set, so every change raises PropertyChanged.
        /// </summary>
        private string _orderID, _trackingNo, _goodsDescription, _consigneeCompanyName, _consigneeName, _consigneeTelephone, _consigneeMobile, _consigneePostcode;
        private string _street, _city, _province, _rtaxNo, _remail, _shipperTaxNo, _errorMessage;
        private CargoCode _cargoCode, _godosCateGory, _insured, _prePaymentOfVat;
        /// <summary>
        /// reset never assigns this field, so a new order has no transport way and fails validation
        /// until one is chosen.
        /// </summary>
        private transportWay _transportWayCode;
        private bool _isSubmitted;
        private ObservableCollection<OrderProduct> _containProduct;

        public AlsatorOrder(LogisticsOrder2 source)
        {
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            reset();
        }

        /// <summary>
        /// Refills fields from the source, replaces the product collection, applies the default
        /// codes and clears the error. TransportWayCode and IsSubmitted keep their current values.
        /// </summary>
        public void reset()
        {
            var receiver = Source.Receiver;
            OrderID = Source.Number;
            TrackingNo = string.Empty;
            ConsigneeName = receiver.Name;
            // The company name is also taken from the receiver name.
            ConsigneeCompanyName = receiver.Name;
            ConsigneeTelephone = receiver.Tel;
            ConsigneeMobile = receiver.Mobile;
            ConsigneePostcode = receiver.Postcode;
            // Blank parts are dropped before joining: "Main St" with a null second line gives
            // "Main St", and two non-blank lines are joined with one space.
            Street = string.Join(" ", new[] { receiver.Street, receiver.Street2 }.Where(s => !string.IsNullOrWhiteSpace(s)));
            City = receiver.City;
            Province = receiver.Province;
            Remail = receiver.Email;
            RtaxNo = Source.DutyCpf;
            ShipperTaxNo = Source.IossNum;
            GoodsDescription = Source.TradeName;
            CargoCode = new CargoCode("包裹", "W");
            GodosCateGory = new CargoCode("礼物", "G");
            Insured = new CargoCode("不投保", "N");
            // The "Y" entry is chosen when an IOSS number is present; otherwise no value is
            // selected.
            PrePaymentOfVat = string.IsNullOrWhiteSpace(Source.IossNum) ? null : PrePaymentOfVats[1];
            ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)));
            ErrorMessage = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // object.Equals uses CargoCode's code comparison. Assigning a CargoCode with the same
            // code but another name therefore neither replaces the field nor raises
            // PropertyChanged.
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 目的国二字码
        /// </summary>
        public string GetDestinationCountryCode()
        {
            // Read from Source rather than from an edited field, so edits on this order do not
            // change it. The result is null when the receiver has no country.
            return Source.Receiver.Country == null ? null : Source.Receiver.Country.Code;
        }

        public LogisticsOrder2 Source { get; private set; }
        public string OrderID { get { return _orderID; } set { Set(ref _orderID, value, "OrderID"); } }
        public string TrackingNo { get { return _trackingNo; } set { Set(ref _trackingNo, value, "TrackingNo"); } }
        public CargoCode CargoCode { get { return _cargoCode; } set { Set(ref _cargoCode, value, "CargoCode"); } }
        public transportWay TransportWayCode { get { return _transportWayCode; } set { Set(ref _transportWayCode, value, "TransportWayCode"); } }
        public CargoCode GodosCateGory { get { return _godosCateGory; } set { Set(ref _godosCateGory, value, "GodosCateGory"); } }
        public string GoodsDescription { get { return _goodsDescription; } set { Set(ref _goodsDescription, value, "GoodsDescription"); } }
        public CargoCode Insured { get { return _insured; } set { Set(ref _insured, value, "Insured"); } }
        public CargoCode PrePaymentOfVat { get { return _prePaymentOfVat; } set { Set(ref _prePaymentOfVat, value, "PrePaymentOfVat"); } }
        public string ConsigneeCompanyName { get { return _consigneeCompanyName; } set { Set(ref _consigneeCompanyName, value, "ConsigneeCompanyName"); } }
        public string ConsigneeName { get { return _consigneeName; } set { Set(ref _consigneeName, value, "ConsigneeName"); } }
        public string ConsigneeTelephone { get { return _consigneeTelephone; } set { Set(ref _consigneeTelephone, value, "ConsigneeTelephone"); } }
        public string ConsigneeMobile { get { return _consigneeMobile; } set { Set(ref _consigneeMobile, value, "ConsigneeMobile"); } }
        public string ConsigneePostcode { get { return _consigneePostcode; } set { Set(ref _consigneePostcode, value, "ConsigneePostcode"); } }
        public string Street { get { return _street; } set { Set(ref _street, value, "Street"); } }
        public string City { get { return _city; } set { Set(ref _city, value, "City"); } }
        public string Province { get { return _province; } set { Set(ref _province, value, "Province"); } }
        /// <summary>
        /// 收件人税号
        /// </summary>
        public string RtaxNo { get { return _rtaxNo; } set { Set(ref _rtaxNo, value, "RtaxNo"); } }
        /// <summary>
        /// 收件人邮箱
        /// </summary>
        public string Remail { get { return _remail; } set { Set(ref _remail, value, "Remail"); } }
        public string ShipperTaxNo { get { return _shipperTaxNo; } set { Set(ref _shipperTaxNo, value, "ShipperTaxNo"); } }
        public ObservableCollection<OrderProduct> ContainProduct { get { return _containProduct; } set { Set(ref _containProduct, value, "ContainProduct"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }
        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        /// <summary>
        /// 收件人、地址、运输方式、货物与物品类型必填，申报物品各项合格
        /// </summary>
        public string Error
        {
            get
            {
                // The five field checks come first, followed by each product's Error, and blank
                // entries are dropped afterwards. ContainProduct must not be null here.
                var errors = new[] { "ConsigneeName", "Street", "TransportWayCode", "CargoCode", "GodosCateGory" }.Select(c => this[c])
                    .Concat(ContainProduct.Select(p => p.Error));
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ConsigneeName": if (string.IsNullOrWhiteSpace(ConsigneeName)) return "收件人不能为空"; break;
                    case "Street": if (string.IsNullOrWhiteSpace(Street)) return "地址不能为空"; break;
                    case "TransportWayCode": if (TransportWayCode == null) return "运输方式不能为空"; break;
                    case "CargoCode": if (CargoCode == null) return "货物类型不能为空"; break;
                    case "GodosCateGory": if (GodosCateGory == null) return "物品类型不能为空"; break;
                }
                // Valid fields and unknown column names both return an empty string rather than
                // null; Error filters both out.
                return string.Empty;
            }
        }
    }
}
