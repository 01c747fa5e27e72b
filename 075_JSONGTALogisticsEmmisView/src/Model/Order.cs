/*
 * Editable order row for the EMMIS create-order dialog. The constructor fills it from the source
 * order through Reset, which the dialog can call again to discard edits. Every property setter
 * goes through Set, which raises PropertyChanged only when the value changes. IDataErrorInfo
 * checks the required text fields and the positive amounts one property at a time. Error combines
 * all messages into one string.
 */
namespace JSON.GTA.Logistics.Emmis.Model {

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// 创建订单窗口中可编辑的一个订单：收件人、渠道和整单的报关信息(EMMIS 以单个报关品申报)
    /// </summary>
    public class Order : INotifyPropertyChanged, IDataErrorInfo {

        public Order(LogisticsOrder2 source) {
            // A null source is rejected here because Reset dereferences it straight away.
            if (source == null)
                throw new ArgumentNullException("source");
            Source = source;
            // No handler can be attached yet, so the initial values raise no events that anyone
            // receives.
            Reset();
        }

        public LogisticsOrder2 Source { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if a subscriber is removed in between.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Set<T>(ref T field, T value, string propertyName) {
            // Uses default equality, so assigning equal text does nothing, and doubles are
            // compared exactly.
            if (!EqualityComparer<T>.Default.Equals(field, value)) {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// 用原订单的数据覆盖所有编辑
        /// </summary>
        public void Reset() {
            Number = Source.Number;
            // Requires Source.Receiver to be non-null; neither the constructor nor Reset checks
            // it.
            Name = Source.Receiver.Name;
            Street = Source.Receiver.Street;
            City = Source.Receiver.City;
            Province = Source.Receiver.Province;
            // Only the country code is kept. A missing country leaves Country null, which then
            // fails validation.
            Country = Source.Receiver.Country == null ? null : Source.Receiver.Country.Code;
            Postcode = Source.Receiver.Postcode;
            // Mobile is used when it is not blank; otherwise Tel is used.
            Phone = string.IsNullOrWhiteSpace(Source.Receiver.Mobile) ? Source.Receiver.Tel : Source.Receiver.Mobile;
            Email = Source.Receiver.Email;
            Remark = Source.Remark;
            // Any hand-typed tracking number is cleared, which leaves assignment to the carrier.
            TrackingNumber = null;
            // A null product list is treated as empty, which gives an empty SkuCodes.
            var products = Source.Products ?? new System.Collections.ObjectModel.ReadOnlyCollection<LogisticsProduct2>(new LogisticsProduct2[0]);
            DeclareNameCn = Source.TradeNameCN;
            DeclareNameEn = Source.TradeName;
            // Quantity is at least 1, so the division below cannot divide by zero, e.g. a quantity
            // of 0 becomes 1.
            DeclareQuantity = Math.Max(1, Source.Quantity);
            // The unit price is the total declared value divided by the quantity and rounded to
            // two places, e.g. 10 over 3 gives 3.33.
            DeclarePrice = Math.Round(Source.DeclareValue / DeclareQuantity, 2);
            DeclareWeight = Source.DeclareWeight;
            // SKUs are joined with commas, e.g. A and B give "A,B".
            SkuCodes = string.Join(",", products.Select(p => p.SkuCode));
        }

        private string _number, _name, _street, _city, _province, _country, _postcode, _phone, _email, _remark, _trackingNumber, _shippingWay;
        private string _declareNameCn, _declareNameEn, _skuCodes, _errorMessage;
        private int _declareQuantity;
        private double _declarePrice, _declareWeight;
        private bool _isSubmitted;

        public string Number { get { return _number; } set { Set(ref _number, value, "Number"); } }
        public string Name { get { return _name; } set { Set(ref _name, value, "Name"); } }
        public string Street { get { return _street; } set { Set(ref _street, value, "Street"); } }
        public string City { get { return _city; } set { Set(ref _city, value, "City"); } }
        public string Province { get { return _province; } set { Set(ref _province, value, "Province"); } }

        /// <summary>
        /// 国家代码
        /// </summary>
        public string Country { get { return _country; } set { Set(ref _country, value, "Country"); } }
        public string Postcode { get { return _postcode; } set { Set(ref _postcode, value, "Postcode"); } }
        public string Phone { get { return _phone; } set { Set(ref _phone, value, "Phone"); } }
        public string Email { get { return _email; } set { Set(ref _email, value, "Email"); } }
        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }

        /// <summary>
        /// 自填的运单号，空时由物流公司分配
        /// </summary>
        public string TrackingNumber { get { return _trackingNumber; } set { Set(ref _trackingNumber, value, "TrackingNumber"); } }

        /// <summary>
        /// 物流渠道
        /// </summary>
        public string ShippingWay { get { return _shippingWay; } set { Set(ref _shippingWay, value, "ShippingWay"); } }
        public string DeclareNameCn { get { return _declareNameCn; } set { Set(ref _declareNameCn, value, "DeclareNameCn"); } }
        public string DeclareNameEn { get { return _declareNameEn; } set { Set(ref _declareNameEn, value, "DeclareNameEn"); } }
        public int DeclareQuantity { get { return _declareQuantity; } set { Set(ref _declareQuantity, value, "DeclareQuantity"); } }

        /// <summary>
        /// 报关单价(USD)
        /// </summary>
        public double DeclarePrice { get { return _declarePrice; } set { Set(ref _declarePrice, value, "DeclarePrice"); } }

        /// <summary>
        /// 报关重量(KG)
        /// </summary>
        public double DeclareWeight { get { return _declareWeight; } set { Set(ref _declareWeight, value, "DeclareWeight"); } }
        public string SkuCodes { get { return _skuCodes; } set { Set(ref _skuCodes, value, "SkuCodes"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }

        public string ErrorMessage {
            get { return _errorMessage; }
            set {
                // HasErrorMessage is raised on every assignment, even when the value is unchanged,
                // because it is computed from ErrorMessage.
                Set(ref _errorMessage, value, "ErrorMessage");
                OnPropertyChanged("HasErrorMessage");
            }
        }

        public bool HasErrorMessage {
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        public string this[string columnName] {
            get {
                // Only these columns are validated. Any other column name, or a valid value, gives
                // null.
                switch (columnName) {
                    case "ShippingWay":
                        return string.IsNullOrWhiteSpace(ShippingWay) ? string.Format(Formats.NotNull, Keywords.ShippingType) : null;
                    case "Name":
                        return string.IsNullOrWhiteSpace(Name) ? string.Format(Formats.NotNull, Keywords.ContactName) : null;
                    case "Street":
                        return string.IsNullOrWhiteSpace(Street) ? string.Format(Formats.NotNull, Keywords.Street) : null;
                    case "City":
                        return string.IsNullOrWhiteSpace(City) ? string.Format(Formats.NotNull, Keywords.City) : null;
                    case "Country":
                        return string.IsNullOrWhiteSpace(Country) ? string.Format(Formats.NotNull, Keywords.Country) : null;
                    case "DeclareNameEn":
                        return string.IsNullOrWhiteSpace(DeclareNameEn) ? string.Format(Formats.NotNull, Keywords.DeclareNameEn) : null;
                    case "DeclarePrice":
                        // Reset guarantees a quantity of at least 1, but a declared value of zero
                        // gives a price of 0 and therefore this error.
                        return DeclarePrice <= 0 ? string.Format(Formats.GreaterThanZero, Keywords.DeclarePrice) : null;
                    case "DeclareQuantity":
                        return DeclareQuantity <= 0 ? string.Format(Formats.GreaterThanZero, Keywords.DeclareQuantity) : null;
                }
                return null;
            }
        }

        public string Error {
            get {
                // Checks the same columns as the indexer and joins the non-empty messages with
                // newlines. An empty string means no errors.
                return string.Join(Environment.NewLine, new[] { "ShippingWay", "Name", "Street", "City", "Country", "DeclareNameEn", "DeclarePrice", "DeclareQuantity" }
                    .Select(n => this[n]).Where(e => !string.IsNullOrEmpty(e)));
            }
        }
    }
}
