/*
 * Subtracts the argument from each number. The base rounds the result and rejects a zero argument.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 减数处理器
    /// </summary>
    public class SubtractNumberProcessor : NumberProcessorBase
    {
        public SubtractNumberProcessor(int decimals)
            : base(decimals)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorSubtractNumberTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "SubtractNumberProcessor"; }
        }

        protected override double process(double value, double argument)
        {
            // With 2 decimals, 10 minus 2.5 gives 7.5.
            return value - argument;
        }
    }
}
