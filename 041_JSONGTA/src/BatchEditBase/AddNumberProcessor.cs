/*
 * Adds the entered argument to each value; the decimal count goes to the base class, and the title
 * and template key are fixed strings.
 */
namespace JSON.GTA.BatchEditBase
{
    public class AddNumberProcessor : NumberProcessorBase
    {
        public AddNumberProcessor(int decimals)
            : base(decimals)
        { }

        public override string Title
        {
          get { return lang.ProcessorAddNumberTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AddNumberProcessor"; }
        }

        protected override double process(double value, double argument)
        {
            // This method does no rounding, so 1.25 plus 2 gives 3.25.
            return value + argument;
        }
    }
}
