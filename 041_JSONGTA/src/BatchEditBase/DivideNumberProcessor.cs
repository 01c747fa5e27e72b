/*
 * Divides each value by the argument and rounds the result to the base class's Decimals.
 */
using System;

namespace JSON.GTA.BatchEditBase
{
    public class DivideNumberProcessor : NumberProcessorBase
    {
        public DivideNumberProcessor(int decimals)
            : base(decimals)
        { }

        public override string Title
        {
          get { return lang.ProcessorDivideNumberTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "DivideNumberProcessor"; }
        }

        protected override double process(double value, double argument)
        {
            // Math.Round uses banker's rounding by default: 5 / 2 with Decimals 0 gives 2, and 10
            // / 3 with Decimals 2 gives 3.33. A zero argument gives Infinity or NaN, not an
            // exception.
            return Math.Round(value / argument, Decimals);
        }
    }
}
