/*
 * Applies keyword filtering to each product's English declared name, lowercasing both sides and
 * testing whether the keyword is a substring.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    /// <summary>
    /// 申报品名(英文)
    /// </summary>
    public class HandlerProductNameEn : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ProductNameEn; }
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
                        // In include mode, any keyword found inside any product's name passes the
                        // order immediately.
                        if (item.ENDeclareName.ToLower().Contains(data.ToLower()))
                            return true;
                    }
                }
                else
                {
                    foreach (var data in filterModel.Datas)
                    {
                        // In exclude mode, any such hit fails the order immediately.
                        if (item.ENDeclareName.ToLower().Contains(data.ToLower()))
                            return false;
                    }
                }
            }
            // With no hit, include mode fails and exclude mode passes.
            return !filterModel.IsContains;
        }
    }
}
