/*
 * Lets an order be checked against an order rule's filter. The filter, with its nested child
 * filters and items, is translated into an OrderFilterModel and handed to the model-based
 * IsMeetConditions.
 */
using System.Linq;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Ali.Entity.Filter
{
    public static partial class AliOrderFilterHelper
    {
        /// <summary>
        /// An order rule's filter (downloaded as OrderFilter) checked as the filter model it
        /// stands for: both carry the server's field ids.
        /// </summary>
        public static bool IsMeetConditions(this AliOrder aliorder, OrderFilter orderFilter)
        {
            // A null filter is passed on as a null model.
            return aliorder.IsMeetConditions(ToModel(orderFilter));
        }

        private static OrderFilterModel ToModel(OrderFilter filter)
        {
            if (filter == null)
                return null;
            // Child filters are converted recursively. A missing child list becomes an empty
            // array, while missing items stay null. FilterField is cast through int, so the two
            // enums are matched by numeric value, not by name.
            return new OrderFilterModel
            {
                IsEmpty = filter.IsEmpty,
                Id = filter.Id,
                Name = filter.Name,
                ShopType = filter.ShopType,
                IsCombination = filter.IsCombination,
                IsEnable = filter.IsEnable,
                ChildFilter = filter.ChildFilter == null ? new OrderFilterModel[0] : filter.ChildFilter.Select(ToModel).ToArray(),
                OrderFilterItems = filter.OrderFilterItems == null ? null : filter.OrderFilterItems.Select(i => new OrderFilterItemModel
                {
                    FilterField = (FilterFieldType)(int)i.FilterField,
                    FilterJson = i.FilterJson,
                }).ToArray(),
            };
        }
    }
}
