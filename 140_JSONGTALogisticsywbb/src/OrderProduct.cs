/*
 * One customs line of a ywbb parcel, built from a LogisticsProduct2 with fallback values where the
 * product leaves fields unset. Each property setter goes through Set, which raises PropertyChanged
 * only on a real change, so bound views stay in step with edits.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Logistics.ywbb
{
    /// <summary>
    /// 包裹内的产品(报关信息)
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            // Declared weight is rounded to three decimals; for example 0.12345 kg becomes 0.123.
            Name = product.TradeNameEn;
            CnName = product.TradeNameCn;
            Count = product.Quantity;
            // 申报重量以Kg为单位，未设置时为0.1
            Weight = product.DeclareWeight == null ? 0.1 : Math.Round(product.DeclareWeight.Value, 3);
            // 申报单价以美元为单位，未设置时为2
            Amount = product.DeclareValue == null ? 2 : product.DeclareValue.Value;
            // A blank unit falls back to the fixed piece unit.
            Unit = string.IsNullOrWhiteSpace(product.Unit) ? "件" : product.Unit;
            // Remark joins SKU and quantity; for example SKU "A1" with quantity 3 gives "A1*3".
            Remark = product.SkuCode + "*" + product.Quantity;
            // A missing image address becomes an empty string, never null.
            ItemImgUrl = product.ImageUri ?? string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The field is assigned and the event raised only when Equals reports a difference, so
        /// setting the same value again notifies nothing. The property name is passed as text and
        /// must match the property.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _name, _cnName, _unit, _remark, _itemImgUrl;
        private int _count;
        private double _weight, _amount;

        /// <summary>
        /// 申报英文品名
        /// </summary>
        public string Name { get { return _name; } set { Set(ref _name, value, "Name"); } }

        /// <summary>
        /// 申报中文品名
        /// </summary>
        public string CnName { get { return _cnName; } set { Set(ref _cnName, value, "CnName"); } }

        /// <summary>
        /// 件数
        /// </summary>
        public int Count { get { return _count; } set { Set(ref _count, value, "Count"); } }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get { return _unit; } set { Set(ref _unit, value, "Unit"); } }

        /// <summary>
        /// 单件重量(Kg)
        /// </summary>
        public double Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }

        /// <summary>
        /// 申报单价(USD)
        /// </summary>
        public double Amount { get { return _amount; } set { Set(ref _amount, value, "Amount"); } }

        /// <summary>
        /// 配货信息
        /// </summary>
        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }

        /// <summary>
        /// 商品图片URL
        /// </summary>
        public string ItemImgUrl { get { return _itemImgUrl; } set { Set(ref _itemImgUrl, value, "ItemImgUrl"); } }
    }
}
