/*
 * Turns a typed filter model into a contract OrderFilterItem by serializing it to JSON with
 * Newtonsoft and storing the field enum's integer value as FieldId; a null model yields null,
 * which the callers treat as no item.
 */
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Ali.Entity.FilterType;
using JSON.GTA.API.Contract.Entity.Filter;
using Newtonsoft.Json;
using OrderFilterItem = JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem;

namespace JSON.GTA.Ali.Entity.FilterMigration
{
    public static class OrderFilterHelper
    {
        public static OrderFilterItem ToFilterItem(this IOrderFilterType orderFilter, FilterFieldEnum field)
        {
            if (orderFilter == null) return null;
            var json = JsonConvert.SerializeObject(orderFilter);
            return new OrderFilterItem { FieldId = (int)field, Value = json };
        }


    }
}
