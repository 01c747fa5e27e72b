/*
 * Matches the logistics SeqId of each product against an include-or-exclude filter.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerLogistics : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.Logistics; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            foreach (var item in aliOrder.OrderProducts)
            {
                // Products without Logistics are skipped.
                if (null != item.Logistics)
                {
                    var isMatch = filterModel.Compare(item.Logistics.SeqId.ToString());
                    // In include mode the first match passes the order; in exclude mode the first
                    // match fails it.
                    if (filterModel.IsContains && isMatch)
                        return true;
                    else if (!filterModel.IsContains && isMatch)
                        return false;
                }
            }
            // With no match, include mode fails and exclude mode passes. An order whose products
            // all lack logistics is treated the same way.
            return !filterModel.IsContains;
        }
    }
}
