/*
 * Filters orders by total price, converting the order's PayAmount with its currency through
 * RateHelper and testing the result against the filter's interval.
 */
namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    using JSON.GTA.Entity.Filter;
    using JSON.GTA.Entity.FilterType;
    using JSON.GTA.Utilities;
    using System;
    using System.Linq;

    /// <summary>
    /// 订单总金额处理器
    /// </summary>
    public class HandlerOrderTotalPrice : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum { get { return FilterFieldType.OrderTotalPrice; } }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            var model = orderFilterItem.ToFilterTypeModel<IntervalMaxTypeModel>();
            // When the filter asks for the maximum price and the order is merged, the largest
            // child PayAmount is used instead: children paying 10 and 25 compare as converted 25.
            if (model.IsMatchingMaxPrice && aliOrder.MergeFlag)
            {
                if (aliOrder.ChildOrders != null && aliOrder.ChildOrders.Any())
                {
                    var maxPrice = aliOrder.ChildOrders.Max(o => o.PayAmount);
                    return model.Compare(RateHelper.Current.GetRateConverPrice(maxPrice, aliOrder.CurrencyCode));
                }
                else
                {
                    // A merged order without children makes the filter throw on this path instead
                    // of falling back to its own amount.
                    throw new Exception(string.Format("数据异常，合并订单{0}缺少子单信息", aliOrder.OrderID));
                }
            }
            else
            {
                return model.Compare(RateHelper.Current.GetRateConverPrice(aliOrder.PayAmount, aliOrder.CurrencyCode));
            }
        }
    }
}
