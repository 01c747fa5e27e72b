/*
 * Compares the ToString text of the order's LogisticsState with the string-array filter's selected
 * values and returns that comparison as the result.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerLogisticsStatus : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.LogisticsStatus; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            StringArrayTypeModel filterModel = orderFilterItem.ToFilterTypeModel<StringArrayTypeModel>();
            return filterModel.Compare(aliOrder.LogisticsState.ToString());
        }
    }
}
