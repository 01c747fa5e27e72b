/*
 * Applies an include-or-exclude filter to the SeqId of each mark on the order.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerMark : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.Mark; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            ContainsTypeModel filterModel = orderFilterItem.ToFilterTypeModel<ContainsTypeModel>();
            // An order without marks counts as having no match, so it fails in include mode and
            // passes in exclude mode.
            if (aliOrder.Marks == null)
            {
                return !filterModel.IsContains;
            }
            foreach (var item in aliOrder.Marks)
            {
                var isMatch = filterModel.Compare(item.SeqId.ToString());
                // The first matching mark decides the result: true when including, false when
                // excluding.
                if (filterModel.IsContains && isMatch)
                    return true;
                else if (!filterModel.IsContains && isMatch)
                    return false;
            }
            return !filterModel.IsContains;
        }
    }
}
