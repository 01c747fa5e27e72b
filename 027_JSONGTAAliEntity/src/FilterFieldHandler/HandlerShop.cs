/*
 * Filters orders by shop, matching the current shop's id, as text, against the filter's array of
 * strings.
 */
namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    using JSON.GTA.Entity.Filter;
    using JSON.GTA.Entity.FilterType;

    public class HandlerShop : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum { get { return FilterFieldType.ShopId; } }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            var model =
                orderFilterItem.ToFilterTypeModel<StringArrayTypeModel>();
            return model.Compare(aliOrder.CurrentShop.ShopId.ToString());
        }
    }
}
