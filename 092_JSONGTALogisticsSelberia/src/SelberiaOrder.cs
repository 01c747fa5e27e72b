/*
 * Editable models for an order and its declared products, copied from LogisticsOrder2.
 * Helper.Submit reads them, checks Error on the order and on each OrderProduct, and writes
 * ErrorMessage, IsSubmitted and Source.NewLogistics back. Validation goes through IDataErrorInfo,
 * so bound controls can show a message per field while Error gathers the messages for submission
 * checks.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.Selberia.Properties;

namespace JSON.GTA.Logistics.Selberia
{
    /// <summary>
    /// 报关产品
    /// </summary>
    public class OrderProduct : IDataErrorInfo
    {
        /// <summary>
        /// A missing declared value becomes 0, which fails the DeclarePrice check until it is
        /// edited. A missing weight defaults to 0.1 per piece. CxGCodeA is not set here and stays
        /// null unless assigned later.
        /// </summary>
        public OrderProduct(LogisticsProduct2 source)
        {
            DeclareNameCn = source.TradeNameCn;
            DeclareNameEn = source.TradeNameEn;
            DeclareQuantity = source.Quantity;
            DeclarePrice = source.DeclareValue ?? 0;
            DeclareWeight = source.DeclareWeight ?? 0.1;
            CxGCodeB = source.SkuCode;
            ProductUrl = source.ProductUrl;
        }

        public string DeclareNameCn { get; set; }
        public string DeclareNameEn { get; set; }
        public int DeclareQuantity { get; set; }
        /// <summary>申报单价(USD)</summary>
        public double DeclarePrice { get; set; }
        /// <summary>单件重量(Kg)</summary>
        public double DeclareWeight { get; set; }
        public string CxGCodeA { get; set; }
        /// <summary>配货信息(SKU)</summary>
        public string CxGCodeB { get; set; }
        public string ProductUrl { get; set; }

        /// <summary>
        /// Only these three columns are checked; every other name returns null. A quantity or price
        /// of zero or below is rejected.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DeclareNameEn": return string.IsNullOrWhiteSpace(DeclareNameEn) ? Resources.NotNull : null;
                    case "DeclareQuantity": return DeclareQuantity <= 0 ? Resources.NotNull : null;
                    case "DeclarePrice": return DeclarePrice <= 0 ? Resources.NotNull : null;
                }
                return null;
            }
        }

        public string Error
        {
            // Returns only the first failing message, in the fixed order name, quantity, price,
            // and null when all pass.
            get { return new[] { "DeclareNameEn", "DeclareQuantity", "DeclarePrice" }.Select(n => this[n]).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e)); }
        }
    }

    /// <summary>
    /// 提交到物流商的订单
    /// </summary>
    public class SelberiaOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        public SelberiaOrder(LogisticsOrder2 source)
        {
            Source = source;
            // Reset fills every field, so a new order starts from the source data.
            Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _emsKind, _errorMessage;
        private bool _isSubmitted;

        public LogisticsOrder2 Source { get; private set; }
        public string NUM { get; set; }
        public string TrackingNumber { get; set; }
        public string Receiver { get; set; }
        public string RuinitName { get; set; }
        public Country2 Rcountry { get; set; }
        public string RProvince { get; set; }
        public string RCity { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string RPostCode { get; set; }
        public string RPhone { get; set; }
        public string RSMS { get; set; }
        public string REmail { get; set; }
        public string CRIDCard { get; set; }
        public string CSIDCard { get; set; }
        public string Memo { get; set; }
        public ObservableCollection<OrderProduct> ContainProducts { get; private set; }

        /// <summary>快递类别(渠道)</summary>
        public string EMSKIND { get { return _emsKind; } set { _emsKind = value; OnPropertyChanged("EMSKIND"); } }
        /// <summary>
        /// Only EMSKIND, IsSubmitted and ErrorMessage raise PropertyChanged. The plain
        /// auto-properties do not, so bindings on them do not refresh when code changes them.
        /// </summary>
        public bool IsSubmitted { get { return _isSubmitted; } set { _isSubmitted = value; OnPropertyChanged("IsSubmitted"); } }
        /// <summary>
        /// HasErrorMessage is derived from ErrorMessage, so its change is raised here as well.
        /// </summary>
        public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; OnPropertyChanged("ErrorMessage"); OnPropertyChanged("HasErrorMessage"); } }
        public bool HasErrorMessage { get { return !string.IsNullOrWhiteSpace(ErrorMessage); } }

        /// <summary>
        /// Overwrites edits with source values, rebuilds the product list and clears ErrorMessage.
        /// EMSKIND and IsSubmitted keep their current values.
        /// </summary>
        public void Reset()
        {
            var receiver = Source.Receiver;
            NUM = Source.Number;
            // The previous logistics' tracking number, if any; when present, Submit skips DoGetNo.
            TrackingNumber = Source.OldLogistics == null ? null : Source.OldLogistics.TrackingNumber;
            Receiver = receiver.Name;
            Rcountry = receiver.Country;
            RProvince = receiver.Province;
            RCity = receiver.City;
            Street1 = receiver.Street1;
            Street2 = receiver.Street2;
            RPostCode = receiver.Postcode;
            RPhone = receiver.Tel;
            RSMS = receiver.Mobile;
            REmail = receiver.Email;
            CRIDCard = Source.DutyCpf;
            CSIDCard = Source.IossNum;
            Memo = Source.Remark;
            // A new collection is created each time, and ContainProducts has no notifying setter,
            // so the change is raised by hand.
            ContainProducts = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)));
            OnPropertyChanged("ContainProducts");
            ErrorMessage = string.Empty;
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // The receiver name may be at most 63 characters; 64 returns Overlength.
                    case "Receiver": return string.IsNullOrWhiteSpace(Receiver) ? Resources.NotNull : Receiver.Length > 63 ? Resources.Overlength : null;
                    case "Rcountry": return Rcountry == null ? Resources.NotNull : null;
                    case "Street1": return string.IsNullOrWhiteSpace(Street1) ? Resources.NotNull : null;
                    // Reset always assigns a non-null collection from Select, and the setter is
                    // private, so Count can be read directly.
                    case "ContainProducts": return ContainProducts.Count == 0 ? Resources.ProductContainsAtLeastOneCustoms : null;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // Unlike OrderProduct.Error, this joins every failing message with newlines, and
                // gives an empty string when all pass. Product errors are not included; Submit
                // checks them separately.
                return string.Join(Environment.NewLine, new[] { "Receiver", "Rcountry", "Street1", "ContainProducts" }.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
    }
}
