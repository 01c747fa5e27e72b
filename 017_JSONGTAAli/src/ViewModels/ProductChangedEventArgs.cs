using System;


namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品实体变化事件参数。
    /// </summary>
    public class ProductChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 获取新值。
        /// </summary>
        public JSON.GTA.Ali.Entity.AliProduct NewValue { get; private set; }

        /// <summary>
        /// 初始化当前类的一个新实例。
        /// </summary>
        /// <param name="newValue">新值。</param>
        public ProductChangedEventArgs(JSON.GTA.Ali.Entity.AliProduct newValue)

        {
            // NewValue can only be set here, so it stays as given for the life of the event
            // arguments.
            this.NewValue = newValue;
        }
    }
}
