using Newtonsoft.Json;
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 主商品类目变更后的事件参数。 
    /// </summary>
    public class CategoryChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 新选择的类目。
        /// </summary>
        public AliProductCategory NewVaue { get; private set; }

        /// <summary>
        /// 初始化类 CategoryChangedEventArgs 的新实例。 
        /// </summary>
        /// <param name="newValue">新选择的类目。</param>
        public CategoryChangedEventArgs(AliProductCategory newValue)
        {
            // The property name keeps its spelling, since outside code reads it by that name.
            this.NewVaue = newValue;
        }
    }
}
