/*
 * Base for processors that take a number argument. Subclasses supply the arithmetic in process,
 * and the sealed Process rounds its result to Decimals.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 数字处理器基类
    /// </summary>
    public abstract class NumberProcessorBase : ProcessorBase<double, double>
    {
        public abstract override string Title { get; }

        protected sealed override double Process(double value, double argument)
        {
            // Math.Round rounds a half to even by default, so with 0 decimals 2.5 gives 2.
            // Decimals must lie between 0 and 15.
            return System.Math.Round(process(value, argument), Decimals);
        }

        protected abstract double process(double value, double argument);
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="decimals">保留小数位数</param>
        public NumberProcessorBase(int decimals)
        {
            Decimals = decimals;
        }

        public int Decimals { get; private set; }

        protected override double GetArgumentDefault()
        {
            return 0;
        }

        protected override string VerifyArgument(double argument)
        {
            // Zero is refused by default; subclasses override this where zero is meaningful.
            if (argument == 0) return lang.ProcessorZeroNumberErrorMessage;
            return string.Empty;
        }
    }
}
