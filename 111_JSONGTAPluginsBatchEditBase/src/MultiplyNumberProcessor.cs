/*
 * Multiplies each value by the argument. The base rounds the product to Decimals, and its
 * VerifyArgument reports a zero multiplier as an error.
 */
namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 乘法处理器
    /// </summary>
    public class MultiplyNumberProcessor: NumberProcessorBase
    {
        public MultiplyNumberProcessor(int decimals) : base(decimals)
        {

        }

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.ProcessorMultiplyNumberTitle; }
        }
        /// <summary>
        /// 模板key
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "MultiplyNumberProcessor"; }
        }
        /// <summary>
        /// 执行乘法处理
        /// </summary>
        protected override double process(double value, double argument)
        {
            // With Decimals 1, a value of 2.5 times an argument of 1.5 gives 3.75 here before the
            // base rounds it.
            return value * argument;
        }
    }
}
