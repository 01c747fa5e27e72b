/*
 * Matches each product's StoreCode against an include-or-exclude filter.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerProductSku : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ProductSku; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            foreach (var item in aliOrder.OrderProducts)
            {
                var isMatch = filterModel.Compare(item.StoreCode);
                // The first matching product decides the result: true in include mode, false in
                // exclude mode.
                if (filterModel.IsContains && isMatch)
                    return true;
                else if (!filterModel.IsContains && isMatch)
                    return false;
            }
            // With no match, including an empty product list, include mode fails and exclude mode
            // passes.
            return !filterModel.IsContains;
        }
    }
}
