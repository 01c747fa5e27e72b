/*
 * Passes an order when any product's parsed SKU attributes match any property collection built
 * from the filter's strings.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerProductProperty : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ProductProperty; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            var filterModel = orderFilterItem.ToFilterTypeModel<StringArrayTypeModel>();
            // A null model, null data or an empty list falls through to false.
            if (filterModel?.Datas?.Any() == true)
            {
                var propertyCollection = new List<OrderProductPropertyCollection>();
                foreach (var data in filterModel.Datas)
                {
                    OrderProductPropertyCollection temp;
                    // Strings that TryCreate cannot parse are dropped. If none of them parse, the
                    // order fails.
                    if (OrderProductPropertyCollection.TryCreate(data, out temp))
                        propertyCollection.Add(temp);
                }
                if (propertyCollection.Any() == true)
                {
                    foreach (var orderProduct in aliOrder.OrderProducts)
                    {
                        foreach (var item in propertyCollection)
                        {
                            // Each product is compared with every parsed collection, and the first
                            // match returns true.
                            if (item.Compare(orderProduct.AnalyzeSku))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
