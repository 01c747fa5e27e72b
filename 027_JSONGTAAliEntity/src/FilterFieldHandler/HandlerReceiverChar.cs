/*
 * Checks the trimmed length of the receiver's name against an integer filter value.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerReceiverChar : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ReceiverChar; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            IntValueTypeModel filterModel = orderFilterItem.ToFilterTypeModel<IntValueTypeModel>();
            // A null or empty name always passes.
            if (string.IsNullOrEmpty(aliOrder.ContactName))
            {
                return true;
            }
            // Passes when Greater is false for the trimmed length. For example, "  Ann Lee " is
            // measured as 7.
            return !filterModel.Greater(aliOrder.ContactName.Trim().Length);
        }
    }
}
