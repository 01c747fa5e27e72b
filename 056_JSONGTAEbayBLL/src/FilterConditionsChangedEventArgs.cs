/*
 * Event data carrying the Guid of the changed filter condition; the Id can be set only through the
 * constructor.
 */
using System;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// 表示筛选项改变时候的事件参数
    /// </summary>
    public class FilterConditionsChangedEventArgs : EventArgs
    {
        public FilterConditionsChangedEventArgs(Guid id)
        {
            Id = id;
        }
        /// <summary>
        /// 发生改变的筛选项的Id
        /// </summary>
        public Guid Id { get; private set; }
    }
}
