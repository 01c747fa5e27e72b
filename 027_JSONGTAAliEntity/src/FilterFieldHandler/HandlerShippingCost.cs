/*
 * Filters orders by shipping cost, scaling it by the ratio of the order currency's rate to the USD
 * rate in RateHelper before testing it against the filter's interval.
 */
namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    using System.Linq;
    using JSON.GTA.Entity.Filter;
    using JSON.GTA.Entity.FilterType;
    using JSON.GTA.Utilities;

    public class HandlerShippingCost : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum { get { return FilterFieldType.ShippingCost; } }


        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            var rateCny = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == aliOrder.CurrencyCode).Rate;
            var rateWeb = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == "USD").Rate;
            // For example, rates of 2 for the order currency and 4 for USD give 0.5, so a shipping
            // cost of 30 compares as 15.
            var rate = (double)rateCny / (double)rateWeb;
            var model = orderFilterItem.ToFilterTypeModel<IntervalTypeModel>();
            var val = aliOrder.ShippingCost;
            return model.Compare(val * rate);
        }
    }
}
