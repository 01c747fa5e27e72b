using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 简单数据批量编辑模型基类
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    public abstract class SimpleModelBase<T> : ModelBase<T, T>
    {
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public abstract override string Title { get; }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected abstract override IProcessor[] GenProcessors();

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected abstract override T GetValue(EbayItemBusinessProduct product);

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected abstract override void SetValue(ref EbayItemBusinessProduct product, T value);

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="value">需要处理的值</param>
        /// <param name="processor">处理器</param>
        /// <param name="argument">处理器参数</param>
        /// <returns></returns>
        protected override T Process(T value, IProcessor processor, object argument)
        {
            // The processor receives the value and argument unchanged. Any conversion of the
            // argument is left to the processor.
            return (T)processor.Process(value, argument);
        }
    }
}
