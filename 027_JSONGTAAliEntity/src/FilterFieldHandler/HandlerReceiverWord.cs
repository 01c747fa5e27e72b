/*
 * Counts the words in the receiver's name and checks that count with the integer filter's Less
 * comparison.
 */
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public class HandlerReceiverWord : IFieldHandler
    {
        public FilterFieldType FilterFieldEnum
        {
            get { return FilterFieldType.ReceiverWord; }
        }

        public bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem)
        {
            IntValueTypeModel filterModel = orderFilterItem.ToFilterTypeModel<IntValueTypeModel>();
            // A null, empty or whitespace-only name passes.
            if (string.IsNullOrWhiteSpace(aliOrder.ContactName))
            {
                return true;
            }
            // Splits on both ASCII and full-width spaces and drops empty pieces, so "Li  Wei"
            // counts as 2 words.
            int wordLength = aliOrder.ContactName.Split(new char[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries).Length;
            return filterModel.Less(wordLength);
        }
    }
}
