/*
 * Replaces each value with the argument, which the base rounds to Decimals. This processor
 * overrides VerifyArgument so that zero is accepted as a replacement.
 */
namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 替换处理器
    /// </summary>
    public class ReplaceNumberProcessor : NumberProcessorBase
    {
        public ReplaceNumberProcessor(int decimals) : base(decimals)
        {

        }

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.ProcessorReplaceNumberTitle; }
        }
        /// <summary>
        /// 模板key
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "ReplaceNumberProcessor"; }
        }
        /// <summary>
        /// 执行替换处理
        /// </summary>
        protected override double process(double value, double argument)
        {
            // The original value is ignored. With Decimals 1, an argument of 2.46 gives 2.5 for
            // every value.
            return argument;
        }

        /// <summary>
        /// Every argument is valid here, including the 0 that the base would reject.
        /// </summary>
        protected override string VerifyArgument(double argument)
        {
            return string.Empty;
        }
    }
}
