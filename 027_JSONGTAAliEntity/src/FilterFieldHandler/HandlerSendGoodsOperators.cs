/*
 * Requires every product's SendGoodsOperator, converted to text, to satisfy the filter's
 * include-or-exclude comparison.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerSendGoodsOperators : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.SendGoodsOperators; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            foreach (var item in aliOrder.OrderProducts)
            {
                // The first product that fails the comparison fails the order. An empty product
                // list passes.
                if (!filterModel.CompareWithContains(item.SendGoodsOperator.ToString()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
