/*
 * A customs line of an order, built from a source product, that bindings can edit. Each setter
 * raises PropertyChanged only when the value actually changes. The indexer validates Name, Amount
 * and Count for per-field messages, and Error returns the first failure in that order, so a form
 * can block submission on one string.
 */
namespace JSON.GTA.Logistics.Fooing
{
    using JSON.GTA.Logistics.Fooing.Properties;
    using System.ComponentModel;

    /// <summary>
    /// 订单内的报关商品
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        public OrderProduct(LogisticsProduct2 source)
        {
            this.Name = source.TradeNameEn;
            this.CnName = source.TradeNameCn;
            // Quantities below 1 become 1, so a source quantity of 0 gives Count 1 and a new line
            // passes the Count check.
            this.Count = source.Quantity < 1 ? 1 : source.Quantity;
            // A missing declared value or weight becomes 0. An Amount of 0 then fails validation
            // until the user enters a price above zero.
            this.Amount = source.DeclareValue ?? 0d;
            this.Weight = source.DeclareWeight ?? 0d;
            this.Sku = source.SkuCode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string name;
        /// <summary>
        /// 英文报关名
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { if (this.name != value) { this.name = value; this.OnPropertyChanged("Name"); } }
        }

        string cnName;
        /// <summary>
        /// 中文报关名
        /// </summary>
        public string CnName
        {
            get { return this.cnName; }
            set { if (this.cnName != value) { this.cnName = value; this.OnPropertyChanged("CnName"); } }
        }

        int count;
        /// <summary>
        /// 件数
        /// </summary>
        public int Count
        {
            get { return this.count; }
            set { if (this.count != value) { this.count = value; this.OnPropertyChanged("Count"); } }
        }

        double amount;
        /// <summary>
        /// 申报单价（USD）
        /// </summary>
        public double Amount
        {
            get { return this.amount; }
            set { if (this.amount != value) { this.amount = value; this.OnPropertyChanged("Amount"); } }
        }

        double weight;
        /// <summary>
        /// 申报重量（KG）
        /// </summary>
        public double Weight
        {
            get { return this.weight; }
            set { if (this.weight != value) { this.weight = value; this.OnPropertyChanged("Weight"); } }
        }

        /// <summary>
        /// Sku is copied from the source and, unlike the other properties, raises no change
        /// notification.
        /// </summary>
        public string Sku { get; set; }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name":
                        if (string.IsNullOrWhiteSpace(this.name)) return Resources.NotNull;
                        break;
                    case "Amount":
                        if (this.amount <= 0) return Resources.GreaterThanZero;
                        break;
                    case "Count":
                        if (this.count <= 0) return Resources.GreaterThanZero;
                        break;
                }
                // An empty string, not null, means valid. Columns other than the three checked
                // always pass, including CnName and Weight.
                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                // The columns are checked in this fixed order, so if Name is empty and Amount is
                // 0, the Name message is returned.
                foreach (var name in new[] { "Name", "Amount", "Count" })
                {
                    var error = this[name];
                    if (!string.IsNullOrEmpty(error)) return error;
                }
                return string.Empty;
            }
        }
    }
}
