/*
 * Evaluates the buyer-name filter field by testing the order's buyer login id for each configured
 * substring, in include or exclude mode.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    class HandlerBuyerInfoName : IFieldHandler
    {
        public JSON.GTA.Entity.Filter.FilterFieldType FilterFieldEnum
        {
            get
            {
                return JSON.GTA.Entity.Filter.FilterFieldType.BuyerInfoName;
            }
        }

        public bool Handler(AliOrder aliOrder, JSON.GTA.Entity.Filter.OrderFilterItemModel orderFilterItem)
        {
            var model = orderFilterItem.ToFilterTypeModel<JSON.GTA.Entity.FilterType.ContainsTypeModel>();
            // A missing or empty pattern list imposes no condition and returns true.
            if (model.Datas == null || (model.Datas.Count == 0))
                return true;
            if (model.IsContains)
            {
                //包含
                foreach (var item in model.Datas)
                {
                    // Only the pattern is lowercased, not LoginId, so pattern "Bob" becomes "bob"
                    // and matches login "bob99" but not "Bob99".
                    if (aliOrder.BuyerInfo.LoginId.Contains(item.ToLower()))
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (var item in model.Datas)
                {
                    if (aliOrder.BuyerInfo.LoginId.Contains(item.ToLower()))
                    {
                        return false;
                    }
                }
            }

            // No pattern matched, so include mode fails and exclude mode passes.
            return !model.IsContains;
        }
    }
}
