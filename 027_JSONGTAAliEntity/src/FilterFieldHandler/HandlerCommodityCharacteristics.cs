/*
 * Tests an order against the commodity-characteristics filter, which is read as a string array.
 * The order passes as soon as any product has a flag set whose paired literal label is among the
 * filter's selections.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    /// <summary>
    /// 商品特性
    /// </summary>
    public class HandlerCommodityCharacteristics : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.CommodityCharacteristics; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            StringArrayTypeModel filterModel = orderFilterItem.ToFilterTypeModel<StringArrayTypeModel>();
            // An order for which IsEmptyAndGreaterThanZero is false on OrderProducts skips the
            // loop and fails.
            if (aliOrder.OrderProducts.IsEmptyAndGreaterThanZero())
            {
                // Each product's flags are checked in turn against their labels. The first pair
                // where the flag is set and the label is selected returns true. If no pair holds
                // across all products, the result is false.
                foreach (var orderProduct in aliOrder.OrderProducts)
                {
                    if (orderProduct.IsBattery && filterModel.Compare("含电池"))
                    {
                        return true;
                    }
                    if (orderProduct.IsBreakable && filterModel.Compare("易碎品"))
                    {
                        return true;
                    }
                    if (orderProduct.ContainsSpecialGoods && filterModel.Compare("特货"))
                    {
                        return true;
                    }
                    if (orderProduct.IsLiquid && filterModel.Compare("化妆品(非液体)"))
                    {
                        return true;
                    }
                    if (orderProduct.IsPureBattery && filterModel.Compare("易碎品"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
