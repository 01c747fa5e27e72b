/*
 * Filters on the order's OrderState, converted to text, using the include-or-exclude comparison of
 * a ContainsTypeModel. The comparison's result is returned unchanged.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerOnlineStatus : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.OnlineStatus; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            return filterModel.CompareWithContains(aliOrder.OrderState.ToString());
        }
    }
}
