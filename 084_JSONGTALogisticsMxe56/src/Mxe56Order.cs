/*
 * Editable view models for submitting orders to Mxe56. Mxe56Order copies receiver and declaration
 * data from a LogisticsOrder2 in reset. It raises PropertyChanged only when a value really
 * changes, so a window can bind to it and edit it in place, and it reports per-property messages
 * through IDataErrorInfo. Calling reset again discards the edits and reloads from the source
 * order. Mxe56Channel is a selectable channel that displays its name, and OrderProduct items go in
 * the order's OrderProduct list, which starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.Mxe56.Properties;

namespace JSON.GTA.Logistics.Mxe56
{
    /// <summary>
    /// Mxe56的渠道(产品)
    /// </summary>
    public class Mxe56Channel
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            // Returning Name lets a list or combo box show the channel name without a display
            // template.
            return Name;
        }
    }

    /// <summary>
    /// 逐项申报的产品；为空时按订单一级的申报信息提交
    /// </summary>
    public class OrderProduct
    {
        public string InvoiceTitle { get; set; }
        public string Sku { get; set; }
        public int InvoicePcs { get; set; }
        public double? InvoiceAmount { get; set; }
        public double? InvoiceWeight { get; set; }
    }

    /// <summary>
    /// 提交到Mxe56的订单：收件人与按订单汇总的申报信息(窗口中逐单编辑)
    /// </summary>
    public class Mxe56Order : INotifyPropertyChanged, IDataErrorInfo
    {
        public Mxe56Order(LogisticsOrder2 source)
        {
            // A null source is rejected here because reset, called at the end of the constructor,
            // reads Source.Receiver right away.
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            // Created once. The private setter means callers fill or clear this list rather than
            // replace it.
            OrderProduct = new List<OrderProduct>();
            reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // The Equals check skips the notification when the value is unchanged, so reset raises
            // events only for fields that actually differ.
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public LogisticsOrder2 Source { get; private set; }

        public List<OrderProduct> OrderProduct { get; private set; }

        private string _buyerName, _buyerAddress, _buyerCity, _buyerState, _buyerPostCode, _buyerPhone, _buyerTelePhone, _customerInvoiceCode;
        private string _invoiceTitle, _skus, _errorMessage;
        private Country2 _buyerCountry;
        private Mxe56Channel _channel;
        private double? _invoiceAmount, _invoiceWeight, _weight;
        private int _invoicePcs;
        private bool _isSubmitted;

        public string BuyerName { get { return _buyerName; } set { Set(ref _buyerName, value, "BuyerName"); } }
        public string BuyerAddress { get { return _buyerAddress; } set { Set(ref _buyerAddress, value, "BuyerAddress"); } }
        public string BuyerCity { get { return _buyerCity; } set { Set(ref _buyerCity, value, "BuyerCity"); } }
        public string BuyerState { get { return _buyerState; } set { Set(ref _buyerState, value, "BuyerState"); } }
        public string BuyerPostCode { get { return _buyerPostCode; } set { Set(ref _buyerPostCode, value, "BuyerPostCode"); } }
        public string BuyerPhone { get { return _buyerPhone; } set { Set(ref _buyerPhone, value, "BuyerPhone"); } }
        public string BuyerTelePhone { get { return _buyerTelePhone; } set { Set(ref _buyerTelePhone, value, "BuyerTelePhone"); } }
        public Country2 BuyerCountry { get { return _buyerCountry; } set { Set(ref _buyerCountry, value, "BuyerCountry"); } }

        /// <summary>
        /// 客户单号(订单号)
        /// </summary>
        public string CustomerInvoiceCode { get { return _customerInvoiceCode; } set { Set(ref _customerInvoiceCode, value, "CustomerInvoiceCode"); } }

        public Mxe56Channel Channel { get { return _channel; } set { Set(ref _channel, value, "Channel"); } }

        /// <summary>
        /// 英文报关名
        /// </summary>
        public string InvoiceTitle { get { return _invoiceTitle; } set { Set(ref _invoiceTitle, value, "InvoiceTitle"); } }

        /// <summary>
        /// 中文报关名
        /// </summary>
        public string Skus { get { return _skus; } set { Set(ref _skus, value, "Skus"); } }

        /// <summary>
        /// 申报总价值(USD)
        /// </summary>
        public double? InvoiceAmount { get { return _invoiceAmount; } set { Set(ref _invoiceAmount, value, "InvoiceAmount"); } }

        /// <summary>
        /// 申报件数
        /// </summary>
        public int InvoicePcs { get { return _invoicePcs; } set { Set(ref _invoicePcs, value, "InvoicePcs"); } }

        /// <summary>
        /// 申报重量(Kg)
        /// </summary>
        public double? InvoiceWeight { get { return _invoiceWeight; } set { Set(ref _invoiceWeight, value, "InvoiceWeight"); } }

        /// <summary>
        /// 包裹重量(Kg)
        /// </summary>
        public double? Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }

        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }

        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        public void reset()
        {
            var receiver = Source.Receiver;
            BuyerName = receiver.Name;
            BuyerAddress = receiver.Street;
            BuyerCity = receiver.City;
            BuyerState = receiver.Province;
            BuyerPostCode = receiver.Postcode;
            BuyerPhone = receiver.Mobile;
            BuyerTelePhone = receiver.Tel;
            // The country is matched by code against Country2Collection.Current, so the bound
            // selection is an item of that shared collection. An unknown code leaves BuyerCountry
            // null, and the country error appears.
            BuyerCountry = receiver.Country == null ? null : Country2Collection.Current.FirstOrDefault(c => c.Code == receiver.Country.Code);
            CustomerInvoiceCode = Source.Number;
            InvoiceTitle = Source.TradeName;
            Skus = Source.TradeNameCN;
            InvoicePcs = Source.Quantity;
            InvoiceAmount = Source.DeclareValue;
            InvoiceWeight = Source.DeclareWeight;
            // Package weight starts equal to the declared weight. After that the two can be edited
            // separately.
            Weight = Source.DeclareWeight;
            // Cleared so that a reloaded order shows no error left over from an earlier
            // submission.
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Per-property validation for IDataErrorInfo, where null means valid. Channel is not set
        /// by reset, so a new order reports the channel error until a channel is chosen. Unlisted
        /// properties such as city, phone, postcode and Weight are never flagged.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "BuyerName": return string.IsNullOrWhiteSpace(BuyerName) ? "收件人" + Resources.NotNull : null;
                    case "BuyerAddress": return string.IsNullOrWhiteSpace(BuyerAddress) ? "收件人地址" + Resources.NotNull : null;
                    case "BuyerCountry": return BuyerCountry == null ? "国家" + Resources.NotNull : null;
                    case "Channel": return Channel == null ? "渠道" + Resources.NotNull : null;
                    case "InvoiceTitle": return string.IsNullOrWhiteSpace(InvoiceTitle) ? "英文报关名" + Resources.NotNull : null;
                    // Null or any value of 0 or less fails. For example, 0.01 passes while 0 and
                    // -1 fail; the weight check below follows the same rule.
                    case "InvoiceAmount": return InvoiceAmount == null || InvoiceAmount <= 0 ? "申报价值" + Resources.GreaterThanZero : null;
                    case "InvoiceWeight": return InvoiceWeight == null || InvoiceWeight <= 0 ? "申报重量" + Resources.GreaterThanZero : null;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // Runs the indexer for a fixed list of names and joins the non-empty messages with
                // new lines, so an empty string means the order is valid. A check added to the
                // indexer also needs its name added here to count in Error.
                var names = new[] { "BuyerName", "BuyerAddress", "BuyerCountry", "Channel", "InvoiceTitle", "InvoiceAmount", "InvoiceWeight" };
                return string.Join(Environment.NewLine, names.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
    }
}
