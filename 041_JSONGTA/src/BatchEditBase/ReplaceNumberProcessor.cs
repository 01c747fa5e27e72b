/*
 * Sets each number to the argument, which the base rounds to the configured decimals.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 替换为数字处理器
    /// </summary>
    public class ReplaceNumberProcessor : NumberProcessorBase
    {
        public ReplaceNumberProcessor(int decimals)
            : base(decimals)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorReplaceNumberTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "ReplaceNumberProcessor"; }
        }

        protected override double process(double value, double argument)
        {
            // The current value is ignored.
            return argument;
        }

        /// <summary>
        /// Unlike the base, zero is accepted, so a number can be set to 0.
        /// </summary>
        protected override string VerifyArgument(double argument)
        {
            return string.Empty;
        }
    }
}
