/*
 * Wraps one LogisticsProduct2 as an editable row, copying its customs names, SKU, quantity,
 * declared value, weight and HS code, and raising PropertyChanged for the two customs names and
 * the declared value when they change.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// One product line of a parcel (an OrderDetail of the order service).
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            CustomsTitleEn = product.TradeNameEn;
            CustomsTitleCn = product.TradeNameCn;
            Sku = product.SkuCode;
            // Quantities below 1 become 1, so 0 and -3 are both kept as 1; a missing declared
            // value or weight becomes 0.
            Quantity = product.Quantity < 1 ? 1 : product.Quantity;
            DeclareValue = product.DeclareValue ?? 0;
            Weight = product.DeclareWeight ?? 0;
            CustomcCode = product.HsCode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        string customsTitleEn;
        public string CustomsTitleEn
        {
            get { return customsTitleEn; }
            // The equality check skips the event when the same value is set again.
            set { if (customsTitleEn != value) { customsTitleEn = value; OnPropertyChanged("CustomsTitleEn"); } }
        }

        string customsTitleCn;
        public string CustomsTitleCn
        {
            get { return customsTitleCn; }
            set { if (customsTitleCn != value) { customsTitleCn = value; OnPropertyChanged("CustomsTitleCn"); } }
        }

        /// <summary>
        /// Sku, Quantity, Weight and CustomcCode raise no PropertyChanged, so a bound view does not
        /// see code changes to them.
        /// </summary>
        public string Sku { get; set; }

        public int Quantity { get; set; }

        double declareValue;
        public double DeclareValue
        {
            get { return declareValue; }
            set { if (declareValue != value) { declareValue = value; OnPropertyChanged("DeclareValue"); } }
        }

        public double Weight { get; set; }

        /// <summary>
        /// HS code
        /// </summary>
        public string CustomcCode { get; set; }
    }
}
