/*
 * Defines saved order filters that decide whether an AliOrder matches. OrderFilter is the abstract
 * base, and its XmlInclude attributes let XmlSerializer write and read either subclass through a
 * base-typed reference. OrderFilterConditions.IsMatch hands off to the static Filter, which checks
 * the criteria in turn and returns false at the first one that fails, so all set criteria must
 * hold together. Criteria left unset pass through the Contains and InRange helpers.
 * OrderFilterConditionsMulti accepts an order when any of its child filters does, and
 * OrderFilter.All matches every order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 本地保存的订单筛选条件（每个条件一个 XML 文件，文件名为 FileName）。
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(OrderFilterConditions))]
    [XmlInclude(typeof(OrderFilterConditionsMulti))]
    public abstract class OrderFilter
    {
        /// <summary>
        /// 保存的文件的标识
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 条件名称
        /// </summary>
        public string FileName { get; set; }

        public bool IsEnable { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// 是否常用
        /// </summary>
        public bool? Isoftened { get; set; }

        /// <summary>
        /// 空的筛选（"不筛选"，没有保存过，没有标识）
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            // Guid defaults to Guid.Empty, so any filter created without assigning an Id,
            // including Empty and All, reports itself as empty.
            get { return Id == Guid.Empty; }
        }

        /// <summary>
        /// 是否已上传到服务器
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// 订单是否满足条件
        /// </summary>
        public abstract bool IsMatch(AliOrder order);

        /// <summary>
        /// 不筛选：每个订单都符合（按订单号查找订单时用）
        /// </summary>
        public static OrderFilter All { get; } = new AllOrders();

        /// <summary>
        /// Being private, this type can't be created outside OrderFilter; its IsMatch ignores the
        /// order entirely, even a null one.
        /// </summary>
        [Serializable]
        private class AllOrders : OrderFilter
        {
            public override bool IsMatch(AliOrder order)
            {
                return true;
            }
        }

        public override string ToString()
        {
            // A filter displays as its name; for All and Empty, FileName is never set, so this
            // returns null.
            return this.FileName;
        }
    }

    /// <summary>
    /// 订单筛选条件：各项之间为"并且"；一项没有设定（列表为空、区间上限为 0、可空值为空）时不参与筛选。
    /// 重量单位为克，天数从订单结束算起。
    /// </summary>
    [Serializable]
    public class OrderFilterConditions : OrderFilter
    {
        /// <summary>
        /// 不筛选（所有订单都满足）
        /// </summary>
        public static OrderFilterConditions Empty
        {
            // Returns a new instance on each call, so one caller's changes never reach another;
            // with every criterion unset, it matches any non-null order.
            get { return new OrderFilterConditions { IsEnable = true }; }
        }

        public AliOrderState[] OrderOnlineStatus { get; set; }

        public FilterConditionKinds SelectOrderStatusFCKinds { get; set; }

        public SendGoodsOperator[] SendGoodsOperators { get; set; }

        public FilterConditionKinds SelectSendGoodsOperatorsFCKinds { get; set; }

        /// <summary>
        /// Weight bounds are compared with order.Weight multiplied by 1000, so an order weight of
        /// 1.2 becomes 1200, which lies within bounds 500 to 2000.
        /// </summary>
        public double MinWeight { get; set; }

        public double MaxWeight { get; set; }

        public double MinCount { get; set; }

        public double MaxCount { get; set; }

        public double MinPrice { get; set; }

        public double MaxPrice { get; set; }

        /// <summary>
        /// 合并订单按金额最大的一笔子订单比较金额
        /// </summary>
        public bool IsMatchingMaxPrice { get; set; }

        public double MinShippingCost { get; set; }

        public double MaxShippingCost { get; set; }

        /// <summary>
        /// 报关产品总价
        /// </summary>
        public double MinProductPrice { get; set; }

        public double MaxProductPrice { get; set; }

        public LogisticsState[] LogisticsStates { get; set; }

        /// <summary>
        /// 收件人超过的字数（0 不筛选）
        /// </summary>
        public int ReceiverCharCount { get; set; }

        /// <summary>
        /// 收件人少于的单词数（0 不筛选）
        /// </summary>
        public int ReceiverWordCount { get; set; }

        /// <summary>
        /// 街道地址是否包含数字
        /// </summary>
        public bool? IsContainsNumber { get; set; }

        public double MinOrderFinishDay { get; set; }

        public double MaxOrderFinishDay { get; set; }

        public string[] ProductNameList { get; set; }

        public FilterConditionKinds SelectProductNameFCKinds { get; set; }

        public string[] CountryCodes { get; set; }

        public FilterConditionKinds SelectCountryFCKinds { get; set; }

        public string[] ProductSkuCodeList { get; set; }

        public FilterConditionKinds SelectSkuCodeFCKinds { get; set; }

        public int[] MarkIdList { get; set; }

        public FilterConditionKinds SelectMarkFCKinds { get; set; }

        public OrderProductPropertyCollection[] ProductPropertyList { get; set; }

        /// <summary>
        /// 买家选择的物流（物流方式的 SeqId）
        /// </summary>
        public string[] LogisticsList { get; set; }

        public FilterConditionKinds SelectLogistcFCKinds { get; set; }

        /// <summary>
        /// 实际发货物流（物流方式的 SeqId）
        /// </summary>
        public string[] LogisticsWayList { get; set; }

        public FilterConditionKinds SelectSellerLogisticsWaysFCKinds { get; set; }

        public string[] PaymentMethodList { get; set; }

        public FilterConditionKinds SelectPaymentMethodFCKinds { get; set; }

        public override bool IsMatch(AliOrder order)
        {
            return Filter(order, this);
        }

        /// <summary>
        /// 订单是否满足条件；没有条件时总是满足
        /// </summary>
        public static bool Filter(AliOrder order, OrderFilterConditions filter)
        {
            // A null order never matches, even when the filter is null, because the order is
            // checked first.
            if (order == null)
                return false;
            if (filter == null)
                return true;
            // Null product or packet arrays become empty so Any and Sum give false or 0 instead of
            // throwing; null packets are removed.
            AliOrderProduct[] products = order.OrderProducts ?? new AliOrderProduct[0];
            OrderPacketInfo[] packets = (order.OrderPacketInfoList ?? new OrderPacketInfo[0]).Where(p => p != null).ToArray();

            if (!Contains(filter.SelectOrderStatusFCKinds, filter.OrderOnlineStatus, s => s == order.OrderState))
                return false;
            // Operators match when any product line has that SendGoodsOperator.
            if (!Contains(filter.SelectSendGoodsOperatorsFCKinds, filter.SendGoodsOperators, s => products.Any(p => p.SendGoodsOperator == s)))
                return false;
            // A missing weight counts as 0.
            if (!InRange(filter.MinWeight, filter.MaxWeight, (order.Weight ?? 0) * 1000))
                return false;
            if (!InRange(filter.MinCount, filter.MaxCount, products.Sum(p => p.Quantity)))
                return false;
            // When IsMatchingMaxPrice is set and the order is merged with child orders, the
            // largest child PayAmount is compared; children of 30 and 45 give 45. Otherwise the
            // order's own PayAmount is used.
            double amount = filter.IsMatchingMaxPrice && order.MergeFlag && order.ChildOrders != null && order.ChildOrders.Length > 0
                ? order.ChildOrders.Max(o => o.PayAmount) : order.PayAmount;
            if (!InRange(filter.MinPrice, filter.MaxPrice, amount))
                return false;
            if (!InRange(filter.MinShippingCost, filter.MaxShippingCost, order.ShippingCost))
                return false;
            if (!InRange(filter.MinProductPrice, filter.MaxProductPrice, products.Sum(p => p.ProductUnitPrice * p.Quantity)))
                return false;
            // Logistics states have no kind setting, so a non-empty list always means the order's
            // state must be in it.
            if (filter.LogisticsStates != null && filter.LogisticsStates.Length > 0 && !filter.LogisticsStates.Contains(order.LogisticsState))
                return false;
            string receiver = order.ContactName ?? string.Empty;
            // With ReceiverCharCount set, a name passes when it is longer than that count or, if
            // ReceiverWordCount is also set, has fewer words than it. With 20 and 2, "Anna" passes
            // on words, while "John Smith" (10 characters, 2 words) fails.
            if (filter.ReceiverCharCount > 0 && receiver.Length <= filter.ReceiverCharCount
                && !(filter.ReceiverWordCount > 0 && CountWords(receiver) < filter.ReceiverWordCount))
                return false;
            // With only ReceiverWordCount set, a name passes only when it has fewer words than
            // that count.
            if (filter.ReceiverCharCount <= 0 && filter.ReceiverWordCount > 0 && CountWords(receiver) >= filter.ReceiverWordCount)
                return false;
            // A null street counts as containing no digits.
            if (filter.IsContainsNumber.HasValue && (order.Street ?? string.Empty).Any(char.IsDigit) != filter.IsContainsNumber.Value)
                return false;
            // The finish-day range applies only when MaxOrderFinishDay is positive, and then
            // orders without GmtTradeEnd fail.
            if (filter.MaxOrderFinishDay > 0)
            {
                if (!order.GmtTradeEnd.HasValue)
                    return false;
                // Days are fractional and measured against local DateTime.Now, so an order that
                // ended 36 hours ago is 1.5 days old.
                if (!InRange(filter.MinOrderFinishDay, filter.MaxOrderFinishDay, (DateTime.Now - order.GmtTradeEnd.Value).TotalDays))
                    return false;
            }
            // A name matches when it appears as a case-insensitive substring of any line's product
            // name.
            if (!Contains(filter.SelectProductNameFCKinds, filter.ProductNameList,
                n => products.Any(p => p.ProductName != null && p.ProductName.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0)))
                return false;
            if (!Contains(filter.SelectCountryFCKinds, filter.CountryCodes, c => string.Equals(c, order.CountryCode, StringComparison.OrdinalIgnoreCase)))
                return false;
            if (!Contains(filter.SelectSkuCodeFCKinds, filter.ProductSkuCodeList,
                c => products.Any(p => string.Equals(p.SKU, c, StringComparison.OrdinalIgnoreCase))))
                return false;
            if (!Contains(filter.SelectMarkFCKinds, filter.MarkIdList, m => order.Marks != null && order.Marks.Any(k => k.SeqId == m)))
                return false;
            // Property conditions pass when any entry's Compare accepts the AnalyzeSku of any
            // product line; there is no kind setting here.
            if (filter.ProductPropertyList != null && filter.ProductPropertyList.Length > 0
                && !filter.ProductPropertyList.Any(c => products.Any(p => c.Compare(p.AnalyzeSku))))
                return false;
            // Buyer-chosen logistics are checked on product lines and actual shipping logistics on
            // packets; SeqId is converted to a string to compare with the stored values.
            if (!Contains(filter.SelectLogistcFCKinds, filter.LogisticsList, l => products.Any(p => p.Logistics != null && p.Logistics.SeqId.ToString() == l)))
                return false;
            if (!Contains(filter.SelectSellerLogisticsWaysFCKinds, filter.LogisticsWayList, l => packets.Any(p => p.Logistics != null && p.Logistics.SeqId.ToString() == l)))
                return false;
            if (!Contains(filter.SelectPaymentMethodFCKinds, filter.PaymentMethodList, m => string.Equals(m, order.PaymentMethod, StringComparison.OrdinalIgnoreCase)))
                return false;
            return true;
        }

        /// <summary>
        /// A null or empty list always passes. DoesNotContain inverts the result, and every other
        /// kind requires a match; for example, DoesNotContain with ["RU","US"] rejects an order
        /// whose country is "ru".
        /// </summary>
        private static bool Contains<T>(FilterConditionKinds kind, T[] values, Func<T, bool> isMatch)
        {
            if (values == null || values.Length == 0)
                return true;
            bool any = values.Any(isMatch);
            return kind == FilterConditionKinds.DoesNotContain ? !any : any;
        }

        /// <summary>
        /// A max of 0 or less means the range is unset. A negative min is raised to 0, and both
        /// ends are inclusive, so bounds 0 to 100 accept 100 but reject 100.01; a min above max
        /// accepts nothing.
        /// </summary>
        private static bool InRange(double min, double max, double value)
        {
            if (max <= 0)
                return true;
            return value >= Math.Max(0, min) && value <= max;
        }

        private static int CountWords(string text)
        {
            // Splits only on spaces and tabs and drops empty pieces, so "  Ann  Lee " counts 2 and
            // an empty string counts 0.
            return text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    /// <summary>
    /// 组合条件：满足其中任意一个条件即满足
    /// </summary>
    [Serializable]
    public class OrderFilterConditionsMulti : OrderFilter
    {
        public OrderFilterConditionsMulti()
        {
            // Starting with an empty list means a new combination matches every order until
            // filters are added.
            this.OrderFilterMulti = new List<OrderFilter>();
        }

        public List<OrderFilter> OrderFilterMulti { get; set; }

        public override bool IsMatch(AliOrder order)
        {
            // A null list is passed as null, which Filter treats as no conditions.
            return Filter(order, this.OrderFilterMulti == null ? null : this.OrderFilterMulti.ToArray());
        }

        /// <summary>
        /// 订单是否满足任意一个条件；没有条件时总是满足
        /// </summary>
        public static bool Filter(AliOrder order, OrderFilter[] filters)
        {
            if (filters == null || filters.Length == 0)
                return true;
            // Null entries are skipped, so a list holding only nulls matches nothing; nested
            // combinations work because each entry's own IsMatch is called.
            return filters.Any(f => f != null && f.IsMatch(order));
        }
    }
}

namespace JSON.GTA.Ali.Entity.FilterType
{
    /// <summary>
    /// 筛选条件一项的条件值（旧版条件，以 JSON 保存在 OrderFilterItem.FilterJson）
    /// </summary>
    public interface IOrderFilterType
    {
    }
}
