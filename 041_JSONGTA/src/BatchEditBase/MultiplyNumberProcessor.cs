/*
 * Multiplies each number by the argument. The base rounds the product to the configured decimals
 * and rejects a zero argument.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 乘数处理器
    /// </summary>
    public class MultiplyNumberProcessor : NumberProcessorBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="decimals">小数位数</param>
        public MultiplyNumberProcessor(int decimals) : base(decimals)
        {
        }

        public override string Title
        {
            get { return lang.ProcessorMultiplyNumberTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "MultiplyNumberProcessor"; }
        }

        protected override double process(double value, double argument)
        {
            // With 1 decimal, 12.5 times 3 gives 37.5.
            return value * argument;
        }
    }
}
