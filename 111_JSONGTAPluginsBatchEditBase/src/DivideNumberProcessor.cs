/*
 * Divides each value by the argument and rounds the quotient to Decimals. The base Process then
 * rounds the quotient to Decimals again, and its VerifyArgument reports a zero divisor as an
 * error.
 */
using System;

namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 除法处理器
    /// </summary>
    public class DivideNumberProcessor: NumberProcessorBase
    {
        public DivideNumberProcessor(int decimals) : base(decimals)
        {

        }

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.ProcessorDivideNumberTitle; }
        }
        /// <summary>
        /// 模板key
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "DivideNumberProcessor"; }
        }
        /// <summary>
        /// 执行除法处理
        /// </summary>
        protected override double process(double value, double argument)
        {
            // With Decimals 2, a value of 10 divided by 3 gives 3.33.
            var result= Math.Round (value / argument,Decimals);
            return result;
        }
    }
}
