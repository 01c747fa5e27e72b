/*
 * Customs declaration data for one product, copied from a LogisticsProduct2 and then edited in the
 * order window. Setters raise PropertyChanged only when the value changes. IDataErrorInfo checks
 * the Chinese name, quantity and price, and Error reports the first rule that fails.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// 订单内一个商品的报关信息(GoodsList)
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            // product must not be null. Both names are copied without checks, and only the Chinese
            // one is validated later.
            DeclareNameCn = product.TradeNameCn;
            DeclareNameEn = product.TradeNameEn;
            // Any quantity below 1 starts as 1: 0 and -3 both become 1.
            DeclareQuantity = product.Quantity < 1 ? 1 : product.Quantity;
            // A missing declared value becomes 0, which the price rule flags until the user enters
            // a positive price.
            DeclarePrice = product.DeclareValue ?? 0;
            // A missing weight also becomes 0, but weight has no validation rule, so 0 is
            // accepted.
            DeclareWeight = product.DeclareWeight ?? 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _declareNameCn;
        public string DeclareNameCn
        {
            get { return _declareNameCn; }
            set { if (_declareNameCn != value) { _declareNameCn = value; OnPropertyChanged("DeclareNameCn"); } }
        }

        private string _declareNameEn;
        public string DeclareNameEn
        {
            get { return _declareNameEn; }
            set { if (_declareNameEn != value) { _declareNameEn = value; OnPropertyChanged("DeclareNameEn"); } }
        }

        private int _declareQuantity;
        public int DeclareQuantity
        {
            get { return _declareQuantity; }
            set { if (_declareQuantity != value) { _declareQuantity = value; OnPropertyChanged("DeclareQuantity"); } }
        }

        private double _declarePrice;
        /// <summary>
        /// 申报价值(USD)
        /// </summary>
        public double DeclarePrice
        {
            get { return _declarePrice; }
            set { if (_declarePrice != value) { _declarePrice = value; OnPropertyChanged("DeclarePrice"); } }
        }

        private double _declareWeight;
        /// <summary>
        /// 申报重量(KG)
        /// </summary>
        public double DeclareWeight
        {
            get { return _declareWeight; }
            set { if (_declareWeight != value) { _declareWeight = value; OnPropertyChanged("DeclareWeight"); } }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DeclareNameCn":
                        return string.IsNullOrWhiteSpace(DeclareNameCn) ? Properties.Resources.NotNull : null;
                    case "DeclareQuantity":
                        // Zero and negative quantities fail. Because the setter takes any int, the
                        // user can still type one.
                        return DeclareQuantity <= 0 ? Properties.Resources.GreaterThanZero : null;
                    case "DeclarePrice":
                        // The same rule as quantity: 0.0, the default for a missing value, fails.
                        return DeclarePrice <= 0 ? Properties.Resources.GreaterThanZero : null;
                }
                return null;
            }
        }

        public string Error
        {
            // The rules are checked in order (name, quantity, price), and only the first failing
            // message is returned. null means all three pass.
            get { return this["DeclareNameCn"] ?? this["DeclareQuantity"] ?? this["DeclarePrice"]; }
        }
    }
}
