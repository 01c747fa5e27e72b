/*
 * Editable customs line item built from one order product. It raises change notifications so bound
 * editors update, and it reports validation errors through IDataErrorInfo, where only a blank name
 * counts as an error.
 */
namespace JSON.GTA.Logistics.Sunyou
{
    using JSON.GTA.Logistics.Sunyou.Properties;
    using System;
    using System.ComponentModel;
    using System.Linq;

    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private string sku;

        private string _name;

        private int _count;

        private double _weight;

        private double _amount;

        private string _sourceArea;

        /// <summary>
        /// Copies name, quantity and product id from the source; SKU falls back to the English
        /// trade name when the SKU code is blank. Weight, Amount and SourceArea keep their
        /// defaults.
        /// </summary>
        public OrderProduct(LogisticsProduct2 product)
        {
            this.Name = product.TradeNameEn;
            this.Count = product.Quantity;
            if (!string.IsNullOrWhiteSpace(product.SkuCode)) this.SKU = product.SkuCode; else this.SKU = product.TradeNameEn;
            this.ProId = product.ProductId;
        }

        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ProId { get; set; }

        public string SKU
        {
            get { return sku; }
            set
            {
                if (sku != value)
                {
                    sku = value;
                    OnPropertyChanged("SKU");
                }
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so assigning
        /// the same value is silent.
        /// </summary>
        public string Name { get { return _name; } set { if (_name != value) { _name = value; OnPropertyChanged("Name"); } } }

        public int Count { get { return _count; } set { if (_count != value) { _count = value; OnPropertyChanged("Count"); } } }

        public double Weight { get { return _weight; } set { if (_weight != value) { _weight = value; OnPropertyChanged("Weight"); } } }

        public double Amount { get { return _amount; } set { if (_amount != value) { _amount = value; OnPropertyChanged("Amount"); } } }

        public string SourceArea { get { return _sourceArea; } set { if (_sourceArea != value) { _sourceArea = value; OnPropertyChanged("SourceArea"); } } }

        public string Error
        {
            get
            {
                // Gathers the indexer messages for each validated column, drops blank ones and
                // joins the rest with newlines. With only Name checked, the result is either empty
                // or the single not-null message.
                return string.Join(Environment.NewLine, (new[] { this["Name"] }).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Per-column validation read by WPF binding. Any column other than Name, or a non-blank
        /// Name, returns the empty string, which means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name": if (string.IsNullOrWhiteSpace(Name)) return Resources.NotNull; break;
                }
                return string.Empty;
            }
        }
    }
}
