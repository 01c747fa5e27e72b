/*
 * Raises each value by the argument read as a percentage; the decimal count goes to the base
 * class.
 */
namespace JSON.GTA.BatchEditBase
{
    public class AddPercentageProcessor : NumberProcessorBase
    {
        public AddPercentageProcessor(int decimals)
            : base(decimals)
        { }

        public override string DataTemplateKey
        {
            get { return "AddPercentageProcessor"; }
        }

        public override string Title
        {
            get { return lang.ProcessorAddPercentageTitle; }
        }

        protected override double process(double value, double argument)
        {
            // For value 200 and argument 10: 200 + 200 * 10 / 100 = 220. A negative argument
            // lowers the value, so -10 gives 180.
            return value + value * argument / 100;
        }
    }
}
