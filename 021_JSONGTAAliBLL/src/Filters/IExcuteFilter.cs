/*
 * Declares a filtering step over a list of T, with a Sort priority, using the delivery config and
 * order logic.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.Collections.Generic;
using JSON.GTA.Logistics;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL.Filters
{
    #region Filter
    internal interface IExcuteFilter<T>
    {
        /// <summary>
        /// 优先级
        /// </summary>
        int Sort { get; }
        List<T> FilterData(List<T> data, DeliveryConfig config, MSOrderBLL orderBLL);
    }
    #endregion
}
