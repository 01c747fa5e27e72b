/*
 * Editable copy of one declared product. The constructor copies the product's declaration fields,
 * and the main fields raise PropertyChanged through Set so bound editors refresh.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// 申报的产品
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            InvoiceTitle = product.TradeNameEn;
            Sku_Code = product.SkuCode;
            Sku = product.TradeNameCn;
            InvoicePcs = product.Quantity;
            InvoiceAmount = product.DeclareValue;
            InvoiceWeight = product.DeclareWeight;
            HsCode = product.HsCode;
            ProductUrl = product.ProductUrl;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses object.Equals, so an equal value, including null over null, raises no event.
        /// Nullable doubles compare by value, so setting 1.5 over 1.5 stays silent.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _invoiceTitle, _sku, _hsCode;
        private int _invoicePcs;
        private double? _invoiceAmount, _invoiceWeight;

        /// <summary>英文申报名</summary>
        public string InvoiceTitle { get { return _invoiceTitle; } set { Set(ref _invoiceTitle, value, "InvoiceTitle"); } }
        /// <summary>中文申报名</summary>
        public string Sku { get { return _sku; } set { Set(ref _sku, value, "Sku"); } }
        /// <summary>
        /// Declared quantity, copied from the product's Quantity.
        /// </summary>
        public int InvoicePcs { get { return _invoicePcs; } set { Set(ref _invoicePcs, value, "InvoicePcs"); } }
        /// <summary>申报单价</summary>
        public double? InvoiceAmount { get { return _invoiceAmount; } set { Set(ref _invoiceAmount, value, "InvoiceAmount"); } }
        /// <summary>单件重量(Kg)</summary>
        public double? InvoiceWeight { get { return _invoiceWeight; } set { Set(ref _invoiceWeight, value, "InvoiceWeight"); } }
        public string HsCode { get { return _hsCode; } set { Set(ref _hsCode, value, "HsCode"); } }
        /// <summary>
        /// ProductUrl, Sku_Code and TransactionID are plain properties that raise no notification.
        /// TransactionID is not set by the constructor and stays null until assigned.
        /// </summary>
        public string ProductUrl { get; set; }
        /// <summary>商品的SKU编码</summary>
        public string Sku_Code { get; set; }
        /// <summary>eBay交易号</summary>
        public string TransactionID { get; set; }
    }
}
