/*
 * Matches filter keywords as case-insensitive substrings of product names, in either include or
 * exclude mode.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerProductName : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ProductName; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            // A filter with no keywords passes every order. Past that check, an order with a null
            // product list fails.
            if (filterModel.Datas == null || filterModel.Datas.Count == 0) return true;
            if (aliOrder.OrderProducts == null) return false;
            foreach (var item in aliOrder.OrderProducts)
            {
                if (filterModel.IsContains)
                {
                    foreach (var data in filterModel.Datas)
                    {
                        // After both sides are lowercased, the keyword "phone" matches "iPhone
                        // Case". Products with a null name are skipped.
                        if (item.ProductName != null && item.ProductName.ToLower().Contains(data.ToLower()))
                            return true;
                    }
                }
                else
                {
                    foreach (var data in filterModel.Datas)
                    {
                        if (item.ProductName != null && item.ProductName.ToLower().Contains(data.ToLower()))
                            return false;
                    }
                }
            }
            // When no keyword hit is found, include mode fails and exclude mode passes.
            return !filterModel.IsContains;
        }
    }
}
