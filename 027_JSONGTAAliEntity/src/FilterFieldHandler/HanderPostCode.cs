/*
 * Evaluates the post-code filter field for one order by running a case-insensitive substring test
 * of the order's ZIP against each configured pattern, in include or exclude mode.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    class HanderPostCode : IFieldHandler
    {
        public JSON.GTA.Entity.Filter.FilterFieldType FilterFieldEnum
        {
            get
            {
                return JSON.GTA.Entity.Filter.FilterFieldType.PostCodePattern;
            }
        }

        public bool Handler(AliOrder aliOrder, JSON.GTA.Entity.Filter.OrderFilterItemModel orderFilterItem)
        {
            var model = orderFilterItem.ToFilterTypeModel<JSON.GTA.Entity.FilterType.ContainsTypeModel>();
            // With no patterns the filter imposes no condition, so the order matches.
            if (model.Datas == null || (model.Datas.Count == 0))
                return true;
            // Include mode returns true on the first pattern found in the ZIP, so pattern "SW1"
            // matches ZIP "sw1a 1aa"; exclude mode returns false on the first match.
            if (model.IsContains)
            {
                //包含
                foreach (var item in model.Datas)
                {
                    if (aliOrder.ZIP.ToLower().Contains(item.ToLower()))
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (var item in model.Datas)
                {
                    if (aliOrder.ZIP.ToLower().Contains(item.ToLower()))
                    {
                        return false;
                    }
                }
            }

            // This is reached only when no pattern matched, which gives false in include mode and
            // true in exclude mode.
            return !model.IsContains;
        }

    }
}
