/*
 * Holds one declared item of an order as editable fields copied from a logistics product. The
 * fields raise PropertyChanged only on real changes, and IDataErrorInfo reports when the English
 * or Chinese name is blank. Error combines both name checks, and the caller can read it for each
 * item before submitting.
 */
namespace JSON.GTA.Logistics.EVLENOR
{
    using JSON.GTA.Logistics.EVLENOR.Properties;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// 订单的一项申报物品(中英文品名、件数、重量、单价、海关编码)
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _name, _cnName, _customsNo;
        private int _count;
        private double _weight, _amount;

        public OrderProduct(LogisticsProduct2 product)
        {
            Name = product.TradeNameEn;
            CnName = product.TradeNameCn;
            Count = product.Quantity;
            // Missing declared weight or value becomes 0 instead of null, so the double fields
            // always hold a number.
            Weight = product.DeclareWeight ?? 0;
            Amount = product.DeclareValue ?? 0;
            CustomsNo = product.HsCode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls object.Equals, which boxes value types here, and raises PropertyChanged only when
        /// the new value differs.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Name { get { return _name; } set { Set(ref _name, value, "Name"); } }
        public string CnName { get { return _cnName; } set { Set(ref _cnName, value, "CnName"); } }
        public int Count { get { return _count; } set { Set(ref _count, value, "Count"); } }
        public double Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }
        public double Amount { get { return _amount; } set { Set(ref _amount, value, "Amount"); } }
        public string CustomsNo { get { return _customsNo; } set { Set(ref _customsNo, value, "CustomsNo"); } }

        public string Error
        {
            // Evaluates the Name and CnName checks, drops the empty ones and joins the rest with
            // newlines. If both names are blank, the result is the NotNull text twice on two
            // lines.
            get { return string.Join(Environment.NewLine, new[] { this["Name"], this["CnName"] }.Where(e => !string.IsNullOrWhiteSpace(e))); }
        }

        public string this[string columnName]
        {
            get
            {
                // Count, Weight, Amount and CustomsNo have no rules, so they always return an
                // empty string here.
                switch (columnName)
                {
                    case "Name": if (string.IsNullOrWhiteSpace(Name)) return Resources.NotNull; break;
                    case "CnName": if (string.IsNullOrWhiteSpace(CnName)) return Resources.NotNull; break;
                }
                return string.Empty;
            }
        }
    }
}
