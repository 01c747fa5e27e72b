/*
 * Handlers report which filter field they serve and return a bool for one order checked against
 * one filter item.
 */
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    /// <summary>
    /// 类描述: 筛选字段处理接口
    /// </summary>
    public interface IFieldHandler
    {
        FilterFieldType  FilterFieldEnum { get; }

        bool Handler(AliOrder aliOrder, OrderFilterItemModel orderFilterItem);
    }
}
