/*
 * An editable copy of one LogisticsProduct2 that validates itself, for one package line. The
 * constructor copies the trade names, SKU, quantity, declared value and weight, with defaults for
 * missing numbers. Most setters raise PropertyChanged only when the value actually changes. The
 * IDataErrorInfo indexer checks the English title and the declared value, and Error reports the
 * first failure.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.ChuKou1
{
    /// <summary>
    /// 包裹内的一个商品(ExpressProduct)
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            CustomsTitleEn = product.TradeNameEn;
            CustomsTitleCn = product.TradeNameCn;
            Sku = product.SkuCode;
            // Quantities below 1 are raised to 1, so 0 or -2 become 1, while 3 stays 3.
            Quantity = product.Quantity < 1 ? 1 : product.Quantity;
            // A null declared value becomes 0. That then fails the DeclareValue check until the
            // user enters a positive amount. A null weight also becomes 0 but is never validated.
            DeclareValue = product.DeclareValue ?? 0;
            Weight = product.DeclareWeight ?? 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _customsTitleEn;
        public string CustomsTitleEn
        {
            get { return _customsTitleEn; }
            // The inequality guard keeps unchanged assignments from raising PropertyChanged.
            set { if (_customsTitleEn != value) { _customsTitleEn = value; OnPropertyChanged("CustomsTitleEn"); } }
        }

        private string _customsTitleCn;
        public string CustomsTitleCn
        {
            get { return _customsTitleCn; }
            set { if (_customsTitleCn != value) { _customsTitleCn = value; OnPropertyChanged("CustomsTitleCn"); } }
        }

        /// <summary>
        /// A plain auto-property, so changes to Sku raise no notification.
        /// </summary>
        public string Sku { get; set; }

        private int _quantity;
        public int Quantity
        {
            get { return _quantity; }
            set { if (_quantity != value) { _quantity = value; OnPropertyChanged("Quantity"); } }
        }

        private double _declareValue;
        /// <summary>
        /// 申报单价(USD)
        /// </summary>
        public double DeclareValue
        {
            get { return _declareValue; }
            set { if (_declareValue != value) { _declareValue = value; OnPropertyChanged("DeclareValue"); } }
        }

        private double _weight;
        /// <summary>
        /// 单件重量(KG)
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set { if (_weight != value) { _weight = value; OnPropertyChanged("Weight"); } }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CustomsTitleEn":
                        // A title made only of whitespace counts as empty.
                        return string.IsNullOrWhiteSpace(CustomsTitleEn) ? Properties.Resources.NotNull : null;
                    case "DeclareValue":
                        // Zero and negative values are rejected. Columns not listed here, such as
                        // Quantity, Weight and CustomsTitleCn, always pass.
                        return DeclareValue <= 0 ? Properties.Resources.GreaterThanZero : null;
                }
                return null;
            }
        }

        public string Error
        {
            // The title error wins over the value error. For example, a blank title with value 0
            // reports only the NotNull message, and the result is null when both pass.
            get { return this["CustomsTitleEn"] ?? this["DeclareValue"]; }
        }
    }
}
