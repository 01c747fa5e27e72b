/*
 * Filters orders on whether any product carries tags, selected through the strings "true" or
 * "false" in the filter.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    /// <summary>
    /// +订单
    /// </summary>
    public class HandlerIsAePlusOrder : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.IsAePlusOrder; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            StringArrayTypeModel filterModel = orderFilterItem.ToFilterTypeModel<StringArrayTypeModel>();
            // With "true", the order passes only if some product has a non-empty Tags array. This
            // branch returns first, so it decides the result even when "false" is also present.
            if (filterModel.Datas.Contains(x => x.ToLower() == "true"))
            {
                foreach (var item in aliOrder.OrderProducts)
                {
                    if (item.Tags?.Length > 0)
                    {
                        return true;
                    }
                }
                return false;
            }

            // With "false", any tagged product fails the order. With neither value selected, the
            // order passes.
            if (filterModel.Datas.Contains(x => x.ToLower() == "false"))
            {
                foreach (var item in aliOrder.OrderProducts)
                {
                    if (item.Tags?.Length > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
