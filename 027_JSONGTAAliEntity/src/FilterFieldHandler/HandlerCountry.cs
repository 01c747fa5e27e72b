/*
 * Passes or fails an order by its CountryCode, using the include-or-exclude comparison of a
 * ContainsTypeModel filter.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerCountry : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.Country; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            return filterModel.CompareWithContains(aliOrder.CountryCode);
        }
    }
}
