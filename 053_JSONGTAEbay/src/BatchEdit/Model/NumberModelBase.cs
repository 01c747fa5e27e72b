/*
 * Gives numeric fields, held as double, a shared set of arithmetic processors built with a chosen
 * decimal precision, so subclasses only map one product property to and from double. The precision
 * given to the constructor is kept in Decimals and read later, when Processors first calls
 * GenProcessors.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑数字字段模型基类
    /// </summary>
    internal abstract class NumberModelBase : SimpleModelBase<double>
    {
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public abstract override string Title { get; }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected abstract override double GetValue(EbayItemBusinessProduct product);

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected abstract override void SetValue(ref EbayItemBusinessProduct product,double value);

        /// <summary>
        /// 使用小数点精度初始化 JSON.GTA.Ebay.BatchEdit.Model.NumberModelBase 类的新实例.
        /// </summary>
        /// <param name="decimals">小数点精度,最大支持4位小数</param>
        public NumberModelBase(int decimals=0) : base() { Decimals = decimals; }

        /// <summary>
        /// Set only by the constructor; it defaults to 0 decimal places.
        /// </summary>
        public int Decimals { get;private set; }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // Runs lazily after construction, so Decimals already holds the constructor's value
            // here.
            return CreateNumberProecssors(Decimals);
        }

        /// <summary>
        /// 获取数字类型的处理器
        /// </summary>
        /// <param name="decimals">小数点精度</param>
        /// <returns></returns>
        internal static IProcessor[] CreateNumberProecssors(int decimals)
        {
            // The array order fixes which processor each index selects, from 0 for adding a number
            // to 7 for keeping digits; reordering changes what a stored index means. Each call
            // builds new instances, and the last processor takes no precision.
            return new IProcessor[]
            {
                new AddNumberProcessor(decimals),
                new AddPercentageProcessor(decimals),
                new SubtractNumberProcessor(decimals),
                new SubtractPercentageProcessor(decimals),
                new MultiplyNumberProcessor(decimals),
                new DivideNumberProcessor(decimals),
                new ReplaceNumberProcessor(decimals),
                new NumberKeepDigitProcessor()
            };
        }
    }
}
