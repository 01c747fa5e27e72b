/*
 * Tests the order's Street against digit rules chosen by the filter's string values. Every
 * selected rule must hold, and a filter with none of the recognised values passes.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerContainsNumber : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.HandlerContainsNumber; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            StringArrayTypeModel filterModel = orderFilterItem.ToFilterTypeModel<StringArrayTypeModel>();
            // The values "true" or "1", compared case-insensitively, require at least one digit
            // somewhere in Street.
            if (filterModel.Datas.Contains(x => x.ToLower() == "true") || filterModel.Datas.Contains(x => x.ToLower() == "1"))
            {
                if (!Regex.IsMatch(aliOrder.Street, @"\d+"))
                {
                    return false;
                }
            }
            // The values "false" or "2" require Street to contain no digit.
            if (filterModel.Datas.Contains(x => x.ToLower() == "false") || filterModel.Datas.Contains(x => x.ToLower() == "2"))
            {
                if (Regex.IsMatch(aliOrder.Street, @"\d+"))
                {
                    return false;
                }
            }
            // The value "3" requires Street to start with a digit. With ["1","3"], "Main St 5"
            // passes the first rule but fails here.
            if (filterModel.Datas.Contains(x => x.ToLower() == "3"))
            {
                if (!Regex.IsMatch(aliOrder.Street, @"^\d"))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
