/*
 * Base for fields that hold one double. It stores a decimal count and builds the standard eight
 * number processors with it. Models that edit variants or the whole product also call
 * CreateNumberProecssors directly.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    internal abstract class NumberModelBase : SimpleModelBase<double>
    {
        public NumberModelBase(int decimals = 0)
        {
            Decimals = decimals;
        }

        /// <summary>
        /// Set only in the constructor, and 0 when no count is given.
        /// </summary>
        public int Decimals
        {
            get;
            private set;
        }

        public abstract override string Title { get; }

        protected abstract override double GetValue(WishProduct product);

        protected abstract override void SetValue(ref WishProduct product, double value);

        protected override IProcessor[] GenProcessors()
        {
            return CreateNumberProecssors(Decimals);
        }

        /// <summary>
        /// Each call builds new processor instances. The order fixes what an index means, from 0
        /// for AddNumberProcessor to 7 for NumberKeepDigitProcessor, which takes no decimal count.
        /// </summary>
        internal static IProcessor[] CreateNumberProecssors(int decimals)
        {
            return new IProcessor[]
            {
                new AddNumberProcessor(decimals),
                new AddPercentageProcessor(decimals),
                new SubtractNumberProcessor(decimals),
                new SubtractPercentageProcessor(decimals),
                new MultiplyNumberProcessor(decimals),
                new DivideNumberProcessor(decimals),
                new ReplaceNumberProcessor(decimals),
                new NumberKeepDigitProcessor()
            };
        }
    }
}
