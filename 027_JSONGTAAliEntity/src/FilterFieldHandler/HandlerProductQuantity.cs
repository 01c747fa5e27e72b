/*
 * Adds up Quantity over all order products and checks the total against an interval filter. For
 * quantities 2 and 3, the filter sees 5.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerProductQuantity : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ProductQuantity; }
        }
        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            var filterModel = orderFilterItem.ToFilterTypeModel<IntervalTypeModel>();
            int productQuantity = aliOrder.OrderProducts.Sum(p => p.Quantity);
            return filterModel.Compare(productQuantity);
        }
    }
}
