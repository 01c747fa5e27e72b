/*
 * Checks the order's total declared value against an interval filter, after converting the total
 * from the order's currency.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using JSON.GTA.Utilities;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerDeclaredTotalPrice : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.DeclaredTotalPrice; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            IntervalTypeModel filterModel = orderFilterItem.ToFilterTypeModel<IntervalTypeModel>();
            // Adds DeclaredValue times Quantity for each product. For example, 2.5 × 4 plus 10 × 1
            // gives 20 in CurrencyCode before conversion.
            double sum = aliOrder.OrderProducts.Sum(p => p.DeclaredValue * p.Quantity);
            return filterModel.Compare(RateHelper.Current.GetRateConverPrice(sum, aliOrder.CurrencyCode));
        }
    }
}
