/*
 * Filters on the order's PaymentMethod string using the include-or-exclude comparison of a
 * ContainsTypeModel, and returns that result directly to the caller.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerPaymentMethod : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.PaymentMethod; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            return filterModel.CompareWithContains(aliOrder.PaymentMethod);
        }
    }
}
