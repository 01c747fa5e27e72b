/*
 * Reduces each number by the argument, taken as a percentage of that number.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 减百分比处理器
    /// </summary>
    public class SubtractPercentageProcessor : NumberProcessorBase
    {
        public SubtractPercentageProcessor(int decimals)
            : base(decimals)
        { 
        }

        public override string DataTemplateKey
        {
            get { return "SubtractPercentageProcessor"; }
        }

        public override string Title
        {
            get { return lang.ProcessorSubtractPercentageTitle; }
        }

        protected override double process(double value, double argument)
        {
            // 200 with argument 15 gives 200 - 30 = 170. A negative argument raises the value, and
            // zero is rejected by the base.
            return value - (value * argument / 100);
        }
    }
}
