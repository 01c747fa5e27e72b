/*
 * Describes a saved order filter and applies it to one package in Filter. Filter checks each set
 * condition in turn and rejects the package at the first one it fails, so conditions combine with
 * AND, while a list condition matches when any of its entries does. Product property conditions
 * are held as OrderProductPropertyCollection objects but serialized through the ProductProperties
 * string array, which parses them back when loaded.
 */
using System;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 订单自定义筛选（保存为XML文件，FileName 为显示名称）；未设的条件不参与筛选
    /// </summary>
    [Serializable]
    public class OrderFilterConditions
    {
        public Guid Id { get; set; }

        public string FileName { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// 订单金额范围（0 为不限）
        /// </summary>
        public double MinPrice { get; set; }

        public double MaxPrice { get; set; }

        /// <summary>
        /// 运费范围（空为不限）
        /// </summary>
        public double? MinShippingCost { get; set; }

        public double? MaxShippingCost { get; set; }

        public bool? IsWishExpress { get; set; }

        public bool? AdvancedLogistics { get; set; }

        public string[] CountryCodes { get; set; }

        public WishOrderOnlineState[] OrderOnlineStatus { get; set; }

        public string[] ProductSkuCodeList { get; set; }

        /// <summary>
        /// 产品属性条件（126 OrderFilterViewModels）：订单产品的颜色、尺寸含有其中一组的全部属性时匹配。
        /// 保存时以文本（ProductProperties）写入。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OrderProductPropertyCollection[] ProductPropertyList { get; set; }

        public string[] ProductProperties
        {
            // Each collection is saved as its ToString text.
            get { return ProductPropertyList == null ? null : ProductPropertyList.Select(p => p.ToString()).ToArray(); }
            set
            {
                // Entries that TryCreate cannot parse are dropped instead of failing the load.
                ProductPropertyList = value == null ? null : value.Select(v =>
                {
                    OrderProductPropertyCollection collection;
                    return OrderProductPropertyCollection.TryCreate(v, out collection) ? collection : null;
                }).Where(c => c != null).ToArray();
            }
        }

        /// <summary>
        /// MarkIdList 为线上标记的 SeqId（否则为本地的 LocalSeqId）
        /// </summary>
        public bool isOnlineMark { get; set; }

        public int[] MarkIdList { get; set; }

        public bool IsEmpty
        {
            get
            {
                // True when no condition is set; prices count as unset at 0 or below, arrays when
                // null or empty, the rest when null.
                return MinPrice <= 0 && MaxPrice <= 0 && MinShippingCost == null && MaxShippingCost == null && IsWishExpress == null && AdvancedLogistics == null
                    && IsNullOrEmpty(CountryCodes) && IsNullOrEmpty(OrderOnlineStatus) && IsNullOrEmpty(ProductSkuCodeList) && IsNullOrEmpty(ProductPropertyList) && IsNullOrEmpty(MarkIdList);
            }
        }

        /// <summary>
        /// 不筛选
        /// </summary>
        public static OrderFilterConditions Empty
        {
            // A new instance on each read, so a caller can change it without affecting others.
            get { return new OrderFilterConditions(); }
        }

        /// <summary>
        /// 包裹是否满足所有已设的条件
        /// </summary>
        public static bool Filter(WishInvoice invoice, OrderFilterConditions filter, MarkCollection marks)
        {
            // A null or empty filter accepts every package.
            if (filter == null || filter.IsEmpty)
                return true;
            // For example, MinPrice 10 with MaxPrice 0 accepts a total of 25 and rejects 8; a
            // bound of 0 is not checked.
            if (filter.MinPrice > 0 && invoice.TotalAmount < filter.MinPrice)
                return false;
            if (filter.MaxPrice > 0 && invoice.TotalAmount > filter.MaxPrice)
                return false;
            if (filter.MinShippingCost.HasValue && !(invoice.ShippingCost >= filter.MinShippingCost))
                return false;
            if (filter.MaxShippingCost.HasValue && !(invoice.ShippingCost <= filter.MaxShippingCost))
                return false;
            WishOrder[] orders = invoice.OrderList ?? new WishOrder[0];
            // The package counts as Wish Express when any of its orders is; a filter value of
            // false requires that none is.
            if (filter.IsWishExpress.HasValue && orders.Any(o => o.IsWishExpress) != filter.IsWishExpress.Value)
                return false;
            if (filter.AdvancedLogistics.HasValue && orders.Any(o => o.AdvancedLogistics) != filter.AdvancedLogistics.Value)
                return false;
            // Country codes are compared without case; a missing receiver or country matches no
            // code.
            if (!IsNullOrEmpty(filter.CountryCodes) && !filter.CountryCodes.Contains(invoice.Receiver?.Country, StringComparer.OrdinalIgnoreCase))
                return false;
            // Passes when at least one order is in one of the listed online states.
            if (!IsNullOrEmpty(filter.OrderOnlineStatus) && !orders.Any(o => filter.OrderOnlineStatus.Contains(o.OnlineState)))
                return false;
            if (!IsNullOrEmpty(filter.ProductSkuCodeList) && !orders.Any(o => filter.ProductSkuCodeList.Contains(o.SKU, StringComparer.OrdinalIgnoreCase)))
                return false;
            // Each order is offered as Color and Size pairs; the package passes when some order
            // matches some collection.
            if (!IsNullOrEmpty(filter.ProductPropertyList) && !orders.Any(o => filter.ProductPropertyList.Any(c => c.Compare(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("Color", o.Color),
                    new System.Collections.Generic.KeyValuePair<string, string>("Size", o.Size),
                }))))
                return false;
            // The package needs a mark whose SeqId (online marks) or LocalSeqId (local marks) is
            // listed; with no marks it fails.
            if (!IsNullOrEmpty(filter.MarkIdList) && (marks == null || !marks.Any(m => filter.MarkIdList.Contains(filter.isOnlineMark ? m.SeqId : m.LocalSeqId))))
                return false;
            return true;
        }

        private static bool IsNullOrEmpty<T>(T[] items)
        {
            return items == null || items.Length == 0;
        }

        public override string ToString()
        {
            // The saved display name is what lists of filters show.
            return FileName;
        }
    }
}
