using System.Collections.Generic;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 项目提供者
    /// </summary>
    public interface IItemsProvider<T>
    {
        /// <summary>
        /// 获取项目的数量
        /// </summary>
        int FetchCount();

        /// <summary>
        /// 获取范围内的项目
        /// </summary>
        IList<T> FetchRange(int startIndex, int count);
    }
}
