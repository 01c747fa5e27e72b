/*
 * Searches the order's City, Province and Street for the filter's keywords as case-insensitive
 * substrings. A hit passes the order in include mode and fails it in exclude mode.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    /// <summary>
    /// 收件人地址
    /// </summary>
    public class HandlerRecipientAddress : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.RecipientAddress; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            // An empty keyword list passes every order. Past that check, a null product list fails
            // the order, even though only address fields are searched.
            if (filterModel.Datas == null || filterModel.Datas.Count == 0) return true;
            if (aliOrder.OrderProducts == null) return false;
            if (filterModel.IsContains)
            {
                foreach (var data in filterModel.Datas)
                {
                    if (aliOrder.City.ToLower().Contains(data.ToLower()))
                        return true;
                    if (aliOrder.Province.ToLower().Contains(data.ToLower()))
                        return true;
                    // Line breaks in Street become spaces, so "Road 5" matches a street stored as
                    // "Road" and "5" on two lines.
                    if (aliOrder.Street.Replace("\r\n", " ").ToLower().Contains(data.ToLower()))
                        return true;
                }
            }
            else
            {
                foreach (var data in filterModel.Datas)
                {
                    if (aliOrder.City.ToLower().Contains(data.ToLower()))
                        return false;
                    if (aliOrder.Province.ToLower().Contains(data.ToLower()))
                        return false;
                    if (aliOrder.Street.Replace("\r\n", " ").ToLower().Contains(data.ToLower()))
                        return false;
                }
            }
            // Without a hit in any field, include mode fails and exclude mode passes.
            return !filterModel.IsContains;
        }
    }
}
