/*
 * Matches filter keywords against each product's Chinese declared name as case-insensitive
 * substrings. A hit passes the order in include mode and fails it in exclude mode.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    /// <summary>
    /// 申报品名(中文)
    /// </summary>
    public class HandlerProductNameCN : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ProductNameCN; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            // A filter with no keywords passes the order; after that check, a null product list
            // fails it.
            if (filterModel.Datas == null || filterModel.Datas.Count == 0) return true;
            if (aliOrder.OrderProducts == null) return false;
            foreach (var item in aliOrder.OrderProducts)
            {
                if (filterModel.IsContains)
                {
                    foreach (var data in filterModel.Datas)
                    {
                        // Include mode only looks at names for which IsEmptyAndGreaterThanZero
                        // holds, while exclude mode below checks only that the name is not null.
                        if (item.CHDeclareName.IsEmptyAndGreaterThanZero() && item.CHDeclareName.ToLower().Contains(data.ToLower()))
                            return true;
                    }
                }
                else
                {
                    foreach (var data in filterModel.Datas)
                    {
                        if (item.CHDeclareName != null && item.CHDeclareName.ToLower().Contains(data.ToLower()))
                            return false;
                    }
                }
            }
            // Without any hit, the result is the opposite of IsContains.
            return !filterModel.IsContains;
        }
    }
}
