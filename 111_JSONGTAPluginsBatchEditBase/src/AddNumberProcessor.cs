/*
 * Adds the argument to each value. NumberProcessorBase then rounds the sum to the Decimals set in
 * the constructor, and its VerifyArgument reports a zero argument as an error.
 */
namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 加法处理器
    /// </summary>
    public class AddNumberProcessor : NumberProcessorBase
    {
        public AddNumberProcessor(int decimals) : base(decimals)
        {

        }

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.ProcessorAddNumberTitle; }
        }
        /// <summary>
        /// 模板key
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AddNumberProcessor"; }
        }
        /// <summary>
        /// 执行加法处理
        /// </summary>
        protected override double process(double value, double argument)
        {
            // With Decimals 2, a value of 1.005 plus an argument of 2 gives 3.005 here, and the
            // base then rounds that sum.
            return value + argument;
        }
    }
}
