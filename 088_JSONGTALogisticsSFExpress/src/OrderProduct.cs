/*
 * Bindable declaration line for an SF order, filled from a LogisticsProduct2, with defaults where
 * the source has gaps. Every editable property goes through Set, which raises PropertyChanged only
 * on a real change. Validation follows IDataErrorInfo: the indexer checks the English name,
 * Chinese name, count and amount, and Error gathers the messages of those four that fail, one per
 * line.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// 订单的一项申报物品(Cargo)
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _name, _nameCn, _sourceArea, _remark, _productUrl, _hsCode;
        private int _count;
        private double _weight, _amount;
        private CurrencyCode _currency;
        private UnitCode _unit;

        public OrderProduct(LogisticsProduct2 product, SFOrder order)
        {
            Order = order;
            Name = product.TradeNameEn;
            NameCn = product.TradeNameCn;
            Count = product.Quantity;
            // A missing declared weight becomes 0.1, and a missing declared value falls back to
            // the product's unit price.
            Weight = product.DeclareWeight ?? 0.1;
            Amount = product.DeclareValue ?? product.UnitPrice;
            // Currency USD, unit 件 and origin CN are fixed starting values, not taken from the
            // product.
            Currency = CurrencyCode.USD;
            Unit = UnitCode.件;
            SourceArea = "CN";
            // Joins the non-blank parts with " / ": SKU "A12" and properties "Red" give "A12 /
            // Red"; with one part there is no separator, and with neither part the result is
            // empty.
            Remark = string.Join(" / ", new[] { product.SkuCode, product.SkuProperties }.Where(s => !string.IsNullOrWhiteSpace(s)));
            ProductUrl = product.ProductUrl;
            HsCode = product.HsCode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Equals compares boxed values, so setting Count to the number it already holds raises no
        /// event.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 所属的订单
        /// </summary>
        public SFOrder Order { get; private set; }
        public string Name { get { return _name; } set { Set(ref _name, value, "Name"); } }
        public string NameCn { get { return _nameCn; } set { Set(ref _nameCn, value, "NameCn"); } }
        public int Count { get { return _count; } set { Set(ref _count, value, "Count"); } }
        public double Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }
        public double Amount { get { return _amount; } set { Set(ref _amount, value, "Amount"); } }
        public CurrencyCode Currency { get { return _currency; } set { Set(ref _currency, value, "Currency"); } }
        public UnitCode Unit { get { return _unit; } set { Set(ref _unit, value, "Unit"); } }
        public string SourceArea { get { return _sourceArea; } set { Set(ref _sourceArea, value, "SourceArea"); } }
        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }
        public string ProductUrl { get { return _productUrl; } set { Set(ref _productUrl, value, "ProductUrl"); } }
        public string HsCode { get { return _hsCode; } set { Set(ref _hsCode, value, "HsCode"); } }

        public string Error
        {
            // Only these four fields are checked; when all are valid the joined result is an empty
            // string.
            get { return string.Join(Environment.NewLine, new[] { this["Name"], this["NameCn"], this["Count"], this["Amount"] }.Where(e => !string.IsNullOrWhiteSpace(e))); }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name": if (string.IsNullOrWhiteSpace(Name)) return "英文品名不能为空"; break;
                    case "NameCn": if (string.IsNullOrWhiteSpace(NameCn)) return "中文品名不能为空"; break;
                    // A count of 0 or less fails, and Amount must be strictly positive, so 0 fails
                    // as well.
                    case "Count": if (Count < 1) return "数量必须大于0"; break;
                    case "Amount": if (Amount <= 0) return "申报价值必须大于0"; break;
                }
                // Valid fields and columns not in the switch return an empty string, which WPF
                // treats as no error.
                return string.Empty;
            }
        }
    }
}
