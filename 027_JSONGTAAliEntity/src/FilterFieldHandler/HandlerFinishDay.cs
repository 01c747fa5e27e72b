/*
 * Compares the number of whole days since the trade ended with an interval filter.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerFinishDay : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.FinishDay; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            IntervalTypeModel filterModel = orderFilterItem.ToFilterTypeModel<IntervalTypeModel>();
            // An order with no trade-end time never passes.
            if (!aliOrder.GmtTradeEnd.HasValue)
                return false;
            // The end time goes through UsTimeToCnTimeConverter before it is subtracted from local
            // now. Because .Days truncates, 1 day 23 hours counts as 1.
            int days = (DateTime.Now - aliOrder.GmtTradeEnd.UsTimeToCnTimeConverter().Value).Days;
            return filterModel.Compare(days);
        }
    }
}
