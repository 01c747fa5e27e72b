/*
 * Base for arithmetic processors whose argument is a double. A subclass implements process, and
 * the sealed Process rounds its result to the Decimals fixed at construction. The argument
 * defaults to 0, and VerifyArgument reports 0 as an error unless a subclass overrides it.
 */
using System;

namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 数字处理器基类
    /// </summary>
    public abstract class NumberProcessorBase : ProcessorBase<double, double>
    {
        /// <summary>
        /// 执行处理方法
        /// </summary>
        protected abstract double process(double value, double argument);
        public NumberProcessorBase(int decimals)
        {
            this.Decimals = decimals;
        }
        /// <summary>
        /// 保留几位小数
        /// </summary>
        public int Decimals { get; private set; }
        /// <summary>
        /// 标题
        /// </summary>
        public abstract override string Title { get;}
        /// <summary>
        /// 参数默认值
        /// </summary>
        protected override double GetArgumentDefault()
        {
            return default(double);
        }
        /// <summary>
        /// 执行处理
        /// </summary>
        protected sealed override double Process(double value, double argument)
        {
            double result = process(value, argument);
            // Math.Round uses round-half-to-even here, so 0.125 with Decimals 2 gives 0.12.
            return Math.Round(result, Decimals);
        }
        protected override string VerifyArgument(double argument)
        {
            // The default argument of 0 fails this check until a nonzero value is entered.
            return (argument == 0) ? lang.ProcessorZeroNumberErrorMessage : string.Empty;
        }
    }
}
