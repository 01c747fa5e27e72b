/*
 * A serializable set of order criteria, plus a static Filter that checks one EbayInvoice against
 * them. Filter runs its checks in order and returns false at the first one that fails. A numeric
 * bound of 0 or less counts as no bound. A null nullable field counts as unset. A null or empty
 * list counts as unset. Each list is checked through Matches, which uses the list's
 * FilterConditionKinds field to treat it as "contains" or "does not contain".
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// 订单自定义筛选（CustomFilterBLL 存为 XML 文件，FileName 为显示名称）；为 0 或空的条件不参与筛选
    /// </summary>
    [Serializable]
    public class OrderFilterConditions
    {
        public OrderFilterConditions()
        {
            // Each new instance gets its own Id; Empty replaces it with Guid.Empty.
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }

        public string FileName { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// 常用筛选
        /// </summary>
        public bool? Isoftened { get; set; }

        /// <summary>
        /// 订单金额范围
        /// </summary>
        public double MinPrice { get; set; }

        public double MaxPrice { get; set; }

        /// <summary>
        /// 重量范围
        /// </summary>
        public double MinWeight { get; set; }

        public double MaxWeight { get; set; }

        /// <summary>
        /// 商品数量范围
        /// </summary>
        public int MinCount { get; set; }

        public int MaxCount { get; set; }

        /// <summary>
        /// 商品单价范围
        /// </summary>
        public double MinProductPrice { get; set; }

        public double MaxProductPrice { get; set; }

        /// <summary>
        /// 运费范围（空为不限）
        /// </summary>
        public double? MinShippingCost { get; set; }

        public double? MaxShippingCost { get; set; }

        /// <summary>
        /// 收件人的地址超过这么多个字符
        /// </summary>
        public double? ReceiverCharCount { get; set; }

        /// <summary>
        /// 收件人的地址超过这么多个单词
        /// </summary>
        public double? ReceiverWordCount { get; set; }

        public string[] CountryCodes { get; set; }

        public EbayOrderStatusCodeType[] OrderOnlineStatus { get; set; }

        public OrderProductPropertyCollection[] ProductPropertyList { get; set; }

        public string[] ProductSkuCodeList { get; set; }

        /// <summary>
        /// MarkIdList 为线上标记的 SeqId（否则为本地的 LocalSeqId）
        /// </summary>
        public bool IsOnline { get; set; }

        public int[] MarkIdList { get; set; }

        public FilterConditionKinds SelectCountryFCKinds { get; set; }

        public FilterConditionKinds SelectMarkFCKinds { get; set; }

        public FilterConditionKinds SelectSkuCodeFCKinds { get; set; }

        public FilterConditionKinds SelectOrderStatusFCKinds { get; set; }

        /// <summary>
        /// 收件地址含（true）或不含（false）数字；空为不限
        /// </summary>
        public bool? IsContainsNumber { get; set; }

        /// <summary>
        /// 不筛选
        /// </summary>
        public static OrderFilterConditions Empty
        {
            // A new object is built on every access, so callers never share one placeholder;
            // IsEmpty tests only the Id.
            get { return new OrderFilterConditions { Id = Guid.Empty }; }
        }

        /// <summary>
        /// 不筛选的那一项（下拉框里的“新增”占位）
        /// </summary>
        public bool IsEmpty
        {
            get { return Id == Guid.Empty; }
        }

        public override string ToString()
        {
            // Combo boxes show FileName; it is null until set.
            return FileName;
        }

        /// <summary>
        /// 发货单是否满足所有已设的条件
        /// </summary>
        public static bool Filter(EbayInvoice invoice, OrderFilterConditions filter)
        {
            // A null filter lets every invoice through.
            if (filter == null)
                return true;
            // With MinPrice 10 and MaxPrice 0, a Total of 5 fails and a Total of 50 passes,
            // because a MaxPrice of 0 means no upper limit.
            if (!InRange(invoice.Total, filter.MinPrice, filter.MaxPrice) || !InRange(invoice.Weight, filter.MinWeight, filter.MaxWeight)
                || !InRange(invoice.ProductQuantity, filter.MinCount, filter.MaxCount))
                return false;
            var items = invoice.Items ?? new EbayItem[0];
            // At least one item's TransactionPrice must fall in the range; an invoice with no
            // items fails once either bound is set.
            if ((filter.MinProductPrice > 0 || filter.MaxProductPrice > 0) && !items.Any(i => InRange(i.TransactionPrice, filter.MinProductPrice, filter.MaxProductPrice)))
                return false;
            // Both shipping bounds are inclusive; comparing with a null bound is skipped by the
            // HasValue checks.
            if ((filter.MinShippingCost.HasValue && invoice.ShipCost < filter.MinShippingCost) || (filter.MaxShippingCost.HasValue && invoice.ShipCost > filter.MaxShippingCost))
                return false;
            // A null address yields an empty street. Any set character or word count then rejects
            // the invoice, and so does IsContainsNumber set to true.
            string street = invoice.Address == null ? string.Empty : (invoice.Address.Street1 + " " + invoice.Address.Street2).Trim();
            // The length must be strictly greater: a limit of 20 rejects a 20-character street.
            if (filter.ReceiverCharCount.HasValue && street.Length <= filter.ReceiverCharCount)
                return false;
            // Words are split on spaces only, with empty pieces dropped: "12  Main St" counts as
            // 3.
            if (filter.ReceiverWordCount.HasValue && street.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length <= filter.ReceiverWordCount)
                return false;
            // A single digit anywhere in Street1 or Street2 counts as containing a number.
            if (filter.IsContainsNumber.HasValue && Regex.IsMatch(street, @"\d") != filter.IsContainsNumber.Value)
                return false;
            // The Country value's name is compared with each code, ignoring case.
            if (!Matches(filter.CountryCodes, filter.SelectCountryFCKinds, c => invoice.Address != null && string.Equals(invoice.Address.Country.ToString(), c, StringComparison.OrdinalIgnoreCase)))
                return false;
            if (!Matches(filter.OrderOnlineStatus, filter.SelectOrderStatusFCKinds, s => invoice.OrderStatus == s))
                return false;
            if (!Matches(filter.ProductSkuCodeList, filter.SelectSkuCodeFCKinds, sku => items.Any(i => string.Equals(i.SKU, sku, StringComparison.OrdinalIgnoreCase))))
                return false;
            // IsOnline chooses whether the stored ids are matched against each mark's SeqId or its
            // LocalSeqId.
            if (!Matches(filter.MarkIdList, filter.SelectMarkFCKinds, id => invoice.Marks != null && invoice.Marks.Any(m => (filter.IsOnline ? m.SeqId : m.LocalSeqId) == id)))
                return false;
            // Passes when any property collection's Compare accepts any item's variation pairs;
            // only the first value of each variation name is used, and names with no value are
            // skipped.
            if (filter.ProductPropertyList != null && filter.ProductPropertyList.Length > 0
                && !filter.ProductPropertyList.Any(p => items.Any(i => i.Variation != null && p.Compare(i.Variation.Where(v => v.Value != null && v.Value.Length > 0).Select(v => new System.Collections.Generic.KeyValuePair<string, string>(v.Name, v.Value[0]))))))
                return false;
            return true;
        }

        static bool InRange(double value, double min, double max)
        {
            // Both bounds are inclusive: min 5 and max 10 accept 5 and 10 and reject 10.5.
            return (min <= 0 || value >= min) && (max <= 0 || value <= max);
        }

        /// <summary>
        /// 没有值时不限；“包含”要有一个值相符，“不包含”要都不相符
        /// </summary>
        static bool Matches<T>(T[] values, FilterConditionKinds kinds, Func<T, bool> match)
        {
            if (values == null || values.Length == 0)
                return true;
            // With ["US","DE"] under DoesNotContain, a DE invoice gives any = true and is
            // rejected. Any kind other than DoesNotContain works as "contains".
            bool any = values.Any(match);
            return kinds == FilterConditionKinds.DoesNotContain ? !any : any;
        }
    }
}
