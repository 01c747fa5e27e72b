using System;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 当自定义筛选条件发生变化(编辑、删除、新增)后引发的事件参数数据结构
    /// </summary>
    public class FilterConditionsChangedEventArgs : EventArgs
    {
        // Properties(属性)
        /// <summary>
        /// 只读的用来接收的条件编号
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// 当自定义筛选条件发生变化(编辑、删除、新增)后引发的事件参数
        /// </summary>
        /// <param name="id">筛选条件编号</param>
        public FilterConditionsChangedEventArgs(int id)
            : base()
        {
            // Id is set only here and cannot change after construction.
            this.Id = id;
        }

        /// <summary>
        /// 旧的本地筛选条件（文件保存，按 Guid 标识）发生变化时的参数
        /// </summary>
        public FilterConditionsChangedEventArgs(Guid filterId)
            : base()
        {
            this.FilterId = filterId;
        }

        /// <summary>
        /// 旧的本地筛选条件的标识（新筛选条件变化时为 Guid.Empty）
        /// </summary>
        public Guid FilterId { get; private set; }
    }
}
