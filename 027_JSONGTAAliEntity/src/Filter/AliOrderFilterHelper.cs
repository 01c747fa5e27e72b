/*
 * Decides whether an order passes a filter. A combination filter passes when any one of its child
 * filters passes. A plain filter passes only when every one of its items passes the handler that
 * FieldHandlerHelper returns for that item's field.
 */
using JSON.GTA.Entity.Filter;
using System;
using JSON.GTA.Ali.Entity.FilterFieldHandler;

namespace JSON.GTA.Ali.Entity.Filter
{
    public static partial class AliOrderFilterHelper
    {
        #region 筛选条件
        /// <summary>
        /// 判断订单是否在此筛选条件下
        /// </summary>
        public static bool IsMeetConditions(this AliOrder aliorder, OrderFilterModel orderFilter)
        {
            if (aliorder == null) return false;
            // Combination filters OR their children together, so an empty ChildFilter never enters
            // the loop and the order fails.
            if (orderFilter.IsCombination)
            {
                foreach (var item in orderFilter.ChildFilter)
                {
                    if (OrderFilterItemMeetCondition(aliorder, item)) return true;
                }
                return false;
            }
            else
            {
                return OrderFilterItemMeetCondition(aliorder, orderFilter);
            }
        }

        private static bool OrderFilterItemMeetCondition(AliOrder aliorder, OrderFilterModel orderFilter)
        {
            // A null, item-less or IsEmpty filter matches every order.
            if (orderFilter == null || orderFilter.OrderFilterItems == null || orderFilter.IsEmpty) return true;
            foreach (var item in orderFilter.OrderFilterItems)
            {
                var handler = FieldHandlerHelper.GetHandler(item.FilterField);
                // A field with no handler throws instead of letting the order pass unchecked.
                if (handler == null)
                {
                    var name = item.FilterField.GetDisplayName();
                    throw new Exception("找不到" + name + "对应的处理方式");
                }
                if (!handler.Handler(aliorder, item)) return false;
            }
            return true;
        }
        #endregion
    }
}
