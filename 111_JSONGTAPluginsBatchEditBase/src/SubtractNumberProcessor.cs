/*
 * Subtracts the argument from each value. The base rounds the difference to Decimals, and its
 * VerifyArgument reports a zero argument as an error.
 */
namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 减法处理器
    /// </summary>
    public class SubtractNumberProcessor : NumberProcessorBase
    {
        public SubtractNumberProcessor(int decimals) : base(decimals)
        {

        }

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.ProcessorSubtractNumberTitle; }
        }
        /// <summary>
        /// 模板key
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "SubtractNumberProcessor"; }
        }
        /// <summary>
        /// 执行减法处理
        /// </summary>
        protected override double process(double value, double argument)
        {
            // With Decimals 2, a value of 5 minus an argument of 1.234 gives 3.766, which the base
            // rounds to 3.77.
            return value - argument;
        }
    }
}
